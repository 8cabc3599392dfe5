using System.Collections;
using System.Drawing;

namespace ObraZo.Controls
{
    /// <summary>
    /// A node of the project tree; Tag holds the object that it shows.
    /// </summary>
    public interface ITreeNode
    {
        string Text { get; set; }

        Image Image { get; set; }

        object Tag { get; }
    }

    public interface ITreeView
    {
        ITreeNode SelectedNode { get; }

        void ExpandAll(ITreeNode node);

        void CollapseAll(ITreeNode node);
    }

    /// <summary>
    /// A context menu.
    /// </summary>
    public interface IMenuItem
    {
    }

    public enum DragOperations
    {
        None,
        Link
    }

    /// <summary>
    /// Shows the objects of one type in the project tree: the node's text and image, its children
    /// and its context menu.
    /// </summary>
    public interface ITreeNodePresenter
    {
        System.Type NodeTagType { get; }

        void UpdateNode(ITreeNode parentNode, ITreeNode node, object nodeData);

        IEnumerable GetChildNodeObjects(object parentNodeData, ITreeNode node);

        IMenuItem GetContextMenu(ITreeNode sender, object nodeData);

        bool CanRenameNode(ITreeNode node);

        bool CanInsert(object item, ITreeNode sourceNode, ITreeNode targetNode);

        DragOperations CanDrop(object item, ITreeNode sourceNode, ITreeNode targetNode, DragOperations validOperations);
    }
}
