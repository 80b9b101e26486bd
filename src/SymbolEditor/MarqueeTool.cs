/*
 * Lets the user select an area of the current layer and copy, cut, move, paste or delete its
 * pixels. The ShapeTool base supplies the marquee outline, which is drawn as white under black
 * dashes that a timer shifts. Copy and Cut capture the pixels inside the shape into _bitmap, which
 * then floats with a red dashed outline. Cut also erases the source area and sets _cutActive,
 * which hides the tool until the next Paste moves the floating copy aside. Shortcuts and Ctrl-drag
 * reach the same CutCopy and Paste path.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;

namespace SymbolEditor
{
	/// <summary>
	/// Marquee tool.
	/// </summary>
	class MarqueeTool : ShapeTool
	{
		#region Instance data
		/// <summary>
		/// Drawn first under each dashed pen, so the gaps between dashes show white and the outline
		/// stays visible on any background.
		/// </summary>
		Pen _penWhite;
		Pen _penBlack;
		/// <summary>
		/// Dashed outline used instead of the black one while captured pixels are floating.
		/// </summary>
		Pen _penRed;
		/// <summary>
		/// Shifts the black dashes every 50 ms; started when a marquee begins, stopped by Copy or
		/// by a marquee that ends idle.
		/// </summary>
		System.Windows.Forms.Timer _penTimer;
		/// <summary>
		/// Captured pixels at layer size; while not null they float and are drawn scaled into
		/// _drawRect.
		/// </summary>
		Bitmap _bitmap;
		/// <summary>
		/// True from Cut until the next Paste; meanwhile Draw and Finalize do nothing.
		/// </summary>
		bool _cutActive = false;
		#endregion

		#region Construction
		public MarqueeTool(IToolOwner owner) :
			base(owner)
		{
			_penWhite = new Pen(Color.White);
			
			_penBlack = new Pen(Color.Black);
			_penBlack.DashStyle = DashStyle.Dash;
			_penBlack.DashPattern = new Single[] { 4, 4 };

			_penRed = new Pen(Color.Red);
			_penRed.DashStyle = DashStyle.Dash;
			_penRed.DashPattern = new Single[] { 3, 3 };


			_penTimer = new System.Windows.Forms.Timer();
			_penTimer.Interval = 50;
			_penTimer.Tick += new EventHandler(_penTimer_Tick);

			_canMove = true;
		}
		#endregion

		#region ITool methods
		public override ToolType Type
		{
			get { return ToolType.Marquee; }
		}
		public override bool HasAbsoluteCoords
		{
			get { return true; }
		}
		public override void Finalize(Layer layer)
		{
			if (_cutActive)
				return;
			
			bool hadMarquee = _state == State.DoneMarquee;
			if (hadMarquee)
			{
				if (_bitmap != null)
				{
					// A floating selection is stamped into the layer before the tool lets go, so
					// the moved pixels are kept. A change of shape finalizes with no layer, and
					// then lets go of them.
					if (layer != null)
						Paste(layer);
					_bitmap.Dispose();
					_bitmap = null;
				}
			}

			_state = State.Idle;
			if (!_drawRect.IsEmpty)
			{
				_owner.Invalidate(_drawRect);
				_drawRect = Rectangle.Empty;
			}

			base.Finalize(layer);

			_owner.OnToolStatusChanged(Type);
		}
		public override void Draw(Graphics g)
		{
			if (_cutActive)
				return;

			if (_bitmap != null)
			{
				PixelOffsetMode offsetMode = g.PixelOffsetMode;
				// The previous offset mode is restored afterwards so later drawing is unaffected.
				g.PixelOffsetMode = PixelOffsetMode.Half;
					g.DrawImage(_bitmap, _drawRect,	new Rectangle(0, 0, _bitmap.Width, _bitmap.Height),	GraphicsUnit.Pixel);
				g.PixelOffsetMode = offsetMode;
					
				DrawShape(g, _drawRect, _penWhite);
				DrawShape(g, _drawRect, _penRed);
			}
			else
			{
				DrawShape(g, _drawRect, _penWhite);
				DrawShape(g, _drawRect, _penBlack);
			}


		}
		public bool CanCut()
		{
			// Only a finished, non-empty marquee with nothing already floating can be captured;
			// CanCopy applies the same rule.
			return _state == State.DoneMarquee && !_drawRect.IsEmpty && _bitmap == null;
		}
		public bool CanCopy()
		{
			return _state == State.DoneMarquee && !_drawRect.IsEmpty && _bitmap == null;
		}
		public bool CanPaste()
		{
			return _bitmap != null;
		}
		public void Cut(Layer layer)
		{
			CutCopy(layer, true);
			// keep bitmap visible for cut
			_cutActive = true;		
		}
		public void Copy(Layer layer)
		{
			CutCopy(layer, false);
			_owner.Invalidate(_drawRect);
			_penTimer.Stop();
		}

		public void Paste(Layer layer)
		{
			if (_bitmap == null)
				return;
			
			// move to new position
			if (_cutActive)
			{
				// After a Cut the floating copy is moved 10 pixels right and down from the start
				// point instead of being written; Finalize pastes it later.
				Rectangle oldRect = DoMoveTo(new Point(_startPos.X + 10, _startPos.Y + 10));
				_owner.Invalidate(oldRect);
				_state = State.DoneMarquee;
				_cutActive = false;
				return;
			}
			
			// we need to paste
			Rectangle rect = _owner.ScreenToLayer(_drawRect);
			layer.PaintImage(_bitmap, rect.X, rect.Y, 255);
			_owner.SetUndoPoint("Paste");
		}

		bool CutCopy(Layer layer, bool cut)
		{
			Rectangle rect = _owner.ScreenToLayer(_drawRect);
			_bitmap = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(_bitmap);
			g.CompositingQuality = CompositingQuality.Default;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = PixelOffsetMode.None;
			g.SmoothingMode = SmoothingMode.None;
			// Layer pixels per screen pixel: a 200-pixel-wide marquee over a 100-pixel-wide layer
			// area gives 0.5, passed to SetClip so the clip matches layer size.
			float scale = rect.Width / (float)_drawRect.Width;
			SetClip(g, true, scale);
			g.DrawImage(layer.Bitmap, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
			g.ResetClip();
			g.Dispose();
			if (cut)
			{
				EraseShape(layer, rect, 255);
				_owner.SetUndoPoint("Cut");
			}

			_owner.OnToolStatusChanged(Type);
			return true;
		}

		public override void OnKeyDown(KeyEventArgs e, Layer layer)
		{
			// Shift+Delete is tested in the cut branch before the plain Delete branch, so it cuts
			// rather than deletes.
			if ((e.Modifiers & Keys.Control) != 0 && (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert))
			{
				if (CanCopy())
					Copy(layer);
			}
			else if (          ((e.Modifiers & Keys.Control) != 0 && e.KeyCode == Keys.V)
							|| ((e.Modifiers & Keys.Shift) != 0 && e.KeyCode == Keys.Insert))
			{
				//Paste
				if (CanPaste())
					Paste(layer);
			}
			else if (		   ((e.Modifiers & Keys.Control) != 0 && e.KeyCode == Keys.X)
							|| ((e.Modifiers & Keys.Shift) != 0 && e.KeyCode == Keys.Delete))
			{
				if (CanCut())
					Cut(layer);
			}
			else if (e.KeyCode == Keys.Escape || ((e.Modifiers & Keys.Control) != 0 && e.KeyCode == Keys.D))
			{
				//Cancel
				ResetMarquee();
				// Cancel drops any floating pixels without writing them to the layer.
				_bitmap = null;
				_cutActive = false;
				_owner.OnToolStatusChanged(Type);
			}
			else if (e.KeyCode == Keys.Delete)
			{
				if (CanCut())
				{
					//Cut tool image and delete without saving it in memory
					Rectangle rect = _owner.ScreenToLayer(_drawRect);
					EraseShape(layer, rect, 255);
					_owner.SetUndoPoint("Delete");
					ResetMarquee();
					_bitmap = null;

					_owner.OnToolStatusChanged(Type);
				}
			}
			else
				return;

			// Unmatched keys returned above, so only handled shortcuts are marked.
			e.Handled = true;
		}

		protected override void OnMarqueeStart(Point p, Layer layer)
		{
			_cutActive = false;
			_penTimer.Start();
		}

		protected override void OnMarqueeEnd(Point p, Layer layer)
		{
			if (_state == State.Idle)
			{
				_penTimer.Stop();
				return;
			}
			if (_state == State.Marquee)
			{
				if (_shape == ShapeType.FreeForm)
					NormalizeVerts();
				State oldState = _state;
				// DoneMarquee is set only for the status notification, so state read during it
				// shows a finished marquee; the previous state is then put back.
				_state = State.DoneMarquee;

				_owner.OnToolStatusChanged(Type);
				_state = oldState;
			}
		}
		/// <summary>
		/// A plain drag returns true at once. With Ctrl held, Ctrl alone cuts and Ctrl+Alt copies
		/// before the drag; if pixels already float, Ctrl+Alt stamps them into the layer first.
		/// </summary>
		protected override bool OnStartMove(Layer layer)
		{
			//Drag+move?
			if ((Control.ModifierKeys & Keys.Control) == 0)
				return true;

			//Flag to do copy vs cut when control is pressed
			bool copyIt = ((Control.ModifierKeys & Keys.Alt) != 0);

			//If we were in cut mode, do a paste instead
			if (_bitmap != null)
			{
				if (copyIt)
					Paste(layer);
				return true;
			}

			//Cut
			return CutCopy(layer, copyIt == false);
		}
		public override string FriendlyObjectName
		{
			get { return "Marquee Tool"; }
		}
		public override IEnumerator GetPropertyEnumerator()
		{
			//Shape
			yield return new PropertyPaneProperty("Shape", 4);
			//Radius/Point Count
			if (_shape == ShapeType.RoundRect)
				yield return new PropertyPaneProperty("Radius", 5);
		}
		#endregion

		private void _penTimer_Tick(object sender, EventArgs e)
		{
			float offset = _penBlack.DashOffset;
			offset += 2;
			// Offset steps 0, 2, 4, 6, 8, then wraps from 10 to 0: one period of the 4-on, 4-off
			// dash pattern.
			if (offset > 8)
				offset = 0;
			_penBlack.DashOffset = offset;

			if (!_drawRect.IsEmpty)
				_owner.Invalidate(_drawRect);
		}
	}
}
