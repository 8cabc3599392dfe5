namespace ObraZo.Utils
{
    /// <summary>
    /// A text, such as a log that a model writes, kept as an item of a project.
    /// </summary>
    public class TextDocument : INameable
    {
        public string Name { get; set; }
    }
}
