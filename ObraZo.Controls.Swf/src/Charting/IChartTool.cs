using System.Drawing;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// A tool of a <see cref="ChartView"/>: drawn over the chart, and offered the mouse before the
    /// chart zooms or pans. The mouse handlers return true when they took the event.
    /// </summary>
    internal interface IChartTool
    {
        void Paint(Graphics g);

        bool OnMouseDown(MouseEventArgs e);

        bool OnMouseMove(MouseEventArgs e);

        bool OnMouseUp(MouseEventArgs e);
    }
}
