/*
 * Shows, under a title per shape group, each shape in that group that the theme defines, as a tile
 * with a rendered preview. It raises ItemSelected with the chosen ShapeType. Previews are drawn
 * once at construction into a shared offscreen surface and copied into each item.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.ThemeEditors
{
	public class ThemeShapePicker : ThemePicker
	{
		public event ItemSelectedEvent ItemSelected;

		public ThemeShapePicker( Graphics g, PelteMex.Themes.Theme theme ) : this( g, theme, 0 ) { }

		public ThemeShapePicker( Graphics g, PelteMex.Themes.Theme theme, int ctrlWidth ) : base( theme )
		{
			int x = Margin;
			int y = Margin;
			int height = 0;
			int width = Margin;

			if ( ctrlWidth <= 0 )
				ctrlWidth = DfltWidth;
			ctrlWidth = 180;
			width = ctrlWidth;

			// One offscreen surface, FrameSize square, is reused for every preview and cleared to
			// transparent before each drawing.
			PelteMex.Core.AtomDC dc = new PelteMex.Core.AtomDC();
			dc.Create( g, new Size( FrameSize, FrameSize ) );

			Rectangle rect = new Rectangle( x, y, FrameSize, FrameSize );

			foreach ( PelteMex.Themes.ShapeGroup sg in PelteMex.Themes.ShapeGroups.Groups )
			{
				rect.X = x;
				_titles.Add( new ThemePicker.TitleItem( rect.Y, sg.Name ) );
				rect.Y += 19;
				height += 19;

				for ( int i = 0; i < sg.Shapes.Length; i++ )
				{
					PelteMex.Themes.ShapeType type = sg.Shapes[ i ];
					PelteMex.Themes.ThemeShape shape = theme.Shapes[ type ];
					// Types the theme has no shape for are skipped without using a tile position.
					if ( shape == null )
						continue;

					if ( rect.Right > ctrlWidth && i <= sg.Shapes.Length - 1 )
					{
						rect.X = x;
						rect.Y += 44;
						height += 44;
					}

					dc.Graphics.Clear( Color.Transparent );
					shape.DrawPreview( dc, new Rectangle( 2, 2, 36, 36 ), null, null, Core.ControlState.None );
					// The Bitmap is copied because the next preview overwrites the shared surface.
					ShapeItem item = new ShapeItem( shape.Name, rect, type, new Bitmap( dc.GetBitmap() ) );
					_items.Add( item );

					rect.X += 44;
				}

				// Each group's height is 19 for its title plus 44 per row. For example, a group
				// with two rows adds 107 before the next title.
				rect.Y += 44;
				height += 44;
			}

			// make control just tall enough to fit items
			Size = new Size( width, height );

		}

		protected ShapeItem CurItem()
		{
			return _curItem < 0 ? null : ( ShapeItem )_items[ _curItem ];
		}

		protected override void OnItemSelected()
		{
			if ( ItemSelected != null )
			{
				ShapeItem item = CurItem();
				if ( item != null )
					ItemSelected( item.ShapeType );
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );
		}

		public delegate void ItemSelectedEvent( PelteMex.Themes.ShapeType type );

		protected class ShapeItem : ThemePicker.PickerItem
		{
			Bitmap _bitmap;
			public PelteMex.Themes.ShapeType ShapeType;

			public ShapeItem( string name, Rectangle rect, PelteMex.Themes.ShapeType type, Bitmap bitmap ) : base( name, rect )
			{
				this.ShapeType = type;
				_bitmap = bitmap;
			}

			public override void Draw( Graphics g )
			{
				// The bitmap is drawn at the tile's corner at its own size, not scaled to Rect.
				g.DrawImage( _bitmap, Rect.Location );
			}
		}
	}
}
