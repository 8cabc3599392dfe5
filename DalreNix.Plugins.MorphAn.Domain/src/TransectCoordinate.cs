using System;
using ObraZo.Utils.Collections.Generic;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;

namespace DalreNix.Plugins.MorphAn.Domain
{
    public class TransectCoordinate : Unique<long>, ICloneable
    {
        /// <summary>
        /// Defaults to the origin (0, 0).
        /// </summary>
        public TransectCoordinate() : this(0, 0){}

        public TransectCoordinate(double x, double z)
        {
            X = x;
            Z = z;
        }

        public double X { get; set; }

        public double Z { get; set; }

        /// <summary>
        /// Deep copy of this instance.
        /// </summary>
        /// <returns>Copied instance of <see cref="TransectCoordinate"/>.</returns>
        public Object Clone()
        {
            // Copies X and Z only; the copy keeps the default Id.
            return new TransectCoordinate(X, Z);
        }

        /// <summary>
        /// Determines if the object <paramref name="obj"/> is qual to this <see cref="TransectCoordinate"/> instance.
        /// </summary>
        /// <param name="obj">The object instance to compare with.</param>
        /// <returns><c>true</c> if both instances are equal, <c>false</c> otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type must match, so a subclass instance never equals a TransectCoordinate,
            // even with the same X and Z.
            return (obj.GetType() == typeof(TransectCoordinate)) && Equals((TransectCoordinate)obj);
        }

        /// <summary>
        /// Determines if the <see cref="TransectCoordinate"/> instance <paramref name="other"/> is qual to this <see cref="TransectCoordinate"/> instance.
        /// </summary>
        /// <param name="other">The <see cref="TransectCoordinate"/> instance to compare with.</param>
        /// <returns><c>true</c> if both instances are equal, <c>false</c> otherwise.</returns>
        private bool Equals(TransectCoordinate other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Compares X and Z only, not Id. Double.Equals treats NaN as equal to NaN, unlike ==.
            return other.X.Equals(X) && other.Z.Equals(Z);
        }

        /// <summary>
        /// Determine the 32-bit integer hash code for this instance.
        /// </summary>
        /// <returns>Hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Like Equals, the hash uses X and Z only, using multiply-by-397 and XOR steps.
            return X.GetHashCode() * 397 ^ Z.GetHashCode();
        }

        /// <summary>
        /// Determine the string representation for this instance.
        /// </summary>
        /// <returns>String representation (name) for this instance.</returns>
        public override string ToString()
        {
            return string.Format("TransectCoordinate ({0},{1})", X, Z);
        }
    }
}
