/*
 * Loads a finished XBeach NetCDF output file into a saved XBeach-G model. ImportItem validates the
 * target, the working directory and the file, and checks that the file opens as an output store.
 * It then copies the file into the model's working directory as xboutput.nc and opens a second
 * store on that copy. From the copy it takes the global zb function and reads its values at the
 * first time step along globalx. Those values become the model's bathymetry transect before the
 * store is attached, and every failed check throws before the model is touched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Shell.Core;
using ObraZo.Utils.Data;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Api.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;
using DalreNix.Plugins.XBeach.Gravel.Properties;
using log4net;
using Transect = DalreNix.Plugins.MorphAn.Domain.Transect;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Import
{
    public class XBeachGravel1DModelOutputImporter : IFileImporter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(XBeachGravel1DModelOutputImporter));

        public string Name
        {
            get
            {
                return "XBeach-G model output";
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
                yield return typeof(XBeachGravel1DModel);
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
                return "XBeach output (xboutput.nc)|xboutput.nc|NetCDF files (*.nc)|*.nc";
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
        /// Checks run in this order: null target, wrong target type, unsaved model, missing file,
        /// unreadable store.
        /// </summary>
        public object ImportItem(string path, object target = null)
        {
            if (target == null) throw new ArgumentNullException("target");
            var model = target as XBeachGravel1DModel;
            if (model == null)
            {
                throw new InvalidOperationException("Target item must be set to an XBeach-G model");
            }

            if (string.IsNullOrEmpty(model.ExplicitWorkingDirectory))
            {
                throw new InvalidOperationException("Trying to import results to a model that was not saved first. Please save the model first before importing results.");
            }

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Unable to find the specified file", path);
            }

            // This store on the source file is used only for validation; the model keeps the one
            // opened on the copy.
            var nestedNetCdfOutputFunctionStore = new XBeachNetCdfOutputFunctionStore(path);
            if (!nestedNetCdfOutputFunctionStore.IsValidStore(true))
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            var destinationFile = Path.Combine(model.ExplicitWorkingDirectory, "xboutput.nc");
            // Overwrites any earlier xboutput.nc; the copy is made before the zb checks below, so
            // a file failing them has already been copied although the model is left unchanged.
            File.Copy(path, destinationFile, true);

            var newNestedNetCdfOutputFunctionStore = new XBeachNetCdfOutputFunctionStore(destinationFile);

            // Only a zb function whose IsGlobalOutput attribute is exactly the string "true" is
            // accepted.
            var zbFunction =
                newNestedNetCdfOutputFunctionStore.Functions.FirstOrDefault(
                    f => f.Name == "zb" && f.Attributes.ContainsKey("IsGlobalOutput") && f.Attributes["IsGlobalOutput"] == "true");
            if (zbFunction == null)
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            var xVariable = zbFunction.Arguments.FirstOrDefault(a => a.Name == "globalx");
            var timeVariable = zbFunction.Arguments.FirstOrDefault(a => a.Name == "Time");

            if (xVariable == null || timeVariable == null)
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");
            }

            var xCoordinates = xVariable.GetValues<double>().ToArray();
            // Filtering on the first Time value gives the bed level at the start of the run; an
            // empty Time axis makes First throw.
            var zValues = zbFunction.GetValues<double>(
                new VariableValueFilter<DateTime>(timeVariable, timeVariable.GetValues<DateTime>().First())).ToArray();

            // The transect needs one z per x, e.g. 200 globalx points need 200 zb values at that
            // time.
            if (xCoordinates.Length != zValues.Length)
            {
                throw new InvalidOperationException("Unable to read the specified file as a valid xbeach output file");       
            }

            // Bathymetry and the store are assigned only after every check has passed.
            model.Bathymetry = new Transect(xCoordinates, zValues);
            model.XBeachOutputNetCdfStore = newNestedNetCdfOutputFunctionStore;

            return target;
        }
    }
}
