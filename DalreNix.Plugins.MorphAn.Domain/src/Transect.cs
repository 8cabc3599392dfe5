using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.MorphAn.Domain
{
    /// <summary>
    /// A transect data object with a location, a time and geometry
    /// </summary>
    [Serializable]
    public class Transect : Unique<long>, ITransect
    {
        private double[] xCoordinates;
        private double[] zCoordinates;

        /// <summary>
        /// Construct an empty transect
        /// </summary>
        public Transect() : this(new double[]{}, new double[] {})
        {
        }

        /// <summary>
        /// Constructs a transect from an array of x-coordinates and z-coordinates. Both arrays should be of the
        /// same size.
        /// </summary>
        /// <param name="xCoordinates">X-coordinates to construct the transect from</param>
        /// <param name="zCoordinates">Z-coordinates to construct the transect from</param>
        public Transect(IEnumerable<double> xCoordinates, IEnumerable<double> zCoordinates) : 
            this(new TransectLocation(), xCoordinates, zCoordinates, true)
        {
        }

        /// <summary>
        /// Constructs a transect from an array of x-coordinates and z-coordinates, as well as a
        /// <see cref="TransectLocation"/>. Both coordinate arrays should be of the same size.
        /// </summary>
        /// <param name="transectLocation">Associated location for the transect</param>
        /// <param name="xCoordinates">X-coordinates to construct the transect from</param>
        /// <param name="zCoordinates">Z-coordinates to construct the transect from</param>
        /// <param name="removeDuplicates">True if duplicates x-values should be removed</param>
        public Transect(TransectLocation transectLocation, IEnumerable<double> xCoordinates,
            IEnumerable<double> zCoordinates, bool removeDuplicates = true)
        {
            TransectLocation = transectLocation;
            // Counts are compared before any coordinates are set; with unequal lengths nothing is
            // stored and the constructor throws.
            if (xCoordinates.Count() != zCoordinates.Count())
            {
                throw new ArgumentException("Input arrays should have the same size");
            }

            SetCrossShoreCoordinates(xCoordinates, zCoordinates, removeDuplicates);
        }

        public Transect(IEnumerable<TransectCoordinate> coordinates) : this(new TransectLocation(), coordinates, true)
        {
        }

        public Transect(TransectLocation transectLocation, IEnumerable<TransectCoordinate> coordinates,
            bool removeDuplicates = true)
        {
            TransectLocation = transectLocation;
            SetCrossShoreCoordinates(coordinates, removeDuplicates);
        }

        /// <summary>
        /// Copy constructor for the transect
        /// </summary>
        /// <param name="transect">The transect to copy from</param>
        public Transect(ITransect transect)
        {
            Name = transect.Name;
            TransectLocation = transect.TransectLocation;
            // The coordinates are copied into new arrays, not shared, so editing the clone's
            // heights leaves the source alone. TransectLocation is shared by reference.
            SetCrossShoreCoordinates(transect.XCoordinates, transect.ZCoordinates, false);
            // Type is virtual; in a subclass with a fixed Type this assignment has no effect.
            Type = transect.Type;
            Time = transect.Time;
            TimeMeasured = transect.TimeMeasured;
        }

        public virtual TransectType Type { get; set; }

        /// <summary>
        /// Datetime of the location
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Datetime of the location
        /// </summary>
        public DateTime TimeMeasured { get; set; }

        /// <summary>
        /// Name of the transect
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Create a deep clone of the transect
        /// </summary>
        /// <returns>The created clone</returns>
        public virtual ITransect Clone()
        {
            return new Transect(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        ITransect ITransect.Clone()
        {
            return Clone();
        }

        public int CompareTo(object obj)
        {
            // Anything that is not a Transect, including null, sorts before this one.
            var t = obj as Transect;

            if (t == null)
            {
                return -1;
            }
            
            // Only the identical location object is compared by measurement time; equal but
            // separate locations go to TransectLocation.CompareTo.
            if ((object)TransectLocation == (object)t.TransectLocation)
            {
                return TimeMeasured.CompareTo(t.TimeMeasured);
            }
    
            return TransectLocation.CompareTo(t.TransectLocation);
        }

        /// <summary>
        /// Location of the transect as TransectLocation instance
        /// </summary>
        public TransectLocation TransectLocation { get; set; }

        public double X0
        {
            get { return TransectLocation.X; }
        }

        public double Y0
        {
            get { return TransectLocation.Y; }
        }

        public double Angle
        {
            get { return TransectLocation.Angle; }
        }

        /// <summary>
        ///  Cross-shore x-coordinates of the transect geometry
        /// </summary>
        public double[] XCoordinates
        {
            get { return xCoordinates; }
        }

        /// <summary>
        /// Elevation values for the transect geometry
        /// </summary>
        public double[] ZCoordinates
        {
            get { return zCoordinates; }
        }

        /// <summary>
        /// Smallest cross-shore x-coordinate of the transect geometry
        /// </summary>
        public double XMinimal
        {
            // Relies on the ascending sort; returns 0 for an empty transect, not NaN like
            // ZMinimal.
            get { return xCoordinates.FirstOrDefault(); }
        }

        /// <summary>
        /// Largest cross-shore x-coordinate of the transect geometry
        /// </summary>
        public double XMaximal
        {
            get { return xCoordinates.LastOrDefault(); }
        }

        /// <summary>
        /// Smallest elevation value of the transect geometry
        /// </summary>
        public double ZMinimal
        {
            // NaN on empty, because Min throws on an empty sequence.
            get { return zCoordinates.Any() ? zCoordinates.Min() : double.NaN; }
        }

        /// <summary>
        /// Largest elevation value of the transect geometry
        /// </summary>
        public double ZMaximal
        {
            get { return zCoordinates.Any() ? zCoordinates.Max() : double.NaN; }
        }

        /// <summary>
        /// Cross-shore geometry for transect. Only returns list with all available (x,z) pairs, does not
        /// guarantee that number of x-coordinates equals number of z-coordinates.
        /// </summary>
        public IList<TransectCoordinate> CrossShoreGeometry
        {
            // Indexes zCoordinates by x position, so it throws if z is ever shorter than x.
            get { return xCoordinates.Select((t, i) => new TransectCoordinate(t, zCoordinates[i])).ToList(); }
        }

        /// <summary>
        /// Number of points in cross-shore transect
        /// </summary>
        public int NumPoints
        {
            get { return HasCrossShoreGeometry() ? xCoordinates.Length : 0; }
        }

        /// <summary>
        /// Total length of transect = difference between largest and smallest cross-shore coordinate
        /// </summary>
        public double Length
        {
            // Equals XMaximal minus XMinimal because x is kept sorted, e.g. x {-10, 5, 40} gives
            // 50.
            get { return HasCrossShoreGeometry() ? XMaximal - XMinimal : 0; }
        }

        /// <summary>
        /// True, if transect has at least one x-coordinate and one z-coordinate
        /// </summary>
        /// <returns>True if there is valid transect geometry</returns>
        private bool HasCrossShoreGeometry()
        {
            return xCoordinates != null && xCoordinates.Length != 0 && 
                zCoordinates != null && zCoordinates.Length != 0;
        }

        /// <summary>
        /// Formats "x z" pairs separated by commas with the invariant culture, so decimals use a
        /// point regardless of locale, e.g. "0 1.5,10 -2".
        /// </summary>
        private string CoordinatesString
        {
            get
            {
                string s = "";
                bool first = true;
                foreach (TransectCoordinate pair in CrossShoreGeometry)
                {
                    if (!first)
                    {
                        s += ",";
                    }
                    else
                    {
                        first = false;
                    }
                    s += pair.X.ToString(CultureInfo.InvariantCulture) + " " + pair.Z.ToString(CultureInfo.InvariantCulture);
                }
                return s;
            }
        }

        /// <summary>
        /// Sets a z-coordinate at a certain index (in range [0..NumCoordinates])
        /// </summary>
        /// <param name="xIndex">Index of the x-coordinate to set</param>
        /// <param name="zValue">New z-value for the coordinate</param>
        public void SetZValue(int xIndex, double zValue)
        {
            // The message prints the length as the upper bound, but the check allows indexes only
            // up to length minus one.
            if ((xIndex < 0) || (xIndex >= xCoordinates.Length))
            {
                throw new ArgumentOutOfRangeException("xIndex", string.Format("Value must be in range [0,{0}]", xCoordinates.Length));
            }
            // Changes z only, so the sort by x stays valid.
            zCoordinates[xIndex] = zValue;
        }

        /// <summary>
        /// Set transect to new cross-shore geometry coordinates. Removes all existing x- and z-coordinates.
        /// </summary>
        /// <param name="x">The x-coordinates</param>
        /// <param name="z">The z-coordinates</param>
        /// <param name="removeDuplicates">True if duplicates x-values should be removed</param>
        public void SetCrossShoreCoordinates(IEnumerable<double> x, IEnumerable<double> z, bool removeDuplicates = true)
        {
            // Starting from empty arrays means existing points are replaced, not merged; duplicate
            // removal then applies to the new input only.
            xCoordinates = new double[]{};
            zCoordinates = new double[]{};
            AddCoordinateRange(x, z, removeDuplicates);
        }

        /// <summary>
        /// Set transect to new cross-shore geometry coordinates. Removes all existing x- and z-coordinates.
        /// </summary>
        /// <param name="coordinates">The transect coordinates</param>
        /// <param name="removeDuplicates">True if duplicates x-values should be removed</param>
        public void SetCrossShoreCoordinates(IEnumerable<TransectCoordinate> coordinates, bool removeDuplicates = true)
        {
            xCoordinates = new double[] { };
            zCoordinates = new double[] { };
            AddCoordinateRange(coordinates, removeDuplicates);
        }

        /// <summary>
        /// Adds an x and z coordinate to the cross-shore geometry for this transect 
        /// </summary>
        /// <param name="x">x-coordinate to add</param>
        /// <param name="z">z-coordinate to add</param>
        /// <param name="removeDuplicates">True if duplicates x-values should be removed</param>
        public void AddCoordinate(double x, double z, bool removeDuplicates = true)
        {
            AddCrossShoreCoordinateArrays(new[] {x}, new[] {z}, removeDuplicates);
        }

        /// <summary>
        /// Adds an arrays of x and z coordinates to the cross-shore geometry for this transect 
        /// </summary>
        /// <param name="x">x-coordinates to add</param>
        /// <param name="z">z-coordinate to add</param>
        /// <param name="removeDuplicates">True if duplicates x-values should be removed</param>
        public void AddCoordinateRange(IEnumerable<double> x, IEnumerable<double> z, bool removeDuplicates = true)
        {
            // ToArray is taken before the arrays are replaced, so sequences built from this
            // transect's own coordinates are read only once. A length mismatch is not checked
            // here, only in the constructor.
            AddCrossShoreCoordinateArrays(x.ToArray(), z.ToArray(), removeDuplicates);
        }

        /// <summary>
        /// Adds an array of coordinates to the cross-shore geometry for this transect 
        /// </summary>
        /// <param name="coordinates">Transect coordinates to add</param>
        /// <param name="removeDuplicates">True if duplicates x-values should be removed</param>
        public void AddCoordinateRange(IEnumerable<TransectCoordinate> coordinates, bool removeDuplicates = true)
        {
            // The sequence is enumerated twice, once for X and once for Z.
            AddCrossShoreCoordinateArrays(coordinates.Select(c => c.X).ToArray(),
                coordinates.Select(c => c.Z).ToArray(), removeDuplicates);
        }

        /// <summary>
        /// Increases all the x-values with specified value.
        /// </summary>
        /// <param name="deltaX">The value to increase all x-values with (value can be negative).</param>
        public void IncreaseXValues(double deltaX)
        {
            // A uniform shift keeps the sort order and the Length unchanged.
            xCoordinates = xCoordinates.Select(x => x + deltaX).ToArray();
        }

        private void AddCrossShoreCoordinateArrays(double[] x, double[] z, bool removeDuplicates = true)
        {
            // New points are appended and then the whole set is re-sorted, so repeated adds keep x
            // ascending.
            xCoordinates = ConcatArrays(xCoordinates, x);
            zCoordinates = ConcatArrays(zCoordinates, z);
            ReorderCoordinates(removeDuplicates);
        }

        private static double[] ConcatArrays(double[] x, double[] x2)
        {
            var concatenated = new double[x.Length + x2.Length];
            x.CopyTo(concatenated, 0);
            x2.CopyTo(concatenated, x.Length);
            return concatenated;
        }

        private void ReorderCoordinates(bool removeDuplicate)
        {
            // Array.Sort with two arrays sorts xCoordinates and moves each z with its x, so the
            // pairs stay aligned; XMinimal and XMaximal rely on this order.
            Array.Sort(xCoordinates, zCoordinates);
            if (removeDuplicate)
            {
                RemoveDuplicateCoordinates();
            }
        }

        /// <summary>
        /// Keeps the first z of each run of equal x-values, e.g. x {1,2,2,3} with z {5,6,7,8}
        /// becomes x {1,2,3} with z {5,6,8}. Needs the arrays sorted first, since only neighbours
        /// are compared.
        /// </summary>
        private void RemoveDuplicateCoordinates()
        {
            var xValues = xCoordinates.ToList();
            var zValues = zCoordinates.ToList();

            // Walks backwards so RemoveAt on the lists does not shift indexes still to be visited;
            // the checks read the unchanged arrays.
            for (int i = xCoordinates.Length - 1; i > 0; i--)
            {
                if (xCoordinates[i] == xCoordinates[i - 1])
                {
                    xValues.RemoveAt(i);
                    zValues.RemoveAt(i);
                }
            }

            xCoordinates = xValues.ToArray();
            zCoordinates = zValues.ToArray();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
