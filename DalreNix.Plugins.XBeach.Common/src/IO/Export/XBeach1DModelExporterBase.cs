/*
 * Exports a model of type T by writing its parameter file into a target folder and then copying
 * every file from the XBeach folder beside the model assembly into that same folder. Export
 * resolves the target from the path, checks the item and the path, and lets a subclass adjust the
 * model in PrepareModel. Exceptions from either stage are logged and turn the result into false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using ObraZo.Shell.Core;
using ObraZo.Utils.Data;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Properties;
using log4net;

namespace DalreNix.Plugins.XBeach.Common.IO.Export
{
    /// <summary>
    /// Exports a configured XBeach-model (1D version) to files on disk.
    /// </summary>
    /// <typeparam name="T">
    ///     The type of the XBeach-model to export. It has to derive from 
    ///     <see cref="XBeach1DModelBase" />.
    /// </typeparam>
    public abstract class XBeach1DModelExporterBase<T> : IFileExporter where T : XBeach1DModelBase
    {
        protected abstract ILog Log { get; }

        public abstract string Name { get; }
        public abstract string FileFilter { get; }
        public abstract Bitmap Icon { get; }
       
        // predefined while creating export

        public string ExportPath { get; set; }
        public virtual string Category { get { return "XBeach"; } }
        /// <summary>
        /// Always true; the type check happens later, in Export through CheckParameters.
        /// </summary>
        public bool CanExportFor(object item) { return true; }

        public IEnumerable<Type> SourceTypes()
        {
            yield return typeof (T);
        }

        public bool Export(object item, string path)
        {
            bool result = true;

            // A non-empty path replaces ExportPath; otherwise the previously set ExportPath is
            // used.
            if (!string.IsNullOrEmpty(path))
            {
                ExportPath = path;
            }

            var fileName = Path.GetFileName(ExportPath);
            string targetPath = fileName != null && fileName.EndsWith(".txt") ? Path.GetDirectoryName(ExportPath) : ExportPath;
            if (!CheckParameters(item, ExportPath, targetPath)) return false;

            T model = item as T;

            if (model == null) return false;

            var oldValue = model.OverWriteModelSetup;
            try
            {
                // OverWriteModelSetup is forced on only while writing and restored in finally, so
                // the model's own setting survives a failed export.
                model.OverWriteModelSetup = true;
                PrepareModel(model);
                model.WriteParamsTxt(targetPath);
            }
            catch (Exception exception)
            {
                result = false;
                Log.ErrorFormat(Resources.XBeach1DModelExporterBase_Export_An_error_occurred_while_exporting_the_data_0, exception.Message);                
            }
            finally
            {
                model.OverWriteModelSetup = oldValue;
            }

            try
            {
                // Binaries are copied even when writing the parameters failed; a failure in either
                // stage makes the result false.
                CopyBinaries(targetPath);
            }
            catch (Exception exception)
            {
                result = false;
                Log.ErrorFormat(Resources.XBeach1DModelExporterBase_Export_An_error_occurred_while_exporting_the_data_0, exception.Message);
            }

            return result;
        }

        protected virtual void PrepareModel(T model){ }

        private void CopyBinaries(string targetPath)
        {
            var xBeachPath = "";
            // Files come from an XBeach folder next to the assembly that defines
            // XBeach1DModelBase; files already in the target are overwritten.
            var assembly = Assembly.GetAssembly(typeof(XBeach1DModelBase));
            if (assembly != null)
                xBeachPath = Path.Combine(Path.GetDirectoryName(assembly.Location), "XBeach");

            if (string.IsNullOrEmpty(xBeachPath)) 
                return;

            var files = Directory.GetFiles(xBeachPath);
            foreach (var file in files) 
                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), true);
        }

        private bool CheckParameters(object item, string path, string exportPath)
        {
            if (item == null)
            {
                Log.Error(Resources.XBeachExporterBase_CheckParameters_Item_is_not_set);
                return false;
            }

            // Accepts T itself or any type derived from it.
            if (SourceTypes().FirstOrDefault(sourceType => sourceType == item.GetType() || sourceType.IsInstanceOfType(item)) == null)
            {
                Log.Error(Resources.XBeachExporterBase_CheckParameters_Item_is_of_the_wrong_type);
                return false;
            }

            // exportPath receives the resolved target folder; both are null when no path was given
            // and ExportPath was never set.
            if (path == null || exportPath == null)
            {
                Log.Error(Resources.XBeachExporterBase_CheckParameters_Path_is_not_set);
                return false;
            }

            return true;
        }
    }
}
