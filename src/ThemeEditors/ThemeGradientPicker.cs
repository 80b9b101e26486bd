/*
 * Builds a grid of gradient swatches, one per ThemeGradient value, each filled from the same pair
 * of colors, and sizes itself to fit. The first enum value sits alone under a "No Gradient" title,
 * and the rest follow under a "Gradient" title. When the base picker reports a selection,
 * OnItemSelected looks up the current item and raises ItemSelected with its gradient.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.ThemeEditors
{
    /// <summary>
    /// Used to select a gradient for the fill style of an object.
    /// </summary>
    public class ThemeGradientPicker : ThemePicker
    {
        #region member variables
        public event ItemSelectedEvent ItemSelected;
        #endregion

        #region constructors

		public ThemeGradientPicker( PelteMex.Themes.Theme theme ) : this( theme, null, null, 0 )	{}
		public ThemeGradientPicker(PelteMex.Themes.Theme theme, Color? color1, Color? color2) : this(theme, color1, color2, 0) { }
		public ThemeGradientPicker(PelteMex.Themes.Theme theme, int ctrlWidth) : this(theme, null, null, ctrlWidth) { }

		public ThemeGradientPicker(PelteMex.Themes.Theme theme, Color? color1, Color? color2, int ctrlWidth )
            : base( theme )
        {
			int x = Margin;
			int y = Margin;
			int height = 0;
			int width = Margin;

			if (ctrlWidth <= 0)
				ctrlWidth = DfltWidth;

			Color color1_noNull;
			if (color1.HasValue)
			{
				color1_noNull = color1.Value;
			}
			else
			{
				// A missing first color falls back to blue. The derived second color below is then
				// built from blue as well.
				color1_noNull = Color.Blue;
			}

			Color color2_noNull;
			if (color2 != null)
			{
				color2_noNull = color2.Value;
			}
			else
			{
				// Without a second color, lightness is moved 0.4 to the other side of 0.5 so that
				// the two ends contrast: L 0.7 gives 0.3, and L 0.2 gives 0.6.
				PelteMex.Core.ColorHSL hslColor = new PelteMex.Core.ColorHSL(color1_noNull);
				if (hslColor.L > .5)
					hslColor.L -= .4f;
				else
					hslColor.L += .4f;

				color2_noNull = hslColor.ToColor();
			}

			width = ctrlWidth;

			// The title takes the first 19 pixels and one 44-pixel row holds the first swatch, so
			// height starts at 19 + 44 = 63.
			_titles.Add(new ThemePicker.TitleItem(0, "No Gradient"));
			y = 19;
			height += 19;


			Rectangle rect = new Rectangle( x, y, FrameSize, FrameSize );
			height += 44;

			PelteMex.Themes.ThemeGradient[] gs = (PelteMex.Themes.ThemeGradient[])Enum.GetValues(typeof(PelteMex.Themes.ThemeGradient));
			string[] gStrings = Enum.GetNames(typeof(PelteMex.Themes.ThemeGradient));
			for (int i = 0; i < gs.Length; ++i)
			{
				// The wrap is tested before an item is placed. A swatch whose right edge would
				// pass ctrlWidth starts a new 44-pixel row at the left margin.
				if (rect.Right > ctrlWidth)
				{
					rect.X = x;
					rect.Y += 44;
					height += 44;
				}

				_items.Add(new GradientItem(gStrings[i], rect, gs[i], color1_noNull, color2_noNull));

				// After the first swatch, the "Gradient" title goes at height 63. The next row
				// starts 63 pixels lower at the same X, so it lands 19 pixels under that title.
				if (i == 0)
				{
					_titles.Add(new ThemePicker.TitleItem(height, "Gradient"));
					const int gap = 63;
					rect.Y += gap;
					height += gap;
				}
				else
					rect.X += 44;
			}

            Size = new Size( width, height );
		}

        protected GradientItem CurItem()
        {
            // Returns null while no item is current. The cast holds because this constructor adds
            // only GradientItem entries.
            return _curItem < 0 ? null : ( GradientItem )_items[ _curItem ];
        }

        protected override void OnItemSelected()
        {
            if ( ItemSelected != null )
            {
                GradientItem item = CurItem();
                if ( item != null )
                    ItemSelected( item.Gradient );
            }
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );
        }
        #endregion

        #region delegates
        public delegate void ItemSelectedEvent( PelteMex.Themes.ThemeGradient gradient );
        #endregion

        protected class GradientItem : ThemePicker.PickerItem
        {
            public PelteMex.Themes.ThemeGradient Gradient;
            public Color Color1;
            public Color Color2;

            public GradientItem( string name, Rectangle rect, PelteMex.Themes.ThemeGradient gradient, Color color1, Color color2 )
                : base( name, rect )
            {
                this.Gradient = gradient;
                Color1 = color1;
                Color2 = color2;
            }

            public override void Draw( Graphics g )
            {
                Rectangle rect = Rect;
                // The shape is inset by 2 pixels on each side while the brush spans the full item
                // rectangle. This leaves a margin around each swatch.
                rect.Inflate( -2, -2 );
				PelteMex.Themes.ThemeHelper.DrawShape(g, rect, 5, PelteMex.Themes.ThemeHelper.CreateBrush(Rect, Gradient, Color1, Color2), PelteMex.Themes.ThemeHelper.CreatePen(Color.FromArgb(255, 197, 197, 197), 1, Themes.ThemeLineStyle.Solid));
            }
        }
    }
}
