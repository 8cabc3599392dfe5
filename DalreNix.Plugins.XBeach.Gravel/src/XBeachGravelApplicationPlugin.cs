/*
 * Mono.Addins finds this class through its Extension attribute as an IPlugin, and the shell then
 * asks it for model infos, importers, exporters and persistent assemblies. Each Get method is an
 * iterator that yields one item, created anew on every enumeration.
 */
using System.Collections.Generic;
using System.Reflection;
using ObraZo.Shell.Core;
using DalreNix.Plugins.XBeach.Gravel.IO.Export;
using DalreNix.Plugins.XBeach.Gravel.IO.Import;
using DalreNix.Plugins.XBeach.Gravel.Models;
using Mono.Addins;

namespace DalreNix.Plugins.XBeach.Gravel
{
    /// <summary>
    /// Registers the XBeach-G model: its template, the measured profile importer, the model setup
    /// exporter, and this assembly among those whose classes are saved with a project.
    /// </summary>
    [Extension(typeof (IPlugin))]
    public class XBeachGravelApplicationPlugin : ApplicationPlugin
    {
        public override string Name
        {
            get { return "XBeach-G"; }
        }

        public override string DisplayName
        {
            get { return "XBeach-G"; }
        }

        public override string Description
        {
            get { return "Models the profile of a gravel beach with XBeach-G"; }
        }

        public override string Version
        {
            // The version is reported as this fixed string, not read from the assembly.
            get { return "1.2.0.0"; }
        }

        public override IEnumerable<ModelInfo> GetModelInfos()
        {
            // CreateModel is a factory; each call returns a new model with this name.
            yield return new ModelInfo
            {
                Name = "XBeach-G 1D model",
                Category = "XBeach",
                CreateModel = () => new XBeachGravel1DModel { Name = "XBeach-G 1D model" }
            };
        }

        public override IEnumerable<IFileImporter> GetFileImporters()
        {
            yield return new MeasuredProfileImporter();
        }

        public override IEnumerable<IFileExporter> GetFileExporters()
        {
            yield return new XBeachGravel1DModelExporter();
        }

        public override IEnumerable<Assembly> GetPersistentAssemblies()
        {
            // This plugin's own assembly is listed so that its classes can be saved with a project
            // and loaded again.
            yield return GetType().Assembly;
        }
    }
}
