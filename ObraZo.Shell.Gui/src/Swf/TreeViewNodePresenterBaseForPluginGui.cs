using System;
using System.Collections;
using System.Linq;
using ObraZo.Controls;
using ObraZo.Utils;

namespace ObraZo.Shell.Gui.Swf
{
    /// <summary>
    /// Base of the node presenters of a plugin: shows objects of type T in the project tree.
    /// By default a node shows the object's name, has no children and no menu, and can be
    /// neither renamed nor removed.
    /// </summary>
    public abstract class TreeViewNodePresenterBaseForPluginGui<T> : ITreeNodePresenter
    {
        private readonly GuiPlugin guiPlugin;

        protected TreeViewNodePresenterBaseForPluginGui(GuiPlugin guiPlugin)
        {
            this.guiPlugin = guiPlugin;
        }

        public IGui Gui
        {
            get { return guiPlugin != null ? guiPlugin.Gui : null; }
        }

        public Type NodeTagType
        {
            get { return typeof(T); }
        }

        public virtual void UpdateNode(ITreeNode parentNode, ITreeNode node, T nodeData)
        {
            var nameable = nodeData as INameable;
            node.Text = nameable != null ? nameable.Name : Convert.ToString(nodeData);
        }

        public virtual IEnumerable GetChildNodeObjects(T parentNodeData, ITreeNode node)
        {
            return Enumerable.Empty<object>();
        }

        public virtual IMenuItem GetContextMenu(ITreeNode sender, object nodeData)
        {
            return null;
        }

        public virtual bool CanRenameNode(ITreeNode node)
        {
            return false;
        }

        /// <summary>
        /// Whether the user may delete the object.
        /// </summary>
        public bool CanRemove(object nodeData)
        {
            return nodeData is T && CanRemove((T)nodeData);
        }

        public virtual bool CanInsert(object item, ITreeNode sourceNode, ITreeNode targetNode)
        {
            return false;
        }

        public virtual DragOperations CanDrop(object item, ITreeNode sourceNode, ITreeNode targetNode, DragOperations validOperations)
        {
            return DragOperations.None;
        }

        protected virtual bool CanRemove(T nodeData)
        {
            return false;
        }

        void ITreeNodePresenter.UpdateNode(ITreeNode parentNode, ITreeNode node, object nodeData)
        {
            UpdateNode(parentNode, node, (T)nodeData);
        }

        IEnumerable ITreeNodePresenter.GetChildNodeObjects(object parentNodeData, ITreeNode node)
        {
            return GetChildNodeObjects((T)parentNodeData, node);
        }
    }
}
