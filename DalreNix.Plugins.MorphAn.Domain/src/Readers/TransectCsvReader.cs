using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DalreNix.Plugins.MorphAn.Domain.Properties;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.MorphAn.Domain.Readers
{
    /// <summary>
    /// The format of the transect file is that of a csv file and should contain all coordinates
    /// of the points along the transect. Each line should contain an x and z coordinate separated by a semicolon:
    /// Each line with data should contain two values, the first one being the x coordinate and
    /// the second being the z value. Between the x and z values should be a semicolon as a seperator
    /// 
    /// 0;-2
    /// 1;-0.5
    /// 3;0.5
    /// </summary>
    public class TransectCsvReader : MessageHandlerBase
    {
        /// <summary>
        /// Reads the transect in the given file path
        /// </summary>
        /// <param name="path">Must be a file path, which resolves into an existing file.</param>
        /// <returns>The transect read from the file</returns>
        /// <exception cref="FormatException">
        /// Thrown when the file is empty
        /// </exception>
        public ITransect Read(string path)
        {
            var coordinates = new List<TransectCoordinate>();
            // The stream is opened only to test for emptiness; the lines themselves are read again
            // through File.ReadAllLines.
            using (var reader = new StreamReader(path))
            {
                // A file with no content at all throws, while a file holding only blank or comment
                // lines returns an empty transect.
                CheckIfFileIsEmpty(reader, path);

                // Read everything in the file and split on newline
                var lines = File.ReadAllLines(path).Select(t => t.Trim()).ToList();

                // Go over each non-empty and non commentline in the file
                foreach (var line in from l in lines where !string.IsNullOrEmpty(l) && !l.StartsWith("*") select l)
                {
                    double crossShoreCoordinate;
                    double depthCoordinate;

                    // Empty fields are dropped, so "1;;2" reads as x = 1, z = 2.
                    var splittedLine  = (from l in line.Split(';') select l.Trim()).Where(v => v.Length > 0).ToArray();
                    
                    // Parsing uses the invariant culture, so a decimal point is understood
                    // on every machine.
                    if (splittedLine.Length < 2 || !double.TryParse(splittedLine[0], NumberStyles.Float, CultureInfo.InvariantCulture, out crossShoreCoordinate) ||
                        !double.TryParse(splittedLine[1], NumberStyles.Float, CultureInfo.InvariantCulture, out depthCoordinate))
                    {
                        // IndexOf finds the first matching trimmed line, so repeated identical
                        // lines all report the line number of the first one.
                        HandleWarningMessage(string.Format(Resources.TransectCsvReader_Warning_CouldNotReadLine, lines.IndexOf(line) + 1, line));
                        continue;
                    }
                    // Values past the second are ignored and only reported as information.
                    if (splittedLine.Length > 2)
                    {
                        HandleInfoMessage(string.Format(Resources.TransectCsvReader_Warning_AdditionalInformation,lines.IndexOf(line) + 1, line));
                    }
                    // The first occurrence of an x value wins; later lines with an x within 1e-8
                    // of it are skipped.
                    if (coordinates.Any(c => Math.Abs(c.X - crossShoreCoordinate) < 1e-08))
                    {
                        HandleWarningMessage(string.Format(Resources.TransectCsvReader_Warning_DuplicateCoordinate, lines.IndexOf(line) + 1, crossShoreCoordinate, line));
                        continue;
                    }
                    coordinates.Add(new TransectCoordinate(crossShoreCoordinate, depthCoordinate));
                }
            }
            return new Transect(coordinates);
        }

        private static void CheckIfFileIsEmpty(StreamReader reader, string path)
        {
            if (reader.EndOfStream)
                throw new FormatException(string.Format(Resources.TransectCsvReader_Error_EmptyFile, path));
        }
    }
}
