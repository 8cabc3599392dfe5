using System;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Charting.Tools
{
    /// <summary>
    /// Measures between two points of the plot: a click sets the first point, the line then
    /// follows the mouse, a second click fixes the second point and a third click removes the
    /// measurement.
    /// </summary>
    public interface IRulerTool
    {
        /// <summary>
        /// Whether the ruler reacts to clicks.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// The mouse cursor over the plot while the ruler is enabled.
        /// </summary>
        Cursor Cursor { get; set; }

        /// <summary>
        /// The text shown at the ruler, made from the differences (dx, dy) between the two
        /// points: dx is a double, or a TimeSpan on a time axis; dy is a double (left axis).
        /// </summary>
        Func<object, object, string> DifferenceToString { get; set; }
    }
}
