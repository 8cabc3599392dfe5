namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// Whether a <see cref="ChartView"/> zooms when a rectangle is dragged over its plot.
    /// </summary>
    internal sealed class ChartZoom : IZoomUsing
    {
        public bool Allow { get; set; } = true;
    }
}
