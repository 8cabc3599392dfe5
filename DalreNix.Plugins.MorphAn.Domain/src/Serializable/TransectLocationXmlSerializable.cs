namespace DalreNix.Plugins.MorphAn.Domain.Serializable
{
    /// <summary>
    /// A xml serializable class for a Transect Location
    /// </summary>
    public class TransectLocationXmlSerializable
    {
        /// <summary>
        /// All setters write to this instance, so deserialized values end up in the wrapped
        /// location.
        /// </summary>
        private readonly TransectLocation transectLocation;

        /// <summary>
        /// The parameterless constructor wraps a new location, so setters are safe to call before
        /// any value is assigned.
        /// </summary>
        protected TransectLocationXmlSerializable ()
            : this(new TransectLocation()) {}

        public TransectLocationXmlSerializable(TransectLocation transectLocation)
        {
            // A null argument gets a fresh location, so the getter never returns null.
            this.transectLocation = transectLocation ?? new TransectLocation();
        }

        /// <summary>
        /// The transect location
        /// </summary>
        public TransectLocation TransectLocation
        {
            get { return transectLocation; }
        }

        /// <summary>
        /// The name of the transect
        /// </summary>
        public string Name
        {
            get { return transectLocation.Name; }
            set { transectLocation.Name = value; }
        }

        /// <summary>
        /// The area id of the transect
        /// </summary>
        public int AreaId
        {
            get { return transectLocation.AreaId; }
            set { transectLocation.AreaId = value; }
        }

        /// <summary>
        /// The angle of the transect
        /// </summary>
        public double Angle
        {
            get { return transectLocation.Angle; }
            set { transectLocation.Angle = value; }
        }

        /// <summary>
        /// The offset of the transect
        /// </summary>
        public double Offset
        {
            // Offset is in metres here, not the tenths of a metre used in the survey file.
            get { return transectLocation.Offset; }
            set { transectLocation.Offset = value; }
        }


        /// <summary>
        /// The x location of the transect
        /// </summary>
        public double X
        {
            // X and Y are in metres here, not the centimetres used in the survey file.
            get { return transectLocation.X; }
            set { transectLocation.X = value; }
        }

        /// <summary>
        /// The y location of the transect
        /// </summary>
        public double Y
        {
            get { return transectLocation.Y; }
            set { transectLocation.Y = value; }
        }
    }
}
