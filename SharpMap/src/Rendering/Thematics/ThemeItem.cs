/*
 * Theme entries that pair a text label with a style and show a legend bitmap read from that style;
 * subclasses supply cloning, ordering and the range text.
 */
using System.Drawing;
using ObraZo.Utils.Aop;
using SharpMap.Api;
using SharpMap.Styles;

namespace SharpMap.Rendering.Thematics
{
    [Entity(FireOnCollectionChangeActions = FireOnCollectionChangeActions.Replace | FireOnCollectionChangeActions.Add |
                                            FireOnCollectionChangeActions.Remove | FireOnCollectionChangeActions.Clear)]
    public abstract class ThemeItem : IThemeItem
    {
        protected string label;

        protected IStyle style;
        
        public virtual string Label
        {
            get { return label; }
            set { label = value; }
        }

        public virtual Bitmap Symbol
        {
            get
            {
                // Only a VectorStyle yields a bitmap; any other style type, or a null style, makes
                // the getter return null.
                var vectorStyle = style as VectorStyle;
                if (vectorStyle != null)
                {
                    // Point and multipoint geometries show the style's own symbol, while every
                    // other geometry type, including a null GeometryType, falls through to the
                    // legend symbol.
                    if (vectorStyle.GeometryType == typeof(GeoAPI.Geometries.IPoint) ||
                        vectorStyle.GeometryType == typeof(GeoAPI.Geometries.IMultiPoint))
                    {
                        return vectorStyle.Symbol;
                    }
                    else
                    {
                        return vectorStyle.LegendSymbol;
                    }
                }
                return null;
            }
            set { } //symbols are derived from the style
        }

        public virtual IStyle Style
        {
            get { return style; }
            // Replacing the style also changes what Symbol returns, because the bitmap is looked
            // up from the current style on every get.
            set { style = value; }
        }

        protected ThemeItem()
        {
        }

        public abstract object Clone();

        public abstract int CompareTo(object obj);

        public abstract string Range { get; }
    }
}
