/*
 * Extends the shell file exporter with a settable set of source types and a conversion from any
 * object to TBase.
 */
using System;
using System.Collections.Generic;

namespace DalreNix.Plugins.XBeach.Common.IO.Export
{
    public interface IXBeachFileExporter<TBase> : ObraZo.Shell.Core.IFileExporter
    {
        IEnumerable<Type> SourceTypesToAdd { set; }
        Func<object, TBase> ConvertToSource { get; set; }
    }
}
