/*
 * Paints the whole button face as a color swatch: an 8-pixel checkerboard of white and light gray
 * is tiled under a solid brush of PreviewColor, so any transparency shows. Mouse enter, leave,
 * down and up set _hot and _pressed, and OnPaint reads them to pick the border style. Base
 * painting runs first and is then covered completely. A disabled button shows a dark fill instead
 * of the color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A button that shows a preview of a color.
	/// </summary>
	public class ColorButton : Button
	{
		public ColorButton()
		{
			InitializeComponent();

			// Create a checkerboard background
			Bitmap bmp = new Bitmap( 8, 8 );
			using( Graphics g = Graphics.FromImage( bmp ) )
			{
				g.FillRectangle( Brushes.White, new Rectangle( 0, 0, 4, 4 ) );
				g.FillRectangle( Brushes.LightGray, new Rectangle( 4, 0, 4, 4 ) );
				g.FillRectangle( Brushes.LightGray, new Rectangle( 0, 4, 4, 4 ) );
				g.FillRectangle( Brushes.White, new Rectangle( 4, 4, 4, 4 ) );
			}
			// Tiling repeats the 8x8 bitmap across any button size, giving 4-pixel squares.
			_bkgBrush = new TextureBrush( bmp, System.Drawing.Drawing2D.WrapMode.Tile );
			
			// The preview stays opaque blue until PreviewColor is set.
			_colorBrush = new SolidBrush( Color.FromArgb( 255, Color.Blue ) );
		}

		public Color PreviewColor
		{
			get { return _colorBrush.Color; }
			set
			{
				// The color is changed on the one existing brush instead of making a new one, and
				// Invalidate then repaints the swatch.
				_colorBrush.Color = value;
				this.Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_hot = true;
			base.OnMouseEnter( e );
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_hot = false;
			base.OnMouseLeave( e );
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			_pressed = true;
			base.OnMouseDown( mevent );
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			_pressed = false;
			base.OnMouseUp( mevent );
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground( pevent );
		}

		protected override void OnPaint( PaintEventArgs pevent )
		{
			base.OnPaint( pevent );

			if( this.Enabled )
			{
				pevent.Graphics.FillRectangle( _bkgBrush, this.ClientRectangle );
				// With an alpha below 255 the checkerboard shows through; at 255 it is hidden
				// entirely.
				pevent.Graphics.FillRectangle( _colorBrush, this.ClientRectangle );
			
				// Pressed takes precedence over hot: the border is sunken while the button is
				// held, flat while the cursor is over it, and raised otherwise.
				if( _pressed )
				{
					ControlPaint.DrawBorder3D( pevent.Graphics, this.ClientRectangle, Border3DStyle.Sunken,
						Border3DSide.Left|Border3DSide.Top|Border3DSide.Right|Border3DSide.Bottom );
				}
				else if( _hot )
				{
					ControlPaint.DrawBorder3D( pevent.Graphics, this.ClientRectangle, Border3DStyle.Flat,
						Border3DSide.Left|Border3DSide.Top|Border3DSide.Right|Border3DSide.Bottom );
				}
				else
				{
					ControlPaint.DrawBorder3D( pevent.Graphics, this.ClientRectangle, Border3DStyle.Raised,
						Border3DSide.Left|Border3DSide.Top|Border3DSide.Right|Border3DSide.Bottom );
				}
			}
			else
			{
				// A disabled button ignores _hot and _pressed and always gets the raised border.
				pevent.Graphics.FillRectangle( SystemBrushes.ControlDark, this.ClientRectangle );
				ControlPaint.DrawBorder3D( pevent.Graphics, this.ClientRectangle, Border3DStyle.Raised,
					Border3DSide.Left|Border3DSide.Top|Border3DSide.Right|Border3DSide.Bottom );
			}
		}

		private TextureBrush _bkgBrush;
		private SolidBrush _colorBrush;
		bool _hot = false;
		bool _pressed = false;

		
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
