/*
 * Presents a ProfileDefinition read-only in a property grid, because every property has a getter
 * and no setter. With no data object each property falls back to false, an empty array or NaN
 * instead of throwing. Numeric values are rounded to four decimals for display only. Measured
 * coordinates are wrapped in new TransectCoordinateProperties objects on every read.
 */
using System.ComponentModel;
using System.Linq;
using DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
    [DisplayName("Profile")]
    public class XBeachGravelProfileDefinitionProperties :
        ObraZo.Shell.Gui.ObjectProperties<ProfileDefinition>
    {
        [Category("General")]
        [DisplayName("Construct from measurement")]
        [Description("Determines whether the calculated profile is constructed from the measured profile or the parametric input")]
        public bool ConstructFromMeasurement {
            // Reports false when no profile is attached.
            get { return data != null && data.ConstructFromMeasurement; }
        }

        [Category("Measured input")]
        [DisplayName("Measured profile coordinates")]
        [TypeConverter(typeof (ObraZo.Shell.Gui.ExpandableArrayConverter))]
        [Description("Imported or manually edited profile")]
        public TransectCoordinateProperties[] Coordinates {
            get {
                // All three links must be present. If any is null the grid gets an empty array and
                // shows no rows instead of failing.
                if (data != null
                    && data.MeasuredTransect != null
                    && data.MeasuredTransect.CrossShoreGeometry != null)
                    return data.MeasuredTransect.CrossShoreGeometry.Select(p => new TransectCoordinateProperties(p)).ToArray();
                return new TransectCoordinateProperties[0];
            }
        }

        [Category("Parametric input")]
        [DisplayName("Crest level")]
        [Description("Level of the crest of the profile in m")]
        public double CrestLevel {
            // Rounds to four decimals with Math.Round's default midpoint-to-even rule, so a crest
            // level of 2.345678 shows as 2.3457; with no data it shows NaN.
            get { return data != null ? System.Math.Round(data.CrestLevel,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Land level")]
        [Description("Level of land behind the barrier m")]
        public double LandLevel {
            get { return data != null ? System.Math.Round(data.LandLevel,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Toe depth")]
        [Description("Depth of the toe of the barrier m")]
        public double ToeDepth {
            get { return data != null ? System.Math.Round(data.ToeDepth,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Offshore depth")]
        [Description("Depth at the offshore boundary of the profile m")]
        public double OffshoreDepth {
            get { return data != null ? System.Math.Round(data.OffshoreDepth,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Width")]
        [Description("Width of the barrier in m")]
        public double Width {
            get { return data != null ? System.Math.Round(data.Width,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Foreshore slope")]
        [Description("Slope in front of the toe of the barrier")]
        public double ForeShoreSlope {
            // The same four-decimal rounding cuts precision on small slopes: 1/30 shows as 0.0333.
            get { return data != null ? System.Math.Round(data.ForeShoreSlope,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Beach slope")]
        [Description("Slope of the front of the barrier (towards the toe)")]
        public double BeachSlope {
            get { return data != null ? System.Math.Round(data.BeachSlope,4) : double.NaN; }
        }

        [Category("Parametric input")]
        [DisplayName("Backslope")]
        [Description("Slope behind the barrier towards land level")]
        public double BackSlope {
            get { return data != null ? System.Math.Round(data.BackSlope,4) : double.NaN; }
        }
    }
}
