using ObraZo.Utils;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    /// <summary>
    /// Interface class for an Xbeach model parameter.
    /// </summary>
    public interface IXBeachModelParameter : IUnique<long>, IDeepCloneable
    {
        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets Parameter category.
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// Gets or sets Description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        string Units { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsFixed.
        /// </summary>
        bool IsFixed { get; set; }

        /// <summary>
        /// Gets the Type.
        /// </summary>
        System.Type Type { get; }

        /// <summary>
        /// Gets the value of the parameter.
        /// </summary>
        /// <returns>Value of the parameter.</returns>
        object GetValue();
    }
}
