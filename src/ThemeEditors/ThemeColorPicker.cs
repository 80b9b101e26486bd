/*
 * Lays out clickable color swatches on a ThemePicker control. The layout is a row of the theme's
 * base colors, a column of lighter or darker variations under each one, and an optional wrapped
 * block of standard colors. Each swatch is a ColorItem that holds the color it paints and a
 * ThemeColorRef, which is either a theme index plus a variation number or an explicit Color. The
 * base class tracks the hovered swatch and calls OnItemSelected or OnItemChanged here, which raise
 * ItemSelected or ItemChanged with that swatch's reference and color.
 */
using System.Windows.Forms;
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.ThemeEditors
{
	/// <summary>
	/// Summary description for ThemeColorPicker.
	/// </summary>
	public class ThemeColorPicker : ThemePicker
	{
		/// <summary>
		/// Both events share this signature. ItemChanged fires once the pointer has rested on a
		/// swatch, and ItemSelected fires when the mouse button is released over one.
		/// </summary>
		public delegate void ItemSelectedEvent(ThemeColorRef colorRef, Color actualColor);
		public event ItemSelectedEvent ItemSelected;
		public event ItemSelectedEvent ItemChanged;


		protected class ColorItem : PickerItem
		{
			public ThemeColorRef ColorRef;
			public Color Color;


			public ColorItem(string name, Rectangle rect, ThemeColorRef colorRef, Color color)
				: base(name, rect)
			{
				ColorRef = colorRef;
				Color = color;
			}

			public override void Draw(Graphics g)
			{
				Pen borderPen = new Pen(Color.FromArgb(255, 197, 197, 197));
				SolidBrush brush = new SolidBrush(Color);

				g.FillRectangle(brush, Rect);
				g.DrawRectangle(borderPen, Rect);
			}

			/// <summary>
			/// Highlighting draws a red outline with a white outline one pixel inside it.
			/// Un-highlighting calls Draw, which repaints the fill and grey border over both
			/// outlines.
			/// </summary>
			public override void Highlight(Graphics g, bool highlight)
			{
				if (highlight)
				{
					Rectangle rect = Rect;

					g.DrawRectangle(new Pen(Color.Red), rect);
					rect.Inflate(-1, -1);
					g.DrawRectangle(new Pen(Color.White), rect);
				}
				else
				{
					Draw(g);
				}
			}
		}


		public ThemeColorPicker(Theme theme)
			: this(theme, false, null, 0)
		{
		}


		public ThemeColorPicker(Theme theme, int ctrlWidth)
			: this(theme, false, null, ctrlWidth)
		{
		}


		public ThemeColorPicker(Theme theme, bool showStdColors)
			: this(theme, true, null, 0)
		{
		}


		public ThemeColorPicker(Theme theme, bool showStdColors, int ctrlWidth)
			: this(theme, true, null, ctrlWidth)
		{
		}


		public ThemeColorPicker(Theme theme, Color[] stdColors)
			: this(theme, false, stdColors, 0)
		{
		}


		public ThemeColorPicker(Theme theme, Color[] stdColors, int ctrlWidth)
			: this(theme, false, stdColors, ctrlWidth)
		{
		}


		/// <summary>
		/// When showStdColors is set, the nine-color palette below replaces any stdColors passed
		/// in. At least one theme color is required, because colors[0] is read to compute the
		/// height.
		/// </summary>
		protected ThemeColorPicker(Theme theme, bool showStdColors, Color[] stdColors, int ctrlWidth)
			: base(theme)
		{
			if (showStdColors)
			{
				stdColors = new Color[] { 
					Color.White, 
					Color.Red, 
					Color.Orange, 
					Color.Yellow, 
					Color.Green, 
					Color.Blue, 
					Color.Indigo, 
					Color.Violet, 
					Color.Black 
				};
			}

			int colorSize = TitleHeight;
			ThemeIndexCollection<ThemeColor> colors = theme.Colors;

			// A given width sets the swatch size so the base colors fill one row. For example,
			// ctrlWidth 200 with 10 colors gives (200 - 4) / 10 - 4 = 15-pixel swatches. Without a
			// width, swatches are TitleHeight square.
			if (ctrlWidth > 0)
			{
				ctrlWidth = ctrlWidth - Margin;
				colorSize = ctrlWidth / colors.Count - Margin;
			}


			int x0 = Margin;
			int y0 = Margin;
			int width = Margin;
			int height = Margin;

			height += TitleHeight;
			y0 += TitleHeight;

			Rectangle rect = new Rectangle(x0, y0, colorSize, colorSize);
			for (int i = 0; i < colors.Count; i++)
			{
				// Variation number 0 refers to the base color itself, which is why the variations
				// below use j + 1.
				_items.Add(new ColorItem(colors[i].Name, rect, new ThemeColorRef(null, i, 0), colors[i].Color));

				rect.X += colorSize + Margin;
				width += colorSize + Margin;
			}


			// New row
			rect.X = x0;
			height += colorSize + Margin;
			for (int i = 0; i < colors.Count; i++)
			{
				// Each column restarts just under the base row, and its variations stack with no
				// margin between them.
				rect.Y = y0 + colorSize + Margin;

				// Color variations
				ThemeColor.VariationCollection variations = colors[i].Variations;
				for (int j = 0; j < variations.Count; j++)
				{
					ThemeColorVariation variation = variations[j];
					string name = (variation.PercChange > 0) ? variation.PercChange + "% Lighter" : -variation.PercChange + "% Darker";

					_items.Add(new ColorItem(name, rect, new ThemeColorRef(null, i, j + 1), variation.Color));
					rect.Y += colorSize;
				}

				rect.X += colorSize + Margin;
			}


			// Standard colors
			_titles.Add(new TitleItem(0, "Theme Colors"));
			// The height reserved for the variation columns uses the first color's variation
			// count.
			height += colorSize * colors[0].Variations.Count + Margin;
			rect.Y += Margin;

			if (stdColors != null)
			{
				_titles.Add(new TitleItem(height, "Standard Colors"));

				height += TitleHeight + colorSize + 8;
				rect.X = x0;
				rect.Y += TitleHeight + Margin;
				for (int row = 0; row < stdColors.Length; row++)
				{
					_items.Add(new ColorItem(stdColors[row].ToString(), rect, new ThemeColorRef(stdColors[row], null, 0), stdColors[row]));

					rect.X += colorSize + Margin;
					// Standard colors wrap to a new row once the next swatch would reach the width
					// of the base row, and each wrap adds a row to the height.
					if (rect.Right >= width)
					{
						rect.X = x0;
						rect.Y += colorSize + Margin;
						height += colorSize + Margin;
					}
				}
			}

			this.Size = new Size(width, height);
		}


		protected ColorItem CurItem()
		{
			// _curItem is -1 when no swatch is under the pointer, and in that case this returns
			// null.
			if (_curItem >= 0)
				return (ColorItem)_items[_curItem];
			return null;
		}


		protected override void OnItemSelected()
		{
			if (this.ItemSelected != null)
			{
				ColorItem item = this.CurItem();
				if (item != null)
					ItemSelected(item.ColorRef, item.Color);
			}
		}


		protected override void OnItemChanged()
		{
			if (this.ItemChanged != null)
			{

				ColorItem item = this.CurItem();
				if (item != null)
					ItemChanged(item.ColorRef, item.Color);
			}
		}
	}
}
