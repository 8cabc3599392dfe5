using System;
using System.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// An object that can take its value from another one (its source, LinkedTo).
    /// </summary>
    public interface ILinkable<T> where T : ILinkable<T>
    {
        T LinkedTo { get; }

        IList<T> LinkedBy { get; }

        bool IsLinked { get; }

        event EventHandler<LinkingUnlinkingEventArgs<T>> Linking;

        event EventHandler<LinkedUnlinkedEventArgs<T>> Linked;

        event EventHandler<LinkingUnlinkingEventArgs<T>> Unlinking;

        event EventHandler<LinkedUnlinkedEventArgs<T>> Unlinked;

        void LinkTo(T source, bool keepRelatedDataStructure = false);

        void Unlink(bool keepRelatedDataStructure = false);
    }
}
