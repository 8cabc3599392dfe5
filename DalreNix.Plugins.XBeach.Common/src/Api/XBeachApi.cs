/*
 * Wraps the native XBeach engine, reached through XBeachDll, as one stateful model run. Initialize
 * makes the run folder the process's current directory and starts the engine, ExecuteStep advances
 * it, and FinalizeCalculation stops it and restores the previous directory. Arrays move between
 * managed double[] buffers and native memory through Marshal copies. The grid node arrays are read
 * once and cached until the next Initialize. Engine log messages arrive through a callback and are
 * buffered until GetLogMessages drains them, and model times are offsets from the fixed StartTime,
 * scaled by Morfac.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DalreNix.Plugins.XBeach.Common.Properties;
using log4net;

namespace DalreNix.Plugins.XBeach.Common.Api
{
    public class XBeachApi : IXBeachApi, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(XBeachApi));
        /// <summary>
        /// Parallel buffers filled by the engine callback: entry i of levels is the code of entry i
        /// of messages.
        /// </summary>
        private readonly IList<int> levels = new List<int>();
        private readonly IList<string> messages = new List<string>();
        private bool isDisposed;
        private bool isInitialized;
        private CurvilinearGrid grid;
        private string currentDirectory;
        /// <summary>
        /// Held in a field so the delegate handed to the engine stays reachable for as long as this
        /// object does; FinalizeCalculation clears it.
        /// </summary>
        private XBeachDll.MyDelegate logDelegate;

        public XBeachApi()
        {
            logDelegate = OnNewLogMessange;
            XBeachDll.assignlogdelegate(logDelegate);
        }

        public void Initialize(string workingDirectory)
        {
            if (isInitialized)
            {
                // One active run per instance; Initialize can only be called again after
                // FinalizeCalculation has reset isInitialized.
                throw new NotSupportedException(Resources.XBeachApi_Initialize_XBeach_is_already_initialized_use_remoting_if_you_need_to_use_multiple_instances);
            }

            // FinalizeCalculation drops the log callback, so it is handed to the engine again.
            if (logDelegate == null)
            {
                logDelegate = OnNewLogMessange;
                XBeachDll.assignlogdelegate(logDelegate);
            }

            // The previous directory is saved so FinalizeCalculation can restore it; init then
            // runs with workingDirectory as the current directory of the whole process.
            currentDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(workingDirectory);
            XBeachDll.init();
            // Drops any grid cached from an earlier run so the Grid getter reads the new model's
            // dimensions.
            grid = null;
            isInitialized = true;
        }

        public CurvilinearGrid Grid
        {
            get
            {
                // Reads the grid lazily; later reads return the same object until Initialize
                // clears it or the setter replaces it.
                Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

                if (grid != null) return grid;

                grid = new CurvilinearGrid();
 
                XBeachDll.getparameter("nx", ref grid.SizeM);
                XBeachDll.getparameter("ny", ref grid.SizeN);
                // The engine's nx and ny are each raised by one to give the array dimensions: nx =
                // 100 and ny = 0 give SizeM = 101, SizeN = 1 and 101 values in X and Y.
                grid.SizeN++;
                grid.SizeM++;
                var len = grid.SizeN * grid.SizeM;
                grid.X = new double[len];
                grid.Y = new double[len];

                IntPtr pt = new IntPtr();
                XBeachDll.get2ddoublearray("x", ref pt);
                // len doubles are copied out of the engine's buffer into the managed arrays, so
                // the cached grid is a snapshot of the engine's values at this point.
                Marshal.Copy(pt, grid.X, 0, len);
                pt = new IntPtr();
                XBeachDll.get2ddoublearray("y", ref pt);
                Marshal.Copy(pt, grid.Y, 0, len);

                return grid;
            }
            set
            {
                // Reading Grid here loads the engine's grid if none is cached, so the new sizes
                // are checked against the engine's dimensions.
                if (Grid.SizeM != value.SizeM)
                {
                    throw new ConstraintException(Resources.XBeachApi_Grid_Grid_m_size_doesn_t_match);
                }
                if (Grid.SizeN != value.SizeN)
                {
                    throw new ConstraintException(Resources.XBeachApi_Grid_Grid_n_size_doesn_t_match);
                }
                if (value.X.Length != value.Y.Length)
                {
                    throw new ConstraintException(Resources.XBeachApi_Grid_Grid_X_and_Y_should_be_of_equal_length);
                }

                // Eight bytes per double: a 101-point grid needs 808 bytes for each of X and Y.
                var size = value.X.Length*8;
                var x = Marshal.AllocHGlobal(size);
                Marshal.Copy(value.X, 0, x, value.X.Length);
                XBeachDll.set2ddoublearray("x", ref x, 1);
                var y = Marshal.AllocHGlobal(size);
                Marshal.Copy(value.Y, 0, y, value.Y.Length);
                XBeachDll.set2ddoublearray("y", ref y, 1);

                // The given object becomes the cache, so later Grid reads return it without asking
                // the engine again.
                this.grid = value;
            }
        }

        public double[] Bathymetry
        {
            get { return GetDoubleOutputArray("zb"); }
            set
            {
                Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

                var arr = Marshal.AllocHGlobal(value.Length * 8);
                Marshal.Copy(value, 0, arr, value.Length);
                XBeachDll.set2ddoublearray("zb", ref arr);
                // zb is always written; zb0 and z0bed are written as well only while CurrentTime
                // equals StartTime, that is while t times Morfac is zero, so a later change leaves
                // them untouched.
                if (CurrentTime == StartTime)
                {
                    XBeachDll.set2ddoublearray("zb0", ref arr);
                    XBeachDll.set2ddoublearray("z0bed", ref arr);
                }
                Marshal.FreeHGlobal(arr);
            }
        }

        public string[] GetParameterNames()
        {
            // A fixed list of nine names.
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
            // Every name is reported as double, whatever name is asked for.
            return typeof (double);
        }

        public double GetDoubleParameter(string name)
        {
            Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

            // If the engine leaves value unwritten, the caller gets -1.0 back.
            double value = -1.0;
            XBeachDll.getparameter(name, ref value);
            return value;
        }

        public int GetIntParameter(string name)
        {
            Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);
            
            int value = -1;
            XBeachDll.getparameter(name, ref value);
            return value;
        }

        public DateTime StartTime { get { return new DateTime(1970, 1, 1); } }

        public DateTime CurrentTime
        {
            get
            {
                // A NaN t falls back to tstop. Example: t = 3600 with morphology = 1 and morfac =
                // 10 gives StartTime plus 36000 seconds, ten hours.
                double val = GetDoubleParameter("t");
                if (double.IsNaN(val))
                {
                    val = GetDoubleParameter("tstop");
                }
                return StartTime.AddSeconds(val * Morfac);
            }
        }

        public DateTime StopTime { get { return StartTime.AddSeconds(GetDoubleParameter("tstop") * Morfac); } }
        /// <summary>
        /// The cast truncates to whole seconds: tint = 2.5 with Morfac 1 gives a 2 second step.
        /// </summary>
        public TimeSpan OutputTimeStep { get { return new TimeSpan(0, 0, 0, (int)(GetDoubleParameter("tint") * Morfac)); } }

        public void ExecuteStep()
        {
            Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

            XBeachDll.executestep();
        }

        public void WriteOutput()
        {
            XBeachDll.outputext();
        }

        public void FinalizeCalculation()
        {
            // A second call does nothing, because the first one has already cleared isInitialized.
            if (!isInitialized)
            {
                return;
            }

            XBeachDll.finalize();
            isInitialized = false;
            Directory.SetCurrentDirectory(currentDirectory);
            // With the delegate gone, Initialize registers a fresh one; isDisposed keeps the
            // finalizer from going through Dispose again.
            logDelegate = null;
            isDisposed = true;
        }

        private double Morfac
        {
            get
            {
                // Times are scaled by morfac only when morphology is 1; otherwise the factor is 1.
                if (GetIntParameter("morphology") != 1)
                    return 1;
                else
                    return GetDoubleParameter("morfac");
            }
        }

        public double[] Get1DDoubleOutputArray(string name)
        {
            Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

            // The managed array is sized to Grid.Length and handed to the engine to fill; a return
            // of -1 is reported as the parameter not being found.
            var result = new double[Grid.Length];
            if (XBeachDll.get1ddoublearray(name, ref result) == -1)
            {
                throw new ArgumentException(string.Format(Resources.XBeachApi_Get1DDoubleOutputArray_Parameter_0_not_found, name));
            }

            return result;
        }

        public double[] GetDoubleOutputArray(string name)
        {
            Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

            var ptr = new IntPtr();
            // Reading Grid.Length may first load the grid from the engine; exactly that many
            // doubles are then copied from the engine's pointer.
            var result = new double[Grid.Length];
            if (XBeachDll.get2ddoublearray(name, ref ptr) == -1)
            {
                throw new ArgumentException(string.Format(Resources.XBeachApi_Get1DDoubleOutputArray_Parameter_0_not_found, name));
            }
            Marshal.Copy(ptr, result, 0, result.GetLength(0));

            return result;
        }

        public void SetDoubleOutputArray(double[] array, string name)
        {
            Trace.Assert(isInitialized, Resources.XBeachApi_Grid_XBeach_model_should_be_initialized);

            // Eight bytes per element; the unmanaged buffer is freed once set2ddoublearray
            // returns.
            var arrayPtr = Marshal.AllocHGlobal(array.Length*8);
            Marshal.Copy(array, 0, arrayPtr, array.Length);
            XBeachDll.set2ddoublearray(name, ref arrayPtr);
            Marshal.FreeHGlobal(arrayPtr);
        }

        public int GetMessageCount()
        {
            return this.levels.Count;
        }

        public string[] GetLogMessages(out int[] levelsOut)
        {
            // Hands out everything buffered so far and empties both lists, so each message is
            // returned once and GetMessageCount counts only messages not yet taken.
            levelsOut = this.levels.ToArray();
            var messagesOut = this.messages.ToArray();

            this.levels.Clear();
            this.messages.Clear();

            return messagesOut;
        }

        private void OnNewLogMessange(ref int code, string message, ref int len)
        {
            levels.Add(code);
            // Only the first len characters of the message are kept.
            messages.Add(message.Substring(0, len));
        }

        public void Dispose()
        {
            // Nothing to do unless a run is active; otherwise this is the same as
            // FinalizeCalculation.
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
            if (!isDisposed)
            {
                // Reached when FinalizeCalculation never ran; Dispose then finalizes the engine
                // only if the run is still initialized.
                Log.Debug("Dispose() was not called explicitly");
                Dispose();
            }
        }
    }
}
