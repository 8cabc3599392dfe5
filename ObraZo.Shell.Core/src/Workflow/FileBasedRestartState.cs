using System;
using System.Collections.Generic;
using System.IO;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;
using ObraZo.Utils.IO;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// Stores a model's initial internal state.
    /// </summary>
    [Entity]
    public class FileBasedRestartState : Unique<long>, IFileBased
    {
        public FileBasedRestartState(string name, string sourcePath)
        {
            Name = name;
            IsEmpty = sourcePath == null;
            SourcePath = sourcePath;
            Description = "";
            CreationTime = DateTime.Now;
            // Drops the sub-second part of the ticks, so 10:15:30.734 becomes 10:15:30.000.
            CreationTime = CreationTime.AddTicks(-(CreationTime.Ticks % TimeSpan.TicksPerSecond));
        }

        private string SourcePath { get; set; }

        /// <summary>
        /// Name of the initial state, can be duplicated
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// If true, this state means: all zeros
        /// </summary>
        public bool IsEmpty { get; protected set; }

        public string Description { get; set; }
        
        /// <summary>
        /// Simulation time when this state was saved
        /// </summary>
        public DateTime SimulationTime { get; set; }

        /// <summary>
        /// The DateTime this initial state was created
        /// </summary>
        public DateTime CreationTime { get; protected set; }

        [NoNotifyPropertyChange]
        public string Path
        {
            get
            {
                // A path set through Open, CreateNew or SwitchTo wins; until then, and again after
                // Delete, the source file is reported.
                return ((IFileBased) this).Path ?? SourcePath;
            }
            private set
            {
                ((IFileBased) this).Path = value;
            }
        }

        string IFileBased.Path { get; set; }

        public IEnumerable<string> Paths
        {
            get
            {
                // Only the explicitly set path is listed; the SourcePath fallback is never
                // reported here.
                var path = ((IFileBased)this).Path;
                if (path != null)
                {
                    yield return path;
                }
            }
        }

        public bool IsFileCritical { get; set; }

        public bool IsOpen
        {
            get { return false; }
        }

        public void CreateNew(string path)
        {
            var directory = System.IO.Path.GetDirectoryName(path);

            // Use a GUID file name if the state is empty
            if (SourcePath == null)
            {
                // No file is created for an empty state; only the name is reserved.
                Path = System.IO.Path.Combine(directory, $"empty_state_{Guid.NewGuid()}");

                return;
            }

            // Looks at the last 36 characters of the target's stem; if they are
            // not a GUID the new stem ends in a bare "-".
            var guid = GetGuidFromFileName(System.IO.Path.GetFileNameWithoutExtension(path));
            // Removing an earlier GUID keeps copies from stacking GUIDs: "state-<guid>.ext" yields
            // stem "state".
            var originalFileName = StripGuidIfPresent(System.IO.Path.GetFileNameWithoutExtension(SourcePath));
            var extension = System.IO.Path.GetExtension(SourcePath);

            var newPath = System.IO.Path.Combine(directory, originalFileName + "-" + guid + extension);

            // A missing source is not copied, yet Path still points at the new name.
            if (File.Exists(SourcePath))
            {
                File.Copy(SourcePath, newPath);
            }

            Path = newPath;
        }

        public void Close()
        {
            // no handle issues
        }

        public void Open(string path)
        {
            Path = path;
        }

        public void CopyTo(string destinationPath)
        {
            if (IsEmpty)
            {
                return;
            }

            // Overwrites an existing destination file.
            File.Copy(Path, destinationPath, true);
        }

        public void SwitchTo(string newPath)
        {
            Path = newPath;
        }

        public void Delete()
        {
            if (((IFileBased) this).Path == null)
            {
                return;
            }

            File.Delete(((IFileBased) this).Path);
            Path = null;
        }

        public virtual object Clone()
        {
            // Needs the non-public parameterless constructor, so subclasses must provide one.
            var fbrs = (FileBasedRestartState) Activator.CreateInstance(GetType(), true);
            if (!IsEmpty)
            {
                // The clone starts from this state's current file and has no own Path until
                // CreateNew or Open is called.
                fbrs.SourcePath = Path ?? SourcePath;
            }
            fbrs.IsEmpty = IsEmpty;
            fbrs.Name = Name;
            fbrs.Description = Description;
            fbrs.SimulationTime = SimulationTime;
            fbrs.CreationTime = CreationTime;
            return fbrs;
        }

        [Obsolete("Nhib/Clone")]
        protected FileBasedRestartState()
        {
        }

        /// <summary>
        /// Extracts the GUID from the passed in path. An empty string is returned
        /// if the stem (the filename without the extension), does not end with a guid.
        /// </summary>
        /// <param name="path">The path (either filename or path) to look into.</param>
        /// <returns>The guid, or an empty string if not found.</returns>
        private static string GetGuidFromFileName(string path)
        {
            // The stem must be longer than a GUID, so a name made only of a GUID is never matched.
            if (path.Length > GuidLength)
            {
                var guid = path.Substring(path.Length - GuidLength, GuidLength);
                Guid parsedGuid;
                if (Guid.TryParse(guid, out parsedGuid))
                {
                    return guid;
                }
            }

            return "";
        }

        /// <summary>
        /// Removes the GUID from stem (filename without extension) if it is present
        /// </summary>
        /// <param name="fileName">The filename to look into.</param>
        /// <returns>The stem with the GUID removed, if found.</returns>
        private static string StripGuidIfPresent(string fileName)
        {
            if (!String.IsNullOrEmpty(GetGuidFromFileName(fileName)))
            {
                // Strip 36 chars of the guid + 1 char for the -
                fileName = fileName.Substring(0, fileName.Length - (GuidLength + 1));
            }
            return fileName;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// GUID is 36 characters long
        /// </summary>
        private const int GuidLength = 36;
    }
}
