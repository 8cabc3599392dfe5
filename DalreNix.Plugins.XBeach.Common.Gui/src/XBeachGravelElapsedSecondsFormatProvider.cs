using System;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui
{
    public class XBeachGravelElapsedSecondsFormatProvider : TimeNavigatableLabelFormatProvider
    {
        public override String GetLabel(DateTime labelValue, TimeSpan duration)
        {
            // Labels count from 1970-01-01 as time zero, so a date there reads as 0 seconds;
            // earlier dates are clamped to "0 seconds".
            DateTime zero = new DateTime(1970, 1, 1);
            if (labelValue >= zero)
            {
                // At most one decimal: 90.25 s after zero shows as "90.3 seconds".
                return (labelValue - zero).TotalSeconds.ToString("0.# seconds");
            }
            return "0 seconds";
        }

        /// <summary>
        /// the value is based on a zero offset, a rangeLabel based on an offset is not useful
        /// </summary>
        public override Boolean ShowRangeLabel
        {
            // Always off; the setter ignores assignments.
            get { return false; }
            set {}
        }

        public override string GetUnits(TimeSpan duration)
        {
            return "seconds";
        }

        /// <summary>
        /// Result should be the length of the specified time span
        /// </summary>
        public override String GetRangeLabel(DateTime min, DateTime max)
        {
            //in this case, just show the difference
            return (max - min).TotalSeconds.ToString("0.#");
        }
    }
}
