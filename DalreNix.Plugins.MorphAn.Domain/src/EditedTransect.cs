/*
 * Records a transect that was edited, stamping each new instance with the current time and an
 * empty action type. All constructors defer geometry handling to Transect, and Clone keeps the
 * original edit metadata.
 */
using System;
using System.Collections.Generic;

namespace DalreNix.Plugins.MorphAn.Domain
{
    public class EditedTransect : Transect
    {
        public EditedTransect() : this(new double[]{}, new double[] {})
        {
        }

        public EditedTransect(IEnumerable<double> xCoordinates, IEnumerable<double> zCoordinates) : 
            this(new TransectLocation(), xCoordinates, zCoordinates, true)
        {
        }

        public EditedTransect(TransectLocation transectLocation, IEnumerable<double> xCoordinates,
            IEnumerable<double> zCoordinates, bool removeDuplicates = true) :
            base(transectLocation, xCoordinates, zCoordinates, removeDuplicates)
        {
            // The edit time is the moment of construction; ActionType starts empty rather than
            // null.
            ActionDate = DateTime.Now;
            ActionType = "";
        }

        public EditedTransect(TransectLocation transectLocation, IEnumerable<TransectCoordinate> coordinates,
            bool removeDuplicates = true) :
            base(transectLocation, coordinates, removeDuplicates)
        {
            ActionDate = DateTime.Now;
            ActionType = "";
        }

        /// <summary>
        /// The base copy keeps coordinates as they are, duplicates included; copying ActionDate
        /// afterwards keeps the original edit time instead of now.
        /// </summary>
        private EditedTransect(EditedTransect other) : base(other)
        {
            ActionDate = other.ActionDate;
            ActionType = other.ActionType;
        }

        public DateTime ActionDate { get; set; }

        public string ActionType { get; set; }

        /// <summary>
        /// This property always reports Edited, whatever Type the base copy constructor assigned.
        /// </summary>
        public override TransectType Type
        {
            get
            {
                return TransectType.Edited;
            }
        }

        /// <summary>
        /// Returns an EditedTransect, so the edit fields survive cloning.
        /// </summary>
        public override ITransect Clone()
        {
            return new EditedTransect(this);
        }
    }
}
