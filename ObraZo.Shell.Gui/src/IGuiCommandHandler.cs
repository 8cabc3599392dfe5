using ObraZo.Shell.Core.Workflow.DataItems;

namespace ObraZo.Shell.Gui
{
    /// <summary>
    /// The actions of the user interface that plugins ask for, mostly on the selection.
    /// </summary>
    public interface IGuiCommandHandler
    {
        void OpenViewForSelection();

        void ShowProperties();

        void RunSelectedModel();

        void ClearModelOutput();

        void DeleteCurrentProjectItem();

        void ImportToGuiSelection();

        /// <summary>
        /// Lets the user pick a file and an importer that fills the data item's value.
        /// </summary>
        void ImportToDataItem(DataItem dataItem);

        void ExportSelectedItem();
    }
}
