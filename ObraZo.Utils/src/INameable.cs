namespace ObraZo.Utils
{
    /// <summary>
    /// An object with a name.
    /// </summary>
    public interface INameable
    {
        string Name { get; set; }
    }
}
