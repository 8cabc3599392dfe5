/*
 * Abstract base for a one-dimensional XBeach time-dependent model. It keeps its inputs (tide,
 * bathymetry and structure transects, wave input, output time steps) as tagged data items and
 * drives an engine through IXBeachApi. OnInitialize checks the bathymetry and working directory,
 * writes the parameter file and starts the engine in-process or in a separate process. OnExecute
 * steps the engine until StopTime, and OnCleanup disposes it and loads results from xboutput.nc.
 * Assigning the output store recomputes the derived runup values, and changing the working
 * directory moves or reloads that output.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Utils.Aop;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Common.Api;
using DalreNix.Plugins.XBeach.Common.Models.WaveInput;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Functions;
using ObraZo.Utils.Remoting;
using DalreNix.Plugins.XBeach.Common.Properties;
using ObraZo.Utils.Collections.Generic;
using System.Collections.Generic;
using System;
using ObraZo.Units.Generics;
using System.IO;
using log4net;


namespace DalreNix.Plugins.XBeach.Common.Models
{
    [Entity]
    public abstract class XBeach1DModelBase : TimeDependentModelBase
    {
        #region Fields
        /// <summary>
        /// Engine handle; null before OnInitialize and after OnCleanup. OnExecute and OnFinish
        /// dereference it without a null check.
        /// </summary>
        private IXBeachApi XBeach;
        /// <summary>
        /// Backing field for the netCDF output store; the public getter hides it when the store
        /// fails validation.
        /// </summary>
        private XBeachNetCdfOutputFunctionStore xBeachOutputNetCdfStore;
        private bool runEngineUsingSeparateProcess;
        private bool overWriteModelSetup;
        private IList<DateTime> outputTimeStepsMean;
        private double profileOrientation;
        private IEventedList<IXBeachModelParameter> parameters;
        private RunupOutput runupOutput;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a list of quantities which should be saved in the global output file.
        /// </summary>
        public abstract IList<String> GlobalOutputParameters { get; }

        /// <summary>
        /// Gets a list of quantities which should be saved in the mean output file.
        /// </summary>
        public abstract IList<String> MeanOutputParameters { get; }

        /// <summary>
        /// Gets a list of quantities which should be saved in the point output file.
        /// </summary>
        public abstract IList<String> PointOutputParameters { get; }

        /// <summary>
        /// Gets a list of point x-coords which the given quantities are extracted at.
        /// </summary>
        public abstract IList<double> PointOutputLocations { get; }

        /// <summary>
        /// Initializes the extended XBeach parameters.
        /// </summary>
        protected abstract void InitializeParameters();
        
        /// <summary>
        /// Activity is executed in a separate process when set to true
        /// </summary>
        public bool RunEngineUsingSeparateProcess
        {
            get { return runEngineUsingSeparateProcess; }
            set { runEngineUsingSeparateProcess = value; }
        }

        /// <summary>
        /// Overwrite model setup
        /// </summary>
        /// 
        public bool OverWriteModelSetup
        {
            get { return overWriteModelSetup; }
            set { overWriteModelSetup = value; }
        }

        /// <summary>
        /// The getter reads the Parameter held by the tagged data item. The setter writes into that
        /// same Parameter instead of replacing the item's value. The cast throws if the tagged item
        /// holds another type.
        /// </summary>
        public TimeSpan OutputTimeStepGlobal
        {
            get { return ((Parameter<TimeSpan>)GetDataItemValueByTag("GlobalOutputTimeStepTag")).Value; }
            set { ((Parameter<TimeSpan>)GetDataItemByTag("GlobalOutputTimeStepTag").Value).Value = value; }
        }

        public TimeSpan OutputTimeStepMean
        {
            get { return ((Parameter<TimeSpan>)GetDataItemValueByTag("MeanOutputTimeStepTag")).Value; }
            set { ((Parameter<TimeSpan>)GetDataItemByTag("MeanOutputTimeStepTag").Value).Value = value; }
        }

        public IList<DateTime> OutputTimeStepsMean
        {
            get { return outputTimeStepsMean; }
            private set { outputTimeStepsMean = value; }
        }

        public TimeSpan OutputTimeStepPoint
        {
            get { return ((Parameter<TimeSpan>)GetDataItemValueByTag("PointOutputTimeStepTag")).Value; }
            set { ((Parameter<TimeSpan>)GetDataItemByTag("PointOutputTimeStepTag").Value).Value = value; }
        }

        /// <summary>
        /// Gets or sets the wave input conditions for the model
        /// </summary>
        public IXBeachInput WaveInput
        {
            // The constructor seeds this item with a wave input list containing one spectral wave
            // input.
            get { return (IXBeachInput)GetDataItemValueByTag("WaveInputTag"); }
            set { GetDataItemByTag("WaveInputTag").Value = value; }
        }

        public ITransect Bathymetry
        {
            get { return (ITransect)GetDataItemValueByTag("BathymetryTag"); }
            set { GetDataItemByTag("BathymetryTag").Value = value; }
        }

        public ITransect Structure
        {
            // The structure transect is stored under the "NeLayerTag" data item, not a tag named
            // after the property.
            get { return (ITransect)GetDataItemValueByTag("NeLayerTag"); }
            set { GetDataItemByTag("NeLayerTag").Value = value; }
        }

        public double ProfileOrientation
        {
            get { return profileOrientation; }
            set { profileOrientation = value; }
        }

        public XBeachTideBoundaryCondition Tide
        {
            get { return (XBeachTideBoundaryCondition)GetDataItemValueByTag("TideBoundaryConditionsTag"); }
            set { GetDataItemByTag("TideBoundaryConditionsTag").Value = value; }
        }

        /// <summary>
        /// Gets the list of extended XBeach parameters managed as a tabular list in the slim/grid view.
        /// </summary>
        public IEventedList<IXBeachModelParameter> Parameters
        {
            get { return parameters; }
            private set { parameters = value; }
        }

        /// <summary>
        /// Gets the extracted global output once it has been extracted from the netCDF output file.
        /// </summary>
        public IEnumerable<IFunction> GlobalOutputVariables
        {
            get
            {
                // Delegates to the extension helper with the "_global" suffix; mean output uses
                // "_mean" the same way.
                return XBeach1DModelBaseExtensions.GetOutputVariables(this, "_global");
            }
        }

        /// <summary>
        /// Gets the extracted mean output once it has been extracted from the netCDF output file.
        /// </summary>
        public IEnumerable<IFunction> MeanOutputVariables
        {
            get
            {
                return XBeach1DModelBaseExtensions.GetOutputVariables(this, "_mean");
            }
        }

        /// <summary>
        /// Gets the runup gauge function.
        /// </summary>
        public IFunction RunupGauge
        {
            get
            {
                // Goes through the validating property, so an invalid or missing store yields null
                // rather than an exception.
                if (XBeachOutputNetCdfStore == null)
                {
                    return null;
                }

                // Exact name match; returns null when the store has no function with this name.
                return XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "Runup gauge");
            }
        }

        public XBeachNetCdfOutputFunctionStore XBeachOutputNetCdfStore
        {
            get
            {
                // Validity is checked on every read. A store that is assigned but invalid
                // therefore reads as null while the field still holds it.
                if (xBeachOutputNetCdfStore != null && xBeachOutputNetCdfStore.IsValidStore(true))
                {
                    return xBeachOutputNetCdfStore;
                }
                return null;
            }
            set
            {
                xBeachOutputNetCdfStore = value;
                // Runs on every assignment, including null, so clearing output also refreshes the
                // runup values.
                RefreshDerivedOutput();
            }
        }

        public RunupOutput RunupOutput
        {
            get { return runupOutput; }
            protected set { runupOutput = value; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        protected XBeach1DModelBase()
        {
            // The defaults are a separate-process engine, overwriting the setup, an orientation of
            // 270, and a one-hour run.
            RunEngineUsingSeparateProcess = true;
            OverWriteModelSetup = true;
            this.RunupOutput = new RunupOutput();
            OutputTimeStepsMean = new List<DateTime>();
            Parameters = new EventedList<IXBeachModelParameter>();
            ProfileOrientation = 270;
            // The start date matches the epoch that OnExecute subtracts from the engine time, so
            // engine time and model time coincide by default.
            StartTime = new DateTime(1970, 01, 01);
            StopTime = StartTime.AddHours(1);
            // Output clearing is suspended while the input data items are added, so building the
            // inputs does not clear output; it is re-enabled after InitializeParameters.
            this.SuspendClearOutputOnInputChange = true;
            AddDataItem(new XBeachTideBoundaryCondition()
            {
                UseConstantWaterLevel = true,
                WaterLevel = 0.0
            }, DataItemRole.Input, "TideBoundaryConditionsTag");
            this.AddDataItem(new Transect(), Resources.XBeach1DModelBase_XBeach1DModelBase_Bathymetry,
                             DataItemRole.Input, "BathymetryTag");
            this.AddDataItem(new Transect(), Resources.XBeach1DModelBase_XBeach1DModelBase_Structure,
                             DataItemRole.Input, "NeLayerTag");
            // Added directly to dataItems with IXBeachInput as the declared value type, wrapping a
            // list that holds one spectral input.
            this.dataItems.Add(new DataItem(
                                   new XBeachWaveInputList(new EventedList<XBeachWaveInputSpectral>()
                                                               {
                                                                   new XBeachWaveInputSpectral()
                                                               }), Resources.XBeach1DModelBase_XBeach1DModelBase_Wave_input,
                                   typeof (IXBeachInput), DataItemRole.Input, "WaveInputTag"));
            // The runup gauge output item starts with a null value.
            this.dataItems.Add(
                new DataItem(null,
                             Resources.
                                 XBeach1DModelBase_XBeach1DModelBase_Runup_gauge,
                             typeof (Function), DataItemRole.Output, "RunupGauge"));
            // Default output intervals are 1 second global, 1 hour mean and 500 milliseconds
            // point.
            this.AddDataItem(new Parameter<TimeSpan>(Resources.XBeach1DModelBase_XBeach1DModelBase_tintg)
            {
                Value = new TimeSpan(0, 0, 0, 1, 0)
            }, DataItemRole.Input, "GlobalOutputTimeStepTag");
            this.AddDataItem(new Parameter<TimeSpan>(Resources.XBeach1DModelBase_XBeach1DModelBase_tintm)
            {
                Value = new TimeSpan(0, 1, 0, 0, 0)
            }, DataItemRole.Input, "MeanOutputTimeStepTag");
            this.AddDataItem(new Parameter<TimeSpan>(Resources.XBeach1DModelBase_XBeach1DModelBase_tintp)
            {
                Value = new TimeSpan(0, 0, 0, 0, 500)
            }, DataItemRole.Input, "PointOutputTimeStepTag");

            // The abstract override runs inside the base constructor, before any derived
            // constructor body has executed.
            InitializeParameters();
            this.SuspendClearOutputOnInputChange = false;
            ((INotifyPropertyChanged)this).PropertyChanged += OnModelPropertyChanged;
        }

        #region Output

        private static readonly ILog Log = LogManager.GetLogger(typeof(XBeach1DModelBase));
        #endregion

        /// <summary>
        /// Called when activity is initialized
        /// </summary>   
        protected override void OnInitialize()
        {
            // Output is cleared first so results from a previous run do not survive;
            // PrepareCalculation is a hook for derived models.
            OnClearOutput();
            PrepareCalculation();
            try
            {
                var bathymetryProfile = (ITransect)GetDataItemValueByTag("BathymetryTag");
                // Fewer than two points is rejected the same way as a missing profile.
                if (bathymetryProfile == null || bathymetryProfile.NumPoints < 2)
                {
                    throw new ArgumentNullException("Bathymetry");
                }
                if (string.IsNullOrEmpty(this.ExplicitWorkingDirectory))
                {
                    throw new DirectoryNotFoundException(Resources.XBeach1DModelBase_OnInitialize_No_run_directory_specified_yet);
                }
                if (!Directory.Exists(this.ExplicitWorkingDirectory))
                {
                    throw new DirectoryNotFoundException(string.Format(Resources.XBeach1DModelBase_OnInitialize_Specified_working_directory_0_does_not_exist,
                                                                       this.ExplicitWorkingDirectory));
                }
                // The parameter file is written before the engine is created and initialized on
                // the working directory.
                this.WriteParamsTxt(null);
                // In separate-process mode the instance is registered with
                // RemoteInstanceContainer, and OnCleanup removes it again.
                XBeach = RunEngineUsingSeparateProcess
                             ? RemoteInstanceContainer.CreateInstance<IXBeachApi, XBeachApi>()
                             : new XBeachApi();
                XBeach.Initialize(ExplicitWorkingDirectory);
                // Only replaces a global step of TimeSpan.MinValue, using the full run length; for
                // a start at 00:00 and a stop at 01:00 it becomes 1 hour.
                SetOutputTimes();
                ProcessLogging();
            }
            catch
            {
                // On any failure, each of the three engine text files that exists is copied line
                // by line to the error log. The bare throw then rethrows the original exception.
                ProcessMessages("XBLog.txt");
                ProcessMessages("XBWarning.txt");
                ProcessMessages("XBError.txt");
                throw;
            }
        }

        /// <summary>
        /// Called when execution needs to be started.
        /// </summary>
        protected override void OnExecute()
        {
            try
            {
                XBeach.ExecuteStep();
                XBeach.WriteOutput();
                // Engine time counts from 1970-01-01 and is shifted onto StartTime. Engine time
                // 1970-01-01 00:10 with a StartTime of 2000-01-01 gives 2000-01-01 00:10.
                CurrentTime = StartTime.Add((XBeach.CurrentTime - new DateTime(1970, 1, 1)));
                ProcessLogging();
            }
            catch (Exception)
            {
                ProcessMessages("XBError.txt");
                throw;
            }

            // Once model time reaches StopTime, marking Done stops further steps.
            if (CurrentTime >= StopTime)
                Status = ActivityStatus.Done;
        }

        protected override void OnFinish()
        {
            // Finalizing here is followed by a pass over the engine messages so the last messages
            // reach the log.
            XBeach.FinalizeCalculation();

            ProcessLogging();
        }

        protected override void OnCleanup()
        {
            //no initialize was called
            if (XBeach == null)
            {
                return;
            }

            // The engine is finalized here only when the status is still Executed; in the Done
            // case this block makes no call.
            if (Status == ActivityStatus.Executed || Status == ActivityStatus.Done)
            {
                try
                {
                    if (Status == ActivityStatus.Executed)
                    {
                        XBeach.FinalizeCalculation();
                        ProcessLogging();
                    }
                }
                catch (Exception)
                {
                    ProcessMessages("XBError.txt");
                    throw;
                }
            }

            // The engine is disposed whatever the status, and in separate-process mode it is also
            // removed from the container.
            XBeach.Dispose();
            if (RunEngineUsingSeparateProcess)
            {
                RemoteInstanceContainer.RemoveInstance(XBeach);
            }
            // Clearing the handle makes a repeated cleanup return early.
            XBeach = null;

            // reload the output if the run was successful
            if (Status == ActivityStatus.Cleaning || Status == ActivityStatus.Executed || Status == ActivityStatus.Finished)
            {
                // Assigning a new store re-reads the output file and, through the setter,
                // recomputes the runup values. On other statuses, assigning null clears them.
                XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(
                    Path.Combine(ExplicitWorkingDirectory, "xboutput.nc"));
            }
            else
            {
                XBeachOutputNetCdfStore = null;
            }
        }

        /// <summary>
        /// Clears all output
        /// </summary>
        protected override void OnClearOutput()
        {
            XBeachOutputNetCdfStore = null;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public virtual void PrepareCalculation()
        {

        }

        /// <summary>
        /// Recomputes the runup output derived from the model output
        /// </summary>
        private void RefreshDerivedOutput()
        {
            // These three extension calls run on every store assignment, including null.
            this.ExtractRelativeRunup();
            this.ExtractZ2PercentRunup();
            this.ExtractRelativeZ2PercentRunup();
        }

        /// <summary>
        /// Writes output time settings.
        /// </summary>
        private void SetOutputTimes()
        {
            // TimeSpan.MinValue serves as the marker for an unset global output step.
            if (OutputTimeStepGlobal == TimeSpan.MinValue)
                OutputTimeStepGlobal = StopTime - StartTime;
        }
        #region Protected members

        /// <summary>
        /// Extracts the log messages from XBeach and read them into the log
        /// </summary>
        private void ProcessLogging()
        {
            // check if there are any messages
            if (XBeach.GetMessageCount() == 0)
            {
                return;
            }
            var msgNum = new int[0];
            var msgText = new string[0];
            // if so extract them and write them to the log
            msgText = XBeach.GetLogMessages(out msgNum);

            for (int i = 0; i < msgNum.Length; i++)
            {
                // Codes map 0 to error, 1 to warning and 2 to info; 3 and any unknown code map to
                // debug.
                switch (msgNum[i])
                {
                    case 0:
                        Log.Error(msgText[i]);
                        break;
                    case 1:
                        Log.Warn(msgText[i]);
                        break;
                    case 2:
                        Log.Info(msgText[i]);
                        break;
                    case 3:
                    default:
                        Log.Debug(msgText[i]);
                        break;
                }
            }
        }

        private void ProcessMessages(string txtName)
        {
            // The file name is joined to the working directory with a forward slash.
            var filename = ExplicitWorkingDirectory + "/" + txtName;
            if (!File.Exists(filename))
            {
                return;
            }

            // ReadWrite sharing lets the file be read while another handle still has it open for
            // writing.
            using (var stream = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Peek returns -1 at end of file, which ends the loop. Every line is logged as an
                // error, whichever file it comes from.
                while (stream.Peek() > 0)
                {
                    var line = stream.ReadLine();
                    Log.Error(line);
                }
            }
        }

        #endregion

        public override IProjectItem DeepClone()
        {
            // The base clone is completed with the members set here: output store, engine mode,
            // overwrite flag and parameters.
            var xb = (XBeach1DModelBase)base.DeepClone();
            // The clone gets its own store on the same file path, so both models read one netCDF
            // file. The assignment also triggers the clone's runup refresh.
            xb.XBeachOutputNetCdfStore = XBeachOutputNetCdfStore != null
                                             ? new XBeachNetCdfOutputFunctionStore(XBeachOutputNetCdfStore.Path)
                                             : null;
            xb.RunEngineUsingSeparateProcess = RunEngineUsingSeparateProcess;
            xb.OverWriteModelSetup = OverWriteModelSetup;
            // Each parameter is deep-cloned; any clone that is not an IXBeachModelParameter is
            // dropped by OfType.
            xb.Parameters = new EventedList<IXBeachModelParameter>(Parameters.Select(p => p.DeepClone()).OfType<IXBeachModelParameter>());
            return xb;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a working-directory change is handled; every other property change is ignored.
            if (e.PropertyName == "ExplicitWorkingDirectory")
            {
                // output path for netcdf file has changed, docheck it

                if (xBeachOutputNetCdfStore == null)
                {
                    // nothing changed, no data present
                    return;
                }

                // Without a working directory there is nowhere for the output to live, so it is
                // cleared.
                if (ExplicitWorkingDirectory == null)
                {
                    //remove output
                    XBeachOutputNetCdfStore = null;
                    return;
                }

                // file at current explicit work dir path
                var netCdfFile = Path.Combine(ExplicitWorkingDirectory, "xboutput.nc");

                // If the new directory has no output file but the old file still exists, the old
                // file is copied across. The new directory is created first when needed.
                if (XBeachOutputNetCdfStore != null && !File.Exists(netCdfFile) && File.Exists(XBeachOutputNetCdfStore.Path))
                {
                    // no netcdf in new set working directory but there is one in the old one
                    // copy it to the new one

                    if (XBeachOutputNetCdfStore.Path == netCdfFile)
                    {
                        //can't copy a file over itself
                        return;
                    }

                    // If the directory cannot be created, the output is cleared instead of copied.
                    if (!Directory.Exists(ExplicitWorkingDirectory))
                    {
                        try
                        {
                            Directory.CreateDirectory(ExplicitWorkingDirectory);
                        }
                        catch (Exception)
                        {
                            //remove output
                            XBeachOutputNetCdfStore = null;
                            return;
                        }
                    }

                    // The copy does not overwrite; the enclosing condition already ensured the
                    // target file is absent.
                    File.Copy(XBeachOutputNetCdfStore.Path, netCdfFile);
                }

                if (File.Exists(netCdfFile))
                {
                    // The store is rebuilt on the file in the new directory and dropped again if
                    // it does not validate.
                    XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(netCdfFile);

                    if (!XBeachOutputNetCdfStore.IsValidStore(true))
                    {
                        XBeachOutputNetCdfStore = null;
                    }
                }
            }
        }
    }
}
