using System.ComponentModel;

namespace DalreNix.Plugins.XBeach.Common.Models.WaveInput
{
    /// <summary>
    /// Different spectrum modes of the wave input.
    /// </summary>
    public enum XBeachSpectrumMode
    {
        /// <summary>
        /// Description texts are what users see, so renaming a member does not change them.
        /// </summary>
        [Description("Unimodal")]
        UniModal,
        [Description("Bimodal")]
        BiModal
    }
}
