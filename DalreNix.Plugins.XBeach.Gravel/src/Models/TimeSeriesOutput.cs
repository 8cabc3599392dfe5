/*
 * Marker item for a model, which it references through Owner, and the type accepted by the time
 * series exporter. Its name is fixed and assignments are ignored.
 */
using ObraZo.Functions;
using ObraZo.Shell.Core;
using ObraZo.Utils;
using DalreNix.Plugins.XBeach.Gravel.Module;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    public class TimeSeriesOutput : IProjectItemOwned, INameable
    {

        public virtual IProjectItem Owner { get; set; }

        public string Name
        {
            get { return "Time series"; }
            set { }
        }
    }
}
