namespace ObraZo.Controls
{
    /// <summary>
    /// An editor of an object or a property, registered with the Editor attribute.
    /// </summary>
    public interface ITypeEditor
    {
    }
}
