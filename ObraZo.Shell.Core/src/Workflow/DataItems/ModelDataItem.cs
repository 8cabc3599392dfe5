/*
 * Links this data item to a model by pairing each required data item with a data item of the model
 * that has the same value type and tag. LinkToModel and UnlinkFromModel each run inside an edit,
 * which is cancelled when a handler vetoes the Linking or Unlinking event. Each required item's
 * Unlinked event is subscribed, so unlinking any one of them unlinks the whole model.
 * UnlinkDataItems drops those subscriptions while it unlinks the items and restores them
 * afterwards, and the owner is copied down to every required item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObraZo.Shell.Core.Extensions;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Editing;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    [Entity]
    public class ModelDataItem : DataItem
    {
        [Aggregation]
        public virtual IModel Model { get; protected set; }

        [Aggregation]
        public override IDataItemOwner Owner
        {
            get
            {
                return base.Owner;
            }
            set
            {
                base.Owner = value;
                // Required items follow the owner of this item, so they stay in the same owner as
                // the model item.
                AfterOwnerSet(value);
            }
        }

        public virtual IEnumerable<IDataItem> RequiredDataItems
        {
            get
            {
                return requiredDataItems;
            }
            protected set
            {
                // The old list is unsubscribed before it is replaced, so items no longer held here
                // cannot trigger UnlinkFromModel.
                UnsubscribeFromRequiredDataItems();
                requiredDataItems = value;
                SubscribeToRequiredDataItems();
            }
        }

        public override IEnumerable<object> GetDirectChildren()
        {
            // Union drops duplicates, so a required item that the base already returns appears
            // only once.
            return base.GetDirectChildren().Union(RequiredDataItems.Cast<object>());
        }

        public ModelDataItem()
        {
            Name = "<model data item>";
            ValueType = typeof(IModel);
            // Assigning through the property subscribes the new list, which starts out empty.
            RequiredDataItems = new EventedList<IDataItem>();
        }

        public virtual void LinkToModel(IModel model, bool keepRelatedDataStructure = false)
        {
            // Relinking to the same model, including null to null, does nothing and opens no edit.
            if (Model == model)
            {
                return;
            }

            BeginEdit(new DefaultEditAction(Resources.ModelDataItem_LinkToModel_Linking_model));

            // A Linking handler that sets Cancel stops the link before any state has changed.
            if (!ModelLinking())
            {
                CancelEdit();
                return;
            }

            var previousModel = Model;
            if (previousModel != null)
            {
                UnlinkFromModel(keepRelatedDataStructure);
            }

            foreach (var requiredDataItem in requiredDataItems)
            {
                // The first model data item with equal ValueType and Tag is taken; for example, a
                // required item with Tag "flow" matches only a data item that has the same value
                // type and the tag "flow".
                var matchingDataItem = model.DataItems.FirstOrDefault(
                    di => di.ValueType == requiredDataItem.ValueType &&
                         di.Tag == requiredDataItem.Tag);

                if (matchingDataItem == null)
                {
                    // Links already made for earlier required items in this loop are undone before
                    // the edit is cancelled and the exception is thrown.
                    UnlinkDataItems(keepRelatedDataStructure);

                    CancelEdit();

                    throw new InvalidOperationException(
                        string.Format(
                            Resources.ModelDataItem_LinkToModel_Can_t_create_link__no_matching_data_is_found_in_the_source_model_for_the_target_item_with_name___0__,
                            requiredDataItem.Name));
                }

                requiredDataItem.LinkTo(matchingDataItem, keepRelatedDataStructure);
            }

            // Model is set only after every required item has found a match, so IsLinked becomes
            // true only when all of them are linked.
            Model = model;

            ModelLinked(previousModel, keepRelatedDataStructure);

            EndEdit();
        }

        public virtual void UnlinkFromModel(bool keepRelatedDataStructure = false)
        {
            BeginEdit(new DefaultEditAction(Resources.ModelDataItem_UnlinkFromModel_Unlinking_model));
            if (!ModelUnlinking())
            {
                CancelEdit();
                return;
            }

            var previousModel = Model;

            // Model is cleared before the required items are unlinked.
            Model = null;

            UnlinkDataItems(keepRelatedDataStructure);

            ModelUnlinked(previousModel, keepRelatedDataStructure);

            EndEdit();
        }

        public virtual void AddRequiredDataItem(IDataItem dataItem)
        {
            // The new item takes the current owner and is subscribed like the items set through
            // the property.
            dataItem.Owner = Owner;
            ((EventedList<IDataItem>)requiredDataItems).Add(dataItem);
            dataItem.Unlinked += RequiredDataItemUnlinked;
        }

        public override bool IsLinked
        {
            get
            {
                // Being linked depends only on whether a model is set, not on the state of the
                // required items.
                return Model != null;
            }
        }

        public override event EventHandler<LinkingUnlinkingEventArgs<IDataItem>> Linking;

        public override event EventHandler<LinkedUnlinkedEventArgs<IDataItem>> Linked;

        public override event EventHandler<LinkingUnlinkingEventArgs<IDataItem>> Unlinking;

        public override event EventHandler<LinkedUnlinkedEventArgs<IDataItem>> Unlinked;

        public override IProjectItem DeepClone()
        {
            // The clone refers to the same model while its required items are deep copies, and the
            // RequiredDataItems setter subscribes to those copies.
            var cloned = new ModelDataItem
            {
                Tag = Tag,
                ValueType = ValueType,
                Name = Name,
                Description = Description,
                Role = Role,
                Hidden = Hidden,

                Model = Model,
                RequiredDataItems = new EventedList<IDataItem>(RequiredDataItems.Select(di => (IDataItem)di.DeepClone()))
            };

            // the related links of the cloned item, conserve:
            if (cloned.Model != null)
            {
                // item linked
                cloned.RelinkInternalDataItemLinks(this);
                // Links are rebuilt only when the source item is linked to a model.
                cloned.RelinkExternalDataItemLinks(this);
            }

            return cloned;
        }

        [EditAction]
        private void AfterOwnerSet(IDataItemOwner value)
        {
            // Called from the Owner setter after the base owner has been set.
            foreach (var requiredDataItem in RequiredDataItems)
            {
                requiredDataItem.Owner = value;
            }
        }

        private IEnumerable<IDataItem> requiredDataItems;

        private void UnlinkDataItems(bool keepRelatedDataStructure)
        {
            UnsubscribeFromRequiredDataItems();
            // Only items that are linked are unlinked; the subscriptions are dropped first so
            // Unlinked events raised here do not call back into UnlinkFromModel.
            foreach (IDataItem dataItem in requiredDataItems.Where(dataItem => dataItem.LinkedTo != null))
            {
                if (dataItem is DataItem)
                {
                    ((DataItem)dataItem).Unlink(keepRelatedDataStructure);
                }
                else
                {
                    throw new NotImplementedException(Resources.ModelDataItem_UnlinkDataItems_assumptions_wrong);
                }
            }
            SubscribeToRequiredDataItems();
        }

        private void RequiredDataItemUnlinked(object sender, LinkedUnlinkedEventArgs<IDataItem> e)
        {
            // The Relinking flag of the event is passed on as keepRelatedDataStructure.
            UnlinkFromModel(e.Relinking);
        }

        private bool ModelLinking()
        {
            if (Linking != null)
            {
                var args = new LinkingUnlinkingEventArgs<IDataItem>(null, this);
                Linking(this, args);

                // A Linking handler vetoes the link by setting Cancel on the shared args.
                if (args.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        private void ModelLinked(IModel previousModel, bool keepRelatedDataStructure)
        {
            if (Linked != null)
            {
                Linked(this, new LinkedUnlinkedEventArgs<IDataItem>(null, this, previousModel, keepRelatedDataStructure));
            }
        }

        private bool ModelUnlinking()
        {
            if (Unlinking != null)
            {
                var args = new LinkingUnlinkingEventArgs<IDataItem>(null, this);
                Unlinking(this, args);

                if (args.Cancel)
                {
                    // Returning false makes UnlinkFromModel cancel its edit and leave Model
                    // unchanged.
                    return false;
                }
            }
            return true;
        }

        private void ModelUnlinked(IModel previousModel, bool keepRelatedDataStructure)
        {
            if (Unlinked != null)
            {
                Unlinked(this, new LinkedUnlinkedEventArgs<IDataItem>(null, this, previousModel, keepRelatedDataStructure));
            }
        }

        private void UnsubscribeFromRequiredDataItems()
        {
            // The field is still null the first time the RequiredDataItems setter runs from the
            // constructor.
            if (requiredDataItems == null)
            {
                return;
            }

            foreach (var requiredDataItem in requiredDataItems)
            {
                requiredDataItem.Unlinked -= RequiredDataItemUnlinked;
            }
        }

        private void SubscribeToRequiredDataItems()
        {
            if (requiredDataItems == null)
            {
                return;
            }

            foreach (var requiredDataItem in requiredDataItems)
            {
                // Each item in the current list is subscribed once for every call, so calls to
                // this method are paired with UnsubscribeFromRequiredDataItems.
                requiredDataItem.Unlinked += RequiredDataItemUnlinked;
            }
        }
    }
}
