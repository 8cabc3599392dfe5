using System;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    /// <summary>
    /// An X interval used by a search that asks for its boundary on each iteration; reading
    /// RangeBoundary changes its state.
    /// </summary>
    public class DuneValleyRange
    {
        private readonly double xMax;
        private readonly double xMin;
        private bool previousIterationAttemptsInRange;
        public bool RangeSkipped;

        public DuneValleyRange(double xMin, double xMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
        }

        /// <summary>
        /// Can `x` be considered "within" this range?
        /// </summary>
        /// <param name="x">X-value to consider</param>
        /// <returns>Boolean indicating whether <paramref name="x"/> is to be regarded as being located within the confines of the current <see cref="DuneValleyRange"/> instance</returns>
        public bool InRange(double x)
        {
            // Both bounds are excluded, so a point exactly on xMin or xMax is not in range.
            return x < xMax && x > xMin;
        }

        /// <summary>
        /// The boundary of the range, as X-value, that the searching algorithm has to aim for.
        /// </summary>
        /// <remarks>The first iteration yields <see cref="XMax"/>, every later iteration yields <see cref="XMin"/> and marks the range as skipped.</remarks>
        public double RangeBoundary
        {
            // The first read returns xMax; every later read returns xMin and sets RangeSkipped, so
            // reading this property is not side-effect free.
            get
            {
                if (!previousIterationAttemptsInRange)
                {
                    previousIterationAttemptsInRange = true;
                    return xMax;
                }

                RangeSkipped = true;

                return xMin;
            }
        }

        /// <summary>
        /// Indicates whether a value lies below <see cref="XMax"/>.
        /// </summary>
        /// <param name="x">Value to consider</param>
        public bool PassedRange(double x)
        {
            // True for every x below xMax, including values below xMin.
            return x < xMax;
        }

        /// <summary>
        /// Gets the value of range's minimum X-value boundary.
        /// </summary>
        public double XMin { get { return xMin; } }

        /// <summary>
        /// Gets the value of range's maximum X-value boundary.
        /// </summary>
        public double XMax { get { return xMax; } }
    }
}
