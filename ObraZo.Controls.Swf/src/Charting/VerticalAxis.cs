namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// The vertical axis a series is drawn against.
    /// </summary>
    public enum VerticalAxis
    {
        Left,
        Right
    }
}
