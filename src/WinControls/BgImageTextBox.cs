/*
 * Draws an image on an empty, unfocused text box by turning on user painting, so that
 * OnPaintBackground runs and adds the image. Gaining focus turns user painting off so normal
 * editing drawing returns. Losing focus with no text turns it back on.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A Text box that allows for a background image to be drawn when no text is
	/// present.
	/// </summary>
	public class BgImageTextBox : TextBox
	{
		Image _bgImage = null;

		public BgImageTextBox() : this( null )
		{
		}

		public BgImageTextBox( Image backgroundImage )
		{
			this.SetBackgroundImage( backgroundImage );
		}

		public void SetBackgroundImage( Image backgroundImage )
		{
			_bgImage = backgroundImage;
			// Without UserPaint the native control draws itself and the image never appears; a
			// null image restores native drawing.
			this.SetStyle( ControlStyles.UserPaint, _bgImage != null );
			this.Invalidate();
		}

		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			base.OnPaintBackground( pevent );
			if( _bgImage != null )
			{
				Rectangle rect = this.ClientRectangle;
				rect.Inflate( -1, -1 );
				pevent.Graphics.DrawImage( _bgImage, rect.Location );
			}
		}
		
		protected override void OnGotFocus( System.EventArgs e )
		{
			if( _bgImage != null )
				this.SetStyle( ControlStyles.UserPaint, false );
			base.OnGotFocus( e );
		}

		protected override void OnLostFocus( System.EventArgs e )
		{
			if( _bgImage != null && string.IsNullOrEmpty( this.Text ) )
			{
				this.SetStyle( ControlStyles.UserPaint, true );
				this.Invalidate();
			}
			base.OnLostFocus( e );
		}
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			// Escape, Return and Tab are raised as KeyDown and reported handled, so the form never
			// acts on them as accept, cancel or focus keys.
			if( keyData == Keys.Escape || keyData == Keys.Return || keyData == Keys.Tab )
			{
				this.OnKeyDown( new KeyEventArgs( keyData ) );
				return true;
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}
	}
}
