/*
 * Converts a distance along a transect into a map coordinate from the transect's origin and angle
 * in degrees; the overloads only unpack the origin and angle.
 */
using System;
using NetTopologySuite.Geometries;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    public static class TransectHelper
    {
        public static Coordinate CrossShore2Coordinate(double x, double x0, double y0, double angle)
        {
            var radAngle = DegreeToRadian(angle);
            // The angle turns clockwise from the positive y axis, so angle 90 and x 10 give (x0 +
            // 10, y0).
            return new Coordinate(x0 + x * Math.Sin(radAngle), y0 + x * Math.Cos(radAngle));
        }

        public static Coordinate CrossShore2Coordinate(double x, ITransect transect)
        {
            return CrossShore2Coordinate(x, transect.X0, transect.Y0, transect.Angle);
        }

        public static Coordinate CrossShore2Coordinate(double x, TransectLocation location)
        {
            return CrossShore2Coordinate(x, location.X, location.Y, location.Angle);
        }

        private static double DegreeToRadian(double angle)
        {
            return angle*(Math.PI/180);
        }
    }
}
