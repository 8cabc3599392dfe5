using System;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// Stands between a linked object (OriginalValue) and the value that a data item shows
    /// (ConvertedValue); writing the converted value writes through to the original.
    /// </summary>
    public interface IValueConverter
    {
        object OriginalValue { get; set; }

        object ConvertedValue { get; set; }

        Type OriginalValueType { get; }

        Type ConvertedValueType { get; }
    }
}
