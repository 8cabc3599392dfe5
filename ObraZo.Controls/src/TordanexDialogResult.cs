/*
 * Enumerates the two outcomes a dialog can report: confirmed or cancelled.
 */
namespace ObraZo.Controls
{
    public enum TordanexDialogResult
    {
        OK,
        Cancel
    }
}
