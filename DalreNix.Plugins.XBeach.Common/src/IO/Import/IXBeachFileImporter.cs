/*
 * Extends the shell file importer with a settable set of target types and a conversion from any
 * object to TBase.
 */
using System;
using System.Collections.Generic;

namespace DalreNix.Plugins.XBeach.Common.IO.Import
{
    public interface IXBeachFileImporter<TBase> : ObraZo.Shell.Core.IFileImporter
    {
        IEnumerable<Type> SupportedTypesToAdd { set; }
        Func<object, TBase> ConvertToTarget { get; set; }
    }
}
