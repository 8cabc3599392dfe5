/*
 * Holds the tide boundary input for an XBeach model: a water level (m AD) over time in seconds
 * from zero, interpolated linearly and held constant outside the given times. It also holds
 * settings for a constant water level and for the back boundary.
 */
namespace DalreNix.Plugins.XBeach.Common.Models
{
    using ObraZo.Functions;
    using ObraZo.Functions.Generic;
    using ObraZo.Units;

    public class XBeachTideBoundaryCondition : Function
    {
        public XBeachTideBoundaryCondition()
        {
            Name = "Tide";

            Arguments.Add(new Variable<double>("Time")
            {
                MinValidValue = 0.0,
                InterpolationType = InterpolationType.Linear,
                ExtrapolationType = ExtrapolationType.Constant,
                Unit = new Unit("s", "s")
            });
            Components.Add(new Variable<double>("Water level", new Unit("m AD", "m AD")));

            // The back boundary settings keep their default values.
            UseConstantWaterLevel = false;
            WaterLevel = 0.0;
        }

        public bool UseConstantWaterLevel { get; set; }

        public double WaterLevel { get; set; }

        public BackBoundaryType BackBoundaryType { get; set; }

        public double ConstantBackBoundaryWaterLevel { get; set; }

        public override object Clone(bool copyValues = false, bool skipArguments = false, bool skipComponents = false)
        {
            // The cast requires base.Clone to return this type, and the four plain settings are
            // copied by hand so that the clone keeps them.
            var tideBoundaryCondition = (XBeachTideBoundaryCondition) base.Clone(copyValues, skipArguments, skipComponents);
            tideBoundaryCondition.UseConstantWaterLevel = UseConstantWaterLevel;
            tideBoundaryCondition.WaterLevel = WaterLevel;
            tideBoundaryCondition.BackBoundaryType = BackBoundaryType;
            tideBoundaryCondition.ConstantBackBoundaryWaterLevel = ConstantBackBoundaryWaterLevel;

            return tideBoundaryCondition;
        }
    }
}
