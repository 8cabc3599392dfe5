/*
 * Runs the gravel model end to end inside an application holding the common and gravel plugins. It
 * covers engine runs in and out of process, failure without a run directory, importing an output
 * file into a model, and the cross-shore, time-series and runup exporters. It also checks that
 * output folders are cleaned up when the project is saved.
 */
using System;
using System.IO;
using System.Linq;
using DalreNix.Plugins.XBeach.Common;
using DalreNix.Plugins.XBeach.Common.IO.Export;
using DalreNix.Plugins.XBeach.Common.IO.Import;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Tests;
using DalreNix.Plugins.XBeach.Gravel.Models;
using log4net.Appender;
using log4net.Config;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow;
using Xunit;

namespace DalreNix.Plugins.XBeach.Gravel.Tests
{
    public class XBeachGravel1DModelRunTest : IDisposable
    {
        private readonly TemporaryDirectory directory = new TemporaryDirectory();
        private readonly Application application;

        public XBeachGravel1DModelRunTest()
        {
            application = new Application(new IPlugin[] { new XBeachCommonApplicationPlugin(), new XBeachGravelApplicationPlugin() });
            // The application is run before any model is created, run or saved through it.
            application.Run();
        }

        public void Dispose()
        {
            directory.Dispose();
        }

        private XBeachGravel1DModel NewModel()
        {
            // The model comes from the plugin's single model info and is added to the project
            // root, where running and saving the project reach it.
            var model = (XBeachGravel1DModel)application.Plugins.OfType<XBeachGravelApplicationPlugin>().Single().GetModelInfos().Single().CreateModel();
            application.Project.RootFolder.Add(model);
            return model;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheEngineRunsTheModelAndItsOutputIsRead(bool separateProcess)
        {
            var model = NewModel();
            model.ExplicitWorkingDirectory = directory.Path;
            model.RunEngineUsingSeparateProcess = separateProcess;
            // 1200 s of run time with global output every 60 s gives 1200/60 + 1 = 21 output
            // times.
            model.StopTime = model.StartTime.AddSeconds(1200);
            model.OutputTimeStepGlobal = TimeSpan.FromSeconds(60);

            Assert.Equal(ActivityStatus.Cleaned, application.RunActivity(model));

            Assert.Equal(Path.Combine(directory.Path, "xboutput.nc"), model.XBeachOutputNetCdfStore.Path);
            // Ordinal ordering puts the capitalised "Subg" before the lower-case names.
            Assert.Equal(new[] { "Subg", "gwlevel", "qx", "sedero", "uu", "zb", "zs" }, model.GlobalOutputVariables.Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(7, model.MeanOutputVariables.Count());
            var zb = model.GlobalOutputVariables.Single(f => f.Name == "zb");
            Assert.Equal(21, zb.Arguments[0].Values.Count);
            // The first global zb step equals the bathymetry the model gave the engine.
            Assert.Equal(model.Bathymetry.ZCoordinates, zb.Components[0].GetValues<double>().Take(model.Bathymetry.NumPoints));
            // 2401 gauge values over 1200 s fit one value every 0.5 s: 1200/0.5 + 1.
            Assert.Equal(2401, model.RunupGauge.Components.Single(c => c.Name == "zs").Values.Count);
            Assert.Equal(2401, model.RunupOutput.RelativeRunup.Components[0].Values.Count);
            Assert.Single(model.RunupOutput.Z2PercentRunup.Components[0].GetValues<double>());
            var z2 = model.RunupOutput.Z2PercentRunup.Components[0].GetValues<double>().Single();
            var z2Relative = model.RunupOutput.Z2PercentRunupRelative.Components[0].GetValues<double>().Single();
            Assert.InRange(z2, 1.5, model.RunupGauge.Components.Single(c => c.Name == "zs").GetValues<double>().Max());
            // The gap between absolute and relative 2% runup is the tide level subtracted, which
            // stays between 1.5 and 1.7 in the first 1200 s.
            Assert.InRange(z2 - z2Relative, 1.5, 1.7);
        }

        [Fact]
        public void ARunWithoutAWorkingDirectoryFailsWithTheModelsMessage()
        {
            // The log is captured in memory so the model's error message can be found after the
            // failed run.
            var log = new MemoryAppender();
            BasicConfigurator.Configure(log);
            var model = NewModel();

            Assert.Equal(ActivityStatus.Failed, application.RunActivity(model));

            Assert.Contains(log.GetEvents(), e => e.RenderedMessage.Contains("No run directory specified yet"));
            Assert.Null(model.XBeachOutputNetCdfStore);
        }

        [Fact]
        public void TheOutputImporterGivesASavedModelItsOutputAndBathymetry()
        {
            var model = NewModel();
            model.ExplicitWorkingDirectory = Directory.CreateDirectory(Path.Combine(directory.Path, "run")).FullName;
            var importer = application.Plugins.OfType<XBeachCommonApplicationPlugin>().Single().GetFileImporters().OfType<XBeach1DModelBaseOutputImporter>().Single();

            // The file lies outside the run directory, yet the store is expected on xboutput.nc
            // inside it. The bathymetry is taken from the first zb step (-1 at -10 m, not the
            // later -1.1).
            importer.ImportItem(XBeachOutputFile.Write(directory.Path), model);

            Assert.Equal(Path.Combine(model.ExplicitWorkingDirectory, "xboutput.nc"), model.XBeachOutputNetCdfStore.Path);
            Assert.Equal(new[] { -30.0, -20.0, -10.0, 0.0 }, model.Bathymetry.XCoordinates);
            Assert.Equal(new[] { -3.0, -2.0, -1.0, 0.0 }, model.Bathymetry.ZCoordinates);
            Assert.Throws<InvalidOperationException>(() => importer.ImportItem(directory.File("text.nc", "not netCDF"), model));
        }

        [Fact]
        public void TheOutputExportersWriteTheValuesAtATimeAPositionAndTheRunup()
        {
            var model = NewModel();
            model.Name = "Dune";
            model.ExplicitWorkingDirectory = Directory.CreateDirectory(Path.Combine(directory.Path, "run")).FullName;
            new XBeach1DModelBaseOutputImporter().ImportItem(XBeachOutputFile.Write(directory.Path), model);
            var crossShore = Path.Combine(directory.Path, "crossshore.csv");
            var timeSeries = Path.Combine(directory.Path, "timeseries.csv");
            var runup = Path.Combine(directory.Path, "runup.csv");

            // 15 s is not an output time. The expected row at -10 m carries the 10 s values, zb -1
            // and zs 1.6, followed by zs_mean, zs_min, zs_max and zs_var: 1.6, 1.5, 1.7 and 0.1.
            Assert.True(new CrossShoreOutputExporter { OutputTime = 15 }.Export(model, crossShore));
            Assert.True(new TimeSeriesExporter { CrossShorePosition = -10 }.Export(model, timeSeries));
            Assert.True(new RunupOutputExporter().Export(model, runup));
            // 400 s lies past the last output time of 20 s, so the export reports failure.
            Assert.False(new CrossShoreOutputExporter { OutputTime = 400 }.Export(model, crossShore));

            Assert.Contains("Time = 15 seconds", File.ReadAllLines(crossShore));
            Assert.Contains("-10;-1;1.6;1.6;1.5;1.7;0.1;", File.ReadAllLines(crossShore));
            // At -10 m, the 20 s row holds zb -1.1 and zs 1.7.
            Assert.Contains(File.ReadAllLines(timeSeries), l => l.StartsWith("20;-1.1;1.7;"));
            Assert.Contains(File.ReadAllLines(timeSeries), l => l.StartsWith(";;;;var;"));
            // At 10 s the gauge stands at -3 m with zs 2.4; subtracting the tide of about 1.5017
            // gives 0.898, written as 0.9.
            Assert.Contains("10;-3;2.4;0.9;", File.ReadAllLines(runup));
        }

        [Fact]
        public void OnSaveOrphanedOutputFoldersAreDeletedAndAModelsFolderKept()
        {
            var model = NewModel();
            model.Name = "Dune A";
            var dataDirectory = Path.Combine(directory.Path, "project_data");
            // The folder named after the model, with the space turned into an underscore and
            // "_output" appended, is kept on save. "Old_output" matches no model and is deleted,
            // while "notes" is left alone.
            var modelDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "Dune_A_output")).FullName;
            var staleDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "Old_output")).FullName;
            File.WriteAllText(Path.Combine(staleDirectory, "params.txt"), "");
            var otherDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "notes")).FullName;
            model.ExplicitWorkingDirectory = modelDirectory;
            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(XBeachOutputFile.Write(modelDirectory));

            application.SaveProject(dataDirectory);

            Assert.True(File.Exists(Path.Combine(modelDirectory, "xboutput.nc")));
            Assert.False(Directory.Exists(staleDirectory));
            Assert.True(Directory.Exists(otherDirectory));

            // Once the model has no output store, the next save removes its xboutput.nc.
            model.XBeachOutputNetCdfStore = null;
            application.SaveProject(dataDirectory);
            Assert.False(File.Exists(Path.Combine(modelDirectory, "xboutput.nc")));
        }
    }
}
