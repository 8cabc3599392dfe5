using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ObraZo.Functions.Generic;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.NetCdf;

namespace ObraZo.Functions
{
    /// <summary>
    /// Functions over the variables of a netCDF file. A subclass builds the functions from the
    /// file's variables (all but the time variables); their values are read from the file when
    /// first asked for, through the attributes of each variable: "ncName" (the netCDF variable or,
    /// with "isVirtual", the dimension whose indices are the values) and, for times, "ncRefDate".
    /// </summary>
    public abstract class ReadOnlyNetCdfFunctionStoreBase : IFunctionStore
    {
        private const double NetCdfFillDouble = 9.9692099683868690e+36;

        /// <summary>
        /// The netCDF library is not thread-safe: one file at a time is open in the process.
        /// </summary>
        private static readonly object NetCdfLock = new object();

        protected NetCdfFile netCdfFile;

        [Obsolete("Only used for NHibernate")]
        protected ReadOnlyNetCdfFunctionStoreBase()
        {
            Functions = new EventedList<IFunction>();
        }

        /// <summary>
        /// Reads the functions of the file; a file that can not be read gives no functions.
        /// </summary>
        protected ReadOnlyNetCdfFunctionStoreBase(string ncPath)
        {
            Path = ncPath;
            Functions = new EventedList<IFunction>();
            try
            {
                using (ReconnectToMapFile())
                {
                    var variableInfos = netCdfFile.GetVariables()
                                                  .Where(v => !TimeVariableNames.Contains(netCdfFile.GetVariableName(v)))
                                                  .Select(v => new NetCdfVariableInfo(v))
                                                  .ToList();
                    Functions = new EventedList<IFunction>(ConstructFunctions(variableInfos));
                }
            }
            catch (Exception)
            {
                Functions = new EventedList<IFunction>();
            }
        }

        public string Path { get; set; }

        public IEventedList<IFunction> Functions { get; set; }

        protected abstract IList<string> TimeDimensionNames { get; }

        protected abstract IList<string> TimeVariableNames { get; }

        protected abstract string GetTimeVariableName(string dimName);

        protected abstract IEnumerable<IFunction> ConstructFunctions(IEnumerable<NetCdfVariableInfo> variableInfos);

        /// <summary>
        /// Opens the file until the result is disposed; throws when the file is missing or is
        /// not a netCDF file.
        /// </summary>
        public IDisposable ReconnectToMapFile()
        {
            if (netCdfFile != null)
            {
                return new Connection(null);
            }
            Monitor.Enter(NetCdfLock);
            try
            {
                netCdfFile = NetCdfFile.OpenExisting(Path);
            }
            catch
            {
                Monitor.Exit(NetCdfLock);
                throw;
            }
            return new Connection(this);
        }

        /// <summary>
        /// The date of "units = seconds since date" of a time variable, 1970-01-01 without one.
        /// </summary>
        protected string ReadReferenceDateFromFile(string ncVariableName)
        {
            var variable = netCdfFile.GetVariableByName(ncVariableName);
            var units = variable != null ? netCdfFile.GetAttributeValue(variable, "units") : null;
            var sinceIndex = units != null ? units.IndexOf("since", StringComparison.OrdinalIgnoreCase) : -1;
            DateTime date;
            if (sinceIndex < 0 || !DateTime.TryParse(units.Substring(sinceIndex + 5).Trim(), CultureInfo.InvariantCulture,
                                                     DateTimeStyles.AdjustToUniversal, out date))
            {
                date = new DateTime(1970, 1, 1);
            }
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The "_FillValue" (or "missing_value") of a variable, or netCDF's default fill value.
        /// </summary>
        protected object GetNoDataValue(string ncVariableName)
        {
            var variable = netCdfFile.GetVariableByName(ncVariableName);
            var text = variable == null ? null : netCdfFile.GetAttributeValue(variable, "_FillValue") ??
                                                 netCdfFile.GetAttributeValue(variable, "missing_value");
            return text != null ? double.Parse(text.Split(',')[0], CultureInfo.InvariantCulture) : NetCdfFillDouble;
        }

        public IMultiDimensionalArray GetVariableValues(IVariable variable)
        {
            using (ReconnectToMapFile())
            {
                var ncName = variable.Attributes["ncName"];
                string isVirtual;
                if (variable.Attributes.TryGetValue("isVirtual", out isVirtual) && isVirtual == "true")
                {
                    var dimension = netCdfFile.GetVariables().SelectMany(netCdfFile.GetDimensions)
                                              .First(d => netCdfFile.GetDimensionName(d) == ncName);
                    var count = netCdfFile.GetDimensionLength(dimension);
                    return new MultiDimensionalArray<double>(Enumerable.Range(0, count).Select(i => (double)i), new[] { count });
                }

                var ncVariable = netCdfFile.GetVariableByName(ncName);
                var values = netCdfFile.ReadDoubles(ncVariable);
                var shape = netCdfFile.GetShape(ncVariable);
                if (variable.ValueType == typeof(DateTime))
                {
                    var referenceDate = DateTime.Parse(variable.Attributes["ncRefDate"], CultureInfo.InvariantCulture);
                    return new MultiDimensionalArray<DateTime>(
                        values.Select(v => double.IsNaN(v) || Math.Abs(v) >= 1e35 ? DateTime.MaxValue : referenceDate.AddSeconds(v)), shape);
                }
                return new MultiDimensionalArray<double>(values, shape);
            }
        }

        private class Connection : IDisposable
        {
            private ReadOnlyNetCdfFunctionStoreBase store;

            public Connection(ReadOnlyNetCdfFunctionStoreBase store)
            {
                this.store = store;
            }

            public void Dispose()
            {
                if (store != null)
                {
                    store.netCdfFile.Close();
                    store.netCdfFile = null;
                    store = null;
                    Monitor.Exit(NetCdfLock);
                }
            }
        }
    }
}
