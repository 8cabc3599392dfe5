/*
 * Supplies the shared tree-node behaviour for the model's item presenters. Subclasses set the
 * label, icon, import/export flags and handlers in their constructors, UpdateNode copies the label
 * and icon onto the node, and GetContextMenu builds the Open, optional Import and Export, and
 * Properties items. The Import and Export items carry the clicked tree node in their Tag, which
 * the handlers cast back to reach the wrapped item. ExportUsingDialog is the common export path:
 * it picks an exporter from the wrapper type, lets the user choose a file and one list value, and
 * passes that value with the unwrapped model to the exporter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core;
using ObraZo.Shell.Gui.Swf;
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.IO.Export;
using DalreNix.Plugins.XBeach.Common.Models;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Shell.Core.Workflow.DataItems;
using res = DalreNix.Plugins.XBeach.Common.Gui.Properties.Resources;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    /// <summary>
    /// Node presenter for model items like the <see cref="XBeach1DModelTimSeriesOutputWrapper"/>, <see cref="XBeach1DModelCrossShoreOutputWrapper"/>, <see cref="XBeachTideBoundaryCondition"/>
    /// </summary>
    /// <typeparam name="T">The type model item wrapper of the node presenter</typeparam>
    public class XBeach1DModelItemNodePresenter<T> : TreeViewNodePresenterBaseForPluginGui<T>
    {
        protected XBeach1DModelItemNodePresenter(ObraZo.Shell.Gui.GuiPlugin guiPlugin) : base(guiPlugin) {}

        public override void UpdateNode(ITreeNode parentNode, ITreeNode node, T nodeData)
        {
            node.Text = NodeText;
            node.Image = NodeImage;
        }

        /// <summary>
        /// Set by subclass constructors and reapplied to the node on every UpdateNode.
        /// </summary>
        public string NodeText { get; protected set; }
        public Image NodeImage { get; protected set; }

        public bool HasImport { get; protected set; }
        public bool HasExport { get; protected set; }

        /// <summary>
        /// Subclasses override this to show the Export item disabled while HasExport still adds it
        /// to the menu.
        /// </summary>
        public virtual bool ExportEnabled(XBeach1DModelNodeItemWrapperBase wrapper)
        {
            return HasExport;
        }

        /// <summary>
        /// Menu handlers receive as sender the ToolStripMenuItem whose Tag holds the tree node.
        /// </summary>
        public Action<object, EventArgs> OnExport { get; protected set; }
        public Action<object, EventArgs> OnImport { get; protected set; }

        public override IMenuItem GetContextMenu(ITreeNode sender, object nodeData)
        {
            var menu = new ContextMenuStrip();            
            menu.Items.Add(new ToolStripMenuItem("Open", res.arrow_stop_090, OnOpenClicked));
            if (HasImport)
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(new ToolStripMenuItem("Import...", res.table_import, OnImportClicked){ Tag = sender });
            }

            if (HasExport)
            {
                // Export is enabled only when ExportEnabled agrees and the model's first global
                // output variable has a Time value other than DateTime.MaxValue, the same values
                // the cross-shore handler later lists.
                var wrapper = sender.Tag as XBeach1DModelNodeItemWrapperBase;

                bool enabled = ExportEnabled(wrapper) && wrapper != null &&
                             wrapper.Model != null && wrapper.Model.GlobalOutputVariables.Any() &&
                             wrapper.Model.GlobalOutputVariables.First().Arguments.FirstOrDefault(a => a.Name == "Time").GetValues<DateTime>().Any(t => t != DateTime.MaxValue);
                menu.Items.Add(new ToolStripMenuItem("Export...", res.table_export, OnExportClicked)
                                   {
                                       Tag = sender,
                                       Enabled = enabled
                                   });
            }
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem("Properties", res.PropertiesHS, OnShowPropertiesClicked));

            return new MenuItemContextMenuStripAdapter(menu);
        }

        private void OnExportClicked(object sender, EventArgs eventArgs)
        {
            if (OnExport != null)
            {
                OnExport(sender, eventArgs);
            }
        }
        
        /// <summary>
        /// Returns null when the function has no argument with exactly that name.
        /// </summary>
        protected static IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Only cross-shore and time-series wrappers get an exporter; for any other TResult the
        /// method returns before the dialog is shown. List values become listbox strings through
        /// toStringConverter in the same order, so a listbox index maps straight back into the
        /// list.
        /// </summary>
        protected static void ExportUsingDialog<TResult>(TResult result, double[] list, string listBoxTitle, Func<double, string> toStringConverter, int defaultSelectedIndex)
        {
            using (var dlg = new SaveXBeachOutputDialog())
            {
                IFileExporter exporter = null;

                if (typeof (TResult) == typeof (XBeach1DModelCrossShoreOutputWrapper))
                {
                    exporter = new CrossShoreOutputExporter();
                }
                if (typeof(TResult) == typeof(XBeach1DModelTimSeriesOutputWrapper))
                {
                    exporter = new TimeSeriesExporter();
                }

                if (exporter == null) return;

                dlg.FileDlgFilter = exporter.FileFilter;
                dlg.FileDlgEnableOkBtn = true;
                dlg.FileDlgOkCaption = "Save";
                dlg.FileDlgType = Win32Types.FileDialogType.Filesave;
                dlg.ListboxCaption = listBoxTitle;
                dlg.FileDlgCheckFileExists = false;
                dlg.FileDlgDefaultViewMode = Win32Types.FolderViewMode.Default;
                dlg.FileDlgAddExtension = true;
                dlg.ListBox.Items.AddRange(list.Select(toStringConverter).OfType<object>().ToArray());
                dlg.ListBox.SelectedIndex = defaultSelectedIndex;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Falls back to the default when nothing is selected or the index lies past
                    // the list; with three values, a selection of -1 or 5 yields
                    // defaultSelectedIndex.
                    var index = dlg.ListBox.SelectedIndex < 0
                                    ? defaultSelectedIndex
                                    : (dlg.ListBox.SelectedIndex > list.Length - 1
                                           ? defaultSelectedIndex
                                           : dlg.ListBox.SelectedIndex);
                    object model = result;

                    // The chosen value is a time in seconds for cross-shore export and a
                    // cross-shore position for time-series export. In both cases the exporter
                    // receives the model rather than the wrapper.
                    if (typeof(TResult) == typeof(XBeach1DModelCrossShoreOutputWrapper))
                    {
                        ((CrossShoreOutputExporter) exporter).OutputTime = list.ElementAt(index);
                        model = ((XBeach1DModelCrossShoreOutputWrapper) (object) result).Model;
                    }
                    if (typeof(TResult) == typeof(XBeach1DModelTimSeriesOutputWrapper))
                    {
                        ((TimeSeriesExporter)exporter).CrossShorePosition = list.ElementAt(index);
                        model = ((XBeach1DModelTimSeriesOutputWrapper)(object)result).Model;
                    }

                    exporter.Export(model, dlg.FileDlgFileName);
                }
            }
        }

        private void OnOpenClicked(object sender, EventArgs e)
        {
            Gui.CommandHandler.OpenViewForSelection();
        }

        private void OnImportClicked(object sender, EventArgs eventArgs)
        {
            if (OnImport != null)
            {
                OnImport(sender, eventArgs);
                // Returning here keeps a custom import handler from also running the default
                // DataItem import below.
                return;
            }
            // The node's Tag is cast to T, so it must hold this presenter's item type.
            var argumentsAndValues = (T)((ITreeNode)((ToolStripMenuItem)sender).Tag).Tag;
            DataItem dataItem = new DataItem
                                    {
                                        Value = argumentsAndValues
                                    };
            Gui.CommandHandler.ImportToDataItem(dataItem);
        }

        private void OnShowPropertiesClicked(object sender, EventArgs eventArgs)
        {
            Gui.CommandHandler.ShowProperties();
        }

        /// <summary>
        /// Nothing can be dropped onto these nodes.
        /// </summary>
        public override bool CanInsert(object item, ITreeNode sourceNode, ITreeNode targetNode)
        {
            return false;
        }
    }
}
