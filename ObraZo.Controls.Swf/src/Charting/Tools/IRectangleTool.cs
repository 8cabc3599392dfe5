namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// A shaded band over the full height of the plot, placed in client pixels of the chart view.
    /// </summary>
    public interface IRectangleTool
    {
        /// <summary>
        /// Whether the band is shown.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Whether the user can drag the band.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Whether the user can drag the left and right edges of the band.
        /// </summary>
        bool AllowResize { get; set; }

        int Left { get; set; }

        int Width { get; set; }
    }
}
