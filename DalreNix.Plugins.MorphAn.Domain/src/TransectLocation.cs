/*
 * Represents a transect position as an area id plus an offset within that area, with X, Y and
 * Angle defaulting to 0, 0 and 90. Equality and hashing treat two locations as equal when they
 * share an area id and their offsets match at four decimals through TransectLocationHelper, while
 * ordering sorts by area id and then by offset. Name, X, Y and Angle take no part in equality or
 * ordering.
 */
using System;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.MorphAn.Domain
{
    [Entity]
    [Serializable]
    public class TransectLocation : Unique<long>, IEquatable<TransectLocation>, IComparable<TransectLocation>, INameable, IComparable
    {
        private int areaId;
        private double offset;
        private double x;
        private double y;
        private double angle;

        public TransectLocation()
        {
            X = 0;
            Y = 0;
            Angle = 90;
        }

        [NoNotifyPropertyChange]
        public string Name { get; set; }

        public int AreaId
        {
            get { return areaId; }
            set { areaId = value; }
        }

        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public double Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as TransectLocation);
        }

        /// <summary>
        /// A null other sorts below any instance. The offsets are compared exactly, not at four
        /// decimals, so two locations that Equals reports as equal can still compare as non-zero.
        /// In the same area, offsets 12.5 and 10 give Math.Sign(2.5) = 1. A NaN offset makes
        /// Math.Sign throw.
        /// </summary>
        public int CompareTo(TransectLocation other)
        {
            if (other == null)
            {
                return 1;
            }

            int zoneComparison = AreaId.CompareTo(other.AreaId);
            if (zoneComparison != 0)
            {
                return zoneComparison;
            }

            return Math.Sign(Offset - other.Offset);
        }

        public bool Equals(TransectLocation other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Offsets are truncated to steps of 0.0001 before comparing, so 10.00004 and 10.00001
            // both become 100000 and count as equal.
            return other.AreaId == AreaId
                   && TransectLocationHelper.OffsetsAreEqual(other.Offset, Offset);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return Equals(obj as TransectLocation);
        }

        public override int GetHashCode()
        {
            // RoundOffset truncates at the same four-decimal scale as OffsetsAreEqual, so
            // locations that Equals reports as equal also get equal hash codes.
            return AreaId.GetHashCode() ^ TransectLocationHelper.RoundOffset(Offset).GetHashCode();
        }

        public static bool operator ==(TransectLocation left, TransectLocation right)
        {
            // Inside the class this calls the static object.Equals, which returns true for two
            // nulls and false for one null before it reaches the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(TransectLocation left, TransectLocation right)
        {
            return !Equals(left, right);
        }

        public static bool operator <(TransectLocation left, TransectLocation right)
        {
            // Both operands are dereferenced, so a null side throws. The offsets are compared
            // exactly, which means <= and >= mix the tolerant == with an exact < or >.
            return left.AreaId < right.AreaId || (left.AreaId == right.AreaId && left.Offset < right.Offset);
        }

        public static bool operator >(TransectLocation left, TransectLocation right)
        {
            return left.AreaId > right.AreaId || (left.AreaId == right.AreaId && left.Offset > right.Offset);
        }

        public static bool operator <=(TransectLocation left, TransectLocation right)
        {
            return left == right || left < right;
        }

        public static bool operator >=(TransectLocation left, TransectLocation right)
        {
            return left > right || left == right;
        }

        public override string ToString()
        {
            // A missing name yields an empty string rather than null.
            return Name ?? "";
        }
    }
}
