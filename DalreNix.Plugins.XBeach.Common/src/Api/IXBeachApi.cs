using System;
using ObraZo.Functions;

namespace DalreNix.Plugins.XBeach.Common.Api
{
    /// <summary>
    /// Engine contract; call Initialize first, then ExecuteStep and WriteOutput as needed, then
    /// FinalizeCalculation before Dispose.
    /// </summary>
    public interface IXBeachApi : IDisposable
    {
        /// <summary>
        /// Initalizes a run with default settings in the provided directory.
        /// </summary>
        /// <param name="workingDirectory"></param>
        void Initialize(string workingDirectory);

        /// <summary>
        /// Gets/sets the local grid.
        /// </summary>
        CurvilinearGrid Grid { get; set; }

        /// <summary>
        /// Gets/sets the bathymetry.
        /// </summary>
        double[] Bathymetry { get; set; }

        /// <summary>
        /// Gets a list of parameter names (that can be read using <see cref="GetDoubleParameter"/>
        /// and <see cref="GetIntParameter"/>).
        /// </summary>
        /// <returns></returns>
        string[] GetParameterNames();

        /// <summary>
        /// Gets the type of the given parameter.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        Type GetParameterType(string name);

        /// <summary>
        /// Valid names come from GetParameterNames; use this only when GetParameterType reports
        /// double.
        /// </summary>
        double GetDoubleParameter(string name);

        /// <summary>
        /// Use only when GetParameterType reports int for the name.
        /// </summary>
        int GetIntParameter(string name);

        /// <summary>
        /// Gets the calculation start time.
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// Gets the current calculation time, which starts at StartTime.
        /// </summary>
        DateTime CurrentTime { get; }

        /// <summary>
        /// Gets the calculation stop time.
        /// </summary>
        DateTime StopTime { get; }

        /// <summary>
        /// Gets the output time step, i.e. what interval of time does <see cref="WriteOutput"/>
        /// typically skip ahead?
        /// </summary>
        TimeSpan OutputTimeStep { get; }

        /// <summary>
        /// Executes one time step.
        /// </summary>
        void ExecuteStep();

        /// <summary>
        /// Outputs results from the computation. Typically this would skip ahead <see cref="OutputTimeStep"/>.
        /// </summary>
        void WriteOutput();

        /// <summary>
        /// Closes the computation.
        /// </summary>
        void FinalizeCalculation();

        /// <summary>
        /// Reads a 1D double output array (e.g. zb, H, etc.).
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        double[] Get1DDoubleOutputArray(string name);


        /// <summary>
        /// Unlike Get1DDoubleOutputArray, the rank is not fixed by this signature.
        /// </summary>
        double[] GetDoubleOutputArray(string name);

        /// <summary>
        /// Writes values back into the engine under the given name.
        /// </summary>
        void SetDoubleOutputArray(double[] array, string name);

        /// <summary>
        /// Returns the messages together with a levels array filled through the out parameter.
        /// </summary>
        string[] GetLogMessages(out int[] levels);

        int GetMessageCount();
    }
}
