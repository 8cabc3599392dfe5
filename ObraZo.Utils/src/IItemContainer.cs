using System.Collections.Generic;

namespace ObraZo.Utils
{
    /// <summary>
    /// An object that holds other objects, such as a folder or a model.
    /// </summary>
    public interface IItemContainer
    {
        IEnumerable<object> GetDirectChildren();
    }
}
