using System;
using System.Collections.Generic;
using System.ComponentModel;
using ObraZo.Functions.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Functions
{
    /// <summary>
    /// A function of one or more arguments (variables) with one or more components (variables
    /// whose values depend on the arguments).
    /// </summary>
    public interface IFunction : INameable, INotifyPropertyChanged, ICloneable
    {
        IEventedList<IVariable> Arguments { get; set; }

        IEventedList<IVariable> Components { get; set; }

        IDictionary<string, string> Attributes { get; set; }

        IFunctionStore Store { get; set; }

        /// <summary>
        /// The first component's value at the given argument values; setting it adds argument
        /// values that are not there yet.
        /// </summary>
        object this[params object[] argumentValues] { get; set; }

        event EventHandler<FunctionValuesChangingEventArgs> ValuesChanged;

        IMultiDimensionalArray GetValues(params IVariableFilter[] filters);

        IMultiDimensionalArray<T> GetValues<T>(params IVariableFilter[] filters);

        void SetValues<T>(IEnumerable<T> values, params IVariableFilter[] filters);

        IFunction Filter(params IVariableFilter[] filters);

        void Clear();
    }
}
