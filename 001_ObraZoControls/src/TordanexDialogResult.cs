namespace ObraZo.Controls
{
    public enum TordanexDialogResult
    {
        None,
        OK,
        Cancel
    }
}
