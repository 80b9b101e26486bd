/*
 * Paints a push button in one of four states, using the visual-style renderer when visual styles
 * are active and ControlPaint otherwise. It also converts between client and window rectangles
 * using the system 3D border size.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemedButton : ThemeSubClass
	{
		protected ThemedButton(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id)
		{
		}

		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
		{
			if (Application.RenderWithVisualStyles)
			{
				VisualStyleElement visualStyleElement;
				// Disabled, Pressed and Focused each pick their own element, with Focused shown as
				// Hot; any other state draws Normal.
				if (state == ControlState.Disabled)
				{
					visualStyleElement = VisualStyleElement.Button.PushButton.Disabled;
				}
				else if (state == ControlState.Pressed)
				{
					visualStyleElement = VisualStyleElement.Button.PushButton.Pressed;
				}
				else if (state == ControlState.Focused)
				{
					visualStyleElement = VisualStyleElement.Button.PushButton.Hot;
				}
				else
				{
					visualStyleElement = VisualStyleElement.Button.PushButton.Normal;
				}
				VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
				visualStyleRenderer.DrawBackground(dc.Graphics, rect);
				return;
			}
			// Classic drawing has no hot look, so Focused falls through to Normal along with every
			// state other than Disabled and Pressed.
			ButtonState state2;
			if (state == ControlState.Disabled)
			{
				state2 = ButtonState.Inactive;
			}
			else
			{
				state2 = ((state == ControlState.Pressed) ? ButtonState.Pushed : ButtonState.Normal);
			}
			ControlPaint.DrawButton(dc.Graphics, rect, state2);
		}

		/// <summary>
		/// Client shrinks the rect by the 3D border size and Window grows it by the same amount;
		/// other types return it unchanged.
		/// </summary>
		public Rectangle GetDefaultRect(ThemeRect rectType, Rectangle rect)
		{
			if (rectType == ThemeRect.Client)
			{
				return ThemeHelper.InsetRect(rect, SystemInformation.Border3DSize);
			}
			if (rectType == ThemeRect.Window)
			{
				// Negating the border size turns the inset into an outset, so Window and Client
				// undo each other for the same rect.
				Size border3DSize = SystemInformation.Border3DSize;
				border3DSize.Width *= -1;
				border3DSize.Height *= -1;
				return ThemeHelper.InsetRect(rect, border3DSize);
			}
			return rect;
		}
	}
}
