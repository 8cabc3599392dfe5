using System;

namespace DalreNix.Plugins.MorphAn.Domain
{
    /// <summary>
    /// A coordinate object to store the steepness of the transect.
    /// The steepness is calculated on both sides of the coordinate.
    /// The steepness value of the first coordinate is NaN on the left side,
    /// and the steepness of the last coordinate is NaN on the right side.
    /// </summary>
    public class TransectCoordinateWithSteepness : TransectCoordinate
    {
        /// <summary>
        /// Creates a transectCoordinateWithSteepness (x ,z, SteepnessRight, SteepnessLeft) 
        /// using the supplied transectCoordinate (x, z) and the supplied previous and next coordinates.
        /// </summary>
        public TransectCoordinateWithSteepness(TransectCoordinate coordinate, TransectCoordinate nextCoordinate, TransectCoordinate previousCoordinate)
        {
            // Only the centre point is required; a null neighbour gives NaN on that side.
            if (coordinate == null)
            {
                throw new ArgumentNullException("coordinate");
            }

            X = coordinate.X;
            Z = coordinate.Z;

            // For coordinate (2, 1) and next (4, 3): (1 - 3) / (2 - 4) = 1.
            SteepnessRight = (nextCoordinate != null) ? CalculateSteepness(nextCoordinate.X, nextCoordinate.Z) : double.NaN;
            // The same formula is used on both sides, so a rise from left to right gives a
            // positive value on either side.
            SteepnessLeft = (previousCoordinate != null) ? CalculateSteepness(previousCoordinate.X, previousCoordinate.Z) : double.NaN;
        }

        /// <summary>
        /// The steepness of the transect on the left side of this object.
        /// The steepness is NaN for the first point of the transect.
        /// </summary>
        public double SteepnessLeft { get; private set; }

        /// <summary>
        /// The steepness of the transect on the right side of this object.
        /// The steepness is NaN for the last point of the transect.
        /// </summary>
        public double SteepnessRight { get; private set; }

        /// <summary>
        /// Uses this point's X and Z, so they must be set before this is called. An equal X gives a
        /// zero divisor: the double result is an infinity, or NaN when Z also matches, and no
        /// exception is thrown.
        /// </summary>
        private double CalculateSteepness(double xPoint, double zPoint)
        {
            return (Z - zPoint) / (X - xPoint);
        }
    }
}
