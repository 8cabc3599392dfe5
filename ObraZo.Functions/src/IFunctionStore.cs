using ObraZo.Functions.Generic;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Functions
{
    /// <summary>
    /// Holds functions whose values it serves on demand.
    /// </summary>
    public interface IFunctionStore
    {
        IEventedList<IFunction> Functions { get; set; }

        /// <summary>
        /// The values of a variable of one of the store's functions, shaped by its arguments.
        /// </summary>
        IMultiDimensionalArray GetVariableValues(IVariable variable);
    }
}
