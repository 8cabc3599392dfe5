/*
 * A time series of water levels at the tide boundary, with time in seconds from zero using
 * constant interpolation and no extrapolation, plus settings for a constant water level and the
 * back boundary.
 */
using ObraZo.Functions;
using ObraZo.Functions.Generic;
using ObraZo.Units;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    public class XBeachTideBoundaryCondition : Function
    {
        public XBeachTideBoundaryCondition()
        {
            Name = "Tide";
            Arguments.Add(new Variable<double>("Time")
                          {
                              MinValidValue = 0.0,
                              InterpolationType = InterpolationType.Constant,
                              ExtrapolationType = ExtrapolationType.None,
                              Unit = new Unit("s", "s")
                          });
            Components.Add(new Variable<double>("Water level", new Unit("m AD", "m AD")));

            UseConstantWaterLevel = false;
            WaterLevel = 0.0;
        }

        public virtual bool UseConstantWaterLevel { get; set; }

        public virtual double WaterLevel { get; set; }

        public virtual BackBoundaryType BackBoundaryType { get; set; }

        public virtual double ConstantBackBoundaryWaterLevel { get; set; }

        /// <summary>
        /// The base clone does not know the extra properties, so they are copied here after the
        /// arguments and components.
        /// </summary>
        public override object Clone(bool copyValues, bool skipArguments, bool skipComponents)
        {
            var clone = (XBeachTideBoundaryCondition) base.Clone(copyValues, skipArguments, skipComponents);
            
            clone.UseConstantWaterLevel = UseConstantWaterLevel;
            clone.WaterLevel = WaterLevel;
            clone.BackBoundaryType = BackBoundaryType;
            clone.ConstantBackBoundaryWaterLevel = ConstantBackBoundaryWaterLevel;

            return clone;
        }
    }
}
