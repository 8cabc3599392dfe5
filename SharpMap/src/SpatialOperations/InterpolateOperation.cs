/*
 * Interpolates point samples onto the grid of a coverage and merges the result into a clone of
 * that coverage. OnExecute takes the first feature of the main input as the target, clones it, and
 * gathers clones of every feature from each sample input. If the base operation has Polygons or
 * Points, the samples are filtered through them first. TriangulateToGrid builds target coordinates
 * from the coverage's concrete type and passes them, with the samples, to a RemoteGeometryApi for
 * averaging or triangulation. PointwiseOperateValues then combines old and interpolated values
 * through OperationType, and the merged copy is published on Output as a CoverageFeatureProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Data;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using NetTopologySuite.Extensions.Networks;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data.Providers;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// Configure the operation through its properties before it executes; OnExecute reads them only
    /// while it runs.
    /// </summary>
    public class InterpolateOperation : SpatialOperation
    {
        /// <summary>
        /// Not set in the constructor, so it starts at the enum's default value until a caller
        /// assigns it.
        /// </summary>
        private PointwiseOperationType operationType;

        private SpatialInterpolationMethod interpolationMethod;

        private GridCellAveragingMethod gridCellAveragingMethod;

        /// <summary>
        /// Passed only to the averaging call, never to triangulation.
        /// </summary>
        private int minPoints;

        /// <summary>
        /// Like minPoints, it reaches only the averaging call.
        /// </summary>
        private double relativeSearchCellSize;

        /// <summary>
        /// Registers three named inputs: the target coverage, the point samples and a mask.
        /// </summary>
        public InterpolateOperation() 
        {
            // Initialize inputs and ouputs
            Inputs.Add(new SpatialOperationData(this)
            {
                Name = "input",
                FeatureType = typeof (GeoAPI.Extensions.Coverages.ICoverage)
            });
            Inputs.Add(new SpatialOperationData(this)
            {
                Name = "input samples",
                FeatureType = typeof (IPointValue)
            });
            Inputs.Add(new SpatialOperationData(this)
            {
                Name = "mask",
                FeatureType = typeof (IFeature)
            });

            Output.FeatureType = typeof (GeoAPI.Extensions.Coverages.ICoverage);

            // Triangulation is the default, so no averaging corner arrays are built unless a
            // caller switches the method.
            interpolationMethod = SpatialInterpolationMethod.Triangulation;
            gridCellAveragingMethod = GridCellAveragingMethod.SimpleAveraging;

            minPoints = 1;
            relativeSearchCellSize = 1.0;
        }

        public virtual IEnumerable<ISpatialOperationData> Samples
        {
            // Every input that is neither MainInput nor Mask counts as samples, so further sample
            // inputs added later are picked up too.
            get { return Inputs.Where(i => i != MainInput && i != Mask); }
        }

        public virtual string PointCloudName
        {
            get
            {
                // Only the first sample input is inspected; First() throws if there are no sample
                // inputs.
                var provider = Samples.First().Provider as PointCloudFeatureProvider;
                if (provider == null)
                {
                    // A proxy is unwrapped one level, so a point cloud behind a
                    // FeatureProviderProxy is still found.
                    var proxyProvider = Samples.First().Provider as FeatureProviderProxy;
                    provider = proxyProvider == null ? null : proxyProvider.Source as PointCloudFeatureProvider;
                }
                // Any other provider type yields null instead of a name.
                if (provider == null) return null;
                return provider.PointCloud.Name;
            }
        }

        /// <summary>
        /// Passed to ValueOperationBase.Evaluate, which decides how each old cell value and its
        /// interpolated value are combined.
        /// </summary>
        public virtual PointwiseOperationType OperationType
        {
            get { return operationType; }
            set { operationType = value; }
        }

        public virtual SpatialInterpolationMethod InterpolationMethod
        {
            get { return interpolationMethod; }
            set { interpolationMethod = value; }
        }

        public virtual GridCellAveragingMethod GridCellAveragingMethod
        {
            get { return gridCellAveragingMethod; }
            set { gridCellAveragingMethod = value; }
        }

        /// <summary>
        /// Backs minPoints, the minimum sample count handed to the averaging call.
        /// </summary>
        public virtual int MinNumSamples
        {
            get { return minPoints; }
            set { minPoints = value; }

        }
        public virtual double RelativeSearchCellSize
        {
            get { return relativeSearchCellSize; }
            set { relativeSearchCellSize = value; }
        }


        /// <summary>
        /// Output.Provider is set on every path except an empty or missing main input, where the
        /// method returns without touching Output.
        /// </summary>
        protected override void OnExecute()
        {
            IFeatureProvider targetProvider = MainInput.Provider;
            // With no target feature there is nothing to interpolate onto, so the method returns
            // early.
            if (targetProvider == null || targetProvider.Features.Count == 0)
                return;

            ICoverage target = targetProvider.Features[0] as ICoverage;
            if (target == null) throw new ArgumentException("Invalid target");
            // Working on a clone leaves the input coverage unchanged; all later writes go to
            // targetCopy.
            ICoverage targetCopy = (ICoverage) target.Clone();

            var samples = new PointCloudFeatureProvider();
            foreach (var s in Samples)
            {
                foreach(var feat in s.Provider.Features)
                {
                    // Each sample feature is cast to ICloneable, so a sample that does not
                    // implement it makes this cast throw InvalidCastException.
                    samples.Features.Add( ((ICloneable)feat).Clone() );
                }
            }
            // no samples -> source data == target data
            if (samples.GetFeatureCount() == 0)
            {
                Output.Provider = new CoverageFeatureProvider { Coverage = targetCopy, CoordinateSystem = CoordinateSystem };
                return;
            }

            IEnumerable<IFeature> filteredSamples;
            // Samples are filtered only when the base operation defines at least one polygon or
            // point.
            if (Polygons.Any() || Points.Any())
            {
                FeatureProviderMask mask = new FeatureProviderMask()
                                               {
                                                   Polygons = Polygons.ToList(),
                                                   Points = Points.ToList()
                                               };

                filteredSamples = mask.FilterFeatures(samples);
            }
            else
            {
                filteredSamples = samples.Features.OfType<IFeature>();
            }

            // Only IPointValue features carry X, Y and Value, so any other feature that passed the
            // filter is dropped here.
            IList<IPointValue> filteredSamples2 = filteredSamples.OfType<IPointValue>().ToList();

            double[] filteredValues = TriangulateToGrid(filteredSamples2, targetCopy);
            // An empty result leaves targetCopy with its cloned values.
            if (filteredValues.Length > 0)
            {
                IMultiDimensionalArray<double> oldValues = targetCopy.GetValues<double>();
                // The first component's NoDataValue is passed so the pointwise operation can
                // recognise no-data cells in the old values.
                double[] newValues = PointwiseOperateValues(oldValues.ToArray(), filteredValues, (double)targetCopy.Components[0].NoDataValue);
                targetCopy.SetValues(newValues);
            }

            Output.Provider = new CoverageFeatureProvider { Coverage = targetCopy, CoordinateSystem = CoordinateSystem };
        }

        /// <summary>
        /// Both arrays must be the same length, one entry per target element. For example, old {1,
        /// 2} and interpolated {-999, 5} keep 1 for the first element and give Evaluate(2, 5, …)
        /// for the second.
        /// </summary>
        private double[] PointwiseOperateValues(double[] oldValues, double[] interpolatedValues, double noDataValue)
        {
            if (interpolatedValues.Length != oldValues.Length)
                throw new ArgumentException("Interpolation failed: interpolated values count does not match original values count");

            double[] values = new double[oldValues.Length];
            for (int i = 0; i < oldValues.Length; i++)
            {
                // The match is exact, so only values of exactly -999.0 from the interpolation
                // library mean that no value was produced.
                if (interpolatedValues[i] == InterpolateOperation.TriangulateNoDataValue)
                {
                    values[i] = oldValues[i];
                    continue;
                }
                values[i] = ValueOperationBase.Evaluate(oldValues[i], interpolatedValues[i], noDataValue, OperationType);
            }
            return values;
        }

        // no data value specified for this triangulation library
        private static double TriangulateNoDataValue
        {
            get
            {
                return -999.0;
            }
        }
        /// <summary>
        /// The coverage type checks below do not exclude one another, so if a coverage matched more
        /// than one, the later block would overwrite the earlier target arrays.
        /// </summary>
        private double[] TriangulateToGrid(IList<IPointValue> samplePoints, GeoAPI.Extensions.Coverages.ICoverage targetCoverage)
        {
            double[] targetX = null;
            double[] targetY = null;
            double[,] targetXArray = null, targetYArray  = null;
            int[] targetSizes = null;

            UnstructuredGridFlowLinkCoverage flowLinkCov = targetCoverage as UnstructuredGridFlowLinkCoverage;
            if (flowLinkCov != null)
            {
                // Each flow link is represented by its centre, computed from the grid's vertices.
                targetX = flowLinkCov.Grid.FlowLinks.Select(fl => fl.GetCenter(flowLinkCov.Grid.Vertices).X).ToArray();
                targetY = flowLinkCov.Grid.FlowLinks.Select(fl => fl.GetCenter(flowLinkCov.Grid.Vertices).Y).ToArray();
                if (InterpolationMethod == SpatialInterpolationMethod.Averaging)
                {
                    UnstructuredGrid targetGrid = flowLinkCov.Grid;
                    var nPoints = targetGrid.FlowLinks.Count;
                    // For averaging, each flow link gets a four-corner polygon: the centre of the
                    // from-cell, the from-vertex, the centre of the to-cell and the to-vertex, in
                    // that order.
                    targetXArray = new double[nPoints, 4];
                    targetYArray = new double[nPoints, 4];
                    targetSizes = new int[nPoints];
                    for (var flowLinkIndex = 0; flowLinkIndex < nPoints; flowLinkIndex++)
                    {
                        var flowLink = targetGrid.FlowLinks[flowLinkIndex];
                        Cell cell1 = targetGrid.Cells[flowLink.CellFromIndex];
                        Cell cell2 = targetGrid.Cells[flowLink.CellToIndex];
                        ICoordinate vertexFrom = targetGrid.Vertices[flowLink.Edge.VertexFromIndex];
                        ICoordinate vertexTo = targetGrid.Vertices[flowLink.Edge.VertexToIndex];
                        targetXArray[flowLinkIndex, 0] = cell1.CenterX;
                        targetXArray[flowLinkIndex, 1] = vertexFrom.X;
                        targetXArray[flowLinkIndex, 2] = cell2.CenterX;
                        targetXArray[flowLinkIndex, 3] = vertexTo.X;
                        targetYArray[flowLinkIndex, 0] = cell1.CenterY;
                        targetYArray[flowLinkIndex, 1] = vertexFrom.Y;
                        targetYArray[flowLinkIndex, 2] = cell2.CenterY;
                        targetYArray[flowLinkIndex, 3] = vertexTo.Y;
                        targetSizes[flowLinkIndex] = 4;
                    }
                }
            }

            UnstructuredGridCellCoverage cellCov = targetCoverage as UnstructuredGridCellCoverage;
            if (cellCov != null)
            {
                targetX = cellCov.Grid.Cells.Select(c => c.CenterX).ToArray();
                targetY = cellCov.Grid.Cells.Select(c => c.CenterY).ToArray();
                if (InterpolationMethod == SpatialInterpolationMethod.Averaging)
                {
                    UnstructuredGrid targetGrid = cellCov.Grid;
                    int size = targetGrid.Cells.Count;
                    // The row width is the largest vertex count of any cell, but never below 6.
                    // Cells with 3, 4 and 8 vertices give 8 columns; cells with 3 and 4 give 6; an
                    // empty grid also gives 6.
                    int cols = Math.Max(6, targetGrid.Cells.Select(c => c.VertexIndices.Length).DefaultIfEmpty(0).Max());
                    targetXArray = new double[size, cols];
                    targetYArray = new double[size, cols];
                    targetSizes = new int[size];
                    for (var i = 0; i < size; i++)
                    {
                        var cell = targetGrid.Cells[i];
                        var colsize = cell.VertexIndices.Length;
                        for (var j = 0; j < cols; j++)
                        {
                            if (j < colsize)
                            {
                                var v = targetGrid.Vertices[cell.VertexIndices[j]];
                                targetXArray[i, j] = v.X;
                                targetYArray[i, j] = v.Y;
                            }
                            else
                            {
                                // Cells with fewer vertices than the row width are padded with
                                // zeros. Only the first targetSizes[i] columns are meaningful.
                                targetXArray[i, j] = 0;
                                targetYArray[i, j] = 0;
                            }
                        }
                        // Tells the averaging call how many leading columns of row i are real
                        // vertices.
                        targetSizes[i] = cell.VertexIndices.Length;
                    }
                }
            }

            UnstructuredGridVertexCoverage vertexCov = targetCoverage as UnstructuredGridVertexCoverage;
            if (vertexCov != null)
            {
                targetX = vertexCov.Grid.Vertices.Select(v => v.X).ToArray();
                targetY = vertexCov.Grid.Vertices.Select(v => v.Y).ToArray();
                if (InterpolationMethod == SpatialInterpolationMethod.Averaging)
                {
                    UnstructuredGrid targetGrid = vertexCov.Grid;
                    // A vertex's averaging polygon is built from the centres of its surrounding
                    // cells, so without a vertex-to-cell mapping this cannot be done.
                    if (!targetGrid.VertexToCellIndices.Any())
                        throw new ArgumentException("Cannot gridcell-average to dual grid: no vertex-to-cell indices found in " + targetGrid.GetType());

                    // The row width is the largest number of cells around any vertex; a vertex
                    // touching 3 cells beside one touching 5 gives width 5.
                    int size = targetGrid.VertexToCellIndices.Values.Max(l => l.Count);
                    var nPoints = targetGrid.Vertices.Count;
                    targetXArray = new double[nPoints, size];
                    targetYArray = new double[nPoints, size];
                    targetSizes = new int[nPoints];
                    for (var vertexIndex= 0; vertexIndex < nPoints; vertexIndex++)
                    {
                        var vertex = targetGrid.Vertices[vertexIndex];

                        // Each row is first filled with the vertex's own position, so unused
                        // columns hold that point instead of zero.
                        for (var j = 0; j < size; j++)
                        {
                            targetXArray[vertexIndex, j] = vertex.X;
                            targetYArray[vertexIndex, j] = vertex.Y;
                        }

                        IList<int> cells;
                        if (targetGrid.VertexToCellIndices.TryGetValue(vertexIndex, out cells))
                        {
                            // Cell centres overwrite the leading columns in the mapping's order.
                            var cellArray = cells.Select(i => targetGrid.Cells[i]).ToList();
                            for (var j = 0; j < cellArray.Count; j++)
                            {
                                targetXArray[vertexIndex, j] = cellArray[j].CenterX;
                                targetYArray[vertexIndex, j] = cellArray[j].CenterY;
                            }
                            targetSizes[vertexIndex] = cellArray.Count;
                        }
                        else
                        {
                            // A vertex missing from the mapping gets size 0, so no columns count
                            // for it.
                            targetSizes[vertexIndex] = 0;
                        }
                    }
                }
            }

            IDiscreteGridPointCoverage discrCov = targetCoverage as IDiscreteGridPointCoverage;
            if (discrCov != null)
            {
                // Discrete grid points provide only point coordinates, so targetXArray stays null
                // and averaging fails below for this type.
                targetX = discrCov.X.Values.ToArray();
                targetY = discrCov.Y.Values.ToArray();
            }

            // No recognised coverage type set targetX.
            if (targetX == null)
                throw new NotImplementedException("Unknown coverage type for interpolation: " + targetCoverage.GetType());

            // The three source arrays are parallel: index k holds the position and value of sample
            // k.
            var sourceX = samplePoints.Select(s => s.X).ToArray();
            var sourceY = samplePoints.Select(s => s.Y).ToArray();
            var sourceData = samplePoints.Select(s => s.Value).ToArray();

            // The API object is disposed when the switch returns.
            using (var api = new RemoteGeometryApi())
            {
                switch (InterpolationMethod)
                {
                    case SpatialInterpolationMethod.Averaging:
                        if (targetXArray == null)
                            throw new NotImplementedException("Averaging interpolation not implemented for " + targetCoverage.GetType());
                        // The averaging method enum is passed as its integer value.
                        return api.Averaging(sourceX, sourceY, sourceData, targetX, targetY, targetXArray, targetYArray, targetSizes,
                                             (int) GridCellAveragingMethod,
                                             minPoints, relativeSearchCellSize);
                    case SpatialInterpolationMethod.Triangulation:
                        // Triangulation uses only the target points and ignores the averaging
                        // polygon arrays.
                        return api.Triangulate(sourceX, sourceY, sourceData, targetX, targetY);
                    default:
                        // Any other method value yields null.
                        return null;
                }
            }
        }
    }
}
