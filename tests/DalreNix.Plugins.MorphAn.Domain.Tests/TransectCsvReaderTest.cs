/*
 * Checks the CSV transect reader against small files written to one temporary path, which Dispose
 * deletes after each test. The tests cover points returned sorted by x, numbers read with a
 * decimal point even under a comma culture, warnings for unreadable and duplicate lines, and the
 * error for an empty file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DalreNix.Plugins.MorphAn.Domain.Readers;
using Xunit;

namespace DalreNix.Plugins.MorphAn.Domain.Tests
{
    public class TransectCsvReaderTest : IDisposable
    {
        private readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        /// <summary>
        /// Each call overwrites the same file, so one test can read several contents in turn; every
        /// warning the reader reports through WarningMessageHandler is appended to the given list.
        /// </summary>
        private ITransect Read(string content, List<string> warnings)
        {
            File.WriteAllText(path, content);
            var reader = new TransectCsvReader { WarningMessageHandler = warnings.Add };
            return reader.Read(path);
        }

        [Fact]
        public void ReadsAMeasuredProfileSortedByX()
        {
            var warnings = new List<string>();
            // The header line starting with "*" and the blank line cause no warning, and the
            // points come back ordered -50, 0, 20 although the file lists 20 first.
            var transect = Read("* x [m]; z [m]\n20;4\n-50;-3\n\n0;1.5\n", warnings);

            Assert.Empty(warnings);
            Assert.Equal(new[] { -50.0, 0.0, 20.0 }, transect.XCoordinates);
            Assert.Equal(new[] { -3.0, 1.5, 4.0 }, transect.ZCoordinates);

            var culture = CultureInfo.CurrentCulture;
            // Under de-DE the decimal separator is a comma, so getting 1.5 back shows that "1.5"
            // is still read with a point; the finally block restores the culture for the tests
            // that follow.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { -3.0, 1.5, 4.0 }, Read("-50;-3\n0;1.5\n20;4\n", warnings).ZCoordinates);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WarnsAboutUnreadableAndDuplicateLinesAndSkipsThem()
        {
            var warnings = new List<string>();
            var transect = Read("x;z\n-50;-3\n0;1.5\n0;2\n", warnings);

            Assert.Equal(new[] { -50.0, 0.0 }, transect.XCoordinates);
            Assert.Equal(new[] { -3.0, 1.5 }, transect.ZCoordinates);
            Assert.Equal(2, warnings.Count);
            Assert.StartsWith("Line 1: Could not read coordinates from this line (x;z)", warnings[0]);
            Assert.StartsWith("Line 4: Coordinate with the same cross-shore position (0)", warnings[1]);
        }

        [Fact]
        public void AnEmptyFileThrowsAndNamesTheFile()
        {
            var exception = Assert.Throws<FormatException>(() => Read("", new List<string>()));
            Assert.Equal(string.Format("File {0} appears to be empty", path), exception.Message);
        }
    }
}
