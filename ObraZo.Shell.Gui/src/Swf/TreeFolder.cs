using System.Collections;
using System.Linq;
using ObraZo.Utils;

namespace ObraZo.Shell.Gui.Swf
{
    public enum FolderImageType
    {
        Input,
        Output
    }

    /// <summary>
    /// A folder node that groups items of an object (its parent) in the project tree, such as the
    /// input and the output of a model.
    /// </summary>
    public class TreeFolder : IItemContainer
    {
        public TreeFolder(object parent, IEnumerable childItems, string text, FolderImageType imageType)
        {
            Parent = parent;
            ChildItems = childItems;
            Text = text;
            ImageType = imageType;
        }

        public object Parent { get; private set; }

        public IEnumerable ChildItems { get; private set; }

        public string Text { get; private set; }

        public FolderImageType ImageType { get; private set; }

        public System.Collections.Generic.IEnumerable<object> GetDirectChildren()
        {
            return ChildItems.Cast<object>();
        }
    }
}
