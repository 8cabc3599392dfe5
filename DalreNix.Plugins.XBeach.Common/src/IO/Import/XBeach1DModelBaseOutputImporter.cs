/*
 * Loads an XBeach NetCDF output file into a 1D model that has a working directory. ImportItem
 * checks the target and the file, then copies the file as "xboutput.nc" into the model's working
 * directory. It opens the copy as a function store and finds the global "zb" bed-level function,
 * which must have "globalx" and "Time" arguments. The bed levels at the first time step, paired
 * with globalx, become the model's new bathymetry. The store is then attached as the model's
 * output. Checks that fail after the copy still leave the copied file in the working directory.
 */
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Common.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace DalreNix.Plugins.XBeach.Common.IO.Import
{
    public class XBeach1DModelBaseOutputImporter : IFileImporter
    {
        private static ILog log = LogManager.GetLogger(typeof(XBeach1DModelBaseOutputImporter));

        public string Name
        {
            get
            {
                return "XBeach 1D model output";
            }
        }

        public string Category
        {
            get
            {
                return "Morphology";
            }
        }

        public Bitmap Image { get; private set; }

        public IEnumerable<Type> SupportedItemTypes
        {
            get
            {
                yield return typeof(XBeach1DModelBase);
            }
        }

        public bool OpenViewAfterImport
        {
            get
            {
                return false;
            }
        }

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
                return "XBeach output (xboutput.nc)|xboutput.nc|NetCDF files (*.nc)|*.nc";
            }
        }

        public string TargetDataDirectory { get; set; }

        public bool ShouldCancel { get; set; }

        public ImportProgressChangedDelegate ProgressChanged { get; set; }

        /// <summary>
        /// Although the target defaults to null, a null target is rejected at once.
        /// </summary>
        public object ImportItem(string path, object target = null)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var xbeach1DModelBase = target as XBeach1DModelBase;
            if (xbeach1DModelBase == null)
            {
                throw new InvalidOperationException("Target item must be set to an XBeach 1D model");
            }

            // The working directory is where the output copy is placed, so a model without one
            // cannot receive results.
            if (string.IsNullOrEmpty(xbeach1DModelBase.ExplicitWorkingDirectory))
            {
                throw new InvalidOperationException("Trying to import results to a model that was not saved first. Please save the model first before importing results.");
            }

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Unable to find the specified file", path);
            }

            // This first store only validates the source file before anything is copied.
            var importStore = new XBeachNetCdfOutputFunctionStore(path);
            if (!importStore.IsValidStore(true))
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            string destXBeachModelOutputStorePath = Path.Combine(xbeach1DModelBase.ExplicitWorkingDirectory, "xboutput.nc");
            // The paths are compared as exact strings; when they match, the file is already in
            // place and no copy is made. Otherwise any existing xboutput.nc is overwritten.
            if (!path.Equals(destXBeachModelOutputStorePath))
            {
                File.Copy(path, destXBeachModelOutputStorePath, true);
            }

            // The store is opened on the copy, so the model refers to the file in its own working
            // directory rather than to the imported source.
            var functionStore = new XBeachNetCdfOutputFunctionStore(destXBeachModelOutputStorePath);
            // The attribute must be exactly the string "true" for the function to count as global
            // output.
            var bed = functionStore.Functions.FirstOrDefault(f => f.Name == "zb" && f.Attributes.ContainsKey("IsGlobalOutput") && f.Attributes["IsGlobalOutput"] == "true");
            if (bed == null)
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            var expectedXCoordinate = bed.Arguments.FirstOrDefault(a => a.Name == "globalx");
            var timeVariable = bed.Arguments.FirstOrDefault(a => a.Name == "Time");
            if (expectedXCoordinate == null || timeVariable == null)
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            double[] locationsX = expectedXCoordinate.GetValues<double>().ToArray();
            // Filtering on the first time value gives one bed level per x position, e.g. globalx
            // {0, 1, 2} with levels {-5, -4, -3} at the first time become profile points (0,-5),
            // (1,-4) and (2,-3). A file with no time values makes First throw.
            double[] locationsY = bed.GetValues<double>(new VariableValueFilter<DateTime>(timeVariable, timeVariable.GetValues<DateTime>().First())).ToArray();

            // The profile needs exactly one level for each x coordinate.
            if (locationsX.Length != locationsY.Length)
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            // The model's existing bathymetry is replaced by the imported initial profile. It comes
            // with the output, so setting it clears no output.
            var suspend = xbeach1DModelBase.SuspendClearOutputOnInputChange;
            // The previous flag is restored afterwards, so suspension covers only this one
            // assignment.
            xbeach1DModelBase.SuspendClearOutputOnInputChange = true;
            xbeach1DModelBase.Bathymetry = new Transect(locationsX, locationsY);
            xbeach1DModelBase.SuspendClearOutputOnInputChange = suspend;

            // attach netCDF store to Xbeach 1D Model
            xbeach1DModelBase.XBeachOutputNetCdfStore = functionStore;

            // The target itself is returned, now holding the new bathymetry and output store.
            return target;
        }
    }
}
