/*
 * Treats doubles as equal within 1e-9; the constant hash code puts every value in one bucket, so
 * Equals decides.
 */
using System;
using System.Collections.Generic;

namespace DalreNix.Plugins.XBeach.Common.Tests
{
    internal class ToleranceComparer : IEqualityComparer<double>
    {
        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) < 1e-9;
        }

        public int GetHashCode(double obj)
        {
            return 0;
        }
    }
}
