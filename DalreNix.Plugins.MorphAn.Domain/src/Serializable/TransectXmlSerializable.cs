using System;
using System.Linq;

namespace DalreNix.Plugins.MorphAn.Domain.Serializable
{
    /// <summary>
    /// A xml serializable class for a Transect
    /// </summary>
    public class TransectXmlSerializable
    {
        private readonly Transect transect;

        protected TransectXmlSerializable ()
            : this(new Transect()) { }
        
        public TransectXmlSerializable(Transect transect)
        {
            this.transect = transect ?? new Transect();
        }

        /// <summary>
        /// The transect
        /// </summary>
        public Transect Transect
        {
            get { return transect; }
        }

        #region caches
        /// <summary>
        /// Holds parsed x values until z values of equal count arrive, because the transect needs
        /// both arrays together.
        /// </summary>
        private double[] xCoordinatesCache = new double[0];

        #endregion

        /// <summary>
        /// A string with the x coordinates of the transect seperated by semicolons ';'
        /// </summary>
        public string XCoordinates
        {
            get { return String.Join(";", transect.XCoordinates); }
            set
            {
                // A value without ";" is treated as empty, so a single coordinate such as "5" is
                // dropped.
                xCoordinatesCache = value.Contains(";") 
                    ? value.Split(';').Select(Convert.ToDouble).ToArray() 
                    : new double[0];
                // The properties can be set in either order; coordinates are added once both
                // caches have the same length.
                SetCoordinates();
            }
        }

        #region caches
        private double[] zCoordinatesCache = new double[0];
        #endregion

        /// <summary>
        /// A string with the z coordinates of the transect seperated by semicolons ';'
        /// </summary>
        public string ZCoordinates
        {
            get { return String.Join(";", transect.ZCoordinates); }
            set
            {
                zCoordinatesCache = value.Contains(";") 
                    ? value.Split(';').Select(Convert.ToDouble).ToArray() 
                    : new double[0];
                SetCoordinates();
            }
        }

        /// <summary>
        /// The name of the transect
        /// </summary>
        public string Name
        {
            get { return transect.Name; }
            set { transect.Name = value; }
        }

        /// <summary>
        /// The type of transect 
        /// </summary>
        public TransectType Type
        {
            get { return transect.Type; }
            set { transect.Type = value;  }
        }

        /// <summary>
        /// The time of the transectlocation
        /// </summary>
        public DateTime Time
        {
            get { return transect.Time; }
            set { transect.Time = value;  }
        }

        /// <summary>
        /// The time when the transect was measured (might be different than the transectlocation timestamp)
        /// </summary>
        public DateTime TimeMeasured
        {
            get { return transect.TimeMeasured; }
            set { transect.TimeMeasured = value; }
        }

        private void SetCoordinates()
        {
            // Two empty caches also pass this check, which adds an empty range.
            if (xCoordinatesCache.Length == zCoordinatesCache.Length)
            {
                // Coordinates are appended to what the transect already holds and are not
                // replaced; duplicates are kept.
                transect.AddCoordinateRange(xCoordinatesCache, zCoordinatesCache, false);
                xCoordinatesCache = new double[0];
                zCoordinatesCache = new double[0];
            }
        }
    }
}
