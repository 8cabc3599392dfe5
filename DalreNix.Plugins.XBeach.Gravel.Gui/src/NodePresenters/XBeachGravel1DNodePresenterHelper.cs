/*
 * Maps each model item type to the tree-node label and small icon its presenters show. Both
 * lookups compare the given Type for exact equality against the same seven types. Subclasses and
 * other types match none of them and get a fallback value. Adding a node type means extending both
 * methods, or its node shows the fallback text or icon.
 */
using System;
using System.Drawing;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;
using DalreNix.Plugins.XBeach.Gravel.Gui.Properties;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public static class XBeachGravel1DNodePresenterHelper
    {
        /// <summary>
        /// For example, typeof(CrossShoreOutput) gives "Cross-shore". A subclass of it gives
        /// "Unknown", because only exact type equality is tested.
        /// </summary>
        public static string GetNodeName(Type t)
        {
            if (t == typeof(ProfileDefinition))
            {
                return "Profile";
            }

            if (t == typeof(XBeachWaveInputList))
            {
                return "Waves";
            }

            if (t == typeof(XBeachTideBoundaryCondition))
            {
                return "Tide";
            }

            if (t == typeof(ParametersInput))
            {
                return "Parameters";
            }
            if (t == typeof(CrossShoreOutput))
            {
                return "Cross-shore";
            }
            if (t == typeof(TimeSeriesOutput))
            {
                return "Time series";
            }
            if (t == typeof(RunupOutput))
            {
                return "Runup";
            }
            return "Unknown";
        }

        /// <summary>
        /// Any unmatched type, including a subclass of a listed one, gets the broom icon.
        /// </summary>
        public static Image GetNodeImage(Type t)
        {
            if (t == typeof(XBeachWaveInputList))
            {
                return Resources.Waves_small;
            }
            if (t == typeof(XBeachTideBoundaryCondition))
            {
                return Resources.TideIcon_small;
            }
            if (t == typeof(ProfileDefinition))
            {
                return Resources.ProfileIcon_small;
            }
            if (t == typeof(ParametersInput))
            {
                return Resources.Parameters_small;
            }
            if (t == typeof(CrossShoreOutput))
            {
                return Resources.CrossShoreOutput_small;
            }
            if (t == typeof(TimeSeriesOutput))
            {
                return Resources.TimeSeriesOutput_small;
            }
            if (t == typeof(RunupOutput))
            {
                return Resources.RunUp_small;
            }
            return Resources.broom;
        }
    }
}
