using System;

namespace ObraZo.Utils
{
    /// <summary>
    /// An object that belongs to a moment in time.
    /// </summary>
    public interface ITimeDependent
    {
        DateTime Time { get; set; }
    }
}
