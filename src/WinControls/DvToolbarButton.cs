/*
 * Draws one toolbar button in one of several styles and turns left-button presses into checks,
 * clicks or drop-down requests. The constructor and the Type setter add a drop area to the stored
 * width for Drop, Split and FlatSplit buttons, so the stored width holds the content plus that
 * area. The mouse handlers set _mouseDown and _dropDownSelected. Draw reads these flags, along
 * with the inherited hot and checked state, and picks a painter by where the type falls in the
 * enum order. Pressing the right part of a split button raises DropDownOpening, and
 * GetDropMenuScreenPos gives the screen point just under the button for showing a menu.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PelteMex.WinControls
{
	public class DvToolbarButton : DvToolbarItem
	{

		/// <summary>
		/// Width of the separately pressable drop part of a split button: 11 pixels for types
		/// ordered before Flat in the enum, and 17 for Flat and later ones.
		/// </summary>
		public int DropButtonWidth
		{
			get {
				if (_type < DvToolbarButtonType.Flat)
					return 11;
				else
					return 17;

			}
		}
		/// <summary>
		/// Extra width a Drop button gets for its arrow; Draw also uses it as the arrow area of
		/// every non-split type.
		/// </summary>
		public int DropArrowWidth {
			get {
				return 8;
			}
		}

		/// <summary>
		/// Gradient end colours used only by the text-only gradient style; while unset they are
		/// Color.Empty.
		/// </summary>
		public Color Gradient1 { get { return _gradient1; } set { _gradient1 = value; } }
		public Color Gradient2 { get { return _gradient2; } set { _gradient2 = value; } }

		public DvToolbarButtonType Type
		{
			get { return _type; }
			// The old type's drop area is removed before _type changes, because DropButtonWidth
			// reads _type; the new type's area is added afterwards. Example: a FlatSplit button 41
			// wide (24 + 17) set to Split loses 17 and gains 11, ending at 35.
			set {
				if (_type == DvToolbarButtonType.Drop)
					_width -= DropArrowWidth;
				else if(
					_type ==  DvToolbarButtonType.Split ||
					_type ==  DvToolbarButtonType.FlatSplit
				)
					_width -= DropButtonWidth;
				_type = value;
				if (_type == DvToolbarButtonType.Drop)
					_width += DropArrowWidth;
				else if(
					_type ==  DvToolbarButtonType.Split ||
					_type ==  DvToolbarButtonType.FlatSplit
				)
					_width += DropButtonWidth;
			}
		}
		/// <summary>
		/// Setting the text changes no size and does not repaint.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
		public Image Image
		{
			get { return _image; }
			// The new image is resized to the image size given at construction.
			set { _image = WinControl.GetSizedImage(value, _imageW, _imageH); }
		}

		/// <summary>
		/// These two overloads read the image's size, so they need a non-null image; only the full
		/// overload accepts null.
		/// </summary>
		public DvToolbarButton(DvToolbarButtonType type, string text, Image image): this(type, text, image, image.Width, image.Height, image.Width, image.Height){}
		public DvToolbarButton(DvToolbarButtonType type, string text, Image image, int width, int height): this(type, text, image, width, height, image.Width, image.Height) { }
		/// <summary>
		/// Buttons built through this overload get a border.
		/// </summary>
		public DvToolbarButton(DvToolbarButtonType type, string text, Image image, int width, int height, int imageW, int imageH) : this(type, text, image, width, height, imageW, imageH, true) { }
		/// <summary>
		/// width is the content width, and the drop area for the type is added on top, so a Split
		/// button built with width 24 stores 35.
		/// </summary>
		public DvToolbarButton(DvToolbarButtonType type, string text, Image image, int width, int height, int imageW, int imageH, bool hasBorder)
		{
			this._type = type;
			this._text = text;
			if (this._type == DvToolbarButtonType.Drop)
				width += DropArrowWidth;
			else if (
				this._type == DvToolbarButtonType.Split ||
				this._type == DvToolbarButtonType.FlatSplit
			)
				width += DropButtonWidth;
			this._width = width;
			this._height = height;
			this._imageW = imageW;
			this._imageH = imageH;
			this._hasBorder = hasBorder;
			this._image = (image != null) ? WinControl.GetSizedImage(image, _imageW, _imageH) : null;
		}

		/// <summary>
		/// Returns Point.Empty when the button is in no toolbar. Otherwise the point from
		/// GetPos(true) is moved down by the button's height and converted to screen coordinates
		/// through the toolbar's ControlHost, so a menu shown there opens under the button.
		/// </summary>
		public Point GetDropMenuScreenPos()
		{
			DvToolbar dv = GetToolbar();
			if (dv == null)
				return Point.Empty;
			Point p = GetPos(true);
			return dv.ControlHost.PointToScreen(new Point(p.X, p.Y+ this.Height));
		}

		#region Protected variables
		protected DvToolbarButtonType _type;
		protected string _text;
		protected Image _image = null;
		protected int _imageW;
		protected int _imageH;
		/// <summary>
		/// True from a left press on the main part until the release or a cancel; drawing shows the
		/// pressed state from it.
		/// </summary>
		protected bool _mouseDown = false;
		/// <summary>
		/// True from a left press on a split button's drop part until the next left release or a
		/// cancel; it keeps that release from counting as a click.
		/// </summary>
		protected bool _dropDownSelected = false;

		/// <summary>
		/// Only the flat style draws this border.
		/// </summary>
		protected bool _hasBorder = false;

		protected Color _gradient1, _gradient2;
		#endregion

		#region DvToolbarItem Members
		public override object GetDragObject()
		{
			return _image;
		}
		/// <summary>
		/// Returns the image itself if it already has the button's size; otherwise it returns a new
		/// bitmap of button size with the image centred. For example, a 32x24 button with a 16x16
		/// image puts the image at (8, 4).
		/// </summary>
		public override Image GetDragImage()
		{
			if (_image == null)
				return null;
			if (_image.Width == _width && _image.Height == _height)
				return _image;
			Bitmap bm = new Bitmap(_width, _height);
			Graphics g = Graphics.FromImage(bm);
			g.DrawImage(_image, new Rectangle((_width - _imageW) / 2, (_height - _imageH) / 2, _imageW, _imageH), new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel);
			g.Dispose();
			return bm;
		}
		/// <summary>
		/// Only the left button counts. On split types, a press in the rightmost DropButtonWidth
		/// pixels selects the drop part: with _width 35 and a part of 11, x from 24 to 34
		/// qualifies.
		/// </summary>
		public override void OnMouseDown(int x, int y, MouseButtons buttons)
		{
			if (buttons != MouseButtons.Left)
				return;
			if (_type == DvToolbarButtonType.Split ||
				_type == DvToolbarButtonType.FlatSplit) {
				if (x >= _width - DropButtonWidth) {
					if (buttons == MouseButtons.Left) {
						_dropDownSelected = true;
						Invalidate();
						// The toolbar's click handling is finished before DropDownOpening is
						// raised, and _mouseDown stays false so the main part is not drawn
						// pressed.
						DvToolbar dv = GetToolbar();
						if (dv != null)
							dv.FinishClick(MouseButtons.Left, true);
						OnDropDownOpening();
					}
					return;
				}
			}
			_mouseDown = true;
			Invalidate();
		}
		/// <summary>
		/// Clears both press flags so neither part stays drawn pressed.
		/// </summary>
		public override void OnCancelMouseDown()
		{
			_dropDownSelected = false;
			_mouseDown = false;
			Invalidate();
		}
		public override void OnMouseUp(int x, int y, MouseButtons buttons)
		{
			if (buttons != MouseButtons.Left)
				return;
			// A release that ends a drop-part press only clears the flag: there is no check change
			// and no call to base.OnMouseUp.
			if ((_type == DvToolbarButtonType.Split ||
				_type == DvToolbarButtonType.FlatSplit) && _dropDownSelected) {
				_dropDownSelected = false;
				return;
			}
			_mouseDown = false;
			// Check buttons toggle; Radio buttons only turn on, never off, on a click; other
			// buttons just repaint.
			if (CheckType == CheckStateType.Check)
				Checked = !Checked;
			else if (CheckType == CheckStateType.Radio && !Checked)
				Checked = true;
			else
				Invalidate();
			base.OnMouseUp(x, y, buttons);
		}
		public override void Draw(Graphics g, Rectangle rect)
		{
			// w is the drop area's width: the split part for split types and the arrow width
			// otherwise. Only split types shrink the main rectangle, so for a Drop button rdrop
			// lies inside rmain at its right end. Example: a 35-wide Split rect gives rmain 24
			// wide and rdrop the last 11 pixels.
			int w = (_type == DvToolbarButtonType.Split ||
				_type == DvToolbarButtonType.FlatSplit)?
				this.DropButtonWidth: this.DropArrowWidth;
			Rectangle rmain = new Rectangle(rect.X, rect.Y,
				rect.Width - ((_type == DvToolbarButtonType.Split ||
				_type == DvToolbarButtonType.FlatSplit)? this.DropButtonWidth: 0), rect.Height);
			Rectangle rdrop = new Rectangle(rect.Right - w, rect.Y, w, rect.Height);


			bool enabled = Enabled;

			// The painter is picked by enum order: GradTextOnly and later types first, then Flat
			// and later, then all remaining types.
			if (_type >= DvToolbarButtonType.GradTextOnly)
				DrawGradTextOnlyButtonHelper(g, rect, enabled);
			else if (_type >= DvToolbarButtonType.Flat)
				DrawFlatButtonHelper(g, rect, rmain, rdrop, enabled);
			else
				DrawButtonHelper(g, rect, rmain, rdrop, enabled);
		}
		#endregion
		protected virtual void OnDropDownOpening()
		{
			if (DropDownOpening != null)
				DropDownOpening(this, EventArgs.Empty);
		}
		public event  EventHandler DropDownOpening;

		private void DrawButtonHelper(Graphics g, Rectangle rect, Rectangle rectMain, Rectangle rectDrop, bool enabled)
		{
			// With visual styles each part gets a themed element; a part whose element stays null,
			// such as an idle unchecked Normal button, gets no background.
			if (Application.RenderWithVisualStyles) {
				VisualStyleElement visStyle = null;
				VisualStyleElement visStyleDropDown = null;
				switch (_type)
				{
					case DvToolbarButtonType.Normal:
						if (_hotState) {
							if (!enabled)
								visStyle = VisualStyleElement.ToolBar.Button.Disabled;
							else if (_mouseDown)
								visStyle = VisualStyleElement.ToolBar.Button.Pressed;
							else if (_checked)
								visStyle = VisualStyleElement.ToolBar.Button.HotChecked;
							else
								visStyle = VisualStyleElement.ToolBar.Button.Hot;
						} else if (_checked)
							visStyle = VisualStyleElement.ToolBar.Button.Checked;
						break;
					case DvToolbarButtonType.Drop:
						if (_hotState) {
							if (!enabled)
								visStyle = VisualStyleElement.ToolBar.DropDownButton.Disabled;
							else if (_mouseDown)
								visStyle = VisualStyleElement.ToolBar.DropDownButton.Pressed;
							else if (_checked)
								visStyle = VisualStyleElement.ToolBar.DropDownButton.HotChecked;
							else
								visStyle = VisualStyleElement.ToolBar.DropDownButton.Hot;
						} else if (_checked)
							visStyle = VisualStyleElement.ToolBar.DropDownButton.Checked;
						break;
					case DvToolbarButtonType.Close:
						// A disabled close button is drawn by rendering the normal themed close
						// button into a bitmap of button size and greying it; visStyle stays null
						// so nothing is drawn over it.
						if (!enabled) {
							visStyle = null;
							// Fix for Vista (which doesnt draw disabled close buttons)
							VisualStyleRenderer vs = new VisualStyleRenderer(VisualStyleElement.Window.CloseButton.Normal);
							Image img = new Bitmap(_width, _height);
							vs.DrawBackground(Graphics.FromImage(img), new Rectangle(Point.Empty, img.Size));
							int imgX = rectMain.X + (rectMain.Width - _width) / 2;
							int imgY = rectMain.Y + (rectMain.Height - _height) / 2;
							ControlPaint.DrawImageDisabled(g, img, imgX, imgY, Color.Transparent);
							// End
						} else if (_hotState) {
							if (_mouseDown)
								visStyle = VisualStyleElement.Window.CloseButton.Pressed;
							else
								visStyle = VisualStyleElement.Window.CloseButton.Hot;
						} else {
							visStyle = VisualStyleElement.Window.CloseButton.Normal;
						}
						break;
					case DvToolbarButtonType.Split:
						// The main part and the drop part get separate elements; the main part
						// shows Pressed only when the press was not on the drop part.
						if (!enabled) {
							visStyle = VisualStyleElement.ToolBar.SplitButton.Disabled;
						} else if (_hotState) {
							if (_mouseDown && !_dropDownSelected)
								visStyle = VisualStyleElement.ToolBar.SplitButton.Pressed;
							else if (_checked)
								visStyle = VisualStyleElement.ToolBar.SplitButton.HotChecked;
							else
								visStyle = VisualStyleElement.ToolBar.SplitButton.Hot;
						} else if (_checked)
							visStyle = VisualStyleElement.ToolBar.SplitButton.Checked;
						else
							visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.Normal;
						// Each branch sets a drop element, so the drop part of a split button is
						// always drawn.
						if (!enabled) {
							visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.Disabled;
						} else if (_hotState) {
							if (_dropDownSelected)
								visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.Pressed;
							else if (_checked)
								visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.HotChecked;
							else
								visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.Hot;
						} else if (_checked)
							visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.Checked;
						else
							visStyleDropDown = VisualStyleElement.ToolBar.SplitButtonDropDown.Normal;
						break;
				}

				if (visStyle != null) {
					VisualStyleRenderer vs = new VisualStyleRenderer(visStyle);
					vs.DrawBackground(g, rectMain);
				}

				if (visStyleDropDown != null) {
					VisualStyleRenderer vs = new VisualStyleRenderer(visStyleDropDown);
					vs.DrawBackground(g, rectDrop);
				}

				if (_type == DvToolbarButtonType.Drop)
					DrawArrow(g, rectDrop, Brushes.Black);
			} else {
				// Without visual styles, one ControlPaint frame covers the whole rect, chosen by
				// the priority disabled, checked, pressed, hot; an idle button gets no frame.
				bool needDraw = true;
				if (!enabled) {
					ControlPaint.DrawButton(g, rect, ButtonState.Inactive);
				} else if (_checked) {
					ControlPaint.DrawButton(g, rect, ButtonState.Checked);
				} else if (_mouseDown) {
					ControlPaint.DrawButton(g, rect, ButtonState.Pushed);
				} else if (_hotState) {
					ControlPaint.DrawButton(g, rect, ButtonState.Normal);
				} else
					needDraw = false;
				if (needDraw) {
					// The split divider is a dark line and a light line at the main part's right
					// edge, inset 3 pixels at the top and 6 at the bottom, and drawn only when
					// there is a frame.
					if (_type == DvToolbarButtonType.Split) {
						g.DrawLine(SystemPens.ControlDark, rectMain.Right - 1, rectMain.Y + 3, rectMain.Right - 1, rectMain.Bottom - 6);
						g.DrawLine(SystemPens.ControlLight, rectMain.Right, rectMain.Y + 3, rectMain.Right, rectMain.Bottom - 6);
					}
				}
				if (_type == DvToolbarButtonType.Drop || _type == DvToolbarButtonType.Split) {
					DrawArrow(g, rectDrop, enabled ? SystemBrushes.ControlText : SystemBrushes.ControlDark);
				}
			}
			if (_image != null) {
				// rectMain is a copy, so narrowing it here only moves the image: a 32-wide Drop
				// button centres a 16-pixel image in its left 24 pixels, at X + 4.
				if (_type == DvToolbarButtonType.Drop)
					rectMain.Width -= DropArrowWidth;
				int imgX = rectMain.X + (rectMain.Width - _imageW) / 2;
				int imgY = rectMain.Y + (rectMain.Height - _imageH) / 2;
				if (!enabled)
					ControlPaint.DrawImageDisabled(g, _image, imgX, imgY, Color.Transparent);
				else
					g.DrawImage(_image, new Rectangle(imgX, imgY, _imageW, _imageH), new Rectangle(0, 0, _imageW, _imageH), GraphicsUnit.Pixel);
			}
		}
		private void DrawFlatButtonHelper(Graphics g, Rectangle rect, Rectangle rectMain, Rectangle rectDrop, bool enabled)
		{
			bool needDraw = true;

			// Flat buttons fill the whole rect with the Info colour when enabled and checked,
			// pressed or hot; otherwise they get no background and no split divider.
			if (!enabled) {
				needDraw = false;
			} else if (_checked) {
				g.FillRectangle(SystemBrushes.Info, rect);
			} else if (_mouseDown) {
				g.FillRectangle(SystemBrushes.Info, rect);
			} else if (_hotState) {
				g.FillRectangle(SystemBrushes.Info, rect);
			} else
				needDraw = false;

			if (_type == DvToolbarButtonType.FlatSplit)
				DrawFlatArrow(g, rectDrop, enabled ? SystemBrushes.ControlText : SystemBrushes.ControlDark);

			if (needDraw) {
				if (_type == DvToolbarButtonType.FlatSplit) {
					g.DrawLine(SystemPens.ControlDark, rectMain.Right, rectMain.Y, rectMain.Right, rectMain.Bottom);
				}
			}

			// The border is dark lines at both side edges plus a darker line one pixel inside the
			// right edge.
			if (_hasBorder) {
				g.DrawLine(SystemPens.ControlDark, new Point(rect.X, rect.Y), new Point(rect.X, rect.Bottom));
				g.DrawLine(SystemPens.ControlDark, new Point(rect.Right, rect.Y), new Point(rect.Right, rect.Bottom));
				g.DrawLine(SystemPens.ControlDarkDark, new Point(rect.Right - 1, rect.Y), new Point(rect.Right - 1, rect.Bottom));
			}

			if (_image != null) {
				int imgX = rectMain.X + (rectMain.Width - _imageW) / 2;
				// The image and caption use fixed vertical offsets of 8 and 45 pixels, not offset
				// by rect.Y, so the image sits above the caption.
				int txtY = 8;
				if (!enabled)
					ControlPaint.DrawImageDisabled(g, _image, imgX, txtY, Color.Transparent);
				else
					g.DrawImage(_image, new Rectangle(imgX, txtY, _imageW, _imageH), new Rectangle(0, 0, _imageW, _imageH), GraphicsUnit.Pixel);
			}

			// DRAW TEXT
			Size s = TextRenderer.MeasureText(_text, SystemFonts.DialogFont);

			// The caption is capped to the main width minus 6 and ended with an ellipsis if
			// longer; a 60-wide main part with text measuring 80 gives a 54-wide box at X + 3.
			if (s.Width > rectMain.Width - 6)
				s.Width = rectMain.Width - 6;
			int sx = rectMain.X + (rectMain.Width - s.Width) / 2;
			int sy = 45;
			Rectangle textRect = new Rectangle(sx, sy, s.Width, s.Height);
			TextFormatFlags format = TextFormatFlags.NoPrefix | TextFormatFlags.WordEllipsis;
			
			TextRenderer.DrawText(g, _text, SystemFonts.DialogFont, textRect, Color.Black, Color.Transparent, format);
		}
		private void DrawGradTextOnlyButtonHelper(Graphics g, Rectangle rect, bool enabled)
		{
				TextFormatFlags format = TextFormatFlags.NoPrefix;

				// The text is measured within the rect and centred in it.
				Size s = TextRenderer.MeasureText(_text, SystemFonts.DialogFont, new Size(rect.Width, rect.Height), format);
				int sx = rect.X + (rect.Width - s.Width) / 2;
				int sy = rect.Y + (rect.Height - s.Height) / 2;
				Rectangle textRect = new Rectangle(sx, sy, s.Width, s.Height);
				// Text fills too much space, reducing rect
				Rectangle roundRect;
				// The rounded backdrop takes the middle half of the height. It spans the full
				// width when the text leaves under 10 spare pixels; otherwise it pads the text by
				// 5 pixels on each side. Example: an 80x40 rect with text 50x15 gives a backdrop
				// at X + 10, Y + 10, 60 by 20.
				if (textRect.Width > rect.Width - 10)
					roundRect = new Rectangle(rect.X, rect.Y + rect.Height / 4, rect.Width, rect.Height / 2);
				else
					roundRect = new Rectangle(textRect.X - 5, rect.Y + rect.Height / 4, textRect.Width + 10, rect.Height / 2);

				GraphicsPath outerPath = WinControl.RoundRect(roundRect, 4, 1);
				Brush evenBrush = AtlasControls.GlassGradientBrush(_gradient1, _gradient2, roundRect);
				g.FillPath(evenBrush, outerPath);
				// Anti-aliasing is switched on only after the fill, for the outline, and it stays
				// set on g after this method returns.
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawPath(SystemPens.ControlDark, outerPath);

				if (s.Width > rect.Width - 6)
					s.Width = rect.Width - 6;
				
				TextRenderer.DrawText(g, _text, SystemFonts.DialogFont, textRect, Color.White, Color.Transparent, format);
		}

		private void DrawArrow(Graphics g, Rectangle rect, Brush brush)
		{
			// A downward triangle 5 wide and 5*2/3 = 3 high (integer division), centred in rect
			// and moved one pixel left; in an 8x24 rect it starts at X, Y + 10.
			int wid = 5;
			int hei = wid * 2 / 3;
			int x = rect.X + (rect.Width - wid) / 2 - 1;
			int y = rect.Y + (rect.Height - hei) / 2;
			Point[] points = { new Point(x, y), new Point(x + wid, y), new Point(x + wid / 2, y + hei) };
			g.FillPolygon(brush, points);
		}
		protected void DrawFlatArrow(Graphics g, Rectangle rect, Brush brush)
		{
			// The flat variant is a larger 7x4 triangle, centred without the one-pixel shift.
			int wid = 7;
			int hei = 4;
			int x = rect.X + (rect.Width - wid) / 2;
			int y = rect.Y + (rect.Height - hei) / 2;
			Point[] points = { new Point(x, y), new Point(x + wid, y), new Point(x + wid / 2, y + hei) };
			g.FillPolygon(brush, points);
		}
	}
}
