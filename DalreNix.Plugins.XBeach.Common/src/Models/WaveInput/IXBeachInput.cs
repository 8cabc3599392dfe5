/*
 * Lets a cloneable wave input write its own data to the params writer and export path.
 */
using System;
using System.IO;

namespace DalreNix.Plugins.XBeach.Common.Models.WaveInput
{
    public interface IXBeachInput : ICloneable
    {
        void WriteInputFile(XBeach1DModelBase model, StreamWriter paramsWriter, string exportPath);
    }
}
