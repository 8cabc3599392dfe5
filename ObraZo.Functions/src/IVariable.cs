using System;
using ObraZo.Functions.Generic;
using ObraZo.Units;

namespace ObraZo.Functions
{
    /// <summary>
    /// A function that holds values itself: an independent variable (an argument) or a component
    /// whose values are shaped by the arguments that it shares with its function.
    /// </summary>
    public interface IVariable : IFunction
    {
        IMultiDimensionalArray Values { get; set; }

        IUnit Unit { get; set; }

        Type ValueType { get; set; }
    }
}
