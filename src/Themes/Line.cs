using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;

namespace PelteMex.Themes
{
	/// <summary>
	/// Defines the common behavior of all line theme classes.
	/// </summary>
	public abstract class ThemeLineClass : ThemeClass
	{
		/// <summary>
		/// Creates an instance of the ThemedLineClass class.
		/// </summary>
		/// <param name="theme">The theme that this theme class is a member of.</param>
		/// <param name="objectType">The object type associated with this theme.</param>
		protected ThemeLineClass(Theme theme, Type objectType) :
			base(theme, objectType, "Line") { }
	}

	/// <summary>
	/// Defines the common behavior of all ThemedLine objects.
	/// </summary>
	public abstract class ThemedLine : ThemeSubClass
	{
		/// <summary>
		/// Creates an instance of the ThemedLine class.
		/// </summary>
		/// <param name="themeClass">The theme class that this instance is a
		/// member.</param>
		/// <param name="name">The name of the properties in the theme file that
		/// are associated with this instance.</param>
		/// <param name="id">The Windows visual theme specification properties
		/// that are associated with this instance.</param>
		protected ThemedLine(ThemeClass themeClass, string name, ThemeSubClassId id) :
			base(themeClass, name, id) { }

		/// <summary>
		/// Draws a Line with the specified properties in the specified context.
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
			// The rectangle is treated as a line from its top-left to its bottom-right corner, so
			// a zero height gives a horizontal line and a zero width a vertical one.
			Point p1 = new Point(rect.Left, rect.Top);
			Point p2 = new Point(rect.Right, rect.Bottom);
			DrawLine(dc, p1, p2, props, state);
		}

		/// <summary>
		/// Draws a Line with the specified properties from two specified points
		/// in the specified context.
		/// </summary>
		/// <param name="dc">A context to draw into.</param>
		/// <param name="p1">The first point of the line.</param>
		/// <param name="p2">The second point of the line.</param>
		/// <param name="props">The properties used to draws the item.</param>
		/// <param name="state">How the item is to be drawn (Normal, Pressed,
		/// etc.).</param>
		public override void DrawLine(AtomDC dc, Point p1, Point p2,
			ThemeProp props, ControlState state)
		{
			// Get the line properties
			int width = _prop.GetBorderWidth(props);
			// The pen colour is adjusted for the control state, so a disabled line may be drawn
			// differently from a normal one.
			Pen pen = ThemeHelper.CreatePen(
				ThemeHelper.StateColor(_prop.GetBorderColor(props), state),
				width, _prop.GetBorderStyle(props));

			// Determine how much of a line's thickness shifts on either side of the point
			int lineShiftBefore = width / 2;
			// An odd width puts the extra pixel after the point; for example, width 3 gives 1
			// before and 2 after.
			int lineShiftAfter = width - lineShiftBefore;

			// Preserve the smoothing mode, save for later
			SmoothingMode sm = dc.Graphics.SmoothingMode;

			// Enable anti-aliasing for a thick line so that a sharp line appears unpixelated. 
			if (width > 1)
			{
				// Smoothing is changed only for lines thicker than one pixel, so it is restored
				// only in that case.
				dc.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			}

			// GDI+ thinks of lines in terms of midpoints, so compensate by trimming each
			// end of the line by a number of pixels that represents how much the line shifts.
			// Also, turn the line orthagonal to compensate for rendering imperfections.
			if (p1.X != p2.X) // Horizontal
			{
				// Each end is pulled inward whatever the drawing direction, so the pen's thickness
				// stays inside the original endpoints.
				if (p1.X < p2.X)
				{
					p1.X += lineShiftBefore;
					p2.X -= lineShiftAfter;
				}
				else
				{
					p1.X -= lineShiftAfter;
					p2.X += lineShiftBefore;
				}
			}

			// A diagonal line is trimmed on both axes.
			if (p1.Y != p2.Y) // Vertical
			{
				if (p1.Y < p2.Y)
				{
					p1.Y += lineShiftBefore;
					p2.Y -= lineShiftAfter;
				}
				else
				{
					p1.Y -= lineShiftAfter;
					p2.Y += lineShiftBefore;
				}
			}

			// Draw the line
			dc.Graphics.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);

			// Restore the smoothing mode
			if (width > 1)
			{
				// This restores the caller's smoothing mode.
				dc.Graphics.SmoothingMode = sm;
			}
		}
	}
}
