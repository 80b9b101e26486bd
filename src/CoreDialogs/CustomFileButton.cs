using System.Drawing;
using System.Windows.Forms;
using PelteMex.WinControls;
using PelteMex.AppManager;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// A custom toolbar button for the creation of the File tool bar...basically a button with a 
	/// different hot image
	/// </summary>
	public class CustomFileButton : CustomToolbarButton
	{
		private Image _hotImage;

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="atlas">The reference to the atlas interface</param>
		/// <param name="text">The text of this button</param>
		/// <param name="image">The icon for normal state</param>
		/// <param name="hotImage">The icon for hot state</param>
		/// <param name="width">Width of the button</param>
		/// <param name="height">Height of the button</param>
		/// <param name="imageW">Width of the icon</param>
		/// <param name="imageH">Height of the icon</param>
		public CustomFileButton(IProjectAtlas atlas, string text, Image image, Image hotImage, int width,
								int height, int imageW, int imageH)
			: base(atlas, text, image, width, height, imageW, imageH, null)
		{
			_hotImage = hotImage;
		}

		public override void Draw(Graphics g, Rectangle rect)
		{
			if (!_enabled)
			{
				// A disabled button always draws the normal image greyed, never the hot one, and
				// returns without further drawing.
				if (_image != null)
					ControlPaint.DrawImageDisabled(g, _image, rect.X + (rect.Width - _imageW) / 2, rect.Y + (rect.Height - _imageH) / 2, Color.Transparent);
				return;
			}
			else if (_hotState && _hotImage != null)
			{
				// Both images are centred and scaled to _imageW x _imageH, e.g. a 40-wide rect and
				// 24-wide icon start 8 px in.
				g.DrawImage(_hotImage, new Rectangle(rect.X + (rect.Width - _imageW) / 2, rect.Y + (rect.Height - _imageH) / 2, _imageW, _imageH),
							new Rectangle(0, 0, _hotImage.Width, _hotImage.Height), GraphicsUnit.Pixel);
			}
			else if (_image != null)
			{
				g.DrawImage(_image, new Rectangle(rect.X + (rect.Width - _imageW) / 2, rect.Y + (rect.Height - _imageH) / 2, _imageW, _imageH),
							new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel);
			}
		}
	}
}
