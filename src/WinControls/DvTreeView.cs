/*
 * Draws and drives a scrollable tree of DvTreeNode items inside a host control. It handles
 * selection, keyboard navigation, mouse hover, wheel scrolling and drag-and-drop moves of nodes. A
 * hidden RootNode holds the top-level nodes. Layout lives in _topNode, _topNodeOffset and
 * _topIndentLevel, which SetTopNode rebuilds from the host's vertical scroll position after each
 * structural change, resize or scroll. UpdateMaxSize totals the sizes of the visible nodes, and
 * SetClientRects turns that total into scroll bars. HitTest and DoDrawItems both walk the visible
 * nodes from _topNode with the same indent arithmetic, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;
using PelteMex.WinControls.TreeView;

namespace PelteMex.WinControls
{
    #region Class: DvTreeView

    public class DvTreeView : HostedControlBase
    {
        #region Custom Delegates

        /// <summary>
        /// Used by BeforeSelect; a false result vetoes the selection change in DoSelection.
        /// </summary>
        public delegate bool CancelChangedHandler(DvTreeNode node);
        public delegate void ChangedHandler(DvTreeNode node);
        /// <summary>
        /// Predicate handed to FindNode; the first node for which it returns true is the match.
        /// </summary>
        public delegate bool TreeNodeFindDelegate(DvTreeNode node);

        #endregion
        #region Selection Edge Enumeration

        /// <summary>
        /// The SelectionEdge enumeration describes which part of a node
        /// a point falls on.
        /// </summary>
        public enum SelectionEdge
        {
            None,                       // The outside edge
            Top,                        // The top inside edge
            Inside,                     // The inside
            Bottom                      // The bottom inside edge
        }

        #endregion
        #region RootNode Class

        /// <summary>
        /// Invisible parent of every top-level node. It has no text and zero size, and it starts
        /// expanded so that its children show. Its only drop rule is the AllowDropOnRoot switch.
        /// </summary>
        private class RootNode : DvTreeNode
        {
            public override string Text { get { return null; } set { } }
            public override int Width { get { return 0; } }
            public override int Height { get { return 0; } }
            public bool AllowDrop { get; set; }
            public RootNode(DvTreeView owner) { Tree = owner; _expanded = true; }
            public override bool CanAcceptDrop(DvTreeNode dropNode, DvTreeNode onNode, SelectionEdge dropEdge)
            {
                return AllowDrop;
            }
            /// <summary>
            /// Keeps the tree's _topNode pointing at the first top-level node whenever a child is
            /// added, so drawing has a start point before any scroll recalculation.
            /// </summary>
            protected override void OnChildAdded(DvTreeNode childNode)
            {
                base.OnChildAdded(childNode);
                Tree._topNode = Children.First;
            }
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Pixels at the top and bottom of a row that HitTest reports as the Top or Bottom edge
        /// instead of Inside.
        /// </summary>
        private const int _selectionEdgeWidth = 4;
        /// <summary>
        /// Height of the bands at the top and bottom of the client area where hovering during a
        /// drag starts auto-scrolling.
        /// </summary>
        private const int _dragEdgeHeight = 30;
        /// <summary>
        /// Pixels scrolled per tick for each band step, so a band of 3 scrolls 15 pixels every
        /// timer tick.
        /// </summary>
        private const int _dragScrollBandSize = 5;
        /// <summary>
        /// Pixels of pointer depth inside a scroll band that make up one band step.
        /// </summary>
        private const int _dragScrollAmount = 5;
        /// <summary>
        /// Cap on the band step in either direction, which limits drag scrolling to 50 pixels per
        /// tick.
        /// </summary>
        private const int _dragMaxScrollBand = 10;

        private RootNode _rootNode;
        private DvTreeNode _curNode;
        /// <summary>
        /// First row drawn, which may be only partly visible; _topNodeOffset (zero or negative) is
        /// how far its top sits above the client area, and _topIndentLevel is its depth in indent
        /// steps.
        /// </summary>
        private DvTreeNode _topNode;
        private int _topNodeOffset;
        private int _topIndentLevel;

        private DoubleBuffer _doubleBuffer;

        /// <summary>
        /// Bounding box shrunk by Padding; all hit-testing and drawing are relative to it.
        /// </summary>
        protected Rectangle _clientRect;
        protected Font _font;
        protected int _lineHeight;
        protected int _indentSize;

        /// <summary>
        /// Maximum node width, maximum node height and summed height over expanded-visible nodes,
        /// filled by UpdateMaxSize and read by SetClientRects.
        /// </summary>
        private int _maxWidth, _maxHeight, _totHeight;

        private Padding _padding;
        private bool _checkBoxes;

        // Scroll bars
        protected bool _drawingSuspended, _smoothScroll;
        protected bool _modified;

        // Dragging
        private DvTreeNode _dragNode = null;
        /// <summary>
        /// Signed scroll speed while dragging: negative scrolls up, positive scrolls down, and zero
        /// stops the scroll timer.
        /// </summary>
        private int _dragScrollBand = 0;
        /// <summary>
        /// Area around the mouse-down point that the pointer must leave before a drag begins.
        /// </summary>
        private Rectangle _dragStartRect;
        private Timer _dragScrollTimer, _dragHoverTimer;

        /// <summary>
        /// True between OnDragEnter and EndDrag; DoDrawItems then draws the drop highlight and the
        /// insertion line.
        /// </summary>
        private bool _dropMode;
        private CustomCursor _dragCursor;
        private CustomCursor _dragNoCursor;

        /// <summary>
        /// Shared by plain mouse hover and by drag targeting; during a drag _hoverEdge says whether
        /// the drop goes inside the node or above or below it.
        /// </summary>
        private DvTreeNode _hoverNode;
        private SelectionEdge _hoverEdge;

        // Local flags/state variables
        private bool _inSetClientRects;

        #endregion
        #region Events

        public event CancelChangedHandler BeforeSelect;
        public event ChangedHandler AfterSelect;

        #endregion
        #region Class Properties

        public Padding Padding { get { return _padding; } set { _padding = value; } }

        public Color TextColor { get; set; }
        public Color TextBkgColor { get; set; }
        public Color HighlightColor { get; set; }
        public Color HighlightBkgColor { get; set; }
        public Color BackColor { get; set; }
        public bool HasLines { get; set; }
        public bool HideSelection { get; set; }

        public Font Font
        {
            // Falls back to the shared DefaultFont when no font has been set, including when it
            // was set to null.
            get { if (_font != null) return _font; else return DefaultFont; }
            set { _font = value; }
        }

        public int IndentSize
        {
            // Zero or negative values mean use DefaultIndentSize, which is 16 pixels unless
            // changed.
            get { if (_indentSize > 0) return _indentSize; else return DefaultIndentSize; }
            set { _indentSize = value; }
        }

        public int LineHeight
        {
            // Without an explicit height, rows are the font height plus 4, so a 13-pixel font
            // gives 17-pixel rows.
            get { if (_lineHeight > 0) return _lineHeight; else return Font.Height + 4; }
            set { _lineHeight = value; }
        }

        public bool FullRowSelect { get; set; }

        public bool SmoothScroll
        {
            get { return _smoothScroll; }
            set
            {
                if (_smoothScroll == value)
                    return;
                _smoothScroll = value;

                // Scroll bar settings are rebuilt whenever the scroll mode actually changes.
                SetClientRects();
            }
        }

        public bool CheckBoxes
        {
            get { return _checkBoxes; }
            set
            {
                _checkBoxes = value;
            }
        }

        public bool PropagateChecks { get; set; }
        /// <summary>
        /// Setting this goes through DoSelection, so BeforeSelect can refuse the change and
        /// AfterSelect fires.
        /// </summary>
        public DvTreeNode Selected { get { return _curNode; } set { SelectItem(value); } }

        public DvTreeNode HoverNode { get { return _hoverNode; } }

        public Pen InsertPen { get; set; }

        // Default images
        public Image DefaultFolderOpenIcon { get; set; }
        public Image DefaultFolderClosedIcon { get; set; }
        public Image DefaultLeafNodeIcon { get; set; }
        public Image DefaultExpandNodeIcon { get; set; }
        public Image DefaultContractNodeIcon { get; set; }
        public Image DefaultCheckedIcon { get; set; }
        public Image DefaultUncheckedIcon { get; set; }
        public Image DefaultMixedCheckIcon { get; set; }

        public TreeListNode<DvTreeNode>.TreeList<DvTreeNode> Children
        {
            get
            {
                return _rootNode.Children;
            }
        }

        #endregion
        #region Constructors

        private DvTreeView() : base(null) { }

        public DvTreeView(IControlHost controlHost) : base(controlHost)
        {
            // Drawing goes through this buffer; it is resized in the BoundingBox setter and used
            // by OnDraw.
            _doubleBuffer = new DoubleBuffer();

            _rootNode = new RootNode(this);

            _dragScrollTimer = new Timer();
            _dragHoverTimer = new Timer();
            // The scroll timer repeats every 100 ms while a drag sits in a scroll band; the hover
            // timer expands a collapsible node after the drag has rested on it for one second.
            _dragScrollTimer.Interval = 100; // Milliseconds
            _dragScrollTimer.Tick += new EventHandler(_dragScrollTimer_Tick);
            _dragHoverTimer.Interval = 1000;
            _dragHoverTimer.Tick += new EventHandler(_dragHoverTimer_Tick);

            _dragCursor = new CustomCursor();
            _dragNoCursor = new CustomCursor();

            Font = DefaultFont;
            TextColor = DefaultTextColor;
            TextBkgColor = DefaultTextBkgColor;
            HighlightColor = DefaultHighlightColor;
            HighlightBkgColor = DefaultHighlightBkgColor;
            BackColor = SystemColors.Window;
            _padding.All = 5;
            _smoothScroll = true;
            HasLines = true;
            PropagateChecks = true;
            InsertPen = new Pen(Color.Red, 1);
            DefaultFolderOpenIcon = TreeView.Resource.Folder_Open;
            DefaultFolderClosedIcon = TreeView.Resource.Folder_Closed;
            DefaultLeafNodeIcon = TreeView.Resource.DocumentHS;
            DefaultExpandNodeIcon = TreeView.Resource.plus;
            DefaultContractNodeIcon = TreeView.Resource.minus;

            // Check box images.
            Size glyphSize = CheckBoxRenderer.GetGlyphSize(controlHost.CreateGraphics(), CheckBoxState.CheckedNormal);
            DefaultCheckedIcon = new Bitmap(glyphSize.Width, glyphSize.Height);
            CheckBoxRenderer.DrawCheckBox(Graphics.FromImage(DefaultCheckedIcon), new Point(0, 0), CheckBoxState.CheckedNormal);
            DefaultUncheckedIcon = new Bitmap(glyphSize.Width, glyphSize.Height);
            CheckBoxRenderer.DrawCheckBox(Graphics.FromImage(DefaultUncheckedIcon), new Point(0, 0), CheckBoxState.UncheckedNormal);
            DefaultMixedCheckIcon = new Bitmap(glyphSize.Width, glyphSize.Height);
            CheckBoxRenderer.DrawCheckBox(Graphics.FromImage(DefaultMixedCheckIcon), new Point(0, 0), CheckBoxState.MixedNormal);
        }

        #endregion
        #region Primary Methods

        public void Clear()
        {
            // Cached node references are dropped before the children go so that no stale selection
            // or top row outlives the nodes.
            _curNode = null;
            _topNode = null;
            Children.Clear();
        }

        /// <summary>
        /// Returns true only to the caller that actually suspended drawing. There is no nesting
        /// count, so the first EndUpdate resumes drawing whatever the earlier calls returned.
        /// </summary>
        public bool BeginUpdate()
        {
            bool retVal = !_drawingSuspended;

            _drawingSuspended = true;
            return retVal;
        }

        /// <summary>
        /// Does the full relayout that node add, remove and expand callbacks skip while drawing is
        /// suspended, then repaints once.
        /// </summary>
        public void EndUpdate()
        {
            if (!_drawingSuspended)
                return;

            _drawingSuspended = false;
            UpdateMaxSize();
            SetClientRects();
            SetTopNode(_controlHost.ScrollPosition.Y);
            Invalidate();
        }

        /// <summary>
        /// Repaints are dropped while drawing is suspended; EndUpdate makes up for them.
        /// </summary>
        public void Invalidate()
        {
            if (_drawingSuspended)
                return;

            _controlHost.Invalidate();
        }

        /// <summary>
        /// Walks the tree from the first top-level node using NextNode. The flag is passed through
        /// to NextNode, and the hidden root itself is never yielded.
        /// </summary>
        public IEnumerable<DvTreeNode> AllNodes(bool onlyExpanded)
        {
            if (_rootNode.NumChildren > 0)
            {
                DvTreeNode node = _rootNode.Children.First;
                while (node != null)
                {
                    yield return node;
                    node = node.NextNode(true, onlyExpanded);
                }
            }
        }

        /// <summary>
        /// Starts the walk at firstNode. Unless ascendAbove is set, firstNode is passed to NextNode
        /// as a bound so that the walk stays within firstNode's subtree.
        /// </summary>
        public IEnumerable<DvTreeNode> AllNodesFrom(DvTreeNode firstNode, bool ascendAbove, bool onlyExpanded)
        {
            if (firstNode != null)
            {
                DvTreeNode node = firstNode;
                while (node != null)
                {
                    yield return node;
                    node = node.NextNode(true, onlyExpanded, ascendAbove ? null : firstNode);
                }
            }
        }

        public void Sort(LinkList<DvTreeNode>.SortCallback sortCallback, bool recurse, object userData)
        {
            _rootNode.Sort(sortCallback, recurse, userData);
        }

        public DvTreeNode GetNode(string path)
        {
            return _rootNode.GetNodeRelative(path);
        }

        public DvTreeNode FindNode(TreeNodeFindDelegate callback, bool recurse)
        {
            return _rootNode.FindNode(callback, recurse);
        }

        public bool IsItemSelected(DvTreeNode node)
        {
            return node != null && node == _curNode;
        }

        /// <summary>
        /// True for top-level nodes, whose parent is the hidden root, and for nodes with no parent
        /// at all.
        /// </summary>
        public bool IsRootNode(DvTreeNode node)
        {
            if (node == null)
                return false;

            if (node.Parent == null || node.Parent == _rootNode)
                return true;

            return false;
        }

        public void SelectItem(DvTreeNode node)
        {
            DoSelection(node);
        }

        public void ExpandAll() { _rootNode.ExpandAll(); }
        public void ContractAll() { _rootNode.ContractAll(); }

        /// <summary>
        /// Returns false when nothing is selected or the node is already open, so callers can tell
        /// whether anything changed.
        /// </summary>
        public bool ExpandCurrent()
        {
            if (_curNode == null || _curNode.Expanded)
                return false;

            _curNode.Expanded = true;
            Invalidate();
            return true;
        }

        public bool ContractCurrent()
        {
            if (_curNode == null || !_curNode.Expanded)
                return false;

            _curNode.Expanded = false;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Unlike ExpandCurrent and ContractCurrent, this does not call Invalidate itself.
        /// </summary>
        public void ToggleCurrent()
        {
            if (_curNode == null)
                return;

            _curNode.Expanded = !_curNode.Expanded;
        }

        /// <summary>
        /// Selects the first top-level node. CheckNoSelection may already have done so, in which
        /// case DoFirstItem sees no change and returns false.
        /// </summary>
        public bool FirstItem()
        {
            if (CheckNoSelection())
                return false;

            return DoFirstItem();
        }

        public bool LastItem()
        {
            CheckNoSelection();     // To make sure _curNode is always valid
            return false;           // Ignore!
        }

        public bool NextItem()
        {
            if (CheckNoSelection() || _curNode == null)
                return false;

            // Moves one visible row down; returns false at the last row.
            DvTreeNode newNode = _curNode.NextVisible();

            if (newNode == null)
                return false;

            DoSelection(newNode);
            return true;
        }

        public bool PrevItem()
        {
            if (CheckNoSelection() || _curNode == null)
                return false;

            // PrevVisible can step from the first top-level node up to the hidden root, which must
            // never become the selection.
            DvTreeNode newNode = _curNode.PrevVisible();

            if (newNode == null || newNode == _rootNode)
                return false;

            DoSelection(newNode);
            return true;
        }

        public bool NextPage()
        {
            if (CheckNoSelection())
                return false;

            if (BottomPage())
                return true;
            return false;
        }

        public bool PrevPage()
        {
            if (CheckNoSelection())
                return false;

            if (TopPage())
                return true;
            return false;
        }

        public bool TopPage()
        {
            CheckNoSelection();     // To make sure _curNode is always valid
            return false;           // Shouldn't happen
        }

        public bool BottomPage()
        {
            CheckNoSelection();     // To make sure _curNode is always valid
            return false;           // Shouldn't happen
        }

        #endregion
        #region HostedControlBase Virtual Tree Methods Overrides

        /// <summary>
        /// The top row is found again for the new size before the scroll bars are recomputed, and
        /// the double buffer is matched to the new size.
        /// </summary>
        public override Rectangle BoundingBox
        {
            get { return base.BoundingBox; }
            set
            {
                base.BoundingBox = value;
                SetTopNode(_controlHost.ScrollPosition.Y);
                SetClientRects();
                _doubleBuffer.Resize(_boundingBox.Size);
            }
        }

        public bool AllowDrag { get; set; }

        public bool AllowDrop
        {
            get { return _controlHost.AllowDrop; }
            set { _controlHost.AllowDrop = value; }
        }

        public bool AllowDropOnRoot
        {
            get { return _rootNode.AllowDrop; }
            set { _rootNode.AllowDrop = value; }
        }

        #endregion

        #region HostedControlBase Virtual Tree Methods
        /// <summary>
        /// Whether the host last gave this tree the focus; selections are drawn highlighted then.
        /// </summary>
        public bool HasFocus { get; private set; }

        /// <summary>
        /// Tracks focus for drawing and repaints so that the selection highlight follows it.
        /// </summary>
        public override bool OnFocus(bool bFocus)
        {
            base.OnFocus(bFocus);
            HasFocus = bFocus;
            Invalidate();
            return true;
        }


        /// <summary>
        /// Everything is drawn into the double buffer and then copied to the target at the
        /// control's offset. While drawing is suspended, the tree is not redrawn into the buffer
        /// before that copy.
        /// </summary>
        public override void OnDraw(Graphics g, int scale)
        {
            Graphics gBuffer = _doubleBuffer.BeginPaint(g);
            if (gBuffer == null)
            {
                return;
            }

            if (!_drawingSuspended)
            {
                DoDraw(gBuffer);
            }

            _doubleBuffer.EndPaint(g, _ofsX, _ofsY);
        }

        /// <summary>
        /// Scrolling through this property keeps _topNode in step with the host's scroll position;
        /// the drag scroll timer and the mouse wheel both use it.
        /// </summary>
        public override Point ScrollPosition
        {
            get { return ControlHost.ScrollPosition; }
            set
            {
                if (ControlHost.ScrollPosition == value)
                    return;
                ControlHost.ScrollPosition = value;
                SetTopNode(ControlHost.ScrollPosition.Y);
                Invalidate();
            }
        }

        public override void OnMouseEnter(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Forwards the press to the node under the pointer in node-relative coordinates. It then
        /// records a drag start area centred on the press, for example a 4x4 drag size at (50,30)
        /// gives a rectangle from (48,28). The pressed node becomes the drag candidate only when
        /// AllowDrag is set.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            int itemX, itemY, itemHitX, itemHitY;
            DvTreeNode node = HitTest(e.X, e.Y, out itemX, out itemY, out itemHitX, out itemHitY);
            if (node != null)
                node.OnMouseDown(itemHitX, itemHitY, e.Button);

            Size dragSize = SystemInformation.DragSize;
            _dragStartRect = new Rectangle(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);

            if (AllowDrag)
                _dragNode = node;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            int itemX, itemY, itemHitX, itemHitY;
            SelectionEdge edge;
            DvTreeNode node = HitTest(e.X, e.Y, out itemX, out itemY, out itemHitX, out itemHitY, out edge);
            // Sends leave and enter notifications only when the node under the pointer changes, so
            // moving within one row does not repeat them.
            if (node != _hoverNode)
            {
                if (_hoverNode != null)
                {
                    _hoverNode.OnMouseLeave();
                    OnNodeLeave(_hoverNode);
                }
                _hoverNode = node;
                if (_hoverNode != null)
                {
                    _hoverNode.OnMouseEnter(itemHitX, itemHitY);
                    OnNodeEnter(_hoverNode, itemX, itemY);
                }
            }

            // A drag starts only after the pointer has left the drag start area and both the node
            // and the CanDragNode hook allow it. Hover is cleared and two cursors are built from
            // the node's image, one for an allowed drop and one for a refused drop; _dragNode is
            // cleared once DoDragDrop returns.
            if (_dragNode != null && !_dragStartRect.Contains(e.Location) && _dragNode.CanDrag() && CanDragNode(_dragNode))
            {
                if (_hoverNode != null)
                {
                    _hoverNode.OnMouseLeave();
                    OnNodeLeave(_hoverNode);
                    _hoverNode = null;
                }
                _hoverEdge = SelectionEdge.None;
                SetCursorFromNode(_dragCursor, Cursors.Arrow, _dragNode, itemHitX, itemHitY);
                SetCursorFromNode(_dragNoCursor, Cursors.No, _dragNode, itemHitX, itemHitY);
                DoDragDrop(new DvTreeViewDragDataContainer(_dragNode), DragDropEffects.Move);
                _dragNode = null;
                return;
            }

            if (_hoverNode != null)
                _hoverNode.OnMouseMove(itemHitX, itemHitY);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            int itemX, itemY, itemHitX, itemHitY;
            DvTreeNode node = HitTest(e.X, e.Y, out itemX, out itemY, out itemHitX, out itemHitY);
            if (node != null)
                node.OnMouseUp(itemHitX, itemHitY, e.Button);
            // Releasing the button always ends the drag candidacy, whether or not a drag started.
            _dragNode = null;
        }

        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            int itemX, itemY, itemHitX, itemHitY;
            DvTreeNode node = HitTest(e.X, e.Y, out itemX, out itemY, out itemHitX, out itemHitY);
            if (node != null)
                node.OnMouseDoubleClick(itemHitX, itemHitY, e.Button);
        }

        /// <summary>
        /// One wheel notch reports a delta of 120, so with 3 lines per notch a delta of 120 gives 3
        /// rows up and -240 gives 6 rows down. The scroll distance is the summed height of the rows
        /// stepped over, starting from the part of the top row already scrolled off. It is negated
        /// when scrolling up. The pointer's hover is then re-evaluated against the new layout.
        /// </summary>
        public override void OnMouseWheel(MouseEventArgs e)
        {
            if (_topNode == null)
                return;

            int nScrollLines = SystemInformation.MouseWheelScrollLines;
            int nScrollRelative = (e.Delta * nScrollLines) / 120;

            int newScrollY = Math.Abs(_topNodeOffset);

            bool leaveScroll = nScrollRelative < 0;
            nScrollRelative = Math.Abs(nScrollRelative);
            // Handle an oddity in the offset
            DvTreeNode node = _topNode;
            // A partly scrolled top row counts as one of the steps, and the walk starts from its
            // neighbour in the scroll direction.
            if (_topNodeOffset != 0)
            {
                nScrollRelative--;
                node = leaveScroll ? node.NextVisible() : node.PrevVisible();
            }
            for (int i = 0; i < nScrollRelative; i++)
            {
                newScrollY += node.Height;
                var tempNode = leaveScroll ? node.NextVisible() : node.PrevVisible();
                // Stops at the first or last visible row, so a large wheel delta near an end only
                // scrolls as far as the rows allow.
                if (tempNode == null)
                    break;
                node = tempNode;
            }
            Point newOfs = ScrollPosition;
            if (!leaveScroll)
                newScrollY *= -1;
            newOfs.Y += newScrollY;
            ScrollPosition = newOfs;
            this.OnMouseMove(e);
        }

        public override void OnMouseLeave()
        {
            if (_hoverNode != null)
            {
                _hoverNode.OnMouseLeave();
                OnNodeLeave(_hoverNode);
                _hoverNode = null;
            }
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    PrevItem();
                    break;
                case Keys.Down:
                    NextItem();
                    break;
                case Keys.Left:
                    ContractCurrent();
                    break;
                case Keys.Right:
                case Keys.Return:
                    ExpandCurrent();
                    break;
            }
        }

        public override void OnKeyUp(KeyEventArgs e)
        {
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// Enters drop mode and accepts only data carrying this tree's node container; any other
        /// drag shows no drop effect.
        /// </summary>
        public override void OnDragEnter(DragEventArgs e)
        {
            _dropMode = true;
            _hoverNode = null;
            _hoverEdge = SelectionEdge.None;
            if (e.Data.GetDataPresent(typeof(DvTreeViewDragDataContainer)))
                e.Effect = e.AllowedEffect;
            else
                e.Effect = DragDropEffects.None;
        }

        public override void OnDragOver(DragEventArgs e)
        {
            Point clientPoint = _controlHost.PointToClient(new Point(e.X, e.Y));
            int itemX, itemY, itemHitX, itemHitY;
            SelectionEdge edge;
            DvTreeNode node = HitTest(clientPoint.X, clientPoint.Y, out itemX, out itemY, out itemHitX, out itemHitY, out edge);
            DvTreeViewDragDataContainer dragData = e.Data.GetData(typeof(DvTreeViewDragDataContainer)) as DvTreeViewDragDataContainer;
            // The drag node recorded at mouse-down is preferred; otherwise the node comes from the
            // drag data.
            DvTreeNode dragNode = _dragNode != null ? _dragNode : (dragData != null ? dragData.Node : null);
            bool acceptableDrop = false;
            // The drop effect is worked out only when the hovered node or edge changes; otherwise
            // e.Effect is left untouched, and only the hover state and auto-scroll are updated.
            if (_hoverNode != node || _hoverEdge != edge)
            {
                DvTreeNode acceptNode = null;
                if (node != null)
                {
                    // For an Inside hit, the drop goes into the node when the node, the dragged
                    // node and CanDropNode all agree. Otherwise the edge is moved to Top or Bottom
                    // by which half of the row was hit, so a 20-pixel row with hit Y 8 becomes
                    // Top.
                    if (edge == SelectionEdge.Inside)
                    {
                        if (!node.CanAddChildren)
                            acceptableDrop = false;

                        if (!acceptableDrop)
                            acceptableDrop = node.CanAcceptDrop(dragNode, node, edge) && dragNode.CanDrop(node, edge) && CanDropNode(dragNode, node, edge);

                        if (!acceptableDrop)
                        {
                            int itemTall = node.Height;
                            if (itemHitY <= itemTall / 2)
                                edge = SelectionEdge.Top;
                            else
                                edge = SelectionEdge.Bottom;
                        }
                    }
                    // An edge drop inserts among siblings, so the parent must accept it. For
                    // top-level nodes that parent is the hidden root, ruled by AllowDropOnRoot.
                    if (edge == SelectionEdge.Inside)
                        acceptNode = node;
                    else if (node.Parent != null)
                        acceptNode = node.Parent;
                }
                if (acceptableDrop)
                    e.Effect = e.AllowedEffect;
                else if (node == null || (acceptNode != null && (!acceptNode.CanAcceptDrop(dragNode, node, edge) || !dragNode.CanDrop(node, edge) || !CanDropNode(dragNode, node, edge))))
                {
                    e.Effect = DragDropEffects.None;
                    edge = SelectionEdge.None;
                }
                else
                {
                    e.Effect = e.AllowedEffect;
                    acceptableDrop = true;
                }
            }
            ScrollDragDrop(clientPoint, node, edge);
        }

        /// <summary>
        /// Updates the drag hover state, restarts the one-second auto-expand timer when the target
        /// node changes, and sets the auto-scroll band from how deep the pointer sits in the top or
        /// bottom 30-pixel band. For example, with _clientRect.Y 5 and pointer Y 10, the band is
        /// -(35-10)/5 = -5, so each tick scrolls up 25 pixels.
        /// </summary>
        protected void ScrollDragDrop(Point clientPoint, DvTreeNode node, SelectionEdge edge)
        {
            if (_hoverNode != node || _hoverEdge != edge)
                Invalidate();
            if (_hoverNode != node)
            {
                _hoverNode = node;
                _dragHoverTimer.Stop();
                if (_hoverNode != null && _hoverNode.CanExpand)
                    _dragHoverTimer.Start();
            }
            _hoverEdge = edge;

            // Manage scrolling while dragging
            int newScrollBand = 0;
            if (_controlHost.CanScroll(ScrollDirection.Up) && clientPoint.Y <= _clientRect.Y + _dragEdgeHeight)
            {
                newScrollBand = -(_clientRect.Y + _dragEdgeHeight - clientPoint.Y) / _dragScrollAmount;
                if (newScrollBand < -_dragMaxScrollBand)
                    newScrollBand = -_dragMaxScrollBand;
            }
            else if (_controlHost.CanScroll(ScrollDirection.Down) && clientPoint.Y >= _clientRect.Y + _clientRect.Height - _dragEdgeHeight)
            {
                newScrollBand = (clientPoint.Y - (_clientRect.Y + _clientRect.Height - _dragEdgeHeight)) / _dragScrollAmount;
                if (newScrollBand > _dragMaxScrollBand)
                    newScrollBand = _dragMaxScrollBand;
            }
            // The timer is started or stopped only when the band changes, so repeated drag-over
            // events do not restart it.
            if (newScrollBand != _dragScrollBand)
            {
                _dragScrollBand = newScrollBand;
                if (_dragScrollBand != 0)
                    _dragScrollTimer.Start();
                else
                    _dragScrollTimer.Stop();
            }
        }

        /// <summary>
        /// Uses the hover target left by the last OnDragOver. Inside drops append the node to the
        /// target's children. Top and Bottom drops insert it into the target's parent, passing the
        /// target's previous sibling for Top and the target itself for Bottom as the second
        /// argument. With no parent, the node is added to the top level.
        /// </summary>
        public override void OnDragDrop(DragEventArgs e)
        {
            if (_hoverNode == null)
                return;
            DvTreeViewDragDataContainer dataContainer = e.Data.GetData(typeof(DvTreeViewDragDataContainer)) as DvTreeViewDragDataContainer;
            if (dataContainer != null)
            {
                bool doDrop = true;
                DvTreeNode nodeToDrop = dataContainer.Node;
                // A node dropped inside its own parent is ignored. OnAcceptDrop can refuse the drop
                // or, through doDrop, ask that the tree not move the node while OnDrop is still
                // called.
                if (nodeToDrop != null && (_hoverEdge != SelectionEdge.Inside || nodeToDrop.Parent != _hoverNode) && _hoverNode.OnAcceptDrop(nodeToDrop, out doDrop))
                {
                    if (doDrop)
                    {
                        if (_hoverEdge == SelectionEdge.Inside)
                            _hoverNode.InsertAtEnd(nodeToDrop);
                        else if (_hoverNode.Parent != null)
                            _hoverNode.Parent.Insert(nodeToDrop, _hoverEdge == SelectionEdge.Top ? _hoverNode.Prev : _hoverNode);
                        else
                            _rootNode.Children.Add(nodeToDrop);
                    }
                    // OnDrop runs whenever OnAcceptDrop agreed, even if doDrop asked the tree not
                    // to move the node itself.
                    nodeToDrop.OnDrop(_hoverNode);
                }
            }
            EndDrag(true);
            Console.WriteLine("DragDrop");
        }

        /// <summary>
        /// Keeps _dragNode so that a drag leaving and re-entering the tree still knows its node in
        /// OnDragOver.
        /// </summary>
        public override void OnDragLeave(EventArgs e)
        {
            EndDrag(false);
        }

        public override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the system drag cursors with the node images built when the drag started,
        /// choosing the refused one when no drop effect is allowed.
        /// </summary>
        public override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            if (e.Effect == DragDropEffects.None)
                _dragNoCursor.SetCurrent();
            else
                _dragCursor.SetCurrent();
        }

        /// <summary>
        /// Stops both timers and clears the drop highlight. Only a completed drop (final true)
        /// forgets the dragged node.
        /// </summary>
        private void EndDrag(bool final)
        {
            _dragScrollTimer.Stop();
            _dragHoverTimer.Stop();
            _dropMode = false;
            _hoverNode = null;
            _hoverEdge = SelectionEdge.None;
            if (final)
                _dragNode = null;
            Invalidate();
        }

        #endregion

        #region HostedControlBase Virtual Helpers

        public void OnNodeAdded(DvTreeNode node)
        {
            if (_drawingSuspended)
                return;

            UpdateMaxSize();
            SetClientRects();
            SetTopNode(_controlHost.ScrollPosition.Y);
        }

        /// <summary>
        /// References to the removed node are cleared first, even while drawing is suspended, so
        /// that later layout or drawing never follows a detached node.
        /// </summary>
        public void OnNodeRemoved(DvTreeNode node)
        {
            if (_curNode == node)
                _curNode = null;
            if (_topNode == node)
                _topNode = null;
            if (_rootNode == node)
                _rootNode = null;

            if (_drawingSuspended)
                return;

            UpdateMaxSize();
            SetClientRects();
            SetTopNode(_controlHost.ScrollPosition.Y);
        }

        public void OnNodeExpandedChanged(DvTreeNode node, bool newValue)
        {
            if (_drawingSuspended)
                return;

            UpdateMaxSize();
            SetClientRects();
            SetTopNode(_controlHost.ScrollPosition.Y);
        }

        #endregion

        #region Class Helpers

        public DvTreeNode HitTest(Point point)
        {
            int itemX, itemY, itemHitX, itemHitY;
            return HitTest(point.X, point.Y, out itemX, out itemY, out itemHitX, out itemHitY);
        }

        public DvTreeNode HitTest(int x, int y, out int itemX, out int itemY, out int itemHitX, out int itemHitY)
        {
            SelectionEdge edge;
            return HitTest(x, y, out itemX, out itemY, out itemHitX, out itemHitY, out edge);
        }

        /// <summary>
        /// Walks the visible rows from _topNode, adding each row's height and applying NextNode's
        /// indent change, until a row spans y. A point in the indent area left of the node is not a
        /// hit. With the 4-pixel edge on a 20-pixel row, hit Y 3 gives Top, 17 gives Bottom and 10
        /// gives Inside. Misses return null, zeros and None.
        /// </summary>
        public DvTreeNode HitTest(int x, int y, out int itemX, out int itemY, out int itemHitX, out int itemHitY, out SelectionEdge edge)
        {
            if (_topNode != null && _clientRect.Contains(x, y))
            {
                x -= _clientRect.X;
                y -= _clientRect.Y;
                int numberTabs = IndentSize;
                int totalIndent = _topIndentLevel * numberTabs;
                int tempIndent;
                int tempY = _topNodeOffset;
                DvTreeNode node = _topNode;
                while (node != null)
                {
                    int itemTall = node.Height;
                    if (x > totalIndent && y >= tempY && y < tempY + itemTall)
                    {
                        itemX = _clientRect.X + totalIndent;
                        itemY = _clientRect.Y + tempY;
                        itemHitX = x - totalIndent;
                        itemHitY = y - tempY;
                        if (itemHitY <= _selectionEdgeWidth)
                            edge = SelectionEdge.Top;
                        else if (itemHitY >= itemTall - _selectionEdgeWidth)
                            edge = SelectionEdge.Bottom;
                        else
                            edge = SelectionEdge.Inside;
                        return node;
                    }
                    tempY += itemTall;
                    node = node.NextNode(true, true, null, out tempIndent);
                    if (node == null)
                        break;
                    // Indent changes from NextNode are in levels and are scaled by IndentSize into
                    // pixels.
                    if (tempIndent != 0)
                        totalIndent += tempIndent * numberTabs;
                }
            }
            itemX = itemY = itemHitX = itemHitY = 0;
            edge = SelectionEdge.None;
            return null;
        }

        protected virtual void OnNodeEnter(DvTreeNode node, int itemX, int itemY)
        {
        }

        protected virtual void OnNodeLeave(DvTreeNode node)
        {
        }

        protected virtual bool CanDragNode(DvTreeNode node)
        {
            return true;
        }

        /// <summary>
        /// Refuses drops on the node itself and into its own subtree. It also refuses the two no-op
        /// spots: the top edge of its next sibling and the bottom edge of its previous sibling,
        /// which would leave the order unchanged.
        /// </summary>
        protected virtual bool CanDropNode(DvTreeNode srcNode, DvTreeNode destNode, SelectionEdge edge)
        {
            if (destNode == null || destNode == srcNode || (srcNode.Next == destNode && edge == SelectionEdge.Top) || (srcNode.Prev == destNode && edge == SelectionEdge.Bottom) || destNode.HasAnscestor(srcNode))
                return false;
            return true;
        }

        /// <summary>
        /// Sets _clientRect from the padding, then decides which scroll bars are needed. Space for
        /// a bar is taken from, or given back to, the client size depending on whether the bar is
        /// already on. A second pass catches one bar forcing the other. For example, in a 200x100
        /// client with 300 pixels of rows, the vertical bar narrows the width, and if the widest
        /// node then overflows, a horizontal bar is added too.
        /// </summary>
        protected void SetClientRects()
        {
            if (_drawingSuspended)
                return;

            // Nothing is laid out until the host has given the control a size.
            if (_boundingBox.IsEmpty)
                return;

            _clientRect = new Rectangle(_boundingBox.X + Padding.Left, _boundingBox.Y + Padding.Top, _boundingBox.Width - Padding.Horizontal, _boundingBox.Height - Padding.Vertical);

            if (_inSetClientRects)
                return;

            Size scrollSize = _controlHost.ScrollSize;

            int clientWidth = _clientRect.Width;
            int clientHeight = _clientRect.Height;
            int treeWidth = _maxWidth;
            bool hScrolling, vScrolling;

            _controlHost.IsScrollEnabled(out hScrolling, out vScrolling);

            bool newNeedVert = (_totHeight > clientHeight);
            if (newNeedVert && !vScrolling)        // Need vert but not set
                clientWidth -= scrollSize.Width;
            else if (!newNeedVert && vScrolling)   // Don't need vert, but did before
                clientWidth += scrollSize.Width;

            bool newNeedHorz = (treeWidth > clientWidth);
            if (newNeedHorz && !hScrolling)        // Need horz but not set
                clientHeight -= scrollSize.Height;
            else if (!newNeedHorz && hScrolling)   // Don't need horz, but did before
                clientHeight += scrollSize.Height;

            if (!newNeedVert && _totHeight > clientHeight)
            {
                newNeedVert = true;
                clientWidth -= scrollSize.Width;
            }
            if (!newNeedHorz && treeWidth > clientWidth)
            {
                newNeedHorz = true;
                clientHeight -= scrollSize.Height;
            }

            // The vertical range runs from 0 to the total row height, with the visible height
            // after the bars are removed.
            if (newNeedVert)
                _controlHost.SetVScroll(_controlHost.ScrollPosition.Y, 0, _totHeight, LineHeight, clientHeight);

            if (newNeedHorz)
                _controlHost.SetHScroll(_controlHost.ScrollPosition.X, 0, _maxWidth - 1, 5, clientWidth);

            // EnableScroll may change the bounding box and call back into this method; the flag
            // makes that nested call stop after refreshing _clientRect.
            if (!_inSetClientRects)
            {
                _inSetClientRects = true;
                _controlHost.EnableScroll(newNeedHorz, newNeedVert);
                _inSetClientRects = false;
            }
        }

        /// <summary>
        /// Totals only the nodes NextNode reaches with expanded-only set. Rows reporting a height
        /// of zero or less count as LineHeight, and the total becomes the vertical scroll range.
        /// </summary>
        protected void UpdateMaxSize()
        {
            int defHeight = LineHeight;

            _maxWidth = _maxHeight = _totHeight = 0;
            foreach (DvTreeNode node in AllNodes(true))
            {
                int width = node.Width;
                if (width > _maxWidth)
                    _maxWidth = width;
                int height = node.Height;
                if (height <= 0)
                    height = defHeight;
                if (height > _maxHeight)
                    _maxHeight = height;
                _totHeight += height;
            }
        }

        /// <summary>
        /// Returns true only when the tree has no top-level nodes. Otherwise it selects the first
        /// node if nothing is selected and returns false, so navigation methods can assume a
        /// selection.
        /// </summary>
        protected bool CheckNoSelection()
        {
            if (_rootNode.NumChildren > 0)
            {
                if (_curNode == null)
                    DoFirstItem();
                return false;
            }
            // No root, or no current node to select
            return true;
        }

        #endregion
        #region Navigation Implementation Helpers

        protected bool DoFirstItem()
        {
            if (_curNode == _rootNode.Children.First)
                return false;
            DoSelection(_rootNode.Children.First);
            return true;
        }

        /// <summary>
        /// Selecting the current node again does nothing. With several BeforeSelect handlers, only
        /// the last one's return value counts, as with any multicast delegate.
        /// </summary>
        protected void DoSelection(DvTreeNode node)
        {
            if (node == _curNode)
                return;

            if (!OnBeforeSelect(node))        // Here's the callbacks
                return;

            _curNode = node;
            OnAfterSelect(node);
            Invalidate();
        }

        /// <summary>
        /// Finds the visible row whose span contains scrollY and stores how far into it the view
        /// starts. For example, with 20-pixel rows and scrollY 45, the third row (40 to 60) becomes
        /// the top with offset -5. The indent level is accumulated along the way for HitTest and
        /// drawing.
        /// </summary>
        protected void SetTopNode(int scrollY)
        {
            int tempY = 0;
            _topIndentLevel = 0;
            DvTreeNode tempNode = _rootNode.Children.First;

            while (tempNode != null)
            {
                int itemTall = tempNode.Height;

                if (scrollY >= tempY && scrollY < tempY + itemTall)
                {
                    _topNode = tempNode;
                    _topNodeOffset = -(scrollY - tempY);
                    return;
                }
                tempY += itemTall;

                int indentChange;
                tempNode = tempNode.NextNode(true, true, null, out indentChange);
                if (tempNode == null)
                    break;

                _topIndentLevel += indentChange;
            }
        }

        #endregion
        #region Drawing Methods

        protected virtual void DoDraw(Graphics g)
        {
            DoDrawBackground(g);
            DoDrawItems(g);
        }

        protected void DoDrawBackground(Graphics g)
        {
            g.FillRectangle(new SolidBrush(BackColor), _boundingBox);
        }

        /// <summary>
        /// Anti-aliasing is turned on only for the insertion line and then turned off again for the
        /// rest of the drawing.
        /// </summary>
        private void DrawPath(Graphics g, Point[] points)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawLines(InsertPen, points);
            g.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Draws rows from _topNode down, moving the node, indent and full-row rectangles together.
        /// The walk stops once a row starts below the client area. The rectangle of the drag target
        /// row is remembered so the insertion line can be drawn on top after all rows.
        /// </summary>
        protected void DoDrawItems(Graphics g)
        {
            int numberTabs = IndentSize;
            int tempIndent = _topIndentLevel;
            int totalIndent = tempIndent * numberTabs;
            Rectangle nodeRect = new Rectangle(_clientRect.X + totalIndent, _clientRect.Y + _topNodeOffset, _clientRect.Width - totalIndent, LineHeight);
            Rectangle indentRect = new Rectangle(_clientRect.X, _clientRect.Y + _topNodeOffset, totalIndent, LineHeight);
            Rectangle fullRect = new Rectangle(_clientRect.X, _clientRect.Y + _topNodeOffset, _clientRect.Width, LineHeight);

            int indentChange;
            Rectangle dropRect = new Rectangle();
            DvTreeNode tempNode = _topNode;
            while (tempNode != null)
            {
                int itemTall = tempNode.Height;
                nodeRect.Height = itemTall;
                indentRect.Height = itemTall;
                fullRect.Height = itemTall;

                tempNode.DrawIndent(g, fullRect, indentRect);
                // A node is drawn as a drop target only during a drag, and only when the drop
                // would go inside it.
                tempNode.Draw(g, nodeRect, _dropMode && _hoverNode == tempNode && _hoverEdge == SelectionEdge.Inside);

                if (_dropMode && _hoverNode == tempNode && _hoverEdge != SelectionEdge.None)
                    dropRect = nodeRect;

                nodeRect.Y += itemTall;
                indentRect.Y += itemTall;
                fullRect.Y += itemTall;
                // Rows fully below the visible area are not drawn, so drawing cost follows the
                // window height rather than the tree size.
                if (nodeRect.Y > _clientRect.Bottom)
                    break;

                tempNode = tempNode.NextNode(true, true, null, out indentChange);
                if (tempNode == null)
                    break;

                if (indentChange != 0)
                {
                    tempIndent += indentChange;
                    totalIndent = tempIndent * numberTabs;
                    nodeRect.X = _clientRect.X + totalIndent;
                    nodeRect.Width = _clientRect.Width - totalIndent;
                    indentRect.Width = totalIndent;
                }
            }

            if (dropRect.Width > 0)
            {
                // A straight line marks a gap between collapsed siblings. Otherwise a line with
                // ends bent 4 pixels into the row is drawn, which sets it apart from a neighbour's
                // children.
                if (_hoverEdge == SelectionEdge.Top)
                {
                    if (_hoverNode.Prev != null && !_hoverNode.Prev.Expanded)
                        DrawPath(g, new Point[] { new Point(dropRect.X, dropRect.Y), new Point(dropRect.Right, dropRect.Y) });
                    else
                        DrawPath(g, new Point[] { new Point(dropRect.X, dropRect.Y + 4), new Point(dropRect.X + 4, dropRect.Y), new Point(dropRect.Right - 4, dropRect.Y), new Point(dropRect.Right, dropRect.Y + 4) });
                }
                else if (_hoverEdge == SelectionEdge.Bottom)
                {
                    if (!_hoverNode.Expanded && _hoverNode.Next != null)
                        DrawPath(g, new Point[] { new Point(dropRect.X, dropRect.Bottom), new Point(dropRect.Right, dropRect.Bottom) });
                    else
                        DrawPath(g, new Point[] { new Point(dropRect.X, dropRect.Bottom - 4), new Point(dropRect.X + 4, dropRect.Bottom), new Point(dropRect.Right - 4, dropRect.Bottom), new Point(dropRect.Right, dropRect.Bottom - 4) });
                }
            }
        }

        #endregion
        #region Delegate Callers

        /// <summary>
        /// Without subscribers every selection is allowed.
        /// </summary>
        protected bool OnBeforeSelect(DvTreeNode node)
        {
            if (BeforeSelect != null)
                return BeforeSelect(node);
            return true;
        }

        protected void OnAfterSelect(DvTreeNode node)
        {
            if (AfterSelect != null)
                AfterSelect(node);
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Fires once after a drag has rested one second on an expandable node, opens it and stops
        /// itself; ScrollDragDrop restarts it when the target changes.
        /// </summary>
        void _dragHoverTimer_Tick(object sender, EventArgs e)
        {
            if (_hoverNode != null)
                _hoverNode.Expanded = true;
            _dragHoverTimer.Stop();
        }

        /// <summary>
        /// Goes through ScrollPosition so that the top row follows the scroll; for example band -5
        /// moves up 25 pixels per 100 ms tick.
        /// </summary>
        void _dragScrollTimer_Tick(object sender, EventArgs e)
        {
            Point pos = _controlHost.ScrollPosition;
            int newY = pos.Y + _dragScrollBand * _dragScrollBandSize;
            ScrollPosition = new Point(pos.X, newY);
        }

        #endregion

        #region Drag Helpers

        /// <summary>
        /// Wrapper for the dragged node; OnDragEnter and OnDragOver recognise drags from this tree
        /// by this private type.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private class DvTreeViewDragDataContainer
        {
            public DvTreeNode Node;

            public DvTreeViewDragDataContainer(DvTreeNode node)
            {
                Node = node;
            }
        }

        /// <summary>
        /// Builds a drag cursor showing the node and the following rows below it in its subtree,
        /// faded to a quarter alpha, with the standard cursor drawn at the grab point. The rows are
        /// measured first, then the bitmap is grown so the standard cursor fits, then the rows are
        /// drawn, the alpha is capped and the bitmap is handed to custCursor.
        /// </summary>
        private unsafe bool SetCursorFromNode(CustomCursor custCursor, Cursor withCursor, DvTreeNode node, int hotSpotX, int hotSpotY)
        {
            if (node == null)
                return false;

            int width = _clientRect.Width - node.IndentLevel * IndentSize;
            int numItems = 0, height;
            int maxItems = 5;
            int indents;
            int totalIndent = 0;
            int itemTall = 0;
            int itemCount = 0;
            bool trunc;
            DvTreeNode tempNode = node;
            // Counts up to seven rows to learn whether more than six exist. In that case the
            // seventh row's height is removed, so at most six rows are drawn and the bottom is
            // faded.
            while (tempNode != null && itemCount < maxItems + 2)
            {
                itemTall = tempNode.Height;
                totalIndent += itemTall;
                itemCount++;
                tempNode = tempNode.NextNode(true, true, node, out indents);
            }
            trunc = itemCount > maxItems + 1;
            if (trunc)
                totalIndent -= itemTall;

            // This rectangle describes exactly what we would draw (given a limit on number of items which follow).
            // Don't need a y ofs since that is set on first draw
            Rectangle myBounds = new Rectangle(0, 0, width, totalIndent);

            // Determine offset to put our node (which is drawn relative to "hotSpotY") into the included rectangle
            Size curSize = withCursor.Size;
            Point ofs = withCursor.HotSpot;
            // Places the standard cursor image relative to the node image. Wherever it sticks out,
            // the bitmap grows; on the left or top side the drawing and the hot spot move by the
            // same amount. For example, grab Y 2 with a cursor hot spot Y 10 sticks out 8 pixels
            // above, so everything shifts 8 rows down.
            Rectangle curBounds = new Rectangle(hotSpotX - ofs.X, hotSpotY - ofs.Y, curSize.Width, curSize.Height);
            Rectangle neededSize = myBounds;

            int addedSize;
            if (curBounds.X < myBounds.X)
            {
                addedSize = myBounds.X - curBounds.X;
                myBounds.X += addedSize;
                neededSize.Width += addedSize;
                hotSpotX += addedSize;
            }
            if (curBounds.Right > myBounds.Right)
            {
                neededSize.Width += curBounds.Right - myBounds.Right;
            }
            if (curBounds.Y < myBounds.Y)
            {
                addedSize = myBounds.Y - curBounds.Y;
                myBounds.Y += addedSize;
                neededSize.Height += addedSize;
                hotSpotY += addedSize;
            }
            if (curBounds.Bottom > myBounds.Bottom)
                neededSize.Height += curBounds.Bottom - myBounds.Bottom;

            // Recalc this relative to adjusted _myBounds
            curBounds = new Rectangle(hotSpotX - ofs.X, hotSpotY - ofs.Y, curSize.Width, curSize.Height);

            // Draw the actual sub section in a DIB
            Bitmap cursorMap = new Bitmap(neededSize.Width, neededSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics curG = Graphics.FromImage(cursorMap);

            // Now draw it into the new bitmap
            numItems = 0;
            itemCount = 0;
            tempNode = node;
            while (tempNode != null && itemCount < maxItems + 1)
            {
                height = tempNode.Height;
                myBounds.Height = height;
                indents = numItems * IndentSize;
                myBounds.X += indents;
                myBounds.Width -= indents;
                tempNode.Draw(curG, myBounds, false);
                myBounds.Y += height;
                itemCount++;
                // NextNode reports each row's indent change, which shifts the next row right or
                // left by that many IndentSize steps relative to the previous one.
                tempNode = tempNode.NextNode(true, true, node, out numItems);
            }

            // cheesy hack, don't know how else to make non-integral pre-multiplied alpha images in gdi+
            int imageWidth = cursorMap.Width;
            int imageHeight = cursorMap.Height;
            System.Drawing.Imaging.BitmapData bits = cursorMap.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            UInt32* line = (UInt32*)bits.Scan0;
            int stridePad = bits.Stride - (imageWidth * 4);
            int tallerHalf = imageHeight / 2;
            int alpha = 64;
            byte fadeDivisor = 1;
            // Halves the fade length and doubles the per-row step until the fade fits in half the
            // image. For a 120-pixel image that gives a 32-row fade stepping 2 per row, which
            // reaches 0 at the bottom.
            while (tallerHalf < alpha)
            {
                alpha /= 2;
                fadeDivisor *= 2;
            }

            // Without truncation the fade start lies past the last row, so no fading happens.
            int startFade = trunc ? imageHeight - alpha : imageHeight + 1;
            byte maxAlpha = 64;

            for (int y = 0; y < imageHeight; y++)
            {
                for (int x = 0; x < imageWidth; x++)
                {
                    UInt32 col = *line;
                    byte the_alpha = (byte)(col >> 24);
                    if (the_alpha > maxAlpha) the_alpha = maxAlpha;
                    // Only the alpha byte is rewritten; the low 24 colour bits of each 32-bit ARGB
                    // pixel are kept.
                    col = (col & 0xffffff) | ((UInt32)the_alpha << 24);
                    *line = col;
                    ++line;
                }
                // Skips any padding bytes at the end of each scan line so that the next row starts
                // on the stride boundary.
                line = (UInt32*)(((byte*)line) + stridePad);

                if (y >= startFade)
                    maxAlpha -= fadeDivisor;
            }

            cursorMap.UnlockBits(bits);

            // The standard cursor is drawn after the alpha pass so that it stays fully opaque over
            // the faded node image.
            withCursor.Draw(curG, curBounds);
            custCursor.Create(cursorMap, hotSpotX, hotSpotY);
            curG.Dispose();
            cursorMap.Dispose();

            return true;
        }

        #endregion
        #region Default Settings

        /// <summary>
        /// Shared defaults used by the constructor and by the Font and IndentSize fallbacks;
        /// changing them affects trees created or read afterwards.
        /// </summary>
        static public Font DefaultFont = SystemFonts.DialogFont;
        static public Color DefaultTextColor = SystemColors.ControlText;
        static public Color DefaultTextBkgColor = Color.Transparent;
        static public Color DefaultHighlightColor = SystemColors.HighlightText;
        static public Color DefaultHighlightBkgColor = SystemColors.Highlight;
        static public int DefaultLineHeight = 12;
        static public int DefaultIndentSize = 16;

        #endregion
    }
    #endregion
}
