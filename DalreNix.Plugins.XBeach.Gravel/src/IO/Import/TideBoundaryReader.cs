/*
 * Parses a semicolon-separated tide file into (time, water level) pairs. Read first rejects a
 * zero-length file, then walks the trimmed lines, skipping blank ones and those starting with "*".
 * From each remaining line it keeps the first two numeric fields. Malformed lines, extra fields
 * and repeated times are logged as warnings and never stop the read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using log4net;
using ObraZo.Utils;

namespace DalreNix.Plugins.XBeach.Gravel.IO.Import
{
    /// <summary>
    /// Tries to read tide information from a file, pertaining to a certain moment, containing a water level specification
    /// </summary>
    public static class TideBoundaryReader
    {
        /// <summary>
        /// Receives the warnings for lines that are skipped or only partly used.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(TideBoundaryReader));

        /// <summary>
        /// Reads the file and retrieve all tide definitions it could find.
        /// </summary>
        /// <param name="path">Location to read from</param>
        /// <returns>All valid tide definitions found</returns>
        public static IEnumerable<ObraZo.Utils.Tuple<double, double>> Read(string path)
        {
            var definitions = new List<ObraZo.Utils.Tuple<double, double>>();

            // The reader only serves the emptiness check; the lines themselves come from
            // File.ReadAllLines.
            using (var reader = new StreamReader(path))
            {
                CheckIfFileIsEmpty(reader);

                var lines = File.ReadAllLines(path).Select(t => t.Trim()).ToList();
                foreach (var line in lines.Where(l => !string.IsNullOrEmpty(l) && !l.StartsWith("*")))
                {
                    // Empty fields are dropped after trimming, so "0; ;1.5" still yields time 0
                    // and level 1.5.
                    var lineItems = line.Split(';').Select(l => l.Trim()).Where(v => v.Length > 0).ToArray();
                    double time, waterLevel;

                    // double.TryParse uses the invariant culture here, so a decimal point is
                    // understood on every machine.
                    if (lineItems.Length < 2 || !double.TryParse(lineItems[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time) || !double.TryParse(lineItems[1], NumberStyles.Float, CultureInfo.InvariantCulture, out waterLevel))
                    {
                        // The reported number is IndexOf plus one, i.e. the 1-based position of
                        // the first line with the same trimmed text.
                        log.WarnFormat("Line {0}: Could not read coordinates from this line (\"{1}\"). Format was not recognized. Please enter valid numbers seperated by a semi-colon (;)", lines.IndexOf(line) + 1, line);
                    }
                    else
                    {
                        // With "10;1.2;x" the pair (10, 1.2) is kept and the third field only
                        // triggers this warning.
                        if (lineItems.Length > 2)
                        {
                            log.WarnFormat(
                                "Line {0}: Additional information found on this line (\"{1}\").",
                                lines.IndexOf(line) + 1, line);
                        }
                        // Times within 1e-8 of each other count as equal; the earlier line wins
                        // and later ones are skipped.
                        if (definitions.Any(c => Math.Abs(c.First - time) < 1e-8))
                        {
                            log.WarnFormat(
                                "Line {0}: Coordinate with the same time specification ({1}) already defined. Skipping this one (\"{2}\").",
                                lines.IndexOf(line) + 1, time, line);
                        }
                        else
                        {
                            definitions.Add(new ObraZo.Utils.Tuple<double, double>(time, waterLevel));
                        }
                    }
                }
            }

            // Pairs come back in file order, unsorted; an empty list means no usable line, e.g. a
            // file holding only "*" lines.
            return definitions;
        }

        private static void CheckIfFileIsEmpty(StreamReader reader)
        {
            // EndOfStream is true here for a file with no characters; a file of blank lines passes
            // and Read then returns an empty list.
            if (reader.EndOfStream)
            {
                throw new FormatException(string.Format("File ({0}) appears to be empty", reader));
            }
        }
    }
}
