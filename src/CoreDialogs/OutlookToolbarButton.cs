using System;
using System.Drawing;
using PelteMex.WinControls;
using System.Windows.Forms;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// The outlook-style button used on the auxillary tool bar.
	/// </summary>
	public class OutlookToolbarButton : DvToolbarButton
	{
		/// <summary>
		/// Shared by all instances and made once by the first constructor.
		/// </summary>
		private static Font _font; //i8853
		private static ToolTip _toolbarTooltip = new ToolTip(); // i8866

		private int _initWidth;					//the width of this button if not associated with a parent
		private bool _dockable;					//true if usable as a dockable window
		private bool _dockBtnHot;				//the dock button
		private string _description;			// i8866;

		public event EventHandler DockBtnClick;

		/// <summary>
		/// Follows the parent's width when parented, so the dock button stays at the right edge of
		/// the toolbar.
		/// </summary>
		public override int Width
		{
			get
			{
				if (_parent != null)
					return _parent.Width;
				else
					return _initWidth;
			}
		}

		/// <summary>
		/// The constructor for the outlook style tool bar button
		/// </summary>
		/// <param name="text">The text to display on the button</param>
		/// <param name="image">The icon to use for the button</param>
		/// <param name="width">Width of the button</param>
		/// <param name="height">the height of the button</param>
		/// <param name="imageW">Width of the icon</param>
		/// <param name="imageH">Height of the icon</param>
		/// <param name="dockable">True if usable as a dockable window</param>
		/// <param name="description"> Tooltip for button </param>
		/// The width is not used.  The width must be fixed at the width of the toolbar
		/// control instead.  Added the parameter to maintain consistency with other
		/// buttons.  Could be changed in the future to not require the width parameter.
		public OutlookToolbarButton(string text, Image image, int width, int height, int imageW, int imageH, bool dockable, string description) // i8866
			: base(DvToolbarButtonType.Button, text, image, width, height, imageW, imageH)
		{
			_initWidth = width;
			_dockable = dockable;
			_description = description; // i8866

			if (_font == null) //i8853
				_font = new Font(SystemFonts.DialogFont, FontStyle.Bold);
		}
		//i8866 - updated to show "tooltip"
		public override void OnMouseEnter(int x, int y)
		{
			// Buttons without a description skip the base mouse-enter handling as well, not just
			// the tooltip.
			if (String.IsNullOrEmpty(_description))
				return;

			base.OnMouseEnter(x, y);

			DvToolbar tb = GetToolbar();
			if (tb == null)
				return;

			Point p = GetPos(true);
			// Places the tooltip 5 px right of the toolbar, level with this button, for 3000 ms.
			p.X = tb.BoundingBox.Right + 5;
			p.Y = p.Y + tb.BoundingBox.Y;
			_toolbarTooltip.Show(_description, tb.ControlHost.WinControl, p, 3000);
		}
		//i8866 - updated to show "tooltip"
		public override void OnMouseLeave()
		{
			base.OnMouseLeave();
			DvToolbar tb = GetToolbar();
			if (tb == null)
				return;
			_toolbarTooltip.Hide(tb.ControlHost.WinControl);
		}
		/// <summary>
		/// Overriden to watch for the dock button mouse down event
		/// </summary>
		public override void OnMouseMove(int x, int y)
		{
			Rectangle r = GetDockBtnRect();
			bool ishot = r.Contains(x, y);
			if (ishot != _dockBtnHot)
			{
				_dockBtnHot = ishot;
				Invalidate();
			}
			//base.OnMouseMove kills mouse down functionality, so placing here - it was happening in
			//base method upon hovering over button node in pushed state;
			base.OnMouseMove(x, y);
		}
		/// <summary>
		/// Overriden to watch for the dock button mouse down event
		/// </summary>
		public override void OnMouseDown(int x, int y, MouseButtons buttons)
		{
			//look for dock button
			Rectangle r = GetDockBtnRect();
			// A press on the dock button never reaches the base handler, so it does not also press
			// the button.
			if (_dockable && r.Contains(x, y))
			{
				_dockBtnHot = false;
				if (DockBtnClick != null)
					DockBtnClick(this, EventArgs.Empty);
			}
			else
				base.OnMouseDown(x, y, buttons);
		}
		/// <summary>
		/// Overriden to draw the outlook style button
		/// </summary>
		/// <param name="g"></param>
		public override void Draw(Graphics g, Rectangle rect)
		{
			Brush bkBrush = AtlasControls.SelectionBrush(rect, _hotState, _mouseDown, _checked);
			g.FillRectangle(bkBrush, rect);		//fill in back

			//i8863 - adds black line to top of button, serves as border for button
			//mimics style of outlook bar - not exactly the same, but it's close enough
			g.DrawLine(SystemPens.ControlDark, rect.X, rect.Y, rect.Right, rect.Y);

			//draw the icon, if any
			const int OL_BTN_PAD = 4;
			//copied from original - pinned x value of button - must shift by this amount in order to display icons and text correctly
			int pinned = rect.X;

			if (_image != null)
			{
				g.DrawImage(_image, new Rectangle(rect.X + OL_BTN_PAD, rect.Y + (rect.Height - _imageH) / 2, _imageW, _imageH),
							new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel);
				// Text starts after the icon plus padding on both sides, e.g. a 16 px icon moves
				// it 24 px right.
				int reduceAmt = _imageW + (OL_BTN_PAD * 2);
				rect.X += reduceAmt;
				rect.Width -= reduceAmt;
			}
			//draw the text, if any
			if (!String.IsNullOrEmpty(_text))
			{
				Font btnFont = _checked ? _font : SystemFonts.DialogFont; //i8853 - bold font if checked
				PelteMex.WinControls.WinControl.DrawText(g, _text, rect, btnFont, SystemColors.ControlText,
						TextFormatFlags.VerticalCenter);
			}
			//i8864 - (FOR OUTLOOK LIB) draw a dock button on the button
				if (_dockable)
			{
				//draw the image
				Image dockBtnImage = Resources.unpinned;
				Rectangle dockBtnRect = GetDockBtnRect();
				// rect.X was shifted for the text, so the saved original X is used to place the
				// dock button.
				dockBtnRect.X += pinned;				//i8864 - orig value, but needed shift
				dockBtnRect.Y += rect.Y;
				g.DrawImage(dockBtnImage, dockBtnRect, new Rectangle(0, 0, dockBtnImage.Width, dockBtnImage.Height), GraphicsUnit.Pixel);
				if (_dockBtnHot)
					g.DrawRectangle(Pens.Black, new Rectangle(dockBtnRect.X, dockBtnRect.Y, dockBtnRect.Width - 1, dockBtnRect.Height - 1));
			}
		}
		/// <summary>
		/// Returns the rectangle for the dock button relative to the toolbar button
		/// </summary>
		/// <returns></returns>
		private Rectangle GetDockBtnRect()
		{
			Image imag = Resources.unpinned;
			// Sits 3 px in from the right and top edges, relative to the button, which is why Draw
			// offsets it.
			return new Rectangle(Width - (imag.Width + 3), 3, imag.Width, imag.Height);
		}
	}
}
