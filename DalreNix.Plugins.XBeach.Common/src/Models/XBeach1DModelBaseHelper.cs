/*
 * Builds an XBeach cross-shore computation grid from a transect and supplies parameter metadata.
 * GenerateComputationGridAndBathymetry chains three steps in a fixed order: LowerSeawardBoundary
 * adds a sloped point below the seaward end, OptimizeGrid resamples the profile at constant or
 * depth-dependent spacing, and ExtendSeaward appends three flat points. Dispersion gives
 * OptimizeGrid a wave number that limits the spacing per wavelength. GetPossibleParameters parses
 * the embedded parameter resource into parameter objects grouped by section, and CheckOutputDir
 * prepares an output folder by removing known result files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ObraZo.Utils.Data;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.MorphAn.Domain.Utils;
using DalreNix.Plugins.XBeach.Common.Properties;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    /// <summary>
    /// Defines extensions for the 'XBeach1DModelBase' model
    ///        and the objects directly using it's settings.
    /// </summary>
    public static class XBeach1DModelBaseHelper
    {
        /// <summary>
        /// Maps output variable keys to readable descriptions; the keys are case-sensitive, so "H"
        /// and "hh" are distinct entries.
        /// </summary>
        public static Dictionary<string, string> OutputVariableNamesExplanationDictionary
        {
            get
            {
                // A new dictionary is built on every get, so changes a caller makes to it are not
                // seen by later callers.
                return new Dictionary<string, string>()
                {
                    {"gwlevel", "Groundwater level"},
                    {"Subg", "Sediment transport rate"},
                    {"sedero", "Cummulative bed level change"},
                    {"qx", "Cross-shore discharge"},
                    {"uu", "Cross-shore velocity"},
                    {"zs", "Water level"},
                    {"zb", "Bed level"},
                    {"H", "Hrms wave height based on instantaneous wave energy"},
                    {"thetamean", "Mean wave angle"},
                    {"k", "Wave number"},
                    {"c", "Wave celerity"},
                    {"cg", "Wave group velocity"},
                    {"sigm", "Mean frequency"},
                    {"Sk", "Skewness of short waves"},
                    {"As", "Asymmetry of short waves"},
                    {"E", "Wave energy"},
                    {"R", "Roller energy"},
                    {"urms", "Orbital velocity"},
                    {"D", "Dissipation"},
                    {"zs0", "Water level due to tide alone"},
                    {"hh", "Water depth"},
                    {"u", "GLM velocity"},
                    {"ue", "Eulerian velocity"},
                    {"structdepth", "Depth of structure"},
                    {"Sutot", "Total sediment transport"},
                    {"cctot", "Sediment concentration"}
        };
            }
        }

        public static IEnumerable<IXBeachModelParameter> GetPossibleParameters()
        {
            // Parameters that appear before any section header line get the category "Unknown".
            var currentSection = "Unknown";
            var props = new List<IXBeachModelParameter>();
            // Empty lines are dropped before trimming, so whitespace-only lines survive as empty
            // strings; they match neither branch test nor the parameter pattern and are ignored.
            foreach (var trimmedLine in Resources._params.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(l => !string.IsNullOrEmpty(l)).Select(l => l.Trim()))
            {
                if (trimmedLine.StartsWith("!"))
                {
                    // Because "(Section)" is a capture group, a match splits into the prefix, the
                    // captured word and the remainder, so parts[2] holds the section name; a
                    // comment line without the marker gives one element and leaves the section
                    // unchanged.
                    string[] parts = Regex.Split(trimmedLine, @"!.*?\[(Section)\]");
                    if (parts.Count() > 1)
                    {
                        currentSection = parts[2].Trim();
                    }
                }
                else if (trimmedLine.StartsWith("contains"))
                {
                    // Parsing stops at the first line starting with "contains", so nothing after
                    // it is read as a parameter.
                    break;
                }
                else
                {
                    // Split keeps each captured group, giving the prefix, the text before "::",
                    // the comma part if present, the name between "::" and "=", the value up to
                    // "!", the bracketed units and the trailing description; a line that does not
                    // match yields a single element.
                    string[] paramsSplit = Regex.Split(trimmedLine, @"(.*?)(,.*?)?::(.*?)=(.*?)!.*?\[(.*?)\]");
                    // Six or more elements means the pattern matched; fields are indexed from the
                    // end so the optional comma group does not shift them, and the captured value
                    // at Length - 3 is not copied.
                    if (paramsSplit.Length > 5)
                    {
                        var xbeachParameter = new XBeachModelParameter<object>()
                        {
                            Name = paramsSplit[paramsSplit.Length - 4].Trim(),
                            Units = paramsSplit[paramsSplit.Length - 2].Trim(),
                            Description = paramsSplit[paramsSplit.Length - 1].Trim(),
                            Category = currentSection
                        };

                        props.Add(xbeachParameter);
                    }
                }
            }
            return props;
        }

        /// <summary>
        /// First clear the output path so lingering result files are removed.
        /// </summary>
        /// <param name="path">Path to the output folder.</param>
        public static void CheckOutputDir(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            // Only these four names are deleted; any other files in the folder are left in place.
            foreach (var filename in new [] { "XBLog.txt", "XBWarning.txt", "XBError.txt", "xboutput.nc" })
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(path, filename)))
                {
                    System.IO.File.Delete(System.IO.Path.Combine(path, filename));
                }
            }
        }

        /// <summary>
        /// Returns null when the transect is null, has fewer than two points, or the water level or
        /// peak period is NaN; ExtendSeaward later takes its spacing from the first two resampled
        /// points.
        /// </summary>
        public static ITransect GenerateComputationGridAndBathymetry(ITransect transect, double waterLevel, double peakPeriod, double waveHeight, GridOptimizationSettings settings = null)
        {
            if (transect == null || double.IsNaN(waterLevel) || double.IsNaN(peakPeriod) || transect.NumPoints < 2)
            {
                return null;
            }
            // A missing settings object gets a dry-point level of water level plus twice the wave
            // height, e.g. 3 + 2 × 1.5 = 6.
            if (settings == null)
            {
                settings = new GridOptimizationSettings
                               {
                                   ZDryPoints = GetZDryValue(waterLevel, waveHeight)
                               };
            }
            // A caller-supplied settings object with a NaN dry level is changed in place, so the
            // caller sees the computed value afterwards.
            if (double.IsNaN(settings.ZDryPoints))
            {
                settings.ZDryPoints = GetZDryValue(waterLevel, waveHeight);
            }
            return ExtendSeaward(OptimizeGrid(LowerSeawardBoundary(transect, settings), waterLevel, peakPeriod, waveHeight, settings));
        }

        /// <summary>
        /// Adds three points seaward of XMinimal at the spacing of the first two points and at the
        /// first point's level; e.g. x 0 and 4 with z −12 add x −4, −8 and −12, all at z −12.
        /// </summary>
        public static ITransect ExtendSeaward(ITransect transect)
        {
            var result = new Transect(transect);

            var dx = transect.XCoordinates.ElementAt(1) - transect.XCoordinates.First();
            var z = transect.ZCoordinates.First();
            var lastPoint = transect.XMinimal;
            result.AddCoordinateRange(new[] { lastPoint - dx, lastPoint - 2 * dx, lastPoint - 3 * dx }, new[] { z, z, z }, true);

            return result;
        }

        public static ITransect OptimizeGrid(ITransect transect, double waterLevel, double peakPeriod, double waveHeight, GridOptimizationSettings settings = null)
        {
            if (settings == null)
            {
                settings = new GridOptimizationSettings
                               {
                                   ZDryPoints = GetZDryValue(waterLevel, waveHeight)
                               };
            }
            // Resampling starts at the seaward end with the original first level.
            var xout = transect.XMinimal;
            var xList = new List<double> { transect.XMinimal };
            var zList = new List<double> { transect.ZCoordinates.First() };
            // Equal minimum and maximum spacing selects a uniform grid; otherwise the spacing
            // varies with depth.
            if (Math.Abs(settings.DxMinimal - settings.DxMaximum) < 1e-8)
            {
                //constant grid
                var dx = settings.DxMinimal;
                // Steps until x reaches or passes XMaximal, e.g. XMaximal 10 and dx 3 give 0, 3,
                // 6, 9, 12.
                while (xout < transect.XMaximal)
                {
                    xout += dx;
                    xList.Add(xout);
                    zList.Add(transect.InterpolateZ(xout));
                }

                // A last point beyond XMaximal is dropped, so the example ends at 9; a point
                // landing exactly on XMaximal is kept.
                return xout <= transect.XMaximal
                           ? new Transect(xList, zList)
                           : new Transect(xList.Take(xList.Count - 1), zList.Take(zList.Count - 1));
            }
            else
            {
                if (double.IsNaN(settings.ZDryPoints))
                {
                    settings.ZDryPoints = GetZDryValue(waterLevel, waveHeight);
                }
                //spring transect
                var transectDepth = new Transect(transect.XCoordinates, transect.ZCoordinates.Select(zin => Math.Max(waterLevel - zin, 0.01)));

                // Depths are water level minus bed level, floored at 0.01 so dry points keep a
                // small positive depth for the square root below; stepping starts from the depth
                // at the first point.
                var depth = transectDepth.ZCoordinates.First();
                // Wave number for the peak angular frequency 2π/T at the largest depth in the
                // profile.
                var dispersion = Dispersion(2 * Math.PI / peakPeriod, transectDepth.ZMaximal, settings.Gravitation);
                // 2π/k is the wavelength; the hydrostatic case doubles it.
                var waveLengthInverse = settings.NonHydrosatic ? 2 * Math.PI / dispersion : 4 * Math.PI / dispersion;

                // Wavelength divided by points per wavelength, never above DxMaximum; it serves as
                // an upper bound on dx in the loop.
                var minimalDxBasedOnWaveLength = Math.Min(waveLengthInverse / settings.PointsPerWaveLength, settings.DxMaximum);

                var xout2 = transectDepth.XMaximal;
                var previousDx = double.NaN;
                var zout = transect.ZCoordinates.First();
                while (xout < xout2)
                {
                    // The lower bound switches to the dry-point spacing when the previous point's
                    // level lies above the dry-point level.
                    var minimalDx = (zout > settings.ZDryPoints) ? settings.DxDryPoints : settings.DxMinimal;
                    // Spacing from the shallow-water wave speed √(g·h) times the reference time
                    // step over the Courant number, then capped at DepthFactor times depth and
                    // raised to the minimum spacing.
                    var dx = Math.Sqrt(settings.Gravitation * depth) * settings.DtReference / settings.CourantNumber;
                    dx = Math.Min(dx, settings.DepthFactor * depth);
                    dx = Math.Max(dx, minimalDx);

                    // The wavelength cap only applies when it exceeds the minimum spacing, so the
                    // minimum wins when they conflict.
                    if (minimalDxBasedOnWaveLength > minimalDx)
                    {
                        dx = Math.Min(dx, minimalDxBasedOnWaveLength);
                    }
                    // From the second step on, dx may grow or shrink by at most MaximumFactor
                    // against the previous step; e.g. previous 2 and factor 1.1 keep dx within
                    // about 1.82 to 2.2, and being applied last this overrides the earlier bounds.
                    if (!double.IsNaN(previousDx))
                    {
                        if (dx >= settings.MaximumFactor * previousDx)
                        {
                            dx = settings.MaximumFactor * previousDx;
                        }
                        if (dx <= 1 / settings.MaximumFactor * previousDx)
                        {
                            dx = 1 / settings.MaximumFactor * previousDx;
                        }
                    }

                    xList.Add(xList.Last() + dx);
                    // Level and depth are read at x clamped to the landward end, so the
                    // overshooting final step does not interpolate past it.
                    var limitedXPosition = Math.Min(xList.Last(), xout2);
                    zList.Add(transect.InterpolateZ(limitedXPosition));

                    depth = transectDepth.InterpolateZ(limitedXPosition);
                    xout = xList.Last();
                    zout = zList.Last();
                    previousDx = dx;
                }

                // As with the uniform grid, a final point beyond XMaximal is removed.
                return xout <= transect.XMaximal
                           ? new Transect(xList, zList)
                           : new Transect(xList.Take(xList.Count - 1), zList.Take(zList.Count - 1));
            }
        }

        /// <summary>
        /// Solves ω²h/g = kh·tanh(kh) for the wave number k: an explicit estimate of kh is refined
        /// twice, each step solving the quadratic a·dx² + b·dx + c = 0 from the second-order
        /// expansion of x·tanh(x) − ω²h/g.
        /// </summary>
        public static double Dispersion(double w, double depth, double gravity)
        {
            var dd0 = Math.Pow(w, 2) * depth / gravity;
            var x = dd0 / (Math.Pow(1 - Math.Exp(-Math.Pow(dd0, 1.25)), 0.4));
            const int n = 2;
            for (var i = 0; i < n; i++)
            {
                var tanhx = Math.Tanh(x);
                var tanhx2 = 1 - Math.Pow(tanhx, 2);
                var a = (1 - x * tanhx) * tanhx2;
                var b = (tanhx + x * tanhx2);
                var c = x * tanhx - dd0;
                var dx = (-b + Math.Sqrt(Math.Pow(b, 2) - 4 * a * c)) / (2 * a);
                // When a·c is tiny compared with b², the quadratic is nearly linear and the Newton
                // step −c/b replaces it.
                if (Math.Abs(a * c) < 1e-8 * Math.Pow(b, 2))
                {
                    dx = -c / b;
                }
                x = x + dx;
            }

            // Dividing kh by depth gives k with the sign of ω; zero depth makes the estimate 0/0,
            // and that NaN is returned as 0.
            var result = Math.Sign(w) * x / depth;
            if (double.IsNaN(result))
            {
                result = 0.0;
            }
            return result;
        }

        /// <summary>
        /// If the first point lies above ZMinimal, a point at ZMinimal is added seaward on a 1:10
        /// slope; e.g. first level −4 and ZMinimal −10 give a point 60 units seaward of XMinimal.
        /// </summary>
        public static ITransect LowerSeawardBoundary(ITransect transect, GridOptimizationSettings settings)
        {
            var result = new Transect(transect);

            var zMin = transect.ZCoordinates.First();
            if (zMin > settings.ZMinimal)
            {
                result.AddCoordinate(transect.XMinimal - (zMin - settings.ZMinimal) * 10, settings.ZMinimal);
            }

            return result;
        }

        private static double GetZDryValue(double waterLevel, double waveHeight)
        {
            return waterLevel + 2 * waveHeight;
        }
    }
}
