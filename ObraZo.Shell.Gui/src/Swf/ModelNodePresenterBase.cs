using ObraZo.Controls;
using ObraZo.Shell.Core.Workflow;

namespace ObraZo.Shell.Gui.Swf
{
    /// <summary>
    /// Base of the presenters of model nodes: the node shows the model's name, and the model may
    /// be renamed.
    /// </summary>
    public abstract class ModelNodePresenterBase<T> : TreeViewNodePresenterBaseForPluginGui<T> where T : IModel
    {
        protected ModelNodePresenterBase(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }

        public override void UpdateNode(ITreeNode parentNode, ITreeNode node, T nodeData)
        {
            node.Text = nodeData.Name;
        }

        public override bool CanRenameNode(ITreeNode node)
        {
            return true;
        }
    }
}
