/*
 * Checks Transect's helpers for linear interpolation, volume above a bottom level and adding
 * points, on two- and three-point profiles, against values worked out by hand.
 */
using DalreNix.Plugins.MorphAn.Domain.Utils;
using Xunit;

namespace DalreNix.Plugins.MorphAn.Domain.Tests
{
    public class TransectExtensionsTest
    {
        /// <summary>
        /// The straight profile z = x from (0, 0) to (10, 10), used for the volume cases.
        /// </summary>
        private static Transect Slope()
        {
            return new Transect(new[] { 0.0, 10.0 }, new[] { 0.0, 10.0 });
        }

        [Fact]
        public void InterpolateZIsLinearBetweenPointsAndNaNOutside()
        {
            var transect = new Transect(new[] { 0.0, 10.0, 20.0 }, new[] { 0.0, 10.0, 5.0 });

            // Between (10, 10) and (20, 5), x = 18 lies 0.8 of the way along, giving 10 + 0.8 ×
            // (-5) = 6; any x outside 0..20 gives NaN.
            Assert.Equal(2.5, transect.InterpolateZ(2.5));
            Assert.Equal(10.0, transect.InterpolateZ(10.0));
            Assert.Equal(6.0, transect.InterpolateZ(18.0));
            Assert.True(double.IsNaN(transect.InterpolateZ(-1.0)));
            Assert.True(double.IsNaN(transect.InterpolateZ(20.5)));
        }

        [Fact]
        public void CumulativeVolumeIntegratesAboveTheBottomBetweenTheBounds()
        {
            // Under z = x the area from 0 to 10 is 50 and from 2 to 8 is (2 + 8) / 2 × 6 = 30;
            // above a bottom of 5 only x from 5 to 8 counts, a triangle 3 × 3 / 2 = 4.5.
            Assert.Equal(50.0, Slope().CumulativeVolume(0.0, 10.0, 0.0), 8);
            Assert.Equal(30.0, Slope().CumulativeVolume(2.0, 8.0, 0.0), 8);
            Assert.Equal(4.5, Slope().CumulativeVolume(2.0, 8.0, 5.0), 8);
        }

        [Fact]
        public void AddCoordinateKeepsXSortedAndTheFirstOfEqualXs()
        {
            var transect = new Transect(new[] { 0.0, 10.0 }, new[] { 1.0, 2.0 });

            // x = 5 is inserted between 0 and 10; the second call at the existing x = 10 leaves z
            // = 2.0 in place, so the first point of equal x is the one kept.
            transect.AddCoordinate(5.0, 7.0, true);
            transect.AddCoordinate(10.0, 9.0, true);

            Assert.Equal(new[] { 0.0, 5.0, 10.0 }, transect.XCoordinates);
            Assert.Equal(new[] { 1.0, 7.0, 2.0 }, transect.ZCoordinates);
        }
    }
}
