/*
 * Reads the small netCDF file from XBeachOutputFile through XBeachNetCdfOutputFunctionStore and
 * checks what the model builds from it. That covers the global and mean output functions, values
 * for scripting, the runup gauge with runup relative to the tide, and a file that is not netCDF.
 */
using System;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Scripting;
using DalreNix.Plugins.XBeach.Gravel.Models;
using Xunit;

namespace DalreNix.Plugins.XBeach.Common.Tests
{
    public class XBeachOutputTest : IDisposable
    {
        /// <summary>
        /// Times in the file are seconds, and the functions show them as DateTime offsets from this
        /// epoch.
        /// </summary>
        private static readonly DateTime Start = new DateTime(1970, 1, 1);

        private readonly TemporaryDirectory directory = new TemporaryDirectory();

        public void Dispose()
        {
            directory.Dispose();
        }

        [Fact]
        public void TheStoreGivesTheModelItsOutputFunctions()
        {
            var model = new XBeachGravel1DModel();

            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(XBeachOutputFile.Write(directory.Path));

            Assert.Equal(new[] { "zb", "zs" }, model.GlobalOutputVariables.Select(f => f.Name).OrderBy(n => n));
            var mean = model.MeanOutputVariables.Single();
            Assert.Equal("zs", mean.Name);
            // The zs_mean, zs_min, zs_max and zs_var variables become the four components of one
            // mean function named zs.
            Assert.Equal(new[] { "mean", "min", "max", "var" }, mean.Components.Select(c => c.Name));
            var zb = model.GlobalOutputVariables.Single(f => f.Name == "zb");
            // The globaltime dimension appears as an argument named Time; the spatial dimensions
            // keep their names.
            Assert.Equal(new[] { "Time", "globaly", "globalx" }, zb.Arguments.Select(a => a.Name));
            Assert.Equal(new[] { Start, Start.AddSeconds(10), Start.AddSeconds(20) }, zb.Arguments[0].GetValues<DateTime>());
            Assert.Equal(new[] { -30.0, -20.0, -10.0, 0.0 }, zb.Arguments[2].GetValues<double>());
            Assert.Equal("m", zb.Components[0].Unit.Symbol);

            // Without point variables, the global and mean output stay the same and there is no
            // runup gauge.
            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(XBeachOutputFile.Write(directory.Path, false));
            Assert.Equal(new[] { "zb", "zs" }, model.GlobalOutputVariables.Select(f => f.Name).OrderBy(n => n));
            Assert.Single(model.MeanOutputVariables);
            Assert.Null(model.RunupGauge);
        }

        [Fact]
        public void ScriptingReadsAllValuesAndTheValuesAtATime()
        {
            var store = new XBeachNetCdfOutputFunctionStore(XBeachOutputFile.Write(directory.Path));
            var zb = store.Functions.Single(f => f.Name == "zb");

            // 3 times × 1 globaly × 4 globalx gives 12 values.
            Assert.Equal(12, ScriptingHelper.GetAllValues<double>(zb).Length);
            Assert.Equal(new[] { -3.0, -2.0, -1.1, 0.0 }, ScriptingHelper.GetValuesAtTime(zb, Start.AddSeconds(20)));
            // 5 s is not one of the global output times (0, 10 and 20 s), and no values are
            // interpolated for it.
            Assert.Empty(ScriptingHelper.GetValuesAtTime(zb, Start.AddSeconds(5)));
        }

        [Fact]
        public void TheRunupGaugeIsThePointOfTypeOneAndItsRunupIsRelativeToTheTide()
        {
            var model = new XBeachGravel1DModel();

            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(XBeachOutputFile.Write(directory.Path));

            var gauge = model.RunupGauge;
            // The gauge is the point of type 1, the second one, so its values come from the second
            // column of point_zs and point_xz.
            Assert.Equal(new[] { 2.0, 2.2, 2.4, 2.2, 2.0 }, gauge.Components.Single(c => c.Name == "zs").GetValues<double>());
            Assert.Equal(new[] { -5.0, -4.0, -3.0, -4.0, -5.0 }, gauge.Components.Single(c => c.Name == "xz").GetValues<double>());
            var relative = model.RunupOutput.RelativeRunup;
            Assert.Equal(new[] { -5.0, -4.0, -3.0, -4.0, -5.0 }, relative.Components.Single(c => c.Name == "x").GetValues<double>());
            // The tide at time t is taken as 1.5 + 0.2·t/1200; at 10 s that is about 1.5017, so
            // the relative runup is 2.4 − 1.5017 ≈ 0.8983.
            var expected = new[] { 0.0, 5.0, 10.0, 15.0, 20.0 }.Select((t, i) => new[] { 2.0, 2.2, 2.4, 2.2, 2.0 }[i] - (1.5 + 0.2 * t / 1200));
            Assert.Equal(expected, relative.Components.Single(c => c.Name == "zs").GetValues<double>(), new ToleranceComparer());

            model.Tide.UseConstantWaterLevel = true;
            model.Tide.WaterLevel = 1.0;
            // Setting the store again makes the runup use the constant level of 1.0, which is
            // subtracted from every value.
            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(XBeachOutputFile.Write(directory.Path));
            Assert.Equal(new[] { 1.0, 1.2, 1.4, 1.2, 1.0 }, model.RunupOutput.RelativeRunup.Components.Single(c => c.Name == "zs").GetValues<double>(), new ToleranceComparer());
        }

        [Fact]
        public void AFileThatIsNotNetCdfGivesNoOutput()
        {
            var model = new XBeachGravel1DModel();
            var store = new XBeachNetCdfOutputFunctionStore(directory.File("xboutput.nc", "not netCDF"));

            model.XBeachOutputNetCdfStore = store;

            Assert.False(store.IsValidStore(true));
            // The model refuses a store that fails the validity check, so no output functions
            // appear.
            Assert.Null(model.XBeachOutputNetCdfStore);
            Assert.Empty(model.GlobalOutputVariables);
        }
    }
}
