/*
 * Formats time-axis labels as elapsed time rather than calendar time, counting each label value
 * from 1970-01-01. Range labels are switched off, and the units read hh:mm:ss.
 */
using System;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    public class XBeachGravelElapsedTimeFormatProvider : TimeNavigatableLabelFormatProvider
    {
        public override string GetLabel(DateTime labelValue, TimeSpan duration)
        {
            var unixOriginDate = new DateTime(1970, 1, 1);
            // Values before the origin clamp to "00:00:00". TimeSpan's default format shows days
            // when present, so 26 hours reads "1.02:00:00".
            return (labelValue < unixOriginDate) ? "00:00:00" : (labelValue - unixOriginDate).ToString();
        }

        /// <summary>
        /// The setter ignores assignments, so the range label stays hidden.
        /// </summary>
        public override bool ShowRangeLabel
        {
            get { return false; }
            set { }
        }

        public override string GetUnits(TimeSpan duration)
        {
            return "hh:mm:ss";
        }

        public override string GetRangeLabel(DateTime min, DateTime max)
        {
            // The span is turned into a DateTime counted from year 1, so HH:mm:ss drops whole
            // days: a 26-hour span shows "02:00:00". The span must not be negative, or the
            // DateTime constructor throws.
            var maxTime = new DateTime((max - min).Ticks);
            return maxTime.ToString("HH:mm:ss");
        }
    }
}
