using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ObraZo.Utils.NetCdf;

namespace DalreNix.Plugins.XBeach.Api.IO
{
    public static class NetCdfFileExtension
    {
        /// <summary>
        /// return the content of the variable given a 1d double
        /// </summary>
        /// <param name="file">the NetCfd file</param>
        /// <param name="variableName">the name of the variable in file</param>
        /// <returns>the double values </returns>
        public static double[] GetVariableContentDouble1D(this NetCdfFile file, string variableName)
        {
            // Throws IOException when the variable is missing, rather than passing null on to the
            // dimension check.
            var variable = GetVariableFromFile(file, variableName);

            CheckDimensionCount(file, variable, 1);
            var variablecontent = file.Read(variable);
            // The cast fails when the stored variable is not of double type.
            return (double[])(variablecontent);
        }

        /// <summary>
        /// returns a column from a variable with 2 dimensions
        /// </summary>
        /// <param name="file">the netcdf file </param>
        /// <param name="variable">the variable in the netcdf file</param>
        /// <param name="columnId">the id of the column</param>
        /// <returns></returns>
        public static double[] GetVariableContentDouble2DPerColumn(
            this NetCdfFile file, NetCdfVariable variable, int columnId)
        {
            CheckDimensionCount(file, variable, 2);

            // Reads one row along the first dimension starting at columnId; columnId must be
            // within that dimension's length.
            var index = new[] { columnId, 0 };
            var shape = file.GetShape(variable);
            // Limiting the first dimension to 1 makes the read return exactly shape[1] values,
            // e.g. shape 10 by 25 reads 25 values.
            shape[0] = 1;
            var variablecontent = file.Read(variable, index, shape);
            var result = new double[shape[1]];
           
            // The element size comes from the array actually read, so the byte count matches its
            // type; values are copied as raw bytes, not converted to double.
            var typesize = Marshal.SizeOf(variablecontent.GetType().GetElementType()); 
            // because x is a multidimensional array we do a blockcopy of the total length. 
            Buffer.BlockCopy(variablecontent, 0, result, 0, shape[1] * typesize);
            return result;
        }
        

        /// <summary>
        /// return the content of the variable given a 1d int
        /// </summary>
        /// <param name="file">the NetCfd file</param>
        /// <param name="variableName">the name of the variable in file</param>
        /// <returns>the int values </returns>
        public static int[] GetVariableContentInt1D(this NetCdfFile file, string variableName)
        {
            // Unlike the other readers this does not use GetVariableFromFile, so a missing
            // variable is not reported with the file path.
            var variable = file.GetVariableByName(variableName);
            CheckDimensionCount(file, variable, 1);
            var variablecontent = file.Read(variable);        
            return (int[])(variablecontent);
        }

        /// <summary>
        /// returns a 1d array from a variable with 3 dimensions
        /// </summary>
        /// <param name="file">the NetCfd file</param>
        /// <param name="variable">the variable in the netcdf file</param>
        /// <param name="dimension1">the location of the 2d cut</param>
        /// <param name="index1">the index in dimension1</param>
        /// <param name="dimension2">the location of the 2d cut</param>
        /// <param name="index2">the index in dimension2</param>
        /// <returns>the double values </returns>
        public static double[] GetVariableContentDouble3DPerDimension(
            this NetCdfFile file, NetCdfVariable variable, int dimension1, int index1, int dimension2, int index2)
        {
            CheckDimensionCount(file, variable, 3);
            var index = new[] {0, 0, 0};
            // dimension1 and dimension2 must be two different values from 0 to 2; the remaining
            // dimension is read whole from 0.
            index[dimension1] = index1;
            index[dimension2] = index2;

            var shape = file.GetShape(variable);
            shape[dimension1] = 1;
            shape[dimension2] = 1;

            var variablecontent = file.Read(variable, index, shape);
            // After two dimensions are set to 1, the largest remaining extent is the length of the
            // free dimension, e.g. shape 1, 40, 1 gives 40 values.
            var result = new double[shape.Max()];

            var typesize = Marshal.SizeOf(variablecontent.GetType().GetElementType());
            // because x is a multidimensional array we do a blockcopy of the total length. 
            Buffer.BlockCopy(variablecontent, 0, result, 0, shape.Max() * typesize);
            return result;
        }

        /// <summary>
        /// returns a 2d array from a variable with 3-rd dimensions
        /// </summary>
        /// <param name="file">the netcdf file </param>
        /// <param name="variable">the variable in the netcdf file</param>
        /// <param name="dimension">the dimension to read</param>
        /// <param name="index">the location where to cut</param>
        /// <returns>the 2d values at the cut</returns>
        public static double[,] GetVariableContentDouble3DPerTwoDimensions(
            this NetCdfFile file, NetCdfVariable variable, int dimension, int index)
        {
            CheckDimensionCount(file, variable, 3);
            var indexfrom = new[] { 0, 0, 0 };
            indexfrom[dimension] = index;

            var shape = file.GetShape(variable);
            shape[dimension] = 1;

            var variablecontent = file.Read(variable, indexfrom, shape);

            // dim1 and dim2 are the two dimensions left after removing the cut one: cut 0 keeps 1
            // and 2, cut 1 keeps 0 and 2, cut 2 keeps 0 and 1.
            var dim1 = dimension == 0 ? 1:0;
            var dim2 = dimension == 2 ? 1:2;
            var result = new double[shape[dim1], shape[dim2]];

            var typesize = Marshal.SizeOf(variablecontent.GetType().GetElementType());
            // because x is a multidimensional array we do a blockcopy of the total length. 
            Buffer.BlockCopy(variablecontent, 0, result, 0, variablecontent.GetLength(dim1) * variablecontent.GetLength(dim2) * typesize );
            return result;
        }

        /// <summary>
        /// return the content of a variable string in a netcdf file as an array of strings
        /// </summary>
        /// <param name="file">the input network file</param>
        /// <param name="variableName">the variable to return from the file</param>
        /// <returns>the content of the variable an array of strings</returns>
        public static string[] GetVariableContentString1D(this NetCdfFile file, string variableName)
        {
            var variable = GetVariableFromFile(file, variableName);

            // Text is stored as a two-dimensional character variable: one row per entry and a
            // fixed width per row.
            CheckDimensionCount(file, variable, 2);

            // Row count and width come from the file's "stringsize" and "nourishment" dimensions,
            // not from the variable itself.
            var length = file.GetDimensionLength("stringsize");            
            var n = file.GetDimensionLength("nourishment");

            var chararray = (char[][])file.Read(variable);
            
            var result = new string[n];
            for (var i = 0; i < n; i++)
            {
                var temp = new char[length];
                Array.Copy(chararray[i], 0, temp, 0, length);
                // Rows are padded to the fixed width with NUL characters, which are trimmed so
                // each name keeps only its text.
                result[i] = new string(temp).TrimEnd(new char[1] { (char)0 }).TrimEnd(new char[0]);
            }
            return result;
        }

        /// <summary>
        /// get variable from file otherwise throw an exception
        /// </summary>
        /// <param name="file"></param>
        /// <param name="variableName"></param>
        /// <returns></returns>
        private static NetCdfVariable GetVariableFromFile(this NetCdfFile file, string variableName)
        {
            var variable = file.GetVariableByName(variableName);
            if (variable == null)
            {
                throw new IOException( string.Format("Specified file ({0}) is not in the correct format as it does not contain the variable: '{1}'", file.Path, variableName));
            }
            return variable;
        }
        
        private static void CheckDimensionCount(this NetCdfFile file, NetCdfVariable variable, int number)
        {
            // Rejects variables whose rank differs from what the caller expects before any read or
            // cast.
            var dims = file.GetDimensions(variable).ToList();
            if (dims.Count != number)
            {
                throw new ArgumentException(string.Format("Variable has a wrong number of dimensions. Expected {0} but was {1}", number, dims.Count));
            }
        }
    }
}
