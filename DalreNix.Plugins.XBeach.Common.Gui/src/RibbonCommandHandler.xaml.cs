/*
 * Hosts a ribbon user control whose buttons drive three plugin commands. The command instances
 * live in fields and are exposed together through Commands. ValidateItems copies each command's
 * Enabled and Checked state onto its buttons. The click handlers go the other way: they execute
 * the matching command with the button's current state, but only while that command is enabled.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ObraZo.Controls;
using ObraZo.Shell.Gui.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Commands;
using DalreNix.Plugins.XBeach.Common.Gui.Forms;

namespace DalreNix.Plugins.XBeach.Common.Gui
{
    /// <summary>
    /// Interaction logic for RibbonCommandHandler.xaml
    /// </summary>
    public partial class RibbonCommandHandler : UserControl, IRibbonCommandHandler
    {
        /// <summary>
        /// Each command is created once per control, so the buttons and the Commands enumeration
        /// always share the same instances and state.
        /// </summary>
        private readonly SecondsTimeRepresentationCommand elapsedTimeCommand = new SecondsTimeRepresentationCommand();
        private readonly ShowCrossShorePositionCommand showCrossShorePositionCommand = new ShowCrossShorePositionCommand();
        private readonly CalculateZ2PercentCommand calculateZ2PercentCommand = new CalculateZ2PercentCommand();

        public RibbonCommandHandler()
        {
            InitializeComponent();
        }

        #region IRibbonCommandHandler Members

        /// <summary>
        /// Every enumeration yields the same three field instances, always in this order.
        /// </summary>
        public IEnumerable<ICommand> Commands
        {
            get
            {
                yield return elapsedTimeCommand;
                yield return showCrossShorePositionCommand;
                yield return calculateZ2PercentCommand;
            }
        }

        public object GetRibbonControl()
        {
            return RibbonControl;
        }

        public void ValidateItems()
        {
            // Both time-format radio buttons mirror one flag: seconds is selected when the command
            // is Checked and hours otherwise, so exactly one shows as chosen.
            TimeFormatHoursRadioButton.IsEnabled = elapsedTimeCommand.Enabled;
            TimeFormatHoursRadioButton.IsChecked = !elapsedTimeCommand.Checked;

            TimeFormatsecondsRadioButton.IsEnabled = elapsedTimeCommand.Enabled;
            TimeFormatsecondsRadioButton.IsChecked = elapsedTimeCommand.Checked;

            ShowCrossShorePositionToggleButton.IsEnabled = showCrossShorePositionCommand.Enabled;
            ShowCrossShorePositionToggleButton.IsChecked = showCrossShorePositionCommand.Checked;

            CalculateZ2PercentToggleButton.IsEnabled = calculateZ2PercentCommand.Enabled;
            CalculateZ2PercentToggleButton.IsChecked = calculateZ2PercentCommand.Checked;
        }

        public bool IsContextualTabVisible(string tabGroupName, string tabName)
        {
            // No contextual tab is shown for any group or tab name.
            return false;
        }

        #endregion

        private void ChangeTimeFormat(object sender, RoutedEventArgs routedEventArgs)
        {
            if (elapsedTimeCommand.Enabled)
            {
                // A null IsChecked on the hours button counts as unchecked and selects the seconds
                // provider; the object cast lets the conditional choose between two unrelated
                // provider types.
                elapsedTimeCommand.Execute(TimeFormatHoursRadioButton.IsChecked != null && TimeFormatHoursRadioButton.IsChecked.Value
                                               ? (object) new XBeachGravelElapsedTimeFormatProvider()
                                               : new XBeachGravelElapsedSecondsFormatProvider());
            }
        }

        private void ShowCrossShorePositionChecked(object sender, RoutedEventArgs e)
        {
            if (showCrossShorePositionCommand.Enabled)
            {
                // The nullable IsChecked is passed unchanged, so the command may receive true,
                // false or null.
                showCrossShorePositionCommand.Execute(ShowCrossShorePositionToggleButton.IsChecked);
            }
        }

        private void CalculateZ2PercentButtonChecked(object sender, RoutedEventArgs e)
        {
            if (calculateZ2PercentCommand.Enabled)
            {
                calculateZ2PercentCommand.Execute(CalculateZ2PercentToggleButton.IsChecked);
            }
        }
    }
}
