namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    /// <summary>
    /// Linear interpolation between two points.
    /// </summary>
    public static class LinearInterpolator
    {
        /// <summary>
        /// Returns the y at x on the straight line through (x1, y1) and (x2, y2); x may lie
        /// outside [x1, x2].
        /// </summary>
        public static double Interpolate(double x1, double y1, double x2, double y2, double x)
        {
            return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
        }
    }
}
