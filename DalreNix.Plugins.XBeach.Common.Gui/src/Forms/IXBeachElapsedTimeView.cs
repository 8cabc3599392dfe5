using ObraZo.Units;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    /// <summary>
    /// Views whose time labels SecondsTimeRepresentationCommand can switch, for example to elapsed
    /// seconds.
    /// </summary>
    public interface IXBeachElapsedTimeView
    {
        /// <summary>
        /// The <see cref="TimeNavigatableLabelFormatProvider"/> to be used for displaying time.
        /// </summary>
        TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider { get; set; }
    }
}
