/*
 * Tests the shared model base through a gravel model. It covers the parameter catalogue read from
 * the declarations, inputs kept as data items under fixed tags, and the rule that an input change
 * drops the output store unless clearing is suspended. It also checks that a deep clone gets its
 * own inputs and output.
 */
using System;
using System.Linq;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;
using Xunit;

namespace DalreNix.Plugins.XBeach.Common.Tests
{
    public class XBeach1DModelBaseTest : IDisposable
    {
        private readonly TemporaryDirectory directory = new TemporaryDirectory();

        public void Dispose()
        {
            directory.Dispose();
        }

        [Fact]
        public void GetPossibleParametersReadsTheParameterDeclarations()
        {
            var parameters = XBeach1DModelBaseHelper.GetPossibleParameters().ToList();

            var topt = parameters.Single(p => p.Name == "Topt");
            Assert.Equal("s", topt.Units);
            Assert.Equal("Wave height reduction", topt.Category);
            Assert.False(string.IsNullOrEmpty(topt.Description));
            // Parameters from other categories are in the same list, such as nx under grid
            // parameters.
            Assert.Contains(parameters, p => p.Name == "nx" && p.Category == "Grid parameters");
        }

        [Fact]
        public void InputsAndOutputTimeStepsAreKeptInDataItemsByTag()
        {
            // Clearing is suspended so that setting the bathymetry does not also affect the output
            // while the data items are checked.
            var model = new XBeachGravel1DModel { SuspendClearOutputOnInputChange = true };
            var bathymetry = new Transect(new[] { 0.0, 10.0 }, new[] { -1.0, 1.0 });

            model.Bathymetry = bathymetry;
            model.OutputTimeStepGlobal = TimeSpan.FromSeconds(2);

            Assert.Same(bathymetry, model.GetDataItemValueByTag("BathymetryTag"));
            Assert.Same(model.Tide, model.GetDataItemByTag("TideBoundaryConditionsTag").Value);
            Assert.Equal(TimeSpan.FromSeconds(2), model.OutputTimeStepGlobal);
            // Only the global step was set; the mean step keeps its one-hour value.
            Assert.Equal(TimeSpan.FromHours(1), model.OutputTimeStepMean);
        }

        [Fact]
        public void AnInputChangeClearsTheOutputUnlessClearingIsSuspended()
        {
            var model = new XBeachGravel1DModel();
            var path = XBeachOutputFile.Write(directory.Path);
            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(path);

            // Writing any tide value counts as an input change and drops the output store.
            model.Tide[100.0] = 1.6;
            Assert.Null(model.XBeachOutputNetCdfStore);
            Assert.Null(model.Bathymetry);

            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(path);
            // With clearing suspended, the same kind of change leaves the store in place.
            model.SuspendClearOutputOnInputChange = true;
            model.Tide[200.0] = 1.6;
            Assert.NotNull(model.XBeachOutputNetCdfStore);
        }

        [Fact]
        public void DeepCloneCopiesInputsAndOutputWithoutSharingThem()
        {
            var model = new XBeachGravel1DModel { Name = "Gravel" };
            var path = XBeachOutputFile.Write(directory.Path);
            model.XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(path);

            var clone = (XBeachGravel1DModel)model.DeepClone();
            // The clone opens its own store on the same file instead of sharing the instance.
            Assert.Equal(path, clone.XBeachOutputNetCdfStore.Path);
            Assert.NotSame(model.XBeachOutputNetCdfStore, clone.XBeachOutputNetCdfStore);
            // These edits affect only the clone: the tide edit clears the clone's output, while
            // the original keeps its store, its first tide value of 1.5 and its D50 of 0.01.
            clone.Tide[0.0] = 3.0;
            clone.GetParameter<double>("D50").Value = 0.02;

            Assert.Null(clone.XBeachOutputNetCdfStore);
            Assert.NotNull(model.XBeachOutputNetCdfStore);
            Assert.Equal("Gravel", clone.Name);
            Assert.Equal(1.5, model.Tide.Components[0].GetValues<double>().First());
            Assert.Equal(0.01, model.GetParameter<double>("D50").Value);
            Assert.Equal(model.Tide.Arguments[0].GetValues<double>(), clone.Tide.Arguments[0].GetValues<double>());
            Assert.NotSame(model.ProfileDefinition, clone.ProfileDefinition);
            // The cloned profile definition points back to the clone, not to the original model.
            Assert.Same(clone, clone.ProfileDefinition.Owner);
        }
    }
}
