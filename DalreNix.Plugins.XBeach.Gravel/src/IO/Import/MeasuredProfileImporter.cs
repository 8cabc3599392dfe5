using System;
using System.Collections.Generic;
using System.Drawing;
using ObraZo.Shell.Core;
using DalreNix.Plugins.MorphAn.Domain.Readers;
using DalreNix.Plugins.MorphAn.Domain.Utils;
using DalreNix.Plugins.XBeach.Gravel.Models;
using log4net;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Import
{
    /// <summary>
    /// The <see cref="MeasuredProfileImporter"/> class imports measured bed levels from a file into a <see cref="ProfileDefinition"/>
    /// </summary>
    public class MeasuredProfileImporter : IFileImporter
    {
        /// <summary>
        /// One logger is shared by all instances; it receives the reader's warnings.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MeasuredProfileImporter));

        private readonly TransectCsvReader fileReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasuredProfileImporter"/> class.
        /// </summary>
        public MeasuredProfileImporter()
        {
            // Reader warnings go to the log instead of stopping the import, so a file with
            // recoverable problems still loads.
            fileReader = new TransectCsvReader
                {
                    WarningMessageHandler = warning => Log.Warn(warning)
                };
        }

        /// <summary>
        /// Name of the importer (displayed in selection list).
        /// </summary>
        public string Name
        {
            get
            {
                return "Measured Profile";
            }
        }

        /// <summary>
        /// Category of the importer (displayed in selection list)
        /// If null the plugin name, if defined, will be used.
        /// </summary>
        public string Category
        {
            get
            {
                return "Morphology";
            }
        }

        /// <summary>
        /// bitmap which is to be show in explorer, is null if no image provided.
        /// </summary>
        public Bitmap Image { get; private set; }

        /// <summary>
        /// Types of objects which can be imported by this importer.
        /// </summary>
        public IEnumerable<Type> SupportedItemTypes
        {
            get
            {
                // Only ProfileDefinition is offered, matching the single type ImportItem accepts.
                yield return typeof(ProfileDefinition);
            }
        }

        /// <summary>
        /// Whether to open view after import
        /// </summary>
        public bool OpenViewAfterImport { get { return false; } }

        /// <summary>
        /// Query the file importer to determine if it can import 'on' a given object
        /// </summary>
        /// <param name="targetObject">Object to check import on</param>
        /// <returns>True if the data can be imported on the target object, False otherwise.</returns>
        public bool CanImportOn(object targetObject)
        {
            // This accepts any object, so a target of the wrong type is only rejected later in
            // ImportItem with an InvalidOperationException.
            return true;
        }

        /// <summary>
        /// Whether import on root level is supported.
        /// </summary>
        public bool CanImportOnRootLevel
        {
            get { return false; }
        }

        /// <summary>
        /// File filter for opening file dialog
        /// </summary>
        public string FileFilter
        {
            get
            {
                return "Measured Profile (*.csv)|*.csv|All files (*.*)|*.*";
            }
        }

        /// <summary>
        /// The target data directory of the importer. 
        /// Informs the importer for items with a filename which directory to prepend.
        /// Importer promises to set all items to this directory.
        /// </summary>
        public string TargetDataDirectory { get; set; }
        
        /// <summary>
        /// Property to notify import spawner that it should stop importing
        /// </summary>
        public bool ShouldCancel { get; set; }
        
        /// <summary>
        /// Delegate for file importers to notify the outside world about where they are in the process.
        /// 
        /// Delegate accepts:
        ///     double - from 0.0 to 1.0 indicating the progress
        ///     object - object being imported. Will be null initially.
        ///     string - debug message what is going on. Will be null initially.
        /// </summary>
        public ImportProgressChangedDelegate ProgressChanged { get; set; }

        /// <summary>
        /// Import item, returning the imported item. Can return the target object.
        /// </summary>
        /// <param name="target">The target item to import in</param>
        /// <param name="path">Path to import from</param>
        /// <returns>
        /// Imported item
        /// </returns>
        public object ImportItem(string path, object target)
        {
            // A null target is reported as ArgumentNullException before the type check, so it is
            // told apart from a target of the wrong type.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var profile = target as ProfileDefinition;
            if (profile != null)
            {
                // The whole file is read before anything on the profile changes; if Read throws,
                // the profile keeps its earlier transect and flag.
                profile.MeasuredTransect = fileReader.Read(path);
                // Set after the transect is assigned, so the profile is only marked to be built
                // from a measurement once one is actually present.
                profile.ConstructFromMeasurement = true;
                // The same object is returned rather than a copy, so callers keep working with the
                // profile they passed in.
                return target;
            }

            // Any non-null target that is not a ProfileDefinition ends here.
            throw new InvalidOperationException(string.Format("Target item must be set to {0} or a profile.", typeof(ProfileDefinition).Name));
        }
    }
}
