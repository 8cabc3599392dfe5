/*
 * Holds the three runup result functions of a model run under the fixed name "Runup", and
 * assigning Name has no effect. DeepClone copies each function through Clone, keeps null ones null
 * and leaves Owner unset on the copy.
 */
using ObraZo.Functions;
using ObraZo.Shell.Core;
using ObraZo.Utils;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    /// <summary>
    /// Monitors collected during the simulation 
    /// </summary>
    public class RunupOutput : Unique<long>, IProjectItemOwned, INameable, IDeepCloneable
    {
        public IFunction RelativeRunup { get; set; }
        public IFunction Z2PercentRunup { get; set; }
        public IFunction Z2PercentRunupRelative { get; set; }
        
        public string Name { get { return "Runup"; } set {} }

        public IProjectItem Owner { get; set; }

        public object DeepClone()
        {
            return new RunupOutput
                {
                    RelativeRunup = RelativeRunup == null ? null : RelativeRunup.Clone() as IFunction,
                    Z2PercentRunup = Z2PercentRunup == null ? null : Z2PercentRunup.Clone() as IFunction,
                    Z2PercentRunupRelative = Z2PercentRunupRelative == null ? null : Z2PercentRunupRelative.Clone() as IFunction,
                };
        }
    }
}
