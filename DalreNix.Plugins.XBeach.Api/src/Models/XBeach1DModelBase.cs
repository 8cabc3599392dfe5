using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Units.Generics;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Remoting;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;
using log4net;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    [Entity]
    public abstract class XBeach1DModelBase : TimeDependentModelBase
    {
        public readonly ILog Log;

        private XBeachNetCdfOutputFunctionStore xBeachOutputNetCdfStore; // is used only when ReadResultsFromFile is true.
        internal IXBeachApi XBeach;
        bool runEngineUsingSeparateProcess;
        bool overWriteModelSetup;
        bool readResultsFromFile;
        DateTime nextOutputTime;
        IEnumerable<DateTime> outputTimes;
        List<DateTime> globalOutputTimes;
        List<DateTime> meanOutputTimes;
        List<DateTime> pointOutputTimes;

        protected XBeach1DModelBase()
        {
            // setup logging
            Log = LogManager.GetLogger(typeof(XBeach1DModelBase));

            RunEngineUsingSeparateProcess = true;
            ReadResultsFromFile = false;
            OverWriteModelSetup = true;

            // Input changes made while the model is set up here do not clear output.
            SuspendClearOutputOnInputChange = true;

            // add settings
            AddDataItem(new XBeachTideBoundaryCondition {UseConstantWaterLevel = true, WaterLevel = 0.0}, DataItemRole.Input, "TideBoundaryConditionsTag");
            AddDataItem(new Transect(), "Bathymetry", DataItemRole.Input, "BathymetryTag");
            dataItems.Add(new DataItem(new XBeachWaveInputStationary(), "Wave input", typeof(IXBeachInput), DataItemRole.Input, "WaveInputTag"));
            Parameters = new EventedList<IXBeachModelParameter>();
            dataItems.Add(new DataItem(null, "Runup gauge", typeof(Function), DataItemRole.Output, "RunupGauge"));
            AddDataItem(new Parameter<TimeSpan> ("tintg") {Value = new TimeSpan(0, 0, 0, 1)}, DataItemRole.Input, "GlobalOutputTimeStepTag");
            AddDataItem(new Parameter<TimeSpan>("tintm") {Value = new TimeSpan(0, 1, 0, 0)}, DataItemRole.Input, "MeanOutputTimeStepTag");
            AddDataItem(new Parameter<TimeSpan>("tintp") {Value = new TimeSpan(0, 0, 0, 0, 500)}, DataItemRole.Input, "PointOutputTimeStepTag");

            StartTime = new DateTime(1970, 1, 1);
            StopTime = StartTime.AddHours(1);

            // Parameters list with all possible parameters: bool, int, double and string
            InitializeParameters();

            // This runs before any caller can set ReadResultsFromFile, which is still false here,
            // so the output variables are always created.
            if (!ReadResultsFromFile)
            {
                // initializes output for global, meanvar and point, for type raw
                this.InitializeOutputVariables();
            }

            // Watching for changes of ExplicitWorkingDirectory keeps the result file store in step
            // with the directory.
            PropertyChanged += OnModelPropertyChanged;

            SuspendClearOutputOnInputChange = false;
        }

        public abstract IEnumerable<string> DefaultGlobalOutputParameters { get; }

        public abstract IEnumerable<string> DefaultMeanOutputParameters { get; }

        public abstract IEnumerable<string> DefaultPointOutputParameters { get; }

        public virtual bool RunEngineUsingSeparateProcess
        {
            get { return runEngineUsingSeparateProcess; }
            set { runEngineUsingSeparateProcess = value; }
        }

        public virtual bool OverWriteModelSetup
        {
            get { return overWriteModelSetup; }
            set { overWriteModelSetup = value; }
        }

        public virtual bool ReadResultsFromFile
        {
            get { return readResultsFromFile; }
            set { readResultsFromFile = value; }
        }

        public virtual TimeSpan OutputTimeStepGlobal
        {
            get { return ((Parameter<TimeSpan>)GetDataItemValueByTag("GlobalOutputTimeStepTag")).Value; }
            set { ((Parameter<TimeSpan>)(GetDataItemByTag("GlobalOutputTimeStepTag")).Value).Value = value; }
        }

        public virtual TimeSpan OutputTimeStepMean
        {
            get { return ((Parameter<TimeSpan>)GetDataItemValueByTag("MeanOutputTimeStepTag")).Value; }
            set { ((Parameter<TimeSpan>)(GetDataItemByTag("MeanOutputTimeStepTag")).Value).Value = value; }
        }

        public virtual TimeSpan OutputTimeStepPoint
        {
            get { return ((Parameter<TimeSpan>)GetDataItemValueByTag("PointOutputTimeStepTag")).Value; }
            set { ((Parameter<TimeSpan>)(GetDataItemByTag("PointOutputTimeStepTag")).Value).Value = value; }
        }

        public virtual IXBeachInput WaveInput
        {
            get { return GetDataItemValueByTag("WaveInputTag") as IXBeachInput; }
            set { GetDataItemByTag("WaveInputTag").Value = value; }
        }

        public ITransect Bathymetry
        {
            get { return GetDataItemValueByTag("BathymetryTag") as ITransect; }
            set { GetDataItemByTag("BathymetryTag").Value = value; }
        }

        public XBeachTideBoundaryCondition Tide
        {
            get { return GetDataItemValueByTag("TideBoundaryConditionsTag") as XBeachTideBoundaryCondition; }
            set { GetDataItemByTag("TideBoundaryConditionsTag").Value = value; }
        }

        /// <summary>
        /// List with all available model parameters.
        /// </summary>
        public virtual IEventedList<IXBeachModelParameter> Parameters { get; protected set; }

        // public properties
        public IEnumerable<IFunction> GlobalOutputVariables
        {
            get { return this.GetOutputVariables("_global"); }
        }

        public IEnumerable<IFunction> MeanOutputVariables
        {
            get { return this.GetOutputVariables("_mean"); }
        }

        public IEnumerable<IFunction> PointOutputVariables
        {
            get { return this.GetOutputVariables("_point"); }
        }

        public IFunction RunupGauge
        {
            get
            {
                // In read-from-file mode the gauge comes from the NetCDF store, found by the name
                // "Runup gauge", and is null while no valid store exists.
                return !ReadResultsFromFile
                    ? GetDataItemValueByTag("RunupGauge") as IFunction
                    : XBeachOutputNetCdfStore == null ? null : XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "Runup gauge");
            }
            set
            {
                // In read-from-file mode output is read only, so setting it is rejected.
                if (ReadResultsFromFile)
                {
                    throw new NotSupportedException("Cannot set output function of read only function store.");
                }
                GetDataItemByTag("RunupGauge").Value = value;
            }
        }

        public XBeachNetCdfOutputFunctionStore XBeachOutputNetCdfStore
        {
            get
            {
                // A store that fails IsValidStore is reported as null, so callers never get an
                // unreadable file.
                return xBeachOutputNetCdfStore == null
                           ? null
                           : xBeachOutputNetCdfStore.IsValidStore(true)
                                 ? xBeachOutputNetCdfStore
                                 : null;
            }
            set
            {
                xBeachOutputNetCdfStore = value;
                RefreshDerivedOutput();
            }
        }

        protected override void OnInitialize()
        {
            // Any engine left from an earlier run is finalized and released before a new one is
            // created.
            OnCleanup();

            try
            { 
                // At least two profile points are required; a null profile and a one-point profile
                // raise the same exception.
                if (Bathymetry == null || Bathymetry.NumPoints < 2)
                {
                    throw new ArgumentNullException("Bathymetry");
                }

                if (string.IsNullOrEmpty(ExplicitWorkingDirectory))
                {
                    throw new DirectoryNotFoundException("No run directory specified yet. Could not write input. Please save the project first or specify a working directory in the properties of the model.");
                }
                if (!Directory.Exists(ExplicitWorkingDirectory))
                {
                    throw new DirectoryNotFoundException(string.Format("Specified working directory ({0}) does not exist. Could not write input to this dir.",
                                                                       ExplicitWorkingDirectory));
                }

                // write input
                this.WriteParamsTxt();

                // In separate-process mode the engine is created through RemoteInstanceContainer
                // and must be removed there again in OnCleanup.
                XBeach = RunEngineUsingSeparateProcess ? RemoteInstanceContainer.CreateInstance<IXBeachApi, XBeachApi>() : new XBeachApi();

                // initialize
                XBeach.Initialize(ExplicitWorkingDirectory);

                // set output times
                SetOutputTimes();

                if (!ReadResultsFromFile)
                {
                    // remove unsupported output variables
                    this.RemoveUnsupportedOutputVariables();
                    
                    // clean output
                    this.ClearAllOutputFunctions();
                    
                    // extract global output and mean variables output and point_output
                    nextOutputTime = StartTime;
                    // Passing true makes the engine write its output first, so the initial state
                    // at StartTime is stored before any step runs.
                    ExtractAllOutput(true);
                }

                // process logging
                ProcessLogging();

                // setup next output time, this end the initialize
                nextOutputTime = StartTime.Add(OutputTimeStepGlobal);

            }
            catch (Exception)
            {
                // When initialization fails, the engine text files are copied into the log before
                // the exception is passed on, so the reason reaches the user.
                ProcessMessages("XBLog.txt");
                ProcessMessages("XBWarning.txt");
                ProcessMessages("XBError.txt");
                throw;
            }
        }

        protected override bool OnExecute()
        {
            try
            {
                XBeach.ExecuteStep();
                // Output is written after every step, including when results are read from file.
                XBeach.WriteOutput();

                // increment time
                CurrentTime = StartTime.Add(XBeach.CurrentTime - new DateTime(1970, 1, 1));

                if (!ReadResultsFromFile)
                {
                    // Output is taken on the first step that reaches or passes the scheduled time,
                    // so engine steps that do not land on the grid still produce output; the
                    // StopTime test makes sure the final state is captured.
                    if (CurrentTime >= nextOutputTime || CurrentTime >= StopTime)
                    {
                        ExtractAllOutput(false);

                        // determine next output moment
                        var nextOutputTimeCandidate = outputTimes.FirstOrDefault(t => t > CurrentTime);
                        // FirstOrDefault returns DateTime.MinValue when no output time lies after
                        // CurrentTime, so MinValue means the list is exhausted and the last
                        // extraction falls on StopTime.
                        nextOutputTime = (nextOutputTimeCandidate == DateTime.MinValue) ? StopTime : nextOutputTimeCandidate;
                    }
                }

                ProcessLogging();

            }
            catch (Exception)
            {
                ProcessMessages("XBError.txt");
                throw;
            }
            
            // On the last step FinalizeCalculation is called here, and OnCleanup calls it again
            // when the status is Executed.
            bool stopCalculation = CurrentTime >= StopTime;
            if (stopCalculation)
            {
                XBeach.FinalizeCalculation();
                ProcessLogging();
            }
            
            return stopCalculation;
        }
 
        protected override void OnCleanup()
        {
            if (XBeach == null)
            {
                return;
            }
            
            // The engine is only finalized after a run has finished; it is disposed in every
            // state.
            if (Status == ActivityStatus.Executed || Status == ActivityStatus.Failed)
            {
                try
                {
                    if (Status == ActivityStatus.Executed)
                    {
                        XBeach.FinalizeCalculation();
                        ProcessLogging();
                    }
                    
                    XBeach.Dispose();
                }
                catch (Exception)
                {
                    ProcessMessages("XBError.txt");
                    throw;
                }
            }
            else
            {
                XBeach.Dispose();
            }

            // This removal runs whatever the status, so the remote instance is always released.
            if (RunEngineUsingSeparateProcess)
            {
                RemoteInstanceContainer.RemoveInstance(XBeach);
            }
            
            XBeach = null;

            // In read-from-file mode a new store is opened on xboutput.nc after every executed or
            // failed run; otherwise any store is dropped.
            XBeachOutputNetCdfStore = ReadResultsFromFile && (Status == ActivityStatus.Executed || Status == ActivityStatus.Failed)
                             ? new XBeachNetCdfOutputFunctionStore(Path.Combine(ExplicitWorkingDirectory, "xboutput.nc"))
                             : null;


            if (!ReadResultsFromFile)
            {
                RefreshDerivedOutput();
            }
        }

        protected virtual void RefreshDerivedOutput()
        {
            //do nothing since there are no 'derived outputs' at this level
        }

        protected override void OnClearOutput()
        {
            if (!ReadResultsFromFile)
            {
                this.ClearAllOutputFunctions();
                RefreshDerivedOutput();
            }
            else
            {
                // In read-from-file mode clearing output just drops the store; the file on disk
                // stays in place.
                XBeachOutputNetCdfStore = null;
            }
        }

        protected virtual void InitializeParameters()
        {
            var possibleParameters = XBeach1DModelBaseHelper.GetPossibleParameters().ToArray();

            // modes
            this.AddParameter(possibleParameters, "morphology", true);
            this.AddParameter(possibleParameters, "lwave", true);
            this.AddParameter(possibleParameters, "swave", true);

            this.AddParameter(possibleParameters, "avalanching", true);
            this.AddParameter(possibleParameters, "sedtrans", true);

            // hydro-modellen
            this.AddParameter(possibleParameters, "CFL", 0.9);

            this.AddParameter(possibleParameters, "front", "abs_1d");
            this.AddParameter(possibleParameters, "left", "neumann");
            this.AddParameter(possibleParameters, "right", "neumann");
            this.AddParameter(possibleParameters, "back", "wall");

            // golf instellingen
            this.AddParameter(possibleParameters, "random", false);
            this.AddParameter(possibleParameters, "thetamin", -90);
            this.AddParameter(possibleParameters, "thetamax", 90);
            this.AddParameter(possibleParameters, "dtheta", 180);
        }

        void SetOutputTimes()
        {
            // A global step left at TimeSpan.MinValue is replaced by the whole run length, which
            // gives output only at StartTime and StopTime.
            if (OutputTimeStepGlobal == TimeSpan.MinValue)
            {
                OutputTimeStepGlobal = StopTime - StartTime;
            }

            globalOutputTimes = GatherOutputTimes(OutputTimeStepGlobal);
            meanOutputTimes = GatherOutputTimes(OutputTimeStepMean);
            pointOutputTimes = GatherOutputTimes(OutputTimeStepPoint);

            outputTimes = globalOutputTimes;
        }

        List<DateTime> GatherOutputTimes(TimeSpan timeStep)
        {
            var result = new List<DateTime>();
            // A step of zero or less gives StartTime alone. StopTime is included when the steps
            // land on it exactly. For a one hour run with a 500 ms step this gives 7201 entries.
            for (DateTime t = StartTime; t <= StopTime; t += timeStep)
            {
                result.Add(t);
                if (timeStep <= TimeSpan.Zero)
                {
                    break;
                }
            }
            return result;
        }

        void ExtractAllOutput(bool writeInXBeach)
        {
            if (writeInXBeach)
            {
                XBeach.WriteOutput();
            }
            // Global output is stored once a grid time has been reached, so an engine step that
            // overshoots a grid time still gives global output at that step.
            if (globalOutputTimes.Any(t => t <= CurrentTime))
            {
                foreach (var coverage in GlobalOutputVariables)
                {
                    FillOutput(coverage);
                }
            }
        }

        void FillOutput(IFunction coverage)
        {
            coverage[CurrentTime, 0.0] = XBeach.GetDoubleOutputArray(coverage.Name);
        }

        void ProcessLogging()
        {
            // Nothing is fetched when the engine reports no messages.
            int count = XBeach.GetMessageCount();
            if (count == 0)
            {
                return;
            }
            var types = new int[0];
            var messages = new string[0];

            messages = XBeach.GetLogMessages(out types);

            for (int i = 0; i < types.Length; i++)
            {
                // Engine message levels: 0 error, 1 warning, 2 info, 3 debug; any other value is
                // logged as debug.
                switch (types[i])
                {
                    case 3:
                        Log.Debug(messages[i]);
                        break;
                    case 2:
                        Log.Info(messages[i]);
                        break;
                    case 1:
                        Log.Warn(messages[i]);
                        break;
                    case 0:
                        Log.Error(messages[i]);
                        break;
                    default:
                        Log.Debug(messages[i]);
                        break;
                }
            }
        }

        void ProcessMessages(string txtName)
        {
            string filename = ExplicitWorkingDirectory + "/" + txtName;

            if (!File.Exists(filename))
            {
                return;
            }
            
            // FileShare.ReadWrite lets the file be read while the engine still holds it open for
            // writing.
            using (var sr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Peek returns -1 at the end of the file; every line is logged as an error,
                // whichever file it comes from.
                while (sr.Peek() > 0)
                {
                    var lineStr = sr.ReadLine();
                    Log.Error(lineStr);
                }
            }
        }

        internal void AddGridToOutputDataItems(Function grid, string name, string tag)
        {
            AddDataItem(grid, name, DataItemRole.Output, tag);
        }

        public override IProjectItem DeepClone()
        {
            var clone = (XBeach1DModelBase) base.DeepClone();
            // The clone opens its own store on the same file path instead of sharing this store
            // object.
            clone.XBeachOutputNetCdfStore = XBeachOutputNetCdfStore == null
                                             ? null
                                             : new XBeachNetCdfOutputFunctionStore(XBeachOutputNetCdfStore.Path);
            clone.RunEngineUsingSeparateProcess = RunEngineUsingSeparateProcess;
            clone.ReadResultsFromFile = ReadResultsFromFile;
            clone.OverWriteModelSetup = OverWriteModelSetup;
            // Parameters are deep cloned so that changing the clone does not change this model.
            clone.Parameters = new EventedList<IXBeachModelParameter>(Parameters.Select(p => (object)p.DeepClone()).OfType<IXBeachModelParameter>());

            return clone;
        }

        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ExplicitWorkingDirectory")
            {
                return;
            }
            
            // Only a model that reads results from file and already has a store needs to follow a
            // change of working directory.
            if (!ReadResultsFromFile || xBeachOutputNetCdfStore == null)
            {
                return;
            }
            
            if (ExplicitWorkingDirectory == null)
            {
                XBeachOutputNetCdfStore = null;
                return;
            }

            var storePath = Path.Combine(ExplicitWorkingDirectory, "xboutput.nc");
            // When the new directory has no result file yet, the current file is copied there so
            // results survive the move; a store already pointing at that path is left alone.
            if (XBeachOutputNetCdfStore != null && !File.Exists(storePath) && File.Exists(XBeachOutputNetCdfStore.Path))
            {
                //copy the original nc file to the new location
                if (XBeachOutputNetCdfStore.Path == storePath)
                {
                    return;
                }
                if (!Directory.Exists(ExplicitWorkingDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(ExplicitWorkingDirectory);
                    }
                    catch (Exception)
                    {
                        // If the new directory cannot be created, the store is dropped instead of
                        // the exception being passed on.
                        XBeachOutputNetCdfStore = null;
                        return;
                    }
                }
                File.Copy(XBeachOutputNetCdfStore.Path, storePath);
            }

            if (File.Exists(storePath))
            {
                XBeachOutputNetCdfStore = new XBeachNetCdfOutputFunctionStore(storePath);
                // A copied or existing file that is not a valid store leaves the model with no
                // store.
                if (!XBeachOutputNetCdfStore.IsValidStore(true))
                {
                    XBeachOutputNetCdfStore = null;
                }
            }
        }
    }
}
