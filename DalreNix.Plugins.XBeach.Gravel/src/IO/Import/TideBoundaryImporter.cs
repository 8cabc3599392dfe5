/*
 * Fills a tide boundary condition from a semicolon-separated file. ImportItem accepts only an
 * XBeachTideBoundaryCondition as target and lets TideBoundaryReader parse (time, water level)
 * pairs. It then clears the existing series. When pairs were found, it stores the times as the
 * first argument and the water levels as the first component, then switches the condition away
 * from a constant water level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObraZo.Shell.Core;
using ObraZo.Utils.Data;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Gravel.Properties;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Import
{
    public class TideBoundaryImporter : IFileImporter
    {
        public string Name
        {
            get
            {
                return "Tide boundary";
            }
        }

        public string Category
        {
            get
            {
                return "Morphology";
            }
        }

        public Bitmap Image
        {
            get;
            private set;
        }

        public IEnumerable<Type> SupportedItemTypes
        {
            get
            {
                yield return typeof(XBeachTideBoundaryCondition);
            }
        }

        public bool OpenViewAfterImport
        {
            get
            {
                return false;
            }
        }

        public bool CanImportOnRootLevel
        {
            get
            {
                return false;
            }
        }

        public string FileFilter
        {
            get
            {
                return "Tide boundary (*.csv)|*.csv|All files (*.*)|*.*";
            }
        }

        public string TargetDataDirectory
        {
            get; set;
        }

        public bool ShouldCancel
        {
            get; set;
        }

        public ImportProgressChangedDelegate ProgressChanged
        {
            get; set;
        }

        /// <summary>
        /// A null target raises ArgumentNullException and any other type raises
        /// InvalidOperationException; every successful path returns the same target object.
        /// </summary>
        public object ImportItem(string path, object target)
        {
            if (target == null) throw new ArgumentNullException("target");
            var tide = target as XBeachTideBoundaryCondition;
            XBeachTideBoundaryCondition tideBoundary;
            if (tide != null)
            {
                tideBoundary = tide;
            }
            else
            {
                throw new InvalidOperationException(string.Format("Target item must be set to {0} or a profile.", typeof(XBeachTideBoundaryCondition).Name));
            }

            // Materialised once so the emptiness check and both projections below work on the same
            // array.
            var tides = TideBoundaryReader.Read(path).ToArray();
            // Clearing happens before the emptiness check, so a file with no valid lines leaves
            // the condition empty with UseConstantWaterLevel untouched.
            tideBoundary.Clear();
            
            if (!tides.Any())
            {
                return target;
            }

            // Times and levels are stored in file order, the order the reader keeps, and stay
            // index-aligned because both come from the same array.
            tideBoundary.Arguments[0].SetValues(tides.Select(t => t.First).ToArray ());                                                                                                                                   
            tideBoundary.Components[0].SetValues(tides.Select(t => t.Second).ToArray());
            tideBoundary.UseConstantWaterLevel = false;
            return target;
        }
    }
}
