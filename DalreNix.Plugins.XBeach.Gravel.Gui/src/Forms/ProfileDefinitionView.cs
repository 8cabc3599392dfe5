/*
 * Edits a ProfileDefinition with two radio buttons that choose how the profile is built, eight
 * characteristic text boxes, an Import button, and a chart of the calculation profile plus the
 * measured points in measurement mode. The view follows the data's PropertyChanged and rebuilds
 * everything in RefreshView on any change. Edits therefore round-trip: a box or radio button
 * writes to the data, the data reports the change, and the view reloads from it. Each
 * characteristic box is tied to a ProfileDefinition property by its Name through reflection. The
 * import itself is left to whoever handles ImportClicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Series;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    /// <summary>
    /// The profile of a gravel model: the calculation profile in a chart (with the measured points
    /// when it is built from a measurement), the characteristics of a parametric profile, the
    /// choice between the two, and an Import button for a measured profile.
    /// </summary>
    public class ProfileDefinitionView : UserControl, IView
    {
        /// <summary>
        /// These must be names of double properties on ProfileDefinition, since they are read and
        /// written by reflection with a cast to double; entry i pairs with caption i.
        /// </summary>
        private static readonly string[] CharacteristicNames =
        {
            "CrestLevel", "LandLevel", "ToeDepth", "OffshoreDepth", "Width", "ForeShoreSlope", "BeachSlope", "BackSlope"
        };

        private static readonly string[] CharacteristicCaptions =
        {
            "Crest level [m]", "Land level [m]", "Toe depth [m]", "Offshore depth [m]", "Crest width [m]",
            "Foreshore slope [-]", "Beach slope [-]", "Back slope [-]"
        };

        private readonly RadioButton fromCharacteristics = new RadioButton { Text = "From characteristics", AutoSize = true };
        private readonly RadioButton fromMeasurement = new RadioButton { Text = "From measurement", AutoSize = true };
        /// <summary>
        /// A box's Name holds its property name, which CharacteristicValidating and RefreshView use
        /// for the reflection lookup.
        /// </summary>
        private readonly TextBox[] characteristicBoxes = CharacteristicNames.Select(n => new TextBox { Name = n, Width = 80 }).ToArray();
        private readonly Button importButton = new Button { Text = "Import...", AutoSize = true };
        private readonly ChartView chartView = new ChartView { Dock = DockStyle.Fill };
        private readonly LineChartSeries profileSeries = new LineChartSeries { Title = "Calculation profile", Color = Color.SaddleBrown, Width = 2 };
        private readonly PointChartSeries measuredSeries = new PointChartSeries { Title = "Measured profile", Color = Color.Black, Style = PointerStyles.Circle };
        private ProfileDefinition data;

        public ProfileDefinitionView()
        {
            var inputs = new TableLayoutPanel { Dock = DockStyle.Left, Width = 250, ColumnCount = 2, AutoScroll = true };
            // Both radio buttons share one parent, so checking one unchecks the other.
            inputs.Controls.Add(fromCharacteristics);
            inputs.SetColumnSpan(fromCharacteristics, 2);
            inputs.Controls.Add(fromMeasurement);
            inputs.SetColumnSpan(fromMeasurement, 2);
            // Each pass adds a label and a box, which fill the two columns of one row.
            for (var i = 0; i < characteristicBoxes.Length; i++)
            {
                inputs.Controls.Add(new Label { Text = CharacteristicCaptions[i], AutoSize = true, Anchor = AnchorStyles.Left });
                inputs.Controls.Add(characteristicBoxes[i]);
                characteristicBoxes[i].Validating += CharacteristicValidating;
            }
            inputs.Controls.Add(importButton);

            chartView.Chart.BottomAxis.Title = "Cross-shore distance [m]";
            chartView.Chart.LeftAxis.Title = "Elevation [m]";
            chartView.Chart.Series.Add(profileSeries);
            chartView.Chart.Series.Add(measuredSeries);
            Controls.Add(chartView);
            Controls.Add(inputs);

            // Only one radio button is handled, because the two are exclusive and its change
            // covers both.
            fromCharacteristics.CheckedChanged += (s, e) => SetConstructFromMeasurement(!fromCharacteristics.Checked);
            importButton.Click += (s, e) =>
            {
                if (ImportClicked != null)
                {
                    ImportClicked(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Raised by the Import button; the plugin imports a measured profile into Data.
        /// </summary>
        public event EventHandler ImportClicked;

        public object Data
        {
            get { return data; }
            set
            {
                // The old definition is unsubscribed before switching, so it no longer refreshes
                // this view.
                if (data != null)
                {
                    ((INotifyPropertyChanged)data).PropertyChanged -= DataPropertyChanged;
                }
                data = value as ProfileDefinition;
                if (data != null)
                {
                    ((INotifyPropertyChanged)data).PropertyChanged += DataPropertyChanged;
                }
                RefreshView();
            }
        }

        public Image Image { get; set; }

        public ViewInfo ViewInfo { get; set; }

        public void EnsureVisible(object item)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing Data unsubscribes from the definition, so it holds no handler into a
            // disposed view.
            Data = null;
            base.Dispose(disposing);
        }

        private void SetConstructFromMeasurement(bool constructFromMeasurement)
        {
            // Writes only on a real change. RefreshView setting Checked raises CheckedChanged, and
            // this guard keeps that from writing the same value back.
            if (data != null && data.ConstructFromMeasurement != constructFromMeasurement)
            {
                data.ConstructFromMeasurement = constructFromMeasurement;
            }
        }

        /// <summary>
        /// A characteristic that is not a number keeps the text box open for correction; a number
        /// is set on the profile.
        /// </summary>
        private void CharacteristicValidating(object sender, CancelEventArgs e)
        {
            var box = (TextBox)sender;
            double value;
            if (data == null)
            {
                return;
            }
            // Text that fails to parse as an invariant float, such as "1,5", cancels validation so
            // focus stays on the box, and nothing is written.
            if (!double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                e.Cancel = true;
                return;
            }
            // The box's Name selects the property to set.
            typeof(ProfileDefinition).GetProperty(box.Name).SetValue(data, value, null);
        }

        private void DataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged may arrive on another thread, so the refresh is posted to the UI
            // thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshView));
                return;
            }
            RefreshView();
        }

        private void RefreshView()
        {
            // The whole view is disabled when there is no definition.
            Enabled = data != null;
            profileSeries.Clear();
            measuredSeries.Clear();
            if (data == null)
            {
                return;
            }
            fromCharacteristics.Checked = !data.ConstructFromMeasurement;
            fromMeasurement.Checked = data.ConstructFromMeasurement;
            foreach (var box in characteristicBoxes)
            {
                // The text is rewritten from the data in invariant culture, which also replaces
                // any text the setter did not accept.
                box.Text = ((double)typeof(ProfileDefinition).GetProperty(box.Name).GetValue(data, null)).ToString(CultureInfo.InvariantCulture);
                // The characteristics can be edited only when the profile is built from them.
                box.Enabled = !data.ConstructFromMeasurement;
            }

            // The chart shows whatever profile the definition computes for its current mode.
            var profile = data.GetCalculationProfile();
            foreach (var coordinate in profile.CrossShoreGeometry)
            {
                profileSeries.Add(coordinate.X, coordinate.Z);
            }
            if (data.ConstructFromMeasurement)
            {
                // The measured points are drawn only in measurement mode.
                foreach (var coordinate in data.MeasuredTransect.CrossShoreGeometry)
                {
                    measuredSeries.Add(coordinate.X, coordinate.Z);
                }
            }
            chartView.Refresh();
        }
    }
}
