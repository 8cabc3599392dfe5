using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObraZo.Functions.Binding;

namespace ObraZo.Controls.Swf.Table
{
    /// <summary>
    /// A table of a list's objects (<see cref="Data"/>): one row per object, one column per shown
    /// property, over a Windows Forms DataGridView. Columns are made from the objects' properties
    /// (<see cref="AutoGenerateColumns"/>) or added one by one (<see cref="AddColumn"/>); an enum
    /// property gets a drop-down list, a bool property a check box. Edits go to the objects
    /// unless an <see cref="InputValidator"/> refuses them (the cell then shows the message), a
    /// cell is read-only or the whole table is. The rows can be sorted by one column
    /// (<see cref="ITableViewColumn.SortOrder"/>, or clicking its header) without changing the
    /// list's order; <see cref="GetDataSourceIndexByRowIndex"/> gives a shown row's index in the
    /// list.
    /// </summary>
    public class TableView : UserControl, IView, ISupportInitialize
    {
        private readonly DataGridView grid;
        private readonly ToolTip toolTip = new ToolTip();
        private readonly List<ITableViewColumn> columns = new List<ITableViewColumn>();
        private object data;
        private TableRowsView view;
        private bool autoGenerateColumns = true;
        private bool initializing;
        private bool bindPending;
        private bool refreshScheduled;
        private Point invalidCell = new Point(-1, -1);
        private bool readOnly;
        private bool allowAddNewRow = true;
        private bool allowDeleteRow = true;
        private bool allowColumnSorting = true;
        private bool columnAutoWidth;
        private bool includeHeadersOnCopy;
        private bool multiSelect = true;
        private bool rowSelect;
        private bool showRowNumbers;
        private bool useCenteredHeaderText;
        private int headerHeight = -1;
        private int rowHeight = -1;
        private Color readOnlyCellBackColor = SystemColors.Control;
        private Color readOnlyCellForeColor = SystemColors.GrayText;

        public TableView()
        {
            grid = new DataGridView
                {
                    Dock = DockStyle.Fill,
                    AutoGenerateColumns = false,
                    AllowUserToResizeRows = false,
                    BackgroundColor = SystemColors.Window,
                    EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
                    Name = "dataGridView"
                };
            grid.CellFormatting += GridCellFormatting;
            grid.CellBeginEdit += GridCellBeginEdit;
            grid.CellValidating += GridCellValidating;
            grid.CellEndEdit += GridCellEndEdit;
            grid.RowValidating += GridRowValidating;
            grid.RowValidated += GridRowValidated;
            grid.DataError += GridDataError;
            grid.SelectionChanged += GridSelectionChanged;
            grid.ColumnHeaderMouseClick += GridColumnHeaderMouseClick;
            grid.RowPostPaint += GridRowPostPaint;
            grid.UserDeletingRow += GridUserDeletingRow;
            grid.CurrentCellChanged += GridCurrentCellChanged;
            Controls.Add(grid);

            InvalidCellBackgroundColor = Color.Tomato;
            UpdateGridOptions();
        }

        /// <summary>
        /// Raised when the selected cells change.
        /// </summary>
        public event EventHandler<TableSelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Asked about each edit of a cell, with the cell and the value typed (the text, or the
        /// value); an answer with Second false refuses the edit and shows First as the message.
        /// </summary>
        public event Func<TableViewCell, object, ObraZo.Utils.Tuple<string, bool>> InputValidator;

        /// <summary>
        /// The list shown: an IList (a BindingList or another IBindingList tells its changes) or
        /// an IListSource; null for no rows.
        /// </summary>
        public object Data
        {
            get { return data; }
            set
            {
                data = value;
                Bind();
            }
        }

        public Image Image { get; set; }

        public ViewInfo ViewInfo { get; set; }

        /// <summary>
        /// Whether binding data makes one column per (browsable) property of the rows' objects,
        /// captioned with the property's display name; otherwise the columns are the ones added
        /// with <see cref="AddColumn"/>.
        /// </summary>
        public bool AutoGenerateColumns
        {
            get { return autoGenerateColumns; }
            set
            {
                autoGenerateColumns = value;
                if (value && data != null)
                {
                    Bind();
                }
            }
        }

        /// <summary>
        /// The columns, in order; the same objects as long as the columns stay.
        /// </summary>
        public IList<ITableViewColumn> Columns
        {
            get { return columns.AsReadOnly(); }
        }

        /// <summary>
        /// Tells of each cell whether it is read-only (beside the columns of read-only properties
        /// and a read-only table). Read-only cells show in the read-only colours.
        /// </summary>
        public Func<TableViewCell, bool> ReadOnlyCellFilter { get; set; }

        /// <summary>
        /// Asked when the current row is left after an edit, with its index as shown and its
        /// values; an answer with Second false keeps the row current and shows First.
        /// </summary>
        public Func<int, object[], ObraZo.Utils.Tuple<string, bool>> RowValidator { get; set; }

        /// <summary>
        /// No cell can be edited, and no row added or deleted.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                if (value && grid.IsCurrentCellInEditMode)
                {
                    grid.CancelEdit();
                }
                UpdateGridOptions();
                grid.Invalidate();
            }
        }

        /// <summary>
        /// Whether the table has a line for a new row (if the list can make new objects).
        /// </summary>
        public bool AllowAddNewRow
        {
            get { return allowAddNewRow; }
            set
            {
                allowAddNewRow = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// Whether selected rows can be deleted (Delete key).
        /// </summary>
        public bool AllowDeleteRow
        {
            get { return allowDeleteRow; }
            set
            {
                allowDeleteRow = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// Whether clicking a column header sorts the rows by that column.
        /// </summary>
        public bool AllowColumnSorting
        {
            get { return allowColumnSorting; }
            set { allowColumnSorting = value; }
        }

        /// <summary>
        /// Whether the columns fill the table's width.
        /// </summary>
        public bool ColumnAutoWidth
        {
            get { return columnAutoWidth; }
            set
            {
                columnAutoWidth = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// Whether copying cells to the clipboard includes the column headers.
        /// </summary>
        public bool IncludeHeadersOnCopy
        {
            get { return includeHeadersOnCopy; }
            set
            {
                includeHeadersOnCopy = value;
                UpdateGridOptions();
            }
        }

        public bool MultiSelect
        {
            get { return multiSelect; }
            set
            {
                multiSelect = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// Whether clicking a cell selects its whole row; otherwise cells are selected, and rows
        /// through their headers.
        /// </summary>
        public bool RowSelect
        {
            get { return rowSelect; }
            set
            {
                rowSelect = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// Whether the row headers show the row numbers (1, 2, ...).
        /// </summary>
        public bool ShowRowNumbers
        {
            get { return showRowNumbers; }
            set
            {
                showRowNumbers = value;
                UpdateGridOptions();
                grid.Invalidate();
            }
        }

        public bool UseCenteredHeaderText
        {
            get { return useCenteredHeaderText; }
            set
            {
                useCenteredHeaderText = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// The height of the column headers in pixels; -1 for the height that fits the captions.
        /// </summary>
        public int HeaderHeigth
        {
            get { return headerHeight; }
            set
            {
                headerHeight = value;
                UpdateGridOptions();
            }
        }

        /// <summary>
        /// The height of the rows in pixels; -1 for the default height.
        /// </summary>
        public int RowHeight
        {
            get { return rowHeight; }
            set
            {
                rowHeight = value;
                UpdateGridOptions();
            }
        }

        public Color ReadOnlyCellBackColor
        {
            get { return readOnlyCellBackColor; }
            set
            {
                readOnlyCellBackColor = value;
                grid.Invalidate();
            }
        }

        public Color ReadOnlyCellForeColor
        {
            get { return readOnlyCellForeColor; }
            set
            {
                readOnlyCellForeColor = value;
                grid.Invalidate();
            }
        }

        /// <summary>
        /// The back colour of a cell whose input was refused.
        /// </summary>
        public Color InvalidCellBackgroundColor { get; set; }

        // Settings kept for the callers; this table has no counterpart for them.

        public bool AllowColumnPinning { get; set; }

        public bool AllowColumnFiltering { get; set; }

        public bool EditButtons { get; set; }

        public bool IsEndEditOnEnterKey { get; set; }

        public bool MultipleCellEdit { get; set; }

        public bool ShowImportExportToolbar { get; set; }

        /// <summary>
        /// The list indices (see <see cref="GetDataSourceIndexByRowIndex"/>) of the rows that
        /// have a selected cell, in the order shown; -1 for the new-row line.
        /// </summary>
        public IEnumerable<int> SelectedRowsIndices
        {
            get
            {
                return grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex)
                           .Concat(grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index))
                           .Where(i => i >= 0)
                           .Distinct()
                           .OrderBy(i => i)
                           .Select(GetDataSourceIndexByRowIndex)
                           .ToArray();
            }
        }

        /// <summary>
        /// The object of the row that has the current cell; null if there is none (or it is the
        /// new-row line).
        /// </summary>
        public object CurrentFocusedRowObject
        {
            get
            {
                var cell = grid.CurrentCell;
                if (cell == null || view == null || view.GetSourceIndex(cell.RowIndex) < 0)
                {
                    return null;
                }
                return view[cell.RowIndex];
            }
        }

        /// <summary>
        /// The index in the list (<see cref="Data"/>) of a row as shown; -1 for the new-row line
        /// or outside the rows.
        /// </summary>
        public int GetDataSourceIndexByRowIndex(int rowIndex)
        {
            return view == null ? -1 : view.GetSourceIndex(rowIndex);
        }

        /// <summary>
        /// Adds a column that shows the property named dataPropertyName; its Name is that name.
        /// </summary>
        public ITableViewColumn AddColumn(string dataPropertyName, string caption)
        {
            var column = new TableViewColumn(this, dataPropertyName, caption);
            columns.Add(column);
            if (!initializing)
            {
                RebindColumns();
            }
            else
            {
                bindPending = true;
            }
            return column;
        }

        /// <summary>
        /// Reads the data again on the next pass of the message loop (at once when the table has
        /// no window yet); several calls before then give one refresh.
        /// </summary>
        public void ScheduleRefresh()
        {
            if (!IsHandleCreated)
            {
                RefreshData();
                return;
            }
            if (refreshScheduled)
            {
                return;
            }
            refreshScheduled = true;
            BeginInvoke(new MethodInvoker(() =>
            {
                refreshScheduled = false;
                RefreshData();
            }));
        }

        /// <summary>
        /// Scrolls the row of the given object into sight.
        /// </summary>
        public void EnsureVisible(object item)
        {
            if (view == null || item == null)
            {
                return;
            }
            var index = view.IndexOf(item);
            if (index < 0 || index >= grid.Rows.Count)
            {
                return;
            }
            try
            {
                grid.FirstDisplayedScrollingRowIndex = index;
            }
            catch (InvalidOperationException)
            {
                // Not laid out yet: nothing to scroll.
            }
        }

        public void BeginInit()
        {
            initializing = true;
            ((ISupportInitialize)grid).BeginInit();
        }

        public void EndInit()
        {
            ((ISupportInitialize)grid).EndInit();
            initializing = false;
            if (bindPending)
            {
                Bind();
            }
        }

        internal void OnColumnSortOrderChanged(TableViewColumn column)
        {
            if (column.SortOrder != SortOrder.None)
            {
                foreach (var other in columns.OfType<TableViewColumn>().Where(c => c != column))
                {
                    other.ClearSortOrder();
                }
            }
            if (grid.IsCurrentCellInEditMode)
            {
                grid.EndEdit();
            }
            ApplySortOrder();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DetachView();
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Binds the grid to the data: a new view of the list, columns made again.
        /// </summary>
        private void Bind()
        {
            if (initializing)
            {
                bindPending = true;
                return;
            }
            bindPending = false;

            // A function's binding list made before this table existed tells its changes through
            // this table from now on.
            var functionBindingList = data as FunctionBindingList;
            if (functionBindingList != null && functionBindingList.SynchronizeInvoke == null)
            {
                functionBindingList.SynchronizeInvoke = this;
            }

            IList list = null;
            if (data != null)
            {
                list = ListBindingHelper.GetList(data) as IList;
                if (list == null)
                {
                    throw new ArgumentException("A table shows a list (an IList or IListSource).", "value");
                }
            }

            if (grid.IsCurrentCellInEditMode)
            {
                grid.CancelEdit();
            }
            grid.DataSource = null;
            DetachView();
            if (list != null)
            {
                view = new TableRowsView(list, this);
                view.ItemPropertiesChanged += ViewItemPropertiesChanged;
            }

            var properties = ItemProperties();
            if (autoGenerateColumns && list != null)
            {
                GenerateColumns(properties);
            }
            CreateGridColumns(properties);
            ApplySortOrder();
            grid.DataSource = view;
            UpdateGridOptions();
        }

        /// <summary>
        /// Makes the grid columns again for the current data (after a column was added).
        /// </summary>
        private void RebindColumns()
        {
            if (grid.IsCurrentCellInEditMode)
            {
                grid.CancelEdit();
            }
            grid.DataSource = null;
            CreateGridColumns(ItemProperties());
            ApplySortOrder();
            grid.DataSource = view;
            UpdateGridOptions();
        }

        private PropertyDescriptorCollection ItemProperties()
        {
            return view == null
                       ? new PropertyDescriptorCollection(new PropertyDescriptor[0])
                       : ListBindingHelper.GetListItemProperties(view.Source);
        }

        private void DetachView()
        {
            if (view == null)
            {
                return;
            }
            view.ItemPropertiesChanged -= ViewItemPropertiesChanged;
            view.Dispose();
            view = null;
        }

        /// <summary>
        /// One column per browsable property; the columns stay (the same objects) when the
        /// properties have the same names as before.
        /// </summary>
        private void GenerateColumns(PropertyDescriptorCollection properties)
        {
            var shown = properties.Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList();
            if (shown.Select(p => p.Name).SequenceEqual(columns.Select(c => c.DataPropertyName)))
            {
                return;
            }
            columns.Clear();
            foreach (var property in shown)
            {
                columns.Add(new TableViewColumn(this, property.Name, property.DisplayName));
            }
        }

        private void CreateGridColumns(PropertyDescriptorCollection properties)
        {
            grid.Columns.Clear();
            foreach (var column in columns.Cast<TableViewColumn>())
            {
                var property = properties.Find(column.DataPropertyName, false);
                var gridColumn = CreateGridColumn(property != null ? property.PropertyType : null);
                gridColumn.Name = column.Name;
                gridColumn.HeaderText = column.Caption;
                gridColumn.DataPropertyName = property != null ? property.Name : "";
                gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                gridColumn.ReadOnly = property == null || property.IsReadOnly;
                gridColumn.Tag = column;
                column.GridColumn = gridColumn;
                grid.Columns.Add(gridColumn);
            }
        }

        private static DataGridViewColumn CreateGridColumn(Type propertyType)
        {
            var type = propertyType == null ? null : Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type != null && type.IsEnum)
            {
                var comboBoxColumn = new DataGridViewComboBoxColumn
                    {
                        ValueType = type,
                        DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox,
                        FlatStyle = FlatStyle.Flat
                    };
                foreach (var value in Enum.GetValues(type))
                {
                    comboBoxColumn.Items.Add(value);
                }
                return comboBoxColumn;
            }
            if (type == typeof(bool))
            {
                return new DataGridViewCheckBoxColumn { ValueType = type };
            }
            return new DataGridViewTextBoxColumn { ValueType = type ?? typeof(object) };
        }

        /// <summary>
        /// Sorts the view by the column that has a sort order (or not at all) and shows it in the
        /// headers.
        /// </summary>
        private void ApplySortOrder()
        {
            var sorted = columns.OfType<TableViewColumn>().FirstOrDefault(c => c.SortOrder != SortOrder.None);
            foreach (var column in columns.OfType<TableViewColumn>().Where(c => c.GridColumn != null))
            {
                column.GridColumn.HeaderCell.SortGlyphDirection =
                    column != sorted ? System.Windows.Forms.SortOrder.None
                    : column.SortOrder == SortOrder.Ascending ? System.Windows.Forms.SortOrder.Ascending
                    : System.Windows.Forms.SortOrder.Descending;
            }
            if (view == null)
            {
                return;
            }

            var property = sorted == null ? null : ItemProperties().Find(sorted.DataPropertyName, false);
            if (property != null)
            {
                view.ApplySort(property, sorted.SortOrder == SortOrder.Descending
                                             ? ListSortDirection.Descending
                                             : ListSortDirection.Ascending);
            }
            else if (view.IsSorted)
            {
                view.RemoveSort();
            }
        }

        private void UpdateGridOptions()
        {
            var canChange = !readOnly && view != null;
            // The new-row line is the view's (see TableRowsView), not the grid's.
            grid.AllowUserToAddRows = false;
            if (view != null)
            {
                view.ShowNewRow = allowAddNewRow && canChange && view.CanAddRows;
            }
            grid.AllowUserToDeleteRows = allowDeleteRow && canChange && view.AllowRemove;
            grid.MultiSelect = multiSelect;
            grid.SelectionMode = rowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
            grid.ClipboardCopyMode = includeHeadersOnCopy
                                         ? DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText
                                         : DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            grid.AutoSizeColumnsMode = columnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            grid.ColumnHeadersDefaultCellStyle.Alignment = useCenteredHeaderText
                                                               ? DataGridViewContentAlignment.MiddleCenter
                                                               : DataGridViewContentAlignment.MiddleLeft;
            if (headerHeight > 0)
            {
                grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                grid.ColumnHeadersHeight = headerHeight;
            }
            else
            {
                grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            }
            if (rowHeight > 0)
            {
                grid.RowTemplate.Height = rowHeight;
                foreach (DataGridViewRow row in grid.Rows)
                {
                    row.Height = rowHeight;
                }
            }
            if (showRowNumbers && grid.RowHeadersWidth < 50)
            {
                grid.RowHeadersWidth = 50;
            }
        }

        private void RefreshData()
        {
            if (view != null && !grid.IsCurrentCellInEditMode)
            {
                view.Refresh();
            }
            grid.Invalidate();
        }

        private ITableViewColumn ColumnAt(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < grid.Columns.Count
                       ? grid.Columns[columnIndex].Tag as ITableViewColumn
                       : null;
        }

        private bool IsCellReadOnly(int rowIndex, int columnIndex)
        {
            if (readOnly || grid.Columns[columnIndex].ReadOnly)
            {
                return true;
            }
            var filter = ReadOnlyCellFilter;
            var column = ColumnAt(columnIndex);
            return filter != null && column != null && filter(new TableViewCell(rowIndex, column));
        }

        private void ShowInvalidInput(int rowIndex, int columnIndex, string message)
        {
            ClearInvalidInput();
            grid[columnIndex, rowIndex].ErrorText = message;
            invalidCell = new Point(columnIndex, rowIndex);
            if (grid.EditingControl != null)
            {
                grid.EditingControl.BackColor = InvalidCellBackgroundColor;
            }
            if (IsHandleCreated && Visible && !string.IsNullOrEmpty(message))
            {
                var bounds = grid.GetCellDisplayRectangle(columnIndex, rowIndex, false);
                toolTip.Show(message, grid, bounds.Left, bounds.Bottom + 2, 4000);
            }
        }

        /// <summary>
        /// Takes away the message of a refused input (the cell's error text and colour, the tip).
        /// </summary>
        private void ClearInvalidInput()
        {
            if (invalidCell.X < 0)
            {
                return;
            }
            var address = invalidCell;
            invalidCell = new Point(-1, -1);
            if (address.Y < grid.Rows.Count && address.X < grid.Columns.Count)
            {
                grid[address.X, address.Y].ErrorText = "";
            }
            if (grid.EditingControl != null)
            {
                grid.EditingControl.BackColor = grid.DefaultCellStyle.BackColor;
            }
            if (IsHandleCreated)
            {
                toolTip.Hide(grid);
            }
        }

        private void GridCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= grid.Rows.Count)
            {
                return;
            }
            if (IsCellReadOnly(e.RowIndex, e.ColumnIndex))
            {
                e.CellStyle.BackColor = readOnlyCellBackColor;
                e.CellStyle.ForeColor = readOnlyCellForeColor;
            }
            if (!string.IsNullOrEmpty(grid[e.ColumnIndex, e.RowIndex].ErrorText))
            {
                e.CellStyle.BackColor = InvalidCellBackgroundColor;
            }
        }

        private void GridCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && IsCellReadOnly(e.RowIndex, e.ColumnIndex))
            {
                e.Cancel = true;
            }
        }

        private void GridCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.RowIndex < 0 || !grid.IsCurrentCellInEditMode)
            {
                return;
            }
            var message = ValidateInput(e.RowIndex, e.ColumnIndex, e.FormattedValue);
            if (message != null)
            {
                e.Cancel = true;
                ShowInvalidInput(e.RowIndex, e.ColumnIndex, message);
                return;
            }
            ClearInvalidInput();
        }

        /// <summary>
        /// The message of the first <see cref="InputValidator"/> that refuses the value; null
        /// when all accept it.
        /// </summary>
        private string ValidateInput(int rowIndex, int columnIndex, object value)
        {
            var validators = InputValidator;
            var column = ColumnAt(columnIndex);
            if (validators == null || column == null)
            {
                return null;
            }
            var cell = new TableViewCell(rowIndex, column);
            foreach (Func<TableViewCell, object, ObraZo.Utils.Tuple<string, bool>> validator in validators.GetInvocationList())
            {
                var result = validator(cell, value);
                if (result != null && !result.Second)
                {
                    return result.First ?? "";
                }
            }
            return null;
        }

        private void GridCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            ClearInvalidInput();
        }

        private void GridRowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            var validator = RowValidator;
            if (validator == null || e.RowIndex < 0 || e.RowIndex >= grid.Rows.Count || !grid.IsCurrentRowDirty)
            {
                return;
            }
            var row = grid.Rows[e.RowIndex];
            var values = row.Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray();
            var result = validator(e.RowIndex, values);
            if (result != null && !result.Second)
            {
                e.Cancel = true;
                row.ErrorText = result.First;
            }
        }

        private void GridRowValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < grid.Rows.Count)
            {
                grid.Rows[e.RowIndex].ErrorText = "";
            }
        }

        /// <summary>
        /// A value that cannot be parsed or that the object refuses (its setter throws) is
        /// refused like an invalid input: the cell stays in edit and shows the message.
        /// </summary>
        private void GridDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
            if ((e.Context & (DataGridViewDataErrorContexts.Commit | DataGridViewDataErrorContexts.Parsing)) == 0 ||
                e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            e.Cancel = true;

            // The grid parses the text before it validates: a text that cannot be parsed is
            // shown to the validators first, so that their message is the one shown.
            var cell = grid[e.ColumnIndex, e.RowIndex];
            var message = ValidateInput(e.RowIndex, e.ColumnIndex, cell.IsInEditMode ? cell.EditedFormattedValue : cell.FormattedValue);
            if (message == null)
            {
                var exception = e.Exception;
                while (exception is TargetInvocationException && exception.InnerException != null)
                {
                    exception = exception.InnerException;
                }
                message = exception != null ? exception.Message : "Invalid value";
            }
            ShowInvalidInput(e.RowIndex, e.ColumnIndex, message);
        }

        private void GridSelectionChanged(object sender, EventArgs e)
        {
            var handler = SelectionChanged;
            if (handler == null)
            {
                return;
            }
            var cells = grid.SelectedCells.Cast<DataGridViewCell>()
                            .Where(c => c.RowIndex >= 0 && ColumnAt(c.ColumnIndex) != null)
                            .Select(c => new TableViewCell(c.RowIndex, ColumnAt(c.ColumnIndex)))
                            .ToList();
            handler(this, new TableSelectionChangedEventArgs(cells));
        }

        private void GridColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (!allowColumnSorting || e.Button != MouseButtons.Left)
            {
                return;
            }
            var column = ColumnAt(e.ColumnIndex);
            if (column != null)
            {
                column.SortOrder = column.SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
        }

        /// <summary>
        /// Marks the new-row line with a star and, when asked, numbers the other rows.
        /// </summary>
        private void GridRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (!grid.RowHeadersVisible || view == null || e.RowIndex < 0)
            {
                return;
            }
            var isNewRow = view.IsNewRow(e.RowIndex);
            if (!isNewRow && !showRowNumbers)
            {
                return;
            }
            var header = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth - 4, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, isNewRow ? "*" : (e.RowIndex + 1).ToString(),
                                  grid.RowHeadersDefaultCellStyle.Font ?? Font, header, SystemColors.ControlText,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }

        private void GridCurrentCellChanged(object sender, EventArgs e)
        {
            var current = grid.CurrentCell;
            if (current == null || current.ColumnIndex != invalidCell.X || current.RowIndex != invalidCell.Y)
            {
                ClearInvalidInput();
            }
        }

        private void GridUserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            if (view == null || view.IsNewRow(e.Row.Index))
            {
                e.Cancel = true;
            }
        }

        private void ViewItemPropertiesChanged(object sender, EventArgs e)
        {
            // The columns follow the new properties (made again when generated).
            Bind();
        }
    }
}
