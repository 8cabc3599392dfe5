/*
 * Lets a shell command switch the 2% runup calculation on the active RunupOutputView: Execute
 * casts its first argument to bool and writes it to the view's CalculateR2Percent flag, and
 * Checked reads that flag back.
 */
using System.ComponentModel;
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Commands
{
    /// <summary>
    /// Switch calculation of the 2% runup on or off in the active runup view
    /// </summary>
    public class CalculateZ2PercentCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            var view = View;
            // Returns without any change when the active view is not a runup view or when no
            // argument was passed.
            if (view == null || arguments.Length == 0) return;

            view.CalculateR2Percent = (bool)(arguments[0]);
        }

        public override bool Checked
        {
            get { return View != null && View.CalculateR2Percent; }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && View != null; }
        }

        /// <summary>
        /// Looked up again on each access, so Execute, Checked and Enabled always act on whichever
        /// view is active at that moment.
        /// </summary>
        private RunupOutputView View
        {
            get { return Gui.DocumentViews.ActiveView as RunupOutputView; }
        }

        #region IGuiCommand Members
        [Browsable(false)]
        public IGui Gui { get; set; }
        #endregion
    }
}
