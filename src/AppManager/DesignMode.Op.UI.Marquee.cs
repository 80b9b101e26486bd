using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace PelteMex.AppManager
{
		#region
		#region UiMarqueeOp
		/// <summary>
		/// Design mode operation that allows the user to select groups of
		/// atoms using a background rectangle drawn while dragging the
		/// mouse
		/// </summary>
		/// <include file='DesignMode.doc.xml' path='//Design[@name="UiMarqueeOp"]/*'/>
		public class UiMarqueeOp : UiOp 
		{
			/// <summary>
			/// are we showing the marquee?
			/// </summary>
			protected bool _inMarquee;

			/// <summary>
			/// where the marquee is anchored (top/left corner of marquee)
			/// </summary>
			protected Point _marqueeAnchor;

			/// <summary>
			/// the current marqee rectangle
			/// </summary>
			protected Rectangle _marqueeRect;

			#region Construction and Properties
			/// <summary>
			/// Operation to display the selection marquee when the user drags the mouse
			/// </summary>
			/// <param name="owner">The DesignMode which owns the operation.</param>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiMarqueeOp.ctor"]/*'/>
			public UiMarqueeOp(DesignMode owner) : base(owner) 
			{
				_inMarquee = false;
				_owner.SetStatusTextForSelection();
			}

			public override string Name { get { return "Marquee"; } }
			#endregion

			/// <summary>
			/// Draw the background marquee
			/// </summary>
			/// <param name="g">graphics device to draw on</param>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiMarqueeOp.OnDraw"]/*'/>
			public override void OnDraw(Graphics g)
			{
				if (!_inMarquee)
					return;

				
				Rectangle r = _marqueeRect;
				r.Width--;
				r.Height--;
				Pen p = new Pen(Color.White);
				p.DashStyle = DashStyle.Solid;
				// A rectangle with zero or negative size after the trim is drawn as a line so that
				// something still shows.
				if (r.Width <= 0 || r.Height <= 0)
				{
					g.DrawLine(p, r.X, r.Y, r.Right, r.Bottom);
				}
				else
				{
					g.DrawRectangle(p, r);
				}
				p.Color = Color.Red;
				p.DashStyle = DashStyle.Dash;
				p.DashPattern = new float[]{3, 3};
				if (r.Width <= 1 || r.Height <= 1)
				{
					g.DrawLine(p, r.X, r.Y, r.Right, r.Bottom);
				}
				else
				{
					g.DrawRectangle(p, r);
				}

				
			}

			/// <summary>
			/// Mouse down: anchor the marquee, start drawing it
			/// </summary>
			/// <param name="e">mouse event</param>
			/// <param name="newOp">leave same op</param>
			/// <returns>still in marquee op</returns>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiMarqueeOp.OnMouseDown"]/*'/>
			public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
			{	
				_marqueeAnchor = _owner.PageToScreen(e.Location);
				// Only the size is reset; the position is rebuilt from the anchor on the next
				// move.
				_marqueeRect.Width = _marqueeRect.Height = 0;
				_inMarquee = true;
				return OpResult.Continue;
			}

			/// <summary>
			///		Handle resizing by computing new location and size
			///		on the mouse move event.  There's lots of tweaks to make
			///		sure that there's a min size that's not 0, 0.
			/// </summary>
			/// <param name="e">mouse arg event</param>
			/// <param name="newOp">leave same op</param>
			/// <returns>still resizing</returns>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiMarqueeOp.OnMouseMove"]/*'/>
			public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
			{
				if (_inMarquee)
				{

					if (!_marqueeRect.IsEmpty)
					{
						_owner.Invalidate(_marqueeRect);
					}

					Point pt = _owner.PageToScreen(e.Location);
					// Adding one to the size counts the pixel under the cursor: anchor 10 and
					// cursor 14 give a width of 5.
					_marqueeRect = new Rectangle(_marqueeAnchor.X, 
						_marqueeAnchor.Y, 
						pt.X - _marqueeAnchor.X + 1, 	// include hot pixel
						pt.Y - _marqueeAnchor.Y + 1);	// include hot pixel
					// A drag up or to the left gives a negative size, which is flipped so the
					// rectangle grows from the opposite corner.
					if (_marqueeRect.Width < 0)
					{
						_marqueeRect.X += _marqueeRect.Width;
						_marqueeRect.Width = -_marqueeRect.Width;
					}
					if (_marqueeRect.Height < 0)
					{
						_marqueeRect.Y += _marqueeRect.Height;
						_marqueeRect.Height = -_marqueeRect.Height;
					}
					// Only one side is forced to be at least 1, because of the else; the other can
					// stay 0.
					if (_marqueeRect.Width < 1)
					{
						_marqueeRect.Width = 1;
					}
					else if (_marqueeRect.Height < 1)
					{
						_marqueeRect.Height = 1;
					}
					if (!_marqueeRect.IsEmpty)
					{
						_owner.Invalidate(_marqueeRect);
					}
				}

				return OpResult.Continue;
			}

			/// <summary>
			/// then mouse up: clicked in a spot with no controls, end the marquee
			/// </summary>
			/// <param name="e">mouse event args</param>
			/// <param name="newOp">leave same op</param>
			/// <returns>ignore the returned code</returns>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiMarqueeOp.OnMouseUp"]/*'/>
			public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
			{
				if (_inMarquee)	
				{
					DoneMarquee();
				}

				return OpResult.Continue;

			}

			/// <summary>
			/// Escape pressed while showing the marquee: discard the marquee
			/// </summary>
			public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
			{
				if (e.KeyCode == Keys.Escape && _inMarquee)
				{
					Cancel(OpCancelReason.EscapePressed);
					return OpResult.Cancel;
				}
				return OpResult.Continue;
			}

			public override void Cancel(OpCancelReason reason)
			{
				DoneMarquee();
			}



			#region Internal
			/// <summary>
			/// Actually clean up the marquee op.  Requires that the marquee has
			/// not been cleaned up for screen paint reasons
			/// </summary>
			protected void DoneMarquee()
			{
				if (_inMarquee)
				{
					// The old rectangle is repainted before the flag is cleared, so the marquee is
					// erased from the screen.
					_owner.Invalidate(_marqueeRect);
				}
				_inMarquee = false;
				// The check for null is required to prevent an index out of range exception
				// when the page is reloaded.  
				if (_owner.Owner.MainWindow.CurrentPage != null)
					_marqueeRect = Rectangle.Intersect(_marqueeRect, _owner.Owner.MainWindow.CurrentPage.ScreenRect);		//don't let the marquee go outside the page
			}
			#endregion
		}
		#endregion
		#endregion
}
