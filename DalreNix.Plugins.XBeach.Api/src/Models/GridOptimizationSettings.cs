using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    [Entity]
    public class GridOptimizationSettings : Unique<long>, IDeepCloneable
    {
        /// <summary>
        /// Defaults: the spacing caps are in the same length unit as the bed levels, the time step
        /// is taken at DtReference, and gravity is 9.81.
        /// </summary>
        public GridOptimizationSettings()
        {
            NonHydrosatic = true;
            DxMaximum = 10;
            DxDryPoints = 0.75;
            DxMinimal = 0.1;
            DtReference = 4;
            CourantNumber = 0.9;
            PointsPerWaveLength = 25;
            MaximumFactor = 1.15;
            DepthFactor = 0.5;
            // NaN marks the dry-point bed level as unset, so callers should test it with
            // double.IsNaN rather than by comparing against a number.
            ZDryPoints = double.NaN;
            ZMinimal = -12;
            Gravitation = 9.81;
        }

        public bool NonHydrosatic { get; set; }

        /// <summary>
        /// Maximum the grid spacing 
        /// </summary>
        public double DxMaximum { get; set; }

        public double DxDryPoints { get; set; }

        public double DxMinimal { get; set; }

        /// <summary>
        /// Reference time to calculate the computational time step at. 
        /// </summary>
        public double DtReference { get; set; }

        public double CourantNumber { get; set; }

        public int PointsPerWaveLength { get; set; }

        /// <summary>
        /// Maximum growth factor for the grid spacing in X and Y
        /// </summary>
        public double MaximumFactor { get; set; }

        public double DepthFactor { get; set; }

        public double ZDryPoints { get; set; }

        /// <summary>
        /// Gravitational constant
        /// </summary>
        public double Gravitation { get; set; }

        public double ZMinimal { get; set; }

        /// <summary>
        /// Every member is a value type, so a memberwise copy is fully independent of the original.
        /// </summary>
        public object DeepClone()
        {
            return this.MemberwiseClone<GridOptimizationSettings>();
        }
    }
}
