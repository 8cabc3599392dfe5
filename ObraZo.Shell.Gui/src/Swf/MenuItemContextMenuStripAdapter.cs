using System.Windows.Forms;
using ObraZo.Controls;

namespace ObraZo.Shell.Gui.Swf
{
    /// <summary>
    /// A Windows Forms context menu as an <see cref="IMenuItem"/>.
    /// </summary>
    public class MenuItemContextMenuStripAdapter : IMenuItem
    {
        public MenuItemContextMenuStripAdapter(ContextMenuStrip contextMenuStrip)
        {
            ContextMenuStrip = contextMenuStrip;
        }

        public ContextMenuStrip ContextMenuStrip { get; private set; }
    }
}
