namespace ObraZo.Utils.Data
{
    /// <summary>
    /// An object with an identifier (the key under which it is stored).
    /// </summary>
    public interface IUnique<T>
    {
        T Id { get; set; }
    }
}
