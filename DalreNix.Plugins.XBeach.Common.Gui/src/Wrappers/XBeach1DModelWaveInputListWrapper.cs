/*
 * Tags a 1D model as the wave input node, so WaveInputListProperties can describe it.
 */
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Wrappers
{
    public class XBeach1DModelWaveInputListWrapper : XBeach1DModelNodeItemWrapperBase
    {
        public XBeach1DModelWaveInputListWrapper(XBeach1DModelBase model) : base(model)
        { }
    }
}
