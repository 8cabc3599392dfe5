/*
 * A unit that can be cloned and is known by its symbol.
 */
using System;

namespace ObraZo.Units
{
    public interface IUnit : ICloneable
    {
        string Symbol { get; set; }
    }
}
