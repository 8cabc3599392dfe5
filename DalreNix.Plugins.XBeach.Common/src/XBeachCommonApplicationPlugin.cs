/*
 * Plugin that registers the XBeach common importers and persistent assemblies, and deletes
 * leftover XBeach output after every project save. Activate hooks the save event and Deactivate
 * unhooks it. On each save, the output directory expected for each XBeach 1D model in the project
 * is worked out from its name. Directories in the project data folder that hold XBeach files but
 * match no model are removed. In directories that do match, an output file the model does not
 * point to is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ObraZo.Shell.Core;
using ObraZo.Utils.Data;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.XBeach.Common.IO.Import;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Properties;
using Mono.Addins;

namespace DalreNix.Plugins.XBeach.Common
{
    [Extension(typeof (IPlugin))]
    public class XBeachCommonApplicationPlugin : ApplicationPlugin
    {
        /// <summary>
        /// When true, only this plugin's own assembly is reported as persistent.
        /// </summary>
        public bool SkipExistingPersistantAssemblies;
        public override string Name
        {
            get { return Resources.XBeachCommonApplicationPlugin_Name_XBeach_Common; }
        }

        public override string DisplayName
        {
            get { return Resources.XBeachCommonApplicationPlugin_Name_XBeach_Common; }
        }

        public override string Description
        {
            get { return Resources.XBeachCommonApplicationPlugin_Description_Provides_common_XBeach_functionalities_to_multiple_other_plugins; }
        }

        public override string Version
        {
            get { return "1.2.0.0"; }
        }

        public override IEnumerable<Assembly> GetPersistentAssemblies()
        {
            yield return GetType().Assembly;
            if (!SkipExistingPersistantAssemblies)
            {
                // The trailing comma matches the MorphAn assembly's exact simple name, not names
                // that merely start with it. The Transect assembly is only added here when no
                // plugin from that assembly is loaded, or there is no application.
                if ((Application == null)
                    || Application.Plugins.All(p => !p.GetType().Assembly.FullName.StartsWith("DalreNix.Plugins.MorphAn,")))
                {
                    yield return typeof (Transect).Assembly;
                }
            }
        }

        public override IEnumerable<IFileImporter> GetFileImporters()
        {
            yield return new TideBoundaryImporter();
            yield return new XBeach1DModelBaseOutputImporter();
        }

        public override void Activate()
        {
            base.Activate();
            // Activate and Deactivate must be called in pairs, because each extra Activate adds
            // another subscription.
            Application.ProjectSaved += CleanUpOrphanedXBeach1DModels;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Application.ProjectSaved -= CleanUpOrphanedXBeach1DModels;
        }

        private void CleanUpOrphanedXBeach1DModels(Project obj)
        {
            // Without a project or data directory, there is no folder to clean.
            if (Application.Project == null || string.IsNullOrEmpty(Application.ProjectDataDirectory))
            {
                return;
            }

            var allXBeachModels = Application.GetAllModelsInProject().OfType<XBeach1DModelBase>().ToArray();

            // Keys are expected output paths, so model "Dune A" maps to "<data
            // dir>/Dune_A_output". Names such as "a b" and "a_b" give the same key and end up in
            // one group; that key then belongs to the first model named like the group's first
            // name.
            var allModelNames = allXBeachModels
                .Select(m => m.Name)
                .Distinct()
                .GroupBy(name => Path.Combine(Application.ProjectDataDirectory, name.Replace(' ', '_') + "_output"))
                .ToDictionary(g => g.Key,
                              g => allXBeachModels.FirstOrDefault(m => m.Name == g.First()));

            // With no XBeach models at all, nothing is deleted, not even orphaned directories.
            if (!allModelNames.Any())
            {
                return;
            }

            // Only top-level files are checked, and a directory qualifies if it holds xboutput.nc
            // or params.txt. Keys are matched as exact strings, including case.
            foreach (var directory in Directory.GetDirectories(Application.ProjectDataDirectory)
                .Where(d => Directory.GetFiles(d).Any(f => f == Path.Combine(d, "xboutput.nc") || f == Path.Combine(d, "params.txt"))))
            {
                if (allModelNames.ContainsKey(directory))
                {
                    var expectedOutputNetCdfPath =  Path.Combine(directory, "xboutput.nc");
                    // The output file is kept only when the model's store points at exactly this
                    // path.
                    if ((allModelNames[directory].XBeachOutputNetCdfStore == null || allModelNames[directory].XBeachOutputNetCdfStore.Path != expectedOutputNetCdfPath) && File.Exists(expectedOutputNetCdfPath))
                    {
                        File.Delete(expectedOutputNetCdfPath);
                    }
                }
                else
                {
                    // The recursive delete removes everything inside the directory, not only the
                    // XBeach files.
                    Directory.Delete(directory, true);
                }
            }
        }
    }
}
