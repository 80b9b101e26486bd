/*
 * Implements a themed scroll control that can act as a classic scroll bar, a track bar, a pair of
 * spin buttons or a drag bar, depending on combined ScrollStyle flags. SetClientRects derives the
 * arrow, track and thumb rectangles from the client area. SetValue is the one place where a value
 * is clamped to _minVal.._maxVal + 1 - _pageSize, the thumb is sized and placed, a redraw is
 * requested and ValueChanged is raised. Mouse handlers record the pressed part in _mousePart, step
 * once at once and arm _btnTimer, whose ticks repeat the step while _mouseDown holds; thumb drags
 * map pixel positions back to values through SetPos. Notifications and off-thread redraws go
 * through the SynchronizationContext captured at construction, and Load and Save persist range,
 * step sizes and style as XML around the base class's element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using PelteMex.Atlas;
using PelteMex.WinControls;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Themes;
using System.Threading;
using System.Timers;
using PelteMex.Interfaces;

namespace PelteMex.Atom
{
	//******************************************************************************
	//**
	//** DvScrollBar
	//**
	//******************************************************************************

	public class DvScrollBar : AtomClosed
	{
		#region Static

		/// <summary>
		/// Handler for a Hold selection on a track bar; the int it returns is assigned to Value,
		/// taking the place of the built-in number picker dialog.
		/// </summary>
		public delegate int OpenNumberPicker(object sender);

		/// <summary>
		/// Flags combine one orientation with optional modifiers, e.g. Horizontal | TrackBar.
		/// Layout and drawing test only Horizontal, so any style without it is laid out vertically.
		/// TrackBar and DragBar remove the arrows, Spin removes the track and thumb, and
		/// NoPageScroll makes a track click jump the thumb instead of paging.
		/// </summary>
		[Flags]
		public enum ScrollStyle
		{
			Horizontal		= 0x0001,
			Vertical		= 0x0002,
			NoPageScroll	= 0x0004,
			TrackBar		= 0x0008,
			Spin			= 0x0010,
			DragBar			= 0x0020
		}

		/// <summary>
		/// Passed down to DrawPart, where Release stops a track bar from drawing its track.
		/// </summary>
		protected enum MouseEvent { None, Click, Move, Release }

		/// <summary>
		/// ArrowMinus and ArrowPlus double as indexes into _arrowRect and as screen model item ids.
		/// Thumb and MaxScrollArrow share the value 2, and the code uses MaxScrollArrow for the
		/// thumb. None means no press is in progress.
		/// </summary>
		protected enum ScrollPart
		{
			ArrowMinus		= 0,
			ArrowPlus		= 1,
			MaxScrollArrow	= 2,
			Thumb			= 2,
			PageMinus		= 3,
			PagePlus		= 4,
			None			= 5
		}

		/// <summary>
		/// Element name written by Save and reported through XmlNode_ObjectProp.
		/// </summary>
		public static string XmlNode_Object = "DvScrollBar";

		#endregion

		#region XML Node Constants
		#endregion

		#region Private Members

		/// <summary>
		/// Written as the version attribute by Save.
		/// </summary>
		private readonly string _currentVersion = "1.0";

		/// <summary>
		/// Applies only to resizing thumbs: SetValue raises a proportional thumb shorter than this
		/// to this length, then caps it at the track length.
		/// </summary>
		protected int _minThumbLen = 10;			// minimum length of scrollbar thumb
		protected int _arrowSize = 17;				// width/height of scrollbar end caps (assumed to be equal for an non-theme scenario)
											
		/// <summary>
		/// Both are milliseconds, the unit of System.Timers.Timer.Interval; OnMouseDown arms
		/// _btnTimer with the first delay and _btnTimerElapsed switches it to the repeat delay.
		/// </summary>
		protected int _firstPressDelay = 400;		// delay after a scroll event is first triggered before repeated events start
		protected int _repeatDelay = 50;			// interval between repeated scroll events

		/// <summary>
		/// Entries the property pane lists for this object, handed out by GetPropertyEnumerator.
		/// </summary>
		private PropertyPaneProperty[] _properties = new PropertyPaneProperty[]
		{
			new PropertyPaneProperty("SubClassId",		PropertyItem.SubclassID),
			new PropertyPaneProperty("Hidden",			PropertyItem.Hidden),
			new PropertyPaneProperty("Disabled",		PropertyItem.Disabled),
			new PropertyPaneProperty("Locked",			PropertyItem.Locked),
			new PropertyPaneProperty("Name",			PropertyItem.Name),
			new PropertyPaneProperty("Style",			PropertyItem.Tag),
			new PropertyPaneProperty("Value",			PropertyItem.Tag),
			new PropertyPaneProperty("MaxVal",			PropertyItem.Tag),
			new PropertyPaneProperty("MinVal",			PropertyItem.Tag),
			new PropertyPaneProperty("Increment",		PropertyItem.Tag),
			new PropertyPaneProperty("PageSize",		PropertyItem.Tag),
			new PropertyPaneProperty("AudioCue",		PropertyItem.Tag),
			new PropertyPaneProperty("HorizontalAlignment",	PropertyItem.HorizontalAlignment),
			new PropertyPaneProperty("VerticalAlignment",	PropertyItem.VerticalAlignment),
		};
		#endregion

		#region Constructors

		/// <summary>
		/// Defaults are range 0 to 100, line step 1 and page 10, which gives 101 positions and a
		/// highest reachable value of 91.
		/// </summary>
		public DvScrollBar(MainWindow mainWindow, ScrollStyle style) : this(mainWindow, style, 0, 100, 1, 10) {}

		/// <summary>
		/// The context captured here receives ScrollMoved, ValueChanged and off-thread redraws; if
		/// Current is null on the constructing thread, those events are never raised. The
		/// rectangles stay empty until SetClientRects runs through Load, the Style setter or a size
		/// change, and the value starts at nMin without clamping.
		/// </summary>
		public DvScrollBar(MainWindow mainWindow, ScrollStyle eStyle, int nMin, int nMax, int nIncrement, int nPageSize) : base(mainWindow)
		{
			_SyncContext = SynchronizationContext.Current;

			_arrowRect = new Rectangle[2];

			_minVal = nMin;
			_maxVal = nMax;
			_increment = nIncrement;
			_pageSize = nPageSize;
			_curVal = nMin;

			SetStyle(eStyle);
			
			_mousePart = ScrollPart.None;

			// No SynchronizingObject is set, so Elapsed runs on a thread pool thread; the step
			// methods it calls pass no drawing context, which sends their redraws and
			// notifications through _SyncContext.
			_btnTimer = new System.Timers.Timer();
			_btnTimer.Elapsed += new ElapsedEventHandler(_btnTimerElapsed);

			SuppressNumberPicker = false;
		}

		/// <summary>
		/// Creates a horizontal bar with the default range and step sizes.
		/// </summary>
		public DvScrollBar(MainWindow mainWindow) : this(mainWindow, ScrollStyle.Horizontal) { }


		/// <summary>
		/// Starts from the default horizontal bar, then lets the XML override range, step sizes and
		/// style.
		/// </summary>
		public DvScrollBar(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			Load(node, bDisplay);
		}
		#endregion

		#region Properties
		#endregion

		#region Attributes
		/// <summary>
		/// When null, SendScrollEvent and SetValue raise no events.
		/// </summary>
		private System.Threading.SynchronizationContext _SyncContext;	// For invoking across the model boundary

		protected Rectangle _thumbRect;				// bounding rect of thumb button
		protected Rectangle _trackRect;				// bounding rect of scrollbar shaft
		protected Rectangle[] _arrowRect;			// bounding rect of arrow buttons

		protected int _minVal, _maxVal;				// min/max scroll values
		protected int _increment;					// line increment value
		protected int _pageSize;					// page increment
		protected int _curVal;						// current scroll value

		protected ScrollStyle _style;				// style flags
		protected bool _resizeThumb;				// true if thumb button resizes with scroll range
	
		protected Point _mouseOfs;					// offset of mouse cursor from top of thumb button
		protected ScrollPart _mousePart;			// part of scrollbar that mouse is over
		
		/// <summary>
		/// OnMouseMove also clears this when the cursor leaves a pressed arrow, which keeps the
		/// timer from restarting.
		/// </summary>
		protected bool _mouseDown;					// is the mouse currently being pressed?
													
		protected System.Timers.Timer _btnTimer;		// used for repeated events when holding down mouse button
		/// <summary>
		/// When true, a Hold on a track bar opens neither the callback nor the dialog.
		/// </summary>
		public bool SuppressNumberPicker { get; set; }

		public event OpenNumberPicker OnOpenNumberPicker;
		#endregion

		#region Drawing

		#endregion

		#region Event Handling
		/// <summary>
		/// Raised synchronously through _SyncContext: with old and new values for line, page and
		/// thumb moves, and with EndScroll on release.
		/// </summary>
		public event ScrollEventHandler ScrollMoved;
		/// <summary>
		/// Raised by SetValue only when notification is requested and the stored value really
		/// changed; the public Set overloads request none.
		/// </summary>
		public event EventHandler ValueChanged;
		#endregion

		#region Actions

		#endregion

		#region Access Methods

		public override Theme.Class ClassType { get { return (Theme.Class.ScrollBar); } }



		public override string XmlNode_ObjectProp   { get { return XmlNode_Object; } }
		public override string FriendlyObjectName   { get { return "Scroll Bar"; } }

		//--------------------------------------------------------------------------
		// Returns true if the thumb button should be drawn.
		//--------------------------------------------------------------------------
		protected bool ShouldDrawThumb()
		{
			//---------
			// If the number of positions is smaller than the page size, don't draw the thumb.
			//---------

			if (_maxVal - _minVal + 1 <= _pageSize) return (false);
			// Example: range 0 to 100 has 101 positions, more than a page of 10, so the thumb is
			// drawn; a page of 101 or more hides it.
			return (true);
		}

		//--------------------------------------------------------------------------
		// HasStyle()
		//--------------------------------------------------------------------------
		protected bool HasStyle(ScrollStyle eStyle)
		{
			// True when any bit of eStyle is set, so a combined mask passes if even one of its
			// flags is present.
			if ((_style & eStyle) == 0) return (false);
			return (true);
		}

		//--------------------------------------------------------------------------
		// SetStyle() sets a style and updates associated state.
		//--------------------------------------------------------------------------
		protected void SetStyle(ScrollStyle eStyle)
		{
			// Replaces all flags; only AddStyle merges. Rectangles are not rebuilt here, so
			// callers that need the new layout follow with SetClientRects, as the Style setter
			// does.
			_style = eStyle;

			//---------
			// If the trackbar style is set, fix the size of the thumb button.
			//---------

			if ((_style & ScrollStyle.TrackBar) != ScrollStyle.TrackBar)
				_resizeThumb = true;
			else
				_resizeThumb = false;
		}

		//--------------------------------------------------------------------------
		// SetClientRects() sets bounding rects for all scrollbar elements.  This 
		// should be called whenever the size of the object changes.
		//--------------------------------------------------------------------------
		protected void SetClientRects()
		{
			int nArrowSize;			// default arrow size

			Rectangle newClient;				// new client rectangle

			newClient = ClientRect;
			nArrowSize = _arrowSize;

			//---------
			// Trackbars and drag bars have no arrows, spin buttons have no track.
			// Zero their rectangles to signal this.
			//---------

			if (HasStyle(ScrollStyle.TrackBar) || HasStyle(ScrollStyle.DragBar))
			{
				// With no arrows the track spans the whole client area, because the track
				// arithmetic below subtracts nArrowSize at both ends.
				nArrowSize = 0;
				_arrowRect[0].X = _arrowRect[0].Y = _arrowRect[0].Width = _arrowRect[0].Height = 0;
				_arrowRect[1].X = _arrowRect[1].Y = _arrowRect[1].Width = _arrowRect[1].Height = 0;
			}
			else if (HasStyle(ScrollStyle.Spin))
				_trackRect.X = _trackRect.Y = _trackRect.Width = _trackRect.Height = 0;

			//---------
			// HORIZONTAL
			//---------

			if (HasStyle(ScrollStyle.Horizontal))
			{
				//---------
				// The bounding rectangle of the leftmost arrow is exactly the client rectangle
				// without the width of the second arrow.  If this is a spin button, make
				// the arrows half width.
				//---------

				if (!HasStyle(ScrollStyle.TrackBar) && !HasStyle(ScrollStyle.DragBar))
				{
					_arrowRect[0].X = newClient.X;
					_arrowRect[0].Y = newClient.Y;
					_arrowRect[0].Height = newClient.Height;

					_arrowRect[1].Y = newClient.Y;
					_arrowRect[1].Height = newClient.Height;

					if (HasStyle(ScrollStyle.Spin))
					{
						// Spin halves the width; an odd width such as 201 gives 100 and 101, with
						// the extra pixel going to the plus arrow.
						_arrowRect[0].Width = newClient.Width / 2;
						_arrowRect[1].Width = newClient.Width - _arrowRect[0].Width;
					}
					else
					{
						_arrowRect[0].Width = nArrowSize;
						_arrowRect[1].Width = nArrowSize;
					}

					// Placed after the widths are known, so the plus arrow sits flush with the
					// right edge in both spin and arrow layouts.
					_arrowRect[1].X = newClient.X + newClient.Width - _arrowRect[1].Width;
				}

				//---------
				// The bounding rect of the trackbar is the client rectangle with the width
				// of the arrows removed.  If this is a spin button, it doesn't have a track.
				//---------

				if (!HasStyle(ScrollStyle.Spin))
				{
					// Example: client X 0, width 200, arrow size 17 puts the arrows at 0..17 and
					// 183..200 and gives a track starting at 17, 166 wide.
					_trackRect.X = newClient.X + nArrowSize;
					_trackRect.Y = newClient.Y;
					_trackRect.Width = newClient.Width - nArrowSize * 2;
					_trackRect.Height = newClient.Height;
				}
			}

			//---------
			// VERTICAL
			//---------

			else
			{
				//---------
				// The bounding rectangle of the top arrow is exactly the client rectangle
				// without the width of the second arrow.  If this is a spin button, make
				// the arrows half width.
				//---------

				if (!HasStyle(ScrollStyle.TrackBar) && !HasStyle(ScrollStyle.DragBar))
				{
					_arrowRect[0].X = newClient.X;
					_arrowRect[0].Y = newClient.Y;
					_arrowRect[0].Width = newClient.Width;

					_arrowRect[1].X = newClient.X;
					_arrowRect[1].Width = newClient.Width;

					if (HasStyle(ScrollStyle.Spin))
					{
						// Same split as the horizontal case, top arrow first; spin halves span the
						// full width.
						_arrowRect[0].Height = newClient.Height / 2;
						_arrowRect[1].Height = newClient.Height - _arrowRect[0].Height;
					}
					else
					{
						_arrowRect[0].Height = nArrowSize;
						_arrowRect[1].Height = nArrowSize;
					}

					_arrowRect[1].Y = newClient.Y + newClient.Height - _arrowRect[1].Height;
				}

				//---------
				// The bounding rect of the trackbar is the client rectangle with the height
				// of the arrows removed.  If this is a spin button, it doesn't have a track.
				//---------

				if (!HasStyle(ScrollStyle.Spin))
				{
					_trackRect.X = newClient.X;
					_trackRect.Y = newClient.Y + nArrowSize;
					_trackRect.Width = newClient.Width;
					_trackRect.Height = newClient.Height - nArrowSize * 2;
				}
			}

			// Re-clamps the current value and rebuilds the thumb for the new track without
			// redrawing or raising ValueChanged, so a value past the new range end is pulled in
			// silently.
			SetValue(null, MouseEvent.None, _curVal, true, false, false);
		}

		//--------------------------------------------------------------------------
		// SendScrollEvent() builds a ScrollEventArgs structure and dispatches it.
		//--------------------------------------------------------------------------
		protected void SendScrollEvent(ScrollEventType eType, int nOldVal, int nNewVal)
		{
			// Nothing is sent without subscribers or a captured context. Send blocks until the
			// handlers have run on the context's thread.
			if (ScrollMoved == null || _SyncContext == null) return;

			// Any style without Horizontal reports itself as vertical.
			ScrollOrientation eOrientation = HasStyle(ScrollStyle.Horizontal) ? ScrollOrientation.HorizontalScroll : ScrollOrientation.VerticalScroll;
			var args = new ScrollEventArgs(eType, nOldVal, nNewVal, eOrientation);

			_SyncContext.Send((state) => ScrollMoved(this, args), null);
		}

		//--------------------------------------------------------------------------
		// SetPos() sets the thumb button position to the position specified in nPos.
		// if eEvent is MouseEvent.Move, the scroll value is adjusted accordingly.
		//--------------------------------------------------------------------------
		protected void SetPos(AtomDC dc, MouseEvent eEvent, int nPos)
		{
			int nScrollTotal;		// total number of scroll values
			int nNewPos;			// new position of thumb
				
			nScrollTotal = _maxVal - _minVal + 1;

			if (HasStyle(ScrollStyle.Horizontal))
			{
				nNewPos = nPos;
			
				// Clamped so the thumb stays fully inside the track.
				if (nNewPos < _trackRect.X) 
					nNewPos = _trackRect.X;
				else if (nNewPos > (_trackRect.Right - _thumbRect.Width)) 
					nNewPos = (_trackRect.Right - _thumbRect.Width);

				_thumbRect.X = nNewPos;

				// Inverse of SetValue's placement: with min 0, 101 positions, page 10, track 166
				// and thumb 16, an offset of 150 gives 0 + 150 * 91 / 150 = 91. SetValue is told
				// not to reposition, so the thumb stays on the pixel the mouse chose rather than
				// snapping. If the thumb fills the track, the value is left unchanged.
				if (_trackRect.Width - _thumbRect.Width > 0)
					SetValue(dc, eEvent, _minVal + (_thumbRect.X - _trackRect.X) * (nScrollTotal - _pageSize) / (_trackRect.Width - _thumbRect.Width), false, true, true);
			}
			else
			{
				nNewPos = nPos;
				
				if (nNewPos < _trackRect.Y) 
					nNewPos = _trackRect.Y;
				else if (nNewPos > (_trackRect.Bottom - _thumbRect.Height)) 
					nNewPos = (_trackRect.Bottom - _thumbRect.Height);

				_thumbRect.Y = nNewPos;

				if (_trackRect.Height - _thumbRect.Height > 0)
					SetValue(dc, eEvent, _minVal + (_thumbRect.Y - _trackRect.Y) * (nScrollTotal - _pageSize) / (_trackRect.Height - _thumbRect.Height), false, true, true);
			}
		}

		//--------------------------------------------------------------------------
		// DrawValueParts() draws the page areas and the thumb.
		//--------------------------------------------------------------------------
		private void DrawValueParts(AtomDC dc, MouseEvent eEvent)
		{
			// Same order as OnDraw: the page area before the thumb, the thumb, then the page area
			// after it; each part is drawn pressed while it is the active _mousePart.
			DrawPart(dc, eEvent, ScrollPart.PageMinus, (_mousePart == ScrollPart.PageMinus) ? ControlState.Down : ControlState.Normal);
			DrawPart(dc, eEvent, ScrollPart.MaxScrollArrow, (_mousePart == ScrollPart.MaxScrollArrow) ? ControlState.Down : ControlState.Normal);
			DrawPart(dc, eEvent, ScrollPart.PagePlus, (_mousePart == ScrollPart.PagePlus) ? ControlState.Down : ControlState.Normal);
		}

		//--------------------------------------------------------------------------
		// SetValue() sets the scrollbar value and possibly the thumb position.
		//--------------------------------------------------------------------------
		protected void SetValue(AtomDC dc, MouseEvent eEvent, int nVal, bool bSetPos, bool bDraw, bool bNotify)
		{
			int nScrollTotal;		// total number of scroll values
			int nOldVal;			// for detecting changes
			
			nScrollTotal = _maxVal - _minVal + 1;

			// The highest allowed value is _maxVal + 1 - _pageSize, so a full page stays in range:
			// 0..100 with page 10 stops at 91.
			if (nVal < _minVal) 
				nVal = _minVal;
			else if (nVal > (_maxVal + 1 - _pageSize)) 
				nVal = _maxVal + 1 - _pageSize;
			
			nOldVal = _curVal;

			// An empty range, where _maxVal is one below _minVal, leaves the value and thumb as
			// they were.
			if (nScrollTotal == 0) 
				return;

			_curVal = nVal;
	
			//---------
			// Set the thumb size and position.
			//---------

			if (bSetPos == true)
			{
				if (HasStyle(ScrollStyle.Horizontal))
				{
					_thumbRect.Y = _trackRect.Y;
					_thumbRect.Height = _trackRect.Height;

					if (_resizeThumb)
					{
						// Thumb length is the page's share of the track: a page of 10 out of 101
						// positions on a 166 track gives 16, then the minimum length and the track
						// length bound it.
						_thumbRect.Width= _pageSize * _trackRect.Width / nScrollTotal;

						if (_thumbRect.Width < _minThumbLen) 
							_thumbRect.Width = _minThumbLen;
					}
					else
					{
						// Track bars use the fixed width of the themed thumb image instead of a
						// proportional length.
						int nThumbBitmapWidth = _propHelper.GetPartSize((int)ThemedScrollBar.Part.HorizontalThumb, ThemePart.ThemePartDimension.Width);
						_thumbRect.Width = nThumbBitmapWidth;
					}

					if (_thumbRect.Width > _trackRect.Width) 
						_thumbRect.Width = _trackRect.Width;
					
					_thumbRect.X = _trackRect.X;

					// Maps the value onto the free track: 91 gives 91 * 150 / 91 = 150, so the
					// thumb ends flush with the track end. The guard prevents a division by zero
					// when the page covers the whole range.
					if (nScrollTotal - _pageSize > 0)
						_thumbRect.X += ((_curVal - _minVal) * (_trackRect.Width - _thumbRect.Width)) / (nScrollTotal - _pageSize);
				}
				else
				{
					_thumbRect.X = _trackRect.X;
					_thumbRect.Width = _trackRect.Width;

					if (_resizeThumb)
					{
						_thumbRect.Height = _pageSize * _trackRect.Height / nScrollTotal;

						if (_thumbRect.Height < _minThumbLen) 
							_thumbRect.Height = _minThumbLen;
					}
					else
					{
						int nThumbBitmapHeight = _propHelper.GetPartSize((int)ThemedScrollBar.Part.VerticalThumb, ThemePart.ThemePartDimension.Height);
						_thumbRect.Height = nThumbBitmapHeight;
					}

					if (_thumbRect.Height > _trackRect.Height) 
						_thumbRect.Height = _trackRect.Height;

					_thumbRect.Y = _trackRect.Y;
					if (nScrollTotal - _pageSize > 0)
						_thumbRect.Y += ((_curVal - _minVal) * (_trackRect.Height - _thumbRect.Height)) / (nScrollTotal - _pageSize);
				}
			}

			// Request the control to redraw itself

			if (bDraw && !HasStyle(ScrollStyle.Spin)) 
			{
				// Spin bars skip this redraw, since a value change alters nothing they draw. A
				// null drawing context sends Invalidate through the captured context so it runs on
				// that thread; otherwise, or with no context, Invalidate runs on the calling
				// thread.
				if (dc == null && _SyncContext != null)
					_SyncContext.Send((state) => Invalidate(), null);
				else
					Invalidate();
			}

			// Compares against the value held before this call, so a request that clamps back to
			// the current value raises nothing.
			if (nOldVal != _curVal)
			{
				if (bNotify && ValueChanged != null && _SyncContext != null) 
					_SyncContext.Send((state) => ValueChanged(this, new EventArgs()), null); 
			}
		}

		//--------------------------------------------------------------------------
		// LineMinus() 
		//--------------------------------------------------------------------------
		protected void LineMinus(AtomDC dc, MouseEvent eEvent)
		{		
			int nOldVal;

			// The old value is taken first so ScrollMoved carries it and fires only if clamping
			// allowed a move; at the minimum a minus step sends nothing.
			nOldVal = _curVal;

			SetValue(dc, eEvent, _curVal - _increment, true, true, true);

			if (nOldVal != _curVal)
				SendScrollEvent(ScrollEventType.SmallDecrement, nOldVal, _curVal);
		}

		//--------------------------------------------------------------------------
		// LinePlus()
		//--------------------------------------------------------------------------
		protected void LinePlus(AtomDC dc, MouseEvent eEvent)
		{
			int nOldVal;

			// Mirror of LineMinus; at the top of the range, _maxVal + 1 - _pageSize, nothing is
			// sent.
			nOldVal = _curVal;

			SetValue(dc, eEvent, _curVal + _increment, true, true, true);

			if (nOldVal != _curVal)
				SendScrollEvent(ScrollEventType.SmallIncrement, nOldVal, _curVal);
		}

		//--------------------------------------------------------------------------
		// PageMinus()
		//--------------------------------------------------------------------------
		protected void PageMinus(AtomDC dc, MouseEvent eEvent)
		{
			int nOldVal;

			nOldVal = _curVal;

			// A page step moves by _pageSize and is clamped like a line step, so the last page
			// before an end may move less than a full page.
			SetValue(dc, eEvent, _curVal - _pageSize, true, true, true);

			if (nOldVal != _curVal)
				SendScrollEvent(ScrollEventType.LargeDecrement, nOldVal, _curVal);
		}

		//--------------------------------------------------------------------------
		// PagePlus()
		//--------------------------------------------------------------------------
		protected void PagePlus(AtomDC dc, MouseEvent eEvent)
		{
			int nOldVal;

			nOldVal = _curVal;

			// Mirror of PageMinus, clamped at the top of the range.
			SetValue(dc, eEvent, _curVal + _pageSize, true, true, true);

			if (nOldVal != _curVal)
				SendScrollEvent(ScrollEventType.LargeIncrement, nOldVal, _curVal);
		}

		

		//--------------------------------------------------------------------------
		// _btnTimerElapsed() 
		//--------------------------------------------------------------------------
		protected void _btnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// Stopped first so a slow step cannot overlap the next tick; it is restarted at the
			// end only while the press is still active.
			_btnTimer.Stop();

			// Switch to the repeat interval once it has started

			_btnTimer.Interval = _repeatDelay;

			// Uses the public step methods, so spin reversal and scanning page steps match the
			// first click. Thumb drags never arm the timer and match no branch here.
			if (_mousePart == ScrollPart.ArrowMinus)
				LineMinus();
			else if (_mousePart == ScrollPart.ArrowPlus)
				LinePlus();
			else if (_mousePart == ScrollPart.PagePlus)
				PagePlus();
			else if (_mousePart == ScrollPart.PageMinus)
				PageMinus();

			// Repeating continues only while the press is still active.
			if (_mouseDown && _mousePart != ScrollPart.None)
				_btnTimer.Start();
		}

		#region Inherited Methods

		//--------------------------------------------------------------------------
		// CopyOrClone()
		//--------------------------------------------------------------------------
		protected override void CopyOrClone(Atom sourceAtom, Boolean isCopy, bool fullCopy)
		{
			// A source of another type is ignored entirely, base copy included.
			DvScrollBar theOther = sourceAtom as DvScrollBar;
			if (theOther == null) return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			_thumbRect = theOther._thumbRect;
			_trackRect = theOther._trackRect;

			// Copied element by element into this instance's own array, so the two bars don't
			// share rectangle storage. The sync context, timer, press state and event subscribers
			// remain this instance's own.
			for (int i=0; i<_arrowRect.Length; i++)
				_arrowRect[i] = theOther._arrowRect[i];

			_minVal = theOther._minVal;
			_maxVal = theOther._maxVal;
			_increment = theOther._increment;
			_pageSize = theOther._pageSize;
			_curVal = theOther._curVal;
			_style = theOther._style;
			_resizeThumb = theOther._resizeThumb;
		}

		//--------------------------------------------------------------------------
		// DrawPart()
		//--------------------------------------------------------------------------
		protected virtual void DrawPart(AtomDC dc, MouseEvent eEvent, ScrollPart part, ControlState state)
		{
			// Without a drawing context there is nothing to paint on.
			if (dc == null) return;

			//---------
			// PARTS
			//---------

			Rectangle partRect;
			ThemedScrollBar.Part themeType = ThemedScrollBar.Part.LeftArrow;

			switch (part)
			{
				//---------
				// MINUS/PLUS ARROWS
				//---------

				case ScrollPart.ArrowMinus:
					if (HasStyle(ScrollStyle.Horizontal))
						themeType = ThemedScrollBar.Part.LeftArrow;
					else
						themeType = ThemedScrollBar.Part.UpArrow;

					// The part's enum value is its index into _arrowRect.
					partRect = _arrowRect[(int)part];

					break;

				case ScrollPart.ArrowPlus:
					if (HasStyle(ScrollStyle.Horizontal))
						themeType = ThemedScrollBar.Part.RightArrow;
					else
						themeType = ThemedScrollBar.Part.DownArrow;

					partRect = _arrowRect[(int)part];

					break;

				//---------
				// TRACKS ABOVE/BELOW
				//---------

				case ScrollPart.PageMinus:
					// A track bar skips its track on a draw triggered by a release.
					if (HasStyle(ScrollStyle.TrackBar) && eEvent == MouseEvent.Release)
						return;

					if (HasStyle(ScrollStyle.Horizontal))
					{
						if (HasStyle(ScrollStyle.TrackBar))
							themeType = ThemedScrollBar.Part.TrackBarTrack;
						else
							themeType = ThemedScrollBar.Part.LeftTrack;

						if (HasStyle(ScrollStyle.TrackBar))
						{
							// Track bars draw a strip of the themed track height, centred in the
							// shaft, along its full length: shaft Y 0 and height 30 with a piece 8
							// high give top 11 and bottom 19.
							int pieceHeight = _propHelper.GetPartSize((int)ThemedScrollBar.Part.TrackBarTrack, ThemePart.ThemePartDimension.Height);
							int top = _trackRect.Y + (_trackRect.Height / 2) - (pieceHeight / 2);

							partRect = Rectangle.FromLTRB(_trackRect.Left, top, _trackRect.Right, top + pieceHeight);
						}
						else
							partRect = Rectangle.FromLTRB(_trackRect.Left, _trackRect.Top, _thumbRect.Left, _trackRect.Bottom);
					}
					else
					{
						if (HasStyle(ScrollStyle.TrackBar))
							themeType = ThemedScrollBar.Part.TrackBarVerticalTrack;
						else
							themeType = ThemedScrollBar.Part.TopTrack;

						if (HasStyle(ScrollStyle.TrackBar))
						{
							int pieceWidth = _propHelper.GetPartSize((int)ThemedScrollBar.Part.TrackBarVerticalTrack, ThemePart.ThemePartDimension.Width);
							int left = _trackRect.X + (_trackRect.Width / 2) - (pieceWidth / 2);

							partRect = Rectangle.FromLTRB(left, _trackRect.Y, left + pieceWidth, _trackRect.Y + _trackRect.Height);
						}
						else
							partRect = Rectangle.FromLTRB(_trackRect.Left, _trackRect.Top, _trackRect.Right, _thumbRect.Top);
					}

					break;

				case ScrollPart.PagePlus:
					// Track bars draw their whole track in the PageMinus case, so they have no
					// separate area after the thumb.
					if (HasStyle(ScrollStyle.TrackBar))
						return;

					if (HasStyle(ScrollStyle.Horizontal))
					{
						if (HasStyle(ScrollStyle.TrackBar))
							themeType = ThemedScrollBar.Part.TrackBarTrack;
						else
							themeType = ThemedScrollBar.Part.LeftTrack;

						// Runs from the thumb's trailing edge to the track end; horizontal bars
						// use LeftTrack for both page areas.
						partRect = Rectangle.FromLTRB(_thumbRect.Right, _trackRect.Top, _trackRect.Right, _trackRect.Bottom);
					}
					else
					{
						if (HasStyle(ScrollStyle.TrackBar))
							themeType = ThemedScrollBar.Part.TrackBarVerticalTrack;
						else
							themeType = ThemedScrollBar.Part.TopTrack;

						partRect = Rectangle.FromLTRB(_trackRect.Left, _thumbRect.Bottom, _trackRect.Right, _trackRect.Bottom);
					}

					break;

				//---------
				// THUMB
				//---------

				case ScrollPart.MaxScrollArrow:
					if (HasStyle(ScrollStyle.Horizontal))
					{
						if (HasStyle(ScrollStyle.TrackBar))
							themeType = ThemedScrollBar.Part.TrackBarThumb;
						else
							themeType = ThemedScrollBar.Part.HorizontalThumb;
					}
					else
					{
						if (HasStyle(ScrollStyle.TrackBar))
							themeType = ThemedScrollBar.Part.TrackBarVerticalThumb;
						else
							themeType = ThemedScrollBar.Part.VerticalThumb;
					}

					partRect = _thumbRect;

					break;

				default:
					return;
			}

			// Skips zeroed rectangles, which are the missing arrows of track and drag bars and the
			// missing track of spin bars, as well as page areas the thumb has collapsed.
			if (partRect.Width <= 0 || partRect.Height <= 0)
				return;

			// Converts client coordinates to screen coordinates, then makes them relative to
			// ScreenRect's location before handing them to the theme helper.
			ClientToScreen(ref partRect);

 			partRect.X = partRect.Location.X - ScreenRect.Location.X; 
 			partRect.Y = partRect.Location.Y - ScreenRect.Location.Y; 

			_propHelper.DrawPart(dc, (int)themeType, partRect, state);
		}

		//--------------------------------------------------------------------------
		// Load()
		//--------------------------------------------------------------------------
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			string sVersion = node.GetAttribute("version", string.Empty);
			
			// Child elements are matched by name regardless of case and in any order, and unknown
			// names are ignored. Each value comes from the XmlAttr_Value attribute, with 0
			// (Vertical for style) passed as the fallback; the base class's element, which Save
			// nests here, goes to base.Load.
			XPathNodeIterator it = node.SelectChildren(XPathNodeType.Element);

			while (it.MoveNext())
			{
				if (string.Equals(it.Current.Name, "minVal", StringComparison.OrdinalIgnoreCase))
					_minVal = TextConverter.Int(it.Current.GetAttribute(XmlAttr_Value, string.Empty), 0);

				else if (string.Equals(it.Current.Name, "maxVal", StringComparison.OrdinalIgnoreCase))
					_maxVal = TextConverter.Int(it.Current.GetAttribute(XmlAttr_Value, string.Empty), 0);

				else if (string.Equals(it.Current.Name, "increment", StringComparison.OrdinalIgnoreCase))
					_increment = TextConverter.Int(it.Current.GetAttribute(XmlAttr_Value, string.Empty), 0);

				else if (string.Equals(it.Current.Name, "pageSize", StringComparison.OrdinalIgnoreCase))
					_pageSize = TextConverter.Int(it.Current.GetAttribute(XmlAttr_Value, string.Empty), 0);

				else if (string.Equals(it.Current.Name, "style", StringComparison.OrdinalIgnoreCase))
					SetStyle((ScrollStyle)TextConverter.Enum(typeof(ScrollStyle), it.Current.GetAttribute(XmlAttr_Value, string.Empty), ScrollStyle.Vertical));
				
				else if (string.Equals(it.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
					base.Load(it.Current, bDisplay);
			}

			// Layout is rebuilt after all fields are read, which also clamps the current value,
			// never loaded from XML, into the loaded range.
			SetClientRects();

			return (true);
		}

		//--------------------------------------------------------------------------
		// Save()
		//--------------------------------------------------------------------------
		public override void Save(XmlWriter outputWriter)
		{
			// Mirrors Load: range, steps and style as child elements carrying XmlAttr_Value, then
			// the base element nested inside. The current value is not written.
			outputWriter.WriteStartElement(XmlNode_Object);

			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);

			outputWriter.WriteStartElement("minVal");
			outputWriter.WriteAttributeString(XmlAttr_Value, _minVal.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("maxVal");
			outputWriter.WriteAttributeString(XmlAttr_Value, _maxVal.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("increment");
			outputWriter.WriteAttributeString(XmlAttr_Value, _increment.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("pageSize");
			outputWriter.WriteAttributeString(XmlAttr_Value, _pageSize.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("style");
			// For combined flags, the enum's ToString gives comma-separated names, e.g.
			// "Horizontal, TrackBar".
			outputWriter.WriteAttributeString(XmlAttr_Value, _style.ToString());
			outputWriter.WriteEndElement();

			base.Save(outputWriter);

			outputWriter.WriteEndElement();
		}

		//--------------------------------------------------------------------------
		// OnMouseDown()
		//--------------------------------------------------------------------------
		public override void OnMouseDown(MouseEventArgs e)
		{
			//---------
			// If a mouse action is already in progress, don't proceed any further.
			//---------

			if (_mousePart != ScrollPart.None) return;

			// The button timer and OnMouseMove read this flag to decide whether a repeat should
			// run.
			_mouseDown = true;

			//---------
			// depending on where the user clicks
			//---------

			bool bCapture = true;

			// Hit testing goes arrows, thumb, then track, so where rectangles touch the earlier
			// part wins. Zero-width arrow rectangles on track and drag bars contain no point.
			if (_arrowRect[0].Contains(e.Location))
			{
				_mousePart = ScrollPart.ArrowMinus;

				// The first step happens at once; the timer then waits _firstPressDelay before
				// repeating. In Spin style the minus arrow raises the value.
				PerformMinusOne(MouseEvent.Click);

				_btnTimer.Interval = _firstPressDelay;
				_btnTimer.Start();

				Invalidate();
			}
			else if (_arrowRect[1].Contains(e.Location))
			{
				_mousePart = ScrollPart.ArrowPlus;
				PerformPlusOne(MouseEvent.Click);
				
				_btnTimer.Interval = _firstPressDelay;
				_btnTimer.Start();

				Invalidate();
			}
			else if (_thumbRect.Contains(e.Location))
			{
				// Records where inside the thumb it was grabbed so OnMouseMove keeps that point
				// under the cursor; a ThumbTrack with equal old and new values announces the drag.
				_mousePart = ScrollPart.MaxScrollArrow;

				_mouseOfs.X = e.X - _thumbRect.X;
				_mouseOfs.Y = e.Y - _thumbRect.Y;

				SendScrollEvent(ScrollEventType.ThumbTrack, _curVal, _curVal);
			}
			else if (_trackRect.Contains(e.Location))
			{
				//---------
				// If this scrollbar doesn't support pagewise scrolling, just scroll
				// to the new location.
				//---------

				if (HasStyle(ScrollStyle.NoPageScroll))
				{
					int nOldVal;

					nOldVal = _curVal;

					// Treated as a thumb press from here on, so moving the mouse drags the thumb
					// without a second click.
					_mousePart = ScrollPart.MaxScrollArrow;

					// Centres the thumb on the cursor: cursor X 100 with a 16-wide thumb requests
					// X 92, which SetPos then clamps into the track.
					if (HasStyle(ScrollStyle.Horizontal))
						SetPos(null, MouseEvent.Click, e.X - (_thumbRect.Width / 2));
					else
						SetPos(null, MouseEvent.Click, e.Y - (_thumbRect.Height / 2));

					// The offset is taken after the jump, so the drag that follows starts from the
					// new thumb position.
					_mouseOfs.X = e.X - _thumbRect.X;
					_mouseOfs.Y = e.Y - _thumbRect.Y;

					if (nOldVal != _curVal)
						SendScrollEvent(ScrollEventType.ThumbTrack, nOldVal, _curVal);
				}
				else
				{
					// A click before the thumb's leading edge pages down; anywhere else on the
					// track pages up.
					if ((HasStyle(ScrollStyle.Horizontal) && e.X < _thumbRect.X) || (!HasStyle(ScrollStyle.Horizontal) && e.Y < _thumbRect.Y))
					{
						_mousePart = ScrollPart.PageMinus;
						// The public page methods pass no drawing context, so their redraw goes
						// through the sync context.
						PageMinus();
					}
					else
					{
						_mousePart = ScrollPart.PagePlus;
						PagePlus();
					}

					_btnTimer.Interval = _firstPressDelay;
					_btnTimer.Start();
				}
			}
			else
				bCapture = false;

			// The mouse is captured only when a part was hit, so later moves and the release reach
			// this object even outside its bounds.
			if (bCapture)
				MouseCapture = true;
		}

		/// <summary>
		/// Spin bars swap direction: the plus arrow lowers the value and the minus arrow raises it.
		/// </summary>
		private void PerformPlusOne(MouseEvent eEvent)
		{
			if (HasStyle(ScrollStyle.Spin))
				MinusOneForSelection(eEvent);
			else
				PlusOneForSelection(eEvent);
		}

		private void PerformMinusOne(MouseEvent eEvent)
		{
			if (HasStyle(ScrollStyle.Spin))
				PlusOneForSelection(eEvent);
			else
				MinusOneForSelection(eEvent);
		}

		/// <summary>
		/// Under scanning input, one step moves a full page instead of one increment.
		/// </summary>
		private void PlusOneForSelection(MouseEvent eEvent)
		{
			if (MainWindowHost.InputType == InputMethodType.Scanning)
				PagePlus();
			else
				LinePlus(null, eEvent);
		}

		private void MinusOneForSelection(MouseEvent eEvent)
		{
			if (MainWindowHost.InputType == InputMethodType.Scanning)
				PageMinus();
			else
				LineMinus(null, eEvent);
		}

		//--------------------------------------------------------------------------
		// OnMouseMove()
		//--------------------------------------------------------------------------
		public override void OnMouseMove(MouseEventArgs e)
		{
			// For arrow presses, leaving the arrow stops the repeat and redraws it released;
			// coming back restarts the timer at its current interval, which after the first tick
			// is _repeatDelay. Page presses ignore movement.
			if (_mousePart == ScrollPart.ArrowMinus)
			{
				if (_arrowRect[0].Contains(e.Location))
				{
					if (_mouseDown == false)
					{
						_mouseDown = true;
						Invalidate();
						_btnTimer.Start();
					}
				}
				else
				{
					if (_mouseDown == true)
					{
						_btnTimer.Stop();
						_mouseDown = false;
						Invalidate();
					}
				}
			}
			else if (_mousePart == ScrollPart.ArrowPlus)
			{
				if (_arrowRect[1].Contains(e.Location))
				{
					if (_mouseDown == false)
					{
						_mouseDown = true;
						Invalidate();
						_btnTimer.Start();
					}
				}
				else
				{
					if (_mouseDown == true)
					{
						_btnTimer.Stop();
						_mouseDown = false;
						Invalidate();
					}
				}
			}
			else if (_mousePart == ScrollPart.MaxScrollArrow)
			{
				// The new thumb edge is the cursor minus the grab offset; ThumbTrack is sent only
				// when the clamped value changed.
				int nOldVal;

				nOldVal = _curVal;
  
				if (HasStyle(ScrollStyle.Horizontal))
					SetPos(null, MouseEvent.Move, e.X - _mouseOfs.X);
				else
					SetPos(null, MouseEvent.Move, e.Y - _mouseOfs.Y);

				if (nOldVal != _curVal)
					SendScrollEvent(ScrollEventType.ThumbTrack, nOldVal, _curVal);
			}
		}

		//--------------------------------------------------------------------------
		// OnMouseUp()
		//--------------------------------------------------------------------------
		public override void OnMouseUp(MouseEventArgs e)
		{		
			ScrollPart oldPart;

			//---------
			// If we don't remember any mouse action, ignore the event.
			//---------

			if (_mousePart == ScrollPart.None) return;

			//---------
			// Reset internal flags to show that the mouse button is released.
			//---------

			_mouseDown = false;
			// Stopped before the part is cleared so no further repeat is started.
			_btnTimer.Stop();

			oldPart = _mousePart;
			_mousePart = ScrollPart.None;

			if (oldPart == ScrollPart.MaxScrollArrow)
				Invalidate();
			else
				Invalidate();

			// EndScroll carries the final value as both old and new and is sent for every part,
			// arrows and pages included.
			SendScrollEvent(ScrollEventType.EndScroll, _curVal, _curVal);

			_mousePart = ScrollPart.None;
			MouseCapture = false;
		}

		public override void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e)
		{
			// Only track bars handle Hold themselves: a registered OnOpenNumberPicker is used if
			// present, otherwise the system number picker opens with the current value and range.
			// Either result goes through Value, so it is clamped and raises ValueChanged.
			if (type == OnSelectType.Hold) {
				if (!HasStyle(ScrollStyle.TrackBar)) {
					base.OnSelect(type, selected, id, e);
					return;
				}

				if (!SuppressNumberPicker) {
					if (OnOpenNumberPicker != null) {
						Value = OnOpenNumberPicker(this);
						return;
					}
					INumberPicker picker = AppMngr.GetSystemDialog<INumberPicker>(_mainWindow);
					picker.InitializeDialog(Value, MinVal, MaxVal);
					if (picker.ShowDlg() == DialogReturn.Ok) {
						Value = picker.IntResult;
					}
				}
			}
			else if (type == OnSelectType.Up) {
				if (!HasStyle(ScrollStyle.TrackBar)) {
					base.OnSelect(type, selected, id, e);
				}
			}
		}

		public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
		{
			// Hidden, disabled or zero-size bars add nothing.
			if (Enabled && Visible)
			{
				if (Size.Width > 0)
				{
					if (Size.Height > 0)
					{
						// A track bar is registered by the base class instead of through its
						// arrows.
						if (HasStyle(ScrollStyle.TrackBar)) {
							base.OnAddToScreenModel(modelList, flags, isRootAtom);
							return;
						}

						// Drag bars add no selectable items.
						if (HasStyle(ScrollStyle.DragBar)) {
							return;
						}

						Point offset = new Point(); 

						//---------
						// Add the arrow rectangles to the hit testing list.
						//---------

						for (int i=0; i<_arrowRect.Length; i++)
						{
							// Each arrow becomes a selectable item in screen coordinates, with its
							// index (0 minus, 1 plus) as the id and a spoken cue from AudioCueFor;
							// spin halves are registered the same way.
							Rectangle clientRect = _arrowRect[i];
							clientRect.Offset(offset);

							ClientToScreen(ref clientRect);

							ScreenModelItem item = new ScreenModelItem(this, clientRect, i, AudioCueFor(i), ScreenModelItem.ItemFlags.IsSelectable);
							modelList.Add(item);
						}
					}
				}
			}
		}
		private string AudioCueFor(int i) {
			// Horizontal is tested first, so a style with both orientation flags gets left and
			// right cues; a style with neither gets null.
			if (HasStyle(ScrollStyle.Horizontal)) {
				if (i == 0) {
					return "scroll left";
				} else {
					return "scroll right";
				}
			} else if (HasStyle(ScrollStyle.Vertical)) {
				if (i == 0) {
					return "scroll up";
				} else {
					return "scroll down";
				}
			} 
			return null;
		}

		//--------------------------------------------------------------------------
		// OnDraw() 
		//--------------------------------------------------------------------------
		protected override void OnDraw(AtomDC dc)
		{
			if (!HasStyle(ScrollStyle.TrackBar) && !HasStyle(ScrollStyle.DragBar))
			{
				//---------
				// Track bars and drag bars have no arrows.
				//---------

				DrawPart(dc, MouseEvent.None, ScrollPart.ArrowMinus, (_mousePart == ScrollPart.ArrowMinus) ? ControlState.Down : ControlState.Normal);
				DrawPart(dc, MouseEvent.None, ScrollPart.ArrowPlus, (_mousePart == ScrollPart.ArrowPlus) ? ControlState.Down : ControlState.Normal);
			}

			if (!HasStyle(ScrollStyle.Spin))
			{
				//---------
				// Spin buttons have no page areas or thumb.
				//---------

				DrawPart(dc, MouseEvent.None, ScrollPart.PageMinus, (_mousePart == ScrollPart.PageMinus) ? ControlState.Down : ControlState.Normal);
				DrawPart(dc, MouseEvent.None, ScrollPart.MaxScrollArrow, (_mousePart == ScrollPart.MaxScrollArrow) ? ControlState.Down : ControlState.Normal);
				DrawPart(dc, MouseEvent.None, ScrollPart.PagePlus, (_mousePart == ScrollPart.PagePlus) ? ControlState.Down : ControlState.Normal);
			}
		}

		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);

			// Only a size change triggers a relayout.
			if ((type & AtomTransformType.Size) != 0)
				SetClientRects();
		}

		#endregion

		/// <summary>
		/// Setting replaces all flags and rebuilds the layout, which also re-clamps and repositions
		/// the thumb without raising ValueChanged.
		/// </summary>
		public ScrollStyle Style
		{
			get { return _style; }
			set
			{
				SetStyle(value);
				SetClientRects();
			}
		}

		public int Value
		{
			get { return _curVal; }
			// Clamps, repositions and redraws, and raises ValueChanged when the stored value
			// changes; ScrollMoved is not sent.
			set { SetValue(null, MouseEvent.None, value, true, true, true); }
		}

		public int MinVal 
		{
			get { return _minVal; }
			// The range and step setters only store the number; the current value and thumb are
			// not re-clamped until something calls SetValue, such as Set, Value or a relayout.
			set { _minVal = value; }
		}

		public int MaxVal
		{
			get { return _maxVal; }
			set { _maxVal = value; }
		}

		public int Increment
		{
			get { return _increment; }
			set { _increment = value; }
		}

		public int PageSize
		{
			get { return _pageSize; }
			set { _pageSize = value; }
		}

		public int MaxScroll
		{
			// Example: range 0 to 100 with page 10 gives 90, while SetValue allows values up to
			// 91.
			get { return _maxVal - _pageSize; }
		}

		public int ArrowSize
		{
			get { return _arrowSize; }
			// Read by SetClientRects, so a new size takes effect on the next relayout.
			set { _arrowSize = value; }
		}

		public override IEnumerator GetPropertyEnumerator()
		{
			return _properties.GetEnumerator();
		}

		#endregion

		#region Methods

		//--------------------------------------------------------------------------
		// Set() sets the scrollbar value and position.
		//--------------------------------------------------------------------------
		public void Set(int nVal)
		{
			Set(nVal, true);
		}

		//--------------------------------------------------------------------------
		// Set() sets the scrollbar value and position and invalidates the object.
		//--------------------------------------------------------------------------
		public void Set(int nVal, bool bDraw)
		{
			// Repositions and, if asked, redraws, without raising ValueChanged or ScrollMoved.
			SetValue(null, MouseEvent.None, nVal, true, bDraw, false);
		}

		//--------------------------------------------------------------------------
		// Set()
		//--------------------------------------------------------------------------
		public void Set(int nVal, int nMin, int nMax, int nIncrement, int nPageSize)
		{
			Set(nVal, nMin, nMax, nIncrement, nPageSize, true);
		}

		//--------------------------------------------------------------------------
		// Set() sets members based on request, sets the value, and invalidates the object.
		//--------------------------------------------------------------------------
		public void Set(int nVal, int nMin, int nMax, int nIncrement, int nPageSize, bool bDraw)
		{
			// All four fields are stored before SetValue so the value is clamped against the new
			// range.
			_minVal = nMin;
			_maxVal = nMax;
			_increment = nIncrement;
			_pageSize = nPageSize;

			SetValue(null, MouseEvent.None, nVal, true, bDraw, false);
		}

		//--------------------------------------------------------------------------
		// LineMinus() 
		//--------------------------------------------------------------------------
		public void LineMinus()
		{
			// Goes through PerformMinusOne, so spin reversal and scanning page steps apply just as
			// for an arrow click.
			PerformMinusOne(MouseEvent.None);
		}

		//--------------------------------------------------------------------------
		// LinePlus()
		//--------------------------------------------------------------------------
		public void LinePlus()
		{
			PerformPlusOne(MouseEvent.None);
		}

		//--------------------------------------------------------------------------
		// PageMinus()
		//--------------------------------------------------------------------------
		public void PageMinus()
		{
			// Page steps go straight to the protected step and are not reversed for spin bars.
			PageMinus(null, MouseEvent.None);
		}

		//--------------------------------------------------------------------------
		// PagePlus()
		//--------------------------------------------------------------------------
		public void PagePlus()
		{
			PagePlus(null, MouseEvent.None);
		}

		public void AddStyle(ScrollStyle style)
		{
			// Merges flags without updating _resizeThumb or the rectangles, unlike the Style
			// setter; layout changes appear once SetClientRects runs, and thumb resizing still
			// follows the flags from the last SetStyle.
			_style |= style;
		}

		#endregion
	}
}
