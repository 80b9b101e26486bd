/*
 * Shows a layered image held by a DrawStack and edits it through a fixed array of tools indexed by
 * ToolType, with zoom, scrolling, undo shortcuts and paste. Mouse and key input goes to the
 * current tool. Mouse points are first converted to image coordinates, unless the tool uses
 * absolute coordinates. A tool draws either on the current layer or on a temporary work layer that
 * WorkLayerCommit merges back. Each zoom or scroll change keeps the old transform, applies the new
 * one, resyncs the scrollbars and gives the current tool the old-to-new delta matrix. Painting
 * goes through a DoubleBuffer in this order: tiled background, border, layers, work layer, tool
 * overlay, virtual cursor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Debug = System.Diagnostics.Debug;
using Brush = System.Drawing.Brush;
using Bitmap = System.Drawing.Bitmap;
using PelteMex.Core;

namespace SymbolEditor {
  /// <summary>
  /// The phantom window which holds all the image editing controls aside from the menus and
  /// toolbars
  /// </summary>
  internal class ImageEditWin : Control, IToolOwner {

    /// <summary>
    /// Fallback canvas size, used by the parameterless constructor and whenever a non-positive
    /// width or height is passed.
    /// </summary>
    private const int DEFAULT_WIDTH = 640;
    private const int DEFAULT_HEIGHT = 480;

    /// <summary>
    /// Tiled grid brush for the area outside the image; OnDraw builds it on first use and reuses it
    /// after that.
    /// </summary>
    private TextureBrush _bkgBrush;
    private DrawStack _drawStack;
    private UndoRedoStack _undoStack;
    private DoubleBuffer _doubleBuffer;
    /// <summary>
    /// Stored in image coordinates, whichever coordinate mode the tool uses. It places the virtual
    /// cursor and is the zoom anchor for ScalePage(scale, true).
    /// </summary>
    private Point _cursorPos; // Last coordinates of the movings cursor
    /// <summary>
    /// Created in OnMouseDown for tools whose NeedsWorkLayer is not No. While non-null, mouse move
    /// and up events draw on it instead of the current layer, and DrawLayers paints it with
    /// _workLayerAttr.
    /// </summary>
    private Layer _workLayer;
    /// <summary>
    /// Carries the work layer color's alpha. The work layer itself starts from a fully transparent
    /// version of that color, so the alpha is applied only here when drawing and committing.
    /// </summary>
    private ImageAttributes _workLayerAttr;
    /// <summary>
    /// Set from the tool's HasVCursor on mouse enter and on tool change, and cleared on mouse
    /// leave. It gates both the invalidation of the virtual cursor area and DrawVCursor in OnDraw.
    /// </summary>
    private bool _cursorActive = false; // Is the cursor (over us) for the current tool available?
    /// <summary>
    /// When true, a resize fits the whole image to the window again. FitPage sets it and ScalePage
    /// clears it, so an explicit zoom keeps its scale and is only recentered on resize.
    /// </summary>
    private bool _fitPage;
    private HScrollBar _hscroll;
    private VScrollBar _vscroll;
    /// <summary>
    /// Control bounds minus the vertical scrollbar width and the horizontal scrollbar height,
    /// recomputed in OnResize. All centering, clamping and scrollbar ranges are measured against
    /// it.
    /// </summary>
    private Rectangle _clientRect;

    #region fill variables - dont move it will break things

    /// <summary>
    /// One flood-fill instance, shared by the Fill and FillErase tools.
    /// </summary>
    private FloodFill _floodFill = new FloodFill();

    #endregion

    /// <summary>
    /// The point is in image coordinates and is (0,0) when valid is false; the color is the current
    /// layer's pixel at that point, or black when invalid.
    /// </summary>
    public delegate void CoordsChangeEvent(Point p, Color color, bool valid);
    public delegate void ScaleChangeEvent(float scale);
    public delegate void ToolChangeEvent(ToolType type);
    public delegate void ToolStatusChangedEvent(ToolType type);

    public event CoordsChangeEvent CoordsChanged;
    public event ScaleChangeEvent ScaleChanged;
    public event ToolChangeEvent ToolChanged;
    public event ToolStatusChangedEvent ToolStatusChanged;

   

    public UndoRedoStack UndoStack { get { return _undoStack; } }

    /// <summary>
    /// ScalePage clamps this zoom factor to the range 0.1 to 10.
    /// </summary>
    public float Scale { get { return _drawStack.Scale; } }

    public Layer CurLayer { get { return _drawStack.CurLayer; } }

    public Color BkgColor {
      get { return _drawStack.BkgColor; }
      set { _drawStack.BkgColor = value; }
    }

    private ToolType _curToolType;
    private Tool[] _tools;
    private Tool _curTool;

    /// <summary>
    /// Setting a new tool finalizes the old one on the current layer, erases the old virtual
    /// cursor, switches, calls OnSelected and applies the new mouse cursor. It does not raise
    /// ToolChanged; SelectTool does that.
    /// </summary>
    public ToolType CurrentTool {
      get { return _curToolType; }
      set {
        if(_curToolType == value)
          return;
        if(_curTool != null)
          _curTool.Finalize(_drawStack.CurLayer);
        UpdateCursorPos(Control.MousePosition, true, false);
        _curToolType = value;
        _curTool = _tools[(int)_curToolType];
        _curTool.OnSelected();
        Cursor = _curTool.Cursor;
        // If the virtual cursor was hidden because the mouse is outside, it stays hidden. If it
        // was shown, it stays on only when the new tool has one, and is redrawn in that tool's
        // shape.
        if(_cursorActive) {
          _cursorActive = _curTool.HasVCursor;
          UpdateCursorPos(Control.MousePosition, false, true);
        }
      }
    }

    public ImageEditWin()
      : this(DEFAULT_WIDTH, DEFAULT_HEIGHT) {
    }

    /// <summary>
    /// Non-positive dimensions fall back separately, so new ImageEditWin(0, 300) gives a 640x300
    /// canvas.
    /// </summary>
    public ImageEditWin(int width, int height) {
      if(width <= 0)
        width = DEFAULT_WIDTH;
      if(height <= 0)
        height = DEFAULT_HEIGHT;

      _drawStack = new DrawStack(width, height);
      _doubleBuffer = new DoubleBuffer();
      // Brushes are created before the tools are built and before the paint and erase tools get
      // their BrushType below.
      BrushMngr.CreateBrushes();
      _fitPage = false;

      _undoStack = new UndoRedoStack();

      // Sized by MAX_TOOL_TYPE and indexed by casting ToolType, so each tool type has one slot;
      // CurrentTool and GetTool read from this array.
      _tools = new Tool[(int)ToolType.MAX_TOOL_TYPE];
      _tools[(int)ToolType.Draw] = new PaintTool(this);
      _tools[(int)ToolType.Erase] = new EraseTool(this);
      _tools[(int)ToolType.Fill] = new FillTool(this, _floodFill);
      _tools[(int)ToolType.FillErase] = new FillEraseTool(this, _floodFill);
      _tools[(int)ToolType.Shape] = new PaintShapeTool(this);
      _tools[(int)ToolType.ShapeErase] = new EraseShapeTool(this);
      _tools[(int)ToolType.Marquee] = new MarqueeTool(this);

      // The CurrentTool setter ignores the current value, so _curToolType is primed with Erase to
      // make the Draw assignment run the full setter and set _curTool. _curTool is still null
      // here, so nothing is finalized.
      _curToolType = ToolType.Erase;
      CurrentTool = ToolType.Draw;

      ((PaintTool)_tools[(int)ToolType.Draw]).BrushType = BrushMngr.Type.Round_20;
      ((PaintTool)_tools[(int)ToolType.Draw]).Color = Color.Black;
      ((EraseTool)_tools[(int)ToolType.Erase]).BrushType = BrushMngr.Type.Round_20;

      // The scrollbars start disabled. UpddateScrollbars enables them once the scaled image
      // exceeds the client area, and the first OnResize places them.
      _hscroll = new HScrollBar();
      _hscroll.Visible = true;
      _hscroll.Enabled = false;
      _hscroll.Scroll += new ScrollEventHandler(OnScroll);
      _hscroll.Cursor = Cursors.Arrow;
      Controls.Add(_hscroll);

      _vscroll = new VScrollBar();
      _vscroll.Visible = true;
      _vscroll.Enabled = false;
      _vscroll.Scroll += new ScrollEventHandler(OnScroll);
      _vscroll.Cursor = Cursors.Arrow;
      Controls.Add(_vscroll);
    }

    #region IToolOwner Members

    /// <summary>
    /// Forwards a tool's dirty rectangle to the control's own Invalidate.
    /// </summary>
    void IToolOwner.Invalidate(Rectangle rect) {
      Invalidate(rect);
    }

    public void SetCursor(Cursor cursor) {
      Cursor = cursor;
    }

    public void SetCapture(bool capture) {
      Capture = capture;
    }

    public bool HasCapture() {
      return Capture;
    }

    /// <summary>
    /// Screen rectangle of the scaled image, rounded from the draw stack's float bounds;
    /// OnMouseDown uses the same bounds to decide whether a press hits the image.
    /// </summary>
    public Rectangle GetLayerScreenBounds() {
      return Rectangle.Round(_drawStack.ScreenBounds);
    }

    public Rectangle ScreenToLayer(Rectangle rect) {
      return _drawStack.ScreenToImage(rect);
    }

    public float GetLayerScale() {
      return _drawStack.Scale;
    }

    public Point QuantizePointToLayer(Point p) {
      return _drawStack.QuantizeScreenPoint(p);
    }

    /// <summary>
    /// Unlike setting CurrentTool directly, this also raises ToolChanged so listeners can follow;
    /// keyboard shortcuts and Paste go through here.
    /// </summary>
    public void SelectTool(ToolType type) {
      CurrentTool = type;
      if(ToolChanged != null)
        ToolChanged(type);
    }

    /// <summary>
    /// Merges the work layer into the draw stack using the stored alpha attributes and drops the
    /// reference. Calling it with no active work layer does nothing.
    /// </summary>
    public void WorkLayerCommit() {
      if(_workLayer != null) {
        _drawStack.WorkLayerEnd(_workLayerAttr);
        _workLayer = null;
      }
    }

    /// <summary>
    /// Snapshots the draw stack under the given name. Ctrl+Z and Ctrl+Y in OnKeyDown step back and
    /// forward through these snapshots.
    /// </summary>
    public void SetUndoPoint(string name) {
      _undoStack.Add(new UndoItem(name, _drawStack));
    }

    public void OnToolStatusChanged(ToolType type) {
      if(ToolStatusChanged != null)
        ToolStatusChanged(type);
    }

    /// <summary>
    /// Out-of-range values return null instead of failing on the array index.
    /// </summary>
    public Tool GetTool(ToolType type) {
      if(type < 0 || type >= ToolType.MAX_TOOL_TYPE)
        return null;
      return _tools[(int)type];
    }

    /// <summary>
    /// Returns current tool - may be null
    /// </summary>
    /// <returns>Current tool</returns>

    public Tool GetCurTool() {
      return _curTool;
    }

    /// <summary>
    /// Switches to the marquee tool first, raising ToolChanged, and then pastes onto the current
    /// layer. If the marquee cannot paste, nothing changes, including the tool.
    /// </summary>
    public void Paste() {
      MarqueeTool marquee = (MarqueeTool)GetTool(ToolType.Marquee);
      if(marquee.CanPaste()) {
        if(CurrentTool != ToolType.Marquee)
          SelectTool(ToolType.Marquee);
        marquee.Paste(CurLayer);
      }
    }
    #endregion

    /// <summary>
    /// Clears only the current layer and paints the file's image at its origin; other layers are
    /// untouched and no undo point is recorded.
    /// </summary>
    public void SetImage(String file_name) {
      CurLayer.Clear();
      CurLayer.PaintImage(file_name, 0, 0, -1, -1, true, Color.White);
    }

    public void SetImage(Image image) {
      CurLayer.Clear();
      CurLayer.PaintImage(image, 0, 0, -1, -1, true, Color.White);
    }

    /// <summary>
    /// Puts all of the layers of image into one
    /// </summary>
    public Bitmap GetCompositeBitmap() {
      // Sized to the unscaled image bounds in 32bpp ARGB. Unlike on-screen painting, DrawLayers
      // gets drawBackground false; it still includes any active work layer.
      Bitmap b = new Bitmap(_drawStack.Bounds.Width, _drawStack.Bounds.Height, PixelFormat.Format32bppArgb);
      // set up a graphics object to draw the layers
      Graphics g = Graphics.FromImage(b);
      DrawLayers(g, false);
      g.Dispose();

      return b;
    }

    /// <summary>
    /// Fit mode is set before the null check so later resizes keep fitting. A maxScale of
    /// float.MaxValue lets small images be enlarged without limit.
    /// </summary>
    public void FitPage() {
      _fitPage = true;
      if(_drawStack == null)
        return;
      FitPage(float.MaxValue, HorizontalJust.Center, VerticalJust.Center);
      UpdateCursorPos(PointToClient(Control.MousePosition), false, true);
    }

    public void ScalePage(float scale) {
      ScalePage(scale, false);
    }

    /// <summary>
    /// Zooms around one image point, either the last cursor position or the point under the client
    /// center, and keeps that point at the same screen position when the scaled image is larger
    /// than the view. A request equal to the current scale returns early, with no scrollbar or
    /// redraw work.
    /// </summary>
    public void ScalePage(float scale, bool atCurPos) {
      _fitPage = false;
      if(_drawStack == null)
        return;

      // constrain new scale
      if(scale < 0.1f)
        scale = 0.1f;
      else if(scale > 10.0f)
        scale = 10.0f;
      if(scale == _drawStack.Scale)
        return;

      // Both points are computed with the old transform, before Scale changes below.
      var cur_p = atCurPos ? _cursorPos : _drawStack.ScreenToImage(new Point(_clientRect.Width / 2, _clientRect.Height / 2));
      Point screen_p = _drawStack.ImageToScreen(cur_p);

      // setup undo transform
      Matrix oldmtx = _drawStack.Transform.Clone();

      _drawStack.Scale = scale;
      // constrain the offset so that the user does not scroll past the border
      int rw = (int)(_drawStack.Bounds.Width * _drawStack.Scale) - 1;
      int rh = (int)(_drawStack.Bounds.Height * _drawStack.Scale) - 1;
      PointF new_offset = new PointF(0, 0);
      // Example with client width 800: a 640-wide image at scale 1 gives rw = 639, which is
      // centered at offset (800 - 639) / 2 = 80 using integer division. At scale 2, rw = 1279, so
      // the anchor formula is used and the result is clamped to the range -479 to 0.
      if(rw < _clientRect.Width) {
        // center horizontally
        new_offset.X = _clientRect.X + (_clientRect.Width - rw) / 2;
      } else {
        // keep the point at the current position
        new_offset.X = screen_p.X - cur_p.X * _drawStack.Scale;
        // Keeps the image's left edge from moving right of the client origin and its right edge
        // from moving left of the client's right side.
        if(new_offset.X > 0.0f)
          new_offset.X = 0;
        else if(new_offset.X < _clientRect.Width - rw)
          new_offset.X = _clientRect.Width - rw;
      }
      if(rh < _clientRect.Height) {
        // center vertically
        new_offset.Y = _clientRect.Y + (_clientRect.Height - rh) / 2;
      } else {
        // keep the point at the current position
        new_offset.Y = screen_p.Y - cur_p.Y * _drawStack.Scale;
        if(new_offset.Y > 0.0f)
          new_offset.Y = 0;
        else if(new_offset.Y < _clientRect.Height - rh)
          new_offset.Y = _clientRect.Height - rh;
      }
      // The order is offset, scrollbars, tool delta, cursor, repaint; TransformCurTool needs
      // oldmtx and the new transform to both be in place.
      _drawStack.Offset = new_offset;
      UpddateScrollbars();
      TransformCurTool(oldmtx);
      UpdateCursorPos(screen_p, false, false);
      Invalidate();
    }

    /// <summary>
    /// Called from OnResize. Fit mode refits; otherwise the current scale is kept and the image is
    /// only recentered or its offset reclamped.
    /// </summary>
    public void UpdateFitPage() {
      if(_fitPage)
        FitPage();
      else
        CenterPage();
    }

    #region Control message handlers

    public Rectangle ClientRectangle { get { return _clientRect; } }

    /// <summary>
    /// Left empty because OnPaint covers the whole client area through the double buffer, so no
    /// separate erase is needed.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e) { }

    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      // The double buffer is resized to match the client area, which excludes the scrollbars.
      _clientRect = new Rectangle(0, 0, Bounds.Width - _vscroll.Width, Bounds.Height - _hscroll.Height);
      _doubleBuffer.Resize(_clientRect.Size);
      // A vertical scrollbar still at x 0 marks the first layout. After the anchors are set here,
      // the scrollbars follow later resizes on their own.
      if(_vscroll.Location.X == 0) {
        // set up the initial scrollbar locations
        _hscroll.Bounds = new Rectangle(0, Bounds.Height - _hscroll.Height, Bounds.Width - _vscroll.Width, _hscroll.Height);
        _hscroll.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
        _vscroll.Bounds = new Rectangle(Bounds.Width - _vscroll.Width, 0, _vscroll.Width, Bounds.Height - _hscroll.Height);
        _vscroll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
      }

      UpdateFitPage();
    }

    protected override void OnPaint(PaintEventArgs e) {
      // All drawing goes to the buffer's Graphics, and EndPaint then copies it to the screen.
      Graphics g = _doubleBuffer.BeginPaint(e.Graphics);

      // setup the graphics
      g.CompositingQuality = CompositingQuality.Default;
      // At 1x and above, nearest neighbour shows image pixels as sharp blocks; when shrinking,
      // bilinear filtering is used instead.
      if(Scale >= 1.0f)
        g.InterpolationMode = InterpolationMode.NearestNeighbor;
      else
        g.InterpolationMode = InterpolationMode.HighQualityBilinear;
      g.PixelOffsetMode = PixelOffsetMode.None;
      g.SmoothingMode = SmoothingMode.None;

      // draw everything
      OnDraw(g);

      // blit to the screen
      _doubleBuffer.EndPaint(e.Graphics);

      // Fills the corner square between the two scrollbars, which lies outside _clientRect and so
      // outside the double buffer.
      e.Graphics.FillRectangle(SystemBrushes.Control, _clientRect.Right, _clientRect.Bottom, _vscroll.Width, _hscroll.Height);
    }

    /// <summary>
    /// Lowercase keys pick tools, and the uppercase F/G and S/U pick the erase variants of fill and
    /// shape. Any other key goes to the current tool. The event is marked handled in both cases, so
    /// only with no current tool does it fall through.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e) {
      // tools
      if(e.KeyChar == 'p' || e.KeyChar == 'b') {
        SelectTool(ToolType.Draw);
      } else if(e.KeyChar == 'e') {
        SelectTool(ToolType.Erase);
      } else if(e.KeyChar == 'f' || e.KeyChar == 'g') {
        SelectTool(ToolType.Fill);
      }else if(e.KeyChar == 'F' || e.KeyChar == 'G') {
        SelectTool(ToolType.FillErase);
      } else if(e.KeyChar == 's' || e.KeyChar == 'u') {
        SelectTool(ToolType.Shape);
      } else if(e.KeyChar == 'S' || e.KeyChar == 'U') {
        SelectTool(ToolType.ShapeErase);
      } else if(e.KeyChar == 'm') {
        SelectTool(ToolType.Marquee);
      } // pass event to the current tool
      else if(_curTool != null)
        _curTool.OnKeyPress(e, _drawStack.CurLayer);
      else
        return;

      // if this is a shortcut, dont send it to the window which bleeps
      e.Handled = true;
    }

    /// <summary>
    /// Handles key down events you may want to keep
    /// </summary>
    /// <param name="e">Data on the key that was hit</param>
    protected override void OnKeyDown(KeyEventArgs e) {

      // The modifier test is a bit check, so Ctrl+Shift+Z also undoes. Undo, redo and paste are
      // handled here and never reach the tool.
      if(e.KeyCode == Keys.Z && (e.Modifiers & Keys.Control) != 0) {
        // ctrl + z
        _undoStack.Back();
        return;
      }
      if(e.KeyCode == Keys.Y && (e.Modifiers & Keys.Control) != 0) {
        // ctrl + y
        _undoStack.Forward();
        return;
      }
      if((e.KeyCode == Keys.V && (e.Modifiers & Keys.Control) != 0) // ctrl + v
        || (e.KeyCode == Keys.Insert && (e.Modifiers & Keys.Shift) != 0)) { // shift + insert
        Paste();
        return;
      }

      if(_curTool != null) {
        _curTool.OnKeyDown(e, _drawStack.CurLayer);
      }
    }

    protected override void OnMouseEnter(EventArgs e) {
      base.OnMouseEnter(e);
      // Relies on _curTool being set, which the constructor guarantees.
      _cursorActive = _curTool.HasVCursor;
      UpdateCursorPos(Control.MousePosition, false, true);
    }

    protected override void OnMouseLeave(EventArgs e) {
      base.OnMouseLeave(e);
      UpdateCursorPos(Control.MousePosition, true, false);
      _cursorActive = false;
    }

    /// <summary>
    /// Converts a client point to image coordinates unless the tool asks for absolute screen
    /// coordinates.
    /// </summary>
    private Point MousePoint(Point p) {
      if(!_curTool.HasAbsoluteCoords)
        return _drawStack.ScreenToImage(p);
      else
        return p;
    }

    /// <summary>
    /// A press outside the image releases capture and only updates the cursor. A press inside
    /// captures the mouse, unless the tool manages capture itself, so moves and the release keep
    /// arriving even outside the control.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) {
      if(_curTool == null)
        return;
      RectangleF r = _drawStack.ScreenBounds;
      Rectangle update_rect = new Rectangle();
      if(r.Contains(e.Location.X, e.Location.Y)) {
        if(!_curTool.HandlesCapture)
          Capture = true;

        Layer layer = _drawStack.CurLayer;
        // The work layer starts as a fully transparent copy of the tool color, the tool draws on
        // it, and DrawLayers shows it with the color's alpha until WorkLayerCommit merges it.
        if(_curTool.NeedsWorkLayer != NeedsWorkLayer.No) {
          // create a new layer to do the drawing on so we can see what we've drawn without disrupting things
          Color c = _curTool.WorkLayerColor;
          _workLayerAttr = Util.CreateImgAttr(c.A);
          _workLayer = _drawStack.WorkLayerStart(Color.FromArgb(0, c.R, c.G, c.B));
          layer = _workLayer;
        }
        Point p = MousePoint(e.Location);
        update_rect = _curTool.OnMouseDown(p, e.Button, layer);
        // The tool's returned rectangle is in image coordinates, unless HasAbsoluteCoords is set,
        // and is invalidated by the rectangle overload of UpdateCursorPos.
        UpdateCursorPos(e.Location, update_rect);
      } else {
        Capture = false;
        UpdateCursorPos(e.Location, true, false);
      }
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      if(_curTool == null)
        return;
      Point p = MousePoint(e.Location);
      // Without capture, for example when the button was pressed outside the image, moves only
      // track the cursor, unless the tool handles capture itself.
      if(!_curTool.HandlesCapture && !Capture) {
        UpdateCursorPos(e.Location, true, true);
        return;
      }
      Rectangle update_rect = _curTool.OnMouseMove(p, e.Button,
        _workLayer != null ? _workLayer : _drawStack.CurLayer);
      // An empty rectangle means the tool changed nothing, so only the virtual cursor is moved:
      // its old area is erased and its new area drawn.
      if(update_rect.IsEmpty) {
        UpdateCursorPos(e.Location, true, true);
      } else {
        UpdateCursorPos(e.Location, update_rect);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      // Same guard as OnMouseMove, so a release without a matching press inside the image is
      // ignored.
      if(!_curTool.HandlesCapture && !Capture)
        return;
      // With a temporary work layer, the reference is dropped before the tool's OnMouseUp, so the
      // release itself is applied to the current layer.
      if(_curTool.NeedsWorkLayer == NeedsWorkLayer.Temp)
        _workLayer = null; // only needed to process this one event
      Point p = MousePoint(e.Location);
      Rectangle update_rect = _curTool.OnMouseUp(p, e.Button,
        _workLayer != null ? _workLayer : _drawStack.CurLayer);
      UpdateCursorPos(e.Location, update_rect);
      if(!_curTool.HandlesCapture)
        Capture = false;
    }

    protected override void OnMouseWheel(MouseEventArgs e) {
      if((ModifierKeys & Keys.Alt) != 0) {
        // alt + wheel - zoom
        float inc = e.Delta > 0 ? 0.1F : -0.1F;
        // when shift is down, use a bigger increment/decrement
        if((ModifierKeys & Keys.Shift) != 0)
          inc *= 5;
        // The scale is rounded to one decimal first, so steps land on multiples of 0.1. For
        // example, 1.23 with the wheel up gives 1.2 + 0.1 = 1.3, or 1.2 + 0.5 = 1.7 with Shift
        // held.
        float scale = (float)Math.Round(Scale, 1, MidpointRounding.AwayFromZero) + inc;
        // Refreshes _cursorPos from the wheel location, so ScalePage anchors the zoom at the image
        // point under the mouse.
        UpdateCursorPos(e.Location, false, false);
        ScalePage(scale, true);
        if(ScaleChanged != null)
          ScaleChanged(scale);
      } else {
        // Wheel up gives d = -10, which raises the offset and moves the image down, toward its top
        // edge. The step is 10 pixels per notch, or 50 with Shift.
        int d = e.Delta > 0 ? -10 : 10;
        // shift speeds things up
        if((ModifierKeys & Keys.Shift) != 0)
          d *= 5;
        Matrix oldmtx = _drawStack.Transform.Clone();
        PointF new_offset = _drawStack.Offset;
        // Ctrl scrolls horizontally only when that scrollbar is enabled; otherwise the vertical
        // branch is tried. The offset is clamped between -(Maximum - LargeChange) and 0. Example:
        // Maximum 1278 and LargeChange 800 give a range of -478 to 0.
        if((ModifierKeys & Keys.Control) != 0 && _hscroll.Enabled) {
          // ctrl + wheel - scroll horizontally
          new_offset.X -= d;
          if(new_offset.X > 0f)
            new_offset.X = 0;
          else if(new_offset.X < -(_hscroll.Maximum - _hscroll.LargeChange))
            new_offset.X = -(_hscroll.Maximum - _hscroll.LargeChange);
        } else if(_vscroll.Enabled) {
          // wheel - scroll vertically
          new_offset.Y -= d;
          if(new_offset.Y > 0f)
            new_offset.Y = 0f;
          else if(new_offset.Y < -(_vscroll.Maximum - _vscroll.LargeChange))
            new_offset.Y = -(_vscroll.Maximum - _vscroll.LargeChange);
        }
        _drawStack.Offset = new_offset;

        UpddateScrollbars();
        TransformCurTool(oldmtx);
        UpdateCursorPos(e.Location, false, true);
        Invalidate();
      }
    }

    #endregion

    private void DumpUndoStack(string dir) {
      var items = _undoStack.BackItemList();
      int c = 0;
      foreach(UndoItem item in items) {
        item._props.Image.Save(dir + (items.Length - ++c) + "_" + item.Name + ".png", ImageFormat.Png);
      }
    }

    // called when a scroll event occurs
    private void OnScroll(object sender, ScrollEventArgs e) {
      // The scrollbar value is the negated offset on the axis that scrolled. The scrollbars are
      // not resynced here because they already hold the new value.
      Matrix oldmtx = _drawStack.Transform.Clone();
      PointF new_offset = _drawStack.Offset;
      if(e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
        new_offset.X = -e.NewValue;
      else
        new_offset.Y = -e.NewValue;
      _drawStack.Offset = new_offset;

      TransformCurTool(oldmtx);
      Invalidate();
    }

    // taking in the old transform matrix and using the new transform matrix, notify the current tool
    // that its coordinates have changed
    private void TransformCurTool(Matrix prevMtx) {
      // Inverting the old matrix and appending the new one maps a point placed under the old
      // transform to the same image point under the new one. For a scale-then-offset transform,
      // going from scale 1 at offset (0,0) to scale 2 at offset (-100,0) maps (60,10) to (20,20).
      if(_curTool == null)
        return;
      Matrix transform = prevMtx.Clone();
      transform.Invert();
      transform.Multiply(_drawStack.Transform, MatrixOrder.Append);
      _curTool.Transform(transform);
    }

    //-----------------------------------------------------------------------------
    // UpddateScrollbars:
    // set the scrollbars for the current zoom, etc.
    private void UpddateScrollbars() {
      // Scaled image size minus one. For example, a 640-wide image at scale 1.5 gives 959; the
      // scrollbar then gets Maximum 958 and LargeChange equal to the client width, and its Value
      // is the negated offset.
      int rw = (int)(_drawStack.Bounds.Width * _drawStack.Scale) - 1;
      int rh = (int)(_drawStack.Bounds.Height * _drawStack.Scale) - 1;

      // set up the scrollbars
      if(rw <= _clientRect.Width) {
        // disable scollbar
        _hscroll.Enabled = false;
      } else {
        // set w scrollbar
        _hscroll.Enabled = true;
        _hscroll.LargeChange = _clientRect.Width;
        _hscroll.Maximum = rw - 1;
        _hscroll.Value = (int)-_drawStack.Offset.X;
      }
      if(rh <= _clientRect.Height) {
        // disable scollbar
        _vscroll.Enabled = false;
      } else {
        // set h scrollbar
        _vscroll.Enabled = true;
        _vscroll.LargeChange = _clientRect.Height;
        _vscroll.Maximum = rh - 1;
        _vscroll.Value = (int)-_drawStack.Offset.Y;
      }
    }
    /// <summary>
    /// Updates the cursor position directly
    /// </summary>
    /// <param name="screen_p"></param>
    /// <param name="view_rect"></param>
    private void UpdateCursorPos(Point screen_p, Rectangle view_rect) {
      // update the vcursor on the screen
      Rectangle rect = _curTool.HasAbsoluteCoords ? view_rect : _drawStack.ImageToScreen(view_rect);
      if(!rect.IsEmpty) {
        // not sure why we need a +1 offset, but it seems to be necessary
        rect.Inflate(1, 1);
        Invalidate(rect);
      }

      _cursorPos = _drawStack.ScreenToImage(new Point(screen_p.X, screen_p.Y));
      // notify anyone who is interested of the change
      if(CoordsChanged != null) {
        RectangleF screen_bounds = _drawStack.ScreenBounds;
        // Valid only when the screen point lies inside the scaled image. Outside it, listeners get
        // (0,0) and black, and ColorAt is not called.
        bool valid = screen_bounds.Contains(screen_p);
        Point p = !valid ? new Point() : _cursorPos;
        CoordsChanged(p, valid ? CurLayer.ColorAt(p) : Color.Black, valid);
      }
    }

    // update the cursor position and invalidate the appropriate regions
    private void UpdateCursorPos(Point screen_p, bool erase, bool update) {
      // erase the vcursor on the screen
      if(_cursorActive && _curTool != null && erase) {
        Rectangle rect = _drawStack.ImageToScreen(_curTool.VCursorRect(_cursorPos));
        if(!rect.IsEmpty) {
          // not sure why we need a +1 offset, but it seems to be necessary
          rect.Inflate(1, 1);
          Invalidate(rect);
        }
      }

      _cursorPos = _drawStack.ScreenToImage(new Point(screen_p.X, screen_p.Y));
      // notify anyone who is interested of the change
      if(CoordsChanged != null) {
        RectangleF screen_bounds = _drawStack.ScreenBounds;
        bool valid = screen_bounds.Contains(screen_p);
        Point p = !valid ? new Point() : _cursorPos;
        CoordsChanged(p, valid ? CurLayer.ColorAt(p) : Color.Black, valid);
      }

      // update the vcursor on the screen
      if(_cursorActive && _curTool != null && update) {
        Rectangle rect = _drawStack.ImageToScreen(_curTool.VCursorRect(_cursorPos));
        if(!rect.IsEmpty) {
          // not sure why we need a +1 offset, but it seems to be necessary
          rect.Inflate(1, 1);
          Invalidate(rect);
        }
      }
    }

    // fit the page into the window
    private void FitPage(float maxScale, HorizontalJust hJust, VerticalJust vJust) {
      if(_drawStack == null)
        return;
      Point offset = new Point();
      Size s = _drawStack.Bounds.Size;
      // The offset returned by CalcFitScale is replaced by the justified rectangle computed below.
      // A negative scale falls back to 1, and the scale is capped at maxScale.
      float scale = CalcFitScale(s, _clientRect.Size, out offset);
      if(scale < 0f)
        scale = 1.0f;
      else if(scale > maxScale)
        scale = maxScale;

      Rectangle rect = new Rectangle(0, 0, (int)(s.Width * scale), (int)(s.Height * scale));
      Common.JustifyRect(new Point(), hJust, vJust, _clientRect, ref rect);

      Matrix old_trans = _drawStack.Transform.Clone();
      // Sets the offset, the justified rectangle's location, and the scale together, before the
      // scrollbars and the tool are updated.
      _drawStack.SetTransform(rect.Location, scale);
      UpddateScrollbars();
      TransformCurTool(old_trans);
      Invalidate();
    }

    // return the transformation necessary to fit src into dest
    private float CalcFitScale(Size nativeSrcSize, Size destSize, out Point offset) {
      // get a rectangle which holds the scale, positioned correctly
      Rectangle rect = Common.AspectRect(nativeSrcSize.Width, nativeSrcSize.Height, destSize.Width, destSize.Height,
        HorizontalJust.Center, VerticalJust.Center, true);

      offset = rect.Location;

      // select the smallest dimension for the scale, non-zero dimensions
      float scale = 1.0f;
      // Uses the longer side of the fitted rectangle and divides it by the matching source side.
      // For example, a 533x400 rectangle for a 640x480 source gives 533 / 640, about 0.833. A
      // zero-size rectangle keeps the scale at 1.
      if(rect.Width >= rect.Height && rect.Width != 0)
        scale = (float)rect.Width / nativeSrcSize.Width;
      else if(rect.Height > rect.Width && rect.Height != 0)
        scale = (float)rect.Height / nativeSrcSize.Height;
      else
        scale = 1.0f;
      return scale;
    }

    // center the page within the window
    private void CenterPage() {
      // Does nothing while the control has no size. Unlike ScalePage, it keeps the current offset
      // for an image larger than the view and only clamps it.
      if((Size).IsEmpty)
        return;
      if(_drawStack == null)
        return;
      int rw = (int)(_drawStack.Bounds.Width * _drawStack.Scale) - 1;
      int rh = (int)(_drawStack.Bounds.Height * _drawStack.Scale) - 1;

      // setup undo transform
      Matrix oldmtx = _drawStack.Transform.Clone();
      PointF new_offset = _drawStack.Offset;

      // Example with client width 800 and rw = 639: X = 0 + 161 / 2 = 80. With rw = 1279, an
      // offset of -600 is clamped to 800 - 1279 = -479.
      if(rw < _clientRect.Width) {
        // center horizontally
        new_offset.X = _clientRect.X + (_clientRect.Width - rw) / 2;
      } else {
        // constrain offset
        if(new_offset.X > 0.0f)
          new_offset.X = 0;
        else if(new_offset.X < _clientRect.Width - rw)
          new_offset.X = _clientRect.Width - rw;
      }
      if(rh < _clientRect.Height) {
        // center vertically
        new_offset.Y = _clientRect.Y + (_clientRect.Height - rh) / 2;
      } else {
        // constrain offset
        if(new_offset.Y > 0.0f)
          new_offset.Y = 0;
        else if(new_offset.Y < _clientRect.Height - rh)
          new_offset.Y = _clientRect.Height - rh;
      }
      _drawStack.Offset = new_offset;
      UpddateScrollbars();
      TransformCurTool(oldmtx);
      Invalidate();
    }

    #region Drawing code

    // draw the layers without any overlays:
    //   precondition: the Transform, InterpolationMode, clip region, are all set.
    private void DrawLayers(Graphics g, bool drawBackground) {
      // Half pixel offset applies only while the layers are drawn; the caller's mode is restored,
      // so the overlays drawn later keep OnPaint's None setting.
      PixelOffsetMode oldPom = g.PixelOffsetMode;
      g.PixelOffsetMode = PixelOffsetMode.Half;
      if(_drawStack != null)
        _drawStack.Draw(g, drawBackground);

      if(_workLayer != null) {
        _drawStack.WorkLayerDraw(g, _workLayerAttr);
      }
      g.PixelOffsetMode = oldPom;
    }

    // draw the _doubleBuffer and the tool overlay
    private void OnDraw(Graphics g) {
      // setup the background brush
      if(_bkgBrush == null) {
        // A 32x32 control-colored tile with translucent light lines at 1 and 16 on both axes, so
        // the tiled brush forms a 16-pixel grid.
        Bitmap bmp = new Bitmap(32, 32);
        Graphics bkg_g = Graphics.FromImage(bmp);
        bkg_g.FillRectangle(SystemBrushes.Control, new Rectangle(0, 0, 32, 32));
        Pen p = new Pen(Color.FromArgb(64, SystemColors.ControlLightLight), 2f);
        bkg_g.DrawLine(p, 1, 1, 32, 1);
        bkg_g.DrawLine(p, 1, 16, 32, 16);
        bkg_g.DrawLine(p, 1, 1, 1, 32);
        bkg_g.DrawLine(p, 16, 1, 16, 32);
        bkg_g.Dispose();
        _bkgBrush = new TextureBrush(bmp, WrapMode.Tile);
      }
      g.FillRectangle(_bkgBrush, _clientRect);

      // draw border
      RectangleF scr_bounds = _drawStack.ScreenBounds;
      // The border sits one pixel outside the image bounds on every side.
      g.DrawRectangle(Pens.Black, scr_bounds.X - 1f, scr_bounds.Y - 1f, scr_bounds.Width + 2, scr_bounds.Height + 2);
      // draw the layers
      DrawLayers(g, true);

      // display overlays (highlighted regions, etc.
      if(_curTool != null) {
        // Clips the tool overlay to the image so highlights do not spill onto the background.
        g.SetClip(_drawStack.ScreenBounds);
        _curTool.Draw(g);
        g.ResetClip();
      }

      // draw the vcursor right after the tool
      if(_cursorActive) {
        // The offset is rounded to whole pixels, and the cursor is centered on the middle of its
        // image pixel: for example, pixel 10 at scale 4 with offset 20 lands at (10 + 0.5) * 4 +
        // 20 = 62.
        PointF p = Point.Round(_drawStack.Offset);
        _curTool.DrawVCursor(g, (_cursorPos.X + 0.5f) * Scale + p.X, (_cursorPos.Y + 0.5f) * Scale + p.Y, Scale);
      }
    }
    #endregion
  }
}
