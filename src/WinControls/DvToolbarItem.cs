/*
 * A base toolbar item holding its size, margin, visibility, enabled flag, check state and owning
 * DvToolbarGroup. Changes that affect layout call the parent's UpdateLayout, and changes that
 * affect only looks call the parent's Invalidate; without a parent, neither happens. Default input
 * handling sets a hot flag on mouse enter and leave and raises Click on mouse up. The other
 * virtual methods are hooks for subclasses. Only InternalSetParent assigns the parent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PelteMex.WinControls
{
	public class DvToolbarItem
	{
		#region Events

		public event System.EventHandler Click;

		#endregion

		#region Enums

		public enum CheckStateType
		{
			None,
			Check,
			Radio
		}

		#endregion

		#region Properties

		virtual public int Width { get { return _width; } }
		virtual public int Height { get { return _height; } }
		
		public CheckStateType CheckType { get; set; }
		public bool CanDrag { get; set; }
		
		public object Tag { get; set; }
		
		public DvToolbarGroup Parent { get { return _parent; } }

		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				UpdateParentLayout();
			}
		}

		/// <summary>
		/// Disabled if either this item or its parent group is disabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				if (!_enabled)
				{
					return false;
				}
				return _parent == null ? true : _parent.Enabled;
			}
			set
			{
				_enabled = value;
				Invalidate();
			}
		}

		public Padding Margin
		{
			get { return _margin; }
			set
			{
				_margin = value;
				UpdateParentLayout();
			}
		}

		/// <summary>
		/// Ignored when CheckType is None. Checking a radio item first unchecks every checked radio
		/// item in the same parent group, so at most one stays on. Unchecking touches only this
		/// item.
		/// </summary>
		public bool Checked
		{
			get { return _checked; }
			set
			{
				if (CheckType == CheckStateType.None)
				{
					return;
				}

				// Implement radio button checking
				if (value && CheckType == CheckStateType.Radio && _parent != null)
				{
				    foreach (DvToolbarItem item in _parent)
				    {
				        if (item.Checked && item.CheckType == CheckStateType.Radio)
						{
							item.Checked = false;
						}
				    }
				}

				_checked = value;
				Invalidate();
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// In this base version only this item is tested, and recurse has no effect.
		/// </summary>
		public virtual DvToolbarItem FindItem(DvToolbar.ToolbarItemFindDelegate callback, bool recurse)
		{
			if(callback != null && callback(this))
			{
				return this;
			}
			return null;
		}

		public virtual void Draw(Graphics g, Rectangle rect)
		{
		}

		public virtual void OnMouseEnter(int x, int y)
		{
			_hotState = true;
			Invalidate();
		}

		public virtual void OnMouseLeave()
		{
			_hotState = false;
			Invalidate();
		}

		public virtual void OnMouseMove(int x, int y)
		{
		}

		public virtual void OnMouseDown(int x, int y, MouseButtons buttons)
		{
		}

		public virtual void OnCancelMouseDown()
		{
		}

		/// <summary>
		/// Raises Click for any button and position; subclasses override to filter.
		/// </summary>
		public virtual void OnMouseUp(int x, int y, MouseButtons buttons)
		{
			OnClick();
		}

		public virtual void OnMouseDoubleClick(int x, int y, MouseButtons buttons)
		{
		}

		public virtual DvToolbar GetToolbar()
		{
			return (_parent == null ? null : _parent.GetToolbar());
		}

		/// <summary>
		/// Position comes from the parent group; with no parent it is (0,0).
		/// </summary>
		public Point GetPos(bool traverse)
		{
			return (_parent == null ? new Point() : _parent.GetItemPos(this, traverse));
		}

		/// <summary>
		/// A plain item hits on itself, and the test point passes through unchanged as item
		/// coordinates.
		/// </summary>
		public virtual DvToolbarItem HitTest(int testX, int testY, bool recurse, out int itemX, out int itemY)
		{
			itemX = testX;
			itemY = testY;
			return this;
		}

		public virtual object GetDragObject()
		{
			return null;
		}

		public virtual Image GetDragImage()
		{
			return null;
		}

		/// <summary>
		/// Sets only the stored size; it neither relays out nor repaints.
		/// </summary>
		public void SetSize(int width, int height)
		{
			_width = width;
			_height = height;
		}

		#endregion

		#region Protected/Private Members

		protected int _width;
		protected int _height;
		protected Padding _margin;
		protected bool _checked;
		protected bool _hotState;
		protected DvToolbarGroup _parent;

		protected bool _enabled = true;
		protected bool _visible = true;

		protected virtual void OnClick()
		{
			if (Click != null)
			{
				Click(this, EventArgs.Empty);
			}
		}

		protected virtual void Invalidate()
		{
			if (_parent != null)
			{
				_parent.Invalidate();
			}
		}

		protected virtual void UpdateParentLayout()
		{
			if (_parent != null)
			{
				_parent.UpdateLayout();
			}
		}

		/// <summary>
		/// Only stores the reference; the group is expected to handle layout after adding the item.
		/// </summary>
		protected internal void InternalSetParent(DvToolbarGroup parent)
		{
			_parent = parent;
		}
		#endregion
	}
}
