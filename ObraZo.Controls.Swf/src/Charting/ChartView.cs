using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls.Swf.Charting.Series;
using ObraZo.Controls.Swf.Charting.Tools;
using ObraZo.Utils;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// A view that draws a chart of series (with ZedGraph). The user zooms by dragging a rectangle
    /// or with the mouse wheel, pans with the middle button (or Ctrl and the left button), undoes a
    /// zoom from the right-click menu, and shows or hides a series by clicking it in the legend.
    /// Mouse and key events of the chart are raised by the view, in its client pixels.
    /// The view drags its own zoom rectangle: ZedGraph's draws it with Windows GDI calls, which
    /// Mono does not have.
    /// </summary>
    public class ChartView : UserControl, IView
    {
        private readonly ChartControl control;
        private readonly Chart chart;
        private readonly ChartZoom zoom = new ChartZoom();
        private readonly List<IChartTool> tools = new List<IChartTool>();
        private IChartTool mouseTool;
        private Point? zoomStart;
        private Point zoomEnd;
        private TimeNavigatableLabelFormatProvider dateTimeLabelFormatProvider;
        private int selectedPointIndex = -1;

        public ChartView()
        {
            // ZedGraph keeps its wheel zoom, but never starts a drag zoom (no button for it).
            control = new ChartControl { Dock = DockStyle.Fill, ZoomButtons = MouseButtons.None, ZoomButtons2 = MouseButtons.None };
            chart = new Chart(this, control.GraphPane);
            control.BeforePaint += (s, e) => chart.Prepare(e.Graphics);
            control.AfterPaint += (s, e) => PaintOverChart(e.Graphics);
            control.Resized += (s, e) => chart.Changed(true);
            control.MouseDownEvent += OnChartMouseDown;
            control.MouseMoveEvent += OnChartMouseMove;
            control.MouseUpEvent += OnChartMouseUp;
            control.KeyDown += (s, e) => OnKeyDown(e);
            control.KeyUp += (s, e) => OnKeyUp(e);
            Controls.Add(control);
        }

        public IChart Chart
        {
            get { return chart; }
        }

        /// <summary>
        /// The title above the chart (none when empty).
        /// </summary>
        public string Title
        {
            get { return chart.Title; }
            set { chart.Title = value; }
        }

        public bool AllowPanning
        {
            get { return control.IsEnableHPan; }
            set
            {
                control.IsEnableHPan = value;
                control.IsEnableVPan = value;
            }
        }

        public bool WheelZoom
        {
            get { return control.IsEnableWheelZoom; }
            set { control.IsEnableWheelZoom = value; }
        }

        /// <summary>
        /// Zooming by dragging a rectangle.
        /// </summary>
        public IZoomUsing Zoom
        {
            get { return zoom; }
        }

        /// <summary>
        /// The index of the point of the first series that is marked with a ring; -1 for none.
        /// </summary>
        public int SelectedPointIndex
        {
            get { return selectedPointIndex; }
            set
            {
                selectedPointIndex = value;
                InvalidateChart();
            }
        }

        /// <summary>
        /// Formats the labels of a time axis (<see cref="TimeNavigatableLabelFormatProvider.GetLabel"/>,
        /// for the span of the axis) and, when its ShowRangeLabel is set, the range of the axis under
        /// its title (GetRangeLabel, with GetUnits when ShowUnits is set). Null: ZedGraph's dates.
        /// </summary>
        public TimeNavigatableLabelFormatProvider DateTimeLabelFormatProvider
        {
            get { return dateTimeLabelFormatProvider; }
            set
            {
                dateTimeLabelFormatProvider = value;
                chart.Changed(false);
            }
        }

        public object Data { get; set; }

        public Image Image { get; set; }

        public ViewInfo ViewInfo { get; set; }

        internal GraphPane Pane
        {
            get { return chart.Pane; }
        }

        internal bool IsTimeAxis
        {
            get { return chart.IsTimeAxis; }
        }

        /// <summary>
        /// Shows a series of the chart that is hidden.
        /// </summary>
        public void EnsureVisible(object item)
        {
            var series = item as IChartSeries;
            if (series != null && chart.Series.Contains(series))
            {
                series.Visible = true;
            }
        }

        public IRulerTool NewRulerTool()
        {
            // The ruler gets the mouse after the other tools, so that they can be grabbed.
            var tool = new RulerTool(this);
            tools.Add(tool);
            return tool;
        }

        public ICursorLineTool NewCursorLineTool(CursorLineToolStyles style, Color color, int width, DashStyle dashStyle)
        {
            var tool = new CursorLineTool(this, style, color, width, dashStyle);
            tools.Insert(0, tool);
            return tool;
        }

        public IRectangleTool NewRectangleTool()
        {
            var tool = new RectangleTool(this);
            tools.Insert(0, tool);
            return tool;
        }

        /// <summary>
        /// The first tool of the type, or null.
        /// </summary>
        public T GetTool<T>() where T : class
        {
            return tools.OfType<T>().FirstOrDefault();
        }

        internal void InvalidateChart()
        {
            control.Invalidate();
        }

        internal void SetCursor(Cursor cursor)
        {
            control.Cursor = cursor;
        }

        internal bool IsInPlot(Point location)
        {
            return Pane.Chart.Rect.Contains(location);
        }

        /// <summary>
        /// The x and left-axis y values at a point in client pixels.
        /// </summary>
        internal void ToValues(Point location, out double x, out double y)
        {
            chart.EnsureScale();
            Pane.ReverseTransform(location, out x, out y);
        }

        /// <summary>
        /// The point in client pixels of an x and a left-axis y value, as last drawn.
        /// </summary>
        internal PointF ToPixels(double x, double y)
        {
            return new PointF(Pane.XAxis.Scale.Transform(x), Pane.YAxis.Scale.Transform(y));
        }

        /// <summary>
        /// The nearest point of the plot area.
        /// </summary>
        internal Point ClampToPlot(Point location)
        {
            var plot = Pane.Chart.Rect;
            return new Point((int)Math.Max(plot.Left, Math.Min(plot.Right, location.X)),
                             (int)Math.Max(plot.Top, Math.Min(plot.Bottom, location.Y)));
        }

        private void PaintOverChart(Graphics g)
        {
            var first = chart.Series.FirstOrDefault() as ChartSeries;
            if (first != null && first.Visible && selectedPointIndex >= 0 && selectedPointIndex < first.Curve.NPts
                && !first.Curve[selectedPointIndex].IsInvalid)
            {
                var point = first.Curve[selectedPointIndex];
                var center = new PointF(Pane.XAxis.Scale.Transform(point.X),
                                        first.Curve.GetYAxis(Pane).Scale.Transform(point.Y));
                using (var pen = new Pen(Color.Red, 2))
                {
                    g.DrawEllipse(pen, center.X - 6, center.Y - 6, 12, 12);
                }
            }
            foreach (var tool in tools)
            {
                tool.Paint(g);
            }
            if (zoomStart.HasValue)
            {
                using (var pen = new Pen(Color.DimGray) { DashStyle = DashStyle.Dash })
                {
                    var start = zoomStart.Value;
                    g.DrawRectangle(pen, Math.Min(start.X, zoomEnd.X), Math.Min(start.Y, zoomEnd.Y),
                                    Math.Abs(zoomEnd.X - start.X), Math.Abs(zoomEnd.Y - start.Y));
                }
            }
        }

        private bool OnChartMouseDown(ZedGraphControl sender, MouseEventArgs e)
        {
            control.Focus();
            OnMouseDown(e);
            if (e.Button == MouseButtons.Left && ToggleSeriesInLegend(e.Location))
            {
                return true;
            }
            mouseTool = tools.FirstOrDefault(t => t.OnMouseDown(e));
            if (mouseTool == null && zoom.Allow && e.Button == MouseButtons.Left && ModifierKeys == Keys.None && IsInPlot(e.Location))
            {
                zoomStart = zoomEnd = e.Location;
            }
            return mouseTool != null;
        }

        private bool OnChartMouseMove(ZedGraphControl sender, MouseEventArgs e)
        {
            OnMouseMove(e);
            if (mouseTool != null)
            {
                return mouseTool.OnMouseMove(e);
            }
            if (zoomStart.HasValue && e.Button == MouseButtons.Left)
            {
                zoomEnd = ClampToPlot(e.Location);
                InvalidateChart();
                return true;
            }
            return tools.Any(t => t.OnMouseMove(e));
        }

        private bool OnChartMouseUp(ZedGraphControl sender, MouseEventArgs e)
        {
            OnMouseUp(e);
            var tool = mouseTool;
            mouseTool = null;
            if (tool != null)
            {
                return tool.OnMouseUp(e);
            }
            return FinishZoom(e.Location) || tools.Any(t => t.OnMouseUp(e));
        }

        /// <summary>
        /// Zooms into the dragged rectangle, as ZedGraph would (undone from its right-click menu);
        /// false when there was no drag of more than 4 pixels each way.
        /// </summary>
        private bool FinishZoom(Point location)
        {
            if (!zoomStart.HasValue)
            {
                return false;
            }
            var start = zoomStart.Value;
            var end = ClampToPlot(location);
            zoomStart = null;
            InvalidateChart();
            if (Math.Abs(end.X - start.X) <= 4 || Math.Abs(end.Y - start.Y) <= 4)
            {
                return false;
            }
            double x1, x21, y1, y21, x2, x22, y2, y22;
            Pane.ReverseTransform(start, out x1, out x21, out y1, out y21);
            Pane.ReverseTransform(end, out x2, out x22, out y2, out y22);
            Pane.ZoomStack.Push(Pane, ZoomState.StateType.Zoom);
            SetRange(Pane.XAxis.Scale, x1, x2);
            SetRange(Pane.YAxis.Scale, y1, y2);
            SetRange(Pane.Y2Axis.Scale, y21, y22);
            chart.Changed(true);
            return true;
        }

        private static void SetRange(Scale scale, double value1, double value2)
        {
            scale.Min = Math.Min(value1, value2);
            scale.Max = Math.Max(value1, value2);
        }

        private bool ToggleSeriesInLegend(Point location)
        {
            int index;
            if (!Pane.Legend.IsVisible || !Pane.Legend.FindPoint(location, Pane, Pane.CalcScaleFactor(), out index) || index < 0)
            {
                return false;
            }
            // The legend lists the curves in reverse (the order of the series), while FindPoint
            // counts them in the order of the curve list.
            var listed = Pane.CurveList.Where(c => c.Label.IsVisible && !string.IsNullOrEmpty(c.Label.Text)).ToList();
            var position = listed.IndexOf(Pane.CurveList[index]);
            if (position < 0)
            {
                return false;
            }
            var series = ((SeriesCurve)listed[listed.Count - 1 - position]).Series;
            series.Visible = !series.Visible;
            return true;
        }
    }
}
