/*
 * Shows each spectrum of a wave input list as an expandable array entry in the property grid.
 * Every read wraps the spectra anew.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
    [DisplayName("Waves")]
    public class WaveInputListProperties : ObjectProperties<XBeachWaveInputList>
    {
        private XBeachGravel1DModel Model
        {
            get { return data.Owner as XBeachGravel1DModel; }
        }
                
        [Category("Spectra")]
        [DisplayName("Spectra")]
        [Description("Input spectra")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public XBeachWaveInputSpectralProperties[] Spectra
        {
            get 
            {
                // With no data, an empty array is returned.
                var temp = new XBeachWaveInputSpectralProperties[] {};
                if (data != null)
                {
                    // There is one wrapper per spectrum, in SpectrumList order.
                    return data.SpectrumList.Select(v => new XBeachWaveInputSpectralProperties{Data = v}).ToArray();
                }
                return temp;
            }
        }
    }
}
