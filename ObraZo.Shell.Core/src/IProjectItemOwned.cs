namespace ObraZo.Shell.Core
{
    /// <summary>
    /// An object that belongs to a project item, such as the input of a model.
    /// </summary>
    public interface IProjectItemOwned
    {
        IProjectItem Owner { get; set; }
    }
}
