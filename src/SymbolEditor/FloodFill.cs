using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;

namespace SymbolEditor
{
	/// <summary>
	/// Scanline flood fill on a 32bpp ARGB bitmap using locked bits. The region is either
	/// 4-connected from a seed, or every matching pixel when not continuous.
	/// </summary>
	public class FloodFill
	{
		class line_node /* LinkedList struct for pixel runs on a line */
		{
			public int			x1, x2; /* Horizontal Segment beginning/ending X coordinate */
			public int			y;      /* Horizontal Segment Y coordinate                  */
			public int			dy;     /* Y direction of segment in previous line          */
			public line_node	next;
			public line_node	prev;
		};

		private const int CLR_INVALID = 0;

		line_node _visitList;
		line_node _lineList;
		line_node _freeList;

		line_node _findNext;
		BitmapData _bmpData;

		private int	_minX;
		private int	_minY;
		private int	_maxX;
		private int	_maxY;
		private IntPtr _interpolateTbl;
		private IntPtr _multiplyTbl;

		uint		_testMask;
		uint		_testClr;
		uint		_testAlpha;

		uint		_fillClr;
		bool		_blend;
		bool		_erase;

		int _lastY;

		public FloodFill()
		{

		}

		~FloodFill()
		{
			while (_freeList != null)
			{
				line_node n	= _freeList.next;
				_freeList = null;
				_freeList = n;
			}
		}

		public Rectangle Fill(Bitmap bmp, Rectangle? clip_rect, int x, int y, Color color, bool continuous)
		{
			return _Fill(bmp, clip_rect, x, y, color, continuous, false);
		}

		public Rectangle Erase(Bitmap bmp, Rectangle? clip_rect, int x, int y, byte strength, bool continuous)
		{
			// The strength becomes the alpha of an otherwise zero colour, and the colour channels
			// are ignored.
			return _Fill(bmp, clip_rect, x, y, Color.FromArgb(strength << 24), continuous, true);
		}

		private Rectangle _Fill(Bitmap bmp, Rectangle? clip_rect, int x, int y, Color color, bool continuous, bool erase)
		{
			if (bmp == null)
				return new Rectangle();

			_fillClr	= (uint)color.ToArgb();
			byte fillAlpha = (byte)((_fillClr & 0xFF000000) >> 24);
			// A zero-alpha fill changes nothing, so it returns an empty rectangle before the
			// bitmap is locked.
			if (fillAlpha == 0) // we're drawing full transparency so abort now
				return new Rectangle();

			// _lastY steers PopLine to prefer the row it just filled. It must be reset on every
			// call.
			_lastY		= -1;
			_findNext	= null;

			AlphaBlit.init();
			_interpolateTbl	= AlphaBlit.InterpolateTbl;
			_multiplyTbl	= AlphaBlit.MultiplyTbl;

			// Every exit after this point must go through Return so the bits get unlocked.
			_bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			// A seed outside the bitmap returns before this read.
			if ((x < 0) || (y < 0) || (x >= bmp.Width) || (y >= bmp.Height))
				return Return(bmp, false);
			uint targetClr = GetPixel(x, y);
			byte targetAlpha = (byte)((targetClr & 0xFF000000) >> 24);
			if (erase)
			{
				if (targetAlpha == 0)
					return Return(bmp, false);
				
				// Each colour channel is nudged by one, so the erase colour never matches the
				// target colour and the test below cannot stop the erase.
				_fillClr = EraseColor(targetClr, fillAlpha);
			}
			_erase = erase;

			if (targetAlpha == 0)
			{
				// clicked on transparent pixel - check alpha and opacity only
				_testMask	= 0xFF000000;
				_testClr	= 0x00000000;
				_testAlpha  = 0xFF000000;
				_blend		= false;
			}
			else
			{
				// clicked on non-transparent pixel - check color and opacity only
				_testMask	= 0x00FFFFFF;
				_testClr	= targetClr & _testMask;
				_testAlpha	= 0x00000000;
				if (fillAlpha == 255)
					_blend = false;
				else
				{
					_blend		= true;
					// When not erasing, for a partial alpha the fill colour is premixed with the
					// target colour, so the region ends up with a single uniform colour.
					if (!_erase)
						_fillClr	= BlendColor(_fillClr, targetClr, fillAlpha);
				}
			}

			// If the fill colour would itself match the test, the fill would loop forever over its
			// own output, so it stops here.
			if (!_erase && ((_fillClr & _testMask) == _testClr) && ((_fillClr & 0xFF000000) != _testAlpha))
			{
				/* Nothing to fill
					* - Fill color = new color
					* - filling a color other than transparency
					*/
				return Return(bmp, false);
			}

			// get clip rectangle
			int right	= bmp.Width		- 1;
			int bottom	= bmp.Height	- 1;
			int left		= 0;
			int top		= 0;
			if (clip_rect != null)
			{
				// Each clip edge is used only when it lies inside the bitmap. Otherwise the bitmap
				// edge stays. The clip's right and bottom are exclusive, the limits here inclusive.
				if ((clip_rect.Value.Left > 0) && (clip_rect.Value.Left < right))
					left		= clip_rect.Value.Left;
				if ((clip_rect.Value.Right > 0) && (clip_rect.Value.Right <= right))
					right		= clip_rect.Value.Right - 1;
				if ((clip_rect.Value.Top > 0) && (clip_rect.Value.Top < bottom))
					top			= clip_rect.Value.Top;
				if ((clip_rect.Value.Bottom > 0) && (clip_rect.Value.Bottom <= bottom))
					bottom	= clip_rect.Value.Bottom - 1;
			}

			if ((x < left) || (right < x) || (y < top) || (bottom < y))
				return Return(bmp, false);

			if (!continuous)
			{
				for (y = top; y <= bottom; ++y)
				{
					// The non-continuous mode scans every row of the clip area and fills each
					// matching run.
					for (x = left; x < right; )
					{
						/* Find left bounds */
						x = SearchRight(x, y, right);
						/* Is there a match at this row? */
						if (x <= right)
						{
							int xStart = ScanRight(x, y, right);
							/* Fill matches */
							DrawHorizontalLine(x, xStart-1, y);
						
							/* don't check again, we know that segment is filled now */
							x = xStart;
						}
					}
				}

				// return bounds
				_minX = left;
				_maxX = right;
				_minY = top;
				_maxY = bottom;
				return Return(bmp, true);
			}

			MakeList();	/* Make sure a free segment node is available */

			_minX = _maxX = x;
			_minY = _maxY = y;

			// The seed run is pushed twice, once for each vertical direction. The copy at y+1 with
			// dy -1 is popped first and rescans the seed row.
			int oldx1 = ScanLeft(x, y, left) + 1;
			int oldx2 = ScanRight(x, y, right) - 1;
			PushLine(oldx1, oldx2, y, 1);
			PushLine(oldx1, oldx2, ++y, -1);	// Seed segment (popped 1st)
			while (_lineList != null)
			{
				int x1, x2, dy;
				PopLine(out x1, out x2, out y, out dy);
				// Each stack entry holds its parent row, and the row to fill is the parent row
				// plus dy.
				y = y + dy;

				// outside vertical bounds
				if ((y < top) || (bottom < y))
					continue;

				if (x1 < _minX)		_minX = x1;
				if (x2 > _maxX)	_maxX = x2;
				if (y < _minY)		_minY = y;
				else if (y > _maxY)	_maxY = y;

				oldx1 = ScanLeft(x1, y, left) + 1;
				// If the pixel under the parent's left end matches, the run is extended to the
				// left past the parent.
				if (oldx1 <= x1)
				{
					oldx2 = ScanRight(x1+1, y, right) - 1;
					DrawHorizontalLine(oldx1, oldx2, y);

					// A run within one pixel of the parent's extent cannot reach unvisited area
					// back toward the parent, so it is pushed only forward.
					if (((x1 - 1) <= oldx1) && (oldx2 <= (x2 + 1)))
					{// Segment lies within the parent segment - no leaks possible
						PushLine(oldx1, oldx2, y, dy); // set new line in same direction
					}
					else
					{
						if (oldx1 == x1)
							// starts at the parent's left: only the right overhang leaks back
							PushLine(x2 + 2, oldx2, y, -dy);	// leak side
						else if (oldx2 == x2)
							// ends at the parent's right: only the left overhang leaks back
							PushLine(oldx1, x1 - 2, y, -dy);		// leak side
						else
							// else push full extents back
							PushLine(oldx1, oldx2, y, -dy);		// leak side

						PushLine(oldx1, oldx2, y, dy);			// next scan side
					}
					// Moves past the filled run plus one pixel, which the scan already found to be
					// non-matching.
					++oldx2;
				}
				else
					oldx2 = x1; // start searching from parent's left

				/* Scan the rest of the parent segment's extent on the current line. */
				while (oldx2 < x2)
				{
					// Finds the next matching pixel under the remaining part of the parent run.
					oldx2 = SearchRight(oldx2 + 1, y, x2);
					if (oldx2 <= x2)
					{
						oldx1 = oldx2;
						oldx2 = ScanRight(oldx1+1, y, right) - 1;
						DrawHorizontalLine(oldx1, oldx2, y);

						if (oldx2 <= (x2 + 1))
						{
							/* not longer than parent run */
							PushLine(oldx1, oldx2, y, dy);
						}
						else
						{
							/* longer than parent run: segment will leak this way */
							PushLine(oldx1, oldx2, y, -dy);
							PushLine(oldx1, oldx2, y, dy);
						}
						++oldx2;
					}
				}
			}
			FreeList();

			return Return(bmp, true);
		}

		/// <summary>
		/// Unlocks the bitmap. On failure it returns an empty rectangle, and on success it returns
		/// the inclusive min and max as right and bottom.
		/// </summary>
		private Rectangle Return(Bitmap bmp, bool success)
		{
			if (_bmpData != null)
				bmp.UnlockBits(_bmpData);

			if (success == false)
				return new Rectangle();
			else
				return Rectangle.FromLTRB(_minX, _minY, _maxX, _maxY);
		}

		private uint BlendColor(uint clr1, uint clr2, byte alpha)
		{
			uint r1 = (clr1 & 0x00FF0000) >> 16;
			uint r2 = (clr2 & 0x00FF0000) >> 16;
			uint g1 = (clr1 & 0x0000FF00) >> 8;
			uint g2 = (clr2 & 0x0000FF00) >> 8;
			uint b1 = (clr1 & 0x000000FF);
			uint b2 = (clr2 & 0x000000FF);
	
			// A linear mix of the two colours. With alpha 128, 200 over 0 gives 128*200/255 = 100.
			r1 = (uint)(r1 * alpha + r2 * (255 - alpha)) / 255;
			g1 = (uint)(g1 * alpha + g2 * (255 - alpha)) / 255;
			b1 = (uint)(b1 * alpha + b2 * (255 - alpha)) / 255;

			return ((uint)alpha << 24) | (r1 << 16) | (g1 << 8) | b1;
		}

		private uint EraseColor(uint color, byte alpha)
		{
			int r = ((int) color & 0x00FF0000) >> 16;
			int g = ((int) color & 0x0000FF00) >>  8;
			int b = ((int) color & 0x000000FF);
	
			r += r < 255 ? 1 : -1;
			g += g < 255 ? 1 : -1;
			b += b < 255 ? 1 : -1;

			return ((uint)alpha << 24) | (uint)(r << 16) | (uint)(g << 8) | (uint)b;
		}

		private unsafe uint GetPixel(int x, int y)
		{
			return *((uint *) _bmpData.Scan0 + y * _bmpData.Width + x);
		}

		private unsafe void DrawHorizontalLine(int x1, int x2, int y)
		{
			uint* ptr = (uint *) _bmpData.Scan0 + y * _bmpData.Width + x1;
			if (x1 < _minX)	_minX = x1;
			if (x2 > _maxX)	_maxX = x2;
			if (_blend)
			{
				// The lookup table is indexed by the existing alpha in the high byte and the
				// inverse fill alpha in the low byte, giving 256*256 entries.
				byte* tbl = _erase ? (byte *) _multiplyTbl : (byte *) _interpolateTbl;
				while (x1 <= x2)
				{
					uint clr = *ptr;
					uint a =  tbl[((clr & 0xFF000000) >> 16) | (255 - (_fillClr >> 24))];
					*ptr = (_fillClr & 0x00FFFFFF) | (a << 24);
					++x1;
					++ptr;
				}
			}
			else if (_erase)
			{
				while (x1 <= x2)
				{
					uint clr = *ptr;
					*ptr = (_fillClr & 0x00FFFFFF) | ((~_fillClr) & 0xFF000000);
					++x1;
					++ptr;
				}
			}
			else
			{
				while (x1 <= x2)
				{
					*ptr = _fillClr;
					++x1;
					++ptr;
				}
			}
		}

		private unsafe int ScanLeft(int x, int y, int xmin)
		{
			uint* ptr = (uint *) _bmpData.Scan0 + y * _bmpData.Width + x;
			while (x >= xmin)
			{
				uint c = *ptr;
				// A pixel stops the run when its masked colour differs or its alpha equals the
				// excluded alpha.
				if ((c & _testMask) != _testClr || (c & 0xFF000000) == _testAlpha)
					return x;

				--x;
				--ptr;
			}
			// Returns one pixel past the limit when the whole span matches, so callers add or
			// subtract one.
			return xmin - 1;
		}

		private unsafe int SearchLeft(int x, int y, int xmin)
		{
			uint* ptr = (uint *) _bmpData.Scan0 + y * _bmpData.Width + x;
			while (x >= xmin)
			{
				uint c = *ptr;
				if ((c & _testMask) == _testClr && (c & 0xFF000000) != _testAlpha)
					return x;

				--x;
				--ptr;
			}
			return xmin - 1;
		}

		private unsafe int ScanRight(int x, int y, int xmax)
		{
			uint* ptr = (uint *) _bmpData.Scan0 + y * _bmpData.Width + x;
			while (x <= xmax)
			{
				uint c = *ptr;
				if ((c & _testMask) != _testClr || (c & 0xFF000000) == _testAlpha)
					return x;

				++x;
				++ptr;
			}
			return xmax + 1;
		}

		private unsafe int SearchRight(int x, int y, int xmax)
		{
			uint* ptr = (uint *) _bmpData.Scan0 + y * _bmpData.Width + x;
			while (x <= xmax)
			{
				uint c = *ptr;
				if ((c & _testMask) == _testClr && (c & 0xFF000000) != _testAlpha)
					return x;

				++x;
				++ptr;
			}
			return xmax + 1;
		}

		void MakeList()
		{
			if (_freeList == null)
				_freeList = new line_node();
		}

		void FreeList()
		{
			while (_lineList != null)
			{
				line_node n = _lineList.next;
				_lineList.next = _freeList;
				_freeList = _lineList;
				_lineList = n;
			}

			while (_visitList != null)
			{
				line_node n = _visitList.next;
				_visitList.next = _freeList;
				_freeList = _visitList;
				_visitList = n;
			}
		}

		void PushLine(int x1, int x2, int y, int dy)
		{
			line_node mem = _freeList;
			
			if (mem != null)
				_freeList = _freeList.next;
			else
				mem = new line_node();

			// push new segment onto stack
			mem.x1	= x1;
			mem.x2	= x2;
			mem.y	= y;
			mem.dy	= dy;
			mem.next= _lineList;
			_lineList = mem;
		}

		void PopLine(out int x1, out int x2, out int y, out int dy)
		{
			if (_lineList == null)
			{
				x1 = x2 = y = dy = 0;
				return;
			}
			
			// Find top horizontal line where last flooded
			line_node prevTop = _lineList;
			// The search starts after the head. If the head is on _lastY it is missed here, but it
			// is still taken by the fallback below.
			line_node top = _lineList.next;
			while (top != null)
			{
				if (top.y == _lastY)
					break;

				prevTop = top;
				top	= top.next;
			}

			if (top != null)
			{
				prevTop.next = top.next;
				if (prevTop.next != null)
					prevTop.next.prev = prevTop;
				x1 = top.x1;
				x2 = top.x2;
				y  = top.y;
				dy = top.dy;
			}
			else
			{
				x1 = _lineList.x1;
				x2 = _lineList.x2;
				y  = _lineList.y;
				dy = _lineList.dy;
				top	= _lineList;
				_lineList	= _lineList.next;
				if (_lineList != null)
					_lineList.prev = null;
			}

			// Popped nodes return to the free list for reuse by PushLine.
			top.next = _freeList;
			_freeList = top;

			_lastY = y;
		}

		void PushVisitedLine(int x1, int x2, int y)
		{
			line_node mem = _freeList;
			
			if (mem != null)
				_freeList = _freeList.next;
			else
				mem = new line_node();

			// push new segment onto stack
			mem.x1		= x1;
			mem.x2		= x2;
			mem.y		= y;
			mem.next	= _visitList;
			_visitList = mem;
		}

		/* Checks whether the segment lies within a line of the visited list.
		 * Lines of the pending line list are not checked.
		 */
		bool IsRevisit(int x1, int x2, int y)
		{
			line_node mem = _visitList;
			while (mem != null)
			{
				if ((mem.y == y) && (mem.x1 <= x1) && (x2 <= mem.x2))
					break;
				mem = mem.next;
			}
			return mem != null;
		}

		line_node FindNextLine(int x1, int x2, int y)
		{
			if (_findNext == null)
				_findNext = _lineList;

			line_node ret = _findNext;
			while (ret != null)
			{
				// Matches pending segments whose target row is y and whose left end lies in the
				// range from just after x1 up to x2.
				if ((ret.y + ret.dy == y) && (x1 < ret.x1) && (ret.x1 <= x2))
				{
					_findNext = ret.next;
					return ret;
				}
				ret = ret.next;
			}
			_findNext = null;
			return null;
		}

		void PopThis(line_node node)
		{
			if (_lineList == null)
			return;
			
			if (node.prev != null)
			{
				line_node prevThis = node.prev;
				prevThis.next = node.next;
				if (prevThis.next != null)
					prevThis.next.prev = prevThis;
			}
			else
			{
				_lineList = _lineList.next;
				if (_lineList != null)
					_lineList.prev = null;
			}

			node.next = _freeList;
			_freeList = node;
		}

		/* if any points outside parent segment are found use them to find other horizontal lines
		 * instead of pushing them
		 */
		void PushOpposite(int OldX1, int OldX2, int x1, int x2, int y, int dy)
		{
			line_node opp = FindNextLine(x1, x2, y);
			if (opp == null)
			{
				if (x1 < --OldX1)	PushLine(x1, --OldX1, y, -dy);
				if (x2 > ++OldX2)	PushLine(++OldX2, x2, y, -dy);
			}
			else
			{
				if (x1 < --OldX1)	PushLine(x1, --OldX1, y, -dy);
				OldX1 = x2+1;
				do
				{
					if (++OldX2 < opp.x1 - 2)// Check right of this part of segment
						PushLine(++OldX2, opp.x1-2, y, -dy);

					OldX2 = opp.x2;	// skip over processed part of seqment
					if (OldX2 > OldX1)	// Check for segment left-over
						opp.x1 = ++OldX1;
					else				// if no left-over of opposite of this part of segment is filled
						PopThis(opp);
					opp = FindNextLine(x1, x2, y);
				} while (opp != null);
				if (++OldX2 < x2)	PushLine(OldX2, x2, y, -dy);
			}
			PushVisitedLine(x1, x2, y);
		}
	}
}
