/*
 * Extrapolation kinds; Constant is the only member defined.
 */
namespace ObraZo.Functions.Generic
{
    public enum ExtrapolationType
    {
        Constant
    }
}
