/*
 * Tags a 1D model as the time-series output node, so TimeSeriesOutputProperties can describe it.
 */
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Wrappers
{
    public class XBeach1DModelTimSeriesOutputWrapper : XBeach1DModelNodeItemWrapperBase
    {
        public XBeach1DModelTimSeriesOutputWrapper(XBeach1DModelBase model) : base(model)
        { }
    }
}
