/*
 * Describes an input parameter with a unique long id and deep cloning. It exposes editable
 * metadata (name, category, description, units, a fixed flag), a read-only Type, and GetValue
 * returning an untyped object.
 */
using System;
using ObraZo.Utils;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    /// <summary>
    /// XBeach input parameter.
    /// </summary>
    public interface IXBeachModelParameter : IUnique<long>, IDeepCloneable
    {
        string Name { get; set; }

        string Category { get; set; }

        string Description { get; set; }

        string Units { get; set; }

        bool IsFixed { get; set; }

        Type Type { get; }

        object GetValue();
    }
}
