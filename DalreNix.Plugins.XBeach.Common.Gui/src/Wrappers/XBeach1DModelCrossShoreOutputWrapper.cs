/*
 * Tags a 1D model as the cross-shore output node, so CrossShoreOutputProperties can describe it.
 */
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Wrappers
{
    public class XBeach1DModelCrossShoreOutputWrapper : XBeach1DModelNodeItemWrapperBase
    {
        public XBeach1DModelCrossShoreOutputWrapper(XBeach1DModelBase model) : base(model)
        {}
    }
}
