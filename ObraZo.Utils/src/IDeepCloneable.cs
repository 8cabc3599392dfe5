namespace ObraZo.Utils
{
    /// <summary>
    /// An object that copies itself with copies of what it holds.
    /// </summary>
    public interface IDeepCloneable
    {
        object DeepClone();
    }
}
