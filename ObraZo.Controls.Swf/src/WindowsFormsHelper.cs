using System.Drawing;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf
{
    public static class WindowsFormsHelper
    {
        /// <summary>
        /// Paint handler of a SplitContainer that draws a grab handle (three dots) in the middle of
        /// its splitter.
        /// </summary>
        public static void SplitContainerPaintGrabHandle(object sender, PaintEventArgs e)
        {
            var splitContainer = (SplitContainer)sender;
            var splitter = splitContainer.SplitterRectangle;
            var center = new Point(splitter.Left + splitter.Width / 2, splitter.Top + splitter.Height / 2);
            var vertical = splitContainer.Orientation == Orientation.Vertical;
            for (var i = -1; i <= 1; i++)
            {
                var x = vertical ? center.X : center.X + i * 5;
                var y = vertical ? center.Y + i * 5 : center.Y;
                e.Graphics.FillEllipse(SystemBrushes.ControlDark, x - 1, y - 1, 3, 3);
            }
        }
    }
}
