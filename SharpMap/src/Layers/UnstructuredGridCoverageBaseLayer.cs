/*
 * Holds the coverage shown by a grid layer and keeps the layer's theme, name and coordinate
 * transformation in step with it. Setting Coverage moves the event handlers to the new coverage
 * and raises a flag. Value changes raise the same flag, and the Theme getter acts on it lazily: it
 * builds a rainbow gradient theme on first use, or rescales an existing gradient theme to the
 * current range. GetCurrentValues reads one component, filtered to the selected time when the
 * coverage is time dependent, and converts the values to doubles for subclasses to render.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Utils;
using ObraZo.Utils.Reflection;
using GeoAPI.CoordinateSystems;
using GeoAPI.Extensions.Coverages;
using NetTopologySuite.Extensions.Coverages;
using NetTopologySuite.Extensions.Grids;
using SharpMap.Api;
using SharpMap.Editors;
using SharpMap.Rendering;
using SharpMap.Rendering.Thematics;
using SharpMap.Styles;

namespace SharpMap.Layers
{
    /// <summary>
    /// An abstract layer for rendering Unstructured Grid Coverages
    /// </summary>
    public abstract class UnstructuredGridCoverageBaseLayer : UnstructuredBaseLayer, ICoverageLayer
    {
        /// <summary>
        /// Typed view of Coverage that subclasses share; the setter's cast throws on any coverage
        /// that is not an UnstructuredGridCoverage.
        /// </summary>
        protected UnstructuredGridCoverage coverage;
        /// <summary>
        /// Raised when the coverage or its values change, then read and cleared in the Theme
        /// getter, so the theme work runs once per change at the next read.
        /// </summary>
        private bool updateThemeRequired = false;

        protected abstract Type GetGeometryType();

        protected UnstructuredGridCoverageBaseLayer()
        {
            Name = "unstructured grid coverage";
            Visible = true;
            FeatureEditor = new FeatureEditor();
        }

        #region ICoverageLayer Members

        public virtual ICoverage Coverage
        {
            get
            {
                return coverage;
            }
            set
            {
                // Unhooking the previous coverage stops its changes from reaching this layer;
                // assigning null only unhooks.
                if (coverage != null)
                {
                    coverage.ValuesChanged -= CoverageValuesChanged;
                    coverage.PropertyChanged -= Coverage_PropertyChanged;
                }

                coverage = (UnstructuredGridCoverage) value;

                if (coverage != null)
                {
                    // clear cached extent
                    envelope = null;

                    coverage.ValuesChanged += CoverageValuesChanged;
                    coverage.PropertyChanged += Coverage_PropertyChanged;

                    // The coverage's name is forced onto the layer even when the name is
                    // read-only, and the read-only state is restored afterwards.
                    bool oldState = NameIsReadOnly;
                    NameIsReadOnly = false;
                    Name = coverage.Name;
                    NameIsReadOnly = oldState;

                    updateThemeRequired = true;
                }
            }
        }


        private void Coverage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a coordinate system change needs the transformation rebuilt; other property
            // changes are ignored here.
            if (Equals(e.PropertyName, TypeUtils.GetMemberName<ICoverage>(x => x.CoordinateSystem)))
            {
                UpdateCoordinateTransformation();
            }
        }

        protected override UnstructuredGrid GetGrid()
        {
            return coverage != null ? coverage.Grid : null;
        }

        public override bool ReadOnly
        {
            get
            {
                // The layer is read-only when there is no coverage or the coverage is not
                // editable.
                return (coverage == null) || (!coverage.IsEditable);
            }
        }

        /// <summary>
        /// Reports the range last computed by UpdateTheme; both values stay zero until a theme has
        /// been built or rescaled.
        /// </summary>
        public IComparable MinValue { get { return min; } }
        public IComparable MaxValue {get { return max; } }
        
        /// <summary>
        /// Uses the range of the first component; a missing minimum or maximum becomes 0, so a
        /// range of 0 to 0 can result.
        /// </summary>
        protected virtual void GetMinMax(out double pMin, out double pMax)
        {
            var variable = Coverage.Components[0];
            pMax = variable.MaxValue != null ? Convert.ToDouble(variable.MaxValue) : default(double);
            pMin = variable.MinValue != null ? Convert.ToDouble(variable.MinValue) : default(double);
        }

        private void CoverageValuesChanged(object sender, FunctionValuesChangingEventArgs e)
        {
            // Only raises the flags; the rescale itself runs at the next read of Theme.
            updateThemeRequired = true;
            RenderRequired = true;
        }

        private double min;
        private double max;

        private void UpdateTheme()
        {
            if (Theme == null)
            {
                // With no vertices no theme is built, and because the flag is already cleared,
                // none is built until the coverage changes again.
                if (!coverage.Grid.Vertices.Any()) return;

                AutoUpdateThemeOnDataSourceChanged = true;

                GetMinMax(out min, out max);

                var style = new VectorStyle
                                {
                                    GeometryType = GetGeometryType()
                                };

                // Gradient over min..max on the attribute named value, using the rainbow blend;
                // the other arguments are fixed settings passed to the factory.
                var gradientTheme = ThemeFactory.CreateGradientTheme(
                    "value", 
                    style, 
                    ColorBlend.Rainbow5,
                    min, max,  
                    1,
                    1,
                    false, 
                    true, 
                    12);

                // The theme takes its no-data values from the last component.
                gradientTheme.NoDataValues = coverage.Components.Last().NoDataValues;
                Theme = gradientTheme;
            }
            else if (Theme is GradientTheme)
            {
                // An existing gradient theme keeps its settings but is rescaled; for example,
                // values now spanning -2..5 move the gradient ends to -2 and 5.
                var theme = this.theme as GradientTheme;
                if (theme != null)
                {
                    theme.NoDataValues = coverage.Components.Last().NoDataValues;
                    
                    GetMinMax(out min, out max);
                    theme.ScaleTo(min, max);
                }
            }
        }


        #endregion

        /// <summary>
        /// componentId selects the component to read; the vector layers read x as 0 and y as 1.
        /// </summary>
        protected virtual IList<double> GetCurrentValues(int componentId = 0)
        {
            IMultiDimensionalArray values;
            if (coverage.IsTimeDependent)
            {
                // When no start time is selected, the first time step is used; with no time steps
                // at all, FirstOrDefault yields DateTime.MinValue.
                var timeValueToUse = TimeSelectionStart.HasValue
                                  ? TimeSelectionStart.Value 
                                  : coverage.Time.Values.FirstOrDefault();
                var timeFilter = new VariableValueFilter<DateTime>(coverage.Time, timeValueToUse);
                values = this.Coverage.Components[componentId].GetValues(timeFilter);
            }
            else
            {
                values = this.Coverage.Components[componentId].GetValues();
            }

            // Double values are cast directly; other types are converted, and values that are not
            // IConvertible are dropped, which can shorten the list.
            if (coverage.Components[componentId].ValueType == typeof(Double))
                return values.Cast<double>().ToArray();
            else
                return values.OfType<IConvertible>().Select(v => Convert.ToDouble(v)).ToArray();
        }

        public override object Clone()
        {
            // Reassigning the coverage on the clone hooks the clone's own handlers and flags a
            // fresh theme.
            var clone = (UnstructuredGridCoverageBaseLayer) base.Clone();

            // trigger auto-theme defaults
            clone.Coverage = Coverage;

            return clone;
        }

        public override ITheme Theme
        {
            get
            {
                // The flag is cleared before UpdateTheme runs, because UpdateTheme reads Theme
                // itself and would otherwise re-enter this block.
                if (updateThemeRequired && coverage != null)
                {
                    updateThemeRequired = false;

                    // Once on, optimization stays on; it is switched on here for grids with more
                    // than 200000 vertices.
                    if (!OptimizeRendering)
                    {
                        // GetGrid does not return null here, as a coverage is set.
                        OptimizeRendering = GetGrid().Vertices.Count > 200000;
                    }

                    UpdateTheme();
                }

                return base.Theme;
            }
            set
            {
                base.Theme = value;
            }
        }

        #region ILayer Members

        public virtual DateTime? TimeSelectionStart { get; protected set; }
        public virtual DateTime? TimeSelectionEnd { get; protected set; }
        public virtual TimeNavigatableLabelFormatProvider CustomDateTimeFormatProvider { get { return null; } }
        
        /// <summary>
        /// Stores the selection, notifies listeners and requests a redraw; GetCurrentValues uses
        /// only the start of the selection.
        /// </summary>
        public virtual void SetCurrentTimeSelection(DateTime? start, DateTime? end)
        {
            TimeSelectionStart = start;
            TimeSelectionEnd = end;

            if (CurrentTimeSelectionChanged != null)
            {
                CurrentTimeSelectionChanged();
            }

            RenderRequired = true;
        }

        public virtual event Action CurrentTimeSelectionChanged;

        public virtual IEnumerable<DateTime> Times
        {
            get
            {
                // A coverage without a time variable yields no times.
                return coverage.Time != null ? coverage.Time.Values : new DateTime[] {};
            }
        }

        public virtual event Action TimesChanged;

        public virtual TimeSelectionMode SelectionMode
        {
            get { return TimeSelectionMode.Closest; }
        }

        public virtual SnappingMode SnappingMode
        {
            get { return SnappingMode.Closest;}
        }

        public override void Dispose(bool disposeDataSource)
        {
            // Clearing Coverage unhooks the event handlers before the base disposes.
            Coverage = null;
            base.Dispose(disposeDataSource);
        }

        #endregion
    }
}
