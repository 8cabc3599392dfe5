/*
 * Tags a 1D model as the runup output node for RunupOutputProperties.
 */
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Wrappers
{
    public class XBeach1DModelRunupOutputWrapper : XBeach1DModelNodeItemWrapperBase
    {
        public XBeach1DModelRunupOutputWrapper(XBeach1DModelBase model) : base(model)
        {}
    }
}
