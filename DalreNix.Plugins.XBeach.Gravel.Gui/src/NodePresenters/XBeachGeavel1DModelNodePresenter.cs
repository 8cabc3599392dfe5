/*
 * Builds the project tree node and context menu for a gravel 1D model. GetChildNodeObjects gives
 * the node two folders: Input, holding the profile, a wave input wrapper, the tide and the gravel
 * parameters, and Output, holding three output wrappers plus any text documents the model stores
 * as output data items. Each menu handler reaches for the GUI's current selection or selected tree
 * node, not the node data passed to GetContextMenu, and delegates to the GUI's command or
 * copy-paste handler. The node accepts every insert, rename and removal, and answers every drop
 * with a link.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Gravel.Gui.Properties;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Controls;
using ObraZo.Controls.Swf;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Gui;
using ObraZo.Shell.Gui.Swf;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGeavel1DModelNodePresenter :
        ModelNodePresenterBase<XBeachGravel1DModel>
    {
        public XBeachGeavel1DModelNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin) { }

        /// <summary>
        /// This is an iterator, so nothing is built until the tree enumerates it, and each
        /// enumeration creates new wrapper objects.
        /// </summary>
        public override System.Collections.IEnumerable GetChildNodeObjects(XBeachGravel1DModel model, ITreeNode node)
        {
            var inputs = new List<object>()
                {
                    model.ProfileDefinition,
                    new XBeach1DModelWaveInputListWrapper(model),
                    model.Tide,
                    model.GravelParameters,
                };

            // The Where over DataItems is deferred, so it runs when the sequence is enumerated
            // rather than here. The bitwise test keeps an item whose role includes the Output flag
            // even with other flags set; a role of Input combined with Output passes, while Input
            // alone fails. Its value must also be a TextDocument.
            var outputs = new List<object>
                {
                    new XBeach1DModelCrossShoreOutputWrapper(model),
                    new XBeach1DModelTimSeriesOutputWrapper(model),
                    new XBeach1DModelRunupOutputWrapper(model),
                }.Concat(model.DataItems.Where(
                        di =>
                        (di.Role & DataItemRole.Output) == DataItemRole.Output && di.Value is ObraZo.Utils.TextDocument));

            // Both folders carry the model itself as their parent data.
            yield return new TreeFolder(model, inputs, "Input", FolderImageType.Input);
            yield return new TreeFolder(model, outputs, "Output", FolderImageType.Output);
        }

        public override IMenuItem GetContextMenu(ITreeNode sender, object nodeData)
        {
            // Every handler wired here ignores the sender and acts on the GUI's selection, so the
            // menu works on the selected item.
            var contextMenuStrip = new ContextMenuStrip
                {
                    Items =
                        {
                            new ToolStripMenuItem("Run Model", Resources.PlayHS, OnRunModelsClicked),
                            new ToolStripSeparator(),
                            new ToolStripMenuItem("Cut", Resources.CutHS, OnCutModelClicked) {ShortcutKeyDisplayString = "Ctrl + X"},
                            new ToolStripMenuItem("Copy", Resources.CopyHS, OnCopyModelClicked) {ShortcutKeyDisplayString = "Ctrl + C"},
                            new ToolStripMenuItem("Delete", Resources.DeleteHS, OnDeleteModelClicked) {ShortcutKeyDisplayString = "Del"},
                            new ToolStripSeparator(),
                            new ToolStripMenuItem("Import ...", Resources.table_import, OnImportModelClicked),
                            new ToolStripMenuItem("Export ...", Resources.table_export, OnExportModelClicked),
                            new ToolStripSeparator(),
                            new ToolStripMenuItem("Clear Model Output", Resources.broom, OnClearModelOutputClicked),
                            new ToolStripSeparator(),
                            new ToolStripMenuItem("Expand All", Resources.arrow_stop_270, OnExpandAllClicked),
                            new ToolStripMenuItem("Collapse All", Resources.arrow_stop_090, OnCollapseAllClicked),
                            new ToolStripSeparator(),
                            new ToolStripMenuItem("Properties", Resources.PropertiesHS, OnShowPropertiesClicked)
                        }
                };

            return new MenuItemContextMenuStripAdapter(contextMenuStrip);
        }

        private void OnCutModelClicked(object sender, System.EventArgs e)
        {
            Gui.CopyPasteHandler.Cut(Gui.SelectedProjectItem);
        }

        private void OnCopyModelClicked(object sender, System.EventArgs e)
        {
            Gui.CopyPasteHandler.Copy(Gui.SelectedProjectItem);
        }

        private void OnDeleteModelClicked(object sender, System.EventArgs e)
        {
            // Shows the selected tree node's text in the question; anything but OK leaves the item
            // in place.
            if( ObraZo.Controls.Swf.MessageBox.Show(
                    string.Format("Are you sure you want to delete the following item: {0}", Gui.MainWindow.ProjectExplorer.TreeView.SelectedNode.Text),
                    "Confirm",
                    MessageBoxButtons.OKCancel)!= DialogResult.OK)
                return;

            Gui.CommandHandler.DeleteCurrentProjectItem();
        }

        private void OnImportModelClicked(object sender, System.EventArgs e)
        {
            Gui.CommandHandler.ImportToGuiSelection();
        }

        private void OnExportModelClicked(object sender, System.EventArgs e)
        {
            Gui.CommandHandler.ExportSelectedItem();
        }

        private void OnRunModelsClicked(object sender, System.EventArgs eventArgs)
        {
            Gui.CommandHandler.RunSelectedModel();
        }

        private void OnClearModelOutputClicked(object sender, System.EventArgs eventArgs)
        {
            Gui.CommandHandler.ClearModelOutput();
        }

        private void OnExpandAllClicked(object sender, System.EventArgs eventArgs)
        {
            // Expands from the selected node, not from the node the menu was built for.
            Gui.MainWindow.ProjectExplorer.TreeView.ExpandAll(Gui.MainWindow.ProjectExplorer.TreeView.SelectedNode);
        }

        private void OnCollapseAllClicked(object sender, System.EventArgs eventArgs)
        {
            Gui.MainWindow.ProjectExplorer.TreeView.CollapseAll(Gui.MainWindow.ProjectExplorer.TreeView.SelectedNode);
        }

        private void OnShowPropertiesClicked(object sender, System.EventArgs eventArgs)
        {
            Gui.CommandHandler.ShowProperties();
        }

        /// <summary>
        /// Returns true for any item, source and target.
        /// </summary>
        public override bool CanInsert(object item, ITreeNode sourceNode, ITreeNode targetNode)
        {
            return true;
        }

        public override bool CanRenameNode(ITreeNode node)
        {
            return true;
        }

        protected override bool CanRemove(XBeachGravel1DModel model)
        {
            return true;
        }

        /// <summary>
        /// Any drop is reported as a link, whatever operations validOperations allows.
        /// </summary>
        public override DragOperations CanDrop(object item, ITreeNode sourceNode, ITreeNode targetNode, DragOperations validOperations)
        {
            return DragOperations.Link;
        }
    }
}
