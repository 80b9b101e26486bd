/*
 * Draws the buttons and pages of a tab strip and lets the user drag a page to a new position.
 * DvFancyTabButton draws a close or context-menu glyph from its style and state, using themed
 * window parts when visual styles are on and classic caption buttons otherwise. Each DvTabPage
 * owns a DvCloseTabBtn that reports hover back to the page and forwards clicks to the owner
 * control. A page recomputes its close-button and text rectangles whenever its bounding box is
 * set. A left drag past a threshold snapshots the page into a DoubleBuffer, tracks an insertion
 * slot among the owner's TabPages, and on mouse up removes and reinserts the page there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.WinControls {
	/// <summary>
	/// A styled tab button.
	/// </summary>
	public class DvFancyTabButton : DvTabButton {
		/// <summary>
		/// Set once in the constructor; decides which drawing routine OnDraw runs.
		/// </summary>
		private DvTabButtonStyle _style;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DvFancyTabButton(DvTabControl owner, DvTabButtonStyle style) : base(owner) {
			_style = style;
		}

		/// <summary>
		/// Draw the close button.
		/// </summary>
		protected void DrawCloseButton(Graphics g) {
			if (Application.RenderWithVisualStyles) {
				// Starting from Normal means a state that matches none of the branches below still
				// draws the normal part.
				VisualStyleElement el = VisualStyleElement.Window.CloseButton.Normal;
				if (_state == State.Pressed) {
					el = VisualStyleElement.Window.CloseButton.Pressed;
				}
				else if (_state == State.Normal) {
					el = VisualStyleElement.Window.CloseButton.Normal;
				}
				else if (_state == State.Hot) {
					el = VisualStyleElement.Window.CloseButton.Hot;
				}
				else if (_state == State.Disabled) {
					el = VisualStyleElement.Window.CloseButton.Disabled;
				}
				VisualStyleRenderer vsr = new VisualStyleRenderer(el);
				vsr.DrawBackground(g, _boundingBox);
			}
			else {
				// Classic caption buttons have no hot look, so Hot is drawn as Normal, and
				// Disabled maps to Inactive; a state matching no branch draws nothing.
				if (_state == State.Pressed) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Close, ButtonState.Pushed);
				}
				else if (_state == State.Normal) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Close, ButtonState.Normal);
				}
				else if (_state == State.Hot) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Close, ButtonState.Normal);
				}
				else if (_state == State.Disabled) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Close, ButtonState.Inactive);
				}
			}
		}

		/// <summary>
		/// Draw the context menu widget.
		/// </summary>
		protected void DrawContextMenuButton(Graphics g) {
			if (Application.RenderWithVisualStyles) {
				// Same state mapping as the close button, but this glyph uses the themed window
				// maximize part.
				VisualStyleElement el = VisualStyleElement.Window.MaxButton.Normal;
				if (_state == State.Pressed) {
					el = VisualStyleElement.Window.MaxButton.Pressed;
				}
				else if (_state == State.Normal) {
					el = VisualStyleElement.Window.MaxButton.Normal;
				}
				else if (_state == State.Hot) {
					el = VisualStyleElement.Window.MaxButton.Hot;
				}
				else if (_state == State.Disabled) {
					el = VisualStyleElement.Window.MaxButton.Disabled;
				}
				VisualStyleRenderer vsr = new VisualStyleRenderer(el);
				vsr.DrawBackground(g, _boundingBox);
			}
			else {
				// As with the close glyph, Hot is drawn as Normal here and a state matching no
				// branch draws nothing.
				if (_state == State.Pressed) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Maximize, ButtonState.Pushed);
				}
				else if (_state == State.Normal) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Maximize, ButtonState.Normal);
				}
				else if (_state == State.Hot) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Maximize, ButtonState.Normal);
				}
				else if (_state == State.Disabled) {
					ControlPaint.DrawCaptionButton(g, _boundingBox, CaptionButton.Maximize, ButtonState.Inactive);
				}
			}
		}

		/// <summary>
		/// Draw the button.
		/// </summary>
		protected override void OnDraw(Graphics g) {
			// Normal uses the base DrawButton; any style other than the three listed draws
			// nothing.
			switch (_style) {
				default: {
					break;
				}
				case (DvTabButtonStyle.Close): {
					DrawCloseButton(g);
					break;
				}
				case (DvTabButtonStyle.ContextMenu): {
					DrawContextMenuButton(g);
					break;
				}
				case (DvTabButtonStyle.Normal): {
					DrawButton(g);
					break;
				}
			}
		}
	}


	/// <summary>
	/// Tab button for closing the parent tab page.
	/// </summary>
	public class DvCloseTabBtn : DvFancyTabButton {
		/// <summary>
		/// The page whose hover flag this button keeps up to date.
		/// </summary>
		private DvTabPage _tabPage;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DvCloseTabBtn(DvTabControl owner, DvTabPage tabPage) : base(owner, DvTabButtonStyle.Close) {
			_tabPage = tabPage;
		}

		/// <summary>
		/// OnMouseEnter
		/// </summary>
		public override void OnMouseEnter(MouseEventArgs e) {
			// The page's OnDraw also draws the close button when this flag is set, so the button
			// stays visible after the pointer moves from the tab onto it.
			_tabPage.InternalMouseInCloseBtn = true;
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// OnMouseLeave
		/// </summary>
		public override void OnMouseLeave() {
			_tabPage.InternalMouseInCloseBtn = false;
			base.OnMouseLeave();
		}
	}


	/// <summary>
	/// A tab page.
	/// </summary>
	public class DvTabPage : DvTabObjBase {
		private DvCloseTabBtn _closeBtn;
		private bool _drawCloseButton;
		private string _text;
		private Rectangle _textRect;
		private bool _active;
		/// <summary>
		/// Snapshot of the tab taken when a drag starts; non-null exactly while dragging, which is
		/// what IsDragging reports.
		/// </summary>
		private DoubleBuffer _dragPreview;
		/// <summary>
		/// Top-left corner where the drag snapshot is painted, in owner coordinates.
		/// </summary>
		private Point _dragPoint;
		/// <summary>
		/// Press event kept so OnMouseMove can measure distance from the press point.
		/// </summary>
		private MouseEventArgs _lastMouseDown;
		/// <summary>
		/// Horizontal distance from the tab's left edge to the pointer at drag start, so the
		/// preview keeps the grab point under the cursor.
		/// </summary>
		private int _dragOffset;
		/// <summary>
		/// Slot in the owner's TabPages where the dragged tab would land, or -1 for none; it may
		/// equal Count, meaning after the last tab.
		/// </summary>
		private int _insertionIdx;
		/// <summary>
		/// Set on every press and before a context menu opens, so that the next move event is
		/// discarded.
		/// </summary>
		private bool _eatNextMove;

		/// <summary>
		/// User-set data.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// The tab text.
		/// </summary>
		public string Text {
			get { return _text; }
			set { _text = value; }
		}

		/// <summary>
		/// The tooltip text.
		/// </summary>
		public override string ToolTipText {
			get {
				// With no tooltip of its own, the tab shows its text as the tooltip.
				if (!string.IsNullOrEmpty(_toolTipText)) {
					return _toolTipText;
				}
				else {
					return _text;
				}
			}
			set { base.ToolTipText = value; }
		}

		/// <summary>
		/// Returns true if the tab is being dragged.
		/// </summary>
		public bool IsDragging { get { return (_dragPreview != null); } }

		/// <summary>
		/// Get/set whether the tab is active (selected).
		/// </summary>
		public bool Active {
			get { return _active; }
			set { _active = value; }
		}

		/// <summary>
		/// Bounding box.
		/// </summary>
		public override Rectangle BoundingBox {
			get { return base.BoundingBox; }
			set {
				base.BoundingBox = value;
				// Runs after the base setter so the close button and text rectangles follow the
				// new box; drag start depends on this when it moves the box to the origin and
				// back.
				CalcRects();
			}
		}

		/// <summary>
		/// Whether the mouse is in the close button. For internal use only.
		/// </summary>
		public bool InternalMouseInCloseBtn { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public DvTabPage(DvTabControl owner, string text) : base(owner) {
			_text = text;
			// A null text becomes empty, so later code can read _text without a null check.
			if (_text == null) {
				_text = "";
			}
			// The close button shares this page's owner; its click reaches the owner through
			// _closeBtn_OnClicked.
			_closeBtn = new DvCloseTabBtn(owner, this);
			_closeBtn.Visible = true;
			_closeBtn.Enabled = true;
			_closeBtn.OnClicked += new OnClickedHandler(_closeBtn_OnClicked);
		}

		/// <summary>
		/// OnMouseDown
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e) {
			_lastMouseDown = e;
			_eatNextMove = true;
			// A left press on an inactive tab selects it; a right press opens the context menu at
			// the press position.
			if (e.Button == MouseButtons.Left && !_active) {
				_owner.SelectedTab = this;
			}
			if (e.Button == MouseButtons.Right) {
				ShowContextMenu(e.X, e.Y);
			}
			base.OnMouseDown(e);
		}
		
		/// <summary>
		/// OnMouseMove
		/// </summary>
		public override void OnMouseMove(MouseEventArgs e) {
			// Check eat counter
			if (_eatNextMove) {
				// The event is dropped, and the flag only skips one event.
				_eatNextMove = false;
				return;
			}

			// If we're not being dragged, ignore
			if (!_mouseDown) {
				// Only moves made while the button is held can drag the tab.
				return;
			}

			// If we haven't started dragging yet, see if enough movement has been made
			if (_dragPreview == null) {
				// Dragging begins once the pointer is 15 or more pixels from the press on either
				// axis; for a press at (100,10), a move to (110,20) does nothing, while a move to
				// (116,10) starts the drag.
				if (Math.Abs(_lastMouseDown.X - e.X) < 15
				    && Math.Abs(_lastMouseDown.Y - e.Y) < 15) {
					return;
				}
				// Start dragging
				_dragOffset = e.X - _boundingBox.X;
				_dragPreview = new DoubleBuffer();
				int oldX = _boundingBox.X;
				int oldY = _boundingBox.Y;
				// The tab is moved to the origin so Draw paints it at (0,0) in a buffer of its own
				// size, then moved back; each setter call recomputes the child rectangles.
				BoundingBox = new Rectangle(0, 0, _boundingBox.Width, _boundingBox.Height);
				Draw(_dragPreview.Create(null, _boundingBox.Size));
				BoundingBox = new Rectangle(oldX, oldY, _boundingBox.Width, _boundingBox.Height);
			}

			// Get the tab we're hovering over
			MouseEventArgs newArgs = new MouseEventArgs(e.Button, e.Clicks, e.X, _boundingBox.Y, e.Delta);
			DvTabPage overTab = _owner.InternalHitTest(newArgs, true) as DvTabPage;
			int thisTabIdx = _owner.TabPages.IndexOf(this);
			// Hovering over this tab itself or over no tab clears the insertion marker.
			if (overTab == null || overTab == this) {
				_insertionIdx = -1;
			}
			else {
				_insertionIdx = _owner.TabPages.IndexOf(overTab);
				// The right half of a tab targets the slot after it. Slots equal to this tab's
				// index or one past it would leave the order unchanged, so they are pushed
				// outward. With tabs A,B,C,D and B dragged (index 1): the right half of A gives 1,
				// which becomes 0 (before A); the left half of C gives 2, which becomes 3 (between
				// C and D).
				int center = overTab._boundingBox.X + (overTab._boundingBox.Width / 2);
				if (e.X > center) {
					++_insertionIdx;
				}
				if (_insertionIdx == thisTabIdx) {
					--_insertionIdx;
				}
				else if (_insertionIdx == (thisTabIdx + 1)) {
					++_insertionIdx;
				}
			}

			// The preview follows the pointer horizontally and stays on the tab's own row.
			_dragPoint = new Point(e.X - _dragOffset, _boundingBox.Y);
			_owner.Invalidate();
		}
		
		/// <summary>
		/// OnMouseUp
		/// </summary>
		public override void OnMouseUp(MouseEventArgs e) {
			// If we're being dragged, rearrange the tabs
			if (_dragPreview != null) {
				// End dragging mode
				_dragPreview = null;
				if (_insertionIdx >= 0) {
					// The slot was counted with this tab still in the list, so removing it shifts
					// later slots down by one. For example, B at 1 with slot 3 is reinserted at 2,
					// giving A,C,B,D.
					if (_insertionIdx > _owner.TabPages.IndexOf(this)) {
						--_insertionIdx;
					}
					_owner.TabPages.SuspendLayout();
					_owner.TabPages.Remove(this);
					_owner.TabPages.Insert(_insertionIdx, this, false);
					_owner.TabPages.ResumeLayout();
				}
				else {
					// With no target, nothing moves; the repaint erases the preview.
					_owner.Invalidate();
				}
			}

			// The base handler runs whether or not a drag was in progress.
			base.OnMouseUp(e);
		}
		
		/// <summary>
		/// OnKeyDown
		/// </summary>
		public override void OnKeyDown(KeyEventArgs e) {
			if (e.KeyCode == Keys.Escape) {
				// Escape clears the target before ending the drag through OnMouseUp, so the
				// preview is dropped without reordering.
				_insertionIdx = -1;
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			}
		}

		/// <summary>
		/// Draw the drag image.
		/// </summary>
		public void DrawDragImage(Graphics g) {
			if (_dragPreview != null) {
				Rectangle r = new Rectangle(_dragPoint.X, _dragPoint.Y, _boundingBox.Width, _boundingBox.Height);
				_dragPreview.UpdateDisplay(g, r.X, r.Y, 150, null);
			}
			// A slot below Count marks the left edge of that tab; a slot equal to Count marks the
			// right edge of the last tab. The half-thickness offset of 1 keeps the 3-pixel line
			// inside the tab.
			if (_insertionIdx >= 0) {
				DvTabPage tab = null;
				Point p;
				int thickness = 3;
				if (_insertionIdx < _owner.TabPages.Count) {
					tab = _owner.TabPages[_insertionIdx];
					p = new Point(tab.BoundingBox.X + (thickness / 2), tab.BoundingBox.Y);
				}
				else {
					tab = _owner.TabPages[_owner.TabPages.Count - 1];
					p = new Point(tab.BoundingBox.X + tab.BoundingBox.Width - (thickness / 2), tab.BoundingBox.Y);
				}
				Pen pen = new Pen(Brushes.Black, thickness);
				g.DrawLine(pen, p, new Point(p.X, p.Y + _boundingBox.Height));
				pen.Dispose();
			}
		}

		/// <summary>
		/// Hit test.
		/// </summary>
		public override DvTabObjBase HitTest(Point pt) {
			// The close button is hit-tested only when the page is not disabled; otherwise the hit
			// falls through to the page itself.
			if (_state != State.Disabled) {
				if (_closeBtn.HitTest(pt) == _closeBtn) {
					return _closeBtn;
				}
			}

			return base.HitTest(pt);
		}

		/// <summary>
		/// OnMouseEnter
		/// </summary>
		public override void OnMouseEnter(MouseEventArgs e) {
			// The close button appears while the pointer is over the tab and is hidden again on
			// leave.
			_drawCloseButton = true;
			Invalidate();

			base.OnMouseEnter(e);
		}

		/// <summary>
		/// OnMouseLeave
		/// </summary>
		public override void OnMouseLeave() {
			_drawCloseButton = false;
			Invalidate();

			base.OnMouseLeave();
		}

		/// <summary>
		/// Recalculate child rectangles.
		/// </summary>
		protected void CalcRects() {
			// The close button
			int rightMargin = _owner.CloseButtonRightMargin;
			// For example, Right=200, margin 4 and size 16 give x=180; a height of 24 gives y=Y+4,
			// centring the button vertically.
			int x = _boundingBox.Right - rightMargin - _owner.CloseButtonSize;
			int y = _boundingBox.Y + ((_boundingBox.Height - _owner.CloseButtonSize) / 2);
			_closeBtn.BoundingBox = new Rectangle(x, y, _owner.CloseButtonSize, _owner.CloseButtonSize);

			// The text
			int leftMargin = 5;
			// The text is inset 5 pixels on both sides but is not shortened for the close button,
			// so long text can run underneath it.
			_textRect = new Rectangle(_boundingBox.X + leftMargin, _boundingBox.Y, _boundingBox.Width - (leftMargin * 2), _boundingBox.Height);
		}

		/// <summary>
		/// Tab drawing.
		/// </summary>
		protected override void OnDraw(Graphics g) {
			// Draw the tab rect
			if (_owner.TabsOnBottom) {
				DrawBottomTab(g);
			}
			else {
				DrawTopTab(g);
			}

			// Draw the text
			if (_text != null && _text.Length > 0) {
				// Create a font
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				Font font = _owner.TabFont;
				// The active tab's text is drawn bold, in the same family and size as the owner's
				// tab font.
				if (_active) {
					font = SystemFontManager.GetFont(font.FontFamily.Name, font.Size, FontStyle.Bold);
				}
				SolidBrush textBrush = new SolidBrush(SystemColors.ControlText);
		
				// Draw the text
				g.DrawString(_text, font, textBrush, _textRect, sf);

				// Cleanup
				textBrush.Dispose();
			}

			// Draw the close button
			if (_drawCloseButton || (InternalMouseInCloseBtn)) {
				// The close button is drawn while the pointer is over the tab or over the button
				// itself.
				_closeBtn.Draw(g);
			}
		}

		/// <summary>
		/// Get a menu-style gradient brush.
		/// </summary>
		protected Brush MenuGradientBrush(Rectangle rect) {
			return Common.GlassGradientBrush(
					SystemColors.Window,
					SystemColors.Highlight, 
					rect,
					0.1f,
					0.3f,
					0.6f,
					0.6f);
		}
		
		/// <summary>
		/// Get a control-style gradient brush.
		/// </summary>
		protected Brush ControlGradientBrush(Rectangle rect) {
			return Common.GlassGradientBrush(
					SystemColors.ControlLight,
					SystemColors.ControlDark,
					rect,
					0.1f,
					0.2f,
					0.6f,
					0.6f);
		}

		/// <summary>
		/// Bottom tab drawing.
		/// </summary>
		protected void DrawBottomTab(Graphics g) {
			Rectangle rect = _boundingBox;
			if (_active) {
				// The active bottom tab is one pixel taller and extends upward.
				rect.Y -= 1;
				rect.Height += 1;
			}
			SmoothingMode oldSm = g.SmoothingMode;
			System.Drawing.Drawing2D.GraphicsPath path = WinControl.RoundedTab(rect, 4, 1);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// Draw
			Brush fillBrush;
			// The active tab and a hot tab share the menu gradient; every other tab gets the
			// control gradient.
			if (_active) {
				fillBrush = MenuGradientBrush(rect);
			}
			else if (_state == State.Hot) {
				fillBrush = MenuGradientBrush(rect);
			}
			else {
				fillBrush = ControlGradientBrush(rect);
			}
			Pen pen = new Pen(SystemBrushes.ControlDarkDark, 1.0f);
			g.FillPath(fillBrush, path);
			g.DrawPath(pen, path);

			g.SmoothingMode = oldSm;

			// Cleanup
			fillBrush.Dispose();
			pen.Dispose();
		}

		/// <summary>
		/// Top tab drawing.
		/// </summary>
		protected void DrawTopTab(Graphics g) {
			Rectangle rect = _boundingBox;
			if (_active) {
				// The active top tab is one pixel taller and extends downward.
				rect.Height += 1;
			}
			if (Application.RenderWithVisualStyles) {
				VisualStyleElement el = VisualStyleElement.Tab.TopTabItem.Normal;
				// Pressed or active takes priority, so the active tab keeps the pressed look even
				// when hovered.
				if (_state == State.Pressed || _active) {
					el = VisualStyleElement.Tab.TopTabItem.Pressed;
				}
				else if (_state == State.Normal) {
					el = VisualStyleElement.Tab.TopTabItem.Normal;
				}
				else if (_state == State.Hot) {
					el = VisualStyleElement.Tab.TopTabItem.Hot;
				}
				else if (_state == State.Disabled) {
					el = VisualStyleElement.Tab.TopTabItem.Disabled;
				}
				VisualStyleRenderer vsr = new VisualStyleRenderer(el);
				vsr.DrawBackground(g, rect);
			}
			else {
				// Classic look: an inset fill, a light edge up the left side and across the top
				// with a clipped corner, and a two-tone dark edge down the right.
				Rectangle r = rect;

				g.FillRectangle(SystemBrushes.Control, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 1);
				g.DrawLines(SystemPens.ControlLightLight,
					new Point[] {
						new Point(r.X, r.Bottom - 1),
						new Point(r.X, r.Y + 2),
						new Point(r.X + 2, r.Y),
						new Point(r.Right - 3, r.Y)
					});
				g.DrawLines(SystemPens.ControlDarkDark,
					new Point[] {
						new Point(r.Right - 2, r.Y + 1),
						new Point(r.Right - 1, r.Y + 2),
						new Point(r.Right - 1, r.Bottom - 1)
					});
				g.DrawLine(SystemPens.ControlDark,
					new Point(r.Right - 2, r.Y + 2),
					new Point(r.Right - 2, r.Bottom - 1));
			}
		}

		/// <summary>
		/// Handle close button click.
		/// </summary>
		protected void _closeBtn_OnClicked(object sender, MouseEventArgs args) {
			// The page does not close itself; the owner decides what a close click does.
			_owner.InternalOnTabCloseBtnClicked(this);
		}

		/// <summary>
		/// Display a context menu.
		/// </summary>
		protected void ShowContextMenu(int x, int y) {
			// Without a menu on the owner, a right press only records the press and selects
			// nothing further.
			if (_owner.ContextMenu == null) {
				return;
			}

			Point pt = new Point(x, y);
			// The press position in owner client coordinates is converted to screen coordinates
			// for Show.
			pt = _owner.PointToScreen(pt);

			// The move event that follows the menu is skipped, just as after a press.
			_eatNextMove = true;
			// The owner is told which tab the menu belongs to before the menu opens.
			_owner.InternalSetContextMenuTab(this);
			_owner.ContextMenu.Show(pt);
		}
	}
}
