/*
 * Builds one cross-shore profile from a set of transects and returns it as a pair of arrays
 * holding the X and Z coordinates. The base is the interpolated transect, or failing that the
 * first wet measurement, or the first dry one, or an empty Transect. It is extended by every dry
 * measurement and then every wet one. Edited transects are then laid on top, newest first, and
 * each claims its X span, so older edits and the base profile only contribute points outside spans
 * already claimed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    /// <summary>
    /// Helper methods for merging WL and LOD transects together
    /// </summary>
    public static class CombinedTransectHelper
    {
        /// <summary>
        /// Counts the leading items that pass the predicate and stops at the first failure, so [2,
        /// 4, 5, 6] with an even-number test gives 2. A null predicate counts every item.
        /// </summary>
        public static int CountUntilFail<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> predicate)
        {
            if (predicate == null)
            {
                return items.Count();
            }

            var counter = 0;
            foreach (var item in items)
            {
                if (!predicate(item))
                {
                    return counter;
                }
                
                counter++;
            }

            return counter;
        }

        /// <summary>
        /// Merges the WL and LOD transect information together
        /// </summary>
        public static double[][] MergeTransectGeometries(this IEnumerable<ITransect> transects)
        {
            // Empty input, or more than one interpolated transect, throws an ArgumentException.
            if (!transects.Any())
            {
                throw new ArgumentException("No transects to merge");
            }

            var interpolatedTransects = transects.Where(t => t.Type == TransectType.Interpolated);
            if (interpolatedTransects.Count() > 1)
            {
                throw new ArgumentException("Can only merge one interpolated transect");
            }

            var interpolatedTransect = interpolatedTransects.FirstOrDefault();

            var wetMeasurementTransects = transects.Where(t => t.Type == TransectType.WetMeasurement);
            var dryMeasurementTransects = transects.Where(t => t.Type == TransectType.DryMeasurement);

            if (interpolatedTransect == null)
            {
                //If no interpolated transect is there take the wet measurement.
                // If that's not available, take the dry measurement.
                interpolatedTransect = wetMeasurementTransects.Any() ?
                    wetMeasurementTransects.FirstOrDefault() :
                    dryMeasurementTransects.FirstOrDefault();
            }

            // With no interpolated, wet or dry transect present, the merge starts from a new empty
            // Transect.
            var combinedTransect = interpolatedTransect != null ? interpolatedTransect.Clone() : new Transect();

            // Each CreateExtendedProfile result feeds the next call, so all dry measurements are
            // applied in sequence before any wet ones.
            combinedTransect = dryMeasurementTransects.Aggregate(combinedTransect, (current, t) => current.CreateExtendedProfile(t));
            combinedTransect = wetMeasurementTransects.Aggregate(combinedTransect, (current, t) => current.CreateExtendedProfile(t));
            
            // Newest ActionDate first, so where edited spans overlap, the most recent edit keeps
            // its points.
            var orderedEditedTransects = transects.OfType<EditedTransect>()
                                                  .OrderByDescending(t => t.ActionDate).ToList();

            var minMaxRanges = new List<ObraZo.Utils.Tuple<double, double>>();

            var mergedTransect = new Transect();

            foreach (var editedTransect in orderedEditedTransects)
            {
                // Drops points whose X lies inside any span claimed earlier, with both ends
                // inclusive. For example, if a newer edit spans 100 to 200, an older edit's point
                // at 150 is dropped and one at 250 is kept. The current edit's own span is added
                // only after this filter, so it never filters itself.
                mergedTransect.AddCoordinateRange(editedTransect.CrossShoreGeometry.Where(c => 
                                                                                                !minMaxRanges.Any(r =>
                                                                                                    r.First <= c.X &&
                                                                                                    r.Second >= c.X)), true);

                minMaxRanges.Add(new ObraZo.Utils.Tuple<double, double>(editedTransect.XMinimal, editedTransect.XMaximal));
            }

            //Then the combined transect
            mergedTransect.AddCoordinateRange(combinedTransect.CrossShoreGeometry.Where(c =>
                                                                                            !minMaxRanges.Any(r =>
                                                                                                r.First <= c.X &&
                                                                                                r.Second >= c.X)), true);


            // Index 0 holds the X coordinates and index 1 the matching Z coordinates.
            return new[] { mergedTransect.XCoordinates.ToArray(), mergedTransect.ZCoordinates.ToArray() };
        }
    }
}
