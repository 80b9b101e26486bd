/*
 * Implements a line-oriented script editor drawn inside a host control. Script text is parsed by
 * AseEvaluator into an AST, AseCodeGen turns each statement into a CodeLineChunk, and
 * ItemCollection holds those lines and reports additions and removals back to CodeWin so scroll
 * bars and repaints follow. Selection is one contiguous range of line indexes, changed by keys,
 * clicks and dragging its top or bottom edge, and an insertion mark names the line after which new
 * lines go. Hovering a parameter chunk shows a popup, and editing it runs through an editor or
 * browser from the ICodeWinHost and ends in FinishEdit, which rewrites the AST node and the chunk.
 * Vertical scroll position is in pixels when smooth scrolling and in whole lines otherwise, so
 * most geometry code converts between the two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using PelteMex.WinControls;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCodeEditor {
 public class CodeWin : HostedControlBase, PelteMex.Core.IAnimatable {
  //
  // Static fields
  

  public static int HoverSensitivity = 10;

  public static Color SelectFgColor = Color.Black;
  public static Color SelectBgFocusColor = Color.FromArgb(255, 255, 170);
  public static Color SelectBgUnfocusColor = Color.FromArgb(220, 220, 220);
  public static Color ParamHighLightFgColor = Color.Black;
  public static Color ParamHighLightBgColor = Color.LightYellow;
  public static Color LineNumberColor = Color.DarkGray;
  /// <summary>
  /// Besides drawing, this width feeds _leftMargin (width plus 4) and the widths of the
  /// insertion-mark and current-line-marker rectangles.
  /// </summary>
  public static int InsertButtonWidth = 20; // for drawing only: must be an even number

  //
  // Events

  /// <summary>
  /// event ContextMenu - delegate
  /// </summary>
  public event ContextMenuEventHandler ContextMenu;

  /// <summary>
  /// Raised by OnModifiedChanged only when the modified flag actually flips, carrying the new
  /// value.
  /// </summary>
  public event ModifiedChangedEventHandler ModifiedChanged;

  /// <summary>
  /// Carries one line chunk, its index in Items and whether it is now selected;
  /// OnItemSelectionChanged passes it to subscribers.
  /// </summary>
  public class ItemSelectionChangedEventArgs : EventArgs {
   protected CodeLineChunk _item;
   protected int _itemIndex;
   protected bool _isSelected;

   public ItemSelectionChangedEventArgs(
    CodeLineChunk item,
    int itemIndex,
    bool isSelected
   ) {
    this._item = item;
    this._itemIndex = itemIndex;
    this._isSelected = isSelected;
   }

   public bool IsSelected {
    get { return _isSelected; }
   }
   public CodeLineChunk Item {
    get { return _item; }
   }
   public int ItemIndex {
    get { return _itemIndex; }
   }
  }
  public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);
  public event ItemSelectionChangedEventHandler ItemSelectionChanged;
  public event EventHandler SelectedIndexChanged;

  //
  // Fields
  

  protected ICodeWinHost _codeWinHost;
  protected AseCodeGen _codeGen;
  protected AseEvaluator _evaluator;
  protected ItemCollection _items;
  protected PelteMex.Core.DoubleBuffer _doubleBuffer;
  /// <summary>
  /// The index DoSelection last moved to. In a range it marks the end that follows the pointer or
  /// keys, so DoSelection compares it with _minSelectionIdx to decide which end to move.
  /// </summary>
  protected int _curSelectionIdx;
  /// <summary>
  /// _minSelectionIdx and _maxSelectionIdx bound the selected range inclusively; both at -1 means
  /// nothing is selected, and most selection and edit methods test for that first.
  /// </summary>
  protected int _minSelectionIdx;
  protected int _maxSelectionIdx;

  protected CodeLineChunk _titleCode;
  protected Font _font;

  /// <summary>
  /// _topRect and _bottomRect are hatched strips half a line high at the top and bottom of the
  /// bounding box; SetClientRects places _clientRect between them, and all line drawing and hit
  /// testing is relative to _clientRect.
  /// </summary>
  protected Rectangle _topRect;
  protected Rectangle _bottomRect;
  protected Rectangle _clientRect; // excludes busy up/down buttons

  protected int _BorderWidth;
  protected bool _HideSelection;
  protected bool _MultiSelect;
  protected bool _drawingSuspended;

  /// <summary>
  /// _defaultLineHeight is font height plus twice the default vertical item offset; _lineHeight is
  /// an override that LineHeight uses only when it is larger.
  /// </summary>
  protected int _defaultLineHeight;
  protected int _lineHeight;

  /// <summary>
  /// _defaultIndentSize is the tab size times the measured character width; _indentSize overrides
  /// it only when positive.
  /// </summary>
  protected int _defaultIndentSize;
  protected int _indentSize;

  protected int _tabSize;

  protected int _spaceWidth;
  protected int _charHeight;
  /// <summary>
  /// When the line height is raised above the default, _itemOfs.Height grows by half the extra so
  /// the text stays vertically centred in the taller line.
  /// </summary>
  protected Size _defaultItemOfs;
  protected Size _itemOfs;

  /// <summary>
  /// Width of the gutter to the left of the code: the insertion button plus 4 pixels, plus a
  /// line-number column when HasLineNumbers was set at the time Font was assigned.
  /// </summary>
  protected int _leftMargin;

  /// <summary>
  /// Both rectangles are in host coordinates and already shifted by the scroll position, so
  /// SetInsertButton and SetCurrentLineMarker must rerun after every scroll, resize or font change.
  /// </summary>
  protected Rectangle _insertBtnRect;
  protected Rectangle _curLineMarkerRect;

  /// <summary>
  /// Drives drag scrolling, fling momentum, line snapping and end bounce; it reads and writes the
  /// scroll position through the IAnimatable members at the end of the class.
  /// </summary>
  protected PelteMex.Core.Dragimator _animator;
  /// <summary>
  /// True means ScrollPosition.Y counts pixels; false means it counts whole lines. Every place that
  /// reads the scroll position branches on this.
  /// </summary>
  protected bool _smoothScroll;
  protected bool _dragScroll;
  protected bool _modified;

  /// <summary>
  /// Whether the horizontal and vertical scroll bars are currently enabled; SetClientRects compares
  /// them with what is needed to work out how much client space a bar change gives or takes.
  /// </summary>
  protected bool _isScrollingH;
  protected bool _isScrollingV;
  /// <summary>
  /// Set only around the EnableScroll call; a nested SetClientRects during that call still
  /// recomputes the three rectangles but skips the scroll bar logic.
  /// </summary>
  private   bool _inSetClientRects;

  protected CodeEditPopup _editPopup;

  /// <summary>
  /// _curEditChunk is the parameter chunk under the pointer or being edited, _curEditChunkRect its
  /// rectangle in host coordinates, and _curEditLine the line holding it. They are set together
  /// through SetEditChunk.
  /// </summary>
  protected CodeChunk _curEditChunk;
  protected Rectangle _curEditChunkRect;
  protected CodeLineChunk _curEditLine;
  /// <summary>
  /// True while the host's editor or browser is open; hover handling and mouse-wheel scrolling stop
  /// while it is set.
  /// </summary>
  protected bool _inEdit;
  protected Rectangle _editRect;
  /// <summary>
  /// Index of the line after which new lines are inserted; -1 inserts at the top. DoSelection moves
  /// it to the end of the selection range.
  /// </summary>
  protected int _insertLine;
  protected int _curLine;

  /// <summary>
  /// Mouse state for the current drag: which selection edge is being dragged, or whether the
  /// insertion button is.
  /// </summary>
  protected SelectionEdge _draggingEdge;
  protected bool _draggingInsert;
  /// <summary>
  /// Set when AutoEditParam opens a newly inserted line; while set, OK in the editor moves on to
  /// the next parameter without wrapping, and any other outcome clears it.
  /// </summary>
  protected bool _autoAdvanceParam;

  //
  // Properties
  
  public override IControlHost ControlHost {
   get {
    return _codeWinHost;
   }
   set {
    base.ControlHost = value;
    // Keeps a typed reference to the host; a host that does not implement ICodeWinHost makes this
    // cast throw.
    _codeWinHost = (ICodeWinHost)value;
   }
  }
  public AseCodeGen CodeGen {
   get { return _codeGen; }
  }
  public AseEvaluator Evaluator {
   get { return _evaluator; }
  }
  public bool IsInsertionMarkOn {
   get; set;
  }
  public bool IsCurrentLineMarkerOn {
   get; set;
  }
  public int CurrentLine {
   get {
    return _curLine;
   }
   set {
    // The marker rectangle always moves to the new line, but scrolling and repainting happen only
    // while the marker is shown.
    SetCurrentLineMarker(value);
    if(IsCurrentLineMarkerOn) {
     EnsureVisible(value, false);
     if(!_drawingSuspended) {
      _codeWinHost.Invalidate();
     }
    }
   }
  }

  public override Rectangle BoundingBox {
   get {
    return _boundingBox;
   }
   set {
    _boundingBox = value;
    // Order matters: the insertion and marker rectangles are computed from _clientRect, so
    // SetClientRects must run before them.
    SetClientRects();
    SetInsertButton(_insertLine);
    SetCurrentLineMarker(_curLine);
    _doubleBuffer.Resize(_boundingBox.Size);
   }
  }

  public Color BackColor {
   get; set;
  }
  public Color BackStripeColor {
   get; set;
  }

  /// <summary>
  /// Derives all text metrics from one measured "0". For example, if "0" measures 10 by 18 pixels
  /// with a tab size of 4 and a default item offset of 4, the indent is 40, the default line height
  /// 18 + 8 = 26, and the left margin 24 + (40 + 4) = 68 with line numbers.
  /// </summary>
  public Font Font {
   get {
    return _font;
   }
   set {
    _font = value;
    // _editPopup must already exist here, which is why the constructor calls InitEdit before
    // assigning Font.
    _editPopup.Font = value;
    Size size = TextRenderer.MeasureText(ControlHost.CreateGraphics(), "0", _font, new Size(1000, 1000), TextFormatFlags.NoPrefix|TextFormatFlags.NoPadding);
    _spaceWidth = size.Width;
    _charHeight = size.Height;

    _defaultIndentSize = size.Width * _tabSize;
    _defaultLineHeight = size.Height + _defaultItemOfs.Height*2;

    _leftMargin = InsertButtonWidth + 4;
    // HasLineNumbers is read only here, so toggling it later changes the margin only once Font is
    // assigned again.
    if(HasLineNumbers) _leftMargin += size.Width * 4 + 4;
    
    // Example: a line height override of 30 against a default of 26 gives an offset of 4 + (30 -
    // 26)/2 = 6.
    if(_defaultLineHeight < _lineHeight)
     _itemOfs.Height = _defaultItemOfs.Height + (_lineHeight - _defaultLineHeight)/2;
    else
     _itemOfs.Height = _defaultItemOfs.Height;

    SetEditFont();
    ResizeContents();
  }
  }
  public bool HasLineNumbers {
   get; set;
  }
  public bool HideSelection {
   get {
    return _HideSelection;
   }
   set {
    _HideSelection = value;
   }
  }
  public ItemCollection Items {
   get {
    return _items;
   }
  }
  public int IndentSize {
   get {
    if(_indentSize > 0) return _indentSize;
    return _defaultIndentSize;
   }
   set {
    _indentSize = value;
   }
  }
  public Size ItemOffset { // only for client rect
   get {
    return new Size(
     _clientRect.X + _leftMargin + _itemOfs.Width - _codeWinHost.ScrollPosition.X,
     _clientRect.Y + _itemOfs.Height - ControlHost.ScrollPosition.Y
    );
   }
  }
  
  public int TopItemIndex {
   get {
    int lineHeight = LineHeight;
    int yOfs;
    return GetTopItem(lineHeight, out yOfs);
   }
  }
  /// <summary>
  /// Example: top item 5, client height 100 and line height 26 give 5 + 3 = 8; the 22-pixel
  /// remainder shows part of another line, so 9, which is then clamped to the last index.
  /// </summary>
  public int BottomItemIndex {
   get {
    int lineHeight = LineHeight;
    int yOfs;
    int bottomItemIdx = GetTopItem(lineHeight, out yOfs) + _clientRect.Height/lineHeight;
    if(_clientRect.Height % lineHeight > 0) bottomItemIdx++;
    if(bottomItemIdx >= _items.Count) bottomItemIdx = _items.Count - 1;
    return bottomItemIdx;
   }
  }
  public int LineHeight {
   get {
    if(_lineHeight > _defaultLineHeight) return _lineHeight;
    return _defaultLineHeight;
   }
   set {
    _lineHeight = value;
    if(_defaultLineHeight < _lineHeight)
     _itemOfs.Height = _defaultItemOfs.Height + (_lineHeight - _defaultLineHeight)/2;
    else
     _itemOfs.Height = _defaultItemOfs.Height;
   }
  }
  public bool AutoEditParam {
   get; set;
  }

  public bool Modified {
   get {
    return _modified;
   }
  }
  public bool SimpleMode {
   get; set;
  }

  /// <summary>
  /// The scroll bar range and step differ between pixel and line units, so a change re-runs
  /// SetClientRects.
  /// </summary>
  public bool SmoothScroll {
   get {
    return _smoothScroll;
   }
   set {
    if(_smoothScroll == value) return;
    _smoothScroll = value;
    SetClientRects();
   }
  }
  public override Point ScrollPosition {
   get {
    return ControlHost.ScrollPosition;
   }
   set {
    ControlHost.ScrollPosition = value;
    // The insertion and marker rectangles include the scroll offset, so OnScroll recomputes them
    // and repaints.
    OnScroll();
   }
  }

  public Image Watermark {
   get; set;
  }
  //
  // Constructors
  

  public CodeWin(
   PelteMex.WinControls.IControlHost controlHost,
   AseCodeGen codeGen
  ) : base(controlHost) {
   _codeWinHost = (ICodeWinHost)controlHost;
   _codeGen = codeGen;
   _doubleBuffer = new PelteMex.Core.DoubleBuffer();

   _evaluator = new AseEvaluator();
   _evaluator.SingleLineMode = true; // evaluator only recognizes one line at a time
   _items = new ItemCollection(this);

   // The control starts with no selection.
   _minSelectionIdx = _maxSelectionIdx = -1;

   _animator = new PelteMex.Core.Dragimator(this); // for dragging

   // Must run before Font is assigned below, because the Font setter writes to the popup.
   InitEdit();
   {
    bool dragScroll = true;
    _BorderWidth = 1;
    BackColor = SystemColors.Window;
    // Example: a white window (255,255,255) gives a stripe of (250,250,255). Math.Abs keeps
    // channels below 5 from going negative, so 2 becomes 3.
    BackStripeColor = Color.FromArgb(BackColor.A, Math.Abs(BackColor.R - 5), Math.Abs(BackColor.G - 5), BackColor.B);
    _insertLine = -1;
    _dragScroll = dragScroll;
    _smoothScroll = true;
    _defaultItemOfs = _itemOfs = new Size(4, 4);
    _tabSize = 4;
    HasLineNumbers = true;
    SimpleMode = true;
    AutoEditParam = true;
   }

   _draggingEdge = SelectionEdge.None;
   _draggingInsert = false;

   // Assigning Font computes line height, indent and margin; nothing can be laid out before this.
   Font = new Font("Courier New", 12);

   IsInsertionMarkOn = true;
   IsCurrentLineMarkerOn = false;
  }
  //
  // Methods
  

  public void SetModified() { OnModifiedChanged(true); }

  /// <summary>
  /// Builds a single-line chunk holding the given text in black and lays it out so it has a size.
  /// </summary>
  public void SetTitleCode(string script) {
   _titleCode = new CodeLineChunk(null, null);
   _titleCode.Children.Add(new CodeTextChunk(script, Color.Black, FontStyle.Regular));

   Graphics graphics = ControlHost.CreateGraphics();
   _titleCode.Resize(graphics, new Point(), _font, _spaceWidth);
  }


  /// <summary>
  /// Replaces all lines with the parsed script. A null, empty or unparsable script leaves an empty
  /// list. The new lines are indented from the top, laid out, and measured for the widest line
  /// before the first line is selected and the modified flag is cleared.
  /// </summary>
  public void SetEditCode(string script) {
   List<CodeLineChunk> lineList = null;

   if(script != null && script.Length > 0) {
    AstBlock astBlock = _evaluator.EvaluateScript(script);
    if(astBlock != null) {
     lineList = _codeGen.GenCodeLines(astBlock);
    }
   }

   Items.SetItemList(lineList);
   IndentAll();
   ResizeContents();
   UpdateMaxWidth(true);
   
   DoSelection(0);
   // With no lines DoSelection(0) returns without repainting, so the old content would stay on
   // screen without this call.
   if(lineList == null || lineList.Count <= 0) _codeWinHost.Invalidate();
   OnModifiedChanged(false);
  }

  /// <summary>
  /// Example: ItemOffset plus, for item 3 with indent count 2, an indent of 40 and a line height of
  /// 26, 80 pixels across and 78 down. Out-of-range indexes get the plain ItemOffset.
  /// </summary>
  public Size GetItemOffset(int itemIdx) {
   Size size = ItemOffset;
   if(itemIdx < 0 || itemIdx >= _items.Count) return size;
   CodeLineChunk item = _items[itemIdx];
   size.Width += item.IndentCount * IndentSize;
   size.Height += itemIdx * LineHeight;
   return size;
  }
  /// <summary>
  /// The rectangle starts after the gutter and item offset but does not include the line's indent,
  /// and its top is the line top without the vertical item offset.
  /// </summary>
  public Rectangle GetLineRect(int itemIdx) {
   if(itemIdx < 0 || itemIdx >= _items.Count) return new Rectangle();
   int x = (_clientRect.X + _leftMargin + _itemOfs.Width - _codeWinHost.ScrollPosition.X);
   int y = _clientRect.Y - ControlHost.ScrollPosition.Y;
   int lineHeight = LineHeight;
   y += itemIdx * lineHeight;

   int width = (_clientRect.Width - (_leftMargin + _itemOfs.Width));
   int height = lineHeight;

   return new Rectangle(x,y,width,height);
  }
  /// <summary>
  /// While suspended, SetClientRects returns early and item notifications skip repainting;
  /// EndUpdate recomputes layout and repaints once.
  /// </summary>
  public void BeginUpdate() {
   _drawingSuspended = true;
  }
  public void Clear() {
   // Goes through the owner, so the selection is reset as well.
   _items.Clear();
  }
  public void EndUpdate() {
   _drawingSuspended = false;
   SetClientRects();
   ControlHost.Invalidate(_boundingBox);
  }
  /// <summary>
  /// Re-lays out every line with the current font and character width, so chunk bounding boxes are
  /// valid for hit testing and width calculations.
  /// </summary>
  public void ResizeContents() {
   Graphics graphics = ControlHost.CreateGraphics();
   for(int i=0;i<_items.Count;i++) {
    _items[i].Resize(graphics, new Point(), _font, _spaceWidth);
   }
  }
  /// <summary>
  /// Works in pixel units whatever the scroll mode. Non-smooth example: scroll 3 lines at height 26
  /// gives 78 pixels and top index 3; a 260-pixel client holds 10 lines, so 3..12 are visible.
  /// Index 15 with atTop false gives a new top of 15 - 9 = 6. With atTop, 20 lines and index 15,
  /// the top is clamped to 20 - 10 = 10 so the last page stays full.
  /// </summary>
  public void EnsureVisible(int index, bool atTop) {
   if(index < 0) index = 0;
   else if(index >= _items.Count) index = _items.Count - 1;
   int lineHeight = LineHeight;
   Point topLeft = ControlHost.ScrollPosition;
   if(!_smoothScroll) topLeft.Y *= lineHeight;
   int topItemIdx = topLeft.Y/lineHeight;
   // A partly scrolled-off top line does not count as visible, so the top index rounds up.
   if(topLeft.Y % lineHeight > 0) topItemIdx++;
   int bottomItemIdx = _clientRect.Height / lineHeight;
   if(index >= topItemIdx && index < topItemIdx + bottomItemIdx) return;
   int newTopIndex = index;
   if(atTop) {
    int numLines = bottomItemIdx;
    if(index >= _items.Count - numLines) newTopIndex = _items.Count - numLines;
   }
   else {
    if(index < bottomItemIdx) newTopIndex = 0;
    else newTopIndex = index - (bottomItemIdx - 1);
   }
   topLeft.Y = newTopIndex;
   if(_smoothScroll) topLeft.Y *= lineHeight;
   ScrollPosition = topLeft;
   ControlHost.Invalidate(_boundingBox);
  }
  public CodeLineChunk HitTest(Point point) {
   int itemX, itemY, itemHitX, itemHitY;
   return HitTest(point.X, point.Y, out itemX, out itemY, out itemHitX, out itemHitY);
  }
  public CodeLineChunk HitTest(Point point, out int itemX, out int itemY, out int itemHitX, out int itemHitY) {
   return HitTest(point.X, point.Y, out itemX, out itemY, out itemHitX, out itemHitY);
  }
  public CodeLineChunk HitTest(int x, int y, out int itemX, out int itemY, out int itemHitX, out int itemHitY) {
   int itemIdx = HitTestIndex(x, y, out itemX, out itemY, out itemHitX, out itemHitY);
   if(itemIdx < 0) return null;
   return _items[itemIdx];
  }

  public int HitTestIndex(Point point) {
   int itemX, itemY, itemHitX, itemHitY;
   return HitTestIndex(point.X, point.Y, out itemX, out itemY, out itemHitX, out itemHitY);
  }
  /// <summary>
  /// Maps a host point to a line index, or -1 outside the visible lines. Smooth example: scroll 60,
  /// line height 26 gives top item 2 with 8 pixels of it hidden; a client y of 10 hits (10 + 60)/26
  /// = 2, itemY = 52 - 60 = -8, and itemHitY = 70 % 26 = 18. itemHitX is relative to the client
  /// edge minus the indent, not yet minus the gutter or horizontal scroll.
  /// </summary>
  public int HitTestIndex(int x, int y, out int itemX, out int itemY, out int itemHitX, out int itemHitY) {
   x -= _clientRect.X;
   y -= _clientRect.Y;

   int lineHeight = LineHeight ,yOfs,indent, hitIndex;
   CodeLineChunk item;

   int scrollPosY = ControlHost.ScrollPosition.Y;
   yOfs = scrollPosY;
   int topItemIdx = yOfs;
   int smoothHitYOfs = 0;
   if(_smoothScroll) {
    topItemIdx /= lineHeight;
    smoothHitYOfs = -(yOfs - topItemIdx * lineHeight);
   }
   else {
    // In line mode the scroll position counts lines, so it is converted to pixels here for the hit
    // arithmetic.
    yOfs *= lineHeight;
   }
   if(y < smoothHitYOfs) {
    itemX = itemY = itemHitX = itemHitY = 0;
    return -1;
   }
   // Uses the full client height, so a line cut off at the bottom can still be hit; the index is
   // then clamped to the last line.
   int lastFullItemIdx = topItemIdx + _clientRect.Height / lineHeight;
   if(lastFullItemIdx >= _items.Count) lastFullItemIdx = _items.Count - 1;
   hitIndex = (y + yOfs) / lineHeight;
   if(hitIndex < topItemIdx || hitIndex > lastFullItemIdx) {
    itemX = itemY = itemHitX = itemHitY = 0;
    return -1;
   }
   itemX = _clientRect.X;
   itemY = hitIndex * lineHeight - yOfs;
   itemHitX = x;
   itemHitY = (y + yOfs) % lineHeight;

   item = _items[hitIndex];
   if(item.IndentCount > 0) {
    indent = item.IndentCount * IndentSize;
    itemX += indent;
    itemHitX -= indent;
   }
   return hitIndex;
  }
  /// <summary>
  /// Selects every line with the current index at the end. The insertion mark is not moved, unlike
  /// in DoSelection.
  /// </summary>
  public void SelectAll() {
   if(CheckNoSelection()) return;
   _minSelectionIdx = 0;
   _curSelectionIdx = _maxSelectionIdx = _items.Count - 1;
   _codeWinHost.Invalidate();
  }
  /// <summary>
  /// CheckNoSelection returns true only when there are no lines, so all these key handlers do
  /// nothing on an empty editor.
  /// </summary>
  public void FirstItem() { // key handler
   if(CheckNoSelection()) return;
   int idx = 0;
   DoSelection(idx);
   EnsureVisible(idx, true);
  }
  public void LastItem() { // key handler
   if(CheckNoSelection()) return;
   int idx = _items.Count - 1;
   DoSelection(idx);
   EnsureVisible(idx, true);
  }
  /// <summary>
  /// At the last line this does nothing, so the selection does not wrap.
  /// </summary>
  public void NextItem() { //DoArrowDown
   if(CheckNoSelection()) return;
   int idx = _curSelectionIdx;
   if(idx < _items.Count - 1) {
    idx++;
    DoSelection(idx);
    EnsureVisible(idx, false);
   }
  }
  public void PrevItem() { //DoArrowUp
   if(CheckNoSelection()) return;
   int idx = _curSelectionIdx;
   if(idx > 0) {
    idx--;
    DoSelection(idx);
    EnsureVisible(idx, true);
   }
  }
  /// <summary>
  /// The first press moves to the last line of the visible page; only when already there does the
  /// selection jump by a page less one line. Example: 10 visible lines with the selection at 5
  /// gives 14, clamped to the last line.
  /// </summary>
  public void NextPage() {
   if(CheckNoSelection()) return;
   if(BottomPage()) return;
   int selIdx = _curSelectionIdx;
   int lineHeight = LineHeight, yOfs, topItem;
   topItem = GetTopItem(lineHeight, out yOfs);
   int numPageLines = _clientRect.Height/lineHeight;
   int newIdx = selIdx + (numPageLines - 1);
   if(newIdx >= _items.Count) newIdx = _items.Count - 1;
   DoSelection(newIdx);
   EnsureVisible(newIdx, false);
  }
  public void PrevPage() {
   if(CheckNoSelection()) return;
   if(TopPage()) return;
   int selIdx = _curSelectionIdx;
   int lineHeight = LineHeight, yOfs, topItem;
   topItem = GetTopItem(lineHeight, out yOfs);
   int numPageLines = _clientRect.Height/lineHeight;
   int newIdx = selIdx - (numPageLines - 1);
   if(newIdx < 0) newIdx = 0;
   DoSelection(newIdx);
   EnsureVisible(newIdx, true);
  }
  /// <summary>
  /// Returns true when it moved the selection, which lets PrevPage stop at the top of the page
  /// first. It scrolls only when the top line is partly hidden.
  /// </summary>
  public bool TopPage() {
   if(CheckNoSelection()) return false;
   int selIdx = _curSelectionIdx;
   int lineHeight = LineHeight, yOfs, topItem;
   topItem = GetTopItem(lineHeight, out yOfs);
   if(selIdx != topItem) {
    DoSelection(topItem);
    if(yOfs != 0) EnsureVisible(topItem, true);
    return true;
   }
   return false;
  }
  /// <summary>
  /// yOfs is zero or negative, so subtracting it counts the partly hidden top line. Example: height
  /// 260, yOfs -8, line height 26 gives 268/26 = 10, so the new index is top + 9.
  /// </summary>
  public bool BottomPage() {
   if(CheckNoSelection()) return false;
   int selIdx = _curSelectionIdx;
   int lineHeight = LineHeight, yOfs, topItem;
   topItem = GetTopItem(lineHeight, out yOfs);
   int numPageLines = (_clientRect.Height - yOfs)/lineHeight;
   int newIdx = topItem + (numPageLines - 1);
   if(newIdx > _items.Count - 1) newIdx = _items.Count - 1;
   if(selIdx != newIdx) {
    DoSelection(newIdx);
    return true;
   }
   return false;
  }
  public void SelectLine(int lineIndex) {
   // Single ignores modifier keys, so the selection collapses to this one line.
   DoSelection(lineIndex, SelectionType.Single, true);
  }

  public override bool OnFocus(
   bool bFocus
  ) {
   // Selection background colour depends on focus, so gaining or losing focus repaints.
   this._codeWinHost.Invalidate();
   return true;
  }
  public override void OnDraw(
   Graphics g,
   int scale
  ) {
   // Background and lines are drawn into the off-screen buffer and then copied at the control's
   // offset; when BeginPaint yields no surface, nothing is drawn.
   Graphics g2 = _doubleBuffer.BeginPaint(g); if(g2 == null) return;
   DoDrawBackground(g2);
   DoDrawItems(g2);
   _doubleBuffer.EndPaint(g, _ofsX, _ofsY);
  }
  public override void OnKeyDown(
   KeyEventArgs e
  ) {
   // Ctrl+Up and Ctrl+Down move the selected lines; plain arrows move the selection.
   if(e.KeyCode == Keys.Up) {
    if(e.Control) this.MoveUp();
    else this.PrevItem();
   }
   else if(e.KeyCode == Keys.Down) {
    if(e.Control) this.MoveDown();
    else this.NextItem();
   }
   else if(e.KeyCode == Keys.Prior) {
    this.PrevPage();
   }
   else if(e.KeyCode == Keys.Next) {
    this.NextPage();
   }
   else if(e.KeyCode == Keys.Home) {
    if(e.Control) this.FirstItem();
    else this.TopPage();
   }
   else if(e.KeyCode == Keys.End) {
    if(e.Control) this.LastItem();
    else this.BottomPage();
   }
   else if(e.KeyCode == Keys.Return) {
    EditLine();
   }
   else if(e.KeyCode == Keys.Insert) {
    // Shift+Insert pastes, Ctrl+Insert copies, and plain Insert adds a new assignment line.
    if(e.Shift) PasteFromClipboard();
    else if(e.Control) CopyToClipboard();
    else InsertLine();
   }
   else if(e.KeyCode == Keys.Delete) {
    if(e.KeyCode == Keys.Delete && e.Shift) CutToClipboard();
    else DeleteLine();
   }
   else if(e.KeyCode == Keys.A && e.Control) SelectAll();
   else if(e.KeyCode == Keys.C && e.Control) CopyToClipboard();
   else if(e.KeyCode == Keys.V && e.Control) PasteFromClipboard();
   else if(e.KeyCode == Keys.X && e.Control) CutToClipboard();
   else if(e.KeyCode == Keys.F8) CommentSelection(!e.Control);
  }
  public override void OnKeyPress(
   KeyPressEventArgs e
  ) {
   // Typing a quote or an equals sign inserts a comment line or an assignment line after the
   // insertion mark, without needing an edit box.
   if(e.KeyChar == '\'') { // comment
    InsertLine(_codeGen._commentCode, PelteMex.AseActionCommon.ActionFlags.Builtin);
    UpdateMaxWidth(false);
   }
   else if(e.KeyChar == '=') { // assignment
    InsertLine(_codeGen._varCode, PelteMex.AseActionCommon.ActionFlags.Builtin);
    UpdateMaxWidth(false);
   }
  }
  public override void OnMouseDown(
   MouseEventArgs e
  ) {
   // A right click inside the current range keeps the range, so the context menu raised on
   // mouse-up acts on all selected lines; a click outside selects that line.
   if(e.Button == MouseButtons.Right) {
    int index = HitTestIndex(e.Location);
    if(index >= 0) {
     if(index < _minSelectionIdx || index > _maxSelectionIdx)
      DoSelection(index);
    }
    return;
   }

   // Checks run in priority order: the insertion button, then a selection edge, then the code
   // area, which starts drag scrolling or selects directly.
   SelectionEdge hitEdge = SelectionHitTest(e.X, e.Y);

   if(_insertBtnRect.Contains(e.Location) && IsInsertionMarkOn) {
    _draggingInsert = true;
    ControlHost.Capture = true;
   }
   else if(hitEdge != SelectionEdge.None) {
    _draggingEdge = hitEdge;
    if(_draggingEdge == SelectionEdge.Top) _curSelectionIdx = _minSelectionIdx;
    else _curSelectionIdx = _maxSelectionIdx;
    ControlHost.Capture = true;
   }
   else {
    if(_clientRect.Contains(e.Location)) {
     if(_dragScroll) {
      // The current scroll bar state tells the animator which axes may move; mouse capture is
      // taken only if the drag actually starts.
      if(_animator.DragStart(e.Location, _isScrollingH, _isScrollingV))
       ControlHost.Capture = true;
     }
     else {
      DoSelection(e.Location);
     }
    }
   }
  }
  public override void OnMouseMove(
   MouseEventArgs e
  ) {
   // Dragging the insertion button moves the mark to the hovered line. Above the client area it
   // goes to the line before the top item, which at the very top is -1, meaning insert before the
   // first line.
   if(_draggingInsert) { // hit test - is a valid code line?
    int newIdx = HitTestIndex(e.Location);
    int oldIdx = _insertLine;
    if(newIdx >= 0) oldIdx = newIdx;
    else if(e.Y < _clientRect.Y) { // in dead zone on top code win
     int yOfs;
     int topItem = GetTopItem(LineHeight, out yOfs);
     oldIdx = topItem - 1;
    }
    if(oldIdx != _insertLine) {
     SetInsertButton(oldIdx);
     ControlHost.Invalidate(_boundingBox);
    }
   }
   else if(_draggingEdge != SelectionEdge.None) {
    int curIndex = HitTestIndex(e.Location);
    // Edge dragging always extends from the end chosen in OnMouseDown; a miss gives -1, which
    // DoSelection ignores.
    DoSelection(curIndex, SelectionType.Multi, false);
   }
   else if(_dragScroll && _animator != null && _animator.HasStatus(PelteMex.Core.AnimStatus.Animating)) {
    _animator.DragPos(e.Location);
   }
   else {
    // While the host's picker or list edits a parameter, moves leave it in place: on Windows the open
    // drop-down's message filter eats them, Mono passes them on.
    if(_inEdit) return;
    // The split cursor shows the selection edges can be dragged.
    if(SelectionHitTest(e.X, e.Y) == SelectionEdge.None) _codeWinHost.Cursor = Cursors.Default;
    else _codeWinHost.Cursor = Cursors.HSplit;

    // Within HoverSensitivity pixels of the current parameter the popup stays up, so the pointer
    // can move onto the popup without closing it.
    if(_editPopup.Visible) {
     Rectangle bounds = _curEditChunkRect;
     bounds.Inflate(HoverSensitivity, HoverSensitivity);
     if(bounds.Contains(e.Location)) return;
    }

    CodeChunk curChunk = null;
    CodeLineChunk item;
    // Turns the x from HitTest, which is relative to the client edge minus the indent, into
    // line-local chunk coordinates by removing the gutter and item offset and adding the
    // horizontal scroll.
    int itemOfsX = _leftMargin + _itemOfs.Width - _codeWinHost.ScrollPosition.X;
    int itemX, itemY, itemHitX, itemHitY;

    item = HitTest(e.Location, out itemX, out itemY, out itemHitX, out itemHitY);
    // Only parameter chunks are hit, so text and keywords never open the popup.
    if(item != null) curChunk = item.HitTest(new Point(itemHitX - itemOfsX, itemHitY - _itemOfs.Height), typeof(CodeParamChunk));

    // The popup changes only when the hovered parameter changes. The point passed to Show is the
    // line's text origin, shifted by the control's offset within the host.
    if(curChunk != _curEditChunk) {
     if(_curEditChunk != null) _editPopup.Hide();
     SetEditChunk(item, curChunk);
     if(_curEditChunk != null) {
      switch(_curEditChunk.Choice) {
       default:
        _editPopup.Show(curChunk, new Point(_clientRect.X+itemX+itemOfsX+_ofsX, _clientRect.Y+itemY+_itemOfs.Height+_ofsY), SimpleMode);
        break;
      }
     }
    }
   }
  }
  public override void OnMouseUp(
   MouseEventArgs e
  ) {
   // Each mouse-up ends only the drag kind that OnMouseDown started and releases capture.
   if(_draggingInsert) {
    _draggingInsert = false;
    ControlHost.Capture = false;
   }
   else if(_draggingEdge != SelectionEdge.None) {
    _draggingEdge = SelectionEdge.None;
    ControlHost.Capture = false;
   }
   else if(e.Button == MouseButtons.Right) {
    int index = HitTestIndex(e.Location);
    // The context menu is raised only over a line inside the selection, with the whole range.
    if(ContextMenu != null && index >= 0 && index >= _minSelectionIdx && index <= _maxSelectionIdx)
     ContextMenu(_minSelectionIdx, _maxSelectionIdx, e.Location);
   }
   else if(_dragScroll && _animator != null && _animator.HasStatus(PelteMex.Core.AnimStatus.Animating)) {
    ControlHost.Capture = false;
    // A drag with pressure hands over to a momentum animation; if that does not start,
    // AnimatableDone is called directly so the view still snaps to a line. A drag without pressure
    // counts as a click and selects the line under the pointer.
    if(_animator.HasStatus(PelteMex.Core.AnimStatus.Pressure)) {
     if(!_animator.DragAnimate()) AnimatableDone(PelteMex.Core.AnimResult.Completed, null);
    }
    else {
     _animator.Stop();
     DoSelection(e.Location);
    }
   }
  }
  public override void OnMouseDoubleClick(MouseEventArgs e) {
   // Scrolling stops first so the line does not move under the editor that opens.
   StopAnimator();
   EditLine();

  }
  public override void OnMouseWheel(MouseEventArgs e) {
   if(_inEdit) return;
   int numLines = SystemInformation.MouseWheelScrollLines;
   // Example: one notch (delta 120) with 3 lines per notch gives 3, or 78 pixels at line height 26
   // when smooth scrolling; scrolling up gives a positive delta, which lowers the scroll position.
   int delta = e.Delta * numLines / 120;
   if(_smoothScroll) delta *= LineHeight;
   Point scrollPos = ScrollPosition;
   scrollPos.Y -= delta;
   ScrollPosition = scrollPos;
  }
  /// <summary>
  /// Returns which selection edge, if any, lies within 3 pixels of the given point; the gutter
  /// never counts. Line-mode example: scroll 2 lines, height 26 and selection 4..6 give topY = 52
  /// and bottomY = 130, so y from 49 to 55 hits Top. Top is tested first and wins when the two
  /// bands overlap.
  /// </summary>
  protected SelectionEdge SelectionHitTest(int x, int y) {
   if(_minSelectionIdx < 0 || _maxSelectionIdx < 0) return SelectionEdge.None;
   x -= _clientRect.X;
   y -= _clientRect.Y;

   if(x < _leftMargin) return SelectionEdge.None;

   int lineHeight = LineHeight;

   int scrollPosY = ControlHost.ScrollPosition.Y;
   int yOfs = scrollPosY;
   int topItemIdx = yOfs;
   int smoothHitYOfs = 0;
   if(_smoothScroll) {
    topItemIdx /= lineHeight;
    smoothHitYOfs = -(yOfs - topItemIdx * lineHeight);
   }
   else {
    yOfs *= lineHeight;
   }
   if(y < smoothHitYOfs) {
    return SelectionEdge.None;
   }
   int topY = (_minSelectionIdx - topItemIdx) * lineHeight - smoothHitYOfs;
   int bottomY = (_maxSelectionIdx + 1 - topItemIdx) * lineHeight - smoothHitYOfs;

   const int s = 3;

   if(y >= topY - s && y <= topY + s) return SelectionEdge.Top;
   if(y >= bottomY - s && y <= bottomY + s) return SelectionEdge.Bottom;

   return SelectionEdge.None;
  }

  /// <summary>
  /// With recalc false the cached widest width is reused, which is enough after an insertion
  /// because Items.Insert does not shrink it; after deletes or edits it must be rescanned.
  /// </summary>
  protected void UpdateMaxWidth(bool recalc) {
   if(recalc) _items.UpdateMaxWidth();
   SetClientRects();
  }
  /// <summary>
  /// Returns true only when there are no lines at all, not when nothing is selected.
  /// </summary>
  protected bool CheckNoSelection() {
   if(_items.Count > 0) return false;
   return true;
  }
  /// <summary>
  /// Only an active drag-scroll animation is stopped, and mouse capture is released with it.
  /// </summary>
  protected void StopAnimator() {
   if(_dragScroll && _animator != null && _animator.HasStatus(PelteMex.Core.AnimStatus.Animating)) {
    ControlHost.Capture = false;
    _animator.Stop();
   }
  }
  protected void OnScroll() {
   SetInsertButton(_insertLine);
   SetCurrentLineMarker(_curLine);
   ControlHost.Invalidate();
  }
  /// <summary>
  /// Smooth example: scroll 60 with line height 26 gives top item 2 and yOfs -8, the part of that
  /// line hidden above the client area. In line mode the scroll position already is the top index
  /// and yOfs is 0.
  /// </summary>
  protected int GetTopItem(int lineHeight, out int yOfs) {
   int scrollPosY = ControlHost.ScrollPosition.Y;
   int topItemIdx = scrollPosY;
   if(_smoothScroll) {
    topItemIdx /= lineHeight;
    yOfs = -(scrollPosY - topItemIdx * lineHeight);
   }
   else {
    yOfs = 0;
   }
   return topItemIdx;
  }
  /// <summary>
  /// The out values are zero on a miss, so a click on no line neither selects nor scrolls. A line
  /// cut off at the top is scrolled to the top, and one cut off at the bottom is scrolled up just
  /// enough.
  /// </summary>
  protected void DoSelection(Point p) {
   int itemX, itemY, itemHitX, itemHitY;
   int index = HitTestIndex(p.X, p.Y, out itemX, out itemY, out itemHitX, out itemHitY);
   DoSelection(index, SelectionType.Default, true);
   if(itemY < 0) {
    EnsureVisible(index, true);
    return;
   }
   if(itemY + LineHeight > _clientRect.Height) EnsureVisible(index, false);
  }
  protected void DoSelection(int itemIdx) {
   DoSelection(itemIdx, SelectionType.Default, false);
  
  }

  /// <summary>
  /// Central selection update. Default extends when Ctrl or Shift is held, Single never extends and
  /// Multi always does. Outside an existing range the near end grows to the index. Inside a
  /// multi-line range, edge clicks shrink from the end clicked, or move the end nearer the click:
  /// for 2..10 the midpoint is 6, so 4 gives 4..10 and 7 gives 2..7. Without edge selection, the
  /// end the current index sits on moves.
  /// </summary>
  protected void DoSelection(int itemIdx, SelectionType selType, bool edgeSelection) {
   if(itemIdx < 0 || itemIdx > _items.Count - 1) return;

   bool multiSelect = false;
   if(selType == SelectionType.Default) {
    if((Control.ModifierKeys & Keys.Control) != 0 || (Control.ModifierKeys & Keys.Shift) != 0) multiSelect = true;
   }
   else if(selType == SelectionType.Multi) {
    multiSelect = true;
   }

   int prevMinSel = _minSelectionIdx;
   int prevMaxSel = _maxSelectionIdx;

   // With no previous range, or without extending, the selection collapses to the single index.
   if(!multiSelect || _minSelectionIdx < 0 || _maxSelectionIdx < 0) {
    _minSelectionIdx = _maxSelectionIdx = itemIdx;
   }
   else if(itemIdx < _minSelectionIdx) {
    _minSelectionIdx = itemIdx;
   }
   else if(itemIdx > _maxSelectionIdx) {
    _maxSelectionIdx = itemIdx;
   }
   else if(_minSelectionIdx != _maxSelectionIdx) {
    if(edgeSelection) {
     if(itemIdx == _minSelectionIdx) ++_minSelectionIdx;
     else if(itemIdx == _maxSelectionIdx) --_maxSelectionIdx;
     else {
      int rangeHalf;

      rangeHalf = _minSelectionIdx + (_maxSelectionIdx - _minSelectionIdx)/2;
      if(itemIdx < rangeHalf)
       _minSelectionIdx = itemIdx;
      else
       _maxSelectionIdx = itemIdx;
     }
    }
    else {
     if(_curSelectionIdx == _minSelectionIdx)
      _minSelectionIdx = itemIdx;
     else
      _maxSelectionIdx = itemIdx;
    }
   }
   _curSelectionIdx = itemIdx;
   if(prevMinSel != _minSelectionIdx || prevMaxSel != _maxSelectionIdx) {
    // The insertion mark follows the end of the range, and repainting happens only when the range
    // changed.
    SetInsertButton(_maxSelectionIdx);
    if(!_drawingSuspended)
     _codeWinHost.Invalidate();
   }
  }
  protected void OnModifiedChanged(bool modified) {
   if(_modified == modified) return;
   _modified = modified;
   if(ModifiedChanged != null) ModifiedChanged(_modified);
  }
  //
  // Methods (internal)
  

  protected internal void ClearItems() {
   _items.InternalClear();
   _minSelectionIdx = _maxSelectionIdx = -1;
  }
  /// <summary>
  /// Scroll bars are recomputed for every addition, but the whole box repaints only when the added
  /// line is on screen.
  /// </summary>
  protected internal void OnItemAdded(CodeLineChunk item, int index) {
   SetClientRects();
   if(!_drawingSuspended && IsItemVisible(item))
    ControlHost.Invalidate(_boundingBox);
  }
  protected internal void OnItemRemoved(CodeLineChunk item, int index) {
   SetClientRects();
   if(!_drawingSuspended && IsItemVisible(item))
    ControlHost.Invalidate(_boundingBox);
  }
  protected internal void RedrawItem(CodeLineChunk item) {
   if(_drawingSuspended) return;
   if(!IsItemVisible(item)) return;

      ControlHost.Invalidate(_boundingBox);
  }
  /// <summary>
  /// Counts one extra line when the top line is partly hidden, because a further line then shows at
  /// the bottom.
  /// </summary>
  protected internal bool IsItemVisible(CodeLineChunk item) {
   if(item == null) return false;
   int itemIdx = _items.IndexOf(item);
   if(itemIdx < 0) return false;

   int lineHeight = LineHeight;
   int yOfs, topItem;
   int bottomItem = _clientRect.Height/lineHeight;
   topItem = GetTopItem(lineHeight, out yOfs);
   if(yOfs != 0) bottomItem++;
   if(itemIdx >= topItem && itemIdx < topItem + bottomItem) return true;
   return false;
  }
  //
  // Methods (protected)
  

  protected void SetClientRects() {
   if(_drawingSuspended) return;
   if(_boundingBox.IsEmpty) return;

   int lineHeight = LineHeight;
   int numItems = _items.Count;
   int headFootHeight = lineHeight/2;

   _topRect = _boundingBox;
   _topRect.Height = headFootHeight;

   _bottomRect = new Rectangle(
    _boundingBox.X,
    _boundingBox.Bottom - headFootHeight,
    _boundingBox.Width,
    headFootHeight
   );

   _clientRect = new Rectangle(
    _boundingBox.X,
    _topRect.Bottom,
    _boundingBox.Width,
    _bottomRect.Top - _topRect.Bottom
   );

   // to avoid recursive calls
   if(_inSetClientRects) return;

   // use for checking visibility of scroll bars

   Size scrollSize = _codeWinHost.ScrollSize;
   int clientWidth = _clientRect.Width;
   int clientHeight = _clientRect.Height;

   int itemMaxWidth = _items.MaxWidth;

   int maxWidth = itemMaxWidth + _leftMargin;

   // Example: 12 lines at 26 pixels need 312 pixels, more than 274, so a vertical bar is needed.
   bool needsVScroll = numItems * lineHeight > clientHeight ? true : false;
   if(needsVScroll != _isScrollingV) {
    // When the needed state differs from the current one, a bar that is going away gives its width
    // back and one that appears takes it.
    if(_isScrollingV) clientWidth += scrollSize.Width;
    else clientWidth -= scrollSize.Width;
   }

   bool needsHScroll = maxWidth > clientWidth ? true : false;
   if(needsHScroll != _isScrollingH) {
    if(_isScrollingH) clientHeight += scrollSize.Height;
     else clientHeight -= scrollSize.Height;
   }

   // The second pass catches a horizontal bar that shrank the height enough to need a vertical
   // bar, and the reverse.
   if(!needsVScroll && numItems * lineHeight > clientHeight) {
    needsVScroll = true;
    clientWidth -= scrollSize.Width;
   }
   if(!needsHScroll && maxWidth > clientWidth) {
    needsHScroll = true;
    clientHeight -= scrollSize.Height;
   }

   if(needsVScroll) {
    // In pixel mode the range is the total height with a one-line step and a page of the client
    // height; in line mode it is the line count with a one-line step and a page of the lines that
    // fit.
    if(_smoothScroll) ControlHost.SetVScroll(ControlHost.ScrollPosition.Y, 0, numItems * lineHeight - 1, lineHeight, clientHeight);
    else ControlHost.SetVScroll(ControlHost.ScrollPosition.Y, 0, numItems - 1, 1, clientHeight/lineHeight);
   }
   if(needsHScroll) {
    // The horizontal bar is always in pixels, and its page excludes the gutter.
    ControlHost.SetHScroll(ControlHost.ScrollPosition.X, 0, _items.MaxWidth - 1, 5, clientWidth - _leftMargin);
   }

   // EnableScroll is called only on a change, guarded by _inSetClientRects because it can call
   // back into this method.
   if(needsHScroll != _isScrollingH || needsVScroll != _isScrollingV) {
    _isScrollingH = needsHScroll;
    _isScrollingV = needsVScroll;
    if(!_inSetClientRects) {
     _inSetClientRects = true;
     ControlHost.EnableScroll(_isScrollingH, _isScrollingV);
     _inSetClientRects = false;
    }
   }
  }
  /// <summary>
  /// Paints everything behind the code text: hatched header and footer, client fill, alternating
  /// stripes, gutter separator, line numbers, insertion arrow, current-line marker and an optional
  /// watermark.
  /// </summary>
  protected void DoDrawBackground(Graphics g) {
    System.Drawing.Drawing2D.HatchBrush hb = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, SystemColors.ControlLightLight, SystemColors.ControlDark);
    g.FillRectangle(hb, _topRect);
    g.FillRectangle(hb, _bottomRect);
    hb.Dispose();

    Rectangle bgRect = _clientRect; bgRect.Inflate(1, 1);
    using(Brush bgBrush = new SolidBrush(BackColor)) g.FillRectangle(bgBrush, bgRect);
    int yOfs, topItemIdx, i=0;
    int lineHeight = LineHeight;
    if(BackStripeColor != BackColor) {
      int yOffset = 0, lineOffset = 0;
      {
       int scrollPosY = ControlHost.ScrollPosition.Y;
       yOfs = scrollPosY;
       if(!_smoothScroll) {
        yOfs *= lineHeight;
       }
       topItemIdx = yOfs;
       topItemIdx /= lineHeight;
       yOffset = -(yOfs - topItemIdx * lineHeight);
      }
      lineOffset = topItemIdx;
      Brush brush = new SolidBrush(BackStripeColor);
      Rectangle lineRect = _clientRect;
      lineRect.Y += yOffset;
      lineRect.Height = lineHeight;
      // Starting one line lower when the top index is odd puts stripes on even line indexes, so
      // they stay attached to the same lines as the view scrolls.
      if(lineOffset % 2 > 0) lineRect.Y += lineHeight;
      while(lineRect.Y < _clientRect.Bottom) {

       int y = lineRect.Y, h = lineRect.Height;
       // Trims the stripe where it sticks out above or below the filled background.
       if(y < bgRect.Y) {
        y = bgRect.Y; h -= bgRect.Y - lineRect.Y;
       }
       else if(y + h > bgRect.Bottom) {
        h -= (y + h) - bgRect.Bottom;
       }
       g.FillRectangle(brush, lineRect.X, y, lineRect.Width, h);
       lineRect.Y += lineHeight*2;
      }
      brush.Dispose();
     }
    // The separator is drawn 2 pixels left of where code text starts.
    using(Pen linePen = new Pen(LineNumberColor)) g.DrawLine(linePen, _clientRect.X + _leftMargin - 2, _clientRect.Y, _clientRect.X + _leftMargin - 2, _clientRect.Bottom);
    if(HasLineNumbers) {
     // get line number offset
     topItemIdx = GetTopItem(lineHeight, out yOfs);
     // Numbers are one-based, right-aligned in the gutter and shifted by the same offsets as the
     // code text so they line up with it.
     Rectangle lnRect = new Rectangle(_clientRect.X, _clientRect.Y + yOfs + _itemOfs.Height, _leftMargin - 4, lineHeight);
     for(i=topItemIdx;i<_items.Count;i++) {
      TextRenderer.DrawText(g, (i+1).ToString(), _font, lnRect, LineNumberColor, TextFormatFlags.NoPrefix|TextFormatFlags.Right|TextFormatFlags.NoPadding);
      lnRect.Y += lineHeight;
     }
    }
    if(IsInsertionMarkOn) {
     // Draws a right-pointing pentagon plus a line across the view. Example: a rectangle from x 4
     // to 24 at line height 26 gives a base of 13 and a body ending at x 11. Because the rectangle
     // begins half a line down, midY falls on the boundary below the insertion line, where new
     // lines will appear.
     int baseSz = lineHeight/2;
     int triSz = _insertBtnRect.Right - baseSz;
     int midY = _insertBtnRect.Y + baseSz;
     if(_items.Count > 0) {
      Point[] points = new Point[6]{
       new Point(_insertBtnRect.X, _insertBtnRect.Y),
       new Point(triSz, _insertBtnRect.Y),
       new Point(_insertBtnRect.Right, midY),
       new Point(triSz, _insertBtnRect.Bottom),
       new Point(_insertBtnRect.X, _insertBtnRect.Bottom),
       new Point(_insertBtnRect.X, _insertBtnRect.Y),
      };
      Pen pen = Pens.Black;
      g.FillPolygon(Brushes.LightGray, points);
      g.DrawPolygon(pen, points);
      g.DrawLine(pen, _insertBtnRect.Right, midY, _clientRect.Right, midY);
     }
    }
    // The marker rectangle starts at the line top, so this arrow points at the middle of the
    // current line.
    if(IsCurrentLineMarkerOn) {
     int baseSz = lineHeight/2;
     int triSz = _curLineMarkerRect.Right - baseSz;
     int midY = _curLineMarkerRect.Y + baseSz;
     if(_items.Count > 0) {
      Point[] points = new Point[6]{
       new Point(_curLineMarkerRect.X, _curLineMarkerRect.Y),
       new Point(triSz, _curLineMarkerRect.Y),
       new Point(_curLineMarkerRect.Right, midY),
       new Point(triSz, _curLineMarkerRect.Bottom),
       new Point(_curLineMarkerRect.X, _curLineMarkerRect.Bottom),
       new Point(_curLineMarkerRect.X, _curLineMarkerRect.Y),
      };
      using(System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
       _curLineMarkerRect, Color.LightGreen, Color.DarkGreen, System.Drawing.Drawing2D.LinearGradientMode.Vertical
      )) {
       g.FillPolygon(brush, points);
       g.DrawPolygon(Pens.DarkGreen, points);
      }
     }
    }
    if(Watermark != null) {
     // Identity matrix except for 0.3 on alpha, so the watermark keeps its colours at 30% opacity
     // in the bottom-right corner, 10 pixels in from the edges.
     float[][] matrix = new float[][]{
       new float[]{ 1,0,0,0,0 },
       new float[]{ 0,1,0,0,0 },
       new float[]{ 0,0,1,0,0 },
       new float[]{ 0,0,0,.3f,0 },
       new float[]{ 0,0,0,0,1 },
      };

     ColorMatrix cm = new ColorMatrix(matrix);
     ImageAttributes ia = new ImageAttributes();
     ia.SetColorMatrix(cm);

     int wx = Watermark.Width, hy = Watermark.Height;
     Rectangle wmRect = new Rectangle(
      _clientRect.Right - (wx + 10), _clientRect.Bottom - (hy + 10), wx, hy
     );

     g.DrawImage(Watermark, wmRect, 0, 0, wx, hy, GraphicsUnit.Pixel, ia);
     ia.Dispose();
    }
  }
  /// <summary>
  /// Draws the visible lines from the top item down. GDI+ and the double buffer's own clipping are
  /// both limited to the code area right of the gutter, so text scrolled left never paints over
  /// line numbers.
  /// </summary>
  protected void DoDrawItems(Graphics g) {
    int lineHeight = LineHeight;
    int yOfs, topItemIdx, i=0;
    topItemIdx = GetTopItem(lineHeight, out yOfs);
    int indStart = _leftMargin;

    Region oldClip = g.Clip;
    Rectangle clipRect = new Rectangle(_clientRect.X + _leftMargin, _clientRect.Y, _clientRect.Width - _leftMargin, _clientRect.Height);
    g.IntersectClip(clipRect);
    _doubleBuffer.GdiSetClipping(clipRect);
    int xOfs = _codeWinHost.ScrollPosition.X;

    Rectangle lineRect = new Rectangle(_clientRect.X + indStart, _clientRect.Y + yOfs, _clientRect.Width - indStart, lineHeight);
    int focusYOfs = 0;
    Color selectColor = _codeWinHost.Focused ? SelectBgFocusColor : SelectBgUnfocusColor;
    SolidBrush selectBrush = new SolidBrush(selectColor);
    Pen selectPen = new Pen(SelectFgColor);
    for(i=topItemIdx;i<_items.Count;i++) {
     CodeLineChunk item = _items[i];
     Rectangle selectRect = lineRect;
     if(i >= _minSelectionIdx && i <= _maxSelectionIdx) {
      int y = selectRect.Y, h = selectRect.Height - 1;
      // Every selected line but the last draws its outline one pixel taller, so adjacent outlines
      // share a row and the range looks like one box.
      if(i < _maxSelectionIdx) h++;
      if(selectColor != Color.Transparent) g.FillRectangle(selectBrush, selectRect);
      if(SelectFgColor != Color.Transparent) g.DrawRectangle(selectPen, selectRect.X, y, selectRect.Width - 1, h);
     }
     selectRect.X += focusYOfs;
     selectRect.Width -= focusYOfs;
     if(item.IndentCount > 0) {
      int indent = item.IndentCount * IndentSize;
      selectRect.X += indent;
      selectRect.Width -= indent;
     }
     // Text starts after the indent and item offset and moves left by the horizontal scroll
     // position.
     item.Draw(g, new Point(selectRect.X + _itemOfs.Width - xOfs, selectRect.Y + _itemOfs.Height), _font, true);
     lineRect.Y += lineHeight;
     // Stops after the first line that starts below the client area.
     if(lineRect.Y > _clientRect.Bottom) break;
    }
    selectBrush.Dispose();
    selectPen.Dispose();
    g.Clip = oldClip;
    oldClip.Dispose();
    _doubleBuffer.GdiClearClipping();
  }
  /// <summary>
  /// Draws a callout only while editing: a white box with an "Enter Expression:" title bar above
  /// it, joined to the edited chunk by two shaded faces drawn from the chunk's corners.
  /// </summary>
  protected void DoDrawEdit(Graphics g) {
   if(!_inEdit) return;
   Rectangle editRect = _curEditChunkRect;

   g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
   Pen blackPen1 = new Pen(Color.Black, 1f);

   g.FillRectangle(SystemBrushes.Window, _editRect);
   g.DrawRectangle(blackPen1, _editRect);

   g.FillPolygon(
    Brushes.LightYellow,
    new Point[] {
     new Point(editRect.X, editRect.Y),
     new Point(editRect.Right, editRect.Y),
     new Point(_editRect.Right, _editRect.Y),
     new Point(_editRect.X, _editRect.Y),
     new Point(editRect.X, editRect.Y),
    }
   );

   g.FillPolygon(
    new SolidBrush(Color.FromArgb(228, 228, 194)),
    new Point[] {
     new Point(editRect.X, editRect.Y),
     new Point(_editRect.X, _editRect.Y),
     new Point(_editRect.X, _editRect.Bottom),
     new Point(editRect.X, editRect.Bottom),
     new Point(editRect.X, editRect.Y),
    }
   );

   g.DrawLine(blackPen1, editRect.X, editRect.Y, editRect.Right, editRect.Y);
   g.DrawLine(blackPen1, editRect.X, editRect.Y, editRect.X, editRect.Bottom);
   g.DrawLine(blackPen1, editRect.X, editRect.Y, _editRect.X, _editRect.Y);
   g.DrawLine(blackPen1, editRect.Right, editRect.Y, _editRect.Right, _editRect.Y);
   g.DrawLine(blackPen1, editRect.X, editRect.Bottom, _editRect.X, _editRect.Bottom);

   Rectangle titleRect = new Rectangle(_editRect.X, _editRect.Y - 20, _editRect.Width, 20);
   g.FillRectangle(new SolidBrush(Color.FromArgb(193, 213, 240)), titleRect);
   g.DrawRectangle(blackPen1, titleRect);
   g.DrawString("Enter Expression:", SystemFonts.MenuFont, Brushes.Black, titleRect);

   g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
  }
  //
  // Properties (PelteMex.Core.IAnimatable)
  
  public Point AnimatableValue {
   // The animator always works in pixels, so in line mode the scroll position is multiplied out
   // here and divided back in the setter.
   get {
    Point scrollPos = ControlHost.ScrollPosition;
    int lineHeight = LineHeight;
    if(!_smoothScroll) scrollPos.Y *= lineHeight;
    return scrollPos;
   }
   set {
    int lineHeight = LineHeight;
    if(!_smoothScroll) value.Y /= lineHeight;
    // Assigning only on a change avoids repainting for each animation step that lands on the same
    // line in line mode.
    if(value != ControlHost.ScrollPosition) {
     ScrollPosition = value;
    }
   }
  }
  public Point AnimatableMinValue {
       get {
        return new Point(0, 0);
       }
  }
  /// <summary>
  /// Example: 12 lines at 26 with a 274-pixel client gives 312 - 1 - 274 = 37. When the content
  /// fits, y is negative.
  /// </summary>
  public Point AnimatableMaxValue {
   get {
    int lineHeight = LineHeight;
    int x = _items.MaxWidth;
    int y = _items.Count * lineHeight - 1 - _clientRect.Height;
    return new Point(x, y);
   }
  }
  //
  // Methods (PelteMex.Core.IAnimatable)
  public void AnimatableDone(PelteMex.Core.AnimResult result, object tag) {
   // Only acts in smooth mode and only for a null tag. A Reject animates toward a point 20 pixels
   // inside the nearer end. Any other result snaps to the nearest line boundary.
   if(!_smoothScroll) return;
   if(tag == null && result == PelteMex.Core.AnimResult.Reject) {
    Point maxValue = this.AnimatableMaxValue;
    Point curValue = this.AnimatableValue;
    Point bounceValue = new Point(0, 20);
    if(curValue.Y >= maxValue.Y) bounceValue.Y = maxValue.Y - bounceValue.Y;
    _animator.Loops = 1;
    _animator.AnimateTo(bounceValue, 0.5f, PelteMex.Core.AnimFlag.Recurring | PelteMex.Core.AnimFlag.InLeave | PelteMex.Core.AnimFlag.Discrete, 1);

   }
   else if(tag == null) { // this code to force snap in smooth scroll
    int scrollPos = ControlHost.ScrollPosition.Y;
    int lineHeight = LineHeight;
    // Example at line height 26: scroll 60 leaves 8, at most half, so it snaps back to 52; scroll
    // 70 leaves 18 and snaps forward to 78.
    int residual = scrollPos % lineHeight;
    if(residual != 0) {
     Point snapPos = new Point();
     if(residual > lineHeight/2)
      snapPos.Y = scrollPos + (lineHeight - residual);
     else
      snapPos.Y = scrollPos - residual;
     _animator.AnimateTo(snapPos, 0.5f, PelteMex.Core.AnimFlag.InEnter | PelteMex.Core.AnimFlag.Discrete, 2);
    }
   }
  }
  //
  // Events (protected)
  

  protected virtual void OnItemSelectionChanged(ItemSelectionChangedEventArgs e) {
   if(ItemSelectionChanged != null) ItemSelectionChanged(this, e);
  }
  protected virtual void OnSelectedIndexChanged(EventArgs e) {
   if(SelectedIndexChanged != null) SelectedIndexChanged(this, e);
  }

  //
  // Delegates
  

  public delegate void InvokeDelegate();
   //
   // ItemCollection (class)
   

   public class ItemCollection {
    //
    // Fields
    

    protected CodeWin _Owner;
    /// <summary>
    /// SetItemList adopts the caller's list object itself.
    /// </summary>
    protected List<CodeLineChunk> _Items;
    /// <summary>
    /// Cached widest line width. Removals do not lower it; only the parameterless UpdateMaxWidth
    /// rescans.
    /// </summary>
    protected int _maxWidth;

    //
    // Methods (protected)
    

    protected internal void InternalClear() {
     _Items.Clear();
    }
    protected CodeLineChunk DoAdd(
     CodeLineChunk item
    ) {
     if(item == null) return null;
     _Items.Add(item);
     // Notifies the owner with the new count, one past the added line's index.
     if(_Owner != null) _Owner.OnItemAdded(item, _Items.Count);
     return item;
    }
    protected CodeLineChunk DoInsert(
     int index,
     CodeLineChunk item
    ) {
     // A null item is ignored. The index may equal Count to append; beyond that List.Insert
     // throws.
     if(item == null) return null;
     _Items.Insert(index, item);
     if(_Owner != null) _Owner.OnItemAdded(item, index);
     return item;
    }
    protected void UpdateMaxWidth(CodeLineChunk line) {
     if(line == null) return;
     int w = line.BoundingBox.Width;
     if(w > _maxWidth) _maxWidth = w;
    }
    //
    // Constructors
    private ItemCollection() {
    }

    public ItemCollection(CodeWin owner) {
     _Owner = owner;
     _Items = new List<CodeLineChunk>();
    }

    //
    // Properties
    

    public int MaxWidth {
     get { return _maxWidth; }
    }
    public CodeLineChunk First {
     // Throws when the list is empty.
     get { return _Items[0]; }
    }
    public int Count {
     get { return _Items.Count; }
    }
    public CodeLineChunk this[int index] {
     get {
      return _Items[index];
     }
     // Replacing a line here sends no notification to the owner, so callers such as
     // CommentSelection repaint themselves.
     set {
      _Items[index] = value;
     }
    }
    //
    // Methods
    

    public void SetItemList(List<CodeLineChunk> itemList) {
     // Clears through the owner, which resets the selection, only when the old list had lines. A
     // null list becomes an empty one, and a single notification for the first line makes the
     // owner recompute scroll bars.
     if(_Items.Count > 0 && _Owner != null) _Owner.ClearItems();
     _Items = itemList;
     if(_Items == null) _Items = new List<CodeLineChunk>();
     if(_Items.Count > 0 && _Owner != null) _Owner.OnItemAdded(_Items[0], 0);
    }
    public string GenCode(AseCodeGen codeGen) {
     if(codeGen == null) return null;
     return codeGen.GenCodeText(_Items);
    }
    public string GenCode(AseCodeGen codeGen, int fromIdx, int toIdx) {
     if(codeGen == null) return null;
     return codeGen.GenCodeText(_Items, fromIdx, toIdx);
    }
    /// <summary>
    /// Removing and reinserting sends both notifications; index 0 or out of range returns false
    /// with nothing changed.
    /// </summary>
    public bool MoveUp(int itemIdx) {
     if(itemIdx < 1 || itemIdx >= _Items.Count) return false;

     CodeLineChunk item = _Items[itemIdx];
     this.RemoveAt(itemIdx);
     DoInsert(itemIdx-1, item);
     return true;
    }
    public bool MoveDown(int itemIdx) {
     // The last line, or an index out of range, returns false.
     if(itemIdx < 0 || itemIdx >= _Items.Count - 1) return false;

     CodeLineChunk item = _Items[itemIdx];
     this.RemoveAt(itemIdx);
     DoInsert(itemIdx+1, item);
     return true;
    }
    /// <summary>
    /// Returns 0 for an empty list.
    /// </summary>
    public int UpdateMaxWidth() {
     int maxWidth = 0;
     foreach(CodeLineChunk chunk in _Items) {
      int w = chunk.BoundingBox.Width;
      if(w > maxWidth) maxWidth = w;
     }
     _maxWidth = maxWidth;
     return maxWidth;
    }
    public CodeLineChunk Add(
     CodeLineChunk value
    ) {
     return DoAdd(value);
    }
    public void AddRange(
    CodeWin.ItemCollection items
   ) {
    // Each line goes through Add, so each raises its own notification.
    foreach(CodeLineChunk item in items)
     Add(item);
   }
   public void AddRange(
    CodeLineChunk[] items
   ) {
    foreach(CodeLineChunk item in items)
     Add(item);
   }
    public void Clear() {
     // Goes through the owner so the selection resets with the list.
     _Owner.ClearItems();
    }
    public bool Contains(
     CodeLineChunk item
    ) {
     return _Items.Contains(item);
    }
    public void CopyTo(
     Array dest,
     int index
    ) {
    }
    public IEnumerator GetEnumerator() {
     return _Items.GetEnumerator();
    }
    public int IndexOf(
     CodeLineChunk item
    ) {
     return _Items.IndexOf(item);
    }
    public CodeLineChunk Insert(
     int index,
     CodeLineChunk item
    ) {
     return DoInsert(index, item);
    }
    public void Remove(
     CodeLineChunk item
    ) {
     // An item not in the list gives -1 here, and RemoveAt(-1) then throws.
     int index = _Items.IndexOf(item);
     _Items.RemoveAt(index);
     _Owner.OnItemRemoved(item, index);
    }
    public void RemoveAt(
     int index
    ) {
     CodeLineChunk item = _Items[index];
     _Items.RemoveAt(index);
     _Owner.OnItemRemoved(item, index);
    }
   }
   //
   // SelectionEdge (enumeration)
   

   protected enum SelectionEdge {
    None = 0,
    Top = 1,
    Bottom = 2,
   }
   //
   // SelectionType (enumeration)
   

   protected enum SelectionType {
    /// <summary>
    /// Default decides from the Ctrl and Shift keys held at the time of the call, Single always
    /// collapses to one line, and Multi always extends the range.
    /// </summary>
    Default = 0,
    Single = 1,
    Multi = 2,
   }
   //
   // EditParamType (enumeration)
   

   protected enum EditParamType {
    /// <summary>
    /// Default picks the browser in SimpleMode and the editor otherwise; Editor and Browser force
    /// that choice.
    /// </summary>
    Default = 0,
    Editor = 1,
    Browser = 2,
   }

   #region Code Edit

   public CodeEditPopup EditPopup {
    get { return _editPopup; }
   }

   /// <summary>
   /// Opens the first parameter of the last selected line, or with no selection the previous edit
   /// line or the first line. Lines without parameters do nothing.
   /// </summary>
   public void EditLine() {
    if(CurLine(true) == null) return;
    CodeParamChunk first = FindFirstParam(_curEditLine);
    if(first == null) return;
    SetEditChunk(_curEditLine, first);
    SetEdit(true);
   }

   /// <summary>
   /// Closes the edit in one of three ways. A failed save closes without moving on. OkNext moves to
   /// the next parameter, wrapping only when not auto-advancing, and OkPrev to the previous, always
   /// wrapping; the new edit is queued. Otherwise a synthetic mouse move refreshes the hover popup
   /// at the pointer, and with doClick a pointer still on a parameter reopens the editor.
   /// </summary>
   public void FinishEdit(CodeWinHostResult result, string value, bool doClick) {
    bool saved = false;
    if(result == CodeWinHostResult.OK || result == CodeWinHostResult.OkNext || result == CodeWinHostResult.OkPrev) {
     if(!SaveEdit(value)) {
      SetEdit(false);
      _editPopup.Hide();
      this._autoAdvanceParam = false;
      return;
     }
     saved = true;
    }
    // While auto-advancing after an insert, plain OK behaves like OkNext so every parameter of the
    // new line is visited in turn.
    if(result == CodeWinHostResult.OK && _autoAdvanceParam)
     result = CodeWinHostResult.OkNext;

    // Copies taken before SetEdit(false), which clears _curEditChunk.
    CodeLineChunk line = _curEditLine;
    CodeChunk chunk = _curEditChunk;
    Rectangle origRect = _curEditChunkRect;
    SetEdit(false);
    _editPopup.Hide();
    if(result == CodeWinHostResult.OkNext || result == CodeWinHostResult.OkPrev) {
     CodeParamChunk param;
     if(result == CodeWinHostResult.OkNext) param = FindNextParam(chunk, !this._autoAdvanceParam);
     else {
      this._autoAdvanceParam = false;
      param = FindPrevParam(chunk);
     }
     if(param != null) {
      SetEditChunk(_curEditLine, param);
      _codeWinHost.BeginInvoke(new InvokeDelegate(this.EditCurLineParam));
     }
     else this._autoAdvanceParam = false;
    }
    else {
     this._autoAdvanceParam = false;
     Point mousePos = _codeWinHost.PointToClient(Control.MousePosition);
     Rectangle rect = CalcChunkRect(line, chunk);
     // handle changing width of chunk after edit
     if(mousePos.Y >= rect.Y && mousePos.Y <= rect.Bottom && mousePos.X > origRect.X) {
      mousePos.X += rect.Width - origRect.Width;
     }
     MouseEventArgs args = new MouseEventArgs(MouseButtons.None, 0, mousePos.X, mousePos.Y, 0);
     OnMouseMove(args);
     if(doClick && _curEditChunk != null && _editPopup.Visible && _curEditChunkRect.Contains(mousePos)) {
      _codeWinHost.BeginInvoke(new InvokeDelegate(this.EditCurLineParam));
     }
    }
    // Widths are rescanned after any outcome because a saved value can change the line width; the
    // modified flag is raised only when something was saved.
    UpdateMaxWidth(true);
    if(saved) OnModifiedChanged(true);
   }
  
   /// <summary>
   /// Runs through BeginInvoke after FinishEdit or InsertLine set the chunk to edit; it reselects
   /// the line and opens the default editor.
   /// </summary>
   private void EditCurLineParam() {
    if(_curEditLine != null) {
     DoSelection(_items.IndexOf(_curEditLine));
     SetEdit(true);
    }
   }

   private void _editPopup_ButtonClicked() {
    if(_curEditLine != null) {
     DoSelection(_items.IndexOf(_curEditLine));
     // The popup button opens the opposite tool to the default one: the editor in SimpleMode, the
     // browser otherwise.
     SetEdit(true, this.SimpleMode ? EditParamType.Editor : EditParamType.Browser);
    }
   }
   void _editPopup_MouseDown(object sender, MouseEventArgs e) {
    if(_curEditLine != null) {
     DoSelection(_items.IndexOf(_curEditLine));
     // A right click on the popup opens the opposite tool, a left click the default one.
     SetEdit(true, e.Button == MouseButtons.Right ? (this.SimpleMode ? EditParamType.Editor : EditParamType.Browser) : EditParamType.Default);
    }
   }
  #endregion

  #region Code Line 

  public void MoveUp() {
   int maxIdx = _maxSelectionIdx;
   if(maxIdx < 0) return;
   int minIdx = _minSelectionIdx;
   if(minIdx < 0) minIdx = maxIdx;
   if(minIdx == 0) return;
   bool prevState = _drawingSuspended;
   _drawingSuspended = true;
   for(int i = minIdx; i <= maxIdx; i++) _items.MoveUp(i);
   _drawingSuspended = prevState;
   
   minIdx--;
   _curSelectionIdx--;
   _minSelectionIdx--;
   _maxSelectionIdx--;
   SetInsertButton(_maxSelectionIdx);
   // Re-indents from the new top of the range; IndentFromHere itself starts one line higher.
   IndentFromHere(minIdx);
   _codeWinHost.Invalidate();
   OnModifiedChanged(true);
  }
  public void MoveDown() {
   int maxIdx = _maxSelectionIdx;
   if(maxIdx < 0) return;
   if(maxIdx >= _items.Count - 1) return;
   int minIdx = _minSelectionIdx;
   if(minIdx < 0) minIdx = maxIdx;
   bool prevState = _drawingSuspended;
   _drawingSuspended = true;
   for(int i = maxIdx; i >= minIdx; i--) _items.MoveDown(i);
   _drawingSuspended = prevState;

   _curSelectionIdx++;
   _minSelectionIdx++;
   _maxSelectionIdx++;
   SetInsertButton(_maxSelectionIdx);
   IndentFromHere(minIdx);
   _codeWinHost.Invalidate();
   OnModifiedChanged(true);
  }
  /// <summary>
  /// Compiles one line of text and inserts it after the insertion mark.
  /// </summary>
  public void InsertLine(string text) {
   InsertNode(CompileBlock(new string[] {text}), true);
   UpdateMaxWidth(false);
  }
  /// <summary>
  /// Builds a line from function info, lays it out first so its width is known, and inserts it
  /// after the insertion-mark line, or at index 0 when there is no mark. It is selected and
  /// re-indented, and with AutoEditParam its first parameter edit is queued with auto-advance on.
  /// </summary>
  public void InsertLine(object actionData, PelteMex.AseActionCommon.ActionFlags flags) {
   if(actionData == null) return;
   CodeLineChunk curLine = CurInsertLine();
   CodeLineChunk line = _codeGen.CreateCodeLineChunk(actionData as PelteMex.AseCore.Base.AseFunctionInfo, flags);
   if(line == null) return;
   int foundIndex = 0;
   if(curLine != null) foundIndex = _items.IndexOf(curLine) + 1;
   int idx = foundIndex;
   Graphics graphics = ControlHost.CreateGraphics();
   line.Resize(graphics, new Point(), _font, _spaceWidth);
   this.Items.Insert(idx, line);
   DoSelection(foundIndex);
   IndentFromHere(foundIndex);
   UpdateMaxWidth(false);
   OnModifiedChanged(true);

   if(AutoEditParam) {
    _autoAdvanceParam = true;
    _codeWinHost.BeginInvoke(new InvokeDelegate(this.EditLine));
   }
  }
  public void InsertBlock(string[] codeLines) {
   InsertNode(CompileBlock(codeLines), true);
   UpdateMaxWidth(false);
  }
  /// <summary>
  /// The text is parsed as a whole script, so every statement it contains becomes a line.
  /// </summary>
  public void InsertBlock(string codeLines) {
   InsertNode(_evaluator.EvaluateScript(codeLines), true);
   UpdateMaxWidth(false);
  }
  /// <summary>
  /// Inserts an assignment line with empty parameters.
  /// </summary>
  public void InsertLine() {
   InsertLine(_codeGen._varCode, PelteMex.AseActionCommon.ActionFlags.Builtin);
   UpdateMaxWidth(false);
  }
  /// <summary>
  /// Removes the selected range by deleting at the range start once per line, since later lines
  /// shift up. Example: 2..4 removes index 2 three times. The line now at the start, or the last
  /// line, is then selected; with no lines left, the selection and insertion mark go to -1.
  /// </summary>
  public void DeleteLine() {
   int maxIdx = _maxSelectionIdx;
   if(maxIdx < 0 || Items.Count <= 0) return;
   int minIdx = _minSelectionIdx;
   if(minIdx < 0) minIdx = maxIdx;
   bool prevState = _drawingSuspended;
   _drawingSuspended = true;
   for (int i = minIdx; i <= maxIdx; i++)  _items.RemoveAt(minIdx);
   _drawingSuspended = prevState;

   IndentFromHere(minIdx);
   if(minIdx >= Items.Count) minIdx = Items.Count - 1;
   if(minIdx >= 0) DoSelection(minIdx, SelectionType.Single, false);
   else {
    _minSelectionIdx = _maxSelectionIdx = -1;
    SetInsertButton(minIdx);
   }
   _codeWinHost.Invalidate();
   UpdateMaxWidth(true);
   OnModifiedChanged(true);
  }
  /// <summary>
  /// The text is regenerated from the selected lines by the code generator, not taken from the
  /// screen.
  /// </summary>
  public void CopyToClipboard() {
   string text = GetSelectionText();
   if(text != null && text.Length > 0) Clipboard.SetText(text, TextDataFormat.UnicodeText);
  }
  public void CutToClipboard() {
   CopyToClipboard();
   DeleteLine();
  }
  /// <summary>
  /// Pasted text is parsed as script and inserted after the insertion mark.
  /// </summary>
  public void PasteFromClipboard() {
   if(!Clipboard.ContainsText()) return;
   string text = Clipboard.GetText();
   if(text == null || text.Length <= 0) return;
   InsertBlock(text);
  }
  public void CommentSelection(bool comment) {
   if(_minSelectionIdx < 0 || _maxSelectionIdx < 0) return;
   Graphics graphics = ControlHost.CreateGraphics();
   // Each line is turned back into text, commented or uncommented, then parsed and rebuilt, so its
   // chunks match the new source. The line takes the statement parsed, not the script block around
   // it; a line whose new text holds none (an empty comment uncommented) stays as it was.
   for(int i=_minSelectionIdx;i<=_maxSelectionIdx;i++) {
    // Regenerates the source text of this one line.
    string line = this.Items.GenCode(_codeGen, i, i);
    if(comment) line = MaybeCommentString(line);
    else line = MaybeUnCommentString(line);
    AstScriptBlock block = _evaluator.EvaluateScript(line);
    CodeLineChunk node = block == null ? null : _codeGen.GenCodeLine(block.Children.First);
    if(node == null) continue;
    node.Resize(graphics, new Point(), _font, _spaceWidth);
    _items[i] = node;
   }
   IndentFromHere(_minSelectionIdx);
   _codeWinHost.Invalidate();
   OnModifiedChanged(true);
  }
  /// <summary>
  /// Puts a quote before the first non-whitespace character. Example: "  x = 1" becomes "  'x = 1";
  /// text already starting with a quote, or only whitespace, is returned as it is; null or empty
  /// gives null.
  /// </summary>
  private string MaybeCommentString(string codeStr) {
   if(String.IsNullOrEmpty(codeStr)) return null;
   for(int i=0;i<codeStr.Length;i++) {
    char ch = codeStr[i];
    if(!Char.IsWhiteSpace(ch)) {
     if(ch == '\'') return codeStr; // already commented out
     else if(i > 0) { // comment just before first non-whitespace char
      codeStr = codeStr.Substring(0, i) + "'" + codeStr.Substring(i);
      break;
     }
     else {
      codeStr = "'" + codeStr;
      break;
     }
    }
   }
   return codeStr;
  }
  /// <summary>
  /// Removes the quote when it is the first non-whitespace character. Example: "  'x" becomes "  x"
  /// and "'" becomes "". Text whose first non-whitespace character is not a quote comes back
  /// unchanged; null or empty gives null.
  /// </summary>
  private string MaybeUnCommentString(string codeStr) {
   if(String.IsNullOrEmpty(codeStr)) return null;
   for(int i=0;i<codeStr.Length;i++) {
    char ch = codeStr[i];
    if(!Char.IsWhiteSpace(ch)) {
     if(ch != '\'') break;
     else if(i > 0) {
      if(i < codeStr.Length - 1)
       codeStr = codeStr.Substring(0, i) + codeStr.Substring(i+1);
      else
       codeStr = (codeStr.Substring(0, i));
      break;
     }
     else {
      if(i < codeStr.Length - 1)
       codeStr = codeStr.Substring(i+1);
      else
       codeStr = "";
      break;
     }
    }
   }
   return codeStr;
  }
  #endregion
  #region Public Queries
  public bool HasUnfinishedParams() { // traverse code lines and see if any have unfinished params
   for(int i=0;i<_items.Count;i++) {
    if(_items[i].NeedsEditing()) return true;
   }
   return false;
  }
  /// <summary>
  /// Returns null when nothing is selected.
  /// </summary>
  public string GetSelectionText() {
   if(_minSelectionIdx < 0 || _maxSelectionIdx < 0) return null;
   return this.Items.GenCode(_codeGen, _minSelectionIdx, _maxSelectionIdx);
  }
  #endregion

  public int MinSelectionIndex {
   get { return _minSelectionIdx; }
  }
  public int MaxSelectionIndex {
   get { return _maxSelectionIdx; }
  }

  //
  // CodeWin (helper-methods - protected)
  
  protected AstNode PromptForNode() {
   string mnemonic = "option";
   return CompileBlock(new string[] {mnemonic});
  }
  /// <summary>
  /// Clamps the insertion mark to the last line and stores the clamped value back. A null result
  /// means there is no mark or no lines, and callers then insert at index 0.
  /// </summary>
  protected CodeLineChunk CurInsertLine() {
   if(_insertLine >= 0 && _items.Count > 0) {
    if(_insertLine >= _items.Count) _insertLine = _items.Count - 1;
    return Items[_insertLine];
   }
   return null;
  }

  /// <summary>
  /// Also updates _curEditLine as a side effect. With a selection it is the last selected line.
  /// Without one it keeps an existing edit line when asked to, otherwise it takes the first line.
  /// </summary>
  protected CodeLineChunk CurLine(bool useEditLine) {
   if(_maxSelectionIdx < 0) {
    if(!useEditLine || _curEditLine == null) {
     if(Items.Count > 0) _curEditLine = Items[0];
    }
   }
   else _curEditLine = _items[_maxSelectionIdx];
   return _curEditLine;
  }
  protected AstNode CompileBlock(string[] codeStr) {
   return _evaluator.EvaluateScript(codeStr);
  }

  /// <summary>
  /// Inserts each statement as its own line after the insertion-mark line. For a block node the
  /// walk starts at its first child, then follows Next until it runs out or a line cannot be
  /// generated. Example: mark at 4 with three statements selects 5..7 and moves the mark to 7. A
  /// block forces re-indentation past lines whose indent did not change.
  /// </summary>
  protected void InsertNode(AstNode newNode, bool doSelect) {
   if(newNode == null) return;
   bool isBlock = newNode.Type == AstType.None || newNode.Type == AstType.ScriptBlock;
   if(isBlock) newNode = newNode.Children.First;
   CodeLineChunk curLine = CurInsertLine();
   int foundIndex = 0;
   if(curLine != null) foundIndex = _items.IndexOf(curLine) + 1;
   int idx = foundIndex;
   Graphics graphics = ControlHost.CreateGraphics();
   bool prevState = _drawingSuspended;
   _drawingSuspended = true;
   while(newNode != null) {
    CodeLineChunk line = _codeGen.GenCodeLine(newNode);
    if(line == null) break;
    line.Resize(graphics, new Point(), _font, _spaceWidth);
    this.Items.Insert(idx++, line);
    newNode = newNode.Next;
   }
   _drawingSuspended = prevState;

   IndentFromHere(foundIndex, isBlock);
   idx--;
   _minSelectionIdx = foundIndex;
   _maxSelectionIdx = idx;
   SetInsertButton(idx);
   EnsureVisible(idx, false);
   _codeWinHost.Invalidate();
   OnModifiedChanged(true);
  }
  /// <summary>
  /// Walks up to the nearest line starting an endable block, skipping whole nested blocks: an End
  /// jumps to its own start through recursion, and the loop then steps past it. Example: If(0),
  /// x(1), While(2), y(3), End(4), z(5): from 5, End at 4 jumps to 2, the loop moves to 1, and 0 is
  /// returned. With no opening line, a negative index comes back.
  /// </summary>
  protected int FindStartBlock(int lineIdx) {
   int i;
   for(i=lineIdx;i>=0;i--) {
    CodeLineChunk line = Items[i];
    if(line.Node.Type == AstType.End) i = FindStartBlock(i-1);
    else if(line.Node.IsEndableBlock) break;
   }
   return i;
  }
  /// <summary>
  /// Looks upward for an Option in the same block, skipping nested blocks. A Random line, or with
  /// breakOnEndableBlock any block start, ends the search with false.
  /// </summary>
  protected bool InOptionBlock(int lineIdx, bool breakOnEndableBlock) {
   for(int i=lineIdx;i>=0;i--) {
    CodeLineChunk line = Items[i];
    AstType lineType = line.Node.Type;
    if(lineType == AstType.End) i = FindStartBlock(i-1);
    else if(lineType == AstType.Option) return true;
    else if(lineType == AstType.Random) break;
    else if(breakOnEndableBlock && line.Node.IsEndableBlock) break;
   }
   return false;
  }
  /// <summary>
  /// Forced run from the top, so every line gets its indent recomputed.
  /// </summary>
  protected void IndentAll() {
   if(Items.Count <= 0) return;
   bool inOption = InOptionBlock(0, true);
   IndentBlock(0, 0, inOption, true, false);
  }
  protected void IndentFromHere(int lineIdx) {
   IndentFromHere(lineIdx, false);
  }
  /// <summary>
  /// Starts one line above the changed one so its indent is taken from the line before it. Unless
  /// forced, the run stops at the first line after the change whose indent is already correct.
  /// </summary>
  protected void IndentFromHere(int lineIdx, bool force) {
   if(lineIdx >= Items.Count) return;
   int firstLineIdx = lineIdx;
   if(lineIdx > 0) --lineIdx;
   bool inOption = InOptionBlock(lineIdx, true);
   lineIdx = IndentBlock(lineIdx, firstLineIdx, inOption, force, false) ;

  }
  protected int IndentBlock(int lineIdx, int startIdx, bool inOption, bool force, bool isRecurse) {
   CodeLineChunk line = Items[lineIdx];
   AstNode node = line.Node;
   if(lineIdx == 0) line.IndentCount = 0;
   int indentCount = line.IndentCount;

   lineIdx++;
   while(lineIdx < Items.Count) {
    if(node.HasFlag(AstFlag.IndentNext)) indentCount++;
    line = Items[lineIdx];
    node = line.Node;
    // Rewrites flags on the AST nodes themselves: an Option after another Option in the same block
    // is outdented one level, and an End closing an option block two. For example, if the Random
    // and each Option carry IndentNext: Random 0, Option 1, body 2, second Option 1, body 2, End
    // 0.
    if(node.Type == AstType.Option) {
     if(inOption) {
      if(!node.HasFlag(AstFlag.Outdent)) node.Flags |= AstFlag.Outdent;
     }
     else {
      if(node.HasFlag(AstFlag.Outdent)) node.Flags &= ~AstFlag.Outdent;
     }
     inOption = true;
    }
    else if(node.Type == AstType.End) {
     if(inOption) {
      if(!node.HasFlag(AstFlag.Outdent2)) {
       node.Flags &= ~AstFlag.Outdent;
       node.Flags |= AstFlag.Outdent2;
      }
     }
     else {
      if(node.HasFlag(AstFlag.Outdent2)) node.Flags &= ~AstFlag.Outdent2;
     }
    }
    if(node.HasFlag(AstFlag.Outdent)) --indentCount;
    else if(node.HasFlag(AstFlag.Outdent2)) indentCount -= 2;
    if(indentCount < 0) indentCount = 0;
    // Returning Items.Count also ends every enclosing recursive loop, so the whole pass stops at
    // the first unchanged line.
    if(!force && lineIdx > startIdx) {
     if(line.IndentCount == indentCount) {
      return Items.Count;
     }
    }
    line.IndentCount = indentCount;
    if(node.IsEndableBlock) {
     // The recursive call returns the index of the nested block's End; reading that line here
     // means its IndentNext flag, not the block start's, affects the next line.
     lineIdx = IndentBlock(lineIdx, startIdx, false, force, true);
     if(lineIdx < Items.Count) {
      line = Items[lineIdx];
      node = line.Node;
     }
    }
    else if(isRecurse && lineIdx > startIdx) {
     if(node.Type == AstType.End) break;
    }
    lineIdx++;
   }
   return lineIdx;
  }
  /// <summary>
  /// Writes the edited text back and returns whether the edit was accepted. A comment parameter
  /// takes the text directly. Otherwise the text is parsed as an expression, with an empty AstNode
  /// when parsing gives nothing. A variable parameter accepts only a variable or nothing and gets
  /// the assignment's scope. The old AST node and chunk are then swapped for the new ones in place.
  /// </summary>
  protected bool SaveEdit(string editText) {
   if(editText == null) return false;
   CodeParamChunk curParam = _curEditChunk as CodeParamChunk;
   if(curParam == null) return false;
   if(curParam.IsComment) {
    AseCore.Ast.AstComment comment = curParam.Node as AseCore.Ast.AstComment;
    if(comment != null) comment.Comment = editText;
    Graphics graphics = ControlHost.CreateGraphics();
    _curEditLine.Resize(graphics, new Point(), _font, _spaceWidth);
    _codeWinHost.Invalidate();
    return true;
   }
   AseCore.Base.AseParamInfo param = curParam.Param;
   int chunkType = param != null && param.Attribute != null ? (int)param.Attribute.ParamType : (int)AseCore.Metadata.MetadataType.None;

   AstNode node = _evaluator.EvaluateExpression(editText);
   if(node == null) node = new AstNode();
   if(chunkType == (int)AseCore.Metadata.MetadataType.Variable) {
    if(node.Type != AstType.Variable && node.Type != AstType.None) {
     _codeWinHost.NotifyMsg("Error", "Must enter a variable name or a dynamic variable expression");
     return false;
    }
    // The assignment line's tag carries the scope sub-type, which is copied onto the new variable
    // node.
    AseCodeGen.AssignmentCode varCode = _curEditLine.Tag as AseCodeGen.AssignmentCode;
    AstVariable astVar = node as AstVariable;
    if(varCode != null && astVar != null) {
     astVar.ExplicitScope = (AstVariableScope)varCode.NodeSubType;
    }
   }
   // The new node is inserted after the old one and the old one is then removed, so the new node
   // takes the old node's position among its siblings.
   curParam.Node.Parent.Children.Insert(node, curParam.Node);
   curParam.Node.Parent.Children.Remove(curParam.Node);
   CodeParamChunk newChunk = _codeGen.CreateCodeParamChunk(node, curParam.Param, curParam.AppendSpace);
   if(newChunk != null) {
    // The same insert-then-remove swap on the chunk tree; the line is then laid out again because
    // the new chunk can have a different width.
    curParam.Parent.Children.Insert(newChunk, curParam);
    curParam.Parent.Children.Remove(curParam);
    Graphics graphics = ControlHost.CreateGraphics();
    _curEditLine.Resize(graphics, new Point(), _font, _spaceWidth);
    _curEditChunk = newChunk;
   }
   _codeWinHost.Invalidate();
   return true;
  }
  
  protected void SetInsertButton(int lineIdx) {
   _insertLine = lineIdx;
   int lineHeight = LineHeight;
   _insertBtnRect = new Rectangle(
    _clientRect.X + 4,
    _clientRect.Y + _insertLine * lineHeight + lineHeight / 2 - ControlHost.ScrollPosition.Y,
    InsertButtonWidth,
    lineHeight
   );
  }
  protected void SetCurrentLineMarker(int lineIdx) {
   _curLine = lineIdx;
   int lineHeight = LineHeight;
   _curLineMarkerRect = new Rectangle(
    _clientRect.X + 4,
    _clientRect.Y + _curLine * lineHeight - ControlHost.ScrollPosition.Y,
    InsertButtonWidth,
    lineHeight
   );
  }
  #region Code Edit

  /// <summary>
  /// The rectangle is computed at call time in host coordinates, so it reflects the scroll position
  /// of that moment.
  /// </summary>
  protected void SetEditChunk(CodeLineChunk line, CodeChunk chunk) {
   _curEditLine = line;
   _curEditChunk = chunk;
   _curEditChunkRect = CalcChunkRect(_curEditLine, _curEditChunk);
  }
  /// <summary>
  /// Converts the chunk's line-local box to host coordinates. Example: chunk x 30, indent 1 x 40,
  /// margin 68 and item offset 4 with no scroll give client x + 142.
  /// </summary>
  protected Rectangle CalcChunkRect(CodeLineChunk line, CodeChunk chunk) {
   if(line == null || chunk == null) return new Rectangle();
   Rectangle rect = chunk.BoundingBox;
   return new Rectangle(
    _clientRect.X + rect.X + line.IndentCount * IndentSize + _leftMargin + _itemOfs.Width - _codeWinHost.ScrollPosition.X,
    _clientRect.Y + rect.Y + _items.IndexOf(line) * LineHeight + _itemOfs.Height - ControlHost.ScrollPosition.Y,
    rect.Width, rect.Height
   );
  }
  protected void SetEdit(bool edit) {
   SetEdit(edit, EditParamType.Default);
  }
  /// <summary>
  /// Turning editing off only clears the edited chunk. Turning it on stops scrolling, hides the
  /// popup button, and asks the host for a browser or editor just below the chunk's left edge. A
  /// Pending result means the host will call FinishEdit later; any other result is finished right
  /// away.
  /// </summary>
  protected void SetEdit(bool edit, EditParamType editType) {
   _inEdit = edit;

   if(!_inEdit) {
    _curEditChunk = null;
    return;
   }

   StopAnimator();
   _codeWinHost.Cursor = Cursors.Default;

   Rectangle chunkRect = _curEditChunkRect;

   CodeWinHostResult hostResult;
   string result;

   _editPopup.HideButton();
   bool useBrowser = false;
   {
    if(editType == EditParamType.Default) useBrowser = this.SimpleMode;
    else if(editType == EditParamType.Browser) useBrowser = true;
   }
   if(useBrowser) {
    result = _codeWinHost.DisplayBrowser((CodeParamChunk)_curEditChunk, _curEditChunkRect.X, _curEditChunkRect.Bottom, out hostResult);
   }
   else {
    result = _codeWinHost.DisplayEditor((CodeParamChunk)_curEditChunk, _curEditChunkRect.X, _curEditChunkRect.Bottom, out hostResult);
   }
   if(hostResult == CodeWinHostResult.Pending) return;
   FinishEdit(hostResult, result, false);
  }

  /// <summary>
  /// Returns the first parameter chunk among the line's direct children, or null for a line without
  /// children or parameters.
  /// </summary>
  protected CodeParamChunk FindFirstParam(CodeLineChunk line) {
   if(line == null || line.NumChildren == 0) return null;
   for(CodeChunk c = line.Children.First; c != null; c = c.Next) {
    CodeParamChunk param = c as CodeParamChunk;
    if(param != null) return param;
   }
   return null;
  }
  /// <summary>
  /// Walks the siblings after param. At the end of the list it stops, or with doWrap starts again
  /// at the first sibling. Coming back to param gives null. Example: [P1, text, P2] from P2 gives
  /// null without wrapping and P1 with it.
  /// </summary>
  protected CodeParamChunk FindNextParam(CodeChunk param, bool doWrap) {
   if(param == null) return null;
   CodeChunk chunk = param.Next;
   while(chunk != param) {
    if(chunk != null) {
     CodeParamChunk retParam = chunk as CodeParamChunk;
     if(retParam != null) return retParam;
     chunk = chunk.Next;
    }
    if(chunk == null) {
     if(!doWrap) break;
     chunk = param.Parent.Children.First;
    }
   }
   return null;
  }
  /// <summary>
  /// Like FindNextParam but backwards, and it always wraps to the last sibling.
  /// </summary>
  protected CodeParamChunk FindPrevParam(CodeChunk param) {
   if(param == null) return null;
   CodeChunk chunk = param.Prev;
   while(chunk != param) {
    if(chunk != null) {
     CodeParamChunk retParam = chunk as CodeParamChunk;
     if(retParam != null) return retParam;
     chunk = chunk.Prev;
    }
    if(chunk == null) {
     chunk = param.Parent.Children.Last;
    }
   }
   return null;
  }
  /// <summary>
  /// Runs in the constructor before Font is set, so _font is still null here; the Font setter gives
  /// the popup its real font afterwards.
  /// </summary>
  void InitEdit() {
   _editPopup = new CodeEditPopup();
   _editPopup.Font = this._font;
   _editPopup.ButtonClicked += new CodeEditPopup.ButtonClickedEventHandler(_editPopup_ButtonClicked);
   ControlHost.Controls.Add(_editPopup);
   _editPopup.MouseDown += new MouseEventHandler(_editPopup_MouseDown);
  }
  #endregion
  /// <summary>
  /// A new font changes the line height, so the insertion and marker rectangles are recomputed
  /// after the host gets the font.
  /// </summary>
  void SetEditFont() {
   _codeWinHost.SetFont(_font);
   SetInsertButton(_insertLine);
   SetCurrentLineMarker(_curLine);
  }
 }
}
