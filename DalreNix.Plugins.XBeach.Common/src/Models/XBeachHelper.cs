using System;
using System.Collections.Generic;
using System.Linq;
using DalreNix.Plugins.MorphAn.Domain;
using DalreNix.Plugins.MorphAn.Domain.Utils;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    /// <summary>
    /// 'XBeachHelper' This method belongs to the class that contains all methods for
    /// statistical values of time and/or space.
    /// </summary>
    public static class XBeachHelper
    {
        private class TimeSeriesMaximum
        {
            public int Index { get; set; }

            public double Value { get; set; }
        }

        /// <summary>
        /// 'Exceedance' This method supplies the exceedence value of a time series based
        /// on the Impulse Response Approach.
        /// </summary>
        /// <param name="times">represents the time the computated time step takes</param>
        /// <param name="zValues">represents the time series values</param>
        /// <param name="tRepresentative">represents the duration of the cycle</param>
        /// <returns>Exceedence element of the given time series.</returns>
        public static double CalculateExceedenceStatistics(
            double[] times,
            double[] zValues,
            double tRepresentative)
        {
            // filter the maxima that should be taken with into account for the statistical exceedence
            // calculation.
            TimeSeriesMaximum[] relevantMaxima = Extrema(zValues).OrderBy(p => p.Index).ToArray();

            var validZvalues = zValues.Where(v => !double.IsNaN(v)).ToArray();
            // The mean ignores NaN values, but NaN values still take part in the extrema search.
            var zValueAverage = validZvalues.Average();

            double tRepresentativeHalf = tRepresentative / 2f;

            var filteredMaxima = new List<double>();

            // This throws when no maximum is found, for example for fewer than two values or a
            // monotone rising series.
            var maxValue = relevantMaxima[0].Value;
            double timeOfMaxValue = times[relevantMaxima[0].Index];
            int indexMax = relevantMaxima[0].Index;
            for (int currentIndex = 1; currentIndex < relevantMaxima.Length; currentIndex++)
            {
                double currentValue = relevantMaxima[currentIndex].Value;
                int currentIndexValue = relevantMaxima[currentIndex].Index;
                double currentTime = times[currentIndexValue];
                if (currentValue > zValueAverage)
                {
                    // A maximum is taken as a separate event when it falls at least half the
                    // representative time after the current peak, or when the series drops below
                    // the mean between them. Otherwise only the larger of the two is kept.
                    if (currentTime >= timeOfMaxValue + tRepresentativeHalf
                        || zValues.Skip(indexMax).Take(currentIndexValue - indexMax).Any(v => v < zValueAverage))
                    {
                        filteredMaxima.Add(maxValue);
                        maxValue = currentValue;
                        timeOfMaxValue = currentTime;
                        indexMax = currentIndexValue;
                    }
                    else if (currentValue > maxValue)
                    {
                        maxValue = currentValue;
                        timeOfMaxValue = currentTime;
                        indexMax = currentIndexValue;
                    }
                }
            }
            filteredMaxima.Add(maxValue);

            // Returns the value exceeded by 2% of the independent peaks.
            return Exceedence(filteredMaxima.ToArray(), 0.02);
        }

        private static double Exceedence(double[] vector, double quantile)
        {
            if (quantile < 0 || quantile > 1)
            {
                throw new ArgumentOutOfRangeException("quantile");
            }

            // prepare a transect with the exceedance probabilities as x
            // and the values sorted in descending order as z.
            var vectorTransect = new Transect(
                vector.Select((value, index) => (double)(index + 1) / vector.Length).ToArray(),
                (from vectorValue in vector
                 orderby vectorValue descending
                 select vectorValue).ToArray());

            return vectorTransect.InterpolateZ(quantile);
        }

        /// <summary>
        /// This method calculates the maxima of the given <paramref name="values"/>
        /// </summary>
        private static IEnumerable<TimeSeriesMaximum> Extrema(double[] values)
        {
            if (values.Length < 2)
            {
                yield break;
            }

            // int.MinValue marks that no plateau is open; otherwise it holds the index where the
            // flat stretch started.
            int tmpindex = int.MinValue;
            // The last sample is never reported as a maximum.
            for (int indexVariables = 0; indexVariables < values.Length - 1; ++indexVariables)
            {
                if (values[indexVariables] > values[indexVariables + 1])
                {
                    // consider the point as a maximum if it's the first point of the time series!
                    if (indexVariables == 0 || values[indexVariables - 1] <= values[indexVariables])
                    {
                        if (tmpindex != int.MinValue)
                        {
                            yield return new TimeSeriesMaximum
                            {
                                Value = values[indexVariables],
                                Index = (int) Math.Floor((indexVariables + tmpindex) / 2.0)
                            };
                            tmpindex = int.MinValue;
                            continue;
                        }
                        else
                        {
                            yield return new TimeSeriesMaximum
                            {
                                Value = values[indexVariables],
                                Index = indexVariables
                            };
                            continue;
                        }
                    }
                }

                if (values[indexVariables] < values[indexVariables + 1])
                {
                    tmpindex = int.MinValue;
                }
                else if (tmpindex == int.MinValue)
                {
                    tmpindex = indexVariables;
                }
            }
        }
    }
}
