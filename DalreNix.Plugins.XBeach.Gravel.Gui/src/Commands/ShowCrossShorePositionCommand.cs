/*
 * Shows or hides the current cross-shore position on the active CrossShoreOutputView: Execute
 * casts its first argument to bool and writes it to ShowCurrentCrossShorePosition, Checked reads
 * it, and Enabled needs such a view to be active.
 */
using System.ComponentModel;
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Commands
{
    /// <summary>
    /// Show or hide the current cross-shore position in the active cross-shore view
    /// </summary>
    public class ShowCrossShorePositionCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            var view = View;
            // Nothing changes when another kind of view is active or no argument is given.
            if (view == null || arguments.Length == 0) return;

            view.ShowCurrentCrossShorePosition = (bool)(arguments[0]);
        }

        public override bool Checked
        {
            get { return View != null && View.ShowCurrentCrossShorePosition; }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && View != null; }
        }

        /// <summary>
        /// Null whenever the active view is not a cross-shore view, and that null is what disables
        /// the command.
        /// </summary>
        private CrossShoreOutputView View
        {
            get { return Gui.DocumentViews.ActiveView as CrossShoreOutputView; }
        }

        #region IGuiCommand Members
        [Browsable(false)]
        public IGui Gui { get; set; }
        #endregion
    }
}
