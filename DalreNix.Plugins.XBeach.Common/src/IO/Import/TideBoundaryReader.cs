/*
 * Parses a text file of "time;level" lines into pairs of doubles, kept in file order. Lines are
 * trimmed, and blank lines or lines starting with '*' are skipped. A line that does not give two
 * numbers is logged and skipped. Extra fields are logged, but the first two are still used. A time
 * within 1e-8 of an earlier kept time is logged and dropped, so the first occurrence wins. Only a
 * file with no content at all throws; otherwise the result may be empty.
 */
using ObraZo.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using log4net;
using DalreNix.Plugins.XBeach.Common.Properties;

namespace DalreNix.Plugins.XBeach.Common.IO.Import
{
    public static class TideBoundaryReader
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TideBoundaryReader));

        public static IEnumerable<ObraZo.Utils.Tuple<double, double>> Read(string path)
        {
            var coordinates = new List<ObraZo.Utils.Tuple<double, double>>();

            using (var reader = new StreamReader(path))
            {
                // Only a file with zero characters fails here; a file of whitespace or comments
                // passes and yields an empty list.
                if (reader.EndOfStream)
                {
                    throw new FormatException(string.Format(
                        Resources.TideBoundaryReader_CheckIfFileIsEmpty_File_0_appears_to_be_empty, path));
                }

                // The trimmed list is kept whole, comments included, so warnings can report
                // 1-based line numbers taken from the file.
                var lines = File.ReadAllLines(path).Select(t => t.Trim()).ToList();

                foreach (string line in lines.Where(l => !string.IsNullOrEmpty(l) && !l.StartsWith("*")))
                {
                    double time;
                    double tidalLevel;
                    // Empty fields are dropped before counting, so "0;;1.5" still parses as time 0
                    // and level 1.5.
                    var args = line.Split(new[] { ';' })
                        .Select(l => l.Trim())
                        .Where(v => v.Length > 0).ToArray();

                    // Parsing uses the invariant culture, so a decimal point is understood on
                    // every machine.
                    if (args.Length < 2 ||
                        !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time) ||
                        !double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tidalLevel))
                    {
                        Log.WarnFormat(Resources.TideBoundaryReader_Read_Line_0_Could_not_read_coordinates_from_this_line_1_Format_was_not_recognized_Please_enter_valid_numbers_seperated_by_a_semi_colon,
                            lines.IndexOf(line) + 1, line);
                        continue;
                    }
                    
                    if (args.Length > 2)
                    {
                        Log.WarnFormat(Resources.TideBoundaryReader_Read_Line_0_Additional_information_found_on_this_line_1,
                            lines.IndexOf(line) + 1, line);
                    }

                    // Each time is compared against all pairs kept so far, e.g. 10 and
                    // 10.000000001 differ by less than the tolerance, so the second line is
                    // skipped.
                    if (coordinates.Any(c => Math.Abs(c.First - time) < 0.00000001))
                    {
                        Log.WarnFormat(
                            Resources
                                .TideBoundaryReader_Read_Line_0_Coordinate_with_the_same_time_specification_1_already_defined_Skipping_this_one_2,
                            lines.IndexOf(line) + 1, time, line);
                    }
                    else
                    {
                        coordinates.Add(new ObraZo.Utils.Tuple<double, double>(time, tidalLevel));
                    }
                }
            }

            // Pairs are returned in file order, not sorted by time.
            return coordinates;
        }
    }
}
