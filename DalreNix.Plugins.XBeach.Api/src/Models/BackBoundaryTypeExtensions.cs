/*
 * Maps a BackBoundaryType value to a sentence explaining how the water level at the model's back
 * boundary is set, for display next to the choice.
 */
using System;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    public static class BackBoundaryTypeExtensions
    {
        public static string GetExplanation(this BackBoundaryType type)
        {
            switch (type)
            {
                case BackBoundaryType.Constant:
                    return "Applies a constant water level at the back side of the model";
                case BackBoundaryType.VaryingWithOffShoreWaterLevel:
                    return "Use the varying offshore tide boundary condition at the back of the model";
                case BackBoundaryType.Dry:
                    return "Applies a water level at the back boundary of the model 0.5 meters lower than the most landward gridpoint";
            }
            // Reached by any value without a case above, such as an integer cast to the enum that
            // names no member.
            throw new NotSupportedException("Unknown type");
        }
    }
}
