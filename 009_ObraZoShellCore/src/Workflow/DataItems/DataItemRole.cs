namespace ObraZo.Shell.Core.Workflow.DataItems
{
    public enum DataItemRole
    {
        None,
        Input,
        Output
    }
}
