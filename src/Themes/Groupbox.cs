using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.Themes
{
	/// <summary>
	/// Defines the common behavior of all groupbox theme classes.
	/// </summary>
	public abstract class ThemeGroupboxClass : ThemeClass
	{
		/// <summary>
		/// Creates an instance of the ThemedGroup class.
		/// </summary>
		/// <param name="theme">The theme that this theme class is a member of.</param>
		/// <param name="objectType">The object type associated with this theme.</param>
		protected ThemeGroupboxClass(Theme theme, Type objectType) :
			base(theme, objectType, "GroupBox") { }
	}

	/// <summary>
	/// Defines the common behavior of all ThemedGroupbox objects.
	/// </summary>
	public abstract class ThemedGroupbox : ThemeSubClass
	{
		/// <summary>
		/// Creates an instance of the ThemedGroupBox class.
		/// </summary>
		/// <param name="themeClass">The theme class that this instance is a
		/// member.</param>
		/// <param name="name">The name of the properties in the theme file that
		/// are associated with this instance.</param>
		/// <param name="id">The Windows visual theme specification properties
		/// that are associated with this instance.</param>
		protected ThemedGroupbox(ThemeClass themeClass, string name, ThemeSubClassId id) :
			base(themeClass, name, id) { }

		/// <summary>
		/// Returns if the group box contains no label.
		/// </summary>
		protected virtual bool IsHeadless
		{
			// Derived classes return true for a box without a caption, so no space is reserved for
			// a label.
			get { return false; }
		}

		#region IThemeSubClass Members

		/// <summary>
		/// Draws a GroupBox with the specified properties in the specified context.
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
			// The frame starts halfway down the caption line so the caption text appears centred
			// on the top edge.
			if (!IsHeadless)
			{
				// For example, a dialog font 14 pixels high moves the top edge down 7 pixels and
				// shortens the box by 7.
				int halfLabel = SystemFonts.DialogFont.Height / 2;
				rect.Y += halfLabel;
				rect.Height -= halfLabel;
			}

			// The frame is drawn before any caption; DrawText draws the caption separately and
			// does not draw borders.
			if (Application.RenderWithVisualStyles)
			{
				VisualStyleElement vse;
				if (state == ControlState.Disabled)
				{
					vse = VisualStyleElement.Button.GroupBox.Disabled;
				}
				else
				{
					vse = VisualStyleElement.Button.GroupBox.Normal;
				}

				// Use the visual style renderer
				VisualStyleRenderer vsr = new VisualStyleRenderer(vse);
				vsr.DrawBackground(dc.Graphics, rect);
			}
			else
			{
				// Simulate visual style
				ControlPaint.DrawBorder3D(dc.Graphics, rect, Border3DStyle.Etched);
			}
		}

		/// <summary>
		/// Draws text (but not borders) for a GroupBox with the specified
		/// properties in the specified context.
		/// </summary>
		/// <param name="dc">A context to draw into.</param>
		/// <param name="rect">A rectangle that defines the size and location of
		/// the itemto draw.</param>
		/// <param name="props">The properties used to draws the item.</param>
		/// <param name="state">How the item is to be drawn (Normal, Pressed,
		/// etc.).</param>
		/// <param name="text">The text to draw.</param>
		public override void DrawText(AtomDC dc, Rectangle rect,
			ThemeProp props, ControlState state, string text)
		{
			// A new font is created for each call and disposed at the end, so the caller never
			// holds a reference to it.
			Font fontLabel = SystemFontManager.GetFont(
				SystemFonts.DialogFont.FontFamily.Name,
				SystemFonts.DialogFont.Size, SystemFonts.DialogFont.Style);

			// The caption is indented by one font height from the left, and the width loses twice
			// that, so the right side keeps the same margin.
			int indent = fontLabel.Height;
			rect.X += indent;
			rect.Width -= indent * 2;

			// NoPrefix shows ampersands literally, and EndEllipsis trims a caption too long for
			// the narrowed rectangle.
			TextRenderer.DrawText(dc.Graphics, text, fontLabel, rect,
				SystemColors.ControlText, TextFormatFlags.NoPrefix |
				TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);

			// The font is not disposed if drawing throws, since there is no try/finally.
			fontLabel.Dispose();
		}
		#endregion
	}
}
