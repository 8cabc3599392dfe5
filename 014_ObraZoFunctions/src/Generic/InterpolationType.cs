namespace ObraZo.Functions.Generic
{
    public enum InterpolationType
    {
        None,
        Constant,
        Linear
    }
}
