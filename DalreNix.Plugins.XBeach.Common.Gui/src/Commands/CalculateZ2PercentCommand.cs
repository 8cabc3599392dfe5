/*
 * Turns the R2% calculation on or off for the active document view when that view is a
 * RunupOutputView. The command shows as checked when that view's flag is set, and it is enabled
 * only while such a view is active.
 */
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using ObraZo.Controls;
using ObraZo.Shell.Gui;

namespace DalreNix.Plugins.XBeach.Common.Gui.Commands
{
    public class CalculateZ2PercentCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            var runupOutputView = View;
            if (runupOutputView == null || arguments.Length == 0)
                return;

            // The first argument must be a boxed bool, or the cast throws; any extra arguments are
            // ignored.
            runupOutputView.CalculateR2Percent = (bool) arguments[0];
        }

        public override bool Checked
        {
            get { return View != null && View.CalculateR2Percent; }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && View != null; }
        }

        private RunupOutputView View
        {
            get { return Gui.DocumentViews.ActiveView as RunupOutputView; }
        }

        public IGui Gui { get; set; }
    }
}
