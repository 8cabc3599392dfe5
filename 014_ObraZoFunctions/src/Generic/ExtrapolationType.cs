namespace ObraZo.Functions.Generic
{
    public enum ExtrapolationType
    {
        None,
        Constant,
        Linear
    }
}
