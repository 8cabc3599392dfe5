using System.Drawing;
using System.Drawing.Drawing2D;
using ObraZo.Functions.Generic;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting.Series
{
    /// <summary>
    /// A line through the points, with optional marks (pointers) at the points.
    /// </summary>
    public class LineChartSeries : ChartSeries
    {
        private int width = 1;
        private DashStyle dashStyle = DashStyle.Solid;
        private InterpolationType interpolationType = InterpolationType.Linear;
        private bool pointerVisible;
        private Color? pointerColor;
        private Color pointerLineColor = Color.Black;
        private bool pointerLineVisible = true;
        private PointerStyles pointerStyle = PointerStyles.Rectangle;
        private int pointerSize = 3;
        private VerticalAxis vertAxis = VerticalAxis.Left;

        /// <summary>
        /// The width of the line in pixels.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; Changed(false); }
        }

        public DashStyle DashStyle
        {
            get { return dashStyle; }
            set { dashStyle = value; Changed(false); }
        }

        /// <summary>
        /// Constant holds each value until the next point (a stepped line).
        /// </summary>
        public InterpolationType InterpolationType
        {
            get { return interpolationType; }
            set { interpolationType = value; Changed(false); }
        }

        public bool PointerVisible
        {
            get { return pointerVisible; }
            set { pointerVisible = value; Changed(false); }
        }

        /// <summary>
        /// The fill of the pointers; the series color until set.
        /// </summary>
        public Color PointerColor
        {
            get { return pointerColor ?? Color; }
            set { pointerColor = value; Changed(false); }
        }

        /// <summary>
        /// The outline of the pointers.
        /// </summary>
        public Color PointerLineColor
        {
            get { return pointerLineColor; }
            set { pointerLineColor = value; Changed(false); }
        }

        public bool PointerLineVisible
        {
            get { return pointerLineVisible; }
            set { pointerLineVisible = value; Changed(false); }
        }

        public PointerStyles PointerStyle
        {
            get { return pointerStyle; }
            set { pointerStyle = value; Changed(false); }
        }

        /// <summary>
        /// Half the width of a pointer, in pixels.
        /// </summary>
        public int PointerSize
        {
            get { return pointerSize; }
            set { pointerSize = value; Changed(false); }
        }

        /// <summary>
        /// The axis the values are drawn against; the right axis is shown when a series uses it.
        /// </summary>
        public VerticalAxis VertAxis
        {
            get { return vertAxis; }
            set { vertAxis = value; Changed(true); }
        }

        /// <summary>
        /// The color of the line itself.
        /// </summary>
        internal virtual Color LineDrawColor
        {
            get { return Color; }
        }

        internal virtual bool LineDrawVisible
        {
            get { return true; }
        }

        internal override void ApplyStyle()
        {
            base.ApplyStyle();
            Curve.IsY2Axis = vertAxis == VerticalAxis.Right;
            var line = Curve.Line;
            line.IsVisible = LineDrawVisible;
            line.Color = LineDrawColor;
            line.Width = width;
            line.Style = dashStyle;
            line.StepType = interpolationType == InterpolationType.Constant ? StepType.ForwardStep : StepType.NonStep;
            var symbol = Curve.Symbol;
            symbol.IsVisible = pointerVisible && pointerStyle != PointerStyles.Nothing;
            symbol.Type = ToSymbolType(pointerStyle);
            symbol.Size = 2 * pointerSize;
            symbol.Fill = new Fill(PointerColor);
            symbol.Border.Color = pointerLineColor;
            symbol.Border.IsVisible = pointerLineVisible;
        }
    }
}
