/*
 * Builds a six-point profile from the characteristics, with land to the left of X = 0, and then
 * mirrors X so that land ends up positive. It also picks this profile or the measured transect.
 */
using System;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    public static class ProfileDefinitionExtensions
    {
        private const double LandwardExtend = 20.0;
        private const double CrestSlope = 1.0/100;

        public static ITransect ConstructProfileFromCharacteristics(this ProfileDefinition definition)
        {
            var coordinates = new TransectCoordinate[6];

            // add initial points in order default from left to right
            coordinates[3] = new TransectCoordinate (0, definition.CrestLevel);
            coordinates[2] = new TransectCoordinate(-definition.Width, definition.CrestLevel - definition.Width * CrestSlope);
            // With the defaults, the back slope drops from 4.9 to 0 over 4.9/(1/15) = 73.5, so X =
            // -83.5.
            coordinates[1] = new TransectCoordinate( -(definition.Width) - (((definition.CrestLevel - definition.Width*CrestSlope) - definition.LandLevel)/definition.BackSlope) , definition.LandLevel);

            // add intermediate points to ensure a straight dune slope
            if (coordinates[2].Z < coordinates[1].Z)
            {
                coordinates[2] = new TransectCoordinate(LinearInterpolator.Interpolate(coordinates[3].Z, coordinates[3].X,
                                                                 coordinates[2].Z, coordinates[2].X, coordinates[1].Z), coordinates[1].Z);
            } else if (Math.Abs(coordinates[2].Z - coordinates[1].Z) < 1e-8)
            {
                coordinates[1].X = coordinates[1].X + CrestSlope;
            }

            coordinates[0]= new TransectCoordinate(coordinates[1].X - LandwardExtend, coordinates[1].Z);

            // With the defaults, the toe lies at (5+5)/0.125 = 80 and the offshore point at 80 +
            // 7/0.01 = 780, before mirroring.
            coordinates[4] = new TransectCoordinate(coordinates[3].X + ((coordinates[3].Z - definition.ToeDepth) / definition.BeachSlope), definition.ToeDepth);
            coordinates[5] = new TransectCoordinate(coordinates[4].X + ((coordinates[4].Z - definition.OffshoreDepth) / definition.ForeShoreSlope ), definition.OffshoreDepth);

            foreach (var coordinate in coordinates)
            {
                coordinate.X = -coordinate.X;
            }

            return new Transect(coordinates);
        }

        /// <summary>
        /// Returns the stored transect reference, or builds a new profile on each call.
        /// </summary>
        public static ITransect GetCalculationProfile(this ProfileDefinition definition)
        {
            return definition.ConstructFromMeasurement
                       ? definition.MeasuredTransect
                       : ConstructProfileFromCharacteristics(definition);
        }
    }
}
