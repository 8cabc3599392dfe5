namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// A column of a <see cref="TableView"/>: the property of the rows' objects that it shows.
    /// </summary>
    public interface ITableViewColumn
    {
        /// <summary>
        /// The column's name: the name of the property it shows.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The name of the property of the rows' objects shown in the column.
        /// </summary>
        string DataPropertyName { get; }

        /// <summary>
        /// The header text.
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// The column's place among the table's columns.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// The order of the rows by this column; setting Ascending or Descending sorts the table
        /// by this column (and no other), None leaves the rows in the data's order.
        /// </summary>
        SortOrder SortOrder { get; set; }
    }
}
