namespace DalreNix.Plugins.MorphAn.Domain.Serializable
{
    /// <summary>
    /// A xml serializable class for a Transect coordinate
    /// </summary>
    public class TransectCoordinateXmlSerializable
    {
        /// <summary>
        /// Setters write straight to the wrapped coordinate, so changes made through the wrapper
        /// reach the domain object.
        /// </summary>
        private readonly TransectCoordinate transectCoordinate;

        /// <summary>
        /// The parameterless constructor wraps a new coordinate, so X and Z are never read from
        /// null.
        /// </summary>
        protected TransectCoordinateXmlSerializable ()
            : this(new TransectCoordinate()) {}

        public TransectCoordinateXmlSerializable(TransectCoordinate transectCoordinate)
        {
            // A null argument gets a fresh coordinate, so the getter never returns null.
            this.transectCoordinate = transectCoordinate ?? new TransectCoordinate();
        }

        /// <summary>
        /// The transect coordinate
        /// </summary>
        public TransectCoordinate TransectCoordinate
        {
            get { return transectCoordinate; }
        }

        /// <summary>
        /// The x coordinate of the transect
        /// </summary>
        public double X
        {
            get { return transectCoordinate.X; }
            set { transectCoordinate.X = value; }
        }

        /// <summary>
        /// The z coordinate of the transect
        /// </summary>
        public double Z
        {
            get { return transectCoordinate.Z; }
            set { transectCoordinate.Z = value; }
        }
    }
}
