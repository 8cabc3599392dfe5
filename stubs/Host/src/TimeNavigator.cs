// A plain stand-in for the framework's host application, not the host itself: the time navigator
// shown under the documents for a view that is ITimeNavigatable. It lists the view's Times on a
// TrackBar, labels them with the view's CustomDateTimeFormatProvider, selects a time with
// SetCurrentTimeSelection(t, null) and follows the view's TimesChanged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;

namespace XBeachG.Host
{
    internal sealed class TimeNavigator : Panel
    {
        private readonly TrackBar trackBar;
        private readonly Label timeLabel;
        private readonly Button previousButton;
        private readonly Button nextButton;
        private List<DateTime> times = new List<DateTime>();
        private ITimeNavigatable target;
        private bool updating;

        public TimeNavigator()
        {
            Height = 48;
            Dock = DockStyle.Bottom;
            Visible = false;

            var caption = new Label { Text = "Time:", Dock = DockStyle.Left, Width = 45, TextAlign = ContentAlignment.MiddleLeft };
            previousButton = new Button { Text = "<", Dock = DockStyle.Left, Width = 30 };
            nextButton = new Button { Text = ">", Dock = DockStyle.Left, Width = 30 };
            timeLabel = new Label { Dock = DockStyle.Right, Width = 260, TextAlign = ContentAlignment.MiddleLeft };
            trackBar = new TrackBar { Dock = DockStyle.Fill, Minimum = 0, Maximum = 0, TickStyle = TickStyle.BottomRight };

            previousButton.Click += (sender, e) => Step(-1);
            nextButton.Click += (sender, e) => Step(1);
            trackBar.ValueChanged += (sender, e) => OnTrackBarValueChanged();

            Controls.Add(trackBar);
            Controls.Add(timeLabel);
            Controls.Add(nextButton);
            Controls.Add(previousButton);
            Controls.Add(caption);
            trackBar.BringToFront();
        }

        /// <summary>
        /// Shows the navigator for the view, or hides it when the view is null.
        /// </summary>
        public void Navigate(ITimeNavigatable view)
        {
            if (ReferenceEquals(view, target))
            {
                return;
            }
            if (target != null)
            {
                target.TimesChanged -= OnTimesChanged;
            }
            target = view;
            Visible = view != null;
            if (view != null)
            {
                view.TimesChanged += OnTimesChanged;
                Reload();
            }
        }

        private void OnTimesChanged()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(Reload);
                return;
            }
            Reload();
        }

        private void Reload()
        {
            if (target == null)
            {
                return;
            }
            times = (target.Times ?? Enumerable.Empty<DateTime>()).ToList();
            var index = 0;
            if (target.TimeSelectionStart.HasValue && times.Count > 0)
            {
                var start = target.TimeSelectionStart.Value;
                index = Math.Max(0, times.FindLastIndex(t => t <= start));
            }
            updating = true;
            try
            {
                trackBar.Minimum = 0;
                trackBar.Maximum = Math.Max(0, times.Count - 1);
                trackBar.TickFrequency = Math.Max(1, times.Count / 20);
                trackBar.LargeChange = Math.Max(1, times.Count / 10);
                trackBar.Value = Math.Min(index, trackBar.Maximum);
                trackBar.Enabled = times.Count > 1;
                previousButton.Enabled = nextButton.Enabled = times.Count > 1;
            }
            finally
            {
                updating = false;
            }
            UpdateLabel();
        }

        private void Step(int step)
        {
            if (times.Count == 0)
            {
                return;
            }
            trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, trackBar.Value + step));
        }

        private void OnTrackBarValueChanged()
        {
            if (updating || target == null || times.Count == 0)
            {
                return;
            }
            target.SetCurrentTimeSelection(times[trackBar.Value], null);
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (times.Count == 0)
            {
                timeLabel.Text = "no output times";
                return;
            }
            var time = times[trackBar.Value];
            var provider = target.CustomDateTimeFormatProvider;
            var text = provider != null ? provider.GetLabel(time, times[times.Count - 1] - times[0]) : time.ToString("yyyy-MM-dd HH:mm:ss");
            timeLabel.Text = string.Format("{0}   ({1} of {2})", text, trackBar.Value + 1, times.Count);
        }
    }
}
