/*
 * Exercises the cross-shore, time series and runup output views on a model named "Dune", whose
 * output is imported from a small file. xUnit builds a new instance, and so a new GuiTestContext
 * and temporary directory, for each test. The commands get the context as their Gui, so the open
 * and active views they see come from it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Common.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Commands;
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Tests;
using ObraZo.Controls.Swf.Charting;
using Xunit;

namespace DalreNix.Plugins.XBeach.Gui.Tests
{
    [Collection("Gui")]
    public class OutputViewsTest : IDisposable
    {
        /// <summary>
        /// Output times are expected as seconds after this instant: 0, 10 and 20 s give the three
        /// times checked below.
        /// </summary>
        private static readonly DateTime Start = new DateTime(1970, 1, 1);
        private readonly TemporaryDirectory directory = new TemporaryDirectory();
        private readonly GuiTestContext gui = new GuiTestContext();

        public OutputViewsTest()
        {
            gui.Model.Name = "Dune";
            // The name is set before the import; the cross-shore view title is expected to be
            // "Dune:" followed by its ViewInfo description.
            gui.ImportOutput(directory);
        }

        public void Dispose()
        {
            // The context goes first, so the views are closed and disposed before the directory
            // holding the output file is removed.
            gui.Dispose();
            directory.Dispose();
        }

        [Fact]
        public void TheCrossShoreViewShowsTheOutputTimesAndFollowsTheSelectedTime()
        {
            var view = gui.OpenView<CrossShoreOutputView>(new XBeach1DModelCrossShoreOutputWrapper(gui.Model));

            Assert.Equal("Dune:" + view.ViewInfo.Description, view.Text);
            Assert.Equal(new[] { Start, Start.AddSeconds(10), Start.AddSeconds(20) }, view.Times);
            Assert.Equal(Start, view.TimeSelectionStart);
            view.SetCurrentTimeSelection(Start.AddSeconds(20), null);
            Assert.Equal(Start.AddSeconds(20), view.TimeSelectionStart);
            Assert.NotEmpty(((ChartView)view.ChildViews.Single()).Chart.Series);
        }

        [Fact]
        public void TheCrossShoreAndTimeSeriesViewsOfAModelKeepOnePosition()
        {
            var crossShore = gui.OpenView<CrossShoreOutputView>(new XBeach1DModelCrossShoreOutputWrapper(gui.Model));
            // The position is set before the time series view exists. That view is expected to
            // open at -20, and moving its slider to the maximum is expected to move both views to
            // 0.
            crossShore.CurrentCrossShorePosition = -20;
            var timeSeries = gui.OpenView<TimeSeriesOutputView>(new XBeach1DModelTimSeriesOutputWrapper(gui.Model));

            Assert.Equal(-20, timeSeries.CurrentCrossShorePosition);
            var slider = GuiTestContext.Find<TrackBar>(timeSeries);
            slider.Value = slider.Maximum;
            Assert.Equal(0, timeSeries.CurrentCrossShorePosition);
            Assert.Equal(0, crossShore.CurrentCrossShorePosition);
        }

        [Fact]
        public void TheCommandsActOnTheOutputViews()
        {
            var crossShore = gui.OpenView<CrossShoreOutputView>(new XBeach1DModelCrossShoreOutputWrapper(gui.Model));
            // Opened last, the runup view is ActiveView, and that is what keeps the Z2% command
            // enabled until crossShore is made active.
            var runup = gui.OpenView<RunupOutputView>(new XBeach1DModelRunupOutputWrapper(gui.Model));
            var timeFormat = new SecondsTimeRepresentationCommand { Gui = gui };
            var position = new ShowCrossShorePositionCommand { Gui = gui };
            var z2Percent = new CalculateZ2PercentCommand { Gui = gui };

            var hours = new XBeachGravelElapsedTimeFormatProvider();
            timeFormat.Execute(hours);
            Assert.Same(hours, crossShore.CustomDateTimeFormatProvider);
            Assert.Same(hours, runup.CustomDateTimeFormatProvider);
            Assert.False(timeFormat.Checked);

            Assert.True(z2Percent.Enabled);
            z2Percent.Execute(true);
            Assert.True(runup.CalculateR2Percent);
            Assert.True(z2Percent.Checked);

            gui.ActiveView = crossShore;
            Assert.False(z2Percent.Enabled);
            position.Execute(false);
            Assert.False(crossShore.ShowCurrentCrossShorePosition);
            Assert.False(position.Checked);
        }
    }
}
