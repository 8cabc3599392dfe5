/*
 * How Evaluate fills between argument values: as steps or along straight lines.
 */
namespace ObraZo.Functions.Generic
{
    public enum InterpolationType
    {
        Constant,
        Linear
    }
}
