using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A drawn toolbar hosted by an IControlHost. Its items sit in one main group; it draws them,
	/// tracks the hot item, passes a press and its release to the pressed item, and starts a drag
	/// of an item that allows it once the mouse moves MinDragSize pixels.
	/// </summary>
	public class DvToolbar : HostedControlBase
	{
		public delegate bool ToolbarItemFindDelegate(DvToolbarItem item);

		/// <summary>
		/// The default main group: it answers for the toolbar and repaints the host on changes.
		/// </summary>
		private class MainGroup : DvToolbarGroup
		{
			private DvToolbar _owner;

			public MainGroup(DvToolbar owner)
			{
				_owner = owner;
			}

			public override DvToolbar GetToolbar() { return _owner; }

			protected override void Invalidate()
			{
				_owner.Invalidate();
			}

			protected override void UpdateParentLayout()
			{
				_owner.Invalidate();
			}
		}

		private DvToolbarType _type;
		private DvToolbarGroup _mainGroup;
		private DvToolbarItem _pressedItem;
		private Point _pressPos;
		private MouseButtons _pressButtons;
		private PelteMex.Core.DoubleBuffer _doubleBuffer;

		public DvToolbar(IControlHost ctlHost)
			: this(ctlHost, DvToolbarType.Normal)
		{
		}

		public DvToolbar(IControlHost ctlHost, DvToolbarType type)
			: base(ctlHost)
		{
			_type = type;
			BackColor = Color.Transparent;
			_mainGroup = CreateMainGroup(this);
		}

		#region Properties

		/// <summary>
		/// Filled behind the items; Color.Transparent, the default, shows the host's background.
		/// </summary>
		public Color BackColor { get; set; }

		/// <summary>
		/// The main group's padding around the items.
		/// </summary>
		public Padding Padding
		{
			get { return _mainGroup.Padding; }
			set { _mainGroup.Padding = value; }
		}

		/// <summary>
		/// Draws through an off-screen buffer.
		/// </summary>
		public bool DoubleBuffer { get; set; }

		/// <summary>
		/// How far, in pixels, the mouse must move with the button down on an item that can be
		/// dragged before the drag starts; 0 turns dragging off.
		/// </summary>
		public int MinDragSize { get; set; }

		public DvToolbarItem this[int index] { get { return _mainGroup[index]; } }

		#endregion

		#region Methods

		protected virtual DvToolbarGroup CreateMainGroup(DvToolbar owner)
		{
			return new MainGroup(owner);
		}

		public int Add(DvToolbarItem item)
		{
			return _mainGroup.Add(item);
		}

		public DvToolbarItem FindItem(ToolbarItemFindDelegate callback, bool recurse)
		{
			return _mainGroup.FindItem(callback, recurse);
		}

		public void Invalidate()
		{
			if (_controlHost != null)
				_controlHost.Invalidate();
		}

		/// <summary>
		/// Ends the current press. With cancel the pressed item is told the press was cancelled
		/// and loses its hot state, so it draws plain; otherwise it gets the release.
		/// </summary>
		public void FinishClick(MouseButtons buttons, bool cancel)
		{
			DvToolbarItem item = _pressedItem;
			_pressedItem = null;
			if (_controlHost != null)
				_controlHost.Capture = false;
			if (item == null)
				return;
			if (cancel)
			{
				item.OnCancelMouseDown();
				_mainGroup.OnMouseLeave();
			}
			else
			{
				Point p = item.GetPos(true);
				item.OnMouseUp(_pressPos.X - p.X, _pressPos.Y - p.Y, buttons);
			}
		}

		// The mouse comes in the toolbar's own coordinates: the project tree takes the toolbar's position
		// off first, and a ControlHost places it at its origin.
		private Point ToGroup(MouseEventArgs e)
		{
			return e.Location;
		}

		private DvToolbarItem HitItem(Point p, out int itemX, out int itemY)
		{
			DvToolbarItem item = _mainGroup.HitTest(p.X, p.Y, true, out itemX, out itemY);
			// Groups only pass the test on; a click lands on the item inside them.
			if (item is DvToolbarGroup || item == null || !item.Enabled)
				return null;
			return item;
		}

		#endregion

		#region HostedControlBase

		public override void OnDraw(Graphics g, int scale)
		{
			if (!DoubleBuffer)
			{
				Draw(g, _boundingBox);
				return;
			}
			if (_doubleBuffer == null)
				_doubleBuffer = new PelteMex.Core.DoubleBuffer();
			_doubleBuffer.Resize(_boundingBox.Size);
			Graphics gBuffer = _doubleBuffer.BeginPaint(g);
			if (gBuffer == null)
				return;
			gBuffer.Clear(BackColor == Color.Transparent ? _controlHost.WinControl.BackColor : BackColor);
			Draw(gBuffer, new Rectangle(Point.Empty, _boundingBox.Size));
			_doubleBuffer.EndPaint(g, _boundingBox.X + _ofsX, _boundingBox.Y + _ofsY);
		}

		private void Draw(Graphics g, Rectangle rect)
		{
			if (BackColor != Color.Transparent)
			{
				using (Brush brush = new SolidBrush(BackColor))
					g.FillRectangle(brush, rect);
			}
			_mainGroup.Draw(g, new Rectangle(rect.X, rect.Y, _mainGroup.Width, _mainGroup.Height));
		}

		public override void OnMouseEnter(MouseEventArgs e)
		{
			Point p = ToGroup(e);
			_mainGroup.OnMouseEnter(p.X, p.Y);
		}

		public override void OnMouseLeave()
		{
			if (_pressedItem == null)
				_mainGroup.OnMouseLeave();
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			Point p = ToGroup(e);
			if (_pressedItem == null)
			{
				_mainGroup.OnMouseMove(p.X, p.Y);
				return;
			}

			if (MinDragSize > 0 && _pressedItem.CanDrag &&
				(Math.Abs(p.X - _pressPos.X) >= MinDragSize || Math.Abs(p.Y - _pressPos.Y) >= MinDragSize))
			{
				DvToolbarItem item = _pressedItem;
				FinishClick(_pressButtons, true);
				object data = item.GetDragObject();
				if (data != null)
					DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
				return;
			}
			Point itemPos = _pressedItem.GetPos(true);
			_pressedItem.OnMouseMove(p.X - itemPos.X, p.Y - itemPos.Y);
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			int itemX, itemY;
			Point p = ToGroup(e);
			DvToolbarItem item = HitItem(p, out itemX, out itemY);
			if (item == null)
				return;
			_pressedItem = item;
			_pressPos = p;
			_pressButtons = e.Button;
			if (_controlHost != null)
				_controlHost.Capture = true;
			// The item may end the press itself (a split button's drop part does).
			item.OnMouseDown(itemX, itemY, e.Button);
		}

		/// <summary>
		/// The release reaches the pressed item only when it is still over that item; elsewhere
		/// the press is cancelled.
		/// </summary>
		public override void OnMouseUp(MouseEventArgs e)
		{
			if (_pressedItem == null)
				return;
			int itemX, itemY;
			Point p = ToGroup(e);
			bool over = HitItem(p, out itemX, out itemY) == _pressedItem;
			_pressPos = p;
			FinishClick(e.Button, !over);
			_mainGroup.OnMouseMove(p.X, p.Y);
		}

		public override void OnMouseDoubleClick(MouseEventArgs e)
		{
			int itemX, itemY;
			DvToolbarItem item = HitItem(ToGroup(e), out itemX, out itemY);
			if (item != null)
				item.OnMouseDoubleClick(itemX, itemY, e.Button);
		}

		#endregion
	}
}
