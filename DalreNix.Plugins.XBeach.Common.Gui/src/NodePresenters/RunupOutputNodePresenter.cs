/*
 * Presents a 1D model's runup output as a tree node that offers export but not import. The
 * constructor takes the label and icon from the shared helper and wires the export action to a
 * handler. That handler finds the wrapped model through the clicked menu item, asks the user for a
 * target file and hands the model to the runup exporter.
 */
using System;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.IO.Export;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    public class RunupOutputNodePresenter : XBeach1DModelItemNodePresenter<XBeach1DModelRunupOutputWrapper>
    {
        public RunupOutputNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
            NodeImage = XBeachCommonItemsHelper.RunupOutputImage;
            NodeText = XBeachCommonItemsHelper.RunupOutputName;
            HasImport = false;
            HasExport = true;
            OnExport = OnExportRunup;
        }

        private void OnExportRunup(object sender, EventArgs eventArgs)
        {
            // The sender must be a ToolStripMenuItem whose Tag is an ITreeNode, or these casts
            // throw; a node tag of another type yields null instead.
            var itemWrapper = ((ITreeNode) ((ToolStripMenuItem) sender).Tag).Tag as XBeach1DModelRunupOutputWrapper;

            // Without runup output there is nothing to write, so the handler returns without
            // opening a dialog.
            if (itemWrapper == null || itemWrapper.Model == null || itemWrapper.Model.RunupOutput == null) return;

            using (var saveFileDialog = new SaveFileDialog())
            {
                var runupOutputExporter = new RunupOutputExporter();
                // The filter comes from the exporter, so the offered file types match what it
                // writes.
                saveFileDialog.Filter = runupOutputExporter.FileFilter;
                saveFileDialog.CheckFileExists = false;
                saveFileDialog.AddExtension = true;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    runupOutputExporter.Export(itemWrapper.Model, saveFileDialog.FileName);
                }
            }
        }
    }
}
