using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.MorphAn.Domain.Readers
{
    /// <summary>
    /// Imports transectLocation(s) from a tab delimited text file.
    /// 
    /// A transect location contains the location and orientation of a measurement line.
    /// The coordinates are given in the nominal rijksdriedriehoek system (RD-new).
    /// 
    /// The input file has a tab delimited format, and consists of 5 columns that contain: 
    /// the area identifier, the alongshore distance, the x- and y-coordinate and the angle (in .01 degree).
    /// </summary>
    public class TransectLocationReader : MessageHandlerBase
    {
        /// <summary>
        /// The first line must match this text exactly, tabs included; any other header makes the
        /// whole file fail and no locations are returned.
        /// </summary>
        private const string Header = "Kustvak\tMetrering\tX-coordinaat\tY-coordinaat\tRaaihoek, in .01 graden";
        private const int NumberOfExpectedColumns = 5;
        private const string BuildInCultureName = "en-US";
        private const int AreaIdColumnIndex = 0;
        private const int OffsetColumnIndex = 1;
        private const int XCoordinateIndex = 2;
        private const int YCoordinateIndex = 3;
        private const int AngleIndex = 4;
        /// <summary>
        /// Offset is stored in tenths of a metre, so the integer 1234 becomes 123.4 m.
        /// </summary>
        private const double OffsetToMeterMultiplier = 0.1;
        /// <summary>
        /// Coordinates are stored in centimetres, so the integer 8512345 becomes 85123.45 m.
        /// </summary>
        private const double CoordinatesToMeterMultiplier = 0.01;
        /// <summary>
        /// The angle is stored in hundredths of a degree, so the integer 27050 becomes 270.5
        /// degrees.
        /// </summary>
        private const double AngleToDegreeMultiplier = 0.01;
        private const double MinimumAngleValue = 0.0;
        private const double MaximumAngleValue = 360.0;

        /// <summary>
        /// Import a set of transect location from a file with the given path
        /// </summary>
        /// <param name="filePath">File location relative to working folder of application.</param>
        /// <exception cref="NullReferenceException">Thrown when path is empty</exception>
        /// <exception cref="FileNotFoundException">Thrown when path does not resolve in an existing file.</exception>
        /// <exception cref="FormatException">
        /// Thrown when first line is invalid, or the file reader finds invalid columns.
        /// </exception>
        public IEnumerable<TransectLocation> Read(string filePath)
        {
            // Filled per line, so an invalid data line only drops that line and the rest are still
            // returned.
            var transectLocations = new List<TransectLocation>();

            // File-level failures are reported as an error instead of thrown, so the caller gets
            // an empty or partial list rather than an exception.
            try
            {
                CheckFilePath(filePath);

                // read all lines in the file
                var lines = File.ReadAllLines(filePath);

                CheckFileIsNotEmpty(lines);
                // Index 0 is safe here because the empty check runs first.
                CheckHeaderIsValid(lines[0]);

                // start at line 1, because header was already checked
                for (var i = 1; i < lines.Length; i++)
                {
                    // A failure on one data line is turned into a warning and the loop continues
                    // with the next line.
                    try
                    {
                        // split line
                        var lineColumns = lines[i].Split('\t');
                        // Splitting on tabs keeps empty fields, so a trailing tab gives six
                        // columns and the line is rejected.
                        CheckIfLineContainsFiveValues(lineColumns);

                        // convert value to transect location 
                        var transectLocation = ParseTransectLocation(lineColumns);

                        // check if the angle value is valid
                        CheckIfAngleIsValid(transectLocation.Angle);

                        // add to list of all other transect locations
                        transectLocations.Add(transectLocation);
                    }
                    catch (Exception e)
                    {
                        // adding one to the index to skip the header
                        HandleWarningMessage(String.Format("Line {0} of the file '{1}' is skipped because it contains invalid data: ", i + 1,
                            Path.GetFileName(filePath)) + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                // The exceptions documented on this method end up here as error messages.
                HandleErrorMessage(e.Message);
            }
            return transectLocations;
        }

        private static void CheckFilePath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                // Null and empty paths are both reported through this exception type.
                throw new NullReferenceException("File path not set");
            }
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("File not found", filePath);
            }
        }

        private static void CheckFileIsNotEmpty(string[] lines)
        {
            if (lines.Length < 1)
            {
                throw new FormatException("There appears to be no data in the file that is being read");
            }
        }

        /// <summary>
        /// Checks if the first (or header) line is valid
        /// </summary>
        private static void CheckHeaderIsValid(string firstLine)
        {
            if (firstLine != Header)
            {
                throw new FormatException(String.Format("Invalid file format, header row must be: {0}", Header));
            }
        }

        /// <summary>
        /// Checks if the line has the correct number of columns
        /// </summary>
        /// <param name="lineColumns">Must be a array of strings, where each string is value found in a column.</param>
        private static void CheckIfLineContainsFiveValues(IList<string> lineColumns)
        {
            // Exactly five columns are accepted; extra columns reject the line instead of being
            // ignored.
            if (lineColumns.Count != NumberOfExpectedColumns)
            {
                throw new FormatException("the line must contain five values");
            }
        }

        private static TransectLocation ParseTransectLocation(IList<string> lineColumns)
        {
            var transectLocation = new TransectLocation();
            try
            {
                // A fixed culture keeps parsing independent of the machine's regional settings.
                var numberFormatInfo = new CultureInfo(BuildInCultureName, false).NumberFormat;

                // Every column must be an integer; a value like "12.5" fails here and rejects the
                // line.
                transectLocation.AreaId = int.Parse(lineColumns[AreaIdColumnIndex], numberFormatInfo);
                transectLocation.Offset = int.Parse(lineColumns[OffsetColumnIndex], numberFormatInfo)
                    * OffsetToMeterMultiplier;
                transectLocation.X = int.Parse(lineColumns[XCoordinateIndex], numberFormatInfo)
                    * CoordinatesToMeterMultiplier;
                transectLocation.Y = int.Parse(lineColumns[YCoordinateIndex], numberFormatInfo)
                    * CoordinatesToMeterMultiplier;
                transectLocation.Angle = int.Parse(lineColumns[AngleIndex], numberFormatInfo)
                    * AngleToDegreeMultiplier;
                // Name uses the converted offset in metres, e.g. area 7 with raw offset 1234 gives
                // "7 - 123.4".
                transectLocation.Name = String.Format("{0} - {1}", transectLocation.AreaId, transectLocation.Offset);
            }
            catch (Exception)
            {
                // Any parse or overflow failure is reported with this one message, which does not
                // say which column failed.
                throw new FormatException("one of the columns contains an invalid value");
            }
            return transectLocation;
        }

        private static void CheckIfAngleIsValid(double angle)
        {
            // The check runs on the converted value, so raw values 0 to 36000 inclusive are
            // accepted.
            if (angle < MinimumAngleValue)
            {
                throw new FormatException("the angle value must be 0 or greater than 0");
            }
            if (angle > MaximumAngleValue)
            {
                throw new FormatException("the angle value must be 360 or less than 360");
            }
        }
    }
}
