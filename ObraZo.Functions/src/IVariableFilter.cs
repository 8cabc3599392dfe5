namespace ObraZo.Functions
{
    /// <summary>
    /// Selects some of the values of one variable (an argument) when values are read or written.
    /// </summary>
    public interface IVariableFilter
    {
        IVariable Variable { get; }
    }
}
