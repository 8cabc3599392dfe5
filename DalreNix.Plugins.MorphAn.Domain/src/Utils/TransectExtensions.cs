/*
 * Extension methods for cross-shore profiles: finding where a profile crosses a level or another
 * profile, interpolating z at given x, and clipping a profile to left, right, bottom and top
 * limits, given either as levels or as another profile. The Apply methods collect kept points and
 * crossing points into new lists and write them back with SetCrossShoreCoordinates, so they change
 * the transect they are called on. CumulativeVolume and CreateTrimmedProfile instead clip a new
 * Transect built from the input. Crossings come from HorizontalIntersections and Intersections,
 * and interpolated ends come from InterpolateZ, which uses the first and last x as its bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Utils;
using ObraZo.Utils.Collections.Extensions;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    public static class TransectExtensions
    {
        /// <summary>
        /// From all horizontal intersections of the profile, which region belongs to a valley, and which to a dune.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="zLevel"></param>
        /// <returns></returns>
        public static List<DuneValleyRange> GetExceptionRanges(this ITransect profile, double zLevel)
        {
            // Crossings are walked from right to left. prevPointIsValley says that the stretch
            // just left of the last crossing lies at or below zLevel, and start holds the right
            // end of that open valley.
            var xCoordinates = profile.HorizontalIntersections(zLevel).OrderByDescending(c => c.X).ToArray();
            var profileCoordinates = profile.CrossShoreGeometry;
            var result = new List<DuneValleyRange>();

            bool prevPointIsValley = false;
            double start = 0;

            foreach (var crossing in xCoordinates)
            {
                // prev and next are the nearest profile points strictly left and right of the
                // crossing, so a crossing that sits on a vertex is never its own neighbour.
                var previousPoints = profileCoordinates.Where(c => c.X < crossing.X).OrderBy(c => c.X);
                var nextPoints = profileCoordinates.Where(c => c.X > crossing.X).OrderBy(c => c.X);
                
                var prev = previousPoints.LastOrDefault();
                var next = nextPoints.FirstOrDefault();

                // Inside a valley, the first crossing whose left neighbour rises above zLevel
                // closes it as (left x, right x). Example: points (0,5),(10,1),(20,5) at zLevel 3
                // cross at 15 and 5; at 15 the left neighbour (10,1) is low, so a valley starts;
                // at 5 the left neighbour (0,5) is high, giving the range (5, 15).
                if (prevPointIsValley)
                {
                    if (prev != null && (prev.Z > zLevel))
                    {
                        result.Add(new DuneValleyRange(crossing.X, start));
                        prevPointIsValley = false;
                    }
                }
                else
                {
                    if (prev != null)
                    {
                        // Left side at or below zLevel: a valley begins at this crossing and
                        // extends leftwards.
                        if (prev.Z <= zLevel)
                        {
                            prevPointIsValley = true;
                            start = crossing.X;
                        }
                        else if (prev.Z > zLevel && next != null && next.Z > zLevel)
                        {
                            // High ground on both sides means the profile only touches zLevel
                            // here, which is recorded as a zero-width range.
                            result.Add(new DuneValleyRange(crossing.X, crossing.X));
                        }
                    }
                    else
                    {
                        // No point lies left of the crossing, so it is the leftmost vertex,
                        // recorded as a zero-width range.
                        result.Add(new DuneValleyRange(crossing.X, crossing.X));
                    }
                }
            }
            
            // A valley still open after the last crossing runs to the profile's left end.
            if (prevPointIsValley)
            {
                result.Add(new DuneValleyRange(profile.XMinimal, start));
            }
            
            return result;
        }

        public static IEnumerable<TransectCoordinate> Intersections(this ITransect transect, ITransect secondTransect)
        {
            // With fewer than two points there is no segment to intersect.
            if (transect.XCoordinates.Length < 2)
            {
                return new List<TransectCoordinate>();
            }

            // The helper takes each profile as an [x array, z array] pair.
            var result = TransectExtensionsHelper.Intersections(new[] { transect.XCoordinates.ToArray(), transect.ZCoordinates.ToArray() }, new[] { secondTransect.XCoordinates.ToArray(), secondTransect.ZCoordinates.ToArray() });
            
            foreach (var coordinate in result.Where(coordinate => !double.IsNaN(coordinate.Z)))
            {
                // Each non-NaN Z is rounded to 8 decimals in place on the returned coordinate
                // objects.
                coordinate.Z = Math.Round(coordinate.Z, 8);
            }

            return result;
        }


        public static IEnumerable<TransectCoordinate> HorizontalIntersections(this ITransect transect, double zLevel)
        {
            var x = transect.XCoordinates.ToArray();
            var z = transect.ZCoordinates.ToArray();

            var result = new List<TransectCoordinate>();

            for (int i = 0; i < x.Length; i++)
            {
                // A point within 1e-9 of zLevel is itself a crossing.
                if (Math.Abs(z[i] - zLevel) < 1e-9)
                {
                    result.Add(new TransectCoordinate(x[i], z[i]));
                }
                else if (i != x.Length - 1)
                {
                    // When the next point lies on zLevel, it is added on its own iteration, so
                    // this segment is not interpolated as well, which would report that crossing
                    // twice.
                    if (Math.Abs(z[i + 1] - zLevel) < 1e-9)
                    {
                        continue;
                    }
                    // Opposite signs of z - zLevel at the two ends mean the segment crosses
                    // zLevel. Interpolate is called with z and x swapped relative to InterpolateZ,
                    // so it yields the x where z equals zLevel. Example: (0,1) to (10,5) at level
                    // 3 gives x = 5.
                    if (Math.Sign(z[i] - zLevel) != Math.Sign(z[i + 1] - zLevel))
                    {
                        var mx = LinearInterpolator.Interpolate(z[i],x[i],z[i+1],x[i+1], zLevel);
                        result.Add(new TransectCoordinate(mx, zLevel));
                    }
                }
            }

            return result;
        }

        public static double InterpolateZ(this ITransect transect, double x)
        {
            var xCoordinates = transect.XCoordinates.ToArray();
            var zCoordinates = transect.ZCoordinates.ToArray();

            // NaN for an empty profile or for x outside [first x, last x]; because the first and
            // last x serve as bounds, the x coordinates must be ascending.
            if (!xCoordinates.Any() || x < xCoordinates.First() || x > xCoordinates.Last())
            {
                return double.NaN;
            }

            // The search starts from whichever end x is nearer. Example: x 0,10,20 with z 0,4,8
            // and x = 15: 15 - 0 > 20 - 15, so the backward loop runs, finds 10 < 15 < 20 and
            // returns 6.
            int numCoordinates = xCoordinates.Count();

            //x is likely closer to the start of the coordinates
            if (x - xCoordinates.First() <= xCoordinates.Last() - x)
            {
                for (int i = 0; i < numCoordinates; i++)
                {
                    // An exact match returns the stored z unrounded; interpolated values are
                    // rounded to 8 decimals.
                    if (xCoordinates[i] == x)
                    {
                        return zCoordinates[i];
                    }
                    else if (xCoordinates[i] < x && x < xCoordinates[i + 1])
                    {
                        return Math.Round(LinearInterpolator.Interpolate(xCoordinates[i],
                            zCoordinates[i], xCoordinates[i + 1], zCoordinates[i + 1], x), 8);
                    }
                }
            }
            else
            {
                //likely closer to the end of the coordinates
                for (int i = numCoordinates - 1; i > 0; i--)
                {
                    if (xCoordinates[i] == x)
                    {
                        return zCoordinates[i];
                    }
                    else if (xCoordinates[i - 1] < x && x < xCoordinates[i])
                    {
                        return Math.Round(LinearInterpolator.Interpolate(xCoordinates[i - 1],
                            zCoordinates[i - 1], xCoordinates[i], zCoordinates[i], x), 8);
                    }
                }
            }

            // Reached only when no point equals x and no segment brackets it, e.g. when the x
            // coordinates are out of order, or when x is NaN, which passes the range check because
            // every comparison with NaN is false.
            throw new Exception("Something went wrong while interpolating a z value");
        }

        public static IList<double> InterpolateZ(this ITransect transect, IEnumerable<double> xValues)
        {
            var xCoordinates = transect.XCoordinates.ToArray();
            var zCoordinates = transect.ZCoordinates.ToArray();

            // startJ carries over between x values, so each search resumes at the point where the
            // previous one stopped; xValues must be ascending for every value to find its own
            // bracketing segment.
            int startJ = 0;
            var result = new List<double>();

            foreach (var x in xValues)
            {
                // Empty profiles and x outside [XMinimal, XMaximal] give NaN.
                if (transect.NumPoints == 0 || transect.XMinimal > x || transect.XMaximal < x)
                {
                    result.Add(double.NaN);
                }
                else
                {
                    double value = double.NaN;
                    for (int j = startJ; j < transect.NumPoints; j++)
                    {
                        startJ = j;

                        double currentX = xCoordinates[j];

                        if (currentX == x)
                        {
                            value = zCoordinates[j];
                            break;
                        }
                        // The first point past x closes the bracketing segment; at j == 0 there is
                        // no segment to its left, and value stays NaN.
                        if (currentX > x)
                        {
                            if (j == 0)
                            {
                                break;
                            }

                            double previousX = xCoordinates[j - 1];
                            double previousY = zCoordinates[j - 1];
                            double currentY = zCoordinates[j];

                            // When previousX > currentX, nothing is interpolated and value stays
                            // NaN.
                            if (previousX <= currentX)
                            {
                                double grootverschil = Math.Abs(currentX - previousX);
                                double kleinverschil = currentY - previousY;
                                // Linear interpolation from the left point, as previousY plus the
                                // slope times the distance from previousX. Example: (0,0) to
                                // (10,4) at x = 5 gives 0 + 0.4 * 5 = 2; unlike the single-value
                                // overload, this result is not rounded.
                                value = previousY + (kleinverschil / grootverschil) * Math.Abs(previousX - x);

                                break;
                            }

                            //it did not interpolate
                            break;
                        }
                    }

                    result.Add(value);
                }
            }

            return result;
        }

        public static IList<TransectCoordinateWithSteepness> GetProfileCoortdinatesWithSteepness(this ITransect transect)
        {
            var orderedCoorinates = new List<TransectCoordinateWithSteepness>();
            var coordinates = transect.CrossShoreGeometry.ToList();

            for (int i = 0; i < coordinates.Count; ++i)
            {
                // Each point is paired with its next and its previous neighbour, in that argument
                // order. ElementAtOrDefault yields the default for index -1 and for Count, so the
                // first point has no previous neighbour and the last has no next.
                orderedCoorinates.Add(new TransectCoordinateWithSteepness(coordinates.ElementAt(i),
                                                                          coordinates.ElementAtOrDefault(i + 1), 
                                                                          coordinates.ElementAtOrDefault(i - 1)));
            }

            return orderedCoorinates;
        }


        public static ITransect CreateTrimmedProfile(this ITransect transect, double leftBoundary, double rightBoundary)
        {
            // Boundaries are applied, left then right, to a new Transect built from the input
            // rather than to the input itself.
            var trimmedProfile = new Transect(transect);
            trimmedProfile.ApplyLeftBoundary(leftBoundary);
            trimmedProfile.ApplyRightBoundary(rightBoundary);
            return trimmedProfile;
        }

        //Tags the second transect on the first and adds the part of the second transects which lies on the left and 
        //right outside of the original profile
        public static ITransect CreateExtendedProfile(this ITransect transect, ITransect secondTransect)
        {
            // Without a second profile, the method returns a new Transect built from the first, or
            // null when both are null.
            if (secondTransect == null)
            {
                if (transect == null)
                {
                    return null;
                }
                return new Transect(transect);
            }

            var coordinates = transect.CrossShoreGeometry;
            // Only the second profile's points beyond the first's x-range are added. Example: a
            // first profile spanning 0 to 100 and a second spanning -50 to 150 gain the second's
            // points below 0 and above 100.
            coordinates.AddRange(secondTransect.CrossShoreGeometry.Where(c => c.X > transect.XMaximal || c.X < transect.XMinimal));

            // The result is built from the second profile and then given the combined coordinates.
            var result = new Transect(secondTransect);
            result.SetCrossShoreCoordinates(coordinates, true);

            return result;
        }

        public static ITransect CreateFlippedProfile(this ITransect transect, double x = double.NaN)
        {
            var xvalues = transect.XCoordinates.ToArray();
            var generatedXvalues = new List<double>();

            if (double.IsNaN(x))
            {
                // The default mirror position is 0, so each x becomes -x.
                x = 0;
            }

            for (var i = 0; i < xvalues.Count(); ++i)
            {
                // Mirrors each x about the given position: with x = 100, points at 0 and 30 move
                // to 100 and 70. Point order is kept, so ascending x values become descending, and
                // the z values keep their order.
                generatedXvalues.Add(x - xvalues[i]);
            }

            return new Transect(generatedXvalues, transect.ZCoordinates.ToArray()) {Name = transect.Name};
        }

        public static double CumulativeVolume(this ITransect transect, double leftBoundary, double rightBoundary, double bottomBoundary = 0)
        {
            // NaN is rejected here because the clipping methods would silently skip a NaN bottom,
            // and the integration would then return NaN.
            CheckBottomBoundary(bottomBoundary, transect);

            // Left and right clipping run first so that the interval ends carry interpolated
            // points. The bottom clip then drops interior points at or below bottomBoundary and
            // raises end points to it, so the integral only counts material above that level.
            ITransect trimmedTransect = new Transect(transect);
            trimmedTransect.ApplyLeftBoundary(leftBoundary);
            trimmedTransect.ApplyRightBoundary(rightBoundary);
            trimmedTransect.ApplyBottomBoundary(bottomBoundary);
            var volume = trimmedTransect.CumulativeVolume(bottomBoundary);
            return volume;
        }
        
        public static double CumulativeVolume(this ITransect transect, double leftBoundary, double rightBoundary, double bottomBoundary, double topBoundary)
        {
            CheckBottomBoundary(bottomBoundary, transect);

            ITransect trimmedTransect = new Transect(transect);
            trimmedTransect.ApplyLeftBoundary(leftBoundary);
            trimmedTransect.ApplyRightBoundary(rightBoundary);
            trimmedTransect.ApplyBottomBoundary(bottomBoundary);
            // The top clip runs last, capping the profile at topBoundary, so the volume covers
            // only the band between the two levels.
            trimmedTransect.ApplyTopBoundary(topBoundary);
            var volume = trimmedTransect.CumulativeVolume(bottomBoundary);
            return volume;
        }

        private static void CheckBottomBoundary(double bottomBoundary, ITransect transect)
        {
            if (double.IsNaN(bottomBoundary))
            {
                throw new ArgumentException("Bottom boundary should not be NaN");
            }
        }

        //Calculates the cummulative volume up to the bottom boundary
        //applies trapezoidal integration rule
        private static double CumulativeVolume(this ITransect transect, double bottomBoundary)
        {
            var x = transect.XCoordinates.ToArray();
            var z = transect.ZCoordinates.ToArray();
            var length = x.Count();
            var result = 0.0;

            for (var i = 0; i < length - 1; ++i)
            {
                // Trapezoid rule: each segment adds its width times its mean height above
                // bottomBoundary. Example: (0,2) to (10,4) with bottom 0 adds 10 * 3 = 30.
                // Segments with decreasing x, or lying below bottomBoundary, add negative amounts.
                result += (x[i + 1] - x[i])*(((z[i + 1] + z[i])/2) - bottomBoundary);
            }

            return result;
        }

        public static void ApplyBottomBoundary(this ITransect transect, double bottomBoundary)
        {
            // No-op when the boundary is at or below the lowest point, or is NaN.
            if (bottomBoundary <= transect.ZMinimal || double.IsNaN(bottomBoundary))
            {
                return;
            }

            // Crossings with bottomBoundary go into the lists first, followed by the kept points,
            // so the lists are not in x order when they reach SetCrossShoreCoordinates.
            var newPoints = transect.HorizontalIntersections(bottomBoundary);
            var xcoordinates = transect.XCoordinates.ToArray();
            var zcoordinates = transect.ZCoordinates.ToArray();
            var xList = new List<double>();
            var zList = new List<double>();

            //FirstConstraint((the ones on the z line)
            xList.AddRange(newPoints.Select(c => c.X));
            zList.AddRange(newPoints.Select(c => c.Z));

            for (int i = 0; i < xcoordinates.Length; i++)
            {
                // Points above the boundary are kept and interior points at or below it are
                // dropped, while a first or last point below it is kept with z raised to
                // bottomBoundary. Example: (0,0),(10,4),(20,0) at bottom 2 give crossings
                // (5,2),(15,2), then (0,2),(10,4),(20,2). An end point exactly on the boundary is
                // already among the crossings.
                if (zcoordinates[i] > bottomBoundary)
                {
                    xList.Add(xcoordinates[i]);
                    zList.Add(zcoordinates[i]);
                }
                else if (i == 0 || i == xcoordinates.Length - 1) //Intersection of the last part of the profile.
                {
                    if (zcoordinates[i] < bottomBoundary)
                    {
                        xList.Add(xcoordinates[i]);
                        zList.Add(bottomBoundary);
                    }
                }
            }

            transect.SetCrossShoreCoordinates(xList, zList, true);
        }

        public static void ApplyBottomBoundary(this ITransect transect, ITransect otherTransect)
        {
            // No-op when the other profile lies wholly at or below this one's lowest point.
            if (otherTransect.ZMaximal <= transect.ZMinimal)
            {
                return;
            }

            var transectXcoordinates = transect.XCoordinates.ToArray();
            var transectZcoordinates = transect.ZCoordinates.ToArray();
            var otherXcoordinates = otherTransect.XCoordinates.ToArray();
            var otherZcoordinates = otherTransect.ZCoordinates.ToArray();
            var xList = new List<double>();
            var zList = new List<double>();
            // The result is the upper envelope: the crossings, this profile's points at or above
            // the other, and the other's points strictly above this one. The strict comparison
            // keeps a vertex shared by both profiles only once from the two loops.
            var intersections = transect.Intersections(otherTransect);

            xList.AddRange(intersections.Select(c => c.X));
            zList.AddRange(intersections.Select(c => c.Z));

            for (int i = 0; i < transectXcoordinates.Length; i++)
            {
                // InterpolateZ returns NaN outside the other profile's x-range, and every
                // comparison with NaN is false, so points beyond the overlap are dropped.
                if (transectZcoordinates[i] >= otherTransect.InterpolateZ(transectXcoordinates[i]))
                {
                    xList.Add(transectXcoordinates[i]);
                    zList.Add(transectZcoordinates[i]);
                }
            }

            for (int i = 0; i < otherXcoordinates.Length; i++)
            {
                if (otherZcoordinates[i] > transect.InterpolateZ(otherXcoordinates[i]))
                {
                    xList.Add(otherXcoordinates[i]);
                    zList.Add(otherZcoordinates[i]);
                }
            }

            transect.SetCrossShoreCoordinates(xList, zList, true);
        }

        public static void ApplyTopBoundary(this ITransect transect, double topBoundary)
        {
            // No-op when the boundary is at or above the highest point, or is NaN.
            if (topBoundary >= transect.ZMaximal || double.IsNaN(topBoundary))
            {
                return;
            }

            var x = transect.XCoordinates.ToArray();
            var z = transect.ZCoordinates.ToArray();
            var xList = new List<double>();
            var zList = new List<double>();
            var newPoints = transect.HorizontalIntersections(topBoundary);
            xList.AddRange(newPoints.Select(c => c.X));
            zList.AddRange(newPoints.Select(c => c.Z));
            for (int i = 0; i < x.Length; i++)
            {
                // Points at or below topBoundary are kept, and a first or last point above it is
                // kept with z lowered to topBoundary; interior points above it are dropped.
                if (z[i] <= topBoundary)
                {
                    xList.Add(x[i]);
                    zList.Add(z[i]);
                }
                if ((i == 0 || i == x.Length - 1) && z[i] > topBoundary) //Intersection of the last part of the profile.
                {
                    xList.Add(x[i]);
                    zList.Add(topBoundary);
                }
            }

            transect.SetCrossShoreCoordinates(xList, zList, true);
        }

        public static void ApplyTopBoundary(this ITransect transect, ITransect otherTransect)
        {
            // No-op when the other profile lies wholly at or above this one's highest point.
            if (otherTransect.ZMinimal >= transect.ZMaximal)
            {
                return;
            }

            var transectXcoordinates = transect.XCoordinates.ToArray();
            var transectZcoordinates = transect.ZCoordinates.ToArray();

            //Do not work out of bounds!
            if (otherTransect.XMaximal > transect.XMaximal && otherTransect.XMinimal < transect.XMaximal)
            {
                // Gives otherTransect a vertex at each end of this profile's x-range that it
                // extends past, so that the lower envelope can reach this profile's ends; this
                // changes otherTransect itself.
                otherTransect.AddCoordinate(transect.XMaximal, otherTransect.InterpolateZ(transect.XMaximal), true);
            }

            if (otherTransect.XMinimal < transect.XMinimal && otherTransect.XMaximal > transect.XMinimal)
            {
                otherTransect.AddCoordinate(transect.XMinimal, otherTransect.InterpolateZ(transect.XMinimal), true);
            }

            // The other profile's arrays are read after the end vertices were added, while this
            // profile's arrays were read before.
            var otherXcoordinates = otherTransect.XCoordinates.ToArray();
            var otherZcoordinates = otherTransect.ZCoordinates.ToArray();
            var xList = new List<double>();
            var zList = new List<double>();
            var intersections = transect.Intersections(otherTransect);

            xList.AddRange(intersections.Select(c => c.X));
            zList.AddRange(intersections.Select(c => c.Z));

            // Lower envelope: this profile's points at or below the other, then the other's points
            // strictly below this one. Points outside either profile's x-range get NaN from
            // InterpolateZ and are dropped.
            for (int i = 0; i < transectXcoordinates.Length; i++)
            {
                if (transectZcoordinates[i] <= otherTransect.InterpolateZ(transectXcoordinates[i]))
                {
                    xList.Add(transectXcoordinates[i]);
                    zList.Add(transectZcoordinates[i]);
                }
            }

            for (int i = 0; i < otherXcoordinates.Length; i++)
            {
                if (otherZcoordinates[i] < transect.InterpolateZ(otherXcoordinates[i]))
                {
                    xList.Add(otherXcoordinates[i]);
                    zList.Add(otherZcoordinates[i]);
                }
            }

            transect.SetCrossShoreCoordinates(xList, zList, true);
        }

        public static void ApplyRightBoundary(this ITransect transect, double xMaximumBoundary)
        {
            // No-op past the right end or for NaN; otherwise the points left of the boundary are
            // kept and an interpolated end point is appended.
            if (xMaximumBoundary > transect.XMaximal || double.IsNaN(xMaximumBoundary))
            {
                return;
            }
            
            var allXs = transect.XCoordinates.ToArray();
            var allYs = transect.ZCoordinates.ToArray();
            var resultX = new List<double>();
            var resultY = new List<double>();

            // The loop stops at the first point past the boundary, which relies on ascending x.
            // Example: x 0,10,20 with z 0,4,8 and boundary 15 keeps 0 and 10 and appends (15,6).
            for (var i = 0; i < transect.NumPoints; i++)
            {
                if (allXs[i] <= xMaximumBoundary)
                {
                    resultX.Add(allXs[i]);
                    resultY.Add(allYs[i]);
                }
                else
                {
                    break;
                }
            }

            var zvalue = transect.InterpolateZ(xMaximumBoundary);

            resultX.Add(xMaximumBoundary);
            resultY.Add(zvalue);

            transect.SetCrossShoreCoordinates(resultX, resultY, true);
        }

        public static void ApplyLeftBoundary(this ITransect transect, double xMinimumBoundary)
        {
            // No-op left of the left end or for NaN.
            if (xMinimumBoundary < transect.XMinimal || double.IsNaN(xMinimumBoundary))
            {
                return;
            }

            var allXs = transect.XCoordinates.ToArray();
            var allYs = transect.ZCoordinates.ToArray();
            var resultX = new List<double>();
            var resultY = new List<double>();
            
            // Walks from the last point down to index 1, collecting points at or right of the
            // boundary in descending x order. Index 0 is never visited; when the boundary equals
            // XMinimal, the appended boundary point takes its place. Example: x 0,10,20 with z
            // 0,4,8 and boundary 5 gives 20, 10, then (5,2).
            for (var i = transect.NumPoints-1; i > 0; --i)
            {
                if (allXs[i] >= xMinimumBoundary)
                {
                    resultX.Add(allXs[i]);
                    resultY.Add(allYs[i]);
                }
                else
                {
                    break;
                }
            }

            var zvalue = transect.InterpolateZ(xMinimumBoundary);

            resultX.Add(xMinimumBoundary);
            resultY.Add(zvalue);

            transect.SetCrossShoreCoordinates(resultX, resultY, true);
        }
    }
}
