/*
 * Reads the variables, dimensions and attributes of a netCDF file through the native library.
 * OpenExisting gets the library's id for the file and hands it to the private constructor, and
 * every later query passes that id. Variables and dimensions are handles that hold the file id
 * together with their own id, and they are checked against this file before use. A failing library
 * call becomes an IOException through NetCdfNative.Check, except the not-found statuses that the
 * lookups turn into null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ObraZo.Utils.NetCdf
{
    /// <summary>
    /// A netCDF file opened for reading with the netCDF C library.
    /// </summary>
    public class NetCdfFile : IDisposable
    {
        /// <summary>
        /// The library's id of the open file; it goes to every native call and into each handle
        /// made here.
        /// </summary>
        private readonly int ncId;
        /// <summary>
        /// Set before the native close, so a second Close or Dispose does nothing even when the
        /// first native close failed.
        /// </summary>
        private bool closed;

        private NetCdfFile(string path, int ncId)
        {
            Path = path;
            this.ncId = ncId;
        }

        /// <summary>
        /// The path the file was opened from.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Opens an existing file read-only; throws an <see cref="IOException"/> naming the path and
        /// the library's error when it cannot.
        /// </summary>
        public static NetCdfFile OpenExisting(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            int id;
            // NC_NOWRITE opens the file read-only; id is valid only when the status is NC_NOERR.
            var status = NetCdfNative.nc_open(path, NetCdfNative.NC_NOWRITE, out id);
            if (status != NetCdfNative.NC_NOERR)
            {
                throw new IOException("Could not open netCDF file '" + path + "': " + NetCdfNative.ErrorMessage(status));
            }
            return new NetCdfFile(path, id);
        }

        /// <summary>
        /// Closes the file; later calls do nothing.
        /// </summary>
        public void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;
            NetCdfNative.Check(NetCdfNative.nc_close(ncId), "nc_close");
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// All variables of the file, in file order.
        /// </summary>
        public IEnumerable<NetCdfVariable> GetVariables()
        {
            int count;
            // Passing null for the id array asks only for the count; the second call fills an
            // array of that size. With no variables the second call is skipped and the result is
            // empty.
            NetCdfNative.Check(NetCdfNative.nc_inq_varids(ncId, out count, null), "nc_inq_varids");
            var ids = new int[count];
            if (count > 0)
            {
                NetCdfNative.Check(NetCdfNative.nc_inq_varids(ncId, out count, ids), "nc_inq_varids");
            }
            // ToArray builds the handles at once instead of each time the result is enumerated.
            return ids.Select(id => new NetCdfVariable(ncId, id)).ToArray();
        }

        /// <summary>
        /// The variable with the given name, or null when the file has none.
        /// </summary>
        public NetCdfVariable GetVariableByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            int id;
            var status = NetCdfNative.nc_inq_varid(ncId, NetCdfNative.ToNative(name), out id);
            // Only a missing variable gives null; any other failing status throws.
            if (status == NetCdfNative.NC_ENOTVAR)
            {
                return null;
            }
            NetCdfNative.Check(status, "nc_inq_varid");
            return new NetCdfVariable(ncId, id);
        }

        public string GetVariableName(NetCdfVariable variable)
        {
            // One byte more than the longest name leaves room for the terminating zero where
            // FromNative stops.
            var buffer = new byte[NetCdfNative.NC_MAX_NAME + 1];
            NetCdfNative.Check(NetCdfNative.nc_inq_varname(ncId, VarId(variable), buffer), "nc_inq_varname");
            return NetCdfNative.FromNative(buffer);
        }

        /// <summary>
        /// The dimensions of a variable, slowest varying first.
        /// </summary>
        public IEnumerable<NetCdfDimension> GetDimensions(NetCdfVariable variable)
        {
            return DimensionIds(variable).Select(id => new NetCdfDimension(ncId, id)).ToArray();
        }

        public string GetDimensionName(NetCdfDimension dimension)
        {
            var buffer = new byte[NetCdfNative.NC_MAX_NAME + 1];
            NetCdfNative.Check(NetCdfNative.nc_inq_dimname(ncId, DimId(dimension), buffer), "nc_inq_dimname");
            return NetCdfNative.FromNative(buffer);
        }

        public int GetDimensionLength(NetCdfDimension dimension)
        {
            return DimensionLength(DimId(dimension));
        }

        /// <summary>
        /// The lengths of the variable's dimensions; empty for a scalar.
        /// </summary>
        public int[] GetShape(NetCdfVariable variable)
        {
            // For a variable over dimensions of lengths 3 and 4 this gives [3, 4]; a scalar has no
            // dimensions and gives an empty array.
            return DimensionIds(variable).Select(DimensionLength).ToArray();
        }

        /// <summary>
        /// An attribute of a variable as text, or null when the variable has no such attribute.
        /// Numbers are written with the invariant culture and joined by ",".
        /// </summary>
        public string GetAttributeValue(NetCdfVariable variable, string attributeName)
        {
            if (attributeName == null)
            {
                throw new ArgumentNullException(nameof(attributeName));
            }
            var varId = VarId(variable);
            var name = NetCdfNative.ToNative(attributeName);
            int type;
            UIntPtr nativeLength;
            // The type picks the reading path below; the length counts values, that is characters
            // for a text attribute and strings for a string attribute.
            var status = NetCdfNative.nc_inq_att(ncId, varId, name, out type, out nativeLength);
            if (status == NetCdfNative.NC_ENOTATT)
            {
                return null;
            }
            NetCdfNative.Check(status, "nc_inq_att");
            // A length above int.MaxValue throws OverflowException instead of wrapping to a wrong
            // size.
            var length = checked((int)nativeLength.ToUInt64());

            if (type == NetCdfNative.NC_CHAR)
            {
                var text = new byte[length];
                if (length > 0)
                {
                    NetCdfNative.Check(NetCdfNative.nc_get_att_text(ncId, varId, name, text), "nc_get_att_text");
                }
                // A text attribute need not end in a zero byte, so FromNative reads up to the
                // first zero or, lacking one, the whole buffer.
                return NetCdfNative.FromNative(text).TrimEnd('\0');
            }

            if (type == NetCdfNative.NC_STRING)
            {
                var pointers = new IntPtr[length];
                if (length == 0)
                {
                    // An empty string attribute returns before any native read, so nothing needs
                    // freeing.
                    return "";
                }
                NetCdfNative.Check(NetCdfNative.nc_get_att_string(ncId, varId, name, pointers), "nc_get_att_string");
                // The library allocates each string; nc_free_string releases them in finally even
                // when the conversion throws. A null pointer becomes an empty element in the join.
                try
                {
                    return string.Join(",", pointers.Select(NetCdfNative.FromNative));
                }
                finally
                {
                    NetCdfNative.nc_free_string(nativeLength, pointers);
                }
            }

            // Any other type is read through the library's conversion to double: values 1.5 and 2
            // give "1.5,2", and the "R" format keeps each double round-trippable.
            var values = new double[length];
            if (length > 0)
            {
                NetCdfNative.Check(NetCdfNative.nc_get_att_double(ncId, varId, name, values), "nc_get_att_double");
            }
            return string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// All values of a variable as doubles, in C order (last dimension varying fastest).
        /// </summary>
        public double[] ReadDoubles(NetCdfVariable variable)
        {
            var varId = VarId(variable);
            // Starting at 1 makes a scalar, with its empty shape, read one value; shape [3, 4]
            // gives 12, and a zero-length dimension gives 0 and skips the read.
            long count = 1;
            foreach (var length in GetShape(variable))
            {
                // checked turns an overflowing product into an OverflowException instead of a
                // wrong array size.
                count = checked(count * length);
            }
            var values = new double[count];
            if (count > 0)
            {
                NetCdfNative.Check(NetCdfNative.nc_get_var_double(ncId, varId, values), "nc_get_var_double");
            }
            return values;
        }

        private int[] DimensionIds(NetCdfVariable variable)
        {
            var varId = VarId(variable);
            int count;
            // First the number of dimensions, then their ids into an array of that size; a scalar
            // skips the second call.
            NetCdfNative.Check(NetCdfNative.nc_inq_varndims(ncId, varId, out count), "nc_inq_varndims");
            var ids = new int[count];
            if (count > 0)
            {
                NetCdfNative.Check(NetCdfNative.nc_inq_vardimid(ncId, varId, ids), "nc_inq_vardimid");
            }
            return ids;
        }

        private int DimensionLength(int dimId)
        {
            UIntPtr length;
            NetCdfNative.Check(NetCdfNative.nc_inq_dimlen(ncId, dimId, out length), "nc_inq_dimlen");
            // As with attribute lengths, a dimension longer than int.MaxValue throws
            // OverflowException.
            return checked((int)length.ToUInt64());
        }

        private int VarId(NetCdfVariable variable)
        {
            if (variable == null)
            {
                throw new ArgumentNullException(nameof(variable));
            }
            // Comparing the handle's file id with this file's rejects a handle from another open
            // file before its id reaches the library.
            if (variable.NcId != ncId)
            {
                throw new ArgumentException("The variable belongs to another netCDF file.", nameof(variable));
            }
            return variable.VarId;
        }

        private int DimId(NetCdfDimension dimension)
        {
            if (dimension == null)
            {
                throw new ArgumentNullException(nameof(dimension));
            }
            if (dimension.NcId != ncId)
            {
                throw new ArgumentException("The dimension belongs to another netCDF file.", nameof(dimension));
            }
            return dimension.DimId;
        }
    }
}
