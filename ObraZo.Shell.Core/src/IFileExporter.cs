using System;
using System.Collections.Generic;
using System.Drawing;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// Writes an item to a file or folder.
    /// </summary>
    public interface IFileExporter
    {
        string Name { get; }

        string Category { get; }

        string FileFilter { get; }

        Bitmap Icon { get; }

        IEnumerable<Type> SourceTypes();

        bool CanExportFor(object item);

        bool Export(object item, string path);
    }
}
