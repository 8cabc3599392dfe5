using System;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui
{
    public class XBeachGravelElapsedTimeFormatProvider : TimeNavigatableLabelFormatProvider
    {
        public override String GetLabel(DateTime labelValue, TimeSpan duration)
        {
            // Elapsed time since 1970-01-01; past one day TimeSpan.ToString adds a day part, e.g.
            // "1.02:00:00".
            DateTime zero = new DateTime(1970, 1, 1);
            if (labelValue >= zero)
            {
                return (labelValue - zero).ToString();
            }
            // Dates before zero are clamped rather than shown as negative.
            return "00:00:00";
        }

        /// <summary>
        /// the value is based on a zero offset, a rangeLabel based on an offset is not useful
        /// </summary>
        public override Boolean ShowRangeLabel
        {
            get { return false; }
            set {}
        }

        public override string GetUnits(TimeSpan duration)
        {
            return "hh:mm:ss";
        }

        /// <summary>
        /// Result should be the length of the specified time span
        /// </summary>
        public override String GetRangeLabel(DateTime min, DateTime max)
        {
            //in this case, just show the difference
            return new DateTime((max - min).Ticks).ToString("HH:mm:ss");
        }
    }
}
