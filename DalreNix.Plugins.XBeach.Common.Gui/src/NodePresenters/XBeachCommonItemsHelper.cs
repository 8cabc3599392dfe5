/*
 * Holds the labels and small icons for the XBeach tree nodes, and the node presenters copy them
 * into each node in their constructors. The images are read from the resource class once, when
 * this type is first used.
 */
using System.Drawing;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    using Properties = DalreNix.Plugins.XBeach.Common.Gui.Properties.Resources;

    public static class XBeachCommonItemsHelper
    {
        /// <summary>
        /// These fields are public, static and writable, so reassigning one changes what presenters
        /// constructed afterwards display.
        /// </summary>
        public static string TideName = "Tide";
        public static Image TideImage = Properties.TideIcon_small;

        public static string CrossShoreOutputName = "Cross-shore";
        public static Image CrossShoreOutputImage = Properties.CrossShoreOutput_small;

        public static string TimeSeriesOutputName = "Time series";
        public static Image TimeSeriesOutputImage = Properties.TimeSeriesOutput_small;
        
        public static string PointOutputName = "Point(s)";
        public static Image PointOutputImage = Properties.PointOutput_small;

        public static string WavesInputName = "Waves";
        public static Image WavesInputImage = Properties.Waves_small;

        public static string RunupOutputName = "Runup";
        public static Image RunupOutputImage = Properties.RunUp_small;
    }
}
