/*
 * Shows the parameters of the model that owns a ParametersInput in a five-column table, with a
 * tool bar to add or remove parameters. The model is reached through the input's Owner; any other
 * Data value, or an owner that is not an XBeach1DModelBase, leaves the table and the drop-down
 * empty. Each add or remove goes to the model, and RefreshParameters then rebuilds both the table
 * rows and the list of names that can still be added. Cell edits go through ValidateValue and then
 * ParameterRow.Value, and both use TryConvert, so a value is written only when it converts to the
 * parameter's type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Table;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    /// <summary>
    /// The extended XBeach parameters of the model that owns the parameters input, as a table:
    /// the values of parameters that are not fixed can be edited, a parameter that the engine
    /// knows (XBeach1DModelBaseHelper.GetPossibleParameters) can be added with a value, and an added
    /// or other parameter that is not fixed can be removed.
    /// </summary>
    public class ParameterInputView : UserControl, IView
    {
        private readonly TableView tableView = new TableView { Dock = DockStyle.Fill };
        private readonly ComboBox possibleParameters = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly TextBox newValue = new TextBox { Width = 100 };
        private readonly Button addButton = new Button { Text = "Add" };
        private readonly Button removeButton = new Button { Text = "Remove" };
        private ParametersInput data;

        public ParameterInputView()
        {
            var toolBar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            toolBar.Controls.Add(new Label { Text = "Parameter", AutoSize = true, Anchor = AnchorStyles.Left });
            toolBar.Controls.Add(possibleParameters);
            toolBar.Controls.Add(new Label { Text = "Value", AutoSize = true, Anchor = AnchorStyles.Left });
            toolBar.Controls.Add(newValue);
            toolBar.Controls.Add(addButton);
            toolBar.Controls.Add(removeButton);
            Controls.Add(tableView);
            Controls.Add(toolBar);

            // Only the five declared columns are shown, bound to ParameterRow properties by name.
            tableView.AutoGenerateColumns = false;
            // Rows come and go only through the Add and Remove buttons, not through the table
            // itself.
            tableView.AllowAddNewRow = false;
            tableView.AllowDeleteRow = false;
            tableView.AddColumn("Name", "Name");
            tableView.AddColumn("Value", "Value");
            tableView.AddColumn("Units", "Units");
            tableView.AddColumn("Category", "Category");
            tableView.AddColumn("Description", "Description");
            // A cell is read-only unless it is a Value cell of a parameter that is not fixed.
            tableView.ReadOnlyCellFilter = cell => cell.Column.Name != "Value" || Row(cell.RowIndex).Parameter.IsFixed;
            tableView.InputValidator += ValidateValue;

            // SelectedItem is null when nothing is chosen, and AddParameter then returns without
            // doing anything.
            addButton.Click += (s, e) => AddParameter(possibleParameters.SelectedItem as string, newValue.Text);
            // The cast gives null when no row is focused, and RemoveParameter ignores null.
            removeButton.Click += (s, e) => RemoveParameter(tableView.CurrentFocusedRowObject as ParameterRow);
        }

        public object Data
        {
            get { return data; }
            set
            {
                // A value of any other type becomes null, which empties the view.
                data = value as ParametersInput;
                RefreshParameters();
            }
        }

        public Image Image { get; set; }

        public ViewInfo ViewInfo { get; set; }

        public void EnsureVisible(object item)
        {
        }

        private XBeach1DModelBase Model
        {
            // Null when there is no data or the owner is not an XBeach1DModelBase; each operation
            // checks for that first.
            get { return data != null ? data.Owner as XBeach1DModelBase : null; }
        }

        /// <summary>
        /// Adds a parameter that the engine knows, with the given value as text; a parameter that
        /// the model already has is not added twice.
        /// </summary>
        public void AddParameter(string name, string value)
        {
            // The drop-down already leaves out names the model has, but this public method can be
            // called with any name, so duplicates are checked again here.
            if (Model == null || string.IsNullOrEmpty(name) || Model.Parameters.Any(p => p.Name == name))
            {
                return;
            }
            // The model builds the new parameter from the engine's list of possible parameters,
            // with the text value.
            Model.AddParameter(XBeach1DModelBaseHelper.GetPossibleParameters(), name, value, false);
            // The rebuild shows the new row and takes its name out of the drop-down.
            RefreshParameters();
        }

        public void RemoveParameter(ParameterRow row)
        {
            // Fixed parameters are never removed; their Value cells are also read-only.
            if (Model == null || row == null || row.Parameter.IsFixed)
            {
                return;
            }
            Model.RemoveParameter(row.Parameter.Name);
            RefreshParameters();
        }

        private ParameterRow Row(int rowIndex)
        {
            // The table's row index is mapped to the list index first, so a row shown at a
            // different position still finds its own parameter.
            return ((BindingList<ParameterRow>)tableView.Data)[tableView.GetDataSourceIndexByRowIndex(rowIndex)];
        }

        /// <summary>
        /// Returns an error message and a valid flag. Cells outside the Value column always pass.
        /// </summary>
        private ObraZo.Utils.Tuple<string, bool> ValidateValue(TableViewCell cell, object value)
        {
            if (cell.Column.Name != "Value")
            {
                return new ObraZo.Utils.Tuple<string, bool>("", true);
            }
            object converted;
            // The same invariant-culture text and the same TryConvert are used as in the Value
            // setter, so a value accepted here is one the setter applies.
            return Row(cell.RowIndex).TryConvert(Convert.ToString(value, CultureInfo.InvariantCulture), out converted)
                       ? new ObraZo.Utils.Tuple<string, bool>("", true)
                       : new ObraZo.Utils.Tuple<string, bool>(string.Format("Value must be of type {0}", Row(cell.RowIndex).Parameter.Type.Name), false);
        }

        private void RefreshParameters()
        {
            var model = Model;
            // Each refresh creates new rows that wrap the model's current parameter objects.
            tableView.Data = model != null ? new BindingList<ParameterRow>(model.Parameters.Select(p => new ParameterRow(p)).ToList()) : null;
            possibleParameters.Items.Clear();
            if (model != null)
            {
                // Lists the names the engine knows that the model does not have yet, in
                // alphabetical order; Cast<object> matches the object array that AddRange takes.
                possibleParameters.Items.AddRange(XBeach1DModelBaseHelper.GetPossibleParameters()
                                                                          .Select(p => p.Name)
                                                                          .Where(n => model.Parameters.All(p => p.Name != n))
                                                                          .OrderBy(n => n)
                                                                          .Cast<object>().ToArray());
            }
        }

        /// <summary>
        /// A parameter as a row of the table; its value is shown and edited as text.
        /// </summary>
        public class ParameterRow
        {
            public ParameterRow(IXBeachModelParameter parameter)
            {
                Parameter = parameter;
            }

            [Browsable(false)]
            public IXBeachModelParameter Parameter { get; private set; }

            public string Name
            {
                get { return Parameter.Name; }
            }

            public string Value
            {
                // Invariant culture keeps '.' as the decimal point whatever the user's locale.
                get { return Convert.ToString(Parameter.GetValue(), CultureInfo.InvariantCulture); }
                set
                {
                    object converted;
                    if (TryConvert(value, out converted))
                    {
                        // Sets the Value property found on the parameter's runtime type by
                        // reflection. Text that does not convert leaves the value unchanged.
                        Parameter.GetType().GetProperty("Value").SetValue(Parameter, converted, null);
                    }
                }
            }

            public string Units
            {
                get { return Parameter.Units; }
            }

            public string Category
            {
                get { return Parameter.Category; }
            }

            public string Description
            {
                get { return Parameter.Description; }
            }

            public bool TryConvert(string text, out object value)
            {
                // For bools, "0", "1" and anything bool.TryParse accepts are valid. For example,
                // "1" gives true, "False" gives false, and "yes" is invalid and gives false.
                if (Parameter.Type == typeof(bool))
                {
                    bool flag;
                    var valid = text == "0" || text == "1" || bool.TryParse(text, out flag);
                    value = text == "1" || (text != "0" && bool.TryParse(text, out flag) && flag);
                    return valid;
                }
                try
                {
                    // Text that does not parse as the parameter's type throws; the catch turns
                    // that into false with a null value.
                    value = Convert.ChangeType(text, Parameter.Type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    value = null;
                    return false;
                }
            }
        }
    }
}
