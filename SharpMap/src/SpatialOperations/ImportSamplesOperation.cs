/*
 * Loads sample points from an XYZ file for a spatial operation, optionally reprojects them, and
 * can move that file along when the operation moves to another directory. A relative FilePath is
 * resolved against CurrentDirectory through FullPath. SwitchToDirectory calls CopyTo, which copies
 * the file into the new directory, stores the copy's path in copiedFilePath, and then repoints
 * FilePath to it. GetPoints returns the output provider's features unless the operation is dirty.
 * Otherwise it reads the file and converts X and Y from SourceCoordinateSystem to
 * TargetCoordinateSystem when both are set and are different objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObraZo.Utils.Aop;
using ObraZo.Utils.IO;
using GeoAPI.CoordinateSystems;
using GeoAPI.CoordinateSystems.Transformations;
using GeoAPI.Extensions.Coverages;
using log4net;

namespace SharpMap.SpatialOperations
{
    [Entity]
    public class ImportSamplesOperation : SampleSpatialOperation
    {
        private string filePath;
        private string currentDirectory;
        /// <summary>
        /// Set only by CopyTo after a successful copy; SwitchToDirectory clears it first, so a
        /// skipped copy leaves it null.
        /// </summary>
        private string copiedFilePath;
        
        private ICoordinateSystem sourceCoordinateSystem;

        private ICoordinateSystem targetCoordinateSystem;

        private readonly ILog log = LogManager.GetLogger(typeof(ImportSamplesOperation));

        protected ImportSamplesOperation()
        {
        }

        public ImportSamplesOperation(bool hasMainInput) : base(hasMainInput)
        {
        }

        //if file path is not rooted, combine with CurrentDirectory
        public virtual string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Unlike FilePath, the setter does not call SetDirty, so changing the directory changes
        /// FullPath without forcing GetPoints to re-read.
        /// </summary>
        public virtual string CurrentDirectory
        {
            get
            {
                return currentDirectory;
            }
            set
            {
                
                currentDirectory = value;
            }
        }


        //get the full absolute path to the file
        public virtual string FullPath
        {
            get
            {
                // For example, filePath "a.xyz" with CurrentDirectory "C:\proj" resolves to
                // "C:\proj\a.xyz".
                if(FileUtils.PathIsRelative(filePath))
                {
                    return Path.Combine(CurrentDirectory, filePath);
                }
                return  filePath;
            }
        }

        public virtual void SwitchToDirectory(string newDirectory)
        {
            //copy file to the new location
            copiedFilePath = null;
            // CopyTo reads the source through FullPath, so it must run while CurrentDirectory
            // still names the old directory.
            CopyTo(newDirectory);
            //new filepath is relative to this
            if (copiedFilePath != null)
            {
                FilePath = copiedFilePath;
            }
            else if(!FileUtils.PathIsRelative(FilePath))
            {
                // A rooted path becomes just its file name, matching where CopyTo placed it.
                FilePath = Path.GetFileName(FilePath);
            }
            CurrentDirectory = newDirectory;
        }

        /// <summary>
        /// Copy Data to directory
        /// </summary>
        protected virtual void CopyTo(string directory)
        {
            // If the source file is missing, nothing is copied and copiedFilePath stays null.
            if (!File.Exists(FullPath))
            {
                return;
            }

            //recreate structure from scratch (including directories!)
            //if the filePath is relative, save relative path
            string str;
            // A relative path keeps its subfolders under the target directory, while a rooted path
            // is reduced to its file name.
            if (FileUtils.PathIsRelative(filePath))
            {
                str = Path.Combine(directory, filePath);
            }
            else
            {
                str = Path.Combine(directory, Path.GetFileName(filePath));
            }

            string directoryPath = Path.GetDirectoryName(str);
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                // Creates missing subfolders of a relative path, so the File.Copy below has a
                // directory to write into.
                Directory.CreateDirectory(directoryPath);
            }

            //however, don't overwrite existing files, postfix (n) with increasing n starting at 1
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(str);
            string ext = Path.GetExtension(str);
            int n = 1;
            // If "a.xyz" already exists, the loop tries "a(1).xyz", then "a(2).xyz", until it
            // finds an unused name.
            while (File.Exists(str))
            {
                string newFileNameWithoutExtension = fileNameWithoutExtension + "(" + (n++) + ")";
                str = Path.Combine(directoryPath, newFileNameWithoutExtension + ext);
            }

            File.Copy(FullPath, str);
            // Stored relative to the new directory: "data\a.xyz" copied as "a(1).xyz" becomes
            // "data\a(1).xyz", and a rooted path becomes just the new file name.
            copiedFilePath = FileUtils.PathIsRelative(filePath)
                                 ? Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileName(str))
                                 : Path.GetFileName(str);
        }

        /// <summary>
        /// Supports transformation
        /// </summary>
        public virtual ICoordinateSystem SourceCoordinateSystem
        {
            get
            {
                return sourceCoordinateSystem;
            }
            set
            {
                sourceCoordinateSystem = value;
                SetDirty();
            }
        }

        public virtual ICoordinateSystem TargetCoordinateSystem
        {
            get
            {
                return targetCoordinateSystem;
            }
            set
            {
                targetCoordinateSystem = value;
                SetDirty();
            }
        }

        public override void Transform(ICoordinateTransformation transformation)
        {
            base.Transform(transformation);

            //this geotransform is now target
            TargetCoordinateSystem = transformation.TargetCS;
        }

        public override IEnumerable<IPointValue> GetPoints()
        {
            // A clean operation with a provider returns the existing features and does not touch
            // the file.
            if(!Dirty && Output.Provider != null)
            {
                return Output.Provider.Features.OfType<IPointValue>();
            }

            if (!File.Exists(FullPath))
            {
                throw new ArgumentException("Cannot find file " + FullPath);
            }

            //do type detection here?
            if(Path.GetExtension(FullPath) != ".xyz")
            {
                // A different extension only logs a warning, and the file is still parsed as XYZ;
                // the comparison is case-sensitive.
                log.WarnFormat("File {0} does not have the extension .xyz (only .xyz import supported for now)", FullPath);
            }

            XyzFile file = new XyzFile();
            // ToList materializes the points, so the loop below changes the same objects that are
            // returned.
            var points = file.Read(FullPath).ToList();

            // The check uses reference identity, so two distinct objects that describe the same
            // system still trigger a transformation.
            if (SourceCoordinateSystem != null && TargetCoordinateSystem != null && !ReferenceEquals(SourceCoordinateSystem,TargetCoordinateSystem))
            {
                var transformation = Map.CoordinateSystemFactory.CreateTransformation(SourceCoordinateSystem, TargetCoordinateSystem);
                //transform the points from source to target cs
                foreach (var pointValue in points)
                {
                    // Only X and Y go through the math transform; the point's other values are
                    // left unchanged.
                    var transformed = transformation.MathTransform.Transform(new []{pointValue.X, pointValue.Y});
                    pointValue.X = transformed[0];
                    pointValue.Y = transformed[1];
                }
            }

            return points;
        }

        protected override void InitializeAspects()
        {
            base.InitializeAspects();
        }
    }
}
