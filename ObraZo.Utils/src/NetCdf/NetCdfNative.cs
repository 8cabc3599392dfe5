using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ObraZo.Utils.NetCdf
{
    /// <summary>
    /// The calls of the netCDF C library that the reader uses, and the checks of their status.
    /// "netcdf" is mapped to the shared library by ObraZo.Utils.dll.config under Mono.
    /// </summary>
    internal static class NetCdfNative
    {
        private const string Library = "netcdf";

        internal const int NC_NOWRITE = 0;
        internal const int NC_GLOBAL = -1;
        internal const int NC_MAX_NAME = 256;

        internal const int NC_NOERR = 0;
        internal const int NC_ENOTATT = -43;
        internal const int NC_ENOTVAR = -49;

        internal const int NC_CHAR = 2;
        internal const int NC_STRING = 12;

        [DllImport(Library)]
        internal static extern int nc_open(string path, int mode, out int ncid);

        [DllImport(Library)]
        internal static extern int nc_close(int ncid);

        [DllImport(Library)]
        internal static extern IntPtr nc_strerror(int status);

        [DllImport(Library)]
        internal static extern int nc_inq_varids(int ncid, out int nvars, [Out] int[] varids);

        [DllImport(Library)]
        internal static extern int nc_inq_varid(int ncid, byte[] name, out int varid);

        [DllImport(Library)]
        internal static extern int nc_inq_varname(int ncid, int varid, [Out] byte[] name);

        [DllImport(Library)]
        internal static extern int nc_inq_varndims(int ncid, int varid, out int ndims);

        [DllImport(Library)]
        internal static extern int nc_inq_vardimid(int ncid, int varid, [Out] int[] dimids);

        [DllImport(Library)]
        internal static extern int nc_inq_dimname(int ncid, int dimid, [Out] byte[] name);

        [DllImport(Library)]
        internal static extern int nc_inq_dimlen(int ncid, int dimid, out UIntPtr length);

        [DllImport(Library)]
        internal static extern int nc_inq_att(int ncid, int varid, byte[] name, out int xtype, out UIntPtr length);

        [DllImport(Library)]
        internal static extern int nc_get_att_text(int ncid, int varid, byte[] name, [Out] byte[] value);

        [DllImport(Library)]
        internal static extern int nc_get_att_double(int ncid, int varid, byte[] name, [Out] double[] value);

        [DllImport(Library)]
        internal static extern int nc_get_att_string(int ncid, int varid, byte[] name, [Out] IntPtr[] value);

        [DllImport(Library)]
        internal static extern int nc_free_string(UIntPtr length, IntPtr[] value);

        [DllImport(Library)]
        internal static extern int nc_get_var_double(int ncid, int varid, [Out] double[] value);

        /// <summary>
        /// The library's text for a status code.
        /// </summary>
        internal static string ErrorText(int status)
        {
            // The text is static in the library: read it, never free it.
            var text = nc_strerror(status);
            return text == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(text);
        }

        /// <summary>
        /// "NetCDF error code &lt;code&gt;: &lt;text&gt;".
        /// </summary>
        internal static string ErrorMessage(int status)
        {
            return "NetCDF error code " + status + ": " + ErrorText(status);
        }

        /// <summary>
        /// Throws an <see cref="IOException"/> when the status is not NC_NOERR.
        /// </summary>
        internal static void Check(int status, string call)
        {
            if (status != NC_NOERR)
            {
                throw new IOException(ErrorMessage(status) + " (in " + call + ")");
            }
        }

        /// <summary>
        /// A name as the zero-terminated UTF-8 bytes the library expects.
        /// </summary>
        internal static byte[] ToNative(string name)
        {
            var bytes = Encoding.UTF8.GetBytes(name);
            Array.Resize(ref bytes, bytes.Length + 1);
            return bytes;
        }

        /// <summary>
        /// The text of a zero-terminated UTF-8 buffer.
        /// </summary>
        internal static string FromNative(byte[] buffer)
        {
            var length = Array.IndexOf(buffer, (byte)0);
            return Encoding.UTF8.GetString(buffer, 0, length < 0 ? buffer.Length : length);
        }

        /// <summary>
        /// The text of a zero-terminated UTF-8 string in native memory.
        /// </summary>
        internal static string FromNative(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
            {
                return null;
            }
            var length = 0;
            while (Marshal.ReadByte(pointer, length) != 0)
            {
                length++;
            }
            var bytes = new byte[length];
            Marshal.Copy(pointer, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
