/*
 * Hosts one IHostedControl inside a WinForms control. Painting calls its OnDraw, and focus,
 * enable, mouse, key and drag events are forwarded to it unchanged, in the host's client
 * coordinates. Layout gives it the client area less any scroll bars that are on. Scrolling runs
 * both ways through _curScrollPos: the hosted control sets ranges and positions with SetHScroll,
 * SetVScroll and ScrollPosition, clamped to what the bars allow, while user scrolling on a bar is
 * passed to the hosted control's ScrollPosition. Until SetHostedControl is called, events go only
 * to the base.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A Windows control that hosts one IHostedControl: it paints it, passes it mouse, key, focus
	/// and drag events in client coordinates, and owns the two scroll bars it asks for.
	/// </summary>
	public class ControlHost : Control, IControlHost
	{
		protected IHostedControl _control;
		protected HScrollBar _scrollH;
		protected VScrollBar _scrollV;
		/// <summary>
		/// Whether each bar is in use. EnableScroll keeps each bar's Visible in step with these
		/// flags, and layout only leaves room for bars that are on.
		/// </summary>
		protected bool _isScrollH;
		protected bool _isScrollV;
		/// <summary>
		/// The position the hosted control last scrolled to. A scroll bar event hands the new
		/// value to the hosted control while this still holds the old one, so the control sees
		/// the change.
		/// </summary>
		protected Point _curScrollPos;
		private Size _scrollSize;

		public ControlHost()
		{
			// ResizeRedraw repaints the whole control on every resize, and Selectable lets a click
			// give it focus.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);

			_scrollSize = new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight);

			_scrollH = new HScrollBar();
			_scrollH.Visible = false;
			_scrollH.Scroll += _scrollH_Scroll;
			_scrollV = new VScrollBar();
			_scrollV.Visible = false;
			_scrollV.Scroll += _scrollV_Scroll;
			Controls.Add(_scrollH);
			Controls.Add(_scrollV);
		}

		private BorderStyle _borderStyle = BorderStyle.None;

		/// <summary>
		/// The frame around the host, drawn by the window itself as a UserControl's is.
		/// </summary>
		public BorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set
			{
				_borderStyle = value;
				// UpdateStyles applies the style bits from CreateParams below to the existing
				// window.
				UpdateStyles();
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				if (_borderStyle == BorderStyle.Fixed3D)
					cp.ExStyle |= 0x200;		// WS_EX_CLIENTEDGE
				else if (_borderStyle == BorderStyle.FixedSingle)
					cp.Style |= 0x800000;		// WS_BORDER
				return cp;
			}
		}

		protected void SetHostedControl(IHostedControl control)
		{
			_control = control;
			// The back reference is set before UpdateScrollbars sizes the control to the current
			// client area. A null control throws here.
			_control.ControlHost = this;
			UpdateScrollbars();
		}

		#region IControlHost

		public Control WinControl
		{
			get { return this; }
		}

		/// <summary>
		/// An axis whose scroll bar is disabled reads as zero.
		/// </summary>
		public Point ScrollPosition
		{
			get { return new Point(_isScrollH ? _curScrollPos.X : 0, _isScrollV ? _curScrollPos.Y : 0); }
			set
			{
				_curScrollPos = new Point(SetScrollbarValue(_scrollH, value.X), SetScrollbarValue(_scrollV, value.Y));
			}
		}

		/// <summary>
		/// Width of the vertical and height of the horizontal scroll bar.
		/// </summary>
		public Size ScrollSize
		{
			get { return _scrollSize; }
			set
			{
				_scrollSize = value;
				UpdateScrollbars();
			}
		}

		/// <summary>
		/// A bar's largest value is Maximum - LargeChange + 1, so Max 99 with Page 20 stops at 80.
		/// </summary>
		public bool CanScroll(ScrollDirection dir)
		{
			switch (dir)
			{
				case ScrollDirection.Left:
					return _isScrollH && _curScrollPos.X > _scrollH.Minimum;
				case ScrollDirection.Right:
					return _isScrollH && _curScrollPos.X < MaxValue(_scrollH);
				case ScrollDirection.Up:
					return _isScrollV && _curScrollPos.Y > _scrollV.Minimum;
				case ScrollDirection.Down:
					return _isScrollV && _curScrollPos.Y < MaxValue(_scrollV);
			}
			return false;
		}

		public void SetHScroll(int nVal, int nMin, int nMax, int nIncrement, int nPageSize)
		{
			SetScrollbar(_scrollH, nMin, nMax, nIncrement, nPageSize);
			// SetHScroll(150, 0, 99, 1, 20) gives Maximum 99 and LargeChange 20, so 150 is clamped
			// to 99 - 20 + 1 = 80, both on the bar and in _curScrollPos.
			_curScrollPos.X = SetScrollbarValue(_scrollH, nVal);
		}

		public void SetVScroll(int nVal, int nMin, int nMax, int nIncrement, int nPageSize)
		{
			SetScrollbar(_scrollV, nMin, nMax, nIncrement, nPageSize);
			_curScrollPos.Y = SetScrollbarValue(_scrollV, nVal);
		}

		public void EnableScroll(bool horizontal, bool vertival)
		{
			// Nothing changes when both flags are as they were, so repeated calls don't redo the
			// layout.
			if (_isScrollH == horizontal && _isScrollV == vertival)
				return;
			_isScrollH = horizontal;
			_isScrollV = vertival;
			_scrollH.Visible = horizontal;
			_scrollV.Visible = vertival;
			UpdateScrollbars();
		}

		public void IsScrollEnabled(out bool horizontal, out bool vertival)
		{
			horizontal = _isScrollH;
			vertival = _isScrollV;
		}

		#endregion

		#region Layout and scrolling

		/// <summary>
		/// The hosted control gets the client area less the visible scroll bars.
		/// </summary>
		protected void UpdateScrollbars()
		{
			Rectangle client = ClientRectangle;
			Rectangle hosted = new Rectangle(0, 0, client.Width, client.Height);
			if (_isScrollH)
				hosted.Height -= _scrollSize.Height;
			if (_isScrollV)
				hosted.Width -= _scrollSize.Width;
			_scrollH.Bounds = new Rectangle(0, hosted.Height, hosted.Width, _scrollSize.Height);
			_scrollV.Bounds = new Rectangle(hosted.Width, 0, _scrollSize.Width, hosted.Height);

			if (_control == null)
				return;
			// The offset is reset on every layout, and BoundingBox is assigned only when it has
			// changed.
			_control.SetOffset(0, 0);
			if (_control.BoundingBox != hosted)
				_control.BoundingBox = hosted;
		}

		private static void SetScrollbar(ScrollBar bar, int nMin, int nMax, int nIncrement, int nPageSize)
		{
			bar.Minimum = nMin;
			// An inverted range is raised to Minimum, and steps below 1 become 1.
			bar.Maximum = Math.Max(nMin, nMax);
			bar.SmallChange = Math.Max(1, nIncrement);
			bar.LargeChange = Math.Max(1, nPageSize);
		}

		private static int MaxValue(ScrollBar bar)
		{
			// When the page exceeds the range, for example Min 0, Max 10, LargeChange 20, this
			// gives 0 instead of -9.
			return Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1);
		}

		private static int SetScrollbarValue(ScrollBar bar, int value)
		{
			value = Math.Min(Math.Max(value, bar.Minimum), MaxValue(bar));
			// Setting Value raises no Scroll event, which WinForms raises only for user scrolling,
			// so this never echoes back to the hosted control.
			bar.Value = value;
			return value;
		}

		private void _scrollH_Scroll(object sender, ScrollEventArgs e)
		{
			// Scroll also fires at the end of a drag with the value unchanged, and this comparison
			// keeps that from reaching the hosted control twice.
			if (_control != null && e.NewValue != _curScrollPos.X)
				_control.ScrollPosition = new Point(e.NewValue, _curScrollPos.Y);
			_curScrollPos.X = e.NewValue;
		}

		private void _scrollV_Scroll(object sender, ScrollEventArgs e)
		{
			if (_control != null && e.NewValue != _curScrollPos.Y)
				_control.ScrollPosition = new Point(_curScrollPos.X, e.NewValue);
			_curScrollPos.Y = e.NewValue;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollbars();
		}

		#endregion

		#region Event forwarding

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_control != null)
				_control.OnDraw(e.Graphics, 1);
			base.OnPaint(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys are claimed as input so that they reach OnKeyDown and the hosted control,
			// instead of moving focus to another control.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			if (_control != null)
				_control.OnEnabled(Enabled);
			base.OnEnabledChanged(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			if (_control != null)
				_control.OnFocus(true);
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if (_control != null)
				_control.OnFocus(false);
			base.OnLostFocus(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (_control != null)
			{
				// MouseEnter carries no position, so the cursor's screen position is converted to
				// client coordinates, together with the buttons now held, no clicks and no wheel
				// delta.
				Point p = PointToClient(MousePosition);
				_control.OnMouseEnter(new MouseEventArgs(MouseButtons, 0, p.X, p.Y, 0));
			}
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (_control != null)
				_control.OnMouseLeave();
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Focus is taken before the press reaches the hosted control, so it already sees itself
		/// focused.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (GetStyle(ControlStyles.Selectable))
				Focus();
			if (_control != null)
				_control.OnMouseDown(e);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_control != null)
				_control.OnMouseMove(e);
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_control != null)
				_control.OnMouseUp(e);
			base.OnMouseUp(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (_control != null)
				_control.OnMouseDoubleClick(e);
			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (_control != null)
				_control.OnMouseWheel(e);
			base.OnMouseWheel(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (_control != null)
				_control.OnKeyDown(e);
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (_control != null)
				_control.OnKeyUp(e);
			base.OnKeyUp(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (_control != null)
				_control.OnKeyPress(e);
			base.OnKeyPress(e);
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			// As in every handler here, the hosted control sees the event before base raises it to
			// subscribers, so they see what it set, such as DragEventArgs.Effect.
			if (_control != null)
				_control.OnDragEnter(e);
			base.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			if (_control != null)
				_control.OnDragOver(e);
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if (_control != null)
				_control.OnDragDrop(e);
			base.OnDragDrop(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			if (_control != null)
				_control.OnDragLeave(e);
			base.OnDragLeave(e);
		}

		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			if (_control != null)
				_control.OnQueryContinueDrag(e);
			base.OnQueryContinueDrag(e);
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			if (_control != null)
				_control.OnGiveFeedback(e);
			base.OnGiveFeedback(e);
		}

		#endregion
	}
}
