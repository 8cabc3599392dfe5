/*
 * Adds an export-only tree node for cross-shore model output. The constructor sets the node's
 * label, icon and export handler on the base presenter. The handler collects the model's output
 * times and passes them to the shared save dialog, where the user picks one time step.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Models;
using res = DalreNix.Plugins.XBeach.Common.Gui.Properties.Resources;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    public class CrossShoreOutputNodePresenter : XBeach1DModelItemNodePresenter<XBeach1DModelCrossShoreOutputWrapper>
    {
        public CrossShoreOutputNodePresenter(ObraZo.Shell.Gui.GuiPlugin guiPlugin) : base(guiPlugin)
        {
            // The base context menu's Export item calls this delegate, with the menu item as
            // sender.
            OnExport = ExportCrossShoreOutput;
            NodeText = XBeachCommonItemsHelper.CrossShoreOutputName;

            NodeImage = XBeachCommonItemsHelper.CrossShoreOutputImage;
            HasImport = false;
            HasExport = true;
        }

        private static void ExportCrossShoreOutput(object sender, EventArgs eventArgs)
        {
            var parentNode = (ITreeNode)((ToolStripMenuItem)sender).Tag;
            var wrapper = parentNode.Tag as XBeach1DModelCrossShoreOutputWrapper;
            if (wrapper == null) return;

            if (wrapper.Model == null || !wrapper.Model.GlobalOutputVariables.Any()) return;

            // Output times come from the Time argument of the first global output variable.
            // DateTime.MaxValue entries are dropped, and the rest are sorted ascending and
            // converted to model seconds, giving a list such as 0, 3600, 7200.
            var time = GetArgumentByName(wrapper.Model.GlobalOutputVariables.First(), "Time");
            var times =
                time.GetValues<DateTime>().Where(t => t != DateTime.MaxValue).OrderBy(t => t).Select(
                        time1 => wrapper.Model.DateTime2Seconds(time1)).ToArray();

            if (!times.Any()) return;

            // The last index is preselected, so the latest output time is the default; 7200 would
            // be listed as "t = 7200 seconds".
            ExportUsingDialog(wrapper, times, "Select time step", 
                t => "t = " + t.ToString("0.##", CultureInfo.InvariantCulture) + " seconds", 
                times.Length - 1);
        }
    }
}
