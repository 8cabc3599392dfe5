/*
 * Holds three optional run-up result functions and produces a deep copy of them.
 */
using ObraZo.Functions;
using ObraZo.Utils;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    public class RunupOutput : Unique<long>, IDeepCloneable
    {
        public IFunction RelativeRunup { get; set; }
        public IFunction Z2PercentRunup { get; set; }
        public IFunction Z2PercentRunupRelative { get; set; }

        public object DeepClone()
        {
            // Each non-null function is cloned and cast back. A null stays null, and a clone that
            // is not an IFunction also becomes null. Inherited members are left at their
            // constructor defaults.
            return new RunupOutput
            {
                RelativeRunup = RelativeRunup != null ? RelativeRunup.Clone() as IFunction : null,
                Z2PercentRunup = Z2PercentRunup != null ? Z2PercentRunup.Clone() as IFunction : null,
                Z2PercentRunupRelative = Z2PercentRunupRelative != null ? Z2PercentRunupRelative.Clone() as IFunction : null
            };
        }
    }
}
