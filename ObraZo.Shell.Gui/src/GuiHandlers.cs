using System.Collections.Generic;
using ObraZo.Controls;
using ObraZo.Shell.Core;

namespace ObraZo.Shell.Gui
{
    public interface ICopyPasteHandler
    {
        void Copy(IProjectItem item);

        void Cut(IProjectItem item);
    }

    public interface IViewList
    {
        IView ActiveView { get; }

        IEnumerable<IView> AllViews { get; }
    }

    public interface IMainWindow
    {
        IProjectExplorer ProjectExplorer { get; }

        /// <summary>
        /// Refreshes the enabled and checked state of the commands.
        /// </summary>
        void ValidateItems();
    }

    public interface IProjectExplorer
    {
        ITreeView TreeView { get; }
    }

    public interface IUndoRedoManager
    {
        bool Enabled { get; set; }
    }

    /// <summary>
    /// A command that acts through the user interface.
    /// </summary>
    public interface IGuiCommand
    {
        IGui Gui { get; set; }
    }

    /// <summary>
    /// A dialog that sets up an object, such as an exporter, before it is used.
    /// </summary>
    public interface IConfigureDialog
    {
        TordanexDialogResult ShowModal();

        TordanexDialogResult ShowModal(object owner);

        void Configure(object item);
    }
}
