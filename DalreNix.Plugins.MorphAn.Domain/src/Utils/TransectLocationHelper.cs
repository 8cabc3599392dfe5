/*
 * Maps offsets onto a fixed four-decimal scale, which TransectLocation uses for both equality and
 * hashing.
 */
using System;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    /// <summary>
    /// Static helper class for defining TransectLocation properties.
    /// </summary>
    public static class TransectLocationHelper
    {
        public static double RoundOffset(double offset)
        {
            // round (accounting for floating point errors)
            if (offset > 922337203685477 || offset < -922337203685477)
            {
                return double.NaN;
            }

            // Scales by 10000, adds 1e-08 to absorb representation error, and truncates toward
            // zero, so 12.34569 becomes 12.3456. Inputs beyond about ±9.2e14 would exceed the long
            // range once scaled, so NaN is returned instead.
            return ((long)((offset * 10000) + 1e-08)) / 10000.0; 
        }

        public static bool OffsetsAreEqual(double firstOffset, double secondOffset)
        {
            try
            {
                // Uses the same scale-and-truncate step as RoundOffset, so two offsets that round
                // to the same value compare as equal.
                long x = (long)((firstOffset * 10000) + 1e-08);
                long y = (long)((secondOffset * 10000) + 1e-08);
                return Math.Abs(x - y) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
