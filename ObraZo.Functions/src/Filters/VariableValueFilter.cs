using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObraZo.Functions.Filters
{
    /// <summary>
    /// Selects the values of a variable that equal one of the given values.
    /// </summary>
    public class VariableValueFilter<T> : IVariableFilter, IVariableValueFilter
    {
        public VariableValueFilter(IVariable variable, T value) : this(variable, new[] { value })
        {
        }

        public VariableValueFilter(IVariable variable, IEnumerable<T> values)
        {
            Variable = variable;
            Values = values.ToList();
        }

        public IVariable Variable { get; private set; }

        public IList<T> Values { get; private set; }

        IList IVariableValueFilter.Values
        {
            get { return (IList)Values; }
        }
    }

    /// <summary>
    /// The values of a <see cref="VariableValueFilter{T}"/>, whatever their type.
    /// </summary>
    public interface IVariableValueFilter : IVariableFilter
    {
        IList Values { get; }
    }
}
