/*
 * Tags a 1D model as the point output node for PointOutputProperties.
 */
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Wrappers
{
    public class XBeach1DModelPointOutputWrapper : XBeach1DModelNodeItemWrapperBase
    {
        public XBeach1DModelPointOutputWrapper(XBeach1DModelBase model) : base(model)
        {}
    }
}
