/*
 * Checks the project tree that the XBeach GUI plugins present for a gravel model: which folders
 * and items appear under it, the names shown for them, and which command handler calls their
 * context menu items make. A presenter is looked up as a tree would look it up, by the first one
 * whose NodeTagType accepts the item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Controls;
using ObraZo.Shell.Gui.Swf;
using Xunit;

namespace DalreNix.Plugins.XBeach.Gui.Tests
{
    [Collection("Gui")]
    public class NodePresenterTest
    {
        /// <summary>
        /// A bare ITreeNode that holds the tag it was made with and lets a presenter write its Text
        /// and Image.
        /// </summary>
        private class Node : ITreeNode
        {
            public Node(object tag)
            {
                Tag = tag;
            }

            public string Text { get; set; }

            public Image Image { get; set; }

            public object Tag { get; private set; }
        }

        private static ITreeNodePresenter PresenterFor(GuiTestContext gui, object item)
        {
            // Common presenters are searched before gravel ones, so for an item both could take,
            // the common plugin's presenter wins. First throws when none fits.
            return gui.CommonGuiPlugin.GetProjectTreeViewNodePresenters().Concat(gui.GravelGuiPlugin.GetProjectTreeViewNodePresenters())
                      .First(p => p.NodeTagType.IsInstanceOfType(item));
        }

        private static ToolStripItemCollection Menu(GuiTestContext gui, object item)
        {
            // The menu is cast to MenuItemContextMenuStripAdapter to reach its Windows Forms
            // items; the cast throws for any other menu type.
            return ((MenuItemContextMenuStripAdapter)PresenterFor(gui, item).GetContextMenu(new Node(item), item)).ContextMenuStrip.Items;
        }

        [Fact]
        public void AModelShowsItsInputAndOutputInTheTree()
        {
            using (var gui = new GuiTestContext())
            {
                // The model's children are expected to be TreeFolder objects only; Cast throws on
                // anything else.
                var folders = PresenterFor(gui, gui.Model).GetChildNodeObjects(gui.Model, new Node(gui.Model)).Cast<TreeFolder>().ToList();

                Assert.Equal(new[] { "Input", "Output" }, folders.Select(f => f.Text));
                var inputs = folders[0].ChildItems.Cast<object>().ToList();
                Assert.Same(gui.Model.ProfileDefinition, inputs[0]);
                // Waves appear as a wrapper around the model rather than as the wave input itself,
                // so only the wrapper's type is checked.
                Assert.IsType<XBeach1DModelWaveInputListWrapper>(inputs[1]);
                Assert.Same(gui.Model.Tide, inputs[2]);
                Assert.Same(gui.Model.GravelParameters, inputs[3]);
                var outputs = folders[1].ChildItems.Cast<object>().ToList();
                Assert.Equal(new[] { typeof(XBeach1DModelCrossShoreOutputWrapper), typeof(XBeach1DModelTimSeriesOutputWrapper), typeof(XBeach1DModelRunupOutputWrapper) }, outputs.Select(o => o.GetType()));

                var texts = new List<string>();
                foreach (var item in inputs.Concat(outputs))
                {
                    var node = new Node(item);
                    // UpdateNode is given no tree view; the text it writes into the node is the
                    // name the tree would show.
                    PresenterFor(gui, item).UpdateNode(null, node, item);
                    texts.Add(node.Text);
                }
                Assert.Equal(new[] { "Profile", "Waves", "Tide", "Parameters", "Cross-shore", "Time series", "Runup" }, texts);
            }
        }

        [Fact]
        public void TheContextMenusAskTheUserInterfaceForTheirCommands()
        {
            using (var gui = new GuiTestContext())
            {
                var modelMenu = Menu(gui, gui.Model).OfType<ToolStripMenuItem>().ToList();
                modelMenu.Single(i => i.Text == "Run Model").PerformClick();
                modelMenu.Single(i => i.Text == "Clear Model Output").PerformClick();
                modelMenu.Single(i => i.Text == "Export ...").PerformClick();

                var tideMenu = Menu(gui, gui.Model.Tide).OfType<ToolStripMenuItem>().ToList();
                tideMenu.Single(i => i.Text == "Import...").PerformClick();

                var crossShoreMenu = Menu(gui, new XBeach1DModelCrossShoreOutputWrapper(gui.Model)).OfType<ToolStripMenuItem>().ToList();

                // Calls is in click order, and the tide's Import... item reaches ImportToDataItem
                // rather than ImportToGuiSelection.
                Assert.Equal(new[] { "RunSelectedModel", "ClearModelOutput", "ExportSelectedItem", "ImportToDataItem" }, gui.Calls);
                Assert.Same(gui.Model.Tide, gui.ImportedDataItem.Value);
                // Single matches the item text exactly and throws if the menu has no such item or
                // more than one.
                Assert.False(crossShoreMenu.Single(i => i.Text == "Export...").Enabled);
            }
        }
    }
}
