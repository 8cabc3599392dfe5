using System;
using ObraZo.Controls;

namespace ObraZo.Shell.Gui
{
    /// <summary>
    /// Should be handled in GuiPlugin!
    /// </summary>
    [Obsolete("Handle gui <-> view synchronization in GuiPlugin!!!")]
    public interface IGuiView : IView
    {
        /// <summary>
        /// Settable so the hosting user interface can be attached after the view is created.
        /// </summary>
        IGui Gui { get; set; }
    }
}
