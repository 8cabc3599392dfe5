using System;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// A value in a project or a model, with its name, role and tag.
    /// </summary>
    public interface IDataItem : IProjectItem, ILinkable<IDataItem>
    {
        object Value { get; set; }

        Type ValueType { get; set; }

        DataItemRole Role { get; set; }

        string Tag { get; set; }

        IDataItemOwner Owner { get; set; }
    }
}
