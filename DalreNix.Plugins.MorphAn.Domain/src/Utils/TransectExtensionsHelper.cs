/*
 * Finds where two polylines, each given as an x array and a z array, cross. The public
 * Intersections walks both sets of segments in step along x, like a merge of two sorted lists. It
 * tests each overlapping pair with the private Intersection, which adds a check for shared end
 * points to the segment test in Intersects. The two TransectCoordinate overloads run the same test
 * on a single pair of segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    public static class TransectExtensionsHelper
    {
        /// <summary>
        /// Calculates the intersections between two sets of x and z coordinates.
        /// Also adds the intersection if the two lines exactly overlap at an x coordinate.
        /// <b>Works only if all x coordinates are unique or the attached z-coordinates are exactly the same</b> 
        /// (uses a brute force way to check equality of floats, so not the most robust).
        /// </summary>
        /// <param name="g">x and z coordinates of profile g</param>
        /// <param name="f">x and z coordinates of profile f</param>
        /// <returns></returns>
        public static IEnumerable<TransectCoordinate> Intersections(IEnumerable<double[]> g, IEnumerable<double[]> f)
        {
            var result = new List<TransectCoordinate>();

            // Each argument holds the x array first and the z array last.
            var xHf = f.First();
            var zHf = f.Last();
            var xHg = g.First();
            var zHg = g.Last();
            var gCount = 1;
            var fCount = 1;
            // The walk starts from whichever profile begins further left (on a tie, the one whose
            // second x is smaller) and advances that counter until its segment reaches the other's
            // first x. If it never does, the profiles share no x-range and the result is empty.
            // Counters index segment ends and start at 1, so each profile needs at least two
            // points.
            if (xHg[0] < xHf[0] || (xHg[0] == xHf[0] && xHg[1] < xHf[1]))
            {
                while (gCount < xHg.Length && xHg[gCount] < xHf[0])
                {
                    gCount++;
                }

                if (gCount == xHg.Length)
                {
                    return result;
                }
            }
            else
            {
                while (fCount < xHf.Length && xHf[fCount] < xHg[0])
                {
                    fCount++;
                }

                if (fCount == xHf.Length)
                {
                    return result;
                }
            }

            // fRightOfG says that the current f segment ends at or right of the g segment, and the
            // segment that ends first is advanced next, so every pair overlapping in x is tested.
            // Example: g x 0,10,20 and f x 5,15 test g[0-10] with f[5-15], then g[10-20] with
            // f[5-15], then stop when f runs out.
            var fRightOfG = xHf[fCount] >= xHg[gCount];

            var stopCount = xHg.Count();
            var stopCount2 = xHf.Count();

            while (true)
            {
                double[] intersection;
                if (Intersection(new[] { xHg[gCount - 1], zHg[gCount - 1] },
                                 new[] { xHg[gCount], zHg[gCount] },
                                 new[] { xHf[fCount - 1], zHf[fCount - 1] },
                                 new[] { xHf[fCount], zHf[fCount] }, out intersection))
                {
                    result.Add(new TransectCoordinate(intersection[0], intersection[1]));
                }

                if (fRightOfG)
                {
                    gCount++;
                    if (gCount == stopCount)
                    {
                        break;
                    }
                                
                    if (xHg[gCount] > xHf[fCount])
                    {
                        fRightOfG = false;
                    }
                }
                else
                {
                    fCount++;
                    if (fCount == stopCount2)
                    {
                        break;
                    }
                                
                    if (xHf[fCount] > xHg[gCount])
                    {
                        fRightOfG = true;
                    }
                }
            }

            // The walk can report a shared vertex from two neighbouring segment pairs; Distinct
            // removes repeats by the coordinate type's equality.
            return result.Distinct();
        }

        /// <summary>
        /// Method used for testing
        /// </summary>
        [Obsolete("Method used for testing")]
        public static TransectCoordinate Intersection(TransectCoordinate f1, TransectCoordinate f2, TransectCoordinate g1, TransectCoordinate g2)
        {
            double r;

            if (!Intersects(new[] { f1.X, f1.Z }, new[] { f2.X, f2.Z },
                            new[] { g1.X, g1.Z }, new[] { g2.X, g2.Z }, out r))
            {
                return null;
            }

            // The crossing is the point at fraction r along f1 to f2.
            return new TransectCoordinate
                {
                    X = f1.X + r*(f2.X - f1.X),
                    Z = f1.Z + r*(f2.Z - f1.Z)
                };
        }

        /// <summary>
        /// Method used for testing
        /// </summary>
        [Obsolete("Method used for testing")]
        public static bool Intersects(TransectCoordinate f1, TransectCoordinate f2, TransectCoordinate g1, TransectCoordinate g2)
        {
            double r;
            return Intersects(new[] { f1.X, f1.Z }, new[] { f2.X, f2.Z },
                              new[] { g1.X, g1.Z }, new[] { g2.X, g2.Z }, out r);
        }

        private static bool Intersects(double[] f1, double[] f2, double[] g1, double[] g2, out double r)
        {
            // Parametric segment test in which s and n are cross products; n == 0 means the
            // segments are parallel or collinear, which counts as no crossing. r is the fraction
            // along f1-f2 and u the fraction along g1-g2, and both must lie in [0,1], ends
            // included. Example: (0,0)-(2,2) against (0,2)-(2,0) gives n = -8 and s = -4, so r = u
            // = 0.5 and the crossing is (1,1).
            var s = (f1[1] - g1[1])*(g2[0] - g1[0]) - (f1[0] - g1[0])*(g2[1] - g1[1]);
            var n = (f2[0] - f1[0])*(g2[1] - g1[1]) - (f2[1] - f1[1])*(g2[0] - g1[0]);

            if (n == 0)
            {
                r = 0;
                return false;
            }

            r = s/n;
            s = (f1[1] - g1[1])*(f2[0] - f1[0]) - (f1[0] - g1[0])*(f2[1] - f1[1]);
            var u = s/n;
            return r >= 0.0 && r <= 1.0 && u >= 0.0 && u <= 1.0;
        }
        
        private static bool Intersection(double[] f1, double[] f2, double[] g1, double[] g2, out double[] intersection)
        {
            double r;
            var result = Intersects(f1, f2, g1, g2, out r);

            // A shared end point, where one segment starts at the other's end, counts as a
            // crossing even when n == 0, which covers profiles that overlap along a segment; the
            // array returned is f1 or f2 itself.
            if (AreEqualCoordinates(f1, g2))
            {
                intersection = f1;
                return true;
            }

            if (AreEqualCoordinates(f2, g1))
            {
                intersection = f2;
                return true;
            }

            if (!result)
            {
                intersection = null;
                return false;
            }

            intersection = new[] {f1[0] + r*(f2[0] - f1[0]), f1[1] + r*(f2[1] - f1[1])};
            return true;
        }
        
        private static bool AreEqualCoordinates(double[] f1, double[] g2)
        {
            // Exact float equality, so points that differ only by rounding are not treated as
            // shared.
            return f1[0] == g2[0] && f1[1] == g2[1];
        }
    }
}
