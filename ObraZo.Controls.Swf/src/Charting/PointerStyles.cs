namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// The shape of the marks drawn at the points of a series.
    /// </summary>
    public enum PointerStyles
    {
        Circle,
        Rectangle,
        Polygon,
        Nothing
    }
}
