namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// The direction of a cursor line: vertical lines mark an x value, horizontal lines a y value.
    /// </summary>
    public enum CursorLineToolStyles
    {
        Vertical,
        Horizontal
    }
}
