using System;
using System.Globalization;

namespace ObraZo.Utils
{
    /// <summary>
    /// Formats the times of a time axis or a time navigator: a label per time, the units, and the
    /// label of a range of times.
    /// </summary>
    public abstract class TimeNavigatableLabelFormatProvider
    {
        protected TimeNavigatableLabelFormatProvider()
        {
            ShowRangeLabel = true;
            ShowUnits = true;
        }

        public DateTimeFormatInfo CustomDateTimeFormatInfo { get; set; }

        public bool ShowUnits { get; set; }

        public virtual bool ShowRangeLabel { get; set; }

        /// <summary>
        /// The label of a time on an axis that spans the given duration.
        /// </summary>
        public abstract string GetLabel(DateTime labelValue, TimeSpan duration);

        public virtual string GetUnits(TimeSpan duration = default(TimeSpan))
        {
            return string.Empty;
        }

        public virtual string GetRangeLabel(DateTime min, DateTime max)
        {
            return string.Format("{0} - {1}", GetLabel(min, max - min), GetLabel(max, max - min));
        }
    }
}
