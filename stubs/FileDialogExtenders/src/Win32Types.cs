// Stand-in for FileDialogExtenders (not served by any package registry): the dialog kinds and view
// modes that the code names.
namespace Win32Types
{
    public enum FileDialogType
    {
        Filesave
    }

    public enum FolderViewMode
    {
        Default
    }
}
