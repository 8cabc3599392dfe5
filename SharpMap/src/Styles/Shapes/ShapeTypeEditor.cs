/*
 * Edits a shape-type property through a drop-down. EditValue copies the current shape's appearance
 * onto the drop-down editor's shape, shows the editor, and returns the ShapeType chosen there. It
 * falls back to the base editor when the context, provider or editor service is missing.
 * GetEditStyle asks for drop-down style whenever a context exists.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SharpMap.Addin;
using SharpMap.Rendering;

namespace SharpMap.Styles.Shapes
{
    public class ShapeTypeEditor : UITypeEditor
    {
        
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Both checks are evaluated, since & does not short-circuit, and editing proceeds only
            // when both are non-null.
            if ((context != null) & (provider != null))
            {
				IWindowsFormsEditorService theEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (theEditorService != null)
				{
					Shape theShape;
					var ShapeEd = new DropdownShapeEditor(theEditorService);
					
					//if context.instance isn't a shape, then is probably MapLayer -so grab the value
					if (context.Instance.GetType() == typeof(Shape))
					{
						theShape = (Shape)context.Instance;
					}
					else
					{
						// The value is cast to Shape.eShape, so it must hold that enum; the other
						// appearance properties keep a new Shape's values.
						theShape = new Shape
						               {
						               	ShapeType = (Shape.eShape) value
						               };
					}
					ShapeEd.TheShape.ShapeType = theShape.ShapeType;
					ShapeEd.TheShape.FillType = theShape.FillType;
					ShapeEd.TheShape.FillTypeLinear = theShape.FillTypeLinear;
					ShapeEd.TheShape.ColorFillSolid = theShape.ColorFillSolid;
					ShapeEd.TheShape.BorderWidth = theShape.BorderWidth;
					ShapeEd.TheShape.BorderColor = theShape.BorderColor;
					ShapeEd.TheShape.BorderStyle = theShape.BorderStyle;
					ShapeEd.TheShape.RadiusInner = theShape.RadiusInner;
					// A new cFocalPoints is built from the source's center point and scales rather
					// than assigning the source's object.
					ShapeEd.TheShape.FocalPoints = new cFocalPoints(theShape.FocalPoints.CenterPoint,
					                                                theShape.FocalPoints.FocusScales);
					ShapeEd.TheShape.ColorFillBlend = theShape.ColorFillBlend;
					ShapeEd.TheShape.Corners = theShape.Corners;

					// DropDownControl blocks until the drop-down closes, so the next line reads
					// the user's final choice.
					theEditorService.DropDownControl(ShapeEd);
					
					return ShapeEd.TheShape.ShapeType;
				}
            }

            return base.EditValue(context, provider, value);
        }
        
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
			if (context != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
                        
        }
    }
}
