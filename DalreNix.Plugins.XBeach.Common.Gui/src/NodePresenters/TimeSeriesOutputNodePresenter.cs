/*
 * Exports a 1D model's time series output after the user picks a cross-shore position. The handler
 * resolves the wrapper from the clicked menu item and reads the x coordinates from the first
 * global output variable. It then delegates to the base class's ExportUsingDialog with those
 * positions and a label for each one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Functions;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    public class TimeSeriesOutputNodePresenter:XBeach1DModelItemNodePresenter<XBeach1DModelTimSeriesOutputWrapper>
    {
        public TimeSeriesOutputNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
            OnExport = ExportTimeSeriesOutput;
            NodeText  = XBeachCommonItemsHelper.TimeSeriesOutputName;
            NodeImage = XBeachCommonItemsHelper.TimeSeriesOutputImage;
            HasExport = true;
            HasImport = false;
        }

        private void ExportTimeSeriesOutput(object sender, EventArgs e)
        {
            var outputWrapper = ((ITreeNode) ((ToolStripMenuItem) sender).Tag).Tag as XBeach1DModelTimSeriesOutputWrapper;

            // Returns when there is no wrapper, no model or no global output variable, because the
            // coordinates below are read from the first variable.
            if (outputWrapper == null || outputWrapper.Model == null 
               ||!outputWrapper.Model.GlobalOutputVariables.Any()) return;

            // Keeps only values below 1e35 and sorts them ascending, so {20, 5, 1e36} becomes {5,
            // 20}.
            var allUniqueCrossShoreXCoords = GetArgumentByName(outputWrapper.Model.GlobalOutputVariables.First(), "globalx")
                    .GetValues<double>()
                    .Where(x => x < 1e35)
                    .OrderBy(x => x)
                    .ToArray();

            // If no coordinate is left after filtering, no dialog is shown.
            if (!allUniqueCrossShoreXCoords.Any()) return;

            ExportUsingDialog(outputWrapper,
                       allUniqueCrossShoreXCoords,
                       "Select cross-shore position", 
                       x => "x = " + x.ToString("0.##", CultureInfo.InvariantCulture) + " meter",
                       0);
        }

    }
}
