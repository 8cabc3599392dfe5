/*
 * Imports a file of time and water-level pairs into a tide boundary condition. The target is
 * either a condition itself or a 1D model, whose Tide property is used instead. ImportItem has
 * TideBoundaryReader.Read parse the file and then clears the condition. It then writes the times
 * into the first argument and the levels into the first component, and switches the condition away
 * from a constant water level. If the file yields no valid pairs, the condition is left cleared
 * and its constant-level setting is not changed.
 */
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core;
using ObraZo.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.Models;

namespace DalreNix.Plugins.XBeach.Common.IO.Import
{

    public class TideBoundaryImporter : IFileImporter
    {
        public string Name
        {
            get
            {
                return Properties.Resources.TideBoundaryImporter_Name_Tide_boundary;
            }
        }

        public string Category
        {
            get
            {
                return Properties.Resources.TideBoundaryImporter_Category_Morphology;
            }
        }

        public Bitmap Image { get; private set; }

        public IEnumerable<Type> SupportedItemTypes
        {
            get
            {
                // Both types are offered because ImportItem accepts either one and resolves it to
                // the condition it fills.
                yield return typeof(XBeach1DModelBase);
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

        /// <summary>
        /// Any object passes here; an unsuitable target is only rejected inside ImportItem, by an
        /// exception.
        /// </summary>
        public bool CanImportOn(object targetObject)
        {
            return true;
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
                return Properties.Resources.TideBoundaryImporter_FileFilter_Tide_boundary_csv_csv_All_files;
            }
        }

        public string TargetDataDirectory { get; set; }

        public bool ShouldCancel { get; set; }

        public ImportProgressChangedDelegate ProgressChanged { get; set; }

        public object ImportItem(string path, object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // A condition passed in directly wins; otherwise the model's Tide is used, and if that
            // is null the exception below is thrown.
            XBeachTideBoundaryCondition tideCondition = null;
            var xBeachtideCondition = target as XBeachTideBoundaryCondition;
            if (xBeachtideCondition != null)
            {
                tideCondition = xBeachtideCondition;
            }
            else
            {
                var model = target as XBeach1DModelBase;
                if (model != null)
                {
                    tideCondition = model.Tide;
                }
            }

            if (tideCondition == null)
            {
                throw new InvalidOperationException(string.Format(Properties.Resources.TideBoundaryImporter_ImportItem_Target_item_must_be_set_to_0_or_a_profile,
                            typeof(XBeachTideBoundaryCondition).Name));
            }

            // Reading comes before Clear, so a file that cannot be opened, or is completely empty,
            // throws and leaves the existing tide data in place.
            var data = TideBoundaryReader.Read(path).ToArray();

            // Clearing happens even when no valid line was found, so a file holding only comments
            // or unreadable lines leaves the condition empty.
            tideCondition.Clear();
            if (!data.Any())
            {
                return target;
            }

            // Both arrays come from the same pairs in file order and so have equal length, e.g.
            // lines "0;1.2" and "3600;1.5" give times {0, 3600} and levels {1.2, 1.5}.
            tideCondition.Arguments[0].SetValues(data.Select(t => t.First).ToArray());
            tideCondition.Components[0].SetValues(data.Select(t => t.Second).ToArray());
            tideCondition.UseConstantWaterLevel = false;
            return target;
        }
    }
}
