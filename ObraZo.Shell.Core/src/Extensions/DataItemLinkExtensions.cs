using System.Collections.Generic;
using System.Linq;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Utils;

namespace ObraZo.Shell.Core.Extensions
{
    public static class DataItemLinkExtensions
    {
        /// <summary>
        /// After target was copied from source: the data items of target that stand where linked
        /// data items of source stand are linked to the copies of their sources, where those
        /// sources lie within source too.
        /// </summary>
        public static void RelinkInternalDataItemLinks(this IItemContainer target, IItemContainer source)
        {
            var copies = GetCopies(target, source);
            foreach (var pair in copies.Where(p => p.Key.LinkedTo != null && copies.ContainsKey(p.Key.LinkedTo)))
            {
                pair.Value.LinkTo(copies[pair.Key.LinkedTo]);
            }
        }

        /// <summary>
        /// After target was copied from source: the data items of target that stand where linked
        /// data items of source stand are linked to the same sources, where those sources lie
        /// outside source (the copy uses the same outside data as the original).
        /// </summary>
        public static void RelinkExternalDataItemLinks(this IItemContainer target, IItemContainer source)
        {
            var copies = GetCopies(target, source);
            foreach (var pair in copies.Where(p => p.Key.LinkedTo != null && !copies.ContainsKey(p.Key.LinkedTo)))
            {
                pair.Value.LinkTo(pair.Key.LinkedTo);
            }
        }

        /// <summary>
        /// The data items of source, each with the data item of target at the same place.
        /// </summary>
        private static Dictionary<IDataItem, IDataItem> GetCopies(IItemContainer target, IItemContainer source)
        {
            var sourceItems = source.GetAllItemsRecursive().OfType<IDataItem>().ToList();
            var targetItems = target.GetAllItemsRecursive().OfType<IDataItem>().ToList();
            var copies = new Dictionary<IDataItem, IDataItem>();
            for (var i = 0; i < sourceItems.Count && i < targetItems.Count; i++)
            {
                copies[sourceItems[i]] = targetItems[i];
            }
            return copies;
        }
    }
}
