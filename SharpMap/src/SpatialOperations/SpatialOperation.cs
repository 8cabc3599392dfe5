/*
 * Serves as the base for spatial operations that read named inputs, write one output and track
 * whether they need re-running. The constructor subscribes to changes on the input list, on each
 * input and on the output. An input or output turning dirty, or a geometry change in the features
 * of the input named "mask", marks this operation dirty. SetDirty then pushes that state up to the
 * parent set and down to the output. Execute either runs the subclass's OnExecute or, when
 * disabled, passes the main input through, and then clears the flag. Static helpers reproject
 * provider features for a coordinate transformation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;
using GeoAPI.CoordinateSystems;
using GeoAPI.CoordinateSystems.Transformations;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.CoordinateSystems.Transformations;
using GisSharpBlog.NetTopologySuite.Geometries;
using LinearRing = GisSharpBlog.NetTopologySuite.Geometries.LinearRing;
using Point = GisSharpBlog.NetTopologySuite.Geometries.Point;
using Polygon = GisSharpBlog.NetTopologySuite.Geometries.Polygon;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data.Providers;
using ObraZo.Functions;
using NetTopologySuite.Extensions.Coverages;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// <see cref="ISpatialOperation"/> base for implementation.
    /// </summary>
    [Entity]
    public abstract class SpatialOperation : Unique<long>, ISpatialOperation
    {
        private bool enabled;
        private string name;
        private IEventedList<ISpatialOperationData> inputs;
        private ISpatialOperationData output;
        private bool dirty;
        private ISpatialOperationSet parent;

        protected abstract void OnExecute();
        protected SpatialOperation()
        {
            // The list must exist before its events are hooked; the handlers below treat each item
            // and sender as an ISpatialOperationData.
            Inputs = new EventedList<ISpatialOperationData>();

            ((INotifyPropertyChanged)Inputs).PropertyChanged += InputsPropertyChanged;
            ((INotifyCollectionChanged)Inputs).CollectionChanged += InputsCollectionChanged;

            // The output is built before Enabled is set below, because that setter calls SetDirty,
            // which calls Output.SetDirty.
            Output = new SpatialOperationData(this)
                         {
                             Name = "output"
                         };
            
            ((INotifyPropertyChanged)Output).PropertyChanged += OutputPropertyChanged;

            // This goes through the setter, so a new operation starts dirty and its output is
            // marked dirty too.
            Enabled = true;
        }
    

        /// <summary>
        /// Only an input named "mask" that has a provider gets a listener on its Features; other
        /// inputs report dirtiness through InputsPropertyChanged.
        /// </summary>
        private void InputsCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            var inputData =  (ISpatialOperationData) e.Item;
            
            if (inputData.Name != "mask" || inputData.Provider==null)
            {
                return;
            }
            
            var npc = inputData.Provider.Features as INotifyPropertyChanged;
            if (npc == null)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangeAction.Add:
                    npc.PropertyChanged += ProviderOnFeaturesChanged;
                    break;
                case NotifyCollectionChangeAction.Remove:
                    npc.PropertyChanged -= ProviderOnFeaturesChanged;
                    break;   
                // For a replace, the old item's features are unhooked and the new item's features
                // are hooked.
                case NotifyCollectionChangeAction.Replace:
                    
                    //remove listener from previous features
                    var npcOld = ((ISpatialOperationData) e.OldItem).Provider.Features as INotifyPropertyChanged;
                    if (npcOld != null)
                    {
                        npcOld.PropertyChanged -= ProviderOnFeaturesChanged;
                    }

                    npc.PropertyChanged += ProviderOnFeaturesChanged;
                    break;                 
                // Other actions leave the listeners unchanged.
                default:
                    return;
            }    
        }

        /// <summary>
        /// Only a "Geometry" property change marks the operation dirty; other feature property
        /// changes are ignored.
        /// </summary>
        private void ProviderOnFeaturesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Geometry")
            {
                SetDirty();
            }
        }

        private void InputsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the input whose property changed. Only a change to Dirty that leaves
            // it true propagates, so an input being cleaned does not dirty this operation.
            var input = (ISpatialOperationData) sender;

            //propagate dirty state
            if (e.PropertyName == TypeUtils.GetMemberName(() => input.Dirty) && input.Dirty)
            {
                SetDirty();
            }

            //mask changed, we need to know if geometry is set... no event....
            if (input.Name == "mask" && e.PropertyName == TypeUtils.GetMemberName(() => input.Provider) && input.Provider != null)
            {
                // When the mask gets a new provider, its features are hooked so later geometry
                // edits reach ProviderOnFeaturesChanged.
                var npc = input.Provider.Features as INotifyPropertyChanged;
                if (npc != null)
                {
                    npc.PropertyChanged += ProviderOnFeaturesChanged;   
                }
            }
            
        }

        private void OutputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If SetDirty itself dirties the output, this handler runs again, but SetDirty returns
            // at once because Dirty is already true.
            var output = (ISpatialOperationData) sender;
            if (e.PropertyName == TypeUtils.GetMemberName(() => output.Dirty) && output.Dirty)
            {
                SetDirty();
            }
        }

        #region ISpatialOperation Members

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual IEventedList<ISpatialOperationData> Inputs
        {
            get { return inputs; }
            set { inputs = value; }
        }

        public virtual ISpatialOperationData Output
        {
            get { return output; }
            set { output = value; }
        }

        public virtual bool Enabled
        {
            get { return enabled; }
            set
            {
                // When IsUsedAsInput reports true, a request to disable is dropped silently, while
                // enabling is still accepted.
                if (this.IsUsedAsInput() && !value)
                {
                    // contexts are not allowed to be disabled for now
                    return;
                }
                // Every accepted assignment marks the operation dirty, even when the value is
                // unchanged.
                enabled = value; SetDirty();
            }
        }

        /// <summary>
        /// Plain storage: setting this does not notify the parent or output; SetDirty does that.
        /// </summary>
        public virtual bool Dirty 
        { 
            get { return dirty; }
            set { dirty = value; }
        }

        public virtual ICoordinateSystem CoordinateSystem 
        {
            get
            {
                // The coordinate system is taken from the first input's provider, otherwise from
                // the parent, otherwise it is null.
                return Inputs.Any() && Inputs[0].Provider != null ? Inputs[0].Provider.CoordinateSystem : (Parent != null ? Parent.CoordinateSystem : null);
            }
            set
            {
                // This only relabels every input and output provider whose system differs. It
                // moves no coordinates; Transform does that.
                foreach (var sod in Inputs.Concat(new[]{Output}).Where(sod => sod.Provider!=null && sod.Provider.CoordinateSystem != value))
                {
                    sod.Provider.CoordinateSystem = value;
                }
            }
        }

        public virtual void Transform(ICoordinateTransformation transformation)
        {
            // Null providers are skipped. Each provider's features are reprojected first and then
            // stamped with the target system.
            foreach (var fp in GetAllFeatureProviders().Where(fp => fp != null))
            {
                Transform(fp, transformation);
                fp.CoordinateSystem = transformation.TargetCS;
            }
        }
        
        /// <summary>
        /// Yields the input providers in list order and then the output provider, any of which may
        /// be null.
        /// </summary>
        public virtual IEnumerable<IFeatureProvider> GetAllFeatureProviders()
        {
            foreach (var inputData in Inputs)
            {
                yield return inputData.Provider;
            }
            yield return Output.Provider;
        }

        /// <summary>
        /// Picks a strategy from FeatureType: point values, an unstructured grid, a grid point
        /// coverage, or otherwise the geometry of each IFeature.
        /// </summary>
        public static void Transform(IFeatureProvider featureProvider, ICoordinateTransformation transformation)
        {
            var mathTransform = transformation.MathTransform;

            if(typeof(IPointValue).IsAssignableFrom(featureProvider.FeatureType))
            {
                foreach(var feature in featureProvider.Features.OfType<IPointValue>())
                {
                    // Only X and Y are passed to the transform and written back in place.
                    var transCoords = mathTransform.Transform(new[] {feature.X, feature.Y});
                    feature.X = transCoords[0];
                    feature.Y = transCoords[1];
                }
                return;
            }

            

            // Only the first feature is handled, and it only gets the target coordinate system; no
            // coordinates are recomputed here.
            if (typeof(UnstructuredGridCoverage).IsAssignableFrom(featureProvider.FeatureType))
            {
                var ugc = featureProvider.Features[0] as UnstructuredGridCoverage;
                if (ugc != null) ugc.CoordinateSystem = transformation.TargetCS;
                return;
            }

            if (typeof(IDiscreteGridPointCoverage).IsAssignableFrom(featureProvider.FeatureType))
            {
                // If the first feature is not such a coverage, the code falls through to the
                // generic geometry loop below.
                var gridPointCoverage = featureProvider.GetFeature(0) as IDiscreteGridPointCoverage;   
                
                if(gridPointCoverage != null)
                {
                    int size1 = gridPointCoverage.Size1;
                    int size2 = gridPointCoverage.Size2;

                    IMultiDimensionalArray<double> xCoords = gridPointCoverage.X.GetValues<double>();
                    IMultiDimensionalArray<double> yCoords = gridPointCoverage.Y.GetValues<double>();

                    // Pairs the coordinate arrays pointwise, for example X {0,1} and Y {5,6}
                    // become [0,5] and [1,6], so the whole grid is transformed in one call.
                    var pnts = xCoords.Zip(yCoords, (d, d1) => new[] { d, d1}).ToList();
                    var transCoords = mathTransform.TransformList(pnts);

                    // The grid keeps its Size1 by Size2 shape and receives the transformed X and Y
                    // values.
                    gridPointCoverage.Resize(size1, size2, transCoords.Select(a => a[0]).ToArray(), transCoords.Select(a => a[1]).ToArray());
                    gridPointCoverage.CoordinateSystem = transformation.TargetCS;

                    return;
                }
            }

            var gf = new GeometryFactory();
            foreach(var feature in featureProvider.Features.OfType<IFeature>())
            {
                // Each feature's geometry is replaced by a transformed geometry built with a fresh
                // factory.
                feature.Geometry = GeometryTransform.TransformGeometry(gf, feature.Geometry, mathTransform);
            }
        }

        public virtual void Execute()
        {
            if (!Enabled)
            {
                if (MainInput != null) //passthrough
                {
                    // A disabled operation with a main input exposes that input's provider through
                    // a proxy, so downstream operations see the data unchanged.
                    Output.Provider = new FeatureProviderProxy {Source = MainInput.Provider};
                }
                else
                {
                    // Without a main input, the subclass decides whether a disabled operation
                    // yields an empty provider or none.
                    Output.Provider = GetEmptyProviderOrNull();
                }
            }
            else
            {
                OnExecute();
            }

            if (Output.Provider != null)
            {
                // This keeps the output's declared feature type in step with whatever provider the
                // step left in place.
                Output.FeatureType = Output.Provider.FeatureType;
            }
            
            // Only this operation's flag is cleared; input and output data keep their own Dirty
            // state.
            Dirty = false;
        }

        [Aggregation]
        public virtual ISpatialOperationSet Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// The default is no provider; subclasses override this to supply an empty one.
        /// </summary>
        protected virtual IFeatureProvider GetEmptyProviderOrNull()
        {
            return null;
        }

        #endregion

        public virtual ISpatialOperationData Mask
        {
            // The "mask" name looked up here is the same literal the change handlers use to decide
            // which input's features to watch.
            get { return this.GetInput("mask"); }
        }

        public virtual ISpatialOperationData MainInput
        {
            get { return this.GetInput("input"); }
        }

        protected IEnumerable<Polygon> Polygons
        {
            get
            {
                // Features with more than two coordinates become polygons. For example, four
                // coordinates form a ring for one polygon, and the same feature also appears in
                // Contours.
                return Mask.Provider == null
                           ? Enumerable.Empty<Polygon>()
                           : Mask.Provider.Features.OfType<IFeature>()
                               .Where(f => f.Geometry.Coordinates.Count() > 2)
                               .Select(f => new Polygon(new LinearRing(f.Geometry.Coordinates)));
            }
        }

        protected IEnumerable<LineString> Contours
        {
            get
            {
                // Any feature with two or more coordinates becomes a line string over the same
                // coordinates.
                return Mask.Provider == null
                        ? Enumerable.Empty<LineString>()
                        : Mask.Provider.Features.OfType<IFeature>()
                            .Where(f => f.Geometry.Coordinates.Count() > 1)
                            .Select(f => new LineString(f.Geometry.Coordinates));
            }
        }

        protected IEnumerable<Point> Points
        {
            get
            {
                // Only single-coordinate features become points, so they never appear in Polygons
                // or Contours.
                return Mask.Provider == null
                        ? Enumerable.Empty<Point>()
                        : Mask.Provider.Features.OfType<IFeature>()
                            .Where(f => f.Geometry.Coordinates.Count() == 1)
                            .Select(f => new Point(f.Geometry.Coordinate));
            }
        }

        public override string ToString()
        {
            // Returns Name as stored, which may be null.
            return Name;
        }

        [EditAction]
        public virtual void SetDirty()
        {
            // Dirty is set before the parent and output are notified. Because of that order,
            // re-entrant calls caused by their change events stop at this guard and cannot loop.
            if (!Dirty)
            {
                Dirty = true;
                if (Parent != null)
                {
                    Parent.SetDirty();
                }
                Output.SetDirty();
            }
        }
    }
}
