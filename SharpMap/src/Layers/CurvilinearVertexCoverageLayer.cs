/*
 * Draws the values of a curvilinear coverage at its grid points, using a vertex renderer set to
 * point mode that callers can switch through RenderMode. On each render it reads the values of the
 * first component, taking the selected time step, or the first one, when the coverage is time
 * dependent, and turns them into doubles. It then keeps only the values at positions where both X
 * and Y are numbers and passes them to the base class for drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObraZo.Functions;
using ObraZo.Functions.Filters;
using ObraZo.Utils.ComponentModel;
using GeoAPI.Extensions.Coverages;
using SharpMap.Rendering;

namespace SharpMap.Layers
{
    /// <summary>
    /// Renders curvilinear grid with paletted values
    /// </summary>
    public class CurvilinearVertexCoverageLayer : CurvilinearCoverageBaseLayer
    {
        private readonly GridVertexRenderer gridVertexRenderer;

        public CurvilinearVertexCoverageLayer()
            : base()
        {
            gridVertexRenderer = new GridVertexRenderer();
            gridVertexRenderer.RenderModeVertex = RenderModeVertex.Point;
        }

        /// <summary>
        /// the render mode of the gridLayer
        /// </summary>
        [PropertyGrid]
        public RenderModeVertex RenderMode
        {
            get
            {
                return gridVertexRenderer.RenderModeVertex;
            }
            set
            {
                gridVertexRenderer.RenderModeVertex = value;
                // Changing the mode flags the layer for a redraw so that the new mode shows up.
                RenderRequired = true;
            }
        }

        protected override void OnRenderCore(Graphics g)
        {
            //we need the full x,y and value lists so need to picking using g.ClipBounds possible (needs improving)
            var xCoords = Coverage.X.Values.ToList();
            var yCoords = Coverage.Y.Values.ToList();
           //get right component
            var values = GetCurrentValues(); //ok
            var filteredValues = new List<double>();
            var enumerator = values.GetEnumerator();
            for (int i = 0; i < xCoords.Count; i++)
            {
                // The value enumerator moves once for each coordinate, skipped ones included, so
                // values stay paired with their position; with X [1, NaN, 3] and values [a, b, c]
                // the result is [a, c].
                enumerator.MoveNext();
                if (!double.IsNaN(xCoords[i]) && !double.IsNaN(yCoords[i]))
                {
                    filteredValues.Add(enumerator.Current);
                }
            }

            RenderValues(gridVertexRenderer.CoverageRenderer, filteredValues.ToArray());
        }

        private IEnumerable<double> GetCurrentValues(int componentId = 0)
        {
            IMultiDimensionalArray values;
            if (!Coverage.IsTimeDependent)
            {
                values = Coverage.Components[componentId].GetValues();
            }
            else
            {
                //select snapshot matching time or select first snapshot (should match model time)
                DateTime time = TimeSelectionStart ?? Coverage.Time.Values.FirstOrDefault();
                // With no selected start time the first time value is used; an empty time axis
                // gives the default DateTime.
                values = Coverage.Components[componentId].GetValues(new VariableValueFilter<DateTime>(Coverage.Time, time));
            }

            if (Coverage.Components[componentId].ValueType == typeof(double))
            {
                return values.Cast<double>();
            }
            else
            {
                // Non-double component values are turned into doubles through IConvertible; items
                // that do not implement it are dropped.
                return from item in values.OfType<IConvertible>()
                       select Convert.ToDouble(item);
            }
        }
    }
}
