using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using ValidationAspects;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms.Generic
{
    /// <summary>
    /// Provides automatic input validation for controls in the <see cref="ContainerControl"/>.
    /// The default implementation validates TextBoxes and adds an error provider. Use the <see cref="ControlTypes"/>
    /// to indicate which types of controls to validate.
    /// </summary>
    public class ContainerControlValidatorManager : IDisposable
    {
        /// <summary>
        /// Container whose child controls are scanned and whose ControlAdded and ControlRemoved
        /// events are followed until Dispose.
        /// </summary>
        private readonly ContainerControl control;
        private readonly ErrorProvider errorProvider;

        /// <summary>
        /// Null means no control is validated; the ControlTypes setter keeps only types assignable
        /// to Control.
        /// </summary>
        private IEnumerable<Type> controlsTypesToLookFor;
        /// <summary>
        /// Checked by both validation handlers, so StopValidating silences them without removing
        /// any subscriptions.
        /// </summary>
        private bool performValidation;

        /// <summary>
        /// Construct a new validator object for the supplied <see cref="ContainerControl"/>.
        /// </summary>
        /// <param name="control">Container of controls to monitor.</param>
        public ContainerControlValidatorManager([NotNull] ContainerControl control)
        {
            this.control = control;
            control.ControlRemoved += ControlRemoved;
            control.ControlAdded += ControlAdded;
            // The type list is still null here, so this finds no controls; the real subscription
            // happens when ControlTypes is assigned below.
            SubscribeValidationEvents();

            // Assigning through the property subscribes every TextBox already in the container,
            // and caches its text.
            ControlTypes = new List<Type> { typeof(TextBox) };

            // The error provider is created after the handlers are attached, but no handler runs
            // until the user edits, so it always exists by then.
            errorProvider = new ErrorProvider(control)
            {
                BlinkStyle = ErrorBlinkStyle.NeverBlink
            };

            StartValidating();
        }

        #region OverridableBehaviour

        public void SetValueToControl(TextBox textBox, string text)
        {
            SetValueToControl(textBox, (object)text);
        }

        public void SetValueToControl(NumericUpDown numericUpDown, decimal value)
        {
            SetValueToControl(numericUpDown, (object)value);
        }

        public void SetValueToControl(CheckBox checkBox, bool isChecked)
        {
            SetValueToControl(checkBox, (object)isChecked);
        }

        public void SetValueToControl(RadioButton radioButton, bool isChecked)
        {
            SetValueToControl(radioButton, (object)isChecked);
        }

        public void SetValueToControl(ComboBox comboBox, int selectedIndex)
        {
            SetValueToControl(comboBox, (object)selectedIndex);
        }

        /// <summary>
        /// Sets the value and, for TextBox and NumericUpDown, also stores it in Tag as the value
        /// Escape restores. The cast must match the control type, so pairing, for example, a
        /// TextBox with a decimal throws InvalidCastException.
        /// </summary>
        private static void SetValueToControl(Control controlToSet, object value)
        {
            var textBox = controlToSet as TextBox;
            if (textBox != null)
            {
                textBox.Text = (string)value;
            }
            var updown = controlToSet as NumericUpDown;
            if (updown != null)
            {
                updown.Value = (decimal)value;
            }
            var checkbox = controlToSet as CheckBox;
            if (checkbox != null)
            {
                checkbox.Checked = (bool)value;
            }
            var radiobuction = controlToSet as RadioButton;
            if (radiobuction != null)
            {
                radiobuction.Checked = (bool)value;
            }
            var comboBox = controlToSet as ComboBox;
            if (comboBox != null)
            {
                comboBox.SelectedIndex = (int)value;
            }
            // Writing Tag after the value makes a value set from code the new baseline, even if
            // validation handlers ran in between.
            if (IsInputRevertableControl(controlToSet))
            {
                controlToSet.Tag = value;
            }
        }

        /// <summary>
        /// Set this delegate to return empty string in case the validation succeeds.
        /// </summary>
        public Func<Control, string> HasValidContent { get; set; }
        
        /// <summary>
        /// Set this delegate to update the controls value in associated object.
        /// </summary>
        public Action<Control> SetValidContentToObject { get; set; }

        #endregion


        /// <summary>
        /// Gets or sets the types of controls that should be validated. Initially contains
        /// <see cref="TextBox"/> as default. Set to null to stop validating.
        /// </summary>
        public IEnumerable<Type> ControlTypes
        {
            get
            {
                return controlsTypesToLookFor;
            }
            set
            {
                // Handlers must be removed using the old type list before it is replaced, or
                // controls of dropped types stay subscribed.
                UnsubscribeValidationEvents();
                // The list is copied with ToList, so later changes to the caller's sequence have
                // no effect until ControlTypes is assigned again.
                controlsTypesToLookFor=value!=null?value.Where(t => typeof(Control).IsAssignableFrom(t)).ToList():null;
                if (controlsTypesToLookFor != null)
                {
                    SubscribeValidationEvents();
                }
            }
        }

        /// <summary>
        /// Force the objects to rebuild the list of controls to validate. Typically, this
        /// should only be called when the <see cref="ContainerControl"/> or its children changes, for instance when adding a child.
        /// </summary>
        public void Refresh()
        {
            UnsubscribeValidationEvents();
            SubscribeValidationEvents();
        }

        /// <summary>
        /// Stop the input validation. All validation events will be ignored.
        /// </summary>
        public void StopValidating()
        {
            performValidation = false;
        }

        /// <summary>
        /// Start the input validation. All validation events will be handled.
        /// </summary>
        public void StartValidating()
        {
            performValidation = true;
        }

        /// <summary>
        /// Remove any event handling.
        /// </summary>
        private void UnsubscribeValidationEvents()
        {
            foreach (var c in GetControlList())
            {
                UnSubscribeControlValidationEvents(c);
            }
        }

        /// <summary>
        /// Add validation event handling to all controls of the target types.
        /// </summary>
        private void SubscribeValidationEvents()
        {
            foreach (var c in GetControlList())
            {
                SubscribeControlValidationEvents(c);
            }
        }

        /// <summary>
        /// Event handler that is subscribed to <see cref="ContainerControl.ControlAdded"/> by the 
        /// constructor. This will determine whether the added control is of a target type (<see cref="ControlTypes"/>).
        /// If so, it will start validating the control.
        /// </summary>
        private void ControlAdded(object sender, ControlEventArgs e)
        {
            // Only the added control itself is checked; children of an added container are not
            // scanned until Refresh is called.
            if (controlsTypesToLookFor != null && controlsTypesToLookFor.Any(t => t.IsInstanceOfType(e.Control)))
            {
                SubscribeControlValidationEvents(e.Control);
            }
        }

        /// <summary>
        /// Event handler that is subscribed to <see cref="ContainerControl.ControlRemoved"/> by the 
        /// constructor. This will determine whether the removed control is of a target type (<see cref="ControlTypes"/>).
        /// If so, it will remove it from the list of validated controls.
        /// </summary>
        private void ControlRemoved(object sender, ControlEventArgs e)
        {
            if (controlsTypesToLookFor != null && controlsTypesToLookFor.Any(t => t.IsInstanceOfType(e.Control)))
            {
                UnSubscribeControlValidationEvents(e.Control);
            }
        }
        /// <summary>  
        /// Subscribe various events of the target control to start auto validation.
        /// </summary>
        /// <param name="control1">Control to auto validate.</param>
        private void SubscribeControlValidationEvents(Control control1)
        {
            var radioButton = control1 as RadioButton;
            var checkBox = control1 as CheckBox;
            var comboBox = control1 as ComboBox;
            // Check and selection controls commit straight away on change, with no Validating
            // step, so they can never be blocked by an error.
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
            // Only TextBox and NumericUpDown get Escape and Enter handling, and their current
            // value is cached as the restore point.
            if (IsInputRevertableControl(control1))
            {
                control1.KeyUp += ControlOnKeyUp;
                CacheValueFromControl(control1);
            }
        }

        /// <summary>
        /// Tag holds a string for a TextBox and a decimal for a NumericUpDown; ControlOnKeyUp casts
        /// back to these same types.
        /// </summary>
        private static void CacheValueFromControl(Control control1)
        {
            if (control1 is TextBox)
            {
                control1.Tag = control1.Text;
            }
            var numericUpDown = control1 as NumericUpDown;
            if (numericUpDown != null)
            {
                numericUpDown.Tag = numericUpDown.Value;
            }
        }

        /// <summary>
        /// Remove validation related event handling from a <see cref="Control"/>.
        /// </summary>
        /// <param name="control1">Control to remove validation event handling from.</param>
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
            // The Tag cache is left in place; only the key handler is removed.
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
        /// Get a flat list of all controls of the specified type(s) in the containing control.
        /// </summary>
        /// <returns>List of controls.</returns>
        private IEnumerable<Control> GetControlList()
        {
            // An empty list when no types are set, so unsubscribe and subscribe do nothing.
            var list = new List<Control>();
            if (controlsTypesToLookFor == null)
            {
                return list;
            }
            return GetControlsRecursive(control);
        }

        private IEnumerable<Control> GetControlsRecursive(Control containerControl)
        {
            var list = new List<Control>();
            foreach (var childControl in containerControl.Controls.OfType<Control>())
            {
                // The search does not go inside a matching control, so controls nested in a
                // matching control are skipped.
                if (controlsTypesToLookFor.Any(t => t.IsInstanceOfType(childControl)))
                {
                    list.Add(childControl);
                }
                else
                {
                    list.AddRange(GetControlsRecursive(childControl));
                }
            }
            return list;
        }

        private void ControlOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            var control1 = (Control)sender;
            // Escape restores the last committed value, clears the error and marks the key as
            // handled, so the Enter branch below is skipped for it.
            if (keyEventArgs.KeyCode == Keys.Escape)
            {
                // handle restore old value
                var textBox = control1 as TextBox;
                // A null Tag means no value was cached yet, so there is nothing to restore.
                if ((textBox != null)&&(textBox.Tag!=null)&&(textBox.Text!=(string)control1.Tag))
                {
                    textBox.Text = (string)control1.Tag;
                }
                var updown = control1 as NumericUpDown;
                if ((updown != null) && (updown.Tag != null) && (updown.Value != (decimal)updown.Tag))
                {
                    updown.Value = (decimal)updown.Tag;
                }
                errorProvider.SetError(control1, "");
                keyEventArgs.Handled = true;
            }
            // Enter validates and commits in place, so the user does not have to leave the field
            // to save it.
            if (keyEventArgs.KeyCode == Keys.Return && !keyEventArgs.Handled)
            {
                ValidateAndCommitValue(sender, keyEventArgs);
            }
        }

        /// <summary>
        /// Runs the same Validating and Validated pair that losing focus would run. An invalid
        /// value suppresses the key, so the Enter press goes no further.
        /// </summary>
        private void ValidateAndCommitValue(object sender, KeyEventArgs keyEventArgs)
        {
            // do validation manually, so control is not left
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

        private void ControlOnValidating(object sender, CancelEventArgs cancelEventArgs)
        {
            // While validation is stopped, the value is never cancelled, so focus can always leave
            // the control.
            if (!performValidation)
            {
                return;
            }
            var control1 = (Control)sender; 
            var errorText = "";
            if (HasValidContent != null)
            {
                // An empty string means valid; any other text is shown as the error and blocks
                // leaving the control.
                errorText = HasValidContent(control1);
            }
            errorProvider.SetError(control1, errorText);
            errorProvider.SetIconAlignment(control1, ErrorIconAlignment.MiddleLeft);
            // The negative padding places the icon 20 pixels inside the control's left edge rather
            // than beside it.
            errorProvider.SetIconPadding(control1, -20);
            // Selecting all of the text lets the user type over the invalid value at once.
            if (errorText != "")
            {
                cancelEventArgs.Cancel = true;
                var textBox = control1 as TextBox;
                if (textBox != null)
                {
                    textBox.Select(0, textBox.Text.Length);
                }
                var updown = control1 as NumericUpDown;
                if (updown != null)
                {
                    updown.Select(0, updown.Text.Length);
                }
            }
        }

        private void ControlsOnValidated(object sender, EventArgs e)
        {
            if (!performValidation)
            {
                return;
            }
            var senderAsControl = (Control)sender;
            // The error is cleared first; the value is then pushed to the object, and the cache
            // refreshed so Escape goes back to this committed value.
            errorProvider.SetError(senderAsControl, "");
            if (SetValidContentToObject != null)
            {
                SetValidContentToObject(senderAsControl);
            }
            if (IsInputRevertableControl(senderAsControl))
            {
                CacheValueFromControl(senderAsControl);
            }
        }

        #region IDisposable

        /// <summary>
        /// Unsubscribing uses the current control list, so controls moved out of the container
        /// without a ControlRemoved event keep their handlers. The ErrorProvider itself is not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeValidationEvents();
            control.ControlRemoved -= ControlRemoved;
            control.ControlAdded -= ControlAdded;
        }

        #endregion
    }
}
