/*
 * Imports small semicolon-separated tide files through TideBoundaryImporter, onto a gravel model
 * or straight onto its tide. It checks the resulting time series and its interpolation, which
 * lines are dropped, and how an empty file or a target without a tide is refused.
 */
using System;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.IO.Import;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Functions.Filters;
using Xunit;

namespace DalreNix.Plugins.XBeach.Common.Tests
{
    public class TideBoundaryImporterTest : IDisposable
    {
        private readonly TemporaryDirectory directory = new TemporaryDirectory();

        public void Dispose()
        {
            directory.Dispose();
        }

        [Fact]
        public void FillsTheModelsTideFromATideFile()
        {
            var model = new XBeachGravel1DModel();
            // Switched on first, so the test can see the import turn the constant level off again.
            model.Tide.UseConstantWaterLevel = true;

            // The header line starting with "*" does not end up among the three times.
            new TideBoundaryImporter().ImportItem(directory.File("tide.csv", "* time [s]; level [m]\n0;1.0\n3600;2.5\n7200;1.0\n"), model);

            Assert.Equal(new[] { 0.0, 3600.0, 7200.0 }, model.Tide.Arguments[0].GetValues<double>());
            Assert.Equal(new[] { 1.0, 2.5, 1.0 }, model.Tide.Components[0].GetValues<double>());
            Assert.False(model.Tide.UseConstantWaterLevel);
            // 1800 s lies halfway between 0 s (1.0) and 3600 s (2.5), so linear interpolation
            // gives 1.75.
            Assert.Equal(1.75, model.Tide.Evaluate<double>(new VariableValueFilter<double>(model.Tide.Arguments[0], 1800.0)), 10);
            // 9000 s is past the last time of 7200 s, and the expected value is the level at that
            // last time, 1.0.
            Assert.Equal(1.0, model.Tide.Evaluate<double>(new VariableValueFilter<double>(model.Tide.Arguments[0], 9000.0)), 10);
        }

        [Fact]
        public void SkipsUnreadableLinesAndRepeatedTimes()
        {
            var model = new XBeachGravel1DModel();

            // The second "0" line repeats a time and "noon" is not a number, so only 0 → 1.0 and
            // 600 → 1.2 are kept; for a repeated time the first value wins.
            new TideBoundaryImporter().ImportItem(directory.File("tide.csv", "0;1.0\n0;9.0\nnoon;2.0\n600;1.2\n"), model.Tide);

            Assert.Equal(new[] { 0.0, 600.0 }, model.Tide.Arguments[0].GetValues<double>());
            Assert.Equal(new[] { 1.0, 1.2 }, model.Tide.Components[0].GetValues<double>());
        }

        [Fact]
        public void AnEmptyFileThrowsAndLeavesTheTide()
        {
            var model = new XBeachGravel1DModel();
            var path = directory.File("tide.csv", "");

            var exception = Assert.Throws<FormatException>(() => new TideBoundaryImporter().ImportItem(path, model));

            Assert.Equal(string.Format("File {0} appears to be empty", path), exception.Message);
            // The failed import leaves the tide with the five times it had before.
            Assert.Equal(5, model.Tide.Arguments[0].Values.Count);
        }

        [Fact]
        public void ATargetWithoutATideIsRefused()
        {
            var path = directory.File("tide.csv", "0;1.0\n");

            Assert.Throws<InvalidOperationException>(() => new TideBoundaryImporter().ImportItem(path, new ProfileDefinition()));
        }
    }
}
