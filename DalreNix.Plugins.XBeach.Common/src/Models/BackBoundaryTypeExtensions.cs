/*
 * Maps each back boundary type to a localized explanation string taken from the resource file, for
 * showing to a user.
 */
using DalreNix.Plugins.XBeach.Common.Properties;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    public static class BackBoundaryTypeExtensions
    {
        /// <summary>
        /// Constant, offshore-varying and dry each get their own text; any other value, including
        /// an undefined cast integer, falls through to the generic unknown-type text.
        /// </summary>
        public static string GetExplanation(this BackBoundaryType type)
        {
            switch (type)
            {
                case BackBoundaryType.Constant:
                    return Resources.BackBoundaryTypeExtensions_GetExplanation_Applies_a_constant_water_level_at_the_back_side_of_the_model;
                case BackBoundaryType.VaryingWithOffShoreWaterLevel:
                    return Resources.BackBoundaryTypeExtensions_GetExplanation_Use_the_varying_offshore_tide_boundary_condition_at_the_back_of_the_model;
                case BackBoundaryType.Dry:
                    return Resources.BackBoundaryTypeExtensions_GetExplanation_Applies_a_water_level_at_the_back_boundary_of_the_model_0_5_meters_lower_than_the_most_landward_grid_point;
                default:
                    return Resources.BackBoundaryTypeExtensions_GetExplanation_Unknown_type;
            }
        }
    }
}
