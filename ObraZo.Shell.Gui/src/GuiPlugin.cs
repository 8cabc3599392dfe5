using System.Collections.Generic;
using System.Linq;
using System.Resources;
using ObraZo.Controls;
using ObraZo.Shell.Core;
using ObraZo.Shell.Gui.Forms;

namespace ObraZo.Shell.Gui
{
    /// <summary>
    /// The user interface part of a plugin: the presenters of its tree nodes, the views and
    /// property sheets of its objects, and its ribbon. The host sets Gui before it activates the
    /// plugin, and tells it of each view that it opens or closes.
    /// </summary>
    public abstract class GuiPlugin : IPlugin
    {
        public abstract string Name { get; }

        public abstract string DisplayName { get; }

        public abstract string Description { get; }

        public abstract string Version { get; }

        public virtual IGui Gui { get; set; }

        public virtual ResourceManager Resources { get; set; }

        public virtual IRibbonCommandHandler RibbonCommandHandler
        {
            get { return null; }
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual IEnumerable<ITreeNodePresenter> GetProjectTreeViewNodePresenters()
        {
            return Enumerable.Empty<ITreeNodePresenter>();
        }

        public virtual IEnumerable<PropertyInfo> GetPropertyInfos()
        {
            return Enumerable.Empty<PropertyInfo>();
        }

        public virtual IEnumerable<ViewInfo> GetViewInfoObjects()
        {
            return Enumerable.Empty<ViewInfo>();
        }

        public virtual void OnViewAdded(IView view)
        {
        }

        public virtual void OnViewRemoved(IView view)
        {
        }

        public virtual bool CanCopy(IProjectItem item)
        {
            return false;
        }

        public virtual bool CanCut(IProjectItem item)
        {
            return false;
        }

        public virtual bool CanPaste(IProjectItem item, IProjectItem container)
        {
            return false;
        }
    }
}
