using System;
using System.Collections.Generic;
using ObraZo.Utils;

namespace ObraZo.Controls
{
    public enum TimeSelectionMode
    {
        One
    }

    public enum SnappingMode
    {
        None
    }

    /// <summary>
    /// A view that shows its data at a time that the host's time navigator selects.
    /// </summary>
    public interface ITimeNavigatable
    {
        IEnumerable<DateTime> Times { get; }

        DateTime? TimeSelectionStart { get; }

        DateTime? TimeSelectionEnd { get; }

        TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider { get; }

        TimeSelectionMode SelectionMode { get; }

        SnappingMode SnappingMode { get; }

        event Action CurrentTimeSelectionChanged;

        event Action TimesChanged;

        void SetCurrentTimeSelection(DateTime? start, DateTime? end);
    }
}
