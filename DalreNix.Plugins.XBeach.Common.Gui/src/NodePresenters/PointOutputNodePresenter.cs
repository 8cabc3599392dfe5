/*
 * Adds a tree node for point output. Its export path reads the point x-positions from the model's
 * NetCDF output store and offers them in the shared save dialog. The constructor switches export
 * on, but ExportEnabled returns false, so the base context menu adds the Export item in a disabled
 * state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObraZo.Controls;
using ObraZo.Functions.Filters;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Models;
using ObraZo.Functions;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    public class PointOutputNodePresenter : XBeach1DModelItemNodePresenter<XBeach1DModelPointOutputWrapper>
    {
        public PointOutputNodePresenter(ObraZo.Shell.Gui.GuiPlugin guiPlugin) : base(guiPlugin)
        {
            OnExport = ExportPointOutput;
            NodeText = XBeachCommonItemsHelper.PointOutputName;
            NodeImage = XBeachCommonItemsHelper.PointOutputImage;
            HasExport = true;
            HasImport = false;
        }

        public override bool ExportEnabled(XBeach1DModelNodeItemWrapperBase nodeItem)
        {
            return false;
        }

        /// <summary>
        /// Stops silently when the wrapper is missing, when GetXValues reports that data is absent,
        /// or when no x-positions remain after filtering.
        /// </summary>
        private static void ExportPointOutput(object sender, EventArgs eventArgs)
        {
            var parentNode = (ITreeNode)((ToolStripMenuItem)sender).Tag;
            var wrapper = parentNode.Tag as XBeach1DModelPointOutputWrapper;
            if (wrapper == null) return;
            double[] xValues;
            var success = GetXValues(wrapper.Model, out xValues);
            if (!success) return;
            if (!xValues.Any()) return;

            // Index 0, the first kept point, is preselected; an x of 12.3456 is listed as "x =
            // 12.35 m".
            ExportUsingDialog(wrapper, xValues, "Select position", 
                t => "x = " + t.ToString("0.##", CultureInfo.InvariantCulture) + " m", 0);
        }

        /// <summary>
        /// Returns false when the store, the "pointoutput" or "pointtypes" function, the "xz"
        /// component or its Time argument is absent. Returns true with an empty array when the
        /// point-type count and the x count differ.
        /// </summary>
        private static bool GetXValues(XBeach1DModelBase model, out double[] xValues)
        {
            xValues = null;

            if (model == null || model.XBeachOutputNetCdfStore == null) return false;

            var pointsFunction = model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointoutput");
            var pointTypesFunction = model.XBeachOutputNetCdfStore.Functions.FirstOrDefault(f => f.Name == "pointtypes");
            if (pointsFunction == null || pointTypesFunction == null) return false;

            var pointsFunctionX = pointsFunction.Components.FirstOrDefault(c => c.Name == "xz");
            if (pointsFunctionX == null) return false;
            var timeVariable = GetArgumentByName(pointsFunctionX, "Time");
            if (timeVariable == null) return false;
            var times = timeVariable.GetValues<DateTime>().ToArray();

            var pointTypes = pointTypesFunction.Components[0].GetValues<double>().ToArray();

            // X-positions are read only at the earliest output time, so each point contributes a
            // single position.
            var xValuesUnfiltered =
                pointsFunctionX.GetValues<double>(
                   new VariableValueFilter<DateTime>(GetArgumentByName(pointsFunctionX, "Time"),
                                                     times.Min())).ToArray();
            if(pointTypes.Length != xValuesUnfiltered.Length) xValues = new double[0];
            else xValues = xValuesUnfiltered.Where((t, i) => Math.Abs(pointTypes[i]) < 0.000001).ToArray();

            return true;
        }
    }
}
