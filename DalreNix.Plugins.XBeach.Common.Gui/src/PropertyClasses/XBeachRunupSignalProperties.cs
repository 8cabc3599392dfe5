/*
 * Exposes a runup signal function to the property grid under the name "Runup signal", adding no
 * properties of its own.
 */
using System.ComponentModel;
using ObraZo.Shell.Gui;
using ObraZo.Functions;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    /// <summary>
    /// Property class for a runup signal
    /// </summary>
    [DisplayName("Runup signal")]
    public class XBeachRunupSignalProperties : ObjectProperties<Function>
    {
        public override string ToString()
        {
            return "";
        }
    }
}
