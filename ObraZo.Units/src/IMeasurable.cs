namespace ObraZo.Units
{
    /// <summary>
    /// A quantity that has a unit.
    /// </summary>
    public interface IMeasurable
    {
        IMeasurable Clone();
    }
}
