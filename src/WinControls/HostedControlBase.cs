using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Base for drawn elements hosted by an IControlHost. It keeps the host, the bounding box and
	/// the drawing offset; the input handlers do nothing until a subclass overrides them.
	/// </summary>
	public abstract class HostedControlBase : IHostedControl
	{
		protected IControlHost _controlHost;
		protected Rectangle _boundingBox;
		protected int _ofsX;
		protected int _ofsY;

		protected HostedControlBase(IControlHost controlHost)
		{
			ControlHost = controlHost;
		}

		public virtual IControlHost ControlHost
		{
			get { return _controlHost; }
			set { _controlHost = value; }
		}

		public virtual Rectangle BoundingBox
		{
			get { return _boundingBox; }
			set { _boundingBox = value; }
		}

		/// <summary>
		/// The offset at which the element's own drawing lands in the host's graphics.
		/// </summary>
		public virtual void SetOffset(int ofsX, int ofsY)
		{
			_ofsX = ofsX;
			_ofsY = ofsY;
		}

		public virtual Point ScrollPosition
		{
			get { return _controlHost.ScrollPosition; }
			set { _controlHost.ScrollPosition = value; }
		}

		public DragDropEffects DoDragDrop(object data, DragDropEffects allowedEffects)
		{
			return _controlHost.DoDragDrop(data, allowedEffects);
		}

		public virtual void OnEnabled(bool enabled)
		{
		}

		public virtual bool OnFocus(bool bFocus)
		{
			return true;
		}

		public virtual void OnDraw(Graphics g, int scale) { }

		public virtual void OnMouseEnter(MouseEventArgs e) { }
		public virtual void OnMouseDown(MouseEventArgs e) { }
		public virtual void OnMouseMove(MouseEventArgs e) { }
		public virtual void OnMouseUp(MouseEventArgs e) { }
		public virtual void OnMouseDoubleClick(MouseEventArgs e) { }
		public virtual void OnMouseWheel(MouseEventArgs e) { }
		public virtual void OnMouseLeave() { }

		public virtual void OnKeyDown(KeyEventArgs e) { }
		public virtual void OnKeyUp(KeyEventArgs e) { }
		public virtual void OnKeyPress(KeyPressEventArgs e) { }

		public virtual void OnDragEnter(DragEventArgs e) { }
		public virtual void OnDragOver(DragEventArgs e) { }
		public virtual void OnDragDrop(DragEventArgs e) { }
		public virtual void OnDragLeave(EventArgs e) { }
		public virtual void OnQueryContinueDrag(QueryContinueDragEventArgs e) { }
		public virtual void OnGiveFeedback(GiveFeedbackEventArgs e) { }
	}
}
