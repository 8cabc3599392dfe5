using System;
using System.ComponentModel;

using ObraZo.Utils.Aop;
using SharpMap.Api.Layers;
using System.Linq;
using ObraZo.Utils;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;
using GeoAPI.Extensions.Coverages;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;

namespace SharpMap.Layers
{
    /// <summary>
    /// Layer that arranges layers to perform a spatial operation by that operation.
    /// </summary>
    public class SpatialOperationLayer : GroupLayer
    {
        [NoNotifyPropertyChange]
        private ISpatialOperation operation;

        [NonSerialized]
        private EntityAttribute entityAttribute;

        public SpatialOperationLayer()
        {
            InitializeEntityAttributes();
            NameIsReadOnly = true;
        }

        public SpatialOperationLayer(ISpatialOperation operation) :
            this()
        {
            Name = operation.Name;
            Operation = operation;
            NameIsReadOnly = true;

            operation.PropertyChanged += OperationPropertyChanged;
        }

        void OperationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TypeUtils.GetMemberName(() => Operation.Enabled))
            {
                // Switching the operation off hides every input and the output, but switching it
                // back on does not show them again.
                if (!Operation.Enabled)
                {
                    SetAllInputsVisible(false);
                    SetOutputVisible(false);
                }
            }
            // The handler is shared with operation data objects, so the sender may be input or
            // output data rather than the operation itself.
            var spatialOperationData = sender as ISpatialOperationData;
            if (spatialOperationData != null)
            {
                if (e.PropertyName == TypeUtils.GetMemberName(() => spatialOperationData.Provider))
                {
                    RefreshDataSource(spatialOperationData);
                    RenderRequired = true;
                }
            }
        }

        private void RefreshDataSource(ISpatialOperationData spatialOperationData)
        {
            // An input matches when it is the sender, the sender's source, or has the sender as
            // its source; if no input matches, the output is tried with the same rule.
            var index = Operation.Inputs.IndexOf(Operation.Inputs.FirstOrDefault(d => MatchSpatialOperationData(spatialOperationData, d)));
            if (index == -1)
            {
                if (MatchSpatialOperationData(spatialOperationData, Operation.Output))
                {
                    SetDataToLayer(OutputLayer,spatialOperationData.Provider);    
                }
            }
            else
            {
                // Input layers are matched by position: the layer at the same index as the
                // matching entry in Operation.Inputs is assumed to belong to that input, so layer
                // order must follow input order.
                SetDataToLayer(Layers[index], spatialOperationData.Provider);
            }
        }

        private static bool MatchSpatialOperationData(ISpatialOperationData first, ISpatialOperationData second)
        {
            if (Equals(first, second))
                return true;
            return Equals(first.Source, second) || Equals(first, second.Source);
        }

        private static void SetDataToLayer(ILayer layer, IFeatureProvider featureProvider)
        {
            // The name is captured before the data source changes, because assigning a new data
            // source can rename the layer; it is restored afterwards.
            string name = layer.Name;
            layer.DataSource = featureProvider;
            // For a coverage layer whose provider yields coverages, the coverage is taken from
            // feature index 0.
            if (layer is ICoverageLayer && typeof(ICoverage).IsAssignableFrom(featureProvider.FeatureType))
            {
                ((ICoverageLayer)layer).Coverage = featureProvider.GetFeature(0) as ICoverage; //first feature should be the coverage
            }
            ResetLayerName(layer as Layer, name);
        }

        private static void ResetLayerName(Layer layer, string name)
        {
            // Only a Layer exposes NameIsReadOnly, so other ILayer types keep whatever name the
            // new data gave them.
            if (layer == null || layer.Name == name) return;
            var readOnly = layer.NameIsReadOnly;
            if (layer.NameIsReadOnly)
            {
                layer.NameIsReadOnly = false;
            }
            if (!layer.NameIsReadOnly)
            {
                layer.Name = name;
            }
            // The original read-only flag is put back, so a read-only name stays locked after the
            // restore.
            layer.NameIsReadOnly = readOnly;
        }

        [EditAction]
        [InteractionRefreshesBoundingBox]
        public virtual ISpatialOperation Operation
        {
            get { return operation; }
            protected set { operation = value; }
        }

        public virtual void SetOutputVisible(bool visible)
        {
            OutputLayer.Visible = visible;
        }

        public virtual void SetInputVisible(string inputName, bool visible)
        {
            foreach (var layer in Layers)
            {
                if (layer != OutputLayer && layer.Name.Equals(inputName))
                {
                    layer.Visible = visible;
                    // Only the first non-output layer with this name is changed.
                    return;
                }
            }
        }

        public virtual void SetAllInputsVisible(bool visible)
        {
            foreach (var layer in Layers)
            {
                if (layer != OutputLayer)
                    layer.Visible = visible;
            }
        }

        public override object Clone()
        {
            var spatialOperationLayer = (SpatialOperationLayer)base.Clone();
            // The operation reference is shared with the clone instead of copied, and the clone
            // does not subscribe to its PropertyChanged.
            spatialOperationLayer.Operation = Operation;
            return spatialOperationLayer;
        }

        private ILayer OutputLayer
        {
            get
            {
                // The output layer is always the last child, so adding a layer after it would make
                // that layer be treated as the output.
                return Layers.Last();
            }
        }

        [DisplayName("Theme Group")]
        [EditAction]
        public override string ThemeGroup
        {
            get
            {          
                return base.ThemeGroup;
            }
            set
            {
                base.ThemeGroup = value;
                // Every child takes the group's theme group, so the whole operation is themed
                // together.
                foreach (ILayer layer in Layers)
                {
                    layer.ThemeGroup = value;
                }
            }
        }

        private void InitializeEntityAttributes()
        {
            // The entity aspect is created per instance and has to be created again after
            // deserialization, because the field is not serialized.
            entityAttribute = (EntityAttribute)EntityAttribute.Aspect.CreateInstance(this);
            entityAttribute.OnEntityEventMethod = OnEntityEvent;
            entityAttribute.RuntimeInitializeInstance();
        }

        /// <summary>
        /// This method is called when the runtime serialization system has finished deserializing the object, 
        /// but before the call graph is actually returned to the user code. The postsharp aspect needs to be 
        /// re-initialized to be linked with this instance.
        /// </summary>
        protected override void InitializeAspects()
        {
            base.InitializeAspects();
            InitializeEntityAttributes();
        }
    }
}
