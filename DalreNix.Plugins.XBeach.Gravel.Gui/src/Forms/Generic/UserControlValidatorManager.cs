/*
 * Attaches WinForms validation to every descendant of a UserControl whose type is in ControlTypes,
 * searching the control tree recursively and following children as they are added or removed.
 * TextBox and other plain controls are checked on Validating through the HasValidContent delegate.
 * A non-empty error string is shown by an ErrorProvider and cancels the focus change, while
 * Validated commits the value through SetValidContentToObject. CheckBox, RadioButton and ComboBox
 * skip the check and commit on every change. TextBox and NumericUpDown keep their last committed
 * value in Tag, so Escape reverts to it and Return validates and commits without leaving the
 * field.
 */
namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms.Generic
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using ValidationAspects;

    /// <summary>
    /// Class that takes care of validating a usercontrol and correctly start/stop validation process for
    /// a usercontrol. Allows all the simple validation handling to reside in a small file. Will take care
    /// of Tag property creation.
    /// </summary>
    public class UserControlValidatorManager : IDisposable
    {
        /// <summary>
        /// The container whose descendants are tracked; its ControlAdded and ControlRemoved
        /// handlers stay attached until Dispose.
        /// </summary>
        private readonly UserControl control;
        /// <summary>
        /// Holds only Control-derived types; null means no control is tracked, so GetControlList
        /// returns an empty list.
        /// </summary>
        private IEnumerable<Type> controlsTypesToLookFor;
        private readonly ErrorProvider errorProvider;
        /// <summary>
        /// Both event stages check this first; when it is false, Validating never cancels and
        /// Validated never commits or refreshes the cached value.
        /// </summary>
        private bool performValidation;

        public UserControlValidatorManager([NotNull] UserControl control)
        {
            this.control = control;
            control.ControlRemoved += ControlRemoved;
            control.ControlAdded += ControlAdded;
            // The type list is still null at this point, so this finds nothing; the ControlTypes
            // assignment below does the real subscribing.
            SubscribeValidationEvents();
            // By default only TextBox descendants, including subclasses, are tracked until a
            // caller assigns other types.
            ControlTypes = new List<Type> { typeof(TextBox) };
            // Error icons appear beside the container's child controls; NeverBlink keeps them
            // steady instead of flashing.
            errorProvider = new ErrorProvider(control) { BlinkStyle = ErrorBlinkStyle.NeverBlink };
            StartValidating();
        }

        /// <summary>
        /// The typed overloads make the boxed value match the cast in the private overload, so its
        /// unboxing casts cannot fail.
        /// </summary>
        public void SetValueToControl(TextBox textBox, string text)
        {
            SetValueToControl((Control)textBox, (object)text);
        }

        public void SetValueToControl(NumericUpDown numericUpDown, decimal value)
        {
            SetValueToControl((Control)numericUpDown, (object)value);
        }

        public void SetValueToControl(CheckBox checkBox, bool isChecked)
        {
            SetValueToControl((Control)checkBox, (object)isChecked);
        }

        public void SetValueToControl(RadioButton radioButton, bool isChecked)
        {
            SetValueToControl((Control)radioButton, (object)isChecked);
        }

        public void SetValueToControl(ComboBox comboBox, int selectedIndex)
        {
            SetValueToControl((Control)comboBox, (object)selectedIndex);
        }

        /// <summary>
        /// Assigning Checked or SelectedIndex raises the change events that commit immediately
        /// while validation is on. The value is also stored as the revert baseline for TextBox and
        /// NumericUpDown.
        /// </summary>
        private static void SetValueToControl(Control controlToSet, object value)
        {
            var textBox = controlToSet as TextBox;
            if (textBox != null)
            {
                textBox.Text = (string)value;
            }

            var numericUpDown = controlToSet as NumericUpDown;
            if (numericUpDown != null)
            {
                numericUpDown.Value = (decimal)value;
            }

            var checkBox = controlToSet as CheckBox;
            if (checkBox != null)
            {
                checkBox.Checked = (bool)value;
            }

            var radioButton = controlToSet as RadioButton;
            if (radioButton != null)
            {
                radioButton.Checked = (bool)value;
            }

            var comboBox = controlToSet as ComboBox;
            if (comboBox != null)
            {
                comboBox.SelectedIndex = (int)value;
            }

            // Recording the value in Tag makes a later Escape revert to this value rather than to
            // an older committed one.
            if (IsInputRevertableControl(controlToSet))
            {
                controlToSet.Tag = value;
            }
        }

        /// <summary>
        /// Delegate which sets whether a control has valid content.
        /// </summary>
        public Func<Control, string> HasValidContent { get; set; }

        /// <summary>
        /// Delegate which indicates what to do when content is valid.
        /// </summary>
        public Action<Control> SetValidContentToObject { get; set; }

        /// <summary>
        /// This value sets the types of controls whose content should be validated. These controls should
        /// contain an instance variable of the validation process.
        /// </summary>
        public IEnumerable<Type> ControlTypes
        {
            get
            {
                return controlsTypesToLookFor;
            }
            set
            {
                // This must run before the field is replaced, because it finds the currently
                // subscribed controls through the old type list.
                UnsubscribeValidationEvents();
                // Types not derived from Control are dropped; for example, assigning {TextBox,
                // string} keeps only TextBox.
                controlsTypesToLookFor = value != null ? value.Where(t => typeof(Control).IsAssignableFrom(t)).ToList() : null;
                if (controlsTypesToLookFor != null)
                {
                    SubscribeValidationEvents();
                }
            }
        }

        public void StopValidating()
        {
            performValidation = false;
        }

        public void StartValidating()
        {
            performValidation = true;
        }

        private void UnsubscribeValidationEvents()
        {
            var controlList = GetControlList();
            foreach (var control1 in controlList)
            {
                UnSubscribeControlValidationEvents(control1);
            }
        }

        private void SubscribeValidationEvents()
        {
            var controlList = GetControlList();
            foreach (var control1 in controlList)
            {
                SubscribeControlValidationEvents(control1);
            }
        }

        /// <summary>
        /// Only the added control itself is tested; controls nested inside it are not searched.
        /// </summary>
        private void ControlAdded(object sender, ControlEventArgs e)
        {
            if (controlsTypesToLookFor.Any(t => t.IsInstanceOfType(e.Control)))
            {
                SubscribeControlValidationEvents(e.Control);
            }
        }

        private void ControlRemoved(object sender, ControlEventArgs e)
        {
            if (controlsTypesToLookFor.Any(t => t.IsInstanceOfType(e.Control)))
            {
                UnSubscribeControlValidationEvents(e.Control);
            }
        }

        /// <summary>
        /// Exactly one branch applies. Radio buttons, check boxes and combo boxes commit on each
        /// change with no validation step, while any other control gets the Validating/Validated
        /// pair. Revertable controls also get key handling and an initial cached value.
        /// </summary>
        private void SubscribeControlValidationEvents(Control control1)
        {
            var radioButton = control1 as RadioButton;
            var checkBox = control1 as CheckBox;
            var comboBox = control1 as ComboBox;
            if (radioButton != null)
            {
                radioButton.CheckedChanged += ControlsOnValidated;
            }
            else if (checkBox != null)
            {
                checkBox.CheckedChanged += ControlsOnValidated;
            }
            else if (comboBox != null)
            {
                comboBox.SelectedIndexChanged += ControlsOnValidated;
            }
            else
            {
                control1.Validating += ControlOnValidating;
                control1.Validated += ControlsOnValidated;
            }
            if (IsInputRevertableControl(control1))
            {
                control1.KeyUp += ControlOnKeyUp;
                CacheValueFromControl(control1);
            }
        }

        /// <summary>
        /// Tag receives a string for a TextBox and a decimal for a NumericUpDown, matching the
        /// casts used when Escape reverts; other controls are left unchanged.
        /// </summary>
        private static void CacheValueFromControl(Control control1)
        {
            var textBox = control1 as TextBox;
            if (textBox != null)
            {
                control1.Tag = control1.Text;
            }
            var control = control1 as NumericUpDown;
            if (control != null)
            {
                control1.Tag = control.Value;
            }
        }

        /// <summary>
        /// Mirrors the subscription branches; the cached Tag value is left in place.
        /// </summary>
        private void UnSubscribeControlValidationEvents(Control control1)
        {
            var radioButton = control1 as RadioButton;
            var checkBox = control1 as CheckBox;
            var comboBox = control1 as ComboBox;
            if (radioButton != null)
            {
                radioButton.CheckedChanged -= ControlsOnValidated;
            }
            else if (checkBox != null)
            {
                checkBox.CheckedChanged -= ControlsOnValidated;
            }
            else if (comboBox != null)
            {
                comboBox.SelectedIndexChanged -= ControlsOnValidated;
            }
            else
            {
                control1.Validating -= ControlOnValidating;
                control1.Validated -= ControlsOnValidated;
            }

            if (IsInputRevertableControl(control1))
            {
                control1.KeyUp -= ControlOnKeyUp;
            }
        }

        private static bool IsInputRevertableControl(Control control)
        {
            return (control is TextBox || control is NumericUpDown);
        }

        /// <summary>
        /// A matching control is added without searching inside it, while a non-matching one is
        /// searched in turn. For example, a Panel holding a TextBox yields the TextBox but not the
        /// Panel.
        /// </summary>
        private IEnumerable<Control> GetControlList()
        {
            var controlsList = new List<Control>();
            if (controlsTypesToLookFor == null)
            {
                return controlsList;
            }
            return GetControlsRecursive(control);
        }

        private IEnumerable<Control> GetControlsRecursive(Control userControl)
        {
            var controlsList = new List<Control>();
            foreach (var childControl in userControl.Controls.OfType<Control>())
            {
                if (controlsTypesToLookFor.Any(t => t.IsInstanceOfType(childControl)))
                {
                    controlsList.Add(childControl);
                }
                else
                {
                    controlsList.AddRange(GetControlsRecursive(childControl));
                }
            }

            return controlsList;
        }

        private void ControlOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            var control = (Control)sender;
            // Escape restores the cached value; a null Tag means nothing was cached, so the field
            // is left as typed. The error is then cleared and the key is marked as consumed.
            if (keyEventArgs.KeyCode == Keys.Escape)
            {
                var textBox = control as TextBox;
                if (textBox != null)
                {
                    if (textBox.Tag != null && textBox.Text != (string)control.Tag)
                    {
                        textBox.Text = (string)control.Tag;
                    }
                }
                var numericUpDown = control as NumericUpDown;
                if (numericUpDown != null)
                {
                    if (numericUpDown.Tag != null && numericUpDown.Value != (decimal)numericUpDown.Tag)
                    {
                        numericUpDown.Value = (decimal)numericUpDown.Tag;
                    }
                }
                errorProvider.SetError(control, "");
                keyEventArgs.Handled = true;
            }

            // Return commits the value without moving focus; the Handled check skips this when an
            // earlier handler already consumed the key.
            if (keyEventArgs.KeyCode == Keys.Return && !keyEventArgs.Handled)
            {
                ValidateAndCommitValue(sender, keyEventArgs);
            }
        }

        /// <summary>
        /// Runs the same two stages a focus change would, calling the handlers directly. On failure
        /// the key press is suppressed and nothing is committed.
        /// </summary>
        private void ValidateAndCommitValue(object sender, KeyEventArgs keyEventArgs)
        {
            var cancelEventArgs = new CancelEventArgs();
            ControlOnValidating(sender, cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                keyEventArgs.Handled = true;
                keyEventArgs.SuppressKeyPress = true;
                return;
            }
            ControlsOnValidated(sender, new EventArgs());
        }

        /// <summary>
        /// HasValidContent returns an error message, and only the empty string counts as valid.
        /// Without a delegate every value passes.
        /// </summary>
        private void ControlOnValidating(object sender, CancelEventArgs cancelEventArgs)
        {
            if (!performValidation)
            {
                return;
            }

            var control = (Control)sender;
            var error = "";
            if (HasValidContent != null)
            {
                error = HasValidContent(control);
            }
            errorProvider.SetError(control, error);
            if (error != "")
            {
                cancelEventArgs.Cancel = true;
                // Selecting the whole text lets the user overwrite the rejected input straight
                // away.
                var textBox = control as TextBox;
                if (textBox != null)
                {
                    textBox.Select(0, textBox.Text.Length);
                }
                var numericUpDown = control as NumericUpDown;
                if (numericUpDown != null)
                {
                    numericUpDown.Select(0, numericUpDown.Text.Length);
                }
            }
        }

        /// <summary>
        /// Also serves as the change handler for radio buttons, check boxes and combo boxes. It
        /// clears any error, commits through the delegate and refreshes the cache so the next
        /// Escape reverts to this value.
        /// </summary>
        private void ControlsOnValidated(object sender, EventArgs e)
        {
            if (!performValidation)
            {
                return;
            }
            var control = (Control)sender;
            errorProvider.SetError(control, "");
            if (SetValidContentToObject != null)
            {
                SetValidContentToObject(control);
            }
            if (IsInputRevertableControl(control))
            {
                CacheValueFromControl(control);
            }
        }

        /// <summary>
        /// Detaches from the descendants found with the current type list and from the container's
        /// add and remove events.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeValidationEvents();
            control.ControlRemoved -= ControlRemoved;
            control.ControlAdded -= ControlAdded;
        }
    }
}
