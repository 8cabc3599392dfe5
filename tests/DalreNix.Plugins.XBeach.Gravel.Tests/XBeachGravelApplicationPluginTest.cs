/*
 * Tests the gravel plugin's parts outside a running application: the template model with its
 * defaults, the measured-profile importer, PrepareCalculation building the grid, and the exporter
 * that writes params.txt with its side files. The exporter is also run under a culture that uses a
 * decimal comma.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Models.WaveInput;
using DalreNix.Plugins.XBeach.Common.Tests;
using DalreNix.Plugins.XBeach.Gravel.IO.Export;
using DalreNix.Plugins.XBeach.Gravel.IO.Import;
using DalreNix.Plugins.XBeach.Gravel.Models;
using Xunit;

namespace DalreNix.Plugins.XBeach.Gravel.Tests
{
    public class XBeachGravelApplicationPluginTest : IDisposable
    {
        private readonly XBeachGravelApplicationPlugin plugin = new XBeachGravelApplicationPlugin();
        private readonly TemporaryDirectory directory = new TemporaryDirectory();

        public void Dispose()
        {
            directory.Dispose();
        }

        private XBeachGravel1DModel NewModel()
        {
            return (XBeachGravel1DModel)plugin.GetModelInfos().Single().CreateModel();
        }

        [Fact]
        public void TheTemplateCreatesAGravelModelWithItsDefaults()
        {
            var model = NewModel();

            // The template runs for 360 s, and its tide rises from 1.5 to 2.0 at 3600 s and falls
            // back by 7200 s.
            Assert.Equal(TimeSpan.FromSeconds(360), model.StopTime - model.StartTime);
            Assert.Equal(new[] { 0.0, 1200.0, 3600.0, 6000.0, 7200.0 }, model.Tide.Arguments[0].GetValues<double>());
            Assert.Equal(new[] { 1.5, 1.7, 2.0, 1.7, 1.5 }, model.Tide.Components[0].GetValues<double>());
            Assert.Single(((XBeachWaveInputList)model.WaveInput).SpectrumList);
            Assert.Same(model, model.ProfileDefinition.Owner);
            Assert.Same(model, model.GravelParameters.Owner);
            Assert.Contains(typeof(XBeachGravel1DModel).Assembly, plugin.GetPersistentAssemblies());
        }

        [Fact]
        public void TheImporterBuildsTheProfileFromAMeasuredProfile()
        {
            var model = NewModel();
            var importer = plugin.GetFileImporters().OfType<MeasuredProfileImporter>().Single();

            // The importer takes the profile definition as its target and switches it to
            // construction from the measurement.
            importer.ImportItem(directory.File("profile.csv", "-50;-3\n0;1.5\n20;4\n"), model.ProfileDefinition);

            Assert.True(model.ProfileDefinition.ConstructFromMeasurement);
            // The calculation profile takes the measured x values as given.
            Assert.Equal(new[] { -50.0, 0.0, 20.0 }, model.ProfileDefinition.GetCalculationProfile().XCoordinates);
        }

        [Fact]
        public void TheImporterLeavesTheProfileWhenTheFileOrTargetIsWrong()
        {
            var model = NewModel();
            var importer = plugin.GetFileImporters().OfType<MeasuredProfileImporter>().Single();
            var empty = directory.File("empty.csv", "");

            Assert.Throws<FormatException>(() => importer.ImportItem(empty, model.ProfileDefinition));
            // The model itself is not an accepted target, so this import is refused as well.
            Assert.Throws<InvalidOperationException>(() => importer.ImportItem(directory.File("profile.csv", "0;1\n"), model));

            // Neither failed import switched the profile to measurement.
            Assert.False(model.ProfileDefinition.ConstructFromMeasurement);
        }

        [Fact]
        public void PrepareCalculationBuildsTheGridOverTheProfile()
        {
            var model = NewModel();
            var profile = model.ProfileDefinition.GetCalculationProfile();

            model.PrepareCalculation();

            var x = model.Bathymetry.XCoordinates.ToArray();
            // The grid has more points than the profile and is strictly ascending. It starts
            // seaward of the profile's first x and ends no further landward than its last.
            Assert.True(x.Length > profile.NumPoints);
            Assert.True(x.Zip(x.Skip(1), (a, b) => b > a).All(ascending => ascending));
            Assert.True(x.First() < profile.XMinimal && x.Last() <= profile.XMaximal);
            // The highest grid level matches the profile crest to one decimal place.
            Assert.Equal(profile.ZMaximal, model.Bathymetry.ZMaximal, 1);
            // Topt reads 12 once the calculation has been prepared.
            Assert.Equal(12.0, model.GetParameter<double>("Topt").Value);
        }

        [Fact]
        public void TheExporterWritesTheModelSetup()
        {
            var model = NewModel();
            var exporter = plugin.GetFileExporters().OfType<XBeachGravel1DModelExporter>().Single();

            Assert.True(exporter.Export(model, Path.Combine(directory.Path, "params.txt")));

            var parameters = File.ReadAllLines(Path.Combine(directory.Path, "params.txt"))
                                 .Where(l => l.Contains("="))
                                 .ToDictionary(l => l.Split('=')[0].Trim(), l => l.Split('=')[1].Trim());
            // nx counts cells, one fewer than grid points: 100 points give nx 99.
            Assert.Equal((model.Bathymetry.NumPoints - 1).ToString(CultureInfo.InvariantCulture), parameters["nx"]);
            Assert.Equal("360", parameters["tstop"]);
            Assert.Equal("0.01", parameters["D50"]);
            Assert.Equal("tide.txt", parameters["zs0file"]);
            // The file named by xfile holds one whitespace-separated value per grid point.
            Assert.Equal(model.Bathymetry.NumPoints, File.ReadAllText(Path.Combine(directory.Path, parameters["xfile"])).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length);
            // The first tide row is time 0, level 1.50 and a second column of 0.00.
            Assert.Equal("0   1.50   0.00", File.ReadAllLines(Path.Combine(directory.Path, "tide.txt")).First());
            Assert.Contains("Hm0      = 3.0", File.ReadAllLines(Path.Combine(directory.Path, "waves1.bnd")));
            // One params.txt line holds the first grid x followed by 0.
            Assert.Contains(model.Bathymetry.XMinimal.ToString(CultureInfo.InvariantCulture) + " 0", File.ReadAllLines(Path.Combine(directory.Path, "params.txt")));

            var culture = CultureInfo.CurrentCulture;
            // Dutch formatting uses a decimal comma, so this export shows whether numbers are
            // written independently of culture.
            CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            try
            {
                var commaDirectory = Directory.CreateDirectory(Path.Combine(directory.Path, "comma")).FullName;
                Assert.True(exporter.Export(model, Path.Combine(commaDirectory, "params.txt")));
                Func<string, string[]> settings = d => File.ReadAllLines(Path.Combine(d, "params.txt")).Where(l => !l.StartsWith("%")).ToArray();
                // Lines starting with "%" are left out; every other setting and the whole tide
                // file must match the first export exactly.
                Assert.Equal(settings(directory.Path), settings(commaDirectory));
                Assert.Equal(File.ReadAllLines(Path.Combine(directory.Path, "tide.txt")), File.ReadAllLines(Path.Combine(commaDirectory, "tide.txt")));
            }
            finally
            {
                // Restored in finally even when an assertion fails, so later tests see the
                // original formatting.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
