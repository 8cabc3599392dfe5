using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Models.WaveInput;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    /// <summary>
    /// 1D XBeach model for gravel profiles.
    /// </summary>
    [Entity]
    public class XBeachGravel1DModel : XBeach1DModelBase
    {
        private ProfileDefinition profileDefinition;
        private ParametersInput gravelParameters;
        private GridOptimizationSettings gridOptimizationSettings;

        public XBeachGravel1DModel()
        {
            // The default run lasts 360 s, which covers only the start of the 7200 s tide series.
            StopTime = StartTime.AddSeconds(360);
            GridOptimizationSettings = new GridOptimizationSettings();

            ProfileDefinition = new ProfileDefinition();

            GravelParameters = new ParametersInput();
            
            // A single spectral wave condition is the default; PrepareCalculation needs at least
            // one entry in this list.
            WaveInput = new XBeachWaveInputList(new EventedList<XBeachWaveInputSpectral>
                                                    {
                                                        new XBeachWaveInputSpectral()
                                                    });
            
            // The tide is a time series in seconds: it rises from 1.5 to a peak of 2.0 at 3600 s
            // and falls back to 1.5 at 7200 s, symmetric about the peak.
            Tide.UseConstantWaterLevel = false;
            Tide[0.0] = 1.5;
            Tide[1200.0] = 1.7;
            Tide[3600.0] = 2.0;
            Tide[6000.0] = 1.7;
            Tide[7200.0] = 1.5;
        }

        public virtual ProfileDefinition ProfileDefinition
        {
            get { return profileDefinition; }
            // Assigning the profile makes this model its owner; null is accepted and leaves no
            // owner to set.
            protected set
            {
                profileDefinition = value;
                if (profileDefinition != null)
                {
                    profileDefinition.Owner = this;
                }
            }
        }

        public virtual GridOptimizationSettings GridOptimizationSettings
        {
            get { return gridOptimizationSettings; }
            protected set { gridOptimizationSettings = value; }
        }

        public ParametersInput GravelParameters
        {
            get { return gravelParameters; }
            // Assigning the parameters makes this model their owner; null is accepted.
            protected set
            {
                gravelParameters = value;
                if (gravelParameters != null)
                {
                    gravelParameters.Owner = this;
                }
            }
        }

        protected override void OnClearOutput()
        {
            // The bathymetry is cleared together with the output because the next run generates it
            // again, possibly with a different number of grid points.
            Bathymetry = null; // will be regenerated, might be a different size then the one in previous run

            base.OnClearOutput();
        }

        public override IEnumerable<object> GetDirectChildren()
        {
            // The profile and gravel parameters are listed after the base children, so they are
            // reached along with them.
            return base.GetDirectChildren().Concat(new object[]
                                                       {
                                                           ProfileDefinition,
                                                           GravelParameters
                                                       });
        }

        public override IList<string> GlobalOutputParameters
        {
            // The global and mean output lists hold the same variables; each call returns a new
            // list.
            get { return new List<string> { "gwlevel", "Subg", "sedero", "qx", "uu", "zs", "zb" }; }
        }

        public override IList<string> MeanOutputParameters
        {
            get { return new List<string> { "gwlevel", "Subg", "sedero", "qx", "uu", "zs", "zb" }; }
        }

        public override IList<string> PointOutputParameters
        {
            // No point output is requested, so both the parameter and location lists are empty.
            get { return new List<string>(); }
        }

        public override IList<double> PointOutputLocations
        {
            get { return new List<double>(); }
        }

        public override void PrepareCalculation()
        {
            // The grid is rebuilt on every run from the current calculation profile, water level,
            // peak period and wave height, so a change to any of these alters the grid size and
            // node positions. The grid is made from the inputs and is no input change itself, so
            // setting it clears no output.
            var suspend = SuspendClearOutputOnInputChange;
            SuspendClearOutputOnInputChange = true;
            Bathymetry = XBeach1DModelBaseHelper.GenerateComputationGridAndBathymetry(ProfileDefinition.GetCalculationProfile(), 
                                                                                      this.GetWaterLevel(), this.GetPeakPeriod(), this.GetWaveHeight(),
                                                                                      GridOptimizationSettings);
            SuspendClearOutputOnInputChange = suspend;

            // Topt is set to the longest peak period over all spectra; for a bimodal spectrum
            // the larger of its two periods counts, e.g. periods 8 and 12 give 12. Max throws if
            // the spectrum list is empty, so at least one spectrum must be present.
            this.GetParameter<double>("Topt").Value = ((XBeachWaveInputList)WaveInput).SpectrumList.Max(i => i.Mode == XBeachSpectrumMode.UniModal
                                                                                 ? i.WavePeriod
                                                                                 : Math.Max(i.WavePeriod, i.WavePeriod2));
        }

        /// <summary>
        /// Configures <see cref="XBeach1DModelBase.ModelParameters"/> with the initial
        /// set of default XBeach parameters.
        /// </summary>
        protected override void InitializeParameters()
        {
            var possibleParameters = XBeach1DModelBaseHelper.GetPossibleParameters().ToArray();

            // physical processes
            this.AddParameter(possibleParameters, "morphology", false, false);
            this.AddParameter(possibleParameters, "sedtrans", false, false);
            this.AddParameter(possibleParameters, "gwflow", true, false);
            this.AddParameter(possibleParameters, "gwnonh", true, false);
            this.AddParameter(possibleParameters, "swave", false, false);
            this.AddParameter(possibleParameters, "nonh", true, false);

            // numerics
            this.AddParameter(possibleParameters, "front", "nonh_1d", true);
            this.AddParameter(possibleParameters, "left", "neumann", true);
            this.AddParameter(possibleParameters, "right", "neumann", true);
            this.AddParameter(possibleParameters, "back", "abs_1d", true);
            this.AddParameter(possibleParameters, "epsi", -1.0, false);
            this.AddParameter(possibleParameters, "kx", 0.01, true);
            this.AddParameter(possibleParameters, "aquiferbot", 0.0, true);

            // groundwater
            this.AddParameter(possibleParameters, "gw0", 0.0, true);
            this.AddParameter(possibleParameters, "gwscheme", "turbulent", false);
            this.AddParameter(possibleParameters, "gwReturb", 50.0, true);
            this.AddParameter(possibleParameters, "solver", "tridiag", true);
            this.AddParameter(possibleParameters, "dispc", -1.0, true);

            // wave height reduction
            this.AddParameter(possibleParameters, "Topt", 10.0, false);
            this.AddParameter(possibleParameters, "por", 0.4, false);

            // sediment processes
            this.AddParameter(possibleParameters, "D50", 0.01, false);
            this.AddParameter(possibleParameters, "D90", 0.015, false);
            this.AddParameter(possibleParameters, "form", "nielsen2006", false);
            this.AddParameter(possibleParameters, "fsed", 0.025, false);
            this.AddParameter(possibleParameters, "phit", 25.0, false);
            this.AddParameter(possibleParameters, "reposeangle", 35.0, false);

            this.AddParameter(possibleParameters, "rugdepth", 0.01, true);
        }

        public override ObraZo.Shell.Core.IProjectItem DeepClone()
        {
            var clone = (XBeachGravel1DModel)base.DeepClone();

            // Setting the copied profile and grid settings on the clone would otherwise count as
            // input changes and clear its output, so clearing is suspended on the clone while they are set.
            clone.SuspendClearOutputOnInputChange = true;
            // The profile is replaced with a separate copy, and its owner becomes the clone
            // through the setter, so edits to one model's profile do not reach the other.
            clone.ProfileDefinition = ProfileDefinition.DeepClone() as ProfileDefinition;
            clone.GridOptimizationSettings = GridOptimizationSettings.DeepClone() as GridOptimizationSettings;
            clone.RunupOutput = RunupOutput == null ? null : RunupOutput.DeepClone() as RunupOutput;
            clone.SuspendClearOutputOnInputChange = false;
            
            return clone;
        }
    }
}
