using System;
using System.Windows.Forms;
using ZedGraph;

namespace ObraZo.Controls.Swf.Charting
{
    /// <summary>
    /// The ZedGraph control that fills a <see cref="ChartView"/>: it lets the view prepare the chart
    /// before ZedGraph draws it, and draw its tools over it afterwards.
    /// </summary>
    internal sealed class ChartControl : ZedGraphControl
    {
        internal event PaintEventHandler BeforePaint;

        internal event PaintEventHandler AfterPaint;

        internal event EventHandler Resized;

        protected override void OnPaint(PaintEventArgs e)
        {
            BeforePaint?.Invoke(this, e);
            base.OnPaint(e);
            AfterPaint?.Invoke(this, e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Resized?.Invoke(this, e);
        }
    }
}
