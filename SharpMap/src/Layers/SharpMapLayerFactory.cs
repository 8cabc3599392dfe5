/*
 * Creates map layers for coverages. The public overload builds the layer and then attaches it to a
 * map. The private builder asks GetCoverageLayer for a layer chosen by the coverage's runtime
 * type, throws NotSupportedException when no kind matches, then locks read-only group layers and
 * copies the first component's no-data values into the theme. GetCoverageLayer tests the kinds in
 * a fixed order and hands each match to a helper. Network and regular grid coverages that carry a
 * DateTime value filter are refused with InvalidOperationException before any layer is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using ObraZo.Utils;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Drawing;
using ObraZo.Utils.Reflection;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using GeoAPI.Geometries;
using NetTopologySuite.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.Api.Layers;
using SharpMap.Data.Providers;
using SharpMap.Layers;
using SharpMap.Rendering.Thematics;
using SharpMap.Styles;
using BasicShapeType = SharpMap.Rendering.BasicShapeType;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using SharpMap.Symbols;


namespace SharpMap.Layers
{
    /// <summary>
    /// Object with all factory methods for SharpMap related objects.
    /// </summary>
    public static class SharpMapLayerFactory
    {
        /// <summary>
        /// Builds a gradient theme over the layer's "Value" attribute for point geometries drawn
        /// without outline, with the colour range spanning the attribute's minimum and maximum
        /// numeric values and using the five-colour rainbow blend.
        /// </summary>
        private static GradientTheme CreateSamplesTheme(ILayer layer)
        {
            var layerAttribute = new LayerAttribute(layer, "Value");
                
            var defaultStyle = new VectorStyle {GeometryType = typeof (IPoint), EnableOutline = false};

            var theme = ThemeFactory.CreateGradientTheme(layerAttribute.AttributeName, defaultStyle,
                                                         ColorBlend.Rainbow5, layerAttribute.MinNumValue,
                                                         layerAttribute.MaxNumValue, 8, 8, false, false, 20);
            return theme;
        }

        /// <summary>
        /// The map is assigned only after the layer is fully built and themed by the private
        /// overload, so the layer is complete when it is attached.
        /// </summary>
        public static ICoverageLayer CreateMapLayerForCoverage(ICoverage coverage, IMap map)
        {
            var layer = CreateMapLayerForCoverage(coverage);
            
            layer.Map = map;
            
            return layer;
        }

        /// <summary>
        /// Creates a new map layer for the coverage: routes, discretizations, network coverages,
        /// regular grids, feature coverages and unstructured grid coverages.
        /// </summary>
        /// <param name="coverage"></param>
        /// <returns></returns>
        static ICoverageLayer CreateMapLayerForCoverage(ICoverage coverage)
        {
            ICoverageLayer layer = GetCoverageLayer(coverage);

            // Null comes back when no kind matched, including unstructured grid coverages whose
            // component count is neither 1 nor 2.
            if (layer == null)
            {
                throw new NotSupportedException("Can't find a layer for: " + coverage);    
            }

            // Only group layers are locked for non-editable coverages, so a non-editable regular
            // grid or feature coverage keeps its own ReadOnly setting.
            if (!coverage.IsEditable && layer is IGroupLayer)
            {
                layer.ReadOnly = true;
            }

            // Only themes deriving from Theme receive the no-data values, and reading
            // Components[0] needs the coverage to have at least one component.
            var theme = layer.Theme as Theme;
            if (theme != null)
            {
                theme.NoDataValues = coverage.Components[0].NoDataValues; 
            }

            return layer;
        }

        /// <summary>
        /// Get layer for specified coverage.
        /// </summary>
        /// <param name="coverage"></param>
        /// <returns></returns>
        private static ICoverageLayer GetCoverageLayer(ICoverage coverage)
        {
            // The checks run from the most specific kind to the most general. Route and
            // IDiscretization are tested before INetworkCoverage, and their helpers cast to
            // INetworkCoverage, so testing them first is what gives them their own theme and
            // settings instead of the plain network layer.
            var route = coverage as Route;
            if (route != null)
            {
                return GetRouteLayer(route);
            }

            if (coverage is IDiscretization)
            {
                return GetDiscretizationLayer(coverage);
            }

            if (coverage is INetworkCoverage)
            {
                return GetNetworkCoverageLayer(coverage);                    
            }

            // Regular grid coverage layer
            if (coverage is IRegularGridCoverage)
            {
                return GetRegularGridCoverageLayer(coverage);
            }


            // Feature coverage layers lock their name only when the coverage is not editable. The
            // coordinate system is copied only when the coverage has one, so otherwise the data
            // source keeps whatever it had.
            var featureCoverage = coverage as IFeatureCoverage;
            if(featureCoverage != null) 
            {
                var layer = new FeatureCoverageLayer
                                {
                                    FeatureCoverage = featureCoverage,
                                    Name = featureCoverage.Name,
                                    NameIsReadOnly = !featureCoverage.IsEditable
                                };
                
                if (coverage.CoordinateSystem != null)
                {
                    layer.DataSource.CoordinateSystem = coverage.CoordinateSystem;
                }

                return layer;
            }

            // UG layers

            var unstructuredGridVertexCoverage = coverage as UnstructuredGridVertexCoverage;                    
            // For each unstructured grid kind, one component gives a scalar layer at 0.8 opacity
            // and two components give a vector layer with no opacity set. All of these start
            // hidden with a locked name. Any other count falls through to the following checks.
            if(unstructuredGridVertexCoverage != null)
            {
                if (unstructuredGridVertexCoverage.Components.Count == 1)
                {
                    return new UnstructuredGridVertexCoverageLayer
                    {
                        Coverage = unstructuredGridVertexCoverage,
                        Opacity = 0.8f,
                        Visible = false,
                        NameIsReadOnly = true
                    };
                }
                if (unstructuredGridVertexCoverage.Components.Count == 2)
                {
                    return new UnstructuredGridVertexvectorCoverageLayer
                    {
                        Coverage = unstructuredGridVertexCoverage,
                        Visible = false,
                        NameIsReadOnly = true
                    };
                }
            }
            var unstructuredGridFlowLinkCoverage = coverage as UnstructuredGridFlowLinkCoverage;
            if (unstructuredGridFlowLinkCoverage != null)
            {
                if (unstructuredGridFlowLinkCoverage.Components.Count == 1)
                {
                    return new UnstructuredGridFlowLinkCoverageLayer
                    {
                        Coverage = unstructuredGridFlowLinkCoverage,
                        Opacity = 0.8f,
                        Visible = false,
                        NameIsReadOnly = true
                    };
                }
                if (unstructuredGridFlowLinkCoverage.Components.Count == 2)
                {
                    return new UnstructuredGridFlowLinkVectorCoverageLayer
                    {
                        Coverage = unstructuredGridFlowLinkCoverage,
                        Visible = false,
                        NameIsReadOnly = true
                    };
                }
            }
            var unstructuredGridCellCoverage = coverage as UnstructuredGridCellCoverage;
            if (unstructuredGridCellCoverage != null)
            {
                if (unstructuredGridCellCoverage.Components.Count == 1)
                {
                    return new UnstructuredGridCellCoverageLayer
                    {
                        Coverage = unstructuredGridCellCoverage,
                        Opacity = 0.8f,
                        Visible = false,
                        NameIsReadOnly = true
                    };
                }
                if (unstructuredGridCellCoverage.Components.Count == 2)
                {
                    return new UnstructuredGridCellVectorCoverageLayer
                    {
                        Coverage = unstructuredGridCellCoverage,
                        Visible = false,
                        NameIsReadOnly = true
                    };
                }
            }
            // Reached for every unmatched coverage, and the caller turns this null into a
            // NotSupportedException.
            return null;
        }

        private static ICoverageLayer GetRouteLayer(Route route)
        {
            // Specify the color of the route based on the index of this route within the network it belongs to
            var routeCollection = TypeUtils.GetPropertyValue(route.Network, "Routes", true) as IEventedList<Route>;
            var layer = GetNetworkCoverageLayer(route);
            if (routeCollection != null)
            {
                // The colour index is the route's position in the list, so the third route passes
                // 2 to GetIndexedColor, and a route missing from the list passes -1 from IndexOf
                // unchanged.
                NetworkCoverageGroupLayer.SetupRouteLayerTheme(layer, ColorHelper.GetIndexedColor(100, routeCollection.IndexOf(route)));
            }
            
            // Route layer names are locked in every case, whether or not the colour step ran.
            layer.NameIsReadOnly = true;
            return layer;
        }

        private static NetworkCoverageGroupLayer GetNetworkCoverageLayer(ICoverage coverage)
        {
            // The check runs before any layer exists, so a coverage with a DateTime value filter
            // leaves nothing half built.
            if (coverage.Filters.Any(f => f is IVariableValueFilter && f.Variable is Variable<DateTime>))
                throw new InvalidOperationException(string.Format(
                    "Unabled to render coverage '{0}'. Remove time filter(s) to render it.", coverage.Name));

            var layer = new NetworkCoverageGroupLayer {NetworkCoverage = (INetworkCoverage) coverage, Name = coverage.Name};
            // The coordinate system is pushed into the data source of each sub-layer of the group,
            // and only when the coverage defines one.
            if (coverage.CoordinateSystem != null)
            {
                foreach (ILayer sub in layer.Layers)
                {
                    sub.DataSource.CoordinateSystem = coverage.CoordinateSystem;
                }
            }
            return layer;
        }

        private static ICoverageLayer GetRegularGridCoverageLayer(ICoverage coverage)
        {
            // This is the same time-filter guard as for network coverages, applied before the grid
            // layer is created.
            if (coverage.Filters.Any(f => f is IVariableValueFilter && f.Variable is Variable<DateTime>))
                throw new InvalidOperationException(
                    string.Format("Unabled to render coverage '{0}'. Remove time filter(s) to render it.",
                                  coverage.Name));

            var layer = new RegularGridCoverageLayer
                            {
                                Grid = (IRegularGridCoverage) coverage,
                                Name = coverage.Name
                            };

            // DataSource is null-checked here because the grid layer may not have one yet. The
            // network sub-layers are not checked this way.
            if (coverage.CoordinateSystem != null && layer.DataSource != null)
            {
                layer.DataSource.CoordinateSystem = coverage.CoordinateSystem;
            }

            return layer;
        }

        private static ICoverageLayer GetDiscretizationLayer(ICoverage coverage)
        {
            // Discretizations reuse the network group layer but skip the time-filter guard and
            // always lock the name.
            var layer = new NetworkCoverageGroupLayer
                                {NetworkCoverage = (INetworkCoverage) coverage, Name = coverage.Name, NameIsReadOnly = true};

            if (coverage.CoordinateSystem != null)
            {
                foreach (ILayer sub in layer.Layers)
                {
                    sub.DataSource.CoordinateSystem = coverage.CoordinateSystem;
                }
            }

            var pointsStyle = new VectorStyle
                                  {
                                      GeometryType = typeof (IPoint),
                                      Symbol = NetTopologySuite.Extensions.Properties.Resources.GridPoint
                                  };
            var fixedPointsStyle = new VectorStyle
                                       {
                                           GeometryType = typeof (IPoint),
                                           Symbol = NetTopologySuite.Extensions.Properties.Resources.GridPointFixed
                                       };

            // The location points are categorised on the "network coverage" attribute. The value
            // 0.0 maps to the normal grid point symbol and 1.0 to the fixed grid point symbol. The
            // normal style also serves as the theme's default.
            var locationLayerTheme = new CategorialTheme
                                         {
                                             AttributeName = "network coverage",
                                             DefaultStyle = pointsStyle
                                         };
            locationLayerTheme.ThemeItems.AddRange(new[]
                                                       {
                                                           new CategorialThemeItem("0 - Normal", pointsStyle,
                                                                                   pointsStyle.Symbol, 0.0),
                                                           new CategorialThemeItem("1 - Fixed", fixedPointsStyle,
                                                                                   fixedPointsStyle.Symbol, 1.0),
                                                       });
            // The location theme gets its own copy of the first component's no-data values, apart
            // from the group theme handled by the caller.
            locationLayerTheme.NoDataValues = coverage.Components[0].NoDataValues;
            layer.LocationLayer.Theme = locationLayerTheme;
            
            // remove segments layer
            layer.LayersReadOnly = false;
            layer.Layers.Remove(layer.SegmentLayer);
            // LayersReadOnly is cleared just before the segment layer is removed and set again
            // right after, so only the location side remains and the sub-layer set is locked as
            // before.
            layer.LayersReadOnly = true;

            return layer;
        }

    }
}
