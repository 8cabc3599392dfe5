/*
 * Shared export pipeline for XBeach gravel output items. Export validates the arguments, resolves
 * the owning XBeachGravel1DModel and asks the subclass whether that model's output can be
 * exported. It then opens the target file and lets the subclass write it. Failures are logged and
 * reported as false instead of being thrown. Subclasses supply the name, file filter, icon,
 * accepted types, validation message and writing step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ObraZo.Shell.Core;
using log4net;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Export
{
    public abstract class XBeachFileExporterBase<TResult> : IFileExporter
        where TResult : IProjectItemOwned, new()
    {
        /// <summary>
        /// Because this field is static in a generic class, each TResult gets its own logger, named
        /// after that closed type.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(typeof(XBeachFileExporterBase<TResult>));

        public abstract string Name { get; }

        public abstract string FileFilter { get; }

        public abstract Bitmap Icon { get; }

        protected abstract string CheckDataSourceIsAvailable(XBeachGravel1DModel model);

        protected abstract void ExportItem(XBeachGravel1DModel model, StreamWriter streamWriter);

        public abstract IEnumerable<Type> SourceTypes();

        /// <summary>
        /// Validation runs before the file is opened, so a rejected model leaves an existing file
        /// untouched. A failure inside ExportItem happens after the file has been overwritten and
        /// leaves whatever was written so far. The writer is closed on both paths.
        /// </summary>
        public bool Export(object item, string path)
        {
            if (!CheckParameters(item, path)) return false;

            var result = (TResult) item;
            if (result == null) return false;

            var model = result.Owner as XBeachGravel1DModel;
            if (model == null) return false;

            var error = CheckDataSourceIsAvailable(model);
            if (!string.IsNullOrEmpty(error))
            {
                Log.Error(error);
                return false;
            }

            var streamWriter = CreateExportFile(path);
            if (streamWriter == null) return false;

            var success = true;
            try
            {
                ExportItem(model, streamWriter);
            }
            catch (Exception e)
            {
                success = false;
                Log.ErrorFormat("An error occurred while exporting the data ({0})", e.Message);
            }
            finally
            {
                streamWriter.Close();
            }

            return success;
        }

        private static StreamWriter CreateExportFile(string path)
        {
            try
            {
                // Passing false overwrites an existing file instead of appending to it.
                return new StreamWriter(path, false);
            }
            catch (Exception e)
            {
                Log.Error(string.Format("A file with the path '{0}' can not be created ({1})", path, e.Message));
                return null;
            }
        }

        private bool CheckParameters(object item, string path)
        {
            if (item == null)
            {
                Log.Error("Item is not set");
                return false;
            }

            // An item passes when its type is one of the source types or derives from one.
            if (SourceTypes().FirstOrDefault(sourceType => sourceType == item.GetType()
                                                           || sourceType.IsInstanceOfType(item)) == null)
            {
                Log.Error("Item is of the wrong type");
                return false;
            }

            if (path == null)
            {
                Log.Error("Path is not set");
                return false;
            }

            return true;
        }
    }
}
