using ObraZo.Shell.Core;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    /// <summary>
    /// The parameters input of a gravel model, as an item of its own in the model's tree; the
    /// parameters themselves are those of the owning model.
    /// </summary>
    [Entity]
    public class ParametersInput : Unique<long>, IProjectItemOwned
    {
        [NoNotifyPropertyChange]
        public IProjectItem Owner { get; set; }
    }
}
