/*
 * Flags telling whether a data item is input, output, both or neither.
 */
namespace ObraZo.Shell.Core.Workflow.DataItems
{
    [System.Flags]
    public enum DataItemRole
    {
        None = 0,
        Input = 1,
        Output = 2
    }
}
