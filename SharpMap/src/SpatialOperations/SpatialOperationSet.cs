/*
 * Groups spatial operations into a composite that is itself an operation, holding input data, an
 * ordered list of child operations, one output and an optional parent set. Execute runs the child
 * operations in list order and clears the dirty flag, while SetDirty raises the flag and passes it
 * on to the output. The constructor hooks the set's own collection-changed notifications, so a
 * change at one position re-runs the operation there and the non-set operations after it. Reading
 * or writing the coordinate system, transforming and listing providers all walk the inputs, child
 * operations and output together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Data;
using log4net;
using GeoAPI.CoordinateSystems.Transformations;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;

namespace SharpMap.SpatialOperations
{
    [Entity]
    public class SpatialOperationSet : Unique<long>, ISpatialOperationSet
    {
        private static ILog Log = LogManager.GetLogger(typeof(SpatialOperationSet));

        private string name;
        private IEventedList<ISpatialOperationData> inputs;
        private IEventedList<ISpatialOperation> operations;
        private bool dirty;
        private ISpatialOperationData output;
        private bool enabled;
        private ISpatialOperationSet parent;

        public SpatialOperationSet()
        {
            Operations = new EventedList<ISpatialOperation>();
            Inputs = new EventedList<ISpatialOperationData>();
            // The output is created with this set as its owner.
            Output = new SpatialOperationData(this) { Name = "output" };
            Enabled = true;

            //check if operations changed and re-execute if they were
            ((INotifyCollectionChanged) this).CollectionChanged += OperationsOnCollectionChanged;
        }

        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public virtual IEventedList<ISpatialOperationData> Inputs
        {
            get
            {
                return inputs;
            }
            set
            {
                inputs = value;
            }
        }

        public virtual IEventedList<ISpatialOperation> Operations
        {
            get
            {
                return operations;
            }
            set
            {
                operations = value;
            }
        }

        public virtual bool Dirty
        {
            get
            {
                return dirty;
            }
            protected set
            {
                dirty = value;
            }
        }

        public virtual void Transform(ICoordinateTransformation transformation)
        {
            var allFeatureProviders = GetAllFeatureProviders();
            // The provider list can hold nulls for inputs or output without a provider, so they
            // are dropped. ToList fixes the list before the loop changes the providers.
            foreach (IFeatureProvider featureProvider in allFeatureProviders.Where(fp => fp != null).ToList())
            {
                SpatialOperation.Transform(featureProvider, transformation);
                // After the features are reprojected, the provider is given the target system so
                // later reads report it.
                featureProvider.CoordinateSystem = transformation.TargetCS;
            }
        }

        public virtual GeoAPI.CoordinateSystems.ICoordinateSystem CoordinateSystem
        {
            get
            {
                // With no inputs the set takes its parent's system, or null at the top. Otherwise
                // the first input decides, giving null if that input has no provider.
                if (!Inputs.Any())
                {
                    if(Parent != null)
                    {
                        return Parent.CoordinateSystem;    
                    }
                    return null;
                }
                return Inputs[0].Provider != null ? Inputs[0].Provider.CoordinateSystem : null;
            }
            set
            {
                // The output provider is set along with the inputs, and only where its system
                // differs.
                foreach (var input in Inputs.Concat(new[] { Output }))
                {
                    if (input.Provider != null && input.Provider.CoordinateSystem != value)
                    {
                        input.Provider.CoordinateSystem = value;
                    }
                }

                var childSets = Operations;
                // Every child operation gets the value, not only sets, so nested sets pass it
                // further down.
                foreach (var childSet in childSets)
                {
                    childSet.CoordinateSystem = value;
                }
            }
        }

        /// <summary>
        /// Depth-first with each set before its children: set A holding [op1, set B holding [op2]]
        /// yields A, op1, B, op2.
        /// </summary>
        public virtual IEnumerable<ISpatialOperation> GetOperationsRecursive()
        {
            yield return this;
            foreach (var op in Operations)
            {
                var childSet = op as ISpatialOperationSet;
                if(childSet != null)
                {
                    foreach (var childOp in childSet.GetOperationsRecursive())
                    {
                        yield return childOp;
                    }
                }
                else
                {
                    yield return op;
                }
            }
        }

        public virtual IEnumerable<IFeatureProvider> GetAllFeatureProviders()
        {
            // Distinct keeps a provider shared by several inputs or operations only once. A null
            // provider can still remain.
            return Inputs.Select(i => i.Provider)
                .Concat(Operations.SelectMany(o => o.GetAllFeatureProviders())).Concat(new[] { Output.Provider })
                .Distinct();
        }

        public virtual ISpatialOperationData Output
        {
            get
            {
                return output;
            }
            set
            {
                // Assigning the same instance again does nothing.
                if (output == value) return;

                output = value;
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// Runs every child operation in list order, whatever its kind, then marks the set clean.
        /// </summary>
        public virtual void Execute()
        {
            foreach (var operation in Operations)
            {
                operation.Execute();
            }
            Dirty = false;
        }

        /// <summary>
        /// The operation at index always runs, even if it is a set. Later ones run unless they are
        /// sets and includeSets is false. For [a, setB, c] with index 0 and includeSets false, a
        /// and c run and setB is skipped.
        /// </summary>
        private void Execute(int index, bool includeSets)
        {
            if (index >= Operations.Count)
            {
                return;
            }
            Operations[index].Execute();
            for (int i = index + 1; i < Operations.Count; i++)
            {
                if (includeSets || !(Operations[i] is SpatialOperationSet))
                {
                    Operations[i].Execute();
                }
            }
        }

        [Aggregation]
        public virtual ISpatialOperationSet Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        private void OperationsOnCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            // Only changes whose item is an operation trigger re-execution from that item's index.
            if (!(e.Item is ISpatialOperation)) return;

            int index = e.Index;
            Execute(index, false);
            Dirty = false;
        }

        [EditAction]
        public virtual void SetDirty()
        {
            // Returning when already dirty means the output is told only on the change from clean
            // to dirty. The flag is cleared again by Execute or by the change handler.
            if (Dirty) return;
            Dirty = true;
            if (Output != null)
            {
                Output.SetDirty();
            }
        }
    }
}
