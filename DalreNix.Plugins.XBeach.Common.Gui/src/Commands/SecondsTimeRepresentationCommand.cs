/*
 * Applies a chosen time-label format provider to every open document view that implements
 * IXBeachElapsedTimeView, not only the active one. Execution reads the provider from the first
 * argument. It does nothing if there are no such views, no argument, or an argument that is not a
 * TimeNavigatableLabelFormatProvider.
 */
using System.Collections.Generic;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui.Commands
{
    public class SecondsTimeRepresentationCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            // The views are gathered into an array once, so the emptiness check and the update
            // loop use the same views.
            var views = Views.ToArray();
            if (!views.Any() || arguments.Length == 0)
            {
                return;
            }
            var format = arguments[0] as TimeNavigatableLabelFormatProvider;
            if (format == null)
            {
                return;
            }
            foreach (var view in views)
            {
                view.CustomDateTimeFormatProvider = format;
            }

        }

        public override bool Checked
        {
            get
            {
                var views = Views;
                // The checked state looks only at the first matching view and is true when that
                // view uses the elapsed-seconds provider.
                return views.Any() && views.First().CustomDateTimeFormatProvider is XBeachGravelElapsedSecondsFormatProvider;
            }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && Views != null; }
        }

        IEnumerable<IXBeachElapsedTimeView> Views { get { return Gui.DocumentViews.AllViews.OfType<IXBeachElapsedTimeView>(); }}

        public IGui Gui { get; set; }
    }
}
