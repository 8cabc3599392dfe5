namespace ObraZo.Functions.Binding
{
    /// <summary>
    /// One row of a <see cref="FunctionBindingList"/>: the value of the argument at Index and the
    /// components' values there. A row reads and writes the function itself, so it always shows
    /// the values at its index at the time of reading.
    /// </summary>
    public sealed class FunctionBindingListRow
    {
        private readonly FunctionBindingList list;

        internal FunctionBindingListRow(FunctionBindingList list, int index)
        {
            this.list = list;
            Index = index;
        }

        /// <summary>
        /// The position of the row in its list (the index of the argument value).
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// The value in a column: 0 is the argument, 1.. the components.
        /// </summary>
        public object this[int column]
        {
            get { return list.GetValue(Index, column); }
            set { list.SetValue(Index, column, value); }
        }

        public override string ToString()
        {
            return string.Format("Row {0}", Index);
        }
    }
}
