/*
 * Keeps one double value in two-way sync with a feature coverage's entry at the Location feature.
 * When the coverage raises ValuesChanged, the value at that feature is read into ConvertedValue;
 * for time-dependent coverages, the last time step is used. Setting ConvertedValue writes the
 * value back to the same cell through SetValues. The shared settingValue flag stops each direction
 * from re-triggering the other. Both handlers dereference the coverage, so it must be assigned
 * before values flow.
 */
using System;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using GeoAPI.Extensions.Coverages;
using GeoAPI.Extensions.Feature;

namespace ObraZo.Shell.Core.Workflow.DataItems.ValueConverters
{
    [Entity]
    public class FeatureCoverageValueConverter : ParameterValueConverter
    {
        /// <summary>
        /// Set while either handler is writing, so the change event caused by its own write returns
        /// early instead of looping.
        /// </summary>
        private bool settingValue;
        private double convertedValue;
        private IFeatureCoverage featureCoverage;
        private string name;

        protected FeatureCoverageValueConverter() {}

        public FeatureCoverageValueConverter(IFeatureCoverage coverage, IFeature feature)
        {
            FeatureCoverage = coverage;
            Location = feature;
        }

        [Aggregation]
        public IFeatureCoverage FeatureCoverage
        {
            get
            {
                return featureCoverage;
            }
            // Detaches from the old coverage before attaching to the new one, so a replaced
            // coverage no longer pushes values here; assigning null only detaches.
            set
            {
                if (featureCoverage != null)
                {
                    featureCoverage.ValuesChanged -= OnCoverageValuesChanged;
                }
                featureCoverage = value;
                if (featureCoverage != null)
                {
                    featureCoverage.ValuesChanged += OnCoverageValuesChanged;
                }
            }
        }

        public override string ParameterName
        {
            get
            {
                // Taken from the coverage, not from the name field behind Name.
                return featureCoverage.Name;
            }
        }

        public override double ConvertedValue
        {
            get
            {
                return convertedValue;
            }
            // Each set, including the one from OnCoverageValuesChanged, calls the write-back,
            // which returns at once while settingValue is true.
            set
            {
                convertedValue = value;
                OnConvertedValueChanged();
            }
        }

        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [EditAction]
        private void OnCoverageValuesChanged(object sender, FunctionValuesChangingEventArgs e)
        {
            // Nothing can be read without at least one feature, or without a time step when the
            // coverage is time dependent.
            if (featureCoverage.FeatureVariable.Values.Count == 0 || featureCoverage.IsTimeDependent && featureCoverage.Time.Values.Count == 0)
            {
                return;
            }

            if (settingValue)
            {
                return;
            }

            settingValue = true;
            if (featureCoverage.IsTimeDependent)
            {
                IMultiDimensionalArray<DateTime> times = featureCoverage.Time.Values;
                // Always the last time value: with times t0, t1 and t2, the value at t2 is read.
                DateTime dateTime = times[times.Count - 1];
                ConvertedValue = (double)featureCoverage[dateTime, Location];
            }
            else
            {
                ConvertedValue = (double)featureCoverage[Location];
            }
            settingValue = false;
        }

        [EditAction]
        private void OnConvertedValueChanged()
        {
            if (settingValue)
            {
                return;
            }

            // A time-dependent coverage with no time values has no cell to write to, so the write
            // is skipped.
            if (featureCoverage.IsTimeDependent && featureCoverage.Time.Values.Count == 0)
            {
                return;
            }

            settingValue = true;

            // One value plus filters that pin a single feature, and a single time when time
            // dependent, writes exactly one cell.
            var values = new[] { convertedValue };
            if (featureCoverage.IsTimeDependent)
            {
                IMultiDimensionalArray<DateTime> times = featureCoverage.Time.Values;
                DateTime dateTime = times[times.Count - 1];
                featureCoverage.SetValues(values,
                                          new VariableValueFilter<DateTime>(featureCoverage.Time, dateTime),
                                          new VariableValueFilter<IComparable>(featureCoverage.FeatureVariable,
                                                                               Location as IComparable));
            }
            else
            {
                featureCoverage.SetValues(values, new VariableValueFilter<IComparable>(featureCoverage.FeatureVariable, Location as IComparable));
            }

            settingValue = false;
        }

        public override object DeepClone()
        {
            var converter = (FeatureCoverageValueConverter)base.DeepClone();
            // Setting through the property subscribes the clone's own handler, so the clone shares
            // the same coverage and follows its changes.
            converter.FeatureCoverage = FeatureCoverage;
            return converter;
        }
    }
}
