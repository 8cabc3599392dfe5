/*
 * Checks how a ModelDataItem links its required data items to those model data items that have the
 * same value type and tag, inside edit actions. It also checks that linking fails or is cancelled
 * without leaving changes, and that edit actions on a DataItem nest and must be open to be ended.
 */
using System;
using System.Collections.Generic;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Utils.Editing;
using Xunit;

namespace ObraZo.Shell.Core.Tests
{
    public class ModelDataItemTest
    {
        /// <summary>
        /// Two input items share the tag "waves", but only the one at index 1 holds a string. A
        /// string requirement tagged "waves" must therefore pick it and not the int at index 0.
        /// </summary>
        private static TestModel Model(string waves)
        {
            var model = new TestModel();
            model.AddDataItem(1, "waves count", DataItemRole.Input, "waves");
            model.AddDataItem(waves, "waves", DataItemRole.Input, "waves");
            model.AddDataItem(0.5, "tide", DataItemRole.Output, "tide");
            return model;
        }

        private static DataItem Required(Type valueType, string tag)
        {
            // A requirement has no value of its own; the value it shows after linking comes from
            // the model item it is linked to.
            return new DataItem(null, tag, valueType, DataItemRole.Input, tag);
        }

        [Fact]
        public void LinksEachRequiredItemToTheModelItemOfTheSameTypeAndTag()
        {
            var model = Model("w1");
            var item = new ModelDataItem();
            var waves = Required(typeof(string), "waves");
            var tide = Required(typeof(double), "tide");
            item.AddRequiredDataItem(waves);
            item.AddRequiredDataItem(tide);
            var editsSeen = new List<string>();
            // The handlers record the name of the edit action that is open when each event fires.
            item.Linked += (s, e) => editsSeen.Add(item.CurrentEditAction.Name);
            item.Unlinked += (s, e) => editsSeen.Add(item.CurrentEditAction.Name);

            item.LinkToModel(model);

            Assert.True(item.IsLinked);
            Assert.Same(model, item.Model);
            Assert.Same(model.DataItems[1], waves.LinkedTo);
            Assert.Equal("w1", waves.Value);
            Assert.Equal(0.5, tide.Value);

            // Relinking unlinks the first model within the same edit.
            var second = Model("w2");
            item.LinkToModel(second);
            Assert.Equal("w2", waves.Value);
            Assert.Empty(model.DataItems[1].LinkedBy);
            // Each Linked and Unlinked event fired while an edit was open, and no edit is left
            // open once linking ends.
            Assert.Equal(new[] { "Linking model", "Unlinking model", "Linking model" }, editsSeen);
            Assert.Null(item.CurrentEditAction);

            // Unlinking one required item from outside unlinks the model.
            tide.Unlink();
            Assert.False(item.IsLinked);
            Assert.Null(waves.LinkedTo);
        }

        [Fact]
        public void LinkingFailsWithoutChangesWhenTheModelLacksARequiredItem()
        {
            var item = new ModelDataItem();
            var waves = Required(typeof(string), "waves");
            item.AddRequiredDataItem(waves);
            item.AddRequiredDataItem(Required(typeof(string), "wind"));

            var exception = Assert.Throws<InvalidOperationException>(() => item.LinkToModel(Model("w1")));

            // The message names the missing tag in quotes, and any item already matched, such as
            // waves, is left unlinked.
            Assert.Contains("\"wind\"", exception.Message);
            Assert.False(item.IsLinked);
            Assert.Null(waves.LinkedTo);
            Assert.Null(item.CurrentEditAction);

            // Cancelling in Linking stops the link quietly: no exception, no link and no open
            // edit.
            item.Linking += (s, e) => e.Cancel = true;
            item.LinkToModel(Model("w1"));
            Assert.False(item.IsLinked);
            Assert.Null(item.CurrentEditAction);
        }

        [Fact]
        public void ACloneOfALinkedItemUsesTheSameModelItems()
        {
            var model = Model("w1");
            var item = new ModelDataItem();
            item.AddRequiredDataItem(Required(typeof(string), "waves"));
            item.LinkToModel(model);

            var clone = (ModelDataItem)item.DeepClone();

            Assert.Same(model, clone.Model);
            // Assert.Collection also checks that the clone has exactly one required item.
            Assert.Collection(clone.RequiredDataItems, d => Assert.Same(model.DataItems[1], d.LinkedTo));
        }

        [Fact]
        public void EditsNestAndMustBeOpenToBeClosed()
        {
            var item = new DataItem();
            var outer = new DefaultEditAction("outer");

            item.BeginEdit(outer);
            item.BeginEdit(new DefaultEditAction("inner"));
            Assert.Equal("inner", item.CurrentEditAction.Name);
            // CancelEdit closes only the innermost edit, leaving outer as the current one.
            item.CancelEdit();
            Assert.Same(outer, item.CurrentEditAction);
            item.EndEdit();
            Assert.Null(item.CurrentEditAction);

            // With no edit open, EndEdit throws.
            Assert.Throws<InvalidOperationException>(() => item.EndEdit());
        }
    }
}
