/*
 * Holds one input or output slot of a spatial operation, which either has a feature provider of
 * its own or is linked to another slot and passes through that slot's provider and feature type.
 * Linking subscribes to the source's property changes, so when a source reports that it became
 * dirty, this slot is marked dirty too, and dirtiness travels down a chain of linked slots. Dirty
 * is cleared only by assigning a provider to an unlinked slot.
 */
using System;
using System.ComponentModel;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.SpatialOperations;

namespace SharpMap.SpatialOperations
{
    [Entity]
    public class SpatialOperationData: Unique<long>, ISpatialOperationData
    {
        private IFeatureProvider data; //only used when there is no Source to link to 
        private ISpatialOperationData source;
        private Type featureType;
        private ISpatialOperation operation;

        public virtual string Name { get; set; }

        public virtual Type FeatureType
        {
            get
            {
                // An explicitly set type wins; otherwise the linked source's type is used, and
                // with neither the result is null.
                var property = featureType; 
                if (property == null && Source != null)
                    property = Source.FeatureType;

                return property;
            }
            set { featureType = value; }
        }

        public virtual bool Dirty { get; protected set; }

        public virtual IFeatureProvider Provider
        {
            // Reading through the source means a chain of linked slots resolves to the provider of
            // the last slot in the chain, the one that has no source.
            get { return (Source == null) ? data : Source.Provider; }
            set
            {
                // A linked slot's getter never returns its own field, so assigning a provider here
                // is rejected instead of being silently hidden.
                if (Source != null)
                    throw new InvalidOperationException("can't set output of connected SpatialOperationData");
                   
                    data = value;
                    // A freshly assigned provider counts as up to date.
                    Dirty = false;
                
            }
        }

        public virtual ISpatialOperationData Source
        {
            get { return source; }
            set
            {
                // Unsubscribing from the old source before replacing it stops a detached source
                // from still marking this slot dirty; the cast throws if a source does not
                // implement INotifyPropertyChanged.
                if (source != null)
                    ((INotifyPropertyChanged) source).PropertyChanged -= Source_PropertyChanged;
                source = value;
                if (source != null)
                    ((INotifyPropertyChanged) source).PropertyChanged += Source_PropertyChanged;
            }
        }

        [Aggregation]
        public virtual ISpatialOperation Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        public SpatialOperationData()
        {
        }

        public SpatialOperationData(ISpatialOperation parent)
        {
            operation = parent;
        }

        void Source_PropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change to Dirty that leaves the source dirty is passed on; a source going
            // clean does not clean this slot.
            if (propertyChangedEventArgs.PropertyName == TypeUtils.GetMemberName(() => Source.Dirty))
            {
                if (Source.Dirty)
                {
                    SetDirty();
                }
            }
        }

        public virtual void SetDirty()
        {
            if (!Dirty)
                Dirty = true;
        }
    }
}
