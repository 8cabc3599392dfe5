namespace ObraZo.Functions.Filters
{
    /// <summary>
    /// Selects the value of a variable at one index.
    /// </summary>
    public class VariableIndexFilter : IVariableFilter
    {
        public VariableIndexFilter(IVariable variable, int index)
        {
            Variable = variable;
            Index = index;
        }

        public IVariable Variable { get; private set; }

        public int Index { get; private set; }
    }
}
