/*
 * Opens an existing NetCDF file and turns a failure whose message mentions NetCDF error code -51
 * into an IOException naming the path; every other failure is rethrown.
 */
using System;
using System.IO;
using ObraZo.Utils.NetCdf;

namespace DalreNix.Plugins.XBeach.Api.IO
{
    public static class NetCdfUtils
    {
        public static NetCdfFile OpenNetCdfFile(string path)
        {
            try
            {
                return NetCdfFile.OpenExisting(path, true);
            }
            catch(Exception e)
            {
                if (e.Message.Contains("NetCDF error code -51"))
                {
                    throw new IOException(string.Format("File {0} appears to not have the netcdf format", path));
                }
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }
    }
}
