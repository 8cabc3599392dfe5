using System;
using System.IO;

namespace DalreNix.Plugins.XBeach.Api.Models.WaveInput
{
    /// <summary>
    /// Denotes the way of specifying phase and energy. 
    /// </summary>
    public enum XBeachSpectrumMode
    {
        /// <summary>
        /// Unimodal.
        /// </summary>
        [System.ComponentModel.Description("Unimodal")]
        UniModal,

        /// <summary>
        /// Bimodal.
        /// </summary>
        [System.ComponentModel.Description("Bimodal")]
        BiModal
    }

    /// <summary>
    /// Interface class for an XBeachInput.
    /// </summary>
    public interface IXBeachInput : ICloneable
    {
        /// <summary>
        /// Write input file.
        /// </summary>
        /// <param name="model">Model containing all information to write <see cref="XBeach1DModelBase"/></param>
        /// <param name="paramsWriter">StreamWriter</param>
        /// <param name="exportPath">Path of the model.</param>
        void WriteInputFile(XBeach1DModelBase model, StreamWriter paramsWriter, string exportPath);
    }
}
