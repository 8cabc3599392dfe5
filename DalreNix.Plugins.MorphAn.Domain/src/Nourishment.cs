/*
 * Holds one nourishment record: its start and end dates, volume, length, type, notes and start and
 * end transect locations, each kept in a private field behind a plain get/set property.
 * VolumePerMeter is the only derived value.
 */
using System;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;
using ObraZo.Utils.Collections;

namespace DalreNix.Plugins.MorphAn.Domain
{
    [Entity]
    public class Nourishment : Unique<long>
    {
        /// <summary>
        /// The setters store any value as given, so nothing here keeps EndDate after StartDate.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        private double volume;
        private double length;
        private string type;
        private string notes;
        private TransectLocation startLocation;
        private TransectLocation endLocation;

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        public double Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        public double Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// Computed on each read rather than stored, so it follows later changes to Volume or
        /// Length.
        /// </summary>
        public double VolumePerMeter
        {
            get
            {
                // A zero or NaN Length returns Volume itself instead of infinity or NaN; for
                // example, Volume 500 with Length 250 gives 2, with Length 0 gives 500.
                return (Length != 0.0 && !Double.IsNaN(Length)) ? Volume/Length : Volume;
            }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        public TransectLocation StartLocation
        {
            get { return startLocation; }
            set { startLocation = value; }
        }

        public TransectLocation EndLocation
        {
            get { return endLocation; }
            set { endLocation = value; }
        }
    }
}
