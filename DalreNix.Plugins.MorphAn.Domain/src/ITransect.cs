using System;
using System.Collections.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Data;
using DalreNix.Plugins.MorphAn.Domain.Serializable;

namespace DalreNix.Plugins.MorphAn.Domain
{
    /// <summary>
    /// Defines a transect
    /// </summary>
    public interface ITransect : IUnique<long>, INameable, ITimeDependent, IComparable, ICloneable
    {
        /// <summary>
        /// The transect location of the transect
        /// </summary>
        TransectLocation TransectLocation { get; }
        
        /// <summary>
        /// The time when the transect was measured, which may differ from the time in the data
        /// </summary>
        DateTime TimeMeasured { get; }
        
        /// <summary>
        /// The coordinates describing the bathymetry
        /// </summary>
        IList<TransectCoordinate> CrossShoreGeometry { get; }

        /// <summary>
        /// The x coordinates, which are equal to the crossshore coordinates
        /// </summary>
        double[] XCoordinates { get; }
        
        /// <summary>
        /// The z coordinates, which are equal to the depth coordinates
        /// </summary>
        double[] ZCoordinates { get; }

        /// <summary>
        /// The length of the transect
        /// </summary>
        double Length { get; }
        
        /// <summary>
        /// The number of coordinates
        /// </summary>
        int NumPoints { get; }
        
        /// <summary>
        /// The minimum x coordinate
        /// </summary>
        double XMinimal { get; }
        
        /// <summary>
        /// The maximum x coordinate
        /// </summary>
        double XMaximal { get; }
        
        /// <summary>
        /// The highest z value
        /// </summary>
        double ZMaximal { get; }
        
        /// <summary>
        /// The lowest z value
        /// </summary>
        double ZMinimal { get; }
        
        /// <summary>
        /// The x0 location (left bottom of the map) of the transect
        /// </summary>
        double X0 { get; }

        /// <summary>
        /// The y0 location (left bottom of the map) of the transect
        /// </summary>
        double Y0 { get; }

        /// <summary>
        /// The type of the transect, <see cref="TransectType"/> for more information
        /// </summary>
        TransectType Type { get; set; }

        /// <summary>
        /// The angle of the transect
        /// </summary>
        double Angle { get; }

        /// <summary>
        /// Add a new coordinate to the transect
        /// </summary>
        /// <param name="x">The x coordinate</param>
        /// <param name="z">The z coordinate</param>
        /// <param name="removeDuplicates">If true removes coordinates with the same x coordinates (i.e. removes the old ones)/></param>
        void AddCoordinate(double x, double z, bool removeDuplicates = true);

        /// <summary>
        /// Adding multiple coordinates to the transect
        /// </summary>
        /// <param name="x">All x coordinates</param>
        /// <param name="z">All z coordinates</param>
        /// <param name="removeDuplicates">If true removes coordinates with the same x coordinates (i.e. removes the old ones)/></param>
        void AddCoordinateRange(IEnumerable<double> x, IEnumerable<double> z, bool removeDuplicates = true);

        /// <summary>
        /// Adding multiple coordinates to the transect
        /// </summary>
        /// <param name="coordinates">All coordinates</param>
        /// <param name="removeDuplicates">If true removes coordinates with the same x coordinates (i.e. removes the old ones)/></param>
        void AddCoordinateRange(IEnumerable<TransectCoordinate> coordinates, bool removeDuplicates = true);

        /// <summary>
        /// Removes all crossshore coordinates set multiple <see cref="TransectCoordinate"/>s.
        /// </summary>
        /// <param name="x">The x coordinates</param>
        /// <param name="z">The z coordinates</param>
        /// <param name="removeDuplicates">If true removes coordinates with the same x coordinates (i.e. removes the old ones)/></param>
        void SetCrossShoreCoordinates(IEnumerable<double> x, IEnumerable<double> z, bool removeDuplicates = true);

        /// <summary>
        /// Removes all crossshore coordinates and setd the <see cref="TransectCoordinate"/>s.
        /// </summary>
        /// <param name="coordinates">The coordinates to apply on the transect</param>
        /// <param name="removeDuplicates">If true removes coordinates with the same x coordinates (i.e. removes the old ones)/></param>
        void SetCrossShoreCoordinates(IEnumerable<TransectCoordinate> coordinates, bool removeDuplicates = true);

        /// <summary>
        /// Add a deltaX to all x coordinates
        /// </summary>
        /// <param name="deltaX">The delta to apply</param>
        void IncreaseXValues(double deltaX);

        /// <summary>
        /// Creates a deep clone of the transect
        /// </summary>
        ITransect Clone();

        /// <summary>
        /// Creates a string represenation of the transect
        /// </summary>
        /// <returns>A string</returns>
        string ToString();
    }
}
