/*
 * Draws a combo box as two parts, a bordered background and a drop-down button, each with a
 * visual-style path and a classic ControlPaint path. The constructor fills _partList in Part order
 * and substitutes ThemeDefaultPart when CreatePart yields null, so index 0 is always the
 * background and index 1 the button. Draw relies on that order.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemedComboBox : ThemeSubClass
	{
		/// <summary>
		/// Override this to swap in custom parts. Values outside the enum get null, which AddPart
		/// replaces with a default part.
		/// </summary>
		protected virtual ThemePart CreatePart(ThemedComboBox.Part part)
		{
			if (part == ThemedComboBox.Part.ComboBackground)
			{
				return new ThemedComboBox.ComboBackgroundPart(this);
			}
			if (part != ThemedComboBox.Part.ComboButton)
			{
				return null;
			}
			return new ThemedComboBox.ComboButtonPart(this);
		}

		protected ThemedComboBox(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id)
		{
			this.AddPart(ThemedComboBox.Part.ComboBackground);
			this.AddPart(ThemedComboBox.Part.ComboButton);
		}

		private void AddPart(ThemedComboBox.Part part)
		{
			ThemePart themePart = this.CreatePart(part);
			this._partList.Add((themePart == null) ? new ThemeDefaultPart(this) : themePart);
		}

		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
		{
			// Only the button part at index 1 is drawn; this method never draws the background
			// part.
			this._partList[1].Draw(dc, rect, state);
		}

		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
		{
			if (rectType == ThemeRect.Client)
			{
				// The Client rect is inset by 1 on all four sides; all other rect types pass
				// through unchanged.
				int i = 1;
				return ThemeHelper.InsetRect(rect, i, i, i, i);
			}
			return rect;
		}

		public enum Part
		{
			ComboBackground,
			ComboButton
		}

		protected class ComboBackgroundPart : ThemePart
		{
			public ComboBackgroundPart(ThemeSubClass subClass) : base(subClass, "ComboBackground")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// Fills with the window colour first, then outlines with the theme's combo border
				// colour, or with ControlDarkDark when visual styles are off.
				dc.Graphics.FillRectangle(SystemBrushes.Window, rect);
				Color color;
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(VisualStyleElement.ComboBox.DropDownButton.Normal);
					color = visualStyleRenderer.GetColor(ColorProperty.BorderColor);
				}
				else
				{
					color = SystemColors.ControlDarkDark;
				}
				Pen pen = new Pen(color);
				ThemeHelper.DrawBorder(dc.Graphics, rect, pen);
				// The pen is created on each call and disposed here once the border is drawn.
				pen.Dispose();
			}
		}

		protected class ComboButtonPart : ThemePart
		{
			public ComboButtonPart(ThemeSubClass subClass) : base(subClass, "ComboButton")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					// Starts as Normal so that any state not listed below still draws a valid
					// element.
					VisualStyleElement visualStyleElement = VisualStyleElement.ComboBox.DropDownButton.Normal;
					if (state == ControlState.Pressed)
					{
						visualStyleElement = VisualStyleElement.ComboBox.DropDownButton.Pressed;
					}
					else if (state == ControlState.Default)
					{
						visualStyleElement = VisualStyleElement.ComboBox.DropDownButton.Normal;
					}
					else if (state == ControlState.Focused)
					{
						visualStyleElement = VisualStyleElement.ComboBox.DropDownButton.Hot;
					}
					else if (state == ControlState.Disabled)
					{
						visualStyleElement = VisualStyleElement.ComboBox.DropDownButton.Disabled;
					}
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
					visualStyleRenderer.DrawBackground(dc.Graphics, rect);
					return;
				}
				// ControlPaint has no hot style, so Focused and Default both draw Normal; only
				// Pressed and Disabled change the look.
				ButtonState state2 = ButtonState.Normal;
				if (state == ControlState.Pressed)
				{
					state2 = ButtonState.Pushed;
				}
				else if (state == ControlState.Default)
				{
					state2 = ButtonState.Normal;
				}
				else if (state == ControlState.Focused)
				{
					state2 = ButtonState.Normal;
				}
				else if (state == ControlState.Disabled)
				{
					state2 = ButtonState.Inactive;
				}
				ControlPaint.DrawComboButton(dc.Graphics, rect, state2);
			}
		}
	}
}
