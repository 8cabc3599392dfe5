/*
 * Asks the user for an export folder and passes it to a model exporter, in two steps that must run
 * in order: ShowModal fills the private path field and Configure copies it to the exporter.
 * ShowModal opens a folder browser, starting at the working directory of the selected model when
 * it has one. It returns Cancel when no existing folder was chosen, or when a params.txt file is
 * already there and the user does not agree to overwrite it. Configure called before ShowModal
 * hands over a null path.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Gravel.IO.Export;
using ObraZo.Controls;
using ObraZo.Shell.Gui;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Forms
{
    public class XBeachGravel1DModelExporterDialog :
        IView,
        IConfigureDialog
    {
        private string path;

        public void Dispose()
        {
        }

        public object Data { get; set; }
        public string Text { get; set; }
        public Image Image { get; set; }
        public void EnsureVisible(object item)
        {
        }

        public bool Visible { get; private set; }
        public ViewInfo ViewInfo { get; set; }
        public string Title { get; set; }
        public IGui Gui { get; set; }

        public TordanexDialogResult ShowModal()
        {
            path = null; // will be set when user clicks OK, if he clicks Cancel dialog will return DialogResult.Cancel
            var folderBrowserDialog = new FolderBrowserDialog
            {
                ShowNewFolderButton = true,
                Description = "Select export directory"
            };

            if (Gui != null)
            {
                // The start folder is only set when the GUI selection is this model type and its
                // working directory is not null; otherwise the browser opens at its own default.
                var model = Gui.Selection as Models.XBeachGravel1DModel;
                if (model != null && model.ExplicitWorkingDirectory != null)
                    folderBrowserDialog.SelectedPath = model.ExplicitWorkingDirectory;
            }

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                path = folderBrowserDialog.SelectedPath;
            // A dismissed browser leaves path null, and a chosen folder that no longer exists is
            // also treated as Cancel.
            if (path == null || !Directory.Exists(path))
                return TordanexDialogResult.Cancel;

            var paramsFilePath = Path.Combine(path, "params.txt");
            if (File.Exists(paramsFilePath))
            {
                var msg =
                    "There is already a 'params.txt' file in the specified folder. Would you like to overwrite the existing model setup?";
                var caption = "Overwrite model setup";

                // Any answer other than Yes, including closing the box, cancels the export.
                if (MessageBox.Show(msg, caption, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return TordanexDialogResult.Cancel;
            }

            return TordanexDialogResult.OK;
        }

        /// <summary>
        /// The owner argument is ignored and the dialog opens exactly as in the parameterless
        /// overload.
        /// </summary>
        public TordanexDialogResult ShowModal(object owner)
        {
            return ShowModal();
        }

        /// <summary>
        /// sets the path to use for export to export directory
        /// </summary>
        public void Configure(object item)
        {
            // Items that are not this exporter type are silently left untouched.
            var modelExporter = item as XBeachGravel1DModelExporter;

            if (modelExporter == null)
                return;

            // Hands over whatever the last ShowModal left in path, which is null if no folder was
            // picked.
            modelExporter.ExportPath = path;
        }
    }
}
