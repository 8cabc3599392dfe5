using System.Drawing;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting.Series
{
    /// <summary>
    /// Marks at the points, not joined by a line; the series color fills the marks.
    /// </summary>
    public class PointChartSeries : ChartSeries
    {
        private Color lineColor = Color.Black;
        private bool lineVisible = true;
        private int size = 3;
        private PointerStyles style = PointerStyles.Rectangle;

        /// <summary>
        /// The outline of the marks.
        /// </summary>
        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Changed(false); }
        }

        public bool LineVisible
        {
            get { return lineVisible; }
            set { lineVisible = value; Changed(false); }
        }

        /// <summary>
        /// Half the width of a mark, in pixels.
        /// </summary>
        public int Size
        {
            get { return size; }
            set { size = value; Changed(false); }
        }

        /// <summary>
        /// The shape of the marks; Nothing draws no marks.
        /// </summary>
        public PointerStyles Style
        {
            get { return style; }
            set { style = value; Changed(false); }
        }

        internal override void ApplyStyle()
        {
            base.ApplyStyle();
            Curve.Line.IsVisible = false;
            var symbol = Curve.Symbol;
            symbol.IsVisible = style != PointerStyles.Nothing;
            symbol.Type = ToSymbolType(style);
            symbol.Size = 2 * size;
            symbol.Fill = new Fill(Color);
            symbol.Border.Color = lineColor;
            symbol.Border.IsVisible = lineVisible;
        }
    }
}
