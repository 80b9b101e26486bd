/*
 * Holds one menu entry's text, image, tag and state, and draws it. The constructor turns the item
 * type into fixed layout numbers. OnDraw uses those same numbers to place the highlight, image and
 * text. GetDragObject and GetDragImage hand out the Tag and Image for dragging, and OnSelected
 * raises Selected. Subclasses can override the width, drawing, drag data and HasSubMenu.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace PelteMex.WinControls
{
	/// <summary>
	/// Menu entry whose margins, image size and line height depend on the item type; the default
	/// type has no image area and all three are zero.
	/// </summary>
	public class DvMenuItem
	{
		public event EventHandler Selected;
		public string Text;
		public Image Image;
		public object Tag;
		public State State;
		public bool CanDrag;
		private int _margin;
		private int _imageSize;
		private int _lineHeight;
		private DvMenuItemType _type;
		public virtual bool HasSubMenu { get { return false; } }

		/// <summary>
		/// True only while at least one handler is subscribed to Selected.
		/// </summary>
		public bool HasSelectedHandler { get { return (Selected != null); } }

		public int Margin { get { return _margin; } }
		public int ImageSize { get { return _imageSize; } }
		public int LineHeight { get { return _lineHeight; } }
		public DvMenuItem(string text, Image image, object tag)
			: this(text, image, tag, DvMenuItemType.Normal)
		{
		}
		public DvMenuItem(string text, Image image, object tag, DvMenuItemType type)
		{
			Text = text;
			Image = image;
			Tag = tag;
			State = State.Normal;
			_type = type;
			switch (_type)
			{
				// Example: a 24-pixel image inset by a 3-pixel margin needs 3 + 24 + 3 = 30, which
				// matches the line height.
				case DvMenuItemType.RoundedWithImage:
				case DvMenuItemType.BUTTON:
					_margin = 3;
					_imageSize = 24;
					_lineHeight = 30;
					break;
				// Here 7 + 24 + 7 = 38, so the line height again fits the image with one margin
				// above it and one below.
				case DvMenuItemType.FlatWithImage:
					_margin = 7;
					_imageSize = 24;
					_lineHeight = 38;
					break;
				default:
					_margin = 0;
					_imageSize = 0;
					_lineHeight = 0;
					break;
			}
		}
		public virtual object GetDragObject()
		{
			return Tag;
		}
		public virtual Image GetDragImage()
		{
			return Image;
		}
		/// <summary>
		/// Adds 6 pixels for the 3-pixel padding each side used when drawing.
		/// </summary>
		public virtual int GetWidth(Graphics g)
		{
			return WinControl.MeasureText(g, Text, SystemFonts.MenuFont).Width + 6;
		}

		public virtual void OnDraw(Graphics g, Rectangle rect, bool curItem)
		{
			switch (_type)
			{
				case DvMenuItemType.FlatWithImage:
					if (curItem)
						g.FillRectangle(SystemBrushes.Info, rect);
					if (Image != null)
					{
						// Only the flat type asks for bicubic scaling; the rounded type draws with
						// whatever mode the Graphics already has.
						g.InterpolationMode = InterpolationMode.HighQualityBicubic;
						// The source rectangle is the whole image, so any image size is scaled
						// into the ImageSize square at the margin offset.
						g.DrawImage(Image, new Rectangle(rect.X + Margin, rect.Y + Margin, ImageSize, ImageSize),
							new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
					}
					// Text starts after margin, image and margin; the width also drops one more
					// margin on the right.
					rect.X += Margin + ImageSize + Margin;
					rect.Width -= (Margin + ImageSize + Margin + Margin);
					WinControl.DrawText(g, Text, rect, SystemFonts.MenuFont, SystemColors.MenuText, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
					break;
				case DvMenuItemType.RoundedWithImage:
				case DvMenuItemType.BUTTON:
					if (curItem)
					{
						GraphicsPath path = WinControl.RoundRect(rect, 4, 1);
						Brush brush = AtlasControls.MenuGradientBrush(rect);
						g.FillPath(brush, path);
						// Anti-aliasing is set after the fill, so only the outline is smoothed.
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.DrawPath(SystemPens.ControlDark, path);
					}
					if (Image != null)
					{
						g.DrawImage(Image, new Rectangle(rect.X + Margin, rect.Y + Margin, ImageSize, ImageSize),
							new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
					}
					// With margin 3 and image 24, the text starts 30 pixels in and the width
					// shrinks by 33.
					rect.X += Margin + ImageSize + Margin;
					rect.Width -= (Margin + ImageSize + Margin + Margin);
					WinControl.DrawText(g, Text, rect, SystemFonts.MenuFont, SystemColors.MenuText, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
					break;
				default:
					if (curItem)
						g.FillRectangle(SystemBrushes.MenuHighlight, rect);
					// Insets the text 3 pixels on each side, matching the 6 pixels GetWidth adds.
					rect.X += 3;
					rect.Width -= 6;
					// A highlighted item uses the highlight text colour against the MenuHighlight
					// fill.
					WinControl.DrawText(g, Text, rect, SystemFonts.MenuFont, (curItem) ? SystemColors.HighlightText : SystemColors.MenuText, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
					break;
			}
		}
		public virtual void OnSelected()
		{
			// Does nothing when no handler is subscribed.
			if (Selected != null)
				Selected(this, EventArgs.Empty);
		}
	}
}
