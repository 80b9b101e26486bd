using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.Themes
{
	/// <summary>
	/// Defines the common behavior of all ThemedEdit objects.
	/// </summary>
	public abstract class ThemedEdit : ThemeSubClass
	{
		/// <summary>
		/// Creates an instance of the ThemedEdit class.
		/// </summary>
		/// <param name="themeClass">The theme class that this instance is a
		/// member.</param>
		/// <param name="name">The name of the properties in the theme file that
		/// are associated with this instance.</param>
		/// <param name="id">The Windows visual theme specification properties
		/// that are associated with this instance.</param>
		protected ThemedEdit(ThemeClass themeClass, string name, ThemeSubClassId id) :
			base(themeClass, name, id) { }
	
		#region IThemeSubClass Members

		/// <summary>
		/// Draws a Edit with the specified properties in the specified context.
		/// </summary>
		/// <param name="dc">A context to draw into.</param>
		/// <param name="rect">A rectangle that defines the size and location of
		/// the itemto draw.</param>
		/// <param name="props">The properties used to draws the item.</param>
		/// <param name="state">How the item is to be drawn (Normal, Pressed,
		/// etc.).</param>
		public override void Draw(AtomDC dc, Rectangle rect,
			ThemeProp props, ControlState state)
		{
			// The visual style renderer is used only when the application and the operating system
			// both allow themed drawing; otherwise the border is drawn by hand below.
			if (Application.RenderWithVisualStyles)
			{
				VisualStyleElement vse;
				// Only the Disabled state changes the look; every other state, including pressed
				// or hot, is drawn as a normal text box.
				if (state == ControlState.Disabled)
				{
					vse = VisualStyleElement.TextBox.TextEdit.Disabled;
				}
				else
				{
					vse = VisualStyleElement.TextBox.TextEdit.Normal;
				}

				// Use the visual style renderer
				VisualStyleRenderer vsr = new VisualStyleRenderer(vse);
				vsr.DrawBackground(dc.Graphics, rect);
			}
			else
			{
				// Simulate visual style
				ControlPaint.DrawBorder3D(dc.Graphics, rect, Border3DStyle.Sunken);
				// Shrinking by two on each side keeps the fill inside the sunken border drawn just
				// above, which is two pixels thick.
				rect.Inflate(-2, -2);
				dc.Graphics.FillRectangle((state == ControlState.Disabled) ?
					SystemBrushes.ControlLight : SystemBrushes.Window, rect);
			}
		}

		/// <summary>
		/// Returns a specified editbox metric in an Edit Edit.
		/// </summary>
		/// <param name="rectType">The metric to return.</param>
		/// <param name="rect">The client area of a Edit. This parameter affects
		/// the return value</param>
		/// <param name="props">The properties that describe the editbox.</param>
		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
		{
			if (rectType == ThemeRect.Client)
			{
				// Same two-pixel inset as the fallback border, so the text area sits inside the
				// frame in both drawing paths.
				return ThemeHelper.InsetRect(rect, 2, 2, 2, 2);
			}

			// Any other rectangle type is returned unchanged.
			return rect;
		}
		#endregion
	}
}
