namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// The object of a table's new-row line: not in the data; typing a value into it adds a row
    /// to the data.
    /// </summary>
    internal sealed class NewRowPlaceholder
    {
        public static readonly NewRowPlaceholder Instance = new NewRowPlaceholder();

        private NewRowPlaceholder()
        {
        }

        public override string ToString()
        {
            return "(new row)";
        }
    }
}
