/*
 * Provides the flat theme's group box styles as two subclasses registered on this class: a default
 * style that paints a body shape with a title band over its top, and a hidden style whose drawing
 * methods do nothing. The default style takes its body and title properties from the theme at
 * construction, so the theme passed in must be a FlatTheme or the casts throw. Draw, DrawPreview
 * and GetRect all compute the title height as font size times _margin over 2, so the client area
 * laid out by GetRect starts just below the painted title band.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	/// <summary>
	/// Class representing the Default GroupBox.
	/// </summary>
	public class FlatGroupboxClass : ThemeGroupboxClass
	{
		#region constructors
		public FlatGroupboxClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new DfltGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
			AddSubClass(new HiddenGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0)));
		}

		#endregion

		#region overridden classes
		private class DfltGroupbox : ThemedGroupbox
		{
			ThemeProp _titleProp;
			const int _margin = 5;

			public DfltGroupbox(ThemeClass themeClass, ThemeSubClassId id) :
				base(themeClass, "Default Group Box", id)
			{
				_prop = ((FlatTheme)_theme).GroupboxBodyProps;
				_titleProp = ((FlatTheme)_theme).GroupboxProps;
			}

			private void Draw (AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, int txtSize, int borderWidth, int borderRadius)
			{
				// Integer math: a 12 pt title font gives 12 * 5 / 2 = 30 pixels; the preview
				// passes 5, giving 12.
				int titleHeight = txtSize * _margin / 2;

				Rectangle rectTitle = rect;
				rectTitle.Height = titleHeight;

				Rectangle rectBody = rect;
				// The body starts borderWidth pixels above the title's bottom so the two borders
				// overlap rather than doubling; title 30 and border 2 put the body at offset 28.
				rectBody.Y += titleHeight - borderWidth;
				rectBody.Height -= (titleHeight - borderWidth);

				// The body is painted first so the title band covers the overlapping edge.
				ThemeHelper.DrawThemeShape(dc, rectBody, _prop, props, state);
				ThemeHelper.DrawThemeShape(dc, rectTitle, _titleProp, props, state);
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				int txtSize = _titleProp.GetFontSize(props);
				int borderWidth = _prop.GetBorderWidth(props);
				int borderRadius = ((FlatTheme)_theme).GroupboxRadius;

				Draw (dc, rect, props, state, txtSize, borderWidth, borderRadius);
			}

			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The preview ignores theme metrics and uses fixed font size 5, border 1 and
				// radius 2.
				Draw (dc, rect, props, state, _margin, 1, 2);
			}

			public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
			{
				int txtSize = _titleProp.GetFontSize(props);
				int borderRadius = ((FlatTheme)_theme).GroupboxRadius;

				// Text is kept clear of the rounded corners by the radius on each side, and
				// vertically shrunk by a quarter of the font size top and bottom, e.g. font 12
				// moves Y by 3 and cuts height by 6.
				rect.X += borderRadius;
				rect.Width -= (borderRadius * 2);

				rect.Y += txtSize / 4;
				rect.Height -= txtSize / 2;

				// Titles stay on one line and are cut with an ellipsis when too long.
				StringFormat format = new StringFormat();
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;

				ThemeHelper.DrawThemeText(dc, text, rect, _titleProp, props, state, format);
			}

			public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
			{
				if (rectType == ThemeRect.Client)
				{
					int titleHeight = _titleProp.GetFontSize(props) * _margin / 2;
					int borderWidth = _titleProp.GetBorderWidth(props);
					// Side and bottom inset is the larger of half the radius and the title border
					// width; the top inset is the title height plus 2.
					int inset = Math.Max(((FlatTheme)_theme).GroupboxRadius / 2, borderWidth);

					return ThemeHelper.InsetRect(rect, inset, inset, titleHeight + 2, inset);
				}
				else
					return rect;
			}
		}
		#endregion

		#region subclasses
		/// <summary>
		/// Registered with id 1; it paints neither frame nor title text.
		/// </summary>
		private class HiddenGroupbox : ThemedGroupbox
		{
			public HiddenGroupbox(ThemeClass themeClass, ThemeSubClassId id) :
				base(themeClass, "Hidden Group Box", id)
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
			}

			public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
			{
			}
		}
		#endregion
	}
}
