/*
 * Toggles whether the active document view, when it is a CrossShoreOutputView, shows the current
 * cross-shore position. The checked state mirrors that view's flag, and the command is enabled
 * only while such a view is active.
 */
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using ObraZo.Controls;
using ObraZo.Shell.Gui;

namespace DalreNix.Plugins.XBeach.Common.Gui.Commands
{
    public class ShowCrossShorePositionCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            var view = View;
            if (view == null || arguments.Length == 0)
            {
                return;
            }
            // The first argument must be a boxed bool, or the cast throws.
            view.ShowCurrentCrossShorePosition = (bool) arguments[0];
        }

        public override bool Checked
        {
            get { return View != null && View.ShowCurrentCrossShorePosition; }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && View != null; }
        }

        private CrossShoreOutputView View
        {
            get { return Gui.DocumentViews.ActiveView as CrossShoreOutputView; }
        }

        public IGui Gui { get; set; }
    }
}
