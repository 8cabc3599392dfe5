using System.Drawing;
using DalreNix.Plugins.MorphAn.Domain.Properties;

namespace DalreNix.Plugins.MorphAn.Domain
{
    /// <summary>
    /// Class <see cref="DalreNix.Plugins.MorphAn.Domain.TransectTypeExtensions"/> contains static extension methods for the <see cref="DalreNix.Plugins.MorphAn.Domain.TransectType"/>.
    /// </summary>
    public static class TransectTypeExtensions
    {
        /// <summary>
        /// Gets the display string for the transect type.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Display string for the <see cref="TransectType" />.</returns>
        public static string ToDisplayString(this TransectType type)
        {
            // Every enum value must have a case here; an unlisted value throws instead of
            // returning a default text.
            switch (type)
            {
                case TransectType.DryMeasurement:
                    return Resources.TransectTypeConverter_MeasurementTypeString_Height_Measurement;
                case TransectType.WetMeasurement:
                    return Resources.TransectTypeConverter_MeasurementTypeString_Loding;
                case TransectType.Interpolated:
                    return Resources.TransectTypeConverter_MeasurementTypeString_Interpolated_values;
                case TransectType.JarkusMeasurement:
                    return Resources.TransectTypeConverter_MeasurementTypeString_Jarkus_Measurement;
                case TransectType.HelpGroin:
                    return Resources.TransectTypeConverter_MeasurementTypeString_Help_Groin;
                case TransectType.ExtendedGroin:
                    return Resources.TransectTypeConverter_MeasurementTypeString_Extended_Groin;
                case TransectType.Edited:
                    return "Edited transect";
                default:
                    throw new System.ArgumentOutOfRangeException("TransectType unknown");
            }
        }

        /// <summary>
        /// Returns the correct type id for the current type.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Type id.</returns>
        public static int ToTypeId(this TransectType type)
        {
            // Types that have no id map to -1, and the default case does the same for any other
            // value.
            switch (type)
            {
                case TransectType.DryMeasurement:
                    return 1;
                case TransectType.WetMeasurement:
                    return 5;
                case TransectType.Interpolated:
                    return 3;
                case TransectType.JarkusMeasurement:
                case TransectType.HelpGroin:
                case TransectType.ExtendedGroin:
                    return -1;
                case TransectType.Edited:
                    return 6;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Gets the color for the transect type.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Color for the <see cref="TransectType" />.</returns>
        public static Color ToColor(this TransectType type)
        {
            // Only measured, interpolated and edited types have their own colour; all others are
            // drawn in black.
            switch (type)
            {
                case TransectType.DryMeasurement:
                    return Color.SandyBrown;
                case TransectType.WetMeasurement:
                    return Color.Blue;
                case TransectType.Interpolated:
                    return Color.Tomato;
                case TransectType.Edited:
                    return Color.DarkSeaGreen;
                default:
                    return Color.Black;
            }
        }
    }
}
