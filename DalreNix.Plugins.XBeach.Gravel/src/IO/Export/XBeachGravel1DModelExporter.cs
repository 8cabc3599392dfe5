/*
 * Adapts the shared 1D XBeach exporter to gravel models by supplying its logger, display name,
 * file filter, icon and a model-preparation step that calls the model's own PrepareCalculation.
 */
using System.Drawing;
using DalreNix.Plugins.XBeach.Common.IO.Export;
using DalreNix.Plugins.XBeach.Gravel.Models;
using DalreNix.Plugins.XBeach.Gravel.Properties;
using log4net;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Export
{
    /// <summary>
    /// The <see cref="XBeachGravel1DModelExporter"/> is responsible for writing the xbeach-g model data to disk.
    /// </summary>
    public class XBeachGravel1DModelExporter : XBeach1DModelExporterBase<XBeachGravel1DModel>
    {
        protected override ILog Log
        {
            get
            {
                // A logger is looked up on every access rather than cached in a field.
                return LogManager.GetLogger(typeof(XBeachGravel1DModelExporter));
            }
        }

        public override string Name
        {
            get
            {
                return "XBeach-G 1D Model setup";
            }
        }

        public override string FileFilter
        {
            get
            {
                // The pattern after the bar matches only files named exactly params.txt.
                return "XBeach model setup (params.txt)|params.txt";
            }
        }

        public override Bitmap Icon
        {
            get
            {
                return Resources.table_export;
            }
        }

        protected override void PrepareModel(XBeachGravel1DModel model)
        {
            // All preparation is left to the model; this exporter adds no steps of its own.
            model.PrepareCalculation();
        }
    }
}
