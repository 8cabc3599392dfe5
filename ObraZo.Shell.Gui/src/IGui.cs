using ObraZo.Shell.Core;

namespace ObraZo.Shell.Gui
{
    /// <summary>
    /// The user interface of the application, as the plugins see it.
    /// </summary>
    public interface IGui
    {
        IApplication Application { get; }

        IGuiCommandHandler CommandHandler { get; }

        ICopyPasteHandler CopyPasteHandler { get; }

        IViewList DocumentViews { get; }

        IMainWindow MainWindow { get; }

        IUndoRedoManager UndoRedoManager { get; }

        /// <summary>
        /// The selected object: a project item, or an object shown in the project tree.
        /// </summary>
        object Selection { get; set; }

        IProjectItem SelectedProjectItem { get; }
    }
}
