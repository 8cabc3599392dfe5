using System;
using System.Collections.Generic;
using System.Drawing;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// Reads a file into a new item or into an existing one (the target).
    /// </summary>
    public interface IFileImporter
    {
        string Name { get; }

        string Category { get; }

        Bitmap Image { get; }

        IEnumerable<Type> SupportedItemTypes { get; }

        bool CanImportOn(object targetObject);

        bool CanImportOnRootLevel { get; }

        string FileFilter { get; }

        string TargetDataDirectory { get; set; }

        bool ShouldCancel { get; set; }

        ImportProgressChangedDelegate ProgressChanged { get; set; }

        bool OpenViewAfterImport { get; }

        object ImportItem(string path, object target = null);
    }
}
