using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// A plugin of the application: it offers model templates, importers and exporters, and names
    /// the assemblies whose classes are saved with a project.
    /// </summary>
    public abstract class ApplicationPlugin : IPlugin
    {
        public abstract string Name { get; }

        public abstract string DisplayName { get; }

        public abstract string Description { get; }

        public abstract string Version { get; }

        public virtual IApplication Application { get; set; }

        public virtual IEnumerable<ModelInfo> GetModelInfos()
        {
            return Enumerable.Empty<ModelInfo>();
        }

        public virtual IEnumerable<IFileImporter> GetFileImporters()
        {
            return Enumerable.Empty<IFileImporter>();
        }

        public virtual IEnumerable<IFileExporter> GetFileExporters()
        {
            return Enumerable.Empty<IFileExporter>();
        }

        public virtual IEnumerable<Assembly> GetPersistentAssemblies()
        {
            return Enumerable.Empty<Assembly>();
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }
    }
}
