// A plain stand-in for the framework's host application, not the host itself: the project
// explorer's tree, a WinForms TreeView seen by the plugins as an ITreeView, with nodes seen as
// ITreeNodes (Tag = the object shown, Text and Image set by the node presenters).
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ObraZo.Controls;

namespace XBeachG.Host
{
    internal sealed class ProjectTreeView : TreeView, ITreeView
    {
        private const string BlankImageKey = "blank";
        private readonly Dictionary<Image, string> imageKeys = new Dictionary<Image, string>();

        public ProjectTreeView()
        {
            HideSelection = false;
            ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            ImageList.Images.Add(BlankImageKey, new Bitmap(16, 16));
            ImageKey = BlankImageKey;
            SelectedImageKey = BlankImageKey;
        }

        ITreeNode ITreeView.SelectedNode
        {
            get { return SelectedNode as ITreeNode; }
        }

        public void ExpandAll(ITreeNode node)
        {
            var treeNode = node as TreeNode;
            if (treeNode == null)
            {
                ExpandAll();
                return;
            }
            treeNode.ExpandAll();
        }

        public void CollapseAll(ITreeNode node)
        {
            var treeNode = node as TreeNode;
            if (treeNode == null)
            {
                CollapseAll();
                return;
            }
            treeNode.Collapse(false);
        }

        public IEnumerable<ProjectTreeNode> AllNodes()
        {
            var stack = new Stack<TreeNode>();
            for (var i = Nodes.Count - 1; i >= 0; i--)
            {
                stack.Push(Nodes[i]);
            }
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                var projectTreeNode = node as ProjectTreeNode;
                if (projectTreeNode != null)
                {
                    yield return projectTreeNode;
                }
                for (var i = node.Nodes.Count - 1; i >= 0; i--)
                {
                    stack.Push(node.Nodes[i]);
                }
            }
        }

        internal string KeyOf(Image image)
        {
            if (image == null)
            {
                return BlankImageKey;
            }
            string key;
            if (!imageKeys.TryGetValue(image, out key))
            {
                key = "image" + imageKeys.Count;
                ImageList.Images.Add(key, image);
                imageKeys[image] = key;
            }
            return key;
        }
    }

    internal sealed class ProjectTreeNode : TreeNode, ITreeNode
    {
        private readonly ProjectTreeView treeView;
        private Image image;

        public ProjectTreeNode(ProjectTreeView treeView, object data, ITreeNodePresenter presenter)
        {
            this.treeView = treeView;
            Tag = data;
            Presenter = presenter;
            Image = null;
        }

        /// <summary>
        /// The plugin's presenter of the node's object; null for the project's folders, the
        /// presenters' tree folders and data items that no presenter shows.
        /// </summary>
        public ITreeNodePresenter Presenter { get; private set; }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                ImageKey = treeView.KeyOf(value);
                SelectedImageKey = ImageKey;
            }
        }

        object ITreeNode.Tag
        {
            get { return Tag; }
        }
    }
}
