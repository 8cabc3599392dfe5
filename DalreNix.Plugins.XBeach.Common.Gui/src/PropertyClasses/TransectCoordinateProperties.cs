/*
 * Wraps a TransectCoordinate for display as an expandable, read-only property grid entry, with X
 * and Z rounded to four decimals.
 */
using System;
using System.ComponentModel;
using DalreNix.Plugins.MorphAn.Domain;

namespace DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses
{
    [DisplayName("Transect coordinate")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TransectCoordinateProperties
    {
        private readonly TransectCoordinate coordinate;

        public TransectCoordinateProperties(TransectCoordinate coordinate)
        {
            this.coordinate = coordinate;
        }

        [Description("X coordinate [m]")]
        public double X
        {
            get
            {
                // E.g. a stored 12.345678 is shown as 12.3457; the coordinate itself is left
                // unchanged.
                return Math.Round(coordinate.X, 4);
            }
        }

        [Description("Z coordinate [m]")]
        public double Z
        {
            get
            {
                return Math.Round(coordinate.Z, 4);
            }
        }

        public override string ToString()
        {
            // Uses the unrounded values, so the collapsed summary can show more digits than the X
            // and Z rows.
            return String.Format("({0}, {1})", coordinate.X, coordinate.Z);
        }
    }
}
