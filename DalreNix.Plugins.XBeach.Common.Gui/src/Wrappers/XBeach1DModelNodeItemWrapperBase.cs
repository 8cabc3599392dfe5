/*
 * Base for the node wrappers: holds one 1D model, set once through the protected constructor and
 * exposed read-only through Model.
 */
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.Gui.Wrappers
{
    public class XBeach1DModelNodeItemWrapperBase
    {
        private readonly XBeach1DModelBase model;

        protected XBeach1DModelNodeItemWrapperBase(XBeach1DModelBase model)
        {
            this.model = model;
        }

        public XBeach1DModelBase Model
        {
            get { return model; }
        }
    }
}
