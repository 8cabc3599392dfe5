/*
 * Estimates a 2% exceedance runup level from a water-level series. Extrema yields local maxima as
 * TimeSeriesMaximum records. CalculateExceedenceStatistics merges maxima that belong to one
 * excursion above the series mean into a single peak. Exceedence ranks those peaks from highest
 * down and interpolates the level at probability 0.02.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    /// <summary>
    /// Holds a local maximum's value and its sample index in the series it was found in.
    /// </summary>
    public class TimeSeriesMaximum
    {
        public int Index { get; set; }
        public double Value { get; set; }
    }

    public static class XBeachGravelHelper
    {
        /// <summary>
        /// Calculate exceedance probability runup
        /// </summary>
        public static double CalculateExceedenceStatistics(double[] times, double[] zValues, double tRepresentative)
        {
            var localMaximums = Extrema(zValues).OrderBy(p => p.Index).ToArray();
            // The mean ignores NaN; the dip check below uses the unfiltered values, where a NaN
            // never counts as below the mean.
            var zValuesFiltered = zValues.Where(v => !(double.IsNaN(v))).ToArray();
            var zValueAverage = zValuesFiltered.Average();
            // Maxima closer than half the representative period to the current peak may merge into
            // it; 8 s gives a 4 s span.
            var criticalTimeSpan = tRepresentative/2;
            var maximums = new List<double>();

            var currentAverageCrossingMaximum = localMaximums[0].Value;
            var currentAverageCrossingTime = times[localMaximums[0].Index];
            var indexOfLastAverageCrossing = 1;

            for (int m = 1; m < localMaximums.Length; m++)
            {
                var maximumAtM = localMaximums[m].Value;
                var indexAtM = localMaximums[m].Index;
                var timeAtM = times[indexAtM];
                // Maxima at or below the mean never start or extend a peak.
                if (maximumAtM > zValueAverage)
                {
                    // A maximum joins the current peak when it falls within the critical span and
                    // no sample between the last kept maximum and it dips below the mean; the
                    // higher of the two is kept. Otherwise the current peak is closed and this
                    // maximum starts the next one.
                    if (timeAtM < currentAverageCrossingTime + criticalTimeSpan && !zValues.Skip(indexOfLastAverageCrossing).Take(indexAtM - indexOfLastAverageCrossing).Any(v => v < zValueAverage))
                    { 
                        if(maximumAtM > currentAverageCrossingMaximum)
                        {
                            currentAverageCrossingMaximum = maximumAtM;
                            currentAverageCrossingTime = timeAtM;
                            indexOfLastAverageCrossing = indexAtM;
                        }
                    }
                    else
                    {
                        maximums.Add(currentAverageCrossingMaximum);
                        currentAverageCrossingMaximum = maximumAtM;
                        currentAverageCrossingTime = timeAtM;
                        indexOfLastAverageCrossing = indexAtM;
                    }
                }
            }
            // Closes the last open peak, so the list passed on holds at least one value.
            maximums.Add(currentAverageCrossingMaximum);
            return Exceedence(maximums.ToArray(), 0.02);
        }

        public static double Exceedence(double[] vector, double quantile)
        {
            if ((quantile < 0) || (quantile > 1))
            {
                throw new ArgumentOutOfRangeException("quantile");
            }
            // The k-th highest value gets exceedance probability k/n; with 100 peaks, the second
            // highest sits exactly at 0.02.
            var pfValues = vector.Select((value, i) => ((i + 1)/((double) vector.Length))).Select(dummy => dummy).ToArray();

            var cumulativeProbabilityDistribution = new Transect(pfValues, vector.OrderByDescending(v => v).ToArray());
            return cumulativeProbabilityDistribution.InterpolateZ(quantile);
        }

        /// <summary>
        /// A value counts as a maximum when it is followed by a drop and preceded by an equal or
        /// lower value. For a flat top, the index is the floor of the run's midpoint, so [1, 3, 3,
        /// 3, 2] gives value 3 at index 2. The last sample is never reported.
        /// </summary>
        public static IEnumerable<TimeSeriesMaximum> Extrema(double[] values)
        {
            // Look for the pattern rising-falling. If found: maximum.  
            if (values.Length >= 2)
            {
                // The int.MinValue sentinel means no non-rising stretch is pending; otherwise
                // firstUp holds the index where that stretch began.
                var firstUp = int.MinValue;
                for (int i = 0; i < values.Length - 1; ++i)
                {
                    if (values[i] > values[i + 1])
                    {
                        if (i == 0 || values[i - 1] <= values[i])
                        {
                            if (firstUp != int.MinValue)
                            {
                                yield return new TimeSeriesMaximum { Value = values[i], Index = (int)Math.Floor((i + firstUp) / 2d) };
                            }
                            else
                            {
                                yield return new TimeSeriesMaximum { Value = values[i], Index = i };
                            }
                            firstUp = int.MinValue;
                            continue;
                        }
                    }

                    if (values[i] < values[i + 1])
                    {
                        firstUp = int.MinValue;
                    }
                    else if (firstUp == int.MinValue)
                    {
                        firstUp = i;
                    }
                }
            }
        }
    }
}
