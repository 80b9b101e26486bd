using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using PelteMex.WinControls;

namespace SymbolEditor
{
	/*******************************************************************/
	/*******************************************************************/

	public class Tool : IPropertyPaneEditable
	{
		/// <summary>
		/// Static crosshair cursor, built on the first Cursor read and shared by every instance
		/// whose Cursor getter is the base one; FillTool and FillEraseTool hide it with their own
		/// private field, while ShapeTool reads this static one.
		/// </summary>
		protected static CustomCursor _cursor = null;
		/// <summary>
		/// One colour for all tools: PaintTool.Color and FillTool.Color both read and write this
		/// field, so changing the fill colour also changes PaintTool's WorkLayerColor, while
		/// PaintTool's cached draw attributes only follow on its own setter or OnSelected.
		/// </summary>
		static protected Color _color = Color.White;

		protected IToolOwner _owner = null;
		/// <summary>
		/// Pointer position from the previous mouse event; brush tools draw or erase the segment
		/// from here to the current point, so subclasses must use it before calling the base
		/// handler that overwrites it.
		/// </summary>
		protected Point _lastPos = new Point();
		/// <summary>
		/// Erase strength on the byte range 0-255, starting at the maximum; EraseTool and
		/// FillEraseTool expose it, and ShapeTool.EraseShape erases with it.
		/// </summary>
		protected byte _strength = 255;

		/*****************************************************/

		public Tool (IToolOwner owner)
		{
			// The owner is kept for callbacks such as SetUndoPoint, SetCapture and Invalidate.
			_owner = owner;
		}

		/*****************************************************/

		public virtual string FriendlyObjectName
		{
			get { return "Tool"; }
		}

		/*****************************************************/

		public virtual IEnumerator GetPropertyEnumerator ()
		{
			// The base gives null instead of an enumerator; tools with pane properties override
			// this with yield return iterators.
			return null;
		}

		/*****************************************************/

		public virtual ToolType Type
		{
			// Tools that don't override Type report the enum's MAX_TOOL_TYPE value.
			get { return ToolType.MAX_TOOL_TYPE; }
		}

		/*****************************************************/

		public virtual Cursor Cursor
		{
			get
			{
				// Built on first use and then reused by every later read, because the field is
				// static.
				if (_cursor == null)
				{
					CreateCursor();
				}
				return _cursor.Cursor;
			}
		}

		/*****************************************************/

		public virtual NeedsWorkLayer NeedsWorkLayer
		{
			get { return NeedsWorkLayer.No; }
		}

		/*****************************************************/

		public virtual Color WorkLayerColor
		{
			get { return Color.White; }
		}

		/*****************************************************/

		public virtual bool HasAbsoluteCoords
		{
			get { return false; }
		}

		/*****************************************************/
		//does our OnMouse* handle capture?

		public virtual bool HandlesCapture
		{
			get { return false; }
		}

		/*****************************************************/
		//does the virtual cursor belong to this tool?

		public virtual bool HasVCursor
		{
			get { return false; }
		}

		/*****************************************************/

		public virtual void OnSelected ()
		{
		}

		/*****************************************************/

		public virtual void DrawVCursor (Graphics g, float x, float y, float scale)
		{
		}

		/*****************************************************/

		public virtual Rectangle VCursorRect (Point p)
		{
			return Rectangle.Empty;
		}

		/*****************************************************/

		public virtual void Finalize (Layer layer)
		{
		}

		/*****************************************************/

		public virtual void Draw (Graphics g)
		{
		}

		/*****************************************************/

		public virtual void Transform (Matrix mtx)
		{
		}

		/*****************************************************/

		public virtual void OnKeyPress (KeyPressEventArgs e, Layer layer)
		{
		}

		/*****************************************************/

		public virtual void OnKeyDown (KeyEventArgs e, Layer layer)
		{
		}

		/*****************************************************/

		public virtual Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			// The base handlers only record the point and ask for no repaint by returning
			// Rectangle.Empty.
			_lastPos = p;
			return Rectangle.Empty;
		}

		/*****************************************************/

		public virtual Rectangle OnMouseMove (Point p, MouseButtons btn, Layer layer)
		{
			_lastPos = p;
			return Rectangle.Empty;
		}

		/*****************************************************/

		public virtual Rectangle OnMouseUp (Point p, MouseButtons btn, Layer layer)
		{
			_lastPos = p;
			return Rectangle.Empty;
		}

		/*****************************************************/

		protected Rectangle BrushRect (ImgBrush brush, Point p)
		{
			// Places the brush image so its Offset point lies under p, then pads one pixel on each
			// side; for p=(10,10), Offset (2,2) and a 5x5 brush, (8,8,5,5) becomes (7,7,7,7).
			Point bofs = brush.Offset;
			Rectangle rect = new Rectangle(p.X - bofs.X, p.Y - bofs.Y,
			                               brush.Width, brush.Height);
			rect.Inflate(1, 1);

			return rect;
		}

		/*****************************************************/

		protected Rectangle BrushRect (ImgBrush brush, Point start, Point end)
		{
			// Bounds of a stroke segment: the box of both points is pushed out by the brush offset
			// and then inflated by one; start (10,20), end (4,25), Offset (3,3) give LTRB
			// (1,17,13,28), then X 0, Y 16, width 14, height 13.
			Point p1 = new Point(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y));
			Point p2 = new Point(Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
			Point bofs = brush.Offset;
			Rectangle rect = Rectangle.FromLTRB(p1.X - bofs.X, p1.Y - bofs.Y,
			                               p2.X + bofs.X, p2.Y + bofs.Y);
			rect.Inflate(1, 1);

			return rect;
		}

		/*****************************************************/

		private void CreateCursor ()
		{
			// Draws a 9x9 crosshair with black lines through row and column 4, flanked by light
			// grey lines at 3 and 5; the hotspot (4,4) is the centre pixel.
			Bitmap b = new Bitmap(9, 9);
			Graphics g = Graphics.FromImage(b);

			g.DrawLine(Pens.LightGray, 0, 3, 8, 3);
			g.DrawLine(Pens.LightGray, 0, 5, 8, 5);
			g.DrawLine(Pens.LightGray, 3, 0, 3, 8);
			g.DrawLine(Pens.LightGray, 5, 0, 5, 8);
			g.DrawLine(Pens.Black, 0, 4, 8, 4);
			g.DrawLine(Pens.Black, 4, 0, 4, 8);

			_cursor = new CustomCursor();
			_cursor.Create(b, 4, 4);

			g.Dispose();
			b.Dispose();
		}
	}

	/*******************************************************************/

	class BrushTool : Tool
	{
		protected ImgBrush _brush = null;
		protected BrushMngr.Type _brushType;

		/*******************************************************/

		public BrushMngr.Type BrushType
		{
			get { return _brushType; }
			set
			{
				_brushType = value;
				// The brush object comes from BrushMngr by type; _brush stays null until this
				// setter runs, and DrawVCursor, VCursorRect and every mouse handler here
				// dereference it, so a type must be set before use.
				_brush = BrushMngr.GetBrush(value);
			}
		}

		/*******************************************************/

		public ImgBrush Brush
		{
			get { return _brush; }
		}

		/*******************************************************/

		public BrushTool (IToolOwner owner)
			: base(owner)
		{
		}

		/*******************************************************/
		//this tool provides a visual cursor

		public override bool HasVCursor
		{
			get { return true; }
		}

		/*******************************************************/

		public override void DrawVCursor (Graphics g, float x, float y, float scale)
		{
			_brush.DrawCursor(g, x, y, scale);
		}

		/*******************************************************/

		public override Rectangle VCursorRect (Point p)
		{
			return BrushRect(_brush, p);
		}

		/*******************************************************/

		public override Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			_lastPos = p;
			// The press repaints only the brush footprint around the press point.
			return BrushRect(_brush, p);
		}

		/*******************************************************/

		public override Rectangle OnMouseMove (Point p, MouseButtons btn, Layer layer)
		{
			// The rectangle covers the whole segment from the previous point to p, with p and
			// _lastPos passed as start and end; _lastPos is updated only after it is computed.
			Rectangle rect = BrushRect(_brush, p, _lastPos);
			_lastPos = p;

			return rect;
		}

		/*******************************************************/

		public override Rectangle OnMouseUp (Point p, MouseButtons btn, Layer layer)
		{
			Rectangle rect = BrushRect(_brush, p, _lastPos);
			_lastPos = p;

			return rect;
		}
	}

	/*******************************************************************/

	class PaintTool : BrushTool
	{
		/// <summary>
		/// Cached image attributes built from the current colour, rebuilt by the Color setter and
		/// by OnSelected.
		/// </summary>
		private System.Drawing.Imaging.ImageAttributes _drawAttr = null;

		/*******************************************************/

		public Color Color
		{
			get { return _color; }
			set
			{
				_color = value;
				// Alpha is dropped by rebuilding the colour from R, G and B only, so the
				// attributes always get an opaque colour.
				_drawAttr = Util.CreateImgAttr(Color.FromArgb(_color.R, _color.G, _color.B));
			}
		}

		public PaintTool (IToolOwner owner) : base(owner)
		{
		}

		/*******************************************************/

		public override ToolType Type
		{
			get { return ToolType.Draw; }
		}

		/*******************************************************/

		public override NeedsWorkLayer NeedsWorkLayer
		{
			// Painting goes into a separate work layer shown in WorkLayerColor, which OnMouseUp
			// commits.
			get { return NeedsWorkLayer.Yes; }
		}

		/*******************************************************/

		public override Color WorkLayerColor
		{
			get { return _color; }
		}

		/*******************************************************/

		public override void OnSelected ()
		{
			// Rebuilt on selection because the shared static colour may have been changed
			// meanwhile through FillTool.
			_drawAttr = Util.CreateImgAttr(Color.FromArgb(_color.R, _color.G, _color.B));
		}

		/*******************************************************/

		public override Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			// Stamps the brush with its top-left offset so the brush's Offset point lands on p,
			// before the base records p and returns the footprint.
			layer.PaintImage(_brush.Image, p.X - _brush.Offset.X, p.Y - _brush.Offset.Y,
			                 _drawAttr);
			return base.OnMouseDown(p, btn, layer);
		}

		/*******************************************************/

		public override Rectangle OnMouseMove (Point p, MouseButtons btn, Layer layer)
		{
			// Paints from the old _lastPos to p, so this must run before base.OnMouseMove replaces
			// _lastPos.
			layer.PaintLine(_brush.Image, _lastPos.X, _lastPos.Y, p.X, p.Y, 1, true, true,
			                _drawAttr);
			return base.OnMouseMove(p, btn, layer);
		}

		/*******************************************************/

		public override Rectangle OnMouseUp (Point p, MouseButtons btn, Layer layer)
		{
			layer.PaintLine(_brush.Image, _lastPos.X, _lastPos.Y, p.X, p.Y, 1, true, true,
			                _drawAttr);

			// On release the last segment is drawn, the work layer is committed, and only then is
			// the "Paint" undo point recorded.
			_owner.WorkLayerCommit();
			_owner.SetUndoPoint("Paint");

			return base.OnMouseUp(p, btn, layer);
		}

		/*******************************************************/
		// tool property pane info
		/*******************************************************/

		public override string FriendlyObjectName
		{
			get { return "Paint Tool"; }
		}

		/*******************************************************/

		public override IEnumerator GetPropertyEnumerator ()
		{
			// Entries name the BrushType and Color properties above and tag each with the
			// ToolPropertyType editor kind.
			yield return new PropertyPaneProperty("BrushType",
			                                         (int)ToolPropertyType.Brush);
			yield return new PropertyPaneProperty("Color", (int)ToolPropertyType.Color);
		}
	}

	/*******************************************************************/

	class EraseTool : BrushTool
	{
		/*******************************************************/

		public byte Strength
		{
			get { return _strength; }
			set { _strength = value; }
		}

		public EraseTool (IToolOwner owner) : base(owner)
		{
		}

		/*******************************************************/

		public override ToolType Type
		{
			get { return ToolType.Erase; }
		}

		/*******************************************************/

		public override Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			// Unlike PaintTool, erasing works straight on the layer without a work layer, using
			// _strength as the amount.
			layer.EraseImage(_brush.Image, p.X - _brush.Offset.X, p.Y - _brush.Offset.Y,
			                 _strength, true);
			return base.OnMouseDown(p, btn, layer);
		}

		/*******************************************************/

		public override Rectangle OnMouseMove (Point p, MouseButtons btn, Layer layer)
		{
			layer.EraseLine(_brush.Image, _lastPos.X, _lastPos.Y, p.X, p.Y,
			                _strength, true);
			return base.OnMouseMove(p, btn, layer);
		}

		/*******************************************************/

		public override Rectangle OnMouseUp (Point p, MouseButtons btn, Layer layer)
		{
			// The final segment is erased before the "Erase" undo point is set; no work-layer
			// commit is made.
			layer.EraseLine(_brush.Image, _lastPos.X, _lastPos.Y, p.X, p.Y, _strength, true);
			_owner.SetUndoPoint("Erase");
			return base.OnMouseUp(p, btn, layer);
		}

		/*******************************************************/
		// tool property pane info
		/*******************************************************/

		public override string FriendlyObjectName
		{
			get { return "Erase Tool"; }
		}

		/*******************************************************/

		public override IEnumerator GetPropertyEnumerator ()
		{
			yield return new PropertyPaneProperty("BrushType",
			                                         (int)ToolPropertyType.Brush);
		}
	}

	/*******************************************************************/

	class FillTool : Tool
	{
		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}

		public bool Continuous
		{
			get { return _continuous; }
			set { _continuous = value; }
		}

		private bool _continuous = true;
		private FloodFill _floodFill;
		/// <summary>
		/// Own cursor field, which hides the static base one; it is loaded from a resource with
		/// hotspot (14,14).
		/// </summary>
		private CustomCursor _cursor = null;

		/*******************************************************/

		public FillTool (IToolOwner owner, FloodFill floodFill)
			: base(owner)
		{
			_floodFill = floodFill;
		}

		/*******************************************************/

		public override ToolType Type
		{
			get { return ToolType.Fill; }
		}

		/*******************************************************/

		public override Cursor Cursor
		{
			get
			{
				if (_cursor == null)
				{
					_cursor = new CustomCursor();
					_cursor.Create(Properties.Resources.paint_bucket_cursor2, 14, 14);
				}
				return _cursor.Cursor;
			}
		}

		/*******************************************************/

		public override Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			// A single press does the whole fill at the click point with the shared colour, and
			// the layer returns the repaint area. There is no move or up override, so dragging
			// only records positions through the base handlers.
			Rectangle rect = layer.PaintFill(_floodFill, p.X, p.Y, Color, _continuous);
			_owner.SetUndoPoint("Fill");
			return rect;
		}

		/*******************************************************/
		// tool property pane info
		/*******************************************************/

		public override string FriendlyObjectName
		{
			get { return "Fill Tool"; }
		}

		/*******************************************************/

		public override IEnumerator GetPropertyEnumerator ()
		{
			yield return new PropertyPaneProperty("Color", (int)ToolPropertyType.Color);
			yield return new PropertyPaneProperty("Continuous", (int)ToolPropertyType.Continuous);
		}
	}

	/*******************************************************************/

	class FillEraseTool : Tool
	{
		public byte Strength
		{
			get { return _strength; }
			set { _strength = value; }
		}

		public bool Continuous
		{
			get { return _continuous; }
			set { _continuous = value; }
		}

		private bool _continuous = true;
		private FloodFill _floodFill;
		private CustomCursor _cursor = null;

		/*******************************************************/

		public FillEraseTool (IToolOwner owner, FloodFill floodFill) : base(owner)
		{
			_floodFill = floodFill;
		}

		/*******************************************************/

		public override ToolType Type
		{
			get { return ToolType.FillErase; }
		}

		/*******************************************************/

		public override Cursor Cursor
		{
			get
			{
				if (_cursor == null)
				{
					_cursor = new CustomCursor();
					// The fill-erase cursor image uses hotspot (24,14).
					_cursor.Create(Properties.Resources.fill_erase_cursor, 24, 14);
				}
				return _cursor.Cursor;
			}
		}

		/*******************************************************/

		public override Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			// Flood-erases from the click point with _strength, with Continuous passed to the
			// layer, then sets one undo point per click.
			Rectangle rect = layer.EraseFill(_floodFill, p.X, p.Y, _strength, _continuous);
			_owner.SetUndoPoint("Erase Fill");
			return rect;
		}

		/*******************************************************/
		// tool property pane info
		/*******************************************************/

		public override string FriendlyObjectName
		{
			get { return "Erase Fill Tool"; }
		}

		/*******************************************************/

		public override IEnumerator GetPropertyEnumerator ()
		{
			yield return new PropertyPaneProperty("Continuous", (int)ToolPropertyType.Continuous);
		}
	}

	/*******************************************************************/

	class ShapeTool : Tool
	{
		/// <summary>
		/// A freeform vertex is added only when the pointer is at least this many pixels from the
		/// previous vertex.
		/// </summary>
		protected const int _minPointDelta = 3;

		protected ShapeType _shape;
		protected Point _startPos;
		/// <summary>
		/// Offset from the top-left of _drawRect to the grab point, so a moved shape keeps the grab
		/// point under the pointer.
		/// </summary>
		protected Point _moveOfs;
		/// <summary>
		/// Current marquee bounds; Rectangle.Empty means no marquee, and InShape rejects every
		/// point then.
		/// </summary>
		protected Rectangle _drawRect;
		/// <summary>
		/// Idle becomes Marquee on a left press. On release it becomes DoneMarquee, or Idle when
		/// moving is off or the press didn't move. A press inside a DoneMarquee shape enters Move
		/// if OnStartMove agrees, and release returns it to DoneMarquee.
		/// </summary>
		protected State _state;
		/// <summary>
		/// Never set in the code shown here, so it starts false; while it is false every release
		/// returns to Idle and moves can't start.
		/// </summary>
		protected bool _canMove;

		/// <summary>
		/// Freeform outline points; during Marquee they are absolute layer points, and Transform
		/// re-bases them with Normalize.
		/// </summary>
		private VertArray _verticies;

		/*******************************************************/

		public ShapeType Shape
		{
			get { return _shape; }
			set
			{
				// Any pending shape is finalized, with a null layer, before the shape type
				// changes, so overrides of Finalize must accept null.
				Finalize(null);
				_shape = value;
			}
		}

		public int Radius
		{
			get { return _radius; }
			set { _radius = value; }
		}

		/// <summary>
		/// Default corner radius for RoundRect, clamped by GetRadius to half the smaller side.
		/// </summary>
		protected int _radius = 20;

		/*******************************************************/

		protected enum State
		{
			Idle,
			Marquee,
			DoneMarquee,
			Move
		}

		/*******************************************************/

		private class VertArray
		{
			/// <summary>
			/// Capacity starts at one and grows by exactly one per overflow, so after the first Add
			/// the array length equals Count; drawing, hit testing and transforms pass this whole
			/// array instead of using Count.
			/// </summary>
			public Point[] Vertices;
			public int Count;
			private int _capacity;

			public VertArray(int capacity)
			{
				// Construction always leaves one slot, whatever capacity is passed.
				if (capacity < 10) capacity = 10;
				_capacity = 1;
				Vertices = new Point[_capacity];
			}

			public void Add(Point p)
			{
				if (Count >= _capacity)
				{
					// Growing copies the Count existing points into a new array one slot longer.
					_capacity++;
					Point[] pts = new Point[_capacity];
					for (int i = 0; i < Count; i++)
					{
						pts[i] = Vertices[i];
					}
					Vertices = pts;
				}
				Vertices[Count++] = p;
			}

			public void Clear()
			{
				// Clearing leaves one default point in the array with Count at zero.
				Count = 0;
				_capacity = 1;
				Vertices = new Point[_capacity];
			}

			/// <summary>
			/// Shifts all points so the smallest X and Y become zero; (5,8) and (9,3) have minimums
			/// (5,3) and become (0,5) and (4,0). With Count zero nothing moves.
			/// </summary>
			public void Normalize()
			{
				int minX = int.MaxValue;
				int minY = int.MaxValue;

				for (int i = 0; i < Count; i++)
				{
					if (Vertices[i].X < minX) minX = Vertices[i].X;
					if (Vertices[i].Y < minY) minY = Vertices[i].Y;
				}

				for (int i = 0; i < Count; i++)
				{
					Vertices[i].X -= minX;
					Vertices[i].Y -= minY;
				}
			}
		}

		/*******************************************************/

		public ShapeTool (IToolOwner owner) : base(owner)
		{
			_verticies = new VertArray(100);
		}

		/*******************************************************/

		public void ResetMarquee ()
		{
			// The old bounds are invalidated before they are cleared so the owner repaints where
			// the marquee was.
			_owner.Invalidate(_drawRect);
			_state = State.Idle;
			_verticies.Clear();
			_drawRect = Rectangle.Empty;
			_owner.SetCursor(_cursor.Cursor);
		}

		/*******************************************************/

		public override bool HandlesCapture
		{
			get { return true; }
		}

		/*******************************************************/

		public override void Transform (Matrix mtx)
		{
			// Only tools with absolute coordinates keep their marquee in a space the matrix maps.
			if (!HasAbsoluteCoords) return;

			Point[] ul_br = new Point[]{
				new Point(_drawRect.X, _drawRect.Y),
				new Point(_drawRect.Right, _drawRect.Bottom)
			};

			//the transform is already inverted at this point

			mtx.TransformPoints(ul_br);
			// The rectangle is rebuilt from its two transformed corners.
			_drawRect = Rectangle.FromLTRB(ul_br[0].X, ul_br[0].Y, ul_br[1].X, ul_br[1].Y);

			if (Shape == ShapeType.FreeForm)
			{
				// Freeform points go through the same matrix and are then re-based so their
				// minimum corner is zero.
				mtx.TransformPoints(_verticies.Vertices);
				_verticies.Normalize();
			}
		}

		/*******************************************************/

		public override Rectangle OnMouseDown (Point p, MouseButtons btn, Layer layer)
		{
			// Only the left button starts anything; other buttons take no capture, so their later
			// up events are ignored.
			if (btn != MouseButtons.Left)
			{
				return Rectangle.Empty;
			}
			_owner.SetCapture(true);
			p = QuantizePoint(p);
			Rectangle invalid;

			// A press inside a finished movable shape keeps the shape. The state becomes Move only
			// when OnStartMove returns true, which the base never does, but the grab offset is
			// recorded in either case.
			if (_state == State.DoneMarquee && _canMove && InShape(p))
			{
				if (OnStartMove(layer))
				{
					_state = State.Move;
				}
				_moveOfs = new Point(p.X - _drawRect.X, p.Y - _drawRect.Y);
				invalid = Rectangle.Empty;
			}
			else
			{
				// Otherwise the old marquee's area, stretched to p, is kept for repainting, the
				// pending shape is finalized into the layer, and a new marquee starts from p.
				invalid = UpdateRect(p, _drawRect);
				Finalize(layer);
				_drawRect = Rectangle.Empty;
				_verticies.Clear();

				_state = State.Marquee;
				OnMarqueeStart(p, layer);
				if (Shape == ShapeType.FreeForm)
				{
					// The first freeform vertex is the press point, so later moves always have a
					// previous vertex to measure from.
					_verticies.Add(p);
				}
			}
			// Both the marquee anchor and the last position start at the press point; OnMouseUp
			// compares against _startPos to spot a plain click.
			_lastPos = _startPos = p;
			return invalid;
		}

		/*******************************************************/

		public override Rectangle OnMouseMove (Point p, MouseButtons btn, Layer layer)
		{
			p = QuantizePoint(p);

			// Without capture this is a hover: over a movable finished shape the cursor becomes
			// SizeAll, elsewhere it returns to the tool cursor.
			if (!_owner.HasCapture())
			{
				if (_canMove && _state == State.DoneMarquee)
				{
					if (InShape(p))
					{
						_owner.SetCursor(System.Windows.Forms.Cursors.SizeAll);
					}
					else
					{
						_owner.SetCursor(_cursor.Cursor);
					}
				}
				return Rectangle.Empty;
			}

			if (_state == State.Marquee)
			{
				Rectangle updateRect;
				if (Shape != ShapeType.FreeForm)
				{
					// Regular shapes are re-sized from the anchor to p, with Shift and Alt handled
					// in MoveRect.
					updateRect = MoveRect(p);
				}
				else
				{
					// Distance is measured from the last vertex; for last (10,10) and p (12,11) it
					// is about 2.24, below 3, so the point is dropped and nothing repaints.
					int vi = _verticies.Count - 1;
					PointF startPoint = _verticies.Vertices[vi];
					float dx = p.X - startPoint.X;
					float dy = p.Y - startPoint.Y;
					if (Math.Sqrt(dx * dx + dy * dy) < _minPointDelta)
					{
						return Rectangle.Empty;
					}
					_verticies.Add(p);
					updateRect = _drawRect = UpdateRect(p, _drawRect);
				}
				// DrawShape runs after _drawRect is updated, so overrides see the new bounds.
				DrawShape(layer);
				return updateRect;
			}
			else if (_state == State.Move)
			{
				// The new top-left is the pointer minus the grab offset; offset (5,5) and pointer
				// (40,30) give (35,25).
				return DoMoveTo(new Point(p.X - _moveOfs.X, p.Y - _moveOfs.Y));
			}

			return Rectangle.Empty;
		}

		/*******************************************************/

		public override Rectangle OnMouseUp (Point p, MouseButtons btn, Layer layer)
		{
			// Releases without capture, such as after a right press, are ignored.
			if (!_owner.HasCapture())
			{
				return Rectangle.Empty;
			}
			_owner.SetCapture(false);
			p = QuantizePoint(p);
			// OnMarqueeEnd runs before the state changes, so overrides still see Marquee or Move.
			OnMarqueeEnd(p, layer);

			if (_state == State.Move)
			{
				_state = State.DoneMarquee;
			}
			else if (!_canMove || p == _startPos)
			{
				_state = State.Idle;
			}
			else if (_state == State.Marquee)
			{
				_state = State.DoneMarquee;
			}

			// The bounds are captured before an Idle release clears them, so the discarded
			// marquee's area still gets repainted.
			Rectangle invalidRect = _drawRect;

			if (_state == State.Idle)
			{
				_drawRect = Rectangle.Empty;
			}
			return invalidRect;
		}

		/*******************************************************/

		protected virtual void OnMarqueeStart (Point p, Layer layer)
		{
		}

		/*******************************************************/

		protected virtual void OnMarqueeEnd (Point p, Layer layer)
		{
		}

		/*******************************************************/

		protected virtual void DrawShape (Layer layer)
		{
		}

		/*******************************************************/

		protected virtual bool OnStartMove (Layer layer)
		{
			// The base refuses moves; an override returning true puts the tool in the Move state.
			return false;
		}

		/*******************************************************/

		protected Rectangle DoMoveTo (Point p)
		{
			//save ptr location in case we are a control key, also used as click pos later
			_lastPos = p;

			//where the quad will be after the move
			Rectangle target = new Rectangle(p.X, p.Y, _drawRect.Width, _drawRect.Height);
			// Both the old and new positions are returned so the vacated area is repainted too.
			Rectangle updateRect = Rectangle.Union(target, _drawRect);

			_drawRect = target;

			return updateRect;
		}

		/*******************************************************/

		protected Rectangle MoveRect (Point p)
		{
			int dx = p.X - _startPos.X;
			int dy = p.Y - _startPos.Y;

			// The shift key squares the rectangle.
			if ((Control.ModifierKeys & Keys.Shift) > 0)
			{
				// Shift makes a square using the smaller delta magnitude on both axes, keeping each
				// axis's own sign. For example, dx=10 and dy=-4 give dd=4, so the corner moves
				// to (start.X+4, start.Y-4).
				int dd = Math.Min(Math.Abs(dx), Math.Abs(dy));
				p.X = _startPos.X + (dx < 0 ? -dd : dd);
				p.Y = _startPos.Y + (dy < 0 ? -dd : dd);
			}

			int x1 = Math.Min(p.X, _startPos.X);
			int y1 = Math.Min(p.Y, _startPos.Y);
			int x2 = Math.Max(p.X, _startPos.X);
			int y2 = Math.Max(p.Y, _startPos.Y);

			// Alt mirrors the drag about the anchor so the anchor becomes the centre; anchor
			// (50,50) with p (60,45) gives LTRB (40,45,60,55).
			if ((Control.ModifierKeys & Keys.Alt) > 0)
			{
				if (p.X > _startPos.X)
				{
					x1 -= p.X - _startPos.X;
				}
				else
				{
					x2 += _startPos.X - p.X;
				}
				if (p.Y > _startPos.Y)
				{
					y1 -= p.Y - _startPos.Y;
				}
				else
				{
					y2 += _startPos.Y - p.Y;
				}
			}

			Rectangle newRect = Rectangle.FromLTRB(x1, y1, x2, y2);
			// The union of the old and new rectangles is returned so shrinking also repaints.
			Rectangle updateRect = Rectangle.Union(_drawRect, newRect);
			_drawRect = newRect;
			// _lastPos takes the adjusted corner, not the raw pointer.
			_lastPos = p;

			return updateRect;
		}

		/*******************************************************/

		protected Rectangle UpdateRect (Point p)
		{
			// Gives the bounding box of p, the previous point and the anchor, then advances
			// _lastPos.
			int x1 = Math.Min(Math.Min(p.X, _lastPos.X), _startPos.X);
			int y1 = Math.Min(Math.Min(p.Y, _lastPos.Y), _startPos.Y);
			int x2 = Math.Max(Math.Max(p.X, _lastPos.X), _startPos.X);
			int y2 = Math.Max(Math.Max(p.Y, _lastPos.Y), _startPos.Y);

			Rectangle rect = Rectangle.FromLTRB(x1, y1, x2, y2);
			_lastPos = p;

			return rect;
		}

		/*******************************************************/

		protected Rectangle UpdateRect (Point p, Rectangle rect)
		{
			if (rect.IsEmpty)
			{
				// An empty rectangle starts as the box of p and the anchor, padded two pixels on
				// the far edges; anchor (10,10) with p (4,20) gives LTRB (4,10,12,22). This branch
				// leaves _lastPos unchanged.
				return Rectangle.FromLTRB(Math.Min(p.X, _startPos.X), Math.Min(p.Y, _startPos.Y),
				                          Math.Max(p.X, _startPos.X) + 2, Math.Max(p.Y, _startPos.Y) + 2);
			}

			// A non-empty rectangle only ever grows to include p.
			int x1 = Math.Min(p.X, rect.X);
			int y1 = Math.Min(p.Y, rect.Y);
			// The far edges carry a two-pixel pad beyond the farthest point.
			int x2 = Math.Max(p.X + 2, rect.X + rect.Width);
			int y2 = Math.Max(p.Y + 2, rect.Y + rect.Height);

			Rectangle newRect = Rectangle.FromLTRB(x1, y1, x2, y2);
			_lastPos = p;

			return newRect;
		}

		/*******************************************************/

		protected void SetClip (Graphics g, bool zeroCoords, float scale)
		{
			// Clips drawing to the marquee shape; for Rectangle no branch matches and the clip is
			// left unchanged.
			RectangleF adjRect = _drawRect;

			if (zeroCoords)
			{
				// With zeroCoords the clip is built at the origin, for drawing into a buffer the
				// size of the shape.
				adjRect.X = adjRect.Y = 0;
			}

			if (Shape != ShapeType.FreeForm)
			{
				// Only the size is scaled here; the X and Y position stays unscaled.
				adjRect.Width *= scale;
				adjRect.Height *= scale;
			}

			if (Shape == ShapeType.Ellipse)
			{
				GraphicsPath path = new GraphicsPath();
				path.StartFigure();
				path.AddArc(adjRect.X, adjRect.Y, adjRect.Width, adjRect.Height, 0, 360);
				path.CloseFigure();
				g.SetClip(path);
				path.Dispose();
			}
			else if (Shape == ShapeType.RoundRect)
			{
				GraphicsPath path = Util.RoundRect(adjRect.X, adjRect.Y, adjRect.Width,
				                                   adjRect.Height, _radius);
				g.SetClip(path);
				path.Dispose();
			}
			else if (Shape == ShapeType.FreeForm)
			{
				GraphicsPath path = new GraphicsPath();
				Matrix matrix = new Matrix();

				// Translate is prepended to Scale, so each vertex is offset by the rectangle first
				// and then scaled; vertex (2,3), rectangle at (10,20) and scale 2 give (24,46).
				matrix.Scale(scale, scale);
				if (!zeroCoords)
				{
					matrix.Translate(_drawRect.X, _drawRect.Y);
				}

				path.AddPolygon(_verticies.Vertices);
				path.Transform(matrix);
				g.SetClip(path);
			}
		}

		/*******************************************************/

		protected void PaintShape (Layer layer, Rectangle drawRect, Color color)
		{
			if (Shape == ShapeType.Rectangle)
			{
				layer.PaintRect(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
				                color);
			}
			else if (Shape == ShapeType.RoundRect)
			{
				// A radius clamped to zero falls back to a plain rectangle fill.
				int radius = GetRadius(_radius, drawRect);

				if (radius <= 0)
				{
					layer.PaintRect(drawRect.X, drawRect.Y, drawRect.Width,
					                drawRect.Height, color);
					return;
				}

				layer.PaintRoundRect(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
				                     radius, color);
			}
			else if (Shape == ShapeType.Ellipse)
			{
				layer.PaintEllipse(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
				                   color);
			}
			else if (Shape == ShapeType.FreeForm)
			{
				// Freeform vertices are relative to the bounds. When the target width matches they
				// are used as they are; otherwise both axes are scaled by the width ratio, so
				// width 50 against 100 turns (20,30) into (10,15).
				if (drawRect.Width == _drawRect.Width)
				{
					layer.PaintPoly(drawRect.X, drawRect.Y, _verticies.Vertices, color);
				}
				else
				{
					PointF[] points = new PointF[_verticies.Count];

					float ScaleFactor = (float)drawRect.Width / _drawRect.Width;

					for (int i = 0; i < _verticies.Count; i++)
					{
						points[i] = new PointF(_verticies.Vertices[i].X * ScaleFactor,
													_verticies.Vertices[i].Y * ScaleFactor);
					}

					layer.PaintPoly(drawRect.X, drawRect.Y, points, color);
				}
			}
		}

		/*******************************************************/

		protected void EraseShape (Layer layer, Rectangle drawRect, byte strength)
		{
			// Erases with the tool's _strength field.
			if (Shape == ShapeType.Rectangle)
			{
				layer.EraseRect(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
				                _strength);
			}
			else
			{
				// Non-rectangular shapes are rendered in white into a temporary layer the size of
				// the rectangle, and that image is then used as the erase mask at the rectangle's
				// position.
				Layer erase = new Layer(drawRect.Width, drawRect.Height);
				PaintShape(erase, new Rectangle(0, 0, drawRect.Width, drawRect.Height),
				           Color.White);
				layer.EraseImage(erase.Bitmap, drawRect.X, drawRect.Y, _strength, true);
			}
		}

		/*******************************************************/

		protected void DrawShape (Layer layer, Rectangle drawRect, Color color)
		{
			// Wraps the colour in a temporary pen and uses the Layer overload.
			Pen pen = new Pen(color);
			DrawShape(layer, drawRect, pen);
			pen.Dispose();
		}

		/*******************************************************/

		protected void DrawShape (Graphics g, Rectangle drawRect, Pen pen)
		{
			// Outlines are drawn only when both sides exceed two pixels.
			if (drawRect.Width > 2 && drawRect.Height > 2)
			{
				if (Shape == ShapeType.Rectangle ||
					 drawRect.Width <= 2 || drawRect.Height <= 2)
				{
					// One is taken off width and height because GDI+ outlines cover one pixel past
					// the given size, which keeps the line inside drawRect.
					g.DrawRectangle(pen, drawRect.X, drawRect.Y, drawRect.Width - 1,
					                drawRect.Height - 1);
				}
				else if (Shape == ShapeType.RoundRect)
				{
					int radius = _radius;

					if (HasAbsoluteCoords)
					{
						// With absolute coordinates the radius is multiplied by the owner's layer
						// scale and truncated before clamping; radius 20 at scale 1.5 gives 30,
						// which a 40x100 rectangle clamps to 20.
						radius = (int)(radius * _owner.GetLayerScale());
					}

					radius = GetRadius(radius, drawRect);

					if (radius <= 0)
					{
						g.DrawRectangle(pen, drawRect.X, drawRect.Y, drawRect.Width - 1,
						                drawRect.Height - 1);
						return;
					}

					Util.DrawRoundRect(g, drawRect.X, drawRect.Y, drawRect.Width,
					                   drawRect.Height, radius, pen);
				}
				else if (Shape == ShapeType.Ellipse)
				{
					g.DrawEllipse(pen, drawRect.X, drawRect.Y, drawRect.Width - 1,
					              drawRect.Height - 1);
				}
				else if (Shape == ShapeType.FreeForm && _verticies.Count > 1)
				{
					//in marquee mode, vertex coords are absolute, all others
					//are relative to the bounding rect

					if (_state != State.Marquee)
					{
						g.TranslateTransform(_drawRect.X, _drawRect.Y);
					}

					if (_state == State.Marquee)
					{
						// While the marquee is being drawn the outline stays open; afterwards it
						// is closed as a polygon.
						g.DrawLines(pen, _verticies.Vertices);
					}
					else
					{
						g.DrawPolygon(pen, _verticies.Vertices);
					}

					if (_state != State.Marquee)
					{
						// ResetTransform clears every transform on g, including any the caller had
						// set.
						g.ResetTransform();
					}
				}
			}
		}

		/*******************************************************/

		protected void DrawShape (Layer layer, Rectangle drawRect, Pen pen)
		{
			// Draws on a Layer with the same size threshold and radius fallback, without scaling
			// the radius.
			if (drawRect.Width > 2 && drawRect.Height > 2)
			{
				if (Shape == ShapeType.Rectangle)
				{
					layer.DrawRect(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
					               pen);
				}
				else if (Shape == ShapeType.RoundRect)
				{
					int radius = GetRadius(_radius, drawRect);

					if (radius <= 0)
					{
						layer.DrawRect(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
						               pen);
						return;
					}
					layer.DrawRoundRect(drawRect.X, drawRect.Y, drawRect.Width,
					                    drawRect.Height, radius, pen);
				}
				else if (Shape == ShapeType.Ellipse)
				{
					layer.DrawEllipse(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height,
					                  pen);
				}
			}
		}

		/*******************************************************/

		protected int GetRadius (int radius, Rectangle rect)
		{
			// The radius is limited to half the smaller side; radius 20 in a 30x80 rectangle
			// becomes 15, and a zero result makes callers draw a plain rectangle.
			int sm = Math.Min(rect.Width, rect.Height);
			int dia = radius * 2;

			if (sm < dia)
			{
				radius = sm / 2;
			}
			return radius;
		}

		/*******************************************************/

		protected void NormalizeVerts ()
		{
			_verticies.Normalize();
		}

		/*******************************************************/

		private Point QuantizePoint (Point p)
		{
			//unless we have absolute coords, don't bother

			if (!HasAbsoluteCoords)
				 return p;

			// With absolute coordinates the owner snaps the point to the layer grid.
			return _owner.QuantizePointToLayer(p);
		}

		/*******************************************************/

		private bool InPoly (Point p, Point[] verts)
		{
			int i, j;
			bool inside = false;

			// Even-odd ray test: each edge that crosses the horizontal line through p to the right
			// of p flips the result. j trails i, so the last edge closes the polygon.
			for (i = 0, j = verts.Length - 1; i < verts.Length; j = i++)
			{
				// The first test ensures the edge's end Ys differ, which keeps the integer
				// division from dividing by zero; the division truncates.
				if (((verts[i].Y > p.Y) != (verts[j].Y > p.Y))
					&& (p.X < (verts[j].X - verts[i].X) * (p.Y - verts[i].Y) / (verts[j].Y - verts[i].Y) + verts[i].X))
				{
					inside = !inside;
				}
			}
			return inside;
		}

		/*******************************************************/

		private bool InShape (Point p)
		{
			// Bounds are checked first, so an empty marquee contains nothing.
			if (_drawRect.IsEmpty || !_drawRect.Contains(p))
			{
				return false;
			}

			if (Shape == ShapeType.Rectangle)
			{
				return true;
			}
			else if (Shape == ShapeType.RoundRect)
			{
				// Round rectangles test only their bounds, so the clipped corners also count as
				// inside.
				return true;
			}
			else if (Shape == ShapeType.Ellipse)
			{
				float rx = _drawRect.Width / 2.0f;
				float ry = _drawRect.Height / 2.0f;
				float cx = _drawRect.X + rx;
				float cy = _drawRect.Y + ry;

				// Standard ellipse test against the rectangle's centre and half-axes; a point on
				// the edge counts as inside.
				return (((p.X - cx) * (p.X - cx)) / (rx * rx))
							 + (((p.Y - cy) * (p.Y - cy)) / (ry * ry)) <= 1;
			}
			else if (Shape == ShapeType.FreeForm)
			{
				if (_state != State.Marquee)
				{
					// Outside Marquee the vertices are relative to the bounds, so p is made
					// relative before the polygon test.
					p.X -= _drawRect.X;
					p.Y -= _drawRect.Y;
				}

				// One vertex or fewer can't enclose any point.
				if (_verticies.Count <= 1)
				{
					return false;
				}
				return InPoly(p, _verticies.Vertices);
			}
			return false;
		}
	}
}
