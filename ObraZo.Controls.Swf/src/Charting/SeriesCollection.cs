/*
 * Keeps a chart's series list and its ZedGraph pane's curve list matching: every insert, replace,
 * remove or clear first settles which chart owns each series, then rebuilds the whole curve list
 * from the series. A series may be in one chart at a time, and only ChartSeries objects are
 * accepted.
 */
using System;
using System.Collections.ObjectModel;
using ObraZo.Controls.Swf.Charting.Series;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// The series of a <see cref="Chart"/>, kept in step with the curves of its ZedGraph pane.
    /// ZedGraph draws its curve list from last to first, so the curves are held in reverse order.
    /// </summary>
    internal sealed class SeriesCollection : Collection<IChartSeries>
    {
        private readonly Chart chart;

        internal SeriesCollection(Chart chart)
        {
            this.chart = chart;
        }

        protected override void InsertItem(int index, IChartSeries item)
        {
            Take(item);
            base.InsertItem(index, item);
            UpdateCurves();
        }

        protected override void SetItem(int index, IChartSeries item)
        {
            // Take runs before the old series is released, so putting a series back at the index
            // it already holds throws, because its Owner is still this chart.
            Take(item);
            ((ChartSeries)this[index]).Owner = null;
            base.SetItem(index, item);
            UpdateCurves();
        }

        protected override void RemoveItem(int index)
        {
            ((ChartSeries)this[index]).Owner = null;
            base.RemoveItem(index);
            UpdateCurves();
        }

        protected override void ClearItems()
        {
            foreach (var series in this)
            {
                ((ChartSeries)series).Owner = null;
            }
            base.ClearItems();
            UpdateCurves();
        }

        private void Take(IChartSeries item)
        {
            var series = item as ChartSeries;
            if (series == null)
            {
                throw new ArgumentException("Only the series of ObraZo.Controls.Swf.Charting.Series can be shown.");
            }
            if (series.Owner != null)
            {
                throw new InvalidOperationException("The series is already in a chart.");
            }
            series.Owner = chart;
        }

        private void UpdateCurves()
        {
            // The curves are rebuilt in reverse: series A, B, C give curves C, B, A, which
            // ZedGraph draws A first and C last, on top.
            var curves = chart.Pane.CurveList;
            curves.Clear();
            for (var i = Count - 1; i >= 0; i--)
            {
                curves.Add(((ChartSeries)this[i]).Curve);
            }
            chart.Changed(true);
        }
    }
}
