using System.Windows.Forms;

using System;
using System.Drawing;
using System.Drawing.Text;
using System.Security.Permissions;


using PelteMex.Atom;
using PelteMex.Themes;

#if !DESIGN
#endif

namespace PelteMex.AppManager
{
	/// <summary>
	/// SelectionFrame encapsulates the drawing and hit testing of a selected atom.
	/// It's pretty complex, handling all sorts of situations with minimal support from
	/// the atom classes.
	/// </summary>
	public class SelectionFrame
	{
		#region Members
		protected static Pen _borderPen;
		protected const int _frameWidth = 7;
		protected Style _style;

		protected Rectangle			_rectOutter;
		protected Rectangle			_rectInner;
		protected Rectangle[]		_rectResize;
		protected Point[][]			_arrows;
		protected int				_numRects;

		protected Caps				_caps;

		protected bool				_bInside;
		#endregion Members

		#region Interface
		public void Set(Rectangle rect, bool bInside)
		{
			Set(_style, rect, bInside);
		}

		// Members default to current setting
		public void Set(Rectangle rect)
		{
			Set(_style, rect, _bInside);
		}

		public void Set(Style style, Rectangle rect)
		{
			Set(style, rect, false);
		}

		public void Set(Style style, Rectangle rect, bool bInside)
		{
			_rectInner = rect;
			_rectOutter = _rectInner;
			_bInside = bInside;
			if (_bInside)
			{
				_rectInner.Inflate(-_frameWidth, -_frameWidth);
			}
			else
			{
				_rectOutter.Inflate(_frameWidth, _frameWidth);
			}

			Set(style);
		}

		public void Set(Style style)
		{
			_style = style;

			// Set Capabilities candidates
			_caps = Caps.None;
			_numRects = 0;
			if (_rectInner.Width > _frameWidth*2)
				AddCapabilities(Caps.HasNS);
			if (_rectInner.Height > _frameWidth*2)
				AddCapabilities(Caps.HasEW);
			if (IsSelectionStyle())
				AddCapabilities(Caps.IsSelection);
			if (IsResizeStyle())
				AddCapabilities(Caps.IsResize);

			// Set Resize rects
			if (HasCapability(Caps.IsResize) || _style == Style.Pointer)
			{
				_numRects = 4;
				if (HasCapability(Caps.HasNS))
					_numRects += 2;
				if (HasCapability(Caps.HasEW))
					_numRects += 2;
				_rectResize = new Rectangle[_numRects];

				const int handlesize = _frameWidth - 1;

				int iRect = 0;

				// NW resize
				_rectResize[iRect++] = new Rectangle(_rectOutter.X, _rectOutter.Y, handlesize, handlesize);

				// NE resize
				_rectResize[iRect++] = new Rectangle(_rectOutter.Right - _frameWidth, _rectOutter.Y, handlesize, handlesize);

				// SW resize
				_rectResize[iRect++] = new Rectangle(_rectOutter.X, _rectOutter.Bottom - _frameWidth, handlesize, handlesize);

				// SE resize
				_rectResize[iRect++] = new Rectangle(_rectOutter.Right - _frameWidth, _rectOutter.Bottom - _frameWidth, handlesize, handlesize);

				if (HasCapability(Caps.HasNS))
				{
					// N resize
					_rectResize[iRect++] = new Rectangle(_rectOutter.X + (_rectOutter.Width - _frameWidth) / 2, _rectOutter.Y, handlesize, handlesize);

					// S resize
					_rectResize[iRect++] = new Rectangle(_rectOutter.X + (_rectOutter.Width - _frameWidth) / 2, _rectOutter.Bottom - _frameWidth, handlesize, handlesize);
				}

				if (HasCapability(Caps.HasEW))
				{
					// E resize
					_rectResize[iRect++] = new Rectangle(_rectOutter.Right - _frameWidth, _rectOutter.Y + (_rectOutter.Height - _frameWidth) / 2, handlesize, handlesize);

					// W resize
					_rectResize[iRect++] = new Rectangle(_rectOutter.X, _rectOutter.Y + (_rectOutter.Height - _frameWidth) / 2, handlesize, handlesize);
				}
			}

			_arrows = null;
		}
		#endregion Interface

		#region Lifetime
		private SelectionFrame()
		{
		}

		public SelectionFrame(Style style, Rectangle rect)
		{
			Set(style, rect);
		}

		public SelectionFrame(Style style, Rectangle rect, bool bInside)
		{
			Set(style, rect, bInside);
		}
		#endregion Lifetime

		#region Drawing
		private bool IsSelectionStyle()
		{
			return (_style == Style.FirstSelection || _style == Style.FirstSelectionResize || _style == Style.Selection || _style == Style.SelectionResize) ? true : false;
		}

		private bool IsResizeStyle()
		{
			return (_style == Style.GhostResize || _style == Style.FirstSelectionResize || _style == Style.SelectionResize) ? true : false;
		}
		#endregion Drawing

		/// <summary>
		/// Available capabilities (options, helpers)
		/// </summary>
		protected enum Caps : byte
		{
			None = 0,
			HasNS = 1,
			HasEW = 2,
			IsSelection = 4,
			IsResize = 8,
		}

		/// <summary>
		/// Visual style of the selection frame
		/// </summary>
		public enum Style
		{
			Ghost,
			GhostResize,
			FirstSelection,
			FirstSelectionResize,
			Selection,
			SelectionResize,
			Pointer,
		}

		private bool HasCapability(Caps capability)
		{
			return (_caps & capability) == capability ? true : false;
		}

		private void AddCapabilities(Caps eCapabilities)
		{
			_caps |= eCapabilities;
		}

		private void RemoveCapabilities(Caps eCapabilities)
		{
			_caps = (Caps)((byte)_caps & (byte)(~(byte)eCapabilities));
		}

		protected void CreateArrows()
		{
			if (_arrows == null)
			{
				_arrows = new Point[9][];
				for (int i = 0; i < _arrows.Length; i++)
				{
					_arrows[i] = new Point[3];
				}
			}

			int iArrow = 0;

			_arrows[iArrow][0] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Y+(_rectResize[iArrow].Height/2));
			_arrows[iArrow][1] = new Point(_rectResize[iArrow].X+(_rectResize[iArrow].Width/2), _rectResize[iArrow].Y);
			_arrows[iArrow][2] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Bottom);
			++iArrow;

			_arrows[iArrow][0] = new Point(_rectResize[iArrow].X+(_rectResize[iArrow].Width/2), _rectResize[iArrow].Y);
			_arrows[iArrow][1] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Y+(_rectResize[iArrow].Height/2));
			_arrows[iArrow][2] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Bottom);
			++iArrow;

			_arrows[iArrow][0] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Y+(_rectResize[iArrow].Height/2));
			_arrows[iArrow][1] = new Point(_rectResize[iArrow].X+(_rectResize[iArrow].Width/2), _rectResize[iArrow].Bottom);
			_arrows[iArrow][2] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Y);
			++iArrow;

			_arrows[iArrow][0] = new Point(_rectResize[iArrow].X+(_rectResize[iArrow].Width/2), _rectResize[iArrow].Bottom);
			_arrows[iArrow][1] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Y+(_rectResize[iArrow].Height/2));
			_arrows[iArrow][2] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Y);
			++iArrow;

			if (HasCapability(Caps.HasNS))
			{
				_arrows[iArrow][0] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Y);
				_arrows[iArrow][1] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Y);
				_arrows[iArrow][2] = new Point(_rectResize[iArrow].X+(_rectResize[iArrow].Width/2), _rectResize[iArrow].Bottom);
				++iArrow;

				_arrows[iArrow][0] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Bottom);
				_arrows[iArrow][1] = new Point(_rectResize[iArrow].X+(_rectResize[iArrow].Width/2), _rectResize[iArrow].Y);
				_arrows[iArrow][2] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Bottom);
				++iArrow;
			}
			if (HasCapability(Caps.HasEW))
			{
				_arrows[iArrow][0] = new Point(_rectResize[iArrow].Right,_rectResize[iArrow].Y);
				_arrows[iArrow][1] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Bottom);
				_arrows[iArrow][2] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Y+(_rectResize[iArrow].Height/2));
				++iArrow;

				_arrows[iArrow][0] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Bottom);
				_arrows[iArrow][1] = new Point(_rectResize[iArrow].X, _rectResize[iArrow].Y);
				_arrows[iArrow][2] = new Point(_rectResize[iArrow].Right, _rectResize[iArrow].Y+(_rectResize[iArrow].Height/2));
				++iArrow;
			}
		}

		public void Draw(Graphics g)
		{
			if (_style == Style.Pointer)
			{
				if (_arrows == null)
					CreateArrows();
			}
			else
			{
				if (_arrows != null)
					_arrows = null;
			}

			bool bSelected	= HasCapability(Caps.IsSelection);
			bool bResize	= HasCapability(Caps.IsResize);

			if (bSelected)
			{
				// Draw selected border
				Rectangle rectBorder = _rectOutter;
				int border = 3;
				rectBorder.Inflate(-border, -border);
				ThemeHelper.DrawInterleaveBorder(g, rectBorder, border / 2, Color.Red, Color.Yellow);
			}
			else if ((_style & Style.Pointer) == 0)
			{
				// Draw unselected border
				ControlPaint.DrawSelectionFrame(g, true, _rectOutter, _rectInner, Color.White);
			}

			if (bResize)
			{
				// Draw resize rects
				Brush brushFill = bSelected ? (_style == Style.FirstSelectionResize ? Brushes.Yellow : Brushes.Black) : Brushes.White;
				int i;
				for (i = 0; i < _rectResize.Length; i++)
				{
					if (i < 4)
						g.FillEllipse(brushFill, _rectResize[i]);
					else
						g.FillRectangle(brushFill, _rectResize[i]);
				}

				Pen penBorder = bSelected ? Pens.Red : Pens.Black;
				for (i = 0; i < _rectResize.Length; i++)
				{
					if (i < 4)
						g.DrawEllipse(penBorder, _rectResize[i]);
					else
						g.DrawRectangle(penBorder, _rectResize[i]);
				}
			}
			else if (_style == Style.Pointer)
			{
				for (int i = 0; i < _rectResize.Length; i++)
				{
					g.FillPolygon(Brushes.White, _arrows[i]);
					g.DrawPolygon(Pens.Black, _arrows[i]);
				}
			}
		}

		public void Invalidate(Atom.Atom displayAtom)
		{
			if (displayAtom == null)
				return;

			// main frame rect
			displayAtom.Invalidate(_rectOutter);

			// resize rects
			if (_rectResize != null)
			{
				// The ResizeRect is offset outside of the _rectOutter
				if (_rectResize[0].Width > _rectOutter.Width ||
					_rectResize[0].Height > _rectOutter.Height)
				{
					foreach (Rectangle resizeRect in _rectResize)
					{
						displayAtom.Invalidate(resizeRect);
					}
				}
			}
		}

		public bool Contains(Point p)
		{
			return _rectOutter.Contains(p);
		}

		public bool ContainsInner(Point p)
		{
			return _rectInner.Contains(p);
		}
		public bool HitTest(Point p, ref ResizeMode mode)
		{
			if (_rectInner.Contains(p))
			{
				mode = ResizeMode.ResizeNone;
				return true;
			}

			if (_rectOutter.Contains(p) == false)
				return false;

			if (HasCapability(Caps.IsResize))
			{
				ResizeMode [] resizeModes = new ResizeMode[] {
													ResizeMode.ResizeNW,
													ResizeMode.ResizeNE,
													ResizeMode.ResizeSW,
													ResizeMode.ResizeSE,
													ResizeMode.ResizeN,
													ResizeMode.ResizeS,
													ResizeMode.ResizeE,
													ResizeMode.ResizeW };
				if (!HasCapability(Caps.HasNS))
				{
					resizeModes[4] = ResizeMode.ResizeE;	// N == E
					resizeModes[5] = ResizeMode.ResizeW;	// S == W
				}

				for (int iRect = 0; iRect < _numRects; iRect++)
				{
					if (_rectResize[iRect].Contains(p))
					{
						mode = resizeModes[iRect];
						return true;
					}
				}
			}

			mode = ResizeMode.ResizeNone;
			return true;	// Yes, this is technically correct. The frame contains the point.
		}
	}
}
