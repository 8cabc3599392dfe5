/*
 * Lists the input wave spectra of a 1D model for a property grid, wrapping each spectrum in a new
 * XBeachWaveInputSpectralProperties.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Models.WaveInput;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [DisplayName("Waves")]
    public class WaveInputListProperties : ObjectProperties<XBeach1DModelWaveInputListWrapper>
    {
        [Category("Spectra")]
        [DisplayName("Spectra")]
        [Description("Input spectra")]
        [TypeConverter(typeof(ExpandableArrayConverter))]
        public XBeachWaveInputSpectralProperties[] Spectra
        {
            get
            {
                var empty = new XBeachWaveInputSpectralProperties[] {};

                if (data == null)
                {
                    return empty;
                }

                // Direct cast: a WaveInput of any other type throws InvalidCastException instead
                // of giving an empty list.
                var waveInputList = (XBeachWaveInputList)data.Model.WaveInput;

                return waveInputList.SpectrumList.Select(v => new XBeachWaveInputSpectralProperties {Data = v}).ToArray();
            }
        }
    }
}
