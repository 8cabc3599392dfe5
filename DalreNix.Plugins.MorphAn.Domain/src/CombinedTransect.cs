/*
 * Represents a transect whose cross-shore geometry is merged from its child transects. Assigning
 * Children subscribes to the list's CollectionChanged event, so each later add or remove
 * recomputes the merged geometry. The constructors also recompute or copy the geometry themselves,
 * because assigning the list raises no change event. TimeWet and TimeDry come from the first child
 * of the matching measurement type. Clone copies every child, so the copy is independent of the
 * original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.MorphAn.Domain
{
    [Serializable]
    [Entity]
    public class CombinedTransect: Transect
    {
        private IEventedList<ITransect> children;

        /// <summary>
        /// Only used for NHibernate
        /// </summary>
        [Obsolete("Only used for NHibernate")]
        private CombinedTransect()
        {
            TransectLocation = new TransectLocation();
            Children = new EventedList<ITransect>();
        }

        public CombinedTransect(TransectLocation transectLocation, IEnumerable<ITransect> childTransects = null)
        {
            TransectLocation = transectLocation;
            Children = new EventedList<ITransect>(childTransects);
            UpdateCrossShoreGeometry();
            
        }

        [ContainmentAggregation]
        [ContainmentFireEventOnAddRemove]
        public IEventedList<ITransect> Children
        {
            get { return children; }
            private set
            {
                // Detach from the previous list before replacing it, so the old list can no longer
                // trigger geometry updates on this transect.
                if (children != null)
                {
                    children.CollectionChanged -= ChildrenCollectionChanged;
                }
                children = value;
                if (children != null)
                {
                    children.CollectionChanged += ChildrenCollectionChanged;
                }
            }
        }

        public DateTime? TimeWet
        {
           get { return GetChildTransectMeasurementTimeByType(TransectType.WetMeasurement); }
        }

        public DateTime? TimeDry
        {
           get { return GetChildTransectMeasurementTimeByType(TransectType.DryMeasurement); }
        }

         /// <summary>
         /// Returns the measurement time of the first child with TransectType 'transectType', or null if not available.
         /// </summary>
         private DateTime? GetChildTransectMeasurementTimeByType(TransectType transectType)
         {
             if (Children == null || (Children.Count == 0))
             {
                return null;
             }
             // Only the first match is used. Later children of the same type are ignored.
             var firstChildWithTransectType = Children.FirstOrDefault(t => t.Type == transectType);
             if (firstChildWithTransectType == null)
             {
                 return null;
             }
             // A child that is an ITransect but not a Transect has no TimeMeasured, so it yields
             // null.
             if (!(firstChildWithTransectType is Transect))
             {
                 return null;
             }
             return ((Transect)firstChildWithTransectType).TimeMeasured;
         }

        private void UpdateCrossShoreGeometry()
        {
            // With no children, the existing coordinates are left unchanged.
            if (Children.Count == 0)
            {
                return;
            }
            var mergedCrossShoreGeometry = Children.MergeTransectGeometries().ToList();
            if (mergedCrossShoreGeometry.Any())
            {
                // The first two merged sequences go in the same argument positions that the copy
                // constructor uses for XCoordinates and ZCoordinates.
                SetCrossShoreCoordinates(mergedCrossShoreGeometry.First(), mergedCrossShoreGeometry.ElementAt(1), false);
            }
        }

        public override ITransect Clone()
        {
            return new CombinedTransect(this);
        }

        private CombinedTransect(CombinedTransect combinedTransect): base(combinedTransect)
        {
            // Children are cloned rather than shared, so edits to the copy's children leave the
            // original untouched.
            Children = new EventedList<ITransect>(combinedTransect.Children.Select(c=> c.Clone()));

            SetCrossShoreCoordinates(XCoordinates, ZCoordinates, true);
        }

        private void ChildrenCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Any change to the list rebuilds the whole merged geometry from all children.
            UpdateCrossShoreGeometry();
        }
    }
}
