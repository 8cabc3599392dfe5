/*
 * Holds tunable grid-optimization parameters as mutable properties, seeds them with defaults in
 * the constructor, and copies them through a reflection-based memberwise clone.
 */
namespace DalreNix.Plugins.XBeach.Common.Models
{
    [ObraZo.Utils.Aop.Entity]
    public class GridOptimizationSettings : ObraZo.Utils.Data.Unique<long>, ObraZo.Utils.IDeepCloneable
    {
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
            // ZDryPoints starts as NaN rather than a number, so every comparison against it is
            // false until a caller assigns a value.
            ZDryPoints = double.NaN;
            ZMinimal = -12;
            Gravitation = 9.81;
        }

        public bool NonHydrosatic { get; set; }

        public double DxMaximum { get; set; }

        public double DxDryPoints { get; set; }

        public double DxMinimal { get; set; }

        public double DtReference { get; set; }

        public double CourantNumber { get; set; }

        public int PointsPerWaveLength { get; set; }

        public double MaximumFactor { get; set; }

        public double DepthFactor { get; set; }

        public double ZDryPoints { get; set; }

        public double Gravitation { get; set; }

        public double ZMinimal { get; set; }

        public object DeepClone()
        {
            // Every property here is a bool, int or double, so a field-by-field copy leaves the
            // clone sharing no property state with this instance.
            return ObraZo.Utils.Reflection.TypeUtils.MemberwiseClone(this);
        }
    }
}
