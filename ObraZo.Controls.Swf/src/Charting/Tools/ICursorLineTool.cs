using System;

namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// A line across the plot at a value, which the user can drag.
    /// </summary>
    public interface ICursorLineTool
    {
        /// <summary>
        /// Whether the line is shown.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Whether the user can drag the line.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// The x value of a vertical line.
        /// </summary>
        double XValue { get; set; }

        /// <summary>
        /// The y value (left axis) of a horizontal line.
        /// </summary>
        double YValue { get; set; }

        /// <summary>
        /// Raised while the user drags the line (not when the value is set in code).
        /// </summary>
        event EventHandler ValueChanged;
    }
}
