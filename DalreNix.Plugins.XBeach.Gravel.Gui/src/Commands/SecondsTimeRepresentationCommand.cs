/*
 * Applies one time label format provider to every open view that implements
 * IXBeachElapsedTimeView, not just the active one. Execute expects a
 * TimeNavigatableLabelFormatProvider as its first argument. Checked counts as true when the first
 * such view uses XBeachGravelElapsedSecondsFormatProvider.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using ObraZo.Utils;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Commands
{
    /// <summary>
    /// Set the time label format of all elapsed time views
    /// </summary>
    public class SecondsTimeRepresentationCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            // Taken into an array once, so the emptiness check and the loop work on the same set
            // of views.
            var views = Views.ToArray();
            if (!views.Any() || arguments.Length == 0) return;

            var customFormatProvider = arguments[0] as TimeNavigatableLabelFormatProvider;
            // Any other argument type is ignored, and every view keeps its current provider.
            if (customFormatProvider == null) return;

            foreach (var view in views)
            {
                view.CustomDateTimeFormatProvider = customFormatProvider;
            }
        }

        public override bool Checked
        {
            get
            {
                // Only the first view's provider is checked; views set through Execute all share
                // one provider instance.
                return Views.Any() && Views.First().CustomDateTimeFormatProvider is XBeachGravelElapsedSecondsFormatProvider;
            }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && Views != null; }
        }

        /// <summary>
        /// Queried again across all document views on each access, so a view opened later is
        /// included in the next call.
        /// </summary>
        private IEnumerable<IXBeachElapsedTimeView> Views
        {
            get { return Gui.DocumentViews.AllViews.OfType<IXBeachElapsedTimeView>(); }
        }

        #region IGuiCommand Members
        [Browsable(false)]
        public IGui Gui { get; set; }
        #endregion
    }
}
