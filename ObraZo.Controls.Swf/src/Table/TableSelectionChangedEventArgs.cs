using System;
using System.Collections.Generic;

namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// Tells that the selection of a <see cref="TableView"/> changed, with the cells now selected.
    /// </summary>
    public class TableSelectionChangedEventArgs : EventArgs
    {
        public TableSelectionChangedEventArgs(IList<TableViewCell> cells)
        {
            Cells = cells;
        }

        public IList<TableViewCell> Cells { get; private set; }
    }
}
