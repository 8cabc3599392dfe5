/*
 * Flattens a tree of item containers into one lazy sequence, depth first, yielding each container
 * before what lies below it and descending only into children that are containers themselves.
 */
using System.Collections.Generic;
using System.Linq;
using ObraZo.Utils;

namespace ObraZo.Shell.Core
{
    public static class ProjectItemExtensions
    {
        /// <summary>
        /// The container, then everything below it, depth first.
        /// </summary>
        public static IEnumerable<object> GetAllItemsRecursive(this IItemContainer container)
        {
            yield return container;
            // Null children are skipped, and a child that is not a container is yielded as a leaf.
            foreach (var child in container.GetDirectChildren().Where(c => c != null))
            {
                var childContainer = child as IItemContainer;
                if (childContainer == null)
                {
                    yield return child;
                    continue;
                }
                // The recursive call yields the child container itself first, then its contents.
                foreach (var item in childContainer.GetAllItemsRecursive())
                {
                    yield return item;
                }
            }
        }
    }
}
