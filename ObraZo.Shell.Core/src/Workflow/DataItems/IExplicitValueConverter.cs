using System;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// A converter whose converted value is written at given times (Update), rather than followed
    /// on every change of the original.
    /// </summary>
    public interface IExplicitValueConverter : IValueConverter
    {
        void Update(DateTime time, object value = null);
    }
}
