/*
 * Builds a new output provider holding only the part of the main input that the operation's
 * polygon and point masks select, handling coverages, point clouds and plain feature collections.
 * CropOperation and EraseOperation follow the same path: OnExecute packs the masks into a
 * FeatureProviderMask, a dispatcher picks a branch by the input provider's feature type, and each
 * branch assigns Output.Provider. The two classes differ only in that EraseOperation sets
 * FilterInterior to false on the mask, and the mask's handling of that flag decides which region
 * is kept.
 */
using System.Linq;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Utils.Aop;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using log4net;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.CoordinateSystems;
using SharpMap.Data;
using SharpMap.Data.Providers;
using SharpMap.GeometryExtensions;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// Crop operation.
    /// </summary>
    [Entity]
    public class CropOperation : SpatialOperation
    {
        public CropOperation()
        {
            Inputs.Add(new SpatialOperationData(this) { Name = "input", FeatureType = typeof(IFeature) });
            Inputs.Add(new SpatialOperationData(this) { Name = "mask", FeatureType = typeof(IFeature) });
        }

        protected override void OnExecute()
        {
            // Polygons and Points are copied into lists, so the mask works on the geometries
            // present when execution starts.
            Crop(new FeatureProviderMask
                     {
                         Polygons = Polygons.ToList(),
                         Points = Points.ToList()
                     });
        }

        private void Crop(FeatureProviderMask filter)
        {
            // Branches are tested in order, so a feature type matching more than one interface
            // takes the first branch it matches; if none matches, Output.Provider is left as it
            // was.
            if (typeof(ICoverage).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                CropCoverage(filter);
            }
            else if (typeof(IPointValue).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                CropPointCloud(filter);
            }
            else if (typeof(IFeature).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                // Keeps the features the mask passes and clones each one, so the output collection
                // holds new instances rather than the input's own, tagged with this operation's
                // coordinate system.
                Output.Provider = new FeatureCollection(filter.FilterFeatures(MainInput.Provider).Select(p => (IFeature)p.Clone()).ToList(),
                                                      MainInput.Provider.FeatureType){ CoordinateSystem = CoordinateSystem };
            }
        }

        private void CropPointCloud(FeatureProviderMask filter)
        {
            // Uses the same filtering as the feature branch, but wraps the kept points in a new
            // PointCloud so the output is again a point-cloud provider; the coordinate system is
            // set on both the cloud and the provider.
            Output.Provider = new PointCloudFeatureProvider
                                  {
                                      PointCloud =
                                          new PointCloud
                                              {
                                                  PointValues = filter.FilterFeatures(MainInput.Provider).Cast<IPointValue>().Select(p => (IPointValue)p.Clone()).ToList(),
                                                  CoordinateSystem = CoordinateSystem
                                              },
                                      CoordinateSystem = CoordinateSystem
                                  };
        }

        private void CropCoverage(FeatureProviderMask filter)
        {
            // Only the first feature of the provider is used; if it is not a coverage, nothing is
            // written to Output.Provider.
            var coverage = MainInput.Provider.GetFeature(0) as ICoverage;
            if (coverage != null)
            {
                // The no-data value of the first component is applied to the whole coverage.
                var noDataValue = (double)coverage.Components[0].NoDataValue;
                var cropped =
                    coverage.Clone() as ICoverage;
                // Works on a clone, so the input coverage is unchanged; the first delegate keeps a
                // cell's value and the second replaces it with the no-data value, and the mask
                // chooses which delegate each cell gets.
                filter.ApplyToCoverage<double>(cropped, (c, v) => v, (c, v) => noDataValue);

                Output.Provider = new CoverageFeatureProvider { Coverage = cropped, CoordinateSystem = CoordinateSystem };
            }
        }
    }

    /// <summary>
    /// Erase operation.
    /// </summary>
    [Entity]
    public class EraseOperation : SpatialOperation
    {
        private ILog log = LogManager.GetLogger(typeof(EraseOperation));

        public EraseOperation()
        {
            Inputs.Add(new SpatialOperationData(this) { Name = "input", FeatureType = typeof(IFeature) });
            Inputs.Add(new SpatialOperationData(this) { Name = "mask", FeatureType = typeof(IFeature) });
        }

        protected override void OnExecute()
        {
            // FilterInterior set to false is the only difference from CropOperation; every branch
            // below mirrors the matching one in Crop.
            Erase(new FeatureProviderMask
            {
                Polygons = Polygons.ToList(),
                Points = Points.ToList(),
                FilterInterior = false
            });
        }

        private void Erase(FeatureProviderMask filter)
        {
            if (typeof(ICoverage).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                EraseCoverage(filter);
            }
            else if (typeof(IPointValue).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                ErasePointCloud(filter);
            }
            else if (typeof(IFeature).IsAssignableFrom(MainInput.Provider.FeatureType))
            {
                Output.Provider = new FeatureCollection(filter.FilterFeatures(MainInput.Provider).Select(p => (IFeature)p.Clone()).ToList(),
                                                      MainInput.Provider.FeatureType) { CoordinateSystem = CoordinateSystem };
            }
        }

        private void ErasePointCloud(FeatureProviderMask filter)
        {
            Output.Provider = new PointCloudFeatureProvider
            {
                PointCloud = 
                    new PointCloud
                    {
                        PointValues = filter.FilterFeatures(MainInput.Provider).Cast<IPointValue>().Select(p => (IPointValue)p.Clone()).ToList(),
                        CoordinateSystem = CoordinateSystem
                    },
                CoordinateSystem = CoordinateSystem
            };
        }

        private void EraseCoverage(FeatureProviderMask filter)
        {
            var coverage = MainInput.Provider.GetFeature(0) as ICoverage;
            if (coverage != null)
            {
                var noDataValue = (double)coverage.Components[0].NoDataValue;
                var cropped = coverage.Clone() as ICoverage;
                filter.ApplyToCoverage<double>(cropped, (c, v) => v, (c, v) => noDataValue);

                Output.Provider = new CoverageFeatureProvider { Coverage = cropped, CoordinateSystem = CoordinateSystem };
            }
        }
    }
}
