using System.Windows.Forms;

namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// A column of a <see cref="TableView"/>. The grid column that shows it is made by the table
    /// when data is bound (its kind follows the property's type), so the column object stays the
    /// same when the data changes.
    /// </summary>
    public class TableViewColumn : ITableViewColumn
    {
        private readonly TableView tableView;
        private string caption;
        private SortOrder sortOrder = SortOrder.None;

        internal TableViewColumn(TableView tableView, string dataPropertyName, string caption)
        {
            this.tableView = tableView;
            DataPropertyName = dataPropertyName;
            this.caption = caption;
        }

        public string Name
        {
            get { return DataPropertyName; }
        }

        public string DataPropertyName { get; private set; }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                if (GridColumn != null)
                {
                    GridColumn.HeaderText = value;
                }
            }
        }

        public int Index
        {
            get { return tableView.Columns.IndexOf(this); }
        }

        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                if (sortOrder == value)
                {
                    return;
                }
                sortOrder = value;
                tableView.OnColumnSortOrderChanged(this);
            }
        }

        /// <summary>
        /// The grid column that shows this column (null while none is made).
        /// </summary>
        internal DataGridViewColumn GridColumn { get; set; }

        /// <summary>
        /// Sets the order without sorting (the table clears the other columns' orders).
        /// </summary>
        internal void ClearSortOrder()
        {
            sortOrder = SortOrder.None;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
