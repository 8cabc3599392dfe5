/*
 * Wraps the XBeach engine library. The constructor registers a log callback that buffers messages
 * until GetLogMessages drains them. Initialize must come first: it switches the process working
 * directory and starts the engine. Grid, array and parameter access, stepping and output then go
 * through the engine, and times are scaled by the morphological factor. FinalizeCalculation, also
 * reached through Dispose or the finalizer, stops the engine and restores the directory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using log4net;

namespace DalreNix.Plugins.XBeach.Api
{
    public class XBeachApi : IXBeachApi
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (XBeachApi));
        /// <summary>
        /// Held in a field so the delegate passed to unmanaged code is not garbage collected while
        /// the engine may still call it.
        /// </summary>
        private XBeachDll.MyDelegate logDelegate;
        /// <summary>
        /// The working directory from before Initialize, restored in FinalizeCalculation.
        /// </summary>
        private string currentDirectory;

        private bool isDisposed;
        private bool isInitialized;

        private CurvilinearGrid grid;
        
        /// <summary>
        /// levels and messages are parallel lists: entry i of each belongs to the same log message.
        /// </summary>
        private readonly IList<int> levels = new List<int>();
        private readonly IList<string> messages = new List<string>();

        public XBeachApi()
        {
            logDelegate = OnNewLogMessange;
            // Registered in the constructor, so messages are captured from engine calls made
            // before Initialize too.
            XBeachDll.assignlogdelegate(logDelegate);
        }

        private void OnNewLogMessange(ref Int32 code, String message, ref Int32 len)
        {
            levels.Add(code);
            // Only the first len characters are kept.
            messages.Add(message.Substring(0, len));
        }

        /// <summary>
        /// Drains the buffer: each message is returned once, and a second call without new logging
        /// returns empty arrays.
        /// </summary>
        public string[] GetLogMessages(out int[] levelsOut)
        {
            levelsOut = levels.ToArray();

            var messagesOut = messages.ToArray();

            levels.Clear();
            messages.Clear();

            return messagesOut;
        }

        public int GetMessageCount()
        {
            return levels.Count;
        }

        /// <summary>
        /// Changes the process-wide current directory, which affects every thread until
        /// FinalizeCalculation restores it.
        /// </summary>
        public void Initialize(string workingDirectory)
        {
            if (isInitialized)
            {
                throw new NotSupportedException("XBeach is already initialized, use remoting if you need to use multiple instances");
            }
            
            currentDirectory = System.IO.Directory.GetCurrentDirectory();
            System.IO.Directory.SetCurrentDirectory(workingDirectory);

            XBeachDll.init();

            // Clears any cached grid so it is read from the newly initialized engine.
            grid = null;            
            isInitialized = true;
        }

        public CurvilinearGrid Grid
        {
            get
            {
                Trace.Assert(isInitialized, "XBeach model should be initialized");
                
                // The grid is read from the engine once and then cached until the setter replaces
                // it or Initialize runs again.
                if (grid != null) return grid;
                
                grid = new CurvilinearGrid();

                //get dimensions
                int x = 0, y = 0;
                XBeachDll.getparameter("nx", ref x);
                XBeachDll.getparameter("ny", ref y);
                // nx and ny count cells, so the point grid is one larger each way: nx = 10 and ny
                // = 5 give SizeM 11, SizeN 6 and 66 points.
                y++;
                x++;

                grid.SizeN = y;
                grid.SizeM = x;

                //get x, y
                int count = y*x;
                grid.X = new double[count];
                grid.Y = new double[count];

                IntPtr xPtr = new IntPtr();
                XBeachDll.get2ddoublearray("x", ref xPtr);
                // Copies count doubles from engine memory into managed arrays.
                Marshal.Copy(xPtr, grid.X, 0, count);

                IntPtr yPtr = new IntPtr();
                XBeachDll.get2ddoublearray("y", ref yPtr);
                Marshal.Copy(yPtr, grid.Y, 0, count);

                return grid;
            }
            set
            {
                // The setter compares against the current grid, reading it from the engine if it is not cached yet.
                if (Grid.SizeM != value.SizeM)
                {
                    // The engine's grid dimensions cannot change, so only coordinates of the same
                    // M and N size are accepted.
                    throw new ConstraintException("Grid m size doesn't match.");
                }
                if (Grid.SizeN != value.SizeN)
                {
                    throw new ConstraintException("Grid n size doesn't match.");
                }
                if (value.X.Length != value.Y.Length)
                {
                    throw new ConstraintException("Grid X and Y should be of equal length");
                }

                //set x
                var size = value.X.Length*8;
                // Eight bytes per double.
                var xPtr = Marshal.AllocHGlobal(size);
                Marshal.Copy(value.X, 0, xPtr, value.X.Length);
                XBeachDll.set2ddoublearray("x", ref xPtr, 1);

                var yPtr = Marshal.AllocHGlobal(size);
                Marshal.Copy(value.Y, 0, yPtr, value.Y.Length);
                XBeachDll.set2ddoublearray("y", ref yPtr, 1);

                // The new grid becomes the cache, so later reads skip the engine.
                grid = value;
            }
        }

        public double[] Get1DDoubleOutputArray(string name)
        {
            Trace.Assert(isInitialized, "XBeach model should be initialized");

            // The buffer is sized from the cached or engine grid; a result of -1 means the engine
            // does not know the name.
            var values = new double[Grid.Length];
            if (XBeachDll.get1ddoublearray(name, ref values) == -1)
            {
                throw new ArgumentException(string.Format("Parameter \"{0}\" not found", name));    
            }
            return values;
        }

        public double[] GetDoubleOutputArray(string name)
        {
            Trace.Assert(isInitialized, "XBeach model should be initialized");

            var values = new double[Grid.Length];

            var valuesPtr = new IntPtr();
            int result = XBeachDll.get2ddoublearray(name, ref valuesPtr);
            if (result == -1)
            {
                throw new ArgumentException(string.Format("Parameter \"{0}\" not found", name));
            }

            // Copies as many values as the grid length from engine memory.
            Marshal.Copy(valuesPtr, values, 0, values.GetLength(0));
            return values;
        }

        public void SetDoubleOutputArray(double[] array, string name)
        {
            Trace.Assert(isInitialized, "XBeach model should be initialized");

            // The unmanaged buffer lives only for the duration of the set call and is freed right
            // after it.
            int size = array.Length * 8;
            var valuesPtr = Marshal.AllocHGlobal(size);
            Marshal.Copy(array, 0, valuesPtr, array.Length);
            XBeachDll.set2ddoublearray(name, ref valuesPtr);
            Marshal.FreeHGlobal(valuesPtr);
        }

        public double[] Bathymetry
        {
            get
            {
                return GetDoubleOutputArray("zb");
            }
            set
            {
                Trace.Assert(isInitialized, "XBeach model should be initialized");

                int size = value.Length * 8;
                var valuesPtr = Marshal.AllocHGlobal(size);
                Marshal.Copy(value, 0, valuesPtr, value.Length);
                // zb is always overwritten, since it changes during calculation.
                XBeachDll.set2ddoublearray("zb", ref valuesPtr); // changes during calculation

                // Only at the start (t = 0, which maps to StartTime) are the reference beds zb0
                // and z0bed also overwritten with the same buffer.
                if (CurrentTime == StartTime)
                {
                    //below are post-calculation references, these should only be overwritten for time=0
                    XBeachDll.set2ddoublearray("zb0", ref valuesPtr);
                    XBeachDll.set2ddoublearray("z0bed", ref valuesPtr);
                }
                Marshal.FreeHGlobal(valuesPtr);
            }
        }
        
        public DateTime StartTime 
        { 
            // A fixed epoch; engine times in seconds are offset from it.
            get { return new DateTime(1970, 1, 1); }
        }
        public DateTime CurrentTime 
        { 
            get
            {
                // If t reads as NaN, tstop is used; t = 100 with morfac 10 gives 1000 seconds
                // after the epoch.
                var currentTime = GetDoubleParameter("t");
                if (double.IsNaN(currentTime))
                {
                    currentTime = GetDoubleParameter("tstop");   
                }

                return StartTime.AddSeconds(currentTime*Morfac);
            }
        }
        public DateTime StopTime 
        { 
            get
            {
                return StartTime.AddSeconds(GetDoubleParameter("tstop") * Morfac);
            }
        }

        private double Morfac
        {
            // The factor is 1 unless morphology is exactly 1, in which case it is morfac.
            get { return (GetIntParameter("morphology") != 1) ? 1 : GetDoubleParameter("morfac"); }
        }

        public TimeSpan OutputTimeStep
        {
            get
            {
                // Seconds are truncated to an int: tint 1.5 with factor 1 gives a step of 1
                // second.
                return new TimeSpan(0, 0, 0, (Int32)(GetDoubleParameter("tint")*Morfac)); // set rate at which all variables are written to the netcdf data file
            }
        }

        public void WriteOutput()
        {
            XBeachDll.outputext(); // write the netcdf data
        }

        public void FinalizeCalculation()
        {
            if (!isInitialized)
            {
                return;
            }
            // Order matters: the engine is finalized before the directory is restored and the log
            // delegate is released.
            XBeachDll.finalize();
            isInitialized = false;
            
            // recover the working directory to what it was before initialize
            System.IO.Directory.SetCurrentDirectory(currentDirectory);

            logDelegate = null;

            isDisposed = true;
        }

        public string[] GetParameterNames()
        {
            // A fixed list, independent of the engine's state.
            return new[]
                       {
                           "tstart", 
                           "morstart", 
                           "morfac", 
                           "morphology", 
                           "tstop", 
                           "k", 
                           "D50", 
                           "gw0", 
                           "aquiferbot"
                       };
        }

        public Type GetParameterType(string name)
        {
            // Every name reports double, including the integer flag morphology.
            return typeof (double);
        }

        public double GetDoubleParameter(string name)
        {
            Trace.Assert(isInitialized, "XBeach model should be initialized");
            // The result starts at -1.0 and is whatever the engine writes into it; no not-found
            // status is checked.
            var result = -1.0;
            XBeachDll.getparameter(name, ref result);
            
            return result;
        }

        public int GetIntParameter(string name)
        {
            Trace.Assert(isInitialized, "XBeach model should be initialized");
            var result = -1;
            XBeachDll.getparameter(name, ref result);
            
            return result;
        }

        public void ExecuteStep()
        {
            Trace.Assert(isInitialized, "XBeach model should be initialized");
            XBeachDll.executestep();
        }
                
        /// <summary>
        /// Does nothing unless initialized; otherwise it finalizes once, and isDisposed prevents a
        /// second run.
        /// </summary>
        public void Dispose()
        {
            if (!isInitialized)
            {
                return;
            }
            if (!isDisposed)
            {
                FinalizeCalculation();
            }
        }

        ~XBeachApi()
        {
            // Reached only when Dispose or FinalizeCalculation was skipped; it logs that and
            // finalizes the engine from the finalizer thread.
            if (!isDisposed)
            {
                log.Debug("Dispose() was not called explicitly");
                Dispose();
            }
        }
    }
}
