/*
 * Runs the shared export flow for XBeach exporters. Export validates the item and path, resolves a
 * model by cast or through ConvertToSource, and asks the subclass whether output is present. It
 * then opens the target file and lets the subclass write to it. Failures at these steps are logged
 * and turned into a false result, and the writer is closed whether writing succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Properties;
using log4net;
using ObraZo.Shell.Core;
using IFileExporter = ObraZo.Shell.Core.IFileExporter;

namespace DalreNix.Plugins.XBeach.Common.IO.Export
{
	public abstract class XBeachFileExporterBase : IXBeachFileExporter<XBeach1DModelBase>, IFileExporter
	{
		protected static readonly ILog Log = LogManager.GetLogger(typeof (XBeachFileExporterBase));

		public abstract string Name { get; }
		public abstract string FileFilter { get; }
		public abstract Bitmap Icon { get; }
		protected abstract string CheckDataSourceIsAvailable(XBeach1DModelBase model);
		protected abstract void ExportItem(XBeach1DModelBase model, StreamWriter streamWriter);

		public bool CanExportFor(object item)
		{
			return true;
		}

		/// <summary>
		/// XBeach1DModelBase is always accepted, and any types assigned to SourceTypesToAdd are
		/// accepted after it.
		/// </summary>
		public IEnumerable<Type> SourceTypes()
		{
			yield return typeof (XBeach1DModelBase);
			if (SourceTypesToAdd != null)
			{
				foreach (var source in SourceTypesToAdd)
				{
					yield return source;
				}
			}
		}

		/// <summary>
		/// Only the setter is public; the types are read through SourceTypes.
		/// </summary>
		public IEnumerable<Type> SourceTypesToAdd { private get; set; }
		public Func<object, XBeach1DModelBase> ConvertToSource { get; set; }

		public bool Export(object item, string path)
		{
			if (!CheckParameters(item, path))
			{
				return false;
			}

			var model = item as XBeach1DModelBase;
			// When ConvertToSource is set it replaces the cast, even for an item that is already a
			// model, and a null result ends the export.
			if (ConvertToSource != null)
			{
				model = ConvertToSource(item);
			}

			if (model == null)
			{
				return false;
			}

			var errorMessage = CheckDataSourceIsAvailable(model);
			if (!string.IsNullOrEmpty(errorMessage))
			{
				Log.Error(errorMessage);
				return false;
			}
			// The file is created or overwritten before any data is written. If ExportItem fails
			// partway, the file keeps whatever was written before the exception.
			var streamWriter = CreateExportFile(path);
			if (streamWriter == null)
			{
				return false;
			}
			var succes = true;
			try
			{
				ExportItem(model, streamWriter);
			}
			catch (Exception ex)
			{
				succes = false;
				Log.ErrorFormat("An error occurred while exporting the data ({0})", ex.Message);
			}
			finally
			{
				// Closing in finally flushes the output and releases the file handle on both
				// success and failure.
				streamWriter.Close();
			}
			return succes;
		}

		public virtual string Category
		{
			get { return "XBeach"; }
		}

		private static StreamWriter CreateExportFile(string path)
		{
			try
			{
				return new StreamWriter(path, false);
			}
			catch (Exception ex)
			{
				Log.Error(String.Format(Resources.XBeachFileExporterBase_CreateExportFile_A_file_with_the_path_0_can_not_be_created_1, path, ex.Message));
				return null;
			}
		}

		private bool CheckParameters(object item, string path)
		{
			if (item == null)
			{
				Log.Error(Resources.XBeachExporterBase_CheckParameters_Item_is_not_set);
				return false;
			}
			// An item passes if it is an instance of any accepted source type, which includes
			// subclasses and implementers.
			if (SourceTypes().FirstOrDefault(sourceType => sourceType == item.GetType() || sourceType.IsInstanceOfType(item)) == null)
			{
				Log.Error(Resources.XBeachExporterBase_CheckParameters_Item_is_of_the_wrong_type);
				return false;
			}
			if (path == null)
			{
				Log.Error(Resources.XBeachExporterBase_CheckParameters_Path_is_not_set);
				return false;
			}
			return true;
		}
	}
}
