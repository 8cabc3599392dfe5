namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// A cell of a <see cref="TableView"/>: the row as shown (use
    /// <see cref="TableView.GetDataSourceIndexByRowIndex"/> for the index in the data) and the
    /// column.
    /// </summary>
    public class TableViewCell
    {
        public TableViewCell(int rowIndex, ITableViewColumn column)
        {
            RowIndex = rowIndex;
            Column = column;
        }

        public int RowIndex { get; private set; }

        public ITableViewColumn Column { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as TableViewCell;
            return other != null && other.RowIndex == RowIndex && other.Column == Column;
        }

        public override int GetHashCode()
        {
            return RowIndex * 397 ^ (Column != null ? Column.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}]", RowIndex, Column);
        }
    }
}
