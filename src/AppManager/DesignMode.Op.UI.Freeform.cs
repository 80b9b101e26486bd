/*
 * Builds a freeform button from mouse input, keeping its vertices in page coordinates and
 * converting them to screen coordinates for drawing and invalidation. A plain drag appends a
 * vertex whenever the mouse has moved far enough from the last one. With Ctrl held, each click
 * fixes a point and mouse moves only reposition a trailing rubber-band vertex. Creation finishes
 * on a mouse up without Ctrl, or when Ctrl is released between clicks. The button is added to the
 * page only if its bounding box reached the minimum size and it keeps at least three vertices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using PelteMex.Atom;

namespace PelteMex.AppManager
{
		#region
		#region UiFreeformCreationOp
		/// <summary>
		/// The operation to create new freeforms on the page
		/// </summary>
		/// <include file='DesignMode.doc.xml' path='//Design[@name="UiFreeformCreationOp"]/*'/>
		public class UiFreeformCreationOp : UiOp 
		{
			/// <summary>
			/// Minimum distance in pixels from the reference vertex before a move adds a vertex;
			/// for example, moving from (10,10) to (12,12) is about 2.83, so that move is ignored.
			/// </summary>
			protected const int _minPointDelta = 3;
			/// <summary>
			/// Both the bounding box width and height must reach this size before _created is set,
			/// and once set it stays true.
			/// </summary>
			protected const int _minAtomSize = 20;
			protected const int _boundingBoxOfs = 2;		// boundingbox slop (use for inftying, and double by 2 for min size)

			protected bool _inFreeform;
			protected VertexArray _verticies;
			protected FreeformButton _freeformButton;
			protected bool _created;
			protected bool _mouseDown;
			protected bool _shiftState;
			protected bool _ctrlState;

			public UiFreeformCreationOp(DesignMode owner, FreeformButton freeformButton) : base(owner)
			{
				_inFreeform = false;
				_freeformButton = freeformButton;
				_created = false;
				_mouseDown = false;
				_verticies = new VertexArray();
				UpdateShiftState();
				if (_freeformButton != null)
					_freeformButton.Selected = true;
				_owner.SetStatusText("Drag to create button.  <Ctrl> to click individual points.", StatusTextType.StatusHelp);
				_owner.CursorSet(_owner.Cursor);
			}

			public override string Name { get { return "New Object"; } }

			/// <summary>
			/// Draw the freeform outline and its bounding box
			/// </summary>
			/// <param name="g">graphics device to draw on</param>
			public override void OnDraw(Graphics g)
			{
				if (!_inFreeform || _verticies.Length <= 1)
					return;

				Pen p = new Pen(Color.Black);
				GraphicsPath path = (GraphicsPath)_verticies.GraphicsPath.Clone();
				Matrix m = new Matrix();
				path.Transform(_owner.Owner.MainWindow.CurrentPage.ScreenMatrix);
					
				g.DrawPath(p, path);
				path.Dispose();
				m.Dispose();

				Rectangle r = Rectangle.Round(_verticies.BoundingBox);
				r = _owner.PageToScreen(r);
				r.Inflate(_boundingBoxOfs, _boundingBoxOfs);
				r.Width -= 1;
				r.Height -= 1;
				p.Color = Color.Yellow;
				p.DashStyle = DashStyle.Solid;
				g.DrawRectangle(p, r);
				p.Color = Color.Red;
				p.DashStyle = DashStyle.Dash;
				p.DashPattern = new float[]{3, 3};
				g.DrawRectangle(p, r);
			}

			public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
			{
				UpdateShiftState();

				_mouseDown = true;

				if (_verticies.Length <= 0)
					_inFreeform = true;

				AddVertex(e.Location, false);

				// With Ctrl held, a second copy of the click point is added; it becomes the
				// trailing vertex that mouse moves overwrite, while the first copy stays fixed.
				if (_ctrlState)
					AddVertex(e.Location, false);

				return OpResult.Continue;
			}

			public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
			{
				UpdateShiftState();

				if (_inFreeform)
				{
					int index = _verticies.Length - 1;

					// In Ctrl mode the last vertex is the rubber-band one, so distance is measured
					// from the fixed vertex before it.
					if (_ctrlState && _verticies.Length > 1)
						index--;

					PointF tmpPoint = _verticies[index];
					float deltaX = (float)(e.X - tmpPoint.X);
					float deltaY = (float)(e.Y - tmpPoint.Y);
					if ((float)Math.Sqrt((double)((deltaX * deltaX) + (deltaY * deltaY))) < _minPointDelta)
						return OpResult.Continue;
					AddVertex(e.Location, _ctrlState);
				}

				return OpResult.Continue;
			}

			public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
			{
				_mouseDown = false;

				UpdateShiftState();

				// In Ctrl mode a release only ends one click, and the shape keeps growing until
				// Ctrl is released.
				if (_ctrlState)
					return OpResult.Continue;

				if (!_created)
				{
					Cancel(OpCancelReason.ObjectInvalid);
					return OpResult.Cancel;
				}
				return this.DoneCreatingFreefrom();
			}

			public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
			{
				if (e.KeyCode == Keys.Escape)
				{
					Cancel(OpCancelReason.EscapePressed);
					return OpResult.Cancel;
				}
				UpdateShiftState();
				return OpResult.Continue;
			}

			public override OpResult OnKeyUp(KeyEventArgs e, ref Op newOp)
			{
				bool oldCtrlState = _ctrlState;

				UpdateShiftState();

				// A Ctrl change seen between clicks drops the trailing rubber-band vertex and then
				// finishes the shape.
				if (_ctrlState != oldCtrlState && _inFreeform && !_mouseDown)
				{
					if (_verticies.Length > 1)
					{
						DoInvalidate();
						_verticies.Remove(_verticies.Length - 1);
					}
					return this.DoneCreatingFreefrom();
				}
				return OpResult.Continue;
			}

			public override void Cancel(OpCancelReason reason)
			{
				// Does nothing without a button; otherwise erases any drawn outline and disposes
				// the pending button.
				if (_freeformButton == null)
					return;
				
				if (!_verticies.BoundingBox.IsEmpty)
				{
					_owner.CursorSet(Cursors.Default);
					DoInvalidate();
				}
				
				_freeformButton.Dispose();
			}
		
			protected void UpdateShiftState()
			{
				bool hasShift = (Control.ModifierKeys & Keys.Shift) != Keys.None;
				bool hasCtrl = (Control.ModifierKeys & Keys.Control) != Keys.None;

				if (hasShift != _shiftState || hasCtrl != _ctrlState)
				{
					_shiftState = hasShift;
					_ctrlState = hasCtrl;
				}
			}

			private void AddVertex(PointF p, bool setOnly)
			{
				// Invalidating both before and after the change repaints the old and the new
				// bounding box, so a moved outline leaves no trace.
				this.DoInvalidate();
				if (setOnly)
					_verticies.SetVertex(_verticies.Length - 1, p);
				else
					_verticies.Add(p);

				this.DoInvalidate();

				if ((double)_verticies.BoundingBox.Width >= _minAtomSize 
					&& (double)_verticies.BoundingBox.Height >= _minAtomSize)
				{
					_created = true;
				}
			}

			private void DoInvalidate()
			{
				Rectangle r = Rectangle.Round(_verticies.BoundingBox);
				r.Inflate(_boundingBoxOfs, _boundingBoxOfs);
				_owner.Invalidate(_owner.PageToScreen(r));
			}
			private OpResult DoCancel()
			{
				this.Cancel(OpCancelReason.ObjectInvalid);
				return OpResult.Cancel;
			}
			
			protected OpResult DoneCreatingFreefrom()
			{
				if (!_created || _verticies.Length < 3)
				{
					return DoCancel();
				}

				// The vertex count is checked again after Reduce, since creation needs at least
				// three vertices.
				_verticies.Reduce();

				if (_verticies.Length < 3)
				{
					return DoCancel();
				}

				// The bounding box is set before AtomAdd, which is given its top-left corner in
				// screen coordinates; the vertices are normalized and handed to the button only
				// after it is added and selected.
				_freeformButton.BoundingBox = Rectangle.Round(_verticies.BoundingBox);
				_owner.AtomAdd(_freeformButton, _owner.PageToScreen(_freeformButton.BoundingBox.Location), false);

				_freeformButton.ValidateName();
				_owner.SelectionAdd(_freeformButton, false, true, true);

				_verticies.Normalize();
				_freeformButton.SetVerticies(_verticies);
				
				_owner.MakeDirty(_freeformButton);

				return OpResult.DoneEdit;
			}
		}
		#endregion
		#endregion
}
