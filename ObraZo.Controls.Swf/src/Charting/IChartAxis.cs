namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// An axis of a chart. On a time axis the values are OLE Automation dates
    /// (<see cref="System.DateTime.ToOADate"/>).
    /// </summary>
    public interface IChartAxis
    {
        string Title { get; set; }

        /// <summary>
        /// The value at the start of the axis as drawn (after auto-scaling and zooming).
        /// </summary>
        double Minimum { get; }

        /// <summary>
        /// The value at the end of the axis as drawn.
        /// </summary>
        double Maximum { get; }
    }
}
