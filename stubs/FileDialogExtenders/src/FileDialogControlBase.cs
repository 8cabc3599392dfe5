// Stand-in for FileDialogExtenders (not served by any package registry). The library puts a user
// control beside the Windows common file dialog; this plain stand-in shows the control in a dialog
// of its own (OK / Cancel), then the Windows Forms file dialog for the file name.
using System.Windows.Forms;
using Win32Types;

namespace FileDialogExtenders
{
    public class FileDialogControlBase : UserControl
    {
        public string FileDlgFilter { get; set; }

        public bool FileDlgEnableOkBtn { get; set; }

        public string FileDlgOkCaption { get; set; }

        public FileDialogType FileDlgType { get; set; }

        public bool FileDlgCheckFileExists { get; set; }

        public FolderViewMode FileDlgDefaultViewMode { get; set; }

        public bool FileDlgAddExtension { get; set; }

        public string FileDlgFileName { get; set; }

        public DialogResult ShowDialog()
        {
            using (var form = new Form { Text = FileDlgOkCaption, StartPosition = FormStartPosition.CenterParent, Width = 300, Height = 420 })
            {
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = FileDlgOkCaption ?? "OK", DialogResult = DialogResult.OK, Enabled = FileDlgEnableOkBtn };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                Dock = DockStyle.Fill;
                form.Controls.Add(this);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                var result = form.ShowDialog();
                form.Controls.Remove(this);
                if (result != DialogResult.OK)
                {
                    return result;
                }
            }

            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = FileDlgFilter;
                dialog.CheckFileExists = FileDlgCheckFileExists;
                dialog.AddExtension = FileDlgAddExtension;
                dialog.FileName = FileDlgFileName;
                var result = dialog.ShowDialog();
                FileDlgFileName = dialog.FileName;
                return result;
            }
        }
    }
}
