/*
 * A variable whose values are typed as a multidimensional array of T.
 */
namespace ObraZo.Functions.Generic
{
    public interface IVariable<T> : IVariable
    {
        new IMultiDimensionalArray<T> Values { get; set; }
    }
}
