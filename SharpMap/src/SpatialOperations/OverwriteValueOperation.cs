/*
 * Writes one value into a copy of the input coverage at a given X/Y location. OnExecute takes the
 * first feature of the single input, clones it, converts the point from InputCoordinateSystem into
 * the operation's CoordinateSystem when both are set and differ, then passes the clone, point and
 * Value to FeatureProviderMask.SetNearestPointValue. The clone is published through a new
 * CoverageFeatureProvider as Output. Every setter calls SetDirty so a changed point, value or
 * input system marks the operation as needing to run again.
 */
using System;
using ObraZo.Functions.Generic;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Csv;
using GeoAPI.Extensions.Coverages;
using GisSharpBlog.NetTopologySuite.Geometries;
using log4net;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data.Providers;
using System.Linq;
using GeoAPI.CoordinateSystems;
using GeoAPI.CoordinateSystems.Transformations;

namespace SharpMap.SpatialOperations
{
    [Entity]
    public class OverwriteValueOperation: SpatialOperation
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (OverwriteValueOperation));
        private double valueToSet;

        public virtual double X
        {
            get { return x; }
            set
            {
                x = value;
                // xy changed -> operation changed
                SetDirty();
            }
        }

        public virtual double Y
        {
            get { return y; }
            set
            {
                y = value;
                // xy changed -> operation changed
                SetDirty();
            }
        }

        public virtual double Value
        {
            get { return valueToSet; }
            set
            {
                valueToSet = value;

                // value changed -> operation changed
                SetDirty();
            }
        }

        public virtual ICoordinateSystem InputCoordinateSystem { 
            get { return inputCoordinateSystem; }
            set
            {
                inputCoordinateSystem = value;

                // inputCoordinateSystem changed -> operation changed
                SetDirty();
            }
        }

        private double x;
        private double y;

        private ICoordinateSystem inputCoordinateSystem; 

        public OverwriteValueOperation()
        {
            // A single input slot restricted to ICoverage features; OnExecute reads it through
            // MainInput.
            Inputs.Add(new SpatialOperationData(this)
                             {
                Name = "input",
                FeatureType = typeof(ICoverage) //support only one input
            });
        }

        protected override void OnExecute()
        {
            // Only the feature at index 0 is used; if it is not an ICoverage, nothing is written
            // and Output.Provider is left as it was.
            var sourceCoverage = MainInput.Provider.GetFeature(0) as ICoverage;
            if (sourceCoverage != null)
            {
                // The write goes into the clone, so the source coverage object held by the input
                // provider is not passed to SetNearestPointValue.
                var setValueCoverage = (ICoverage)((ICloneable)sourceCoverage).Clone();

                // Transform X and Y from InputCoordinateSystem to CoordinateSystem
                double transformedX = X;
                double transformedY = Y;
                // ICoordinateSystem is an interface, so this compares references; if either system
                // is null or both are the same object, the raw X and Y are used untransformed.
                if (InputCoordinateSystem != null && CoordinateSystem != null && InputCoordinateSystem != CoordinateSystem)
                {
                    var coordinateTransformation = Map.CoordinateSystemFactory.CreateTransformation(InputCoordinateSystem, CoordinateSystem);
                    if (coordinateTransformation != null)
                    {
                        try
                        {
                            // The transform takes the point as a two-element array and returns an
                            // array whose first two entries become the new X and Y.
                            var transformatedCoords = coordinateTransformation.MathTransform.Transform(new[] {X, Y});
                            transformedX = transformatedCoords[0];
                            transformedY = transformatedCoords[1];
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorFormat("Could not apply coordinate transformation from {0} to {1} to point ({2},{3}): {4}",
                                InputCoordinateSystem.Name, CoordinateSystem.Name, X, Y, ex.Message);
                            // On a failed transformation, the clone is still published with no
                            // value written, so the output matches the input rather than being
                            // absent.
                            Output.Provider = new CoverageFeatureProvider { Coverage = setValueCoverage, CoordinateSystem = CoordinateSystem };
                            return;
                        }
                    }
                }

                // The point is now in CoordinateSystem, the same system the output provider is
                // given below.
                FeatureProviderMask.SetNearestPointValue(setValueCoverage, new Coordinate(transformedX, transformedY), Value, CoordinateSystem);

                Output.Provider = new CoverageFeatureProvider {Coverage = setValueCoverage, CoordinateSystem = CoordinateSystem};
            }
        }
    }
}
