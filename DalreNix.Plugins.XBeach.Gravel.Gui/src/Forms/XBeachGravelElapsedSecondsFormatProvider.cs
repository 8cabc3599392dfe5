/*
 * Formats time-axis labels as elapsed seconds since the Unix epoch, reports "seconds" as the unit
 * and turns off the range label.
 */
namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    using System;
    using ObraZo.Utils;

    public class XBeachGravelElapsedSecondsFormatProvider : TimeNavigatableLabelFormatProvider
    {
        public override string GetLabel(DateTime labelValue, TimeSpan duration)
        {
            var minDate = new DateTime(1970, 1, 1);
            // Earlier values show "0 seconds"; 7.5 seconds after the epoch shows "7.5 seconds",
            // and whole values drop the decimal point, as in "12 seconds".
            return labelValue >= minDate ? (labelValue - minDate).TotalSeconds.ToString("0.# seconds") : "0 seconds";
        }

        public override bool ShowRangeLabel
        {
            get { return false; }
            set { }
        }

        public override string GetUnits(TimeSpan duration)
        {
            return "seconds";
        }

        public override string GetRangeLabel(DateTime min, DateTime max)
        {
            return (max - min).TotalSeconds.ToString("0.#");
        }
    }
}
