namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// Zooming a chart by dragging a rectangle over it with the mouse.
    /// </summary>
    public interface IZoomUsing
    {
        bool Allow { get; set; }
    }
}
