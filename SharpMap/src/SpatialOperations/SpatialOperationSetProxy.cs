/*
 * Wraps another spatial operation set and forwards nearly every member to it, so callers work with
 * the wrapped set through this object. The only state kept here is the wrapped set reference and
 * an identifier that belongs to the proxy itself. Some members check for a missing wrapped set:
 * their setters then drop the value, and CoordinateSystem, Transform and GetAllFeatureProviders
 * fall back to null, doing nothing, or an empty sequence. The other getters and methods read the
 * wrapped set directly.
 */
using System;
using ObraZo.Utils.Aop;
using GeoAPI.CoordinateSystems;
using GeoAPI.CoordinateSystems.Transformations;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using ObraZo.Utils.Collections.Generic;
using System.Collections.Generic;
using ObraZo.Utils.Collections;

namespace SharpMap.SpatialOperations
{
    /// <summary>
    /// Proxy used by map layer to show group as single map layer. 
    /// Also is used by property editor to show single group node in read only mode.
    /// </summary>
    [Entity]
    public class SpatialOperationSetProxy: ISpatialOperationSet
    {
        /// <summary>
        /// This identifier is held by the proxy and not taken from Source, so two proxies over one
        /// set can carry different identifiers.
        /// </summary>
        private long id;

        ISpatialOperationSet source;

        public virtual long Id
        {
            get { return id; }
            set { id = value; }
        }

        public virtual bool Dirty
        {
            get { return Source.Dirty; }
        }

        public virtual ICoordinateSystem CoordinateSystem 
        { 
            get { return Source != null ? Source.CoordinateSystem : null; } 
            set { if(Source!=null) Source.CoordinateSystem = value;}
        }

        public virtual Type GetEntityType()
        {
            // Reports the proxy's own type rather than the wrapped set's type.
            return typeof(SpatialOperationSetProxy);
        }

        /// <summary>
        /// Replacing Source redirects every forwarded member at once, and nothing is copied from
        /// the old set.
        /// </summary>
        public virtual ISpatialOperationSet Source
        {
            get { return source; }
            set { source = value; }
        }

        public virtual string Name
        {
            get { return Source.Name; }
            set { if(Source!=null) Source.Name = value;}
        }

        public virtual IEventedList<ISpatialOperationData> Inputs
        {
            get { return Source.Inputs; }
            set { if(Source!=null) Source.Inputs = value;}
        }

        public virtual IEventedList<ISpatialOperation> Operations
        {
            get { return Source.Operations; }
            set { if (Source != null) source.Operations = value; }
        }

        public virtual IEnumerable<ISpatialOperation> GetOperationsRecursive()
        {
            return Source.GetOperationsRecursive();
        }

        public virtual ISpatialOperationData Output 
        {
            get { return Source.Output; }
            set { if (Source != null) Source.Output = value; } 
        }

        public virtual bool Enabled 
        { 
            get { return Source.Enabled; } 
            set { Source.Enabled = value;} 
        }

        public virtual void Transform(ICoordinateTransformation coordinateTransformation)
        {
            if (source == null)
                return;

            source.Transform(coordinateTransformation);
        }

        public virtual IEnumerable<IFeatureProvider> GetAllFeatureProviders()
        {
            // With no wrapped set, callers get an empty sequence instead of null, so they can
            // enumerate the result without checking.
            if (source == null)
                return new IFeatureProvider[0];

            return source.GetAllFeatureProviders();
        }

        public virtual void Execute()
        {
            source.Execute();
        }

        [Aggregation]
        public virtual ISpatialOperationSet Parent
        {
            get { return Source.Parent; }
            set { if (Source != null) Source.Parent = value; }
        }

        /// <summary>
        /// Marks the wrapped set dirty, and Dirty then reads that same flag back through Source.
        /// </summary>
        public virtual void SetDirty()
        {
            Source.SetDirty();
        }
    }
}
