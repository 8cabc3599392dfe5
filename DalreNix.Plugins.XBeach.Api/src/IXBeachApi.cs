using System;

namespace DalreNix.Plugins.XBeach.Api
{
    /// <summary>
    ///  API for the XBeach DLL.
    /// </summary>
    public interface IXBeachApi : IDisposable
    {
        /// <summary>
        /// Load XBeach dll
        /// </summary>
        void Initialize(string workingDirectory);

        #region Logging
        /// <summary>
        /// Retrieves all log messages.
        /// </summary>
        /// <param name="levels">The log levels that belong to the messages.</param>
        /// <returns>Array of messages.</returns>
        string[] GetLogMessages(out int[] levels);

        /// <summary>
        /// Gets the message count.
        /// </summary>
        /// <returns>Number of messages.</returns>
        int GetMessageCount();
        #endregion Logging

        /// <summary>
        /// Gets or sets the grid.
        /// </summary>
        CurvilinearGrid Grid { get; set; }

        /// <summary>
        /// Gets a 1D double array from Xbeach.
        /// </summary>
        /// <param name="name">Name of the matrix.</param>
        /// <returns>The gotten matrix.</returns>
        double[] Get1DDoubleOutputArray(string name);

        /// <summary>
        /// Gets a 2D double array from Xbeach. 
        /// </summary>
        /// <param name="name">Name of the matrix.</param>
        /// <returns>The gotten matrix.</returns>
        double[] GetDoubleOutputArray(string name);

        /// <summary>
        /// Sets a 2d double array in Xbeach.
        /// </summary>
        /// <param name="array">The set matrix.</param>
        /// <param name="name">Name of the matrix.</param>
        void SetDoubleOutputArray(double[] array, string name);

        /// <summary>
        /// Gets or sets the bathymetry.
        /// </summary>
        double[] Bathymetry { get; set; }

        /// <summary>
        /// Start time of the model run.
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// Current time.
        /// </summary>
        DateTime CurrentTime { get; }

        /// <summary>
        /// Stop time of the model run.
        /// </summary>
        DateTime StopTime { get; }

        /// <summary>
        /// Output time step.
        /// </summary>
        TimeSpan OutputTimeStep { get; }

        /// <summary>
        /// Executes one computational timestep.
        /// </summary>
        void ExecuteStep();

        /// <summary>
        /// Writes an output file to disk. ncp, obs and txt files.
        /// </summary>
        void WriteOutput();

        /// <summary>
        /// Closes all data modules loaded in the Xbeach model.
        /// </summary>
        void FinalizeCalculation();

        #region Parameter getters
        /// <summary>
        /// Gets a list of all parameter names. Parameter values can be obtained using the getXXXParameter method.
        /// </summary>
        /// <returns>List of parameter names.</returns>
        string[] GetParameterNames();

        /// <summary>
        /// Get the type of the parameter.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <returns>Type of parameter.</returns>
        Type GetParameterType(string name);

        /// <summary>
        /// Gets the parameter with the given name.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        double GetDoubleParameter(string name);

        /// <summary>
        /// Gets the parameter with the given name.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        int GetIntParameter(string name);
        #endregion Parameter getters
    }
}
