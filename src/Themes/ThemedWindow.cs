/*
 * Paints a window frame as a single Frame part: a caption band at most 35 pixels tall, then left,
 * right and bottom borders and a window-coloured client fill below it. With visual styles it uses
 * the Window caption and frame elements; otherwise it builds a raised 3D frame with a gradient
 * caption and a sunken client area. A Disabled state picks the inactive caption look, and every
 * other state the active one.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemedWindow : ThemeSubClass
	{
		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
		{
			// Index 0 is the Frame part added by the constructor, the only entry in _partList.
			this.DrawPart(dc, 0, rect, props, state);
		}

		protected virtual ThemePart CreatePart(ThemedWindow.Part part)
		{
			// The base ignores part and always returns a FramePart, so the null fallback in
			// AddPart only matters for overrides.
			return new ThemedWindow.FramePart(this);
		}

		protected ThemedWindow(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id)
		{
			this.AddPart(ThemedWindow.Part.Frame);
		}

		private void AddPart(ThemedWindow.Part part)
		{
			ThemePart themePart = this.CreatePart(part);
			this._partList.Add((themePart == null) ? new ThemeDefaultPart(this) : themePart);
		}

		public enum Part
		{
			Frame
		}

		protected class FramePart : ThemePart
		{
			public FramePart(ThemeSubClass subClass) : base(subClass, "Frame")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The caption height is 35 pixels, cut to rect.Height for short rects so the band
				// never extends past the rect.
				int num = 35;
				Size frameBorderSize = SystemInformation.FrameBorderSize;
				if (num > rect.Height)
				{
					num = rect.Height;
				}
				Rectangle bounds = rect;
				bounds.Height = num;
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement visualStyleElement;
					if (state == ControlState.Disabled)
					{
						visualStyleElement = VisualStyleElement.Window.Caption.Inactive;
					}
					else
					{
						visualStyleElement = VisualStyleElement.Window.Caption.Active;
					}
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
					visualStyleRenderer.DrawBackground(dc.Graphics, bounds);
					// rect is a copy of the caller's value, so shrinking it to the area under the
					// caption only affects this method. For example, a rect at 0,0 sized 200x100
					// with a 4x4 frame border gives a caption at 0,0 sized 200x35, a left strip at
					// 0,35 sized 4x65, a right strip at 196,35 sized 4x65, a bottom strip at 0,96
					// sized 200x4 and a client fill at 4,35 sized 192x61.
					if (rect.Height > num)
					{
						rect.Height -= num;
						rect.Y += num;
						if (state == ControlState.Disabled)
						{
							visualStyleElement = VisualStyleElement.Window.FrameLeft.Inactive;
						}
						else
						{
							visualStyleElement = VisualStyleElement.Window.FrameLeft.Active;
						}
						visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
						visualStyleRenderer.DrawBackground(dc.Graphics, new Rectangle(rect.X, rect.Y, frameBorderSize.Width, rect.Height));
						if (state == ControlState.Disabled)
						{
							visualStyleElement = VisualStyleElement.Window.FrameRight.Inactive;
						}
						else
						{
							visualStyleElement = VisualStyleElement.Window.FrameRight.Active;
						}
						visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
						visualStyleRenderer.DrawBackground(dc.Graphics, new Rectangle(rect.Right - frameBorderSize.Width, rect.Y, frameBorderSize.Width, rect.Height));
						if (state == ControlState.Disabled)
						{
							visualStyleElement = VisualStyleElement.Window.FrameBottom.Inactive;
						}
						else
						{
							visualStyleElement = VisualStyleElement.Window.FrameBottom.Active;
						}
						visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
						visualStyleRenderer.DrawBackground(dc.Graphics, new Rectangle(rect.X, rect.Bottom - frameBorderSize.Height, rect.Width, frameBorderSize.Height));
						// The client fill is skipped when the rect is too narrow for both side
						// borders or no taller than the bottom border.
						if (rect.Width > frameBorderSize.Width * 2 && rect.Height > frameBorderSize.Height)
						{
							rect.X += frameBorderSize.Width;
							rect.Width -= frameBorderSize.Width * 2;
							rect.Height -= frameBorderSize.Height;
							dc.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), rect);
							return;
						}
					}
				}
				else
				{
					// Classic path: a raised 3D border around the whole rect, an ActiveBorder fill
					// just inside it, then the caption band inset by the frame border on the left,
					// right and top.
					Size border3DSize = SystemInformation.Border3DSize;
					ControlPaint.DrawBorder3D(dc.Graphics, rect, Border3DStyle.Raised);
					Rectangle rectangle = new Rectangle(rect.X + border3DSize.Width, rect.Y + border3DSize.Height, rect.Width - border3DSize.Width * 2, rect.Height - border3DSize.Height * 2);
					dc.Graphics.FillRectangle(new SolidBrush(SystemColors.ActiveBorder), rectangle);
					rectangle = new Rectangle(rect.X + frameBorderSize.Width, rect.Y + frameBorderSize.Height, rect.Width - frameBorderSize.Width * 2, num - frameBorderSize.Height);
					Rectangle rect2 = rectangle;
					// The gradient's rect is one pixel wider on each side than the filled caption,
					// so the fill lies wholly inside the gradient bounds.
					rect2.X--;
					rect2.Width += 2;
					LinearGradientBrush brush = new LinearGradientBrush(rect2, (state == ControlState.Disabled) ? SystemColors.InactiveCaption : SystemColors.ActiveCaption, (state == ControlState.Disabled) ? SystemColors.GradientInactiveCaption : SystemColors.GradientActiveCaption, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
					dc.Graphics.FillRectangle(brush, rectangle);
					if (rect.Height > num)
					{
						// The client area starts under the caption and stops one frame border
						// above the bottom. With a 200x100 rect, a 4x4 frame border and a 2x2 3D
						// border, it sits at 4,35 sized 192x61, and the window fill inside the
						// sunken edge is 6,37 sized 188x57.
						rectangle = new Rectangle(rect.X + frameBorderSize.Width, rect.Y + num, rect.Width - frameBorderSize.Width * 2, rect.Height - (num + frameBorderSize.Height));
						ControlPaint.DrawBorder3D(dc.Graphics, rectangle, Border3DStyle.Sunken);
						if (rectangle.Width > border3DSize.Width * 2 && rectangle.Height > border3DSize.Height)
						{
							rectangle.X += border3DSize.Width;
							rectangle.Y += border3DSize.Width;
							rectangle.Width -= border3DSize.Width * 2;
							rectangle.Height -= border3DSize.Height * 2;
							dc.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), rectangle);
						}
					}
				}
			}
		}
	}
}
