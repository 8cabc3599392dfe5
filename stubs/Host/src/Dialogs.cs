// A plain stand-in for the framework's host application, not the host itself: two small dialogs,
// one to pick from a list (an importer, an exporter) and one to name a folder (project save).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace XBeachG.Host
{
    internal static class Dialogs
    {
        /// <summary>
        /// The index of the entry picked, or -1 when cancelled.
        /// </summary>
        public static int Choose(IWin32Window owner, string title, string prompt, IEnumerable<string> entries)
        {
            using (var form = NewForm(title, 460, 300))
            {
                var label = new Label { Text = prompt, Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleLeft };
                var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
                list.Items.AddRange(entries.Cast<object>().ToArray());
                if (list.Items.Count > 0)
                {
                    list.SelectedIndex = 0;
                }
                list.DoubleClick += (sender, e) => form.DialogResult = DialogResult.OK;
                form.Controls.Add(list);
                form.Controls.Add(label);
                AddButtons(form);
                list.BringToFront();
                return form.ShowDialog(owner) == DialogResult.OK ? list.SelectedIndex : -1;
            }
        }

        /// <summary>
        /// The full path of the folder named, or null when cancelled.
        /// </summary>
        public static string AskFolder(IWin32Window owner, string title, string prompt, string defaultPath)
        {
            using (var form = NewForm(title, 560, 110))
            {
                var label = new Label { Text = prompt, Location = new Point(10, 10), AutoSize = true };
                var textBox = new TextBox { Text = defaultPath ?? "", Location = new Point(10, 34), Width = 430 };
                var browse = new Button { Text = "Browse...", Location = new Point(450, 32), Width = 90 };
                browse.Click += (sender, e) =>
                {
                    using (var dialog = new FolderBrowserDialog { Description = prompt, ShowNewFolderButton = true })
                    {
                        if (Directory.Exists(textBox.Text))
                        {
                            dialog.SelectedPath = textBox.Text;
                        }
                        if (dialog.ShowDialog(form) == DialogResult.OK)
                        {
                            textBox.Text = dialog.SelectedPath;
                        }
                    }
                };
                var panel = new Panel { Dock = DockStyle.Fill };
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                panel.Controls.Add(label);
                panel.Controls.Add(textBox);
                panel.Controls.Add(browse);
                form.Controls.Add(panel);
                AddButtons(form);
                panel.BringToFront();
                form.Shown += (sender, e) => { textBox.Focus(); textBox.SelectAll(); };
                if (form.ShowDialog(owner) != DialogResult.OK || string.IsNullOrWhiteSpace(textBox.Text))
                {
                    return null;
                }
                var path = textBox.Text.Trim();
                if (path == "~" || path.StartsWith("~/"))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
                }
                return Path.GetFullPath(path);
            }
        }

        private static Form NewForm(string title, int width, int height)
        {
            return new Form
            {
                Text = title,
                ClientSize = new Size(width, height),
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                FormBorderStyle = FormBorderStyle.Sizable
            };
        }

        private static void AddButtons(Form form)
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 90 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 90 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            form.Controls.Add(buttons);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }
    }
}
