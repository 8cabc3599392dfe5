/*
 * Presents gravel 1D model items in the project tree; the generic type T selects both the node's
 * look and its context menu. The node name and icon come from the helper class, keyed on T alone.
 * Open and Properties are always in the menu. Import is added for profiles and tide, and Export
 * for runup, cross-shore and time-series output. Items that act on data store the clicked tree
 * node in their Tag, and the handlers read the data back from it. Runup is exported as a data item
 * through the shell. Cross-shore and time-series exports open a save dialog, where the user also
 * picks one time or one position for the exporter.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Controls.Swf;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Gui;
using ObraZo.Shell.Gui.Swf;
using ObraZo.Utils;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms;
using DalreNix.Plugins.XBeach.Gravel.IO.Export;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public abstract class XBeachGravel1DModelItemNodePresenter<T> : TreeViewNodePresenterBaseForPluginGui<T> where T : class
    {
        protected XBeachGravel1DModelItemNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }

        public override void UpdateNode(ITreeNode parentNode, ITreeNode node, T nodeData)
        {
            // Only T is used, not nodeData, so every node of one presenter gets the same text and
            // icon.
            node.Text = XBeachGravel1DNodePresenterHelper.GetNodeName(typeof (T));
            node.Image = XBeachGravel1DNodePresenterHelper.GetNodeImage(typeof (T));
        }

        public override IMenuItem GetContextMenu(ITreeNode sender, object nodeData)
        {
            var contextMenuStrip = new ContextMenuStrip();

            contextMenuStrip.Items.Add(new ToolStripMenuItem("Open", Properties.Resources.arrow_stop_090, OnOpenClicked));

            if (typeof (T) == typeof (ProfileDefinition) || typeof (T) == typeof(XBeachTideBoundaryCondition))
            {
                contextMenuStrip.Items.Add(new ToolStripSeparator());
                // The tree node is kept in Tag so that OnImportClicked can recover the node's
                // data.
                contextMenuStrip.Items.Add(new ToolStripMenuItem("Import...", Properties.Resources.table_import,
                                                                 OnImportClicked)
                                               {
                                                   Tag = sender
                                               });
            }

            if (typeof (T) == typeof (RunupOutput) || typeof (T) == typeof (CrossShoreOutput) || typeof(T) == typeof(TimeSeriesOutput))
            {
                // Export is enabled only if the owning model's first global output variable has a
                // "Time" argument holding at least one value other than DateTime.MaxValue. The
                // owner is cast directly, so it must be an XBeachGravel1DModel.
                var projectItemOwned = sender.Tag as IProjectItemOwned;
                var anyTimesInResults = projectItemOwned != null 
                                            && projectItemOwned.Owner != null 
                                            && ((XBeachGravel1DModel) projectItemOwned.Owner).GlobalOutputVariables.Any()
                                            && ((IFunction) ((IFunction) ((XBeachGravel1DModel) projectItemOwned.Owner).GlobalOutputVariables.First()).
                                                                Arguments.FirstOrDefault(a => a.Name == "Time")).
                                                GetValues<DateTime>().Any(t => t != DateTime.MaxValue);
                // The same time-based check gates all three output types, including time series,
                // whose dialog lists positions rather than times.
                contextMenuStrip.Items.Add(new ToolStripMenuItem("Export...", Properties.Resources.table_export,
                                                                 OnExportClicked)
                {
                    Tag = sender,
                    Enabled = anyTimesInResults
                });
            }

            contextMenuStrip.Items.Add(new ToolStripSeparator());
            contextMenuStrip.Items.Add(new ToolStripMenuItem("Properties", Properties.Resources.PropertiesHS, OnShowPropertiesClicked));

            return new MenuItemContextMenuStripAdapter(contextMenuStrip);
        }

        private void OnExportClicked(object sender, EventArgs eventArgs)
        {
            // The sender is the menu item; its Tag was set to the tree node when the menu was
            // built.
            var node = (ITreeNode) ((ToolStripMenuItem) sender).Tag;

            var runupOutput = node.Tag as RunupOutput;
            if (runupOutput != null)
            {
                // only dataitem export is supported, because the IExporter does not allow
                // to export sequences.
                var dataItem = new DataItem {Value = runupOutput};
                Gui.CommandHandler.ExportFromDataItem(dataItem);
                return;
            }

            // The node data matches at most one of these types. Only the runup branch returns
            // early; the other two tests simply fail for other data.
            var crossShoreOutput = node.Tag as CrossShoreOutput;
            if (crossShoreOutput != null)
            {
                ExportCrossShoreOutput(crossShoreOutput);
            }

            var timeSeriesOutput = node.Tag as TimeSeriesOutput;
            if (timeSeriesOutput != null)
            {
                ExportTimeSeriesOutput(timeSeriesOutput);
            }
        }

        private void ExportTimeSeriesOutput(TimeSeriesOutput timeSeriesOutput)
        {
            // Without a gravel model or any output variables, nothing is exported and no dialog
            // appears.
            var model = timeSeriesOutput.Owner as XBeachGravel1DModel;
            if (model == null || !model.GlobalOutputVariables.Any())
            {
                return;
            }

            var firstGlobal = model.GlobalOutputVariables.First();
            // Candidate positions come from the "globalx" argument of the first output variable.
            // Values of 1e35 and above are dropped, and the rest are sorted ascending, so default
            // index 0 selects the smallest x.
            var details = ((IFunction)GetArgumentByName(firstGlobal, "globalx"))
                            .GetValues<double>()
                            .Where(x => x < 1e35)
                            .OrderBy(t => t).ToArray();

            if (!details.Any())
            {
                return;
            }

            // An entry reads, for example, "x = 12.5 meter". The format "0.##" keeps at most two
            // decimals and uses a point separator in every culture.
            ExportUsingDialog(timeSeriesOutput, details, "Select cross-shore position",
                d => "x = " + d.ToString("0.##", CultureInfo.InvariantCulture) + " meter", 0);
        }

        /// <summary>
        /// Matches the name exactly and returns null when no argument has it.
        /// </summary>
        private static IVariable GetArgumentByName(IFunction function, string name)
        {
            return function.Arguments.FirstOrDefault(a => a.Name == name);
        }

        private static void ExportCrossShoreOutput(CrossShoreOutput crossShoreOutput)
        {
            var model = crossShoreOutput.Owner as XBeachGravel1DModel;
            if (model == null || !model.GlobalOutputVariables.Any())
            {
                return;
            }

            var firstGlobalVar = model.GlobalOutputVariables.First();
            // Time values other than DateTime.MaxValue are sorted and turned into seconds by the
            // model. The default index, Length - 1, picks the latest time. Times at 0, 60 and 60.5
            // s show as "t = 0", "t = 60" and "t = 60.5", with the last one preselected.
            var details = ((IFunction) GetArgumentByName(firstGlobalVar, "Time"))
                              .GetValues<DateTime>().
                              Where(t => t != DateTime.MaxValue)
                              .OrderBy(t => t)
                              .Select(time => model.DateTime2Seconds(time))
                              .ToArray();

            if (!details.Any())
            {
                return;
            }
            ExportUsingDialog(crossShoreOutput, details, "Select time step",
                              d => "t = " + d.ToString("0.##", CultureInfo.InvariantCulture) + " seconds", details.Length - 1);
        }

        /// <summary>
        /// The exporter is chosen by TResult; any type other than the two output types returns
        /// before the dialog is shown. The dialog is disposed when the using block ends.
        /// </summary>
        private static void ExportUsingDialog<TResult>(TResult result, double[] list, string listBoxTitle, Func<double, string> toStringconverter, int defaultSelectedIndex)
        {
            using (var sd = new SaveXBeachOutputDialog())
            {
                // set dialog settings
                IFileExporter exporter = null;
                if (typeof (TResult) == typeof (CrossShoreOutput))
                {
                    exporter = new CrossShoreOutputExporter();
                }
                if (typeof (TResult) == typeof (TimeSeriesOutput))
                {
                    exporter = new TimeSeriesExporter();
                }
                if (exporter == null)
                {
                    return;
                }
                sd.FileDlgFilter = exporter.FileFilter;
                sd.FileDlgEnableOkBtn = true;
                sd.FileDlgOkCaption = "Save";
                sd.FileDlgType = Win32Types.FileDialogType.FileSaveDialog;
                sd.ListboxCaption = listBoxTitle;
                sd.FileDlgCheckFileExists = false;
                sd.FileDlgDefaultViewMode = Win32Types.FolderViewMode.Default;
                sd.FileDlgAddExtension = true;

                // There is one entry per value, in the same order as list, so a list-box index is
                // also an index into list.
                sd.ListBox.Items.AddRange(list.Select(toStringconverter).OfType<object>().ToArray());
                sd.ListBox.SelectedIndex = defaultSelectedIndex;

                if (sd.ShowDialog() == DialogResult.OK)
                {
                    // When nothing is selected (-1) or the index lies past the end of list, the
                    // default index is used instead.
                    var selectedIndex = sd.ListBox.SelectedIndex < 0
                                            ? defaultSelectedIndex
                                            : (sd.ListBox.SelectedIndex > list.Length - 1 ? defaultSelectedIndex : sd.ListBox.SelectedIndex);
                    // do a type check and assignment here
                    if (typeof (TResult) == typeof (CrossShoreOutput))
                    {
                        ((CrossShoreOutputExporter) exporter).OutputTime = list.ElementAt(selectedIndex);
                    }
                    if (typeof (TResult) == typeof (TimeSeriesOutput))
                    {
                        ((TimeSeriesExporter) exporter).CrossShorePosition = list.ElementAt(selectedIndex);
                    }

                    // The value chosen above is set on the exporter before it writes to the chosen
                    // file. If the dialog is cancelled, nothing is written.
                    exporter.Export(result, sd.FileDlgFileName);
                }
            }
        }

        private void OnOpenClicked(object sender, EventArgs e)
        {
            // The clicked node is not passed; the view opens for the shell's current selection.
            Gui.CommandHandler.OpenViewForSelection(null);
        }

        private void OnImportClicked(object sender, EventArgs eventArgs)
        {
            var node = (ITreeNode) ((ToolStripMenuItem) sender).Tag;
            // The node data must be of type T, or the cast throws.
            var data = (T) node.Tag;
            var dataItem = new DataItem { Value = data };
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
