/*
 * Implements a container atom that keeps its child atoms in an ordered list and arranges them with
 * a free-form, fill, auto-center, auto-grid, auto-circular or fixed-grid layout. The list index is
 * each child's z-order and its drawing order. AddChild and RemoveChild keep that list, each
 * child's Parent and the layout in step, and suspend layout through LayoutEnabled while they work.
 * Property setters and PendLayout lead to OnUpdateLayout, which runs SetupGrid before
 * LayoutChildren because every grid placement reads the cell geometry SetupGrid caches.
 * Insert-position helpers turn drop rectangles or 1-based scanning coordinates into z-order
 * indexes or grid cells, and the screen-model methods publish drop targets for scanning input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	/// <summary>
	/// Abstract container atom. The constructor grants the capabilities needed to accept children
	/// and reserves two scrollbar slots; everything else works through _children and the grid
	/// fields below.
	/// </summary>
	public abstract class AtomOpen : Atom
	{
        /// <summary>
        /// Declared with new, so it hides the base element name. The element written by Save and
        /// reported by XmlNode_ObjectProp is this one, not the base atom's.
        /// </summary>
        public new static string XmlNode_Object = "atomOpen";
		/// <summary>
		/// Z-order that means append. AddChild appends whenever the requested index is past the
		/// last child, and 100000 is past it for any realistic child count. The insert-position
		/// helpers also return it when they find no better slot.
		/// </summary>
		public const int LastZOrderInsertValue = 100000;
		public const string XmlNode_Children = "children";
		public const string XmlNode_LayoutType = "layout";
		public const string XmlNode_DynamicInsertType = "dyninsert";
		public const string XmlNode_ArrangeType = "arrangetype";
		public const string XmlNode_GridRows = "gridrows";
		public const string XmlNode_GridCols = "gridcols";
		public const string XmlNode_GridInsertType = "gridinsert";
		public const string XmlNode_GridMargin = "gridmargin";
		public const string XmlNode_GridLinesVisible = "gridvisible";
		public const string XmlNode_GridSnap = "gridsnap";
		public const string XmlNode_ScrollType = "scrolltype";
		/// <summary>
		/// Horizontal scrollbar index
		/// </summary>
 		private const int ScrollH = 0;
		/// <summary>
		/// Virtical scrollbar index
		/// </summary>
		private const int ScrollV = 1;
		/// <summary>
		/// Scrollbar width/height
		/// </summary>
		private const int ScrollSize = 5;
		/// <summary>
		/// Two-slot array indexed by ScrollH and ScrollV. A slot is non-null only while ScrollType
		/// asks for that bar. The bars are drawn by Draw and shrink the grid area in SetupGrid, but
		/// they are not placed in _children.
		/// </summary>
		private DvScrollBar[] _scroll;
		protected AtomLayoutType _layoutType;
		protected AtomOptionVisibility _dynamicInsertType;
		protected AtomArrangeType _arrangeType;
		protected int _gridRows;
		protected int _gridCols;
		protected int _gridMargin;
		protected AtomGridInsertType _gridInsertType;
		protected AtomOptionVisibility _gridLinesVisible;
		protected AtomGridSnapType _gridSnapType;
		protected ThemeClipContent _clipContent;
		protected AtomScrollType _scrollType;
		/// <summary>
		/// _gridX, _gridY, _gridRowHeight and _gridColWidth are the cached cell geometry in client
		/// coordinates, recomputed by SetupGrid. Grid placement, grid hit testing and grid drawing
		/// all read them, so they are stale after a size or grid change until SetupGrid runs again.
		/// </summary>
		private int _gridX;
		private int _gridY;
		private int _gridRowHeight;
		private int _gridColWidth;
		/// <summary>
		/// Static lock shared by every instance, so AddChild calls on different containers are
		/// serialised as well. The public overloads call into the three-argument overload while
		/// holding it, which relies on Monitor locks being re-entrant on the same thread.
		/// </summary>
		private static readonly object MyLockAddChild = new object();
		private bool _disposed;
		private readonly string _currentVersion = "1.0";
		/// <summary>
		/// Re-entrancy flags. While an outer add is running its hooks, a nested add returns true
		/// without adding. While an outer removal is running, a nested RemoveChild returns false
		/// and a nested RemoveChildrenExcept returns without doing anything.
		/// </summary>
		private bool _childAddInProcess;
		private bool _childRemoveInProcess;
		/// <summary>
		/// Ordered child list. The index is the z-order used by insert positions, by the placement
		/// order of the auto layouts, and by the drawing order.
		/// </summary>
		protected List<Atom> _children = new List<Atom>();

		public AtomOpen(MainWindow mainWindow) : base(mainWindow)
		{
			Capabilities = Capability.Selectable | Capability.Editable | Capability.Modifiable | Capability.AcceptChildren | Capability.Movable | Capability.Saveable;
			_scroll = new DvScrollBar[2];
		}

        #region Properties

        /// <summary>
        /// Gets the name of the XML node.
        /// </summary>
        /// <remarks>"atomOpen"</remarks>
        public override string XmlNode_ObjectProp { get { return XmlNode_Object; } }

        public override ThemeSubClassIdRef SubClassId
		{
			get { return base.SubClassId;}
			set {
				// The base value is stored before each child is notified, so children react after
				// the change is in place; a layout pass is then pended.
				base.SubClassId = value;
				for (int i=0 ; i < _children.Count ; i++)
					_children[i].ParentSubClassIdChanged();
				PendLayout();
			}
		}

		public override Theme Theme
		{
			get { return base.Theme;}
			set {
				// Pushes the same theme onto every direct child. A child that is itself an
				// AtomOpen passes it on through this same setter, so the whole subtree ends up
				// with the theme.
				base.Theme = value;
				for (int i=0 ; i < _children.Count ; i++)
					_children[i].Theme = value;
				PendLayout();
			}
		}

        /// <summary>
        /// Joins the ChunkText of the direct children in reading order: sorted by the top edge of
        /// the screen rectangle, then by the left edge when tops are equal. ChildrenFind is called
        /// without recursion, but a nested AtomOpen child contributes through this same override.
        /// Example: tops 10, 10 and 5 with lefts 40, 0 and 90 give the order (90,5), (0,10),
        /// (40,10). Null chunks are skipped, and no children yields an empty string.
        /// </summary>
        public override string ChunkText
        {
            get
            {
                List<Atom> children = new List<Atom>();
                this.ChildrenFind(null, null, false, children);
                if (children.Count == 0)
                    return "";

                children.Sort(delegate(Atom a, Atom b)
                {
                    if (a.ScreenRect.Top < b.ScreenRect.Top)
                        return -1;
                    else if (a.ScreenRect.Top > b.ScreenRect.Top)
                        return 1;
                    else
                        return a.ScreenRect.Left - b.ScreenRect.Left;
                });

                string s = "";
                foreach (Atom atom in children)
                {
                    if (atom.ChunkText != null)
                        s += atom.ChunkText;
                }

                return s;
            }
        }

		public override bool HasChildren
		{
			get { return _children != null && _children.Count != 0; }
		}

		/// <summary>
		/// Property-pane entry point for the layout. Unless target scanning is disabled, choosing
		/// Grid switches the target scan type to ScanAndPosition and any other layout switches it
		/// to Scan. Only then is the layout itself changed through LayoutType.
		/// </summary>
		public AtomLayoutType PropertyLayoutType
		{
			get { return LayoutType; }
			set
			{
				if (_targetScanType != AtomTargetScanType.Disable)
				{
					if (value == AtomLayoutType.Grid)
						_targetScanType = AtomTargetScanType.ScanAndPosition;
					else
						_targetScanType = AtomTargetScanType.Scan;
				}
				LayoutType = value;
			}
		}

		public virtual AtomLayoutType LayoutType
		{
			get { return _layoutType; }
			set
			{
				// Setting the current layout again does nothing, so the pruning and regridding
				// below happen only on a real change.
				if (_layoutType == value)
					return;

				// A 1x1 grid is raised to 2x2 on entering Grid, so the new layout has more than
				// one cell.
				if (value == AtomLayoutType.Grid && GridColumns == 1 && GridRows == 1)
					GridColumns = GridRows = 2;

				// These steps run while _layoutType still holds the old layout. Switching to Fill
				// keeps the first child and removes and disposes every other saveable child,
				// because Fill sizes a single child to the client area. Switching to Grid first
				// gives the existing children distinct cells.
				if (_children.Count > 0 && value == AtomLayoutType.Fill)
					RemoveChildrenExcept(_children[0], true, true);
				else if (_children.Count > 0 && value == AtomLayoutType.Grid)
					GridifyChildren();

				// Once the new layout is stored, the children are laid out at once rather than
				// pended. For every layout except FreeForm, AfterResize is then forwarded to each
				// child.
				_layoutType = value;
				LayoutChildren();
				if (_layoutType != AtomLayoutType.FreeForm)
					AfterResize();
			}
		}

		public virtual AtomOptionVisibility DynamicInsert
		{
			get { return _dynamicInsertType; }
			set { _dynamicInsertType = value; }
		}

		/// <summary>
		/// Changing the arrangement re-lays the children immediately. The arrangement chooses row
		/// or column flow in the auto layouts and the starting angle in the circular one.
		/// </summary>
		public virtual AtomArrangeType ArrangeBy
		{
			get { return _arrangeType; }
			set
			{
				_arrangeType = value;
				LayoutChildren();
			}
		}

		public virtual int GridRows
		{
			get { return _gridRows; }
			set
			{
				// Stored as given. SetupGrid raises values below 1 to 1 when the pended layout
				// runs; GridColumns is handled the same way.
				_gridRows = value;
				PendLayout();
			}
		}

		public virtual int GridColumns
		{
			get { return _gridCols; }
			set
			{
				_gridCols = value;
				PendLayout();
			}
		}

		public virtual int GridMargin
		{
			get { return _gridMargin; }
			set
			{
				// A negative margin is stored as given and clamped to 0 by SetupGrid.
				_gridMargin = value;
				PendLayout();
			}
		}

		public virtual AtomGridInsertType GridInsert
		{
			get { return _gridInsertType; }
			set { _gridInsertType = value; }
		}

		public virtual AtomOptionVisibility GridVisible
		{
			get { return _gridLinesVisible; }
			set { _gridLinesVisible = value; }
		}

		public virtual AtomGridSnapType GridSnap
		{
			get { return _gridSnapType; }
			set
			{
				_gridSnapType = value;
				PendLayout();
			}
		}

		public ThemeClipContent ClipContent
		{
			get { return _clipContent; }
			set
			{
				_clipContent = value;
				PendLayout();
			}
		}

		public AtomScrollType ScrollType
		{
			get { return _scrollType; }
			set
			{
				// The scrollbars for the new type are created or dropped immediately. Layout is
				// then pended so SetupGrid can reserve their strips and shrink the grid area.
				_scrollType = value;
				EnableScrollbars(this.ClientRect);
				PendLayout();
			}
		}
        #endregion

        /// <summary>
        /// Maps a scanning-action coordinate back to a child, mirroring GetActionInsertPos.
        /// Free-form treats (x, y) as a real point for hit testing. Fill always answers its single
        /// child. Auto-arrange reads x as a 1-based z-order, and Grid reads (x, y) as a 1-based
        /// column and row. Any other layout, or an empty slot, gives null.
        /// </summary>
        public Atom GetActionChildAt(int x, int y)
        {
            if (_layoutType == AtomLayoutType.FreeForm)
                return HitTest(new Point(x, y), Capability.None, HitTestContext.Unspecified);

            if (_layoutType == AtomLayoutType.Fill)
            {
                if (_children.Count <= 0)
                    return null;
                return _children[0];
            }
            if (IsAutoArrange())
            {
                // In auto-arrange, x is a 1-based z-order position, matching GetActionInsertPos,
                // which returns ZOrder + 1.
                if (x < 1 || x > _children.Count)
                    return null;
                return _children[x - 1];
            }
            if (this.LayoutType == AtomLayoutType.Grid)
            {
                // Example: action (3, 2) asks for row 1, column 2. GetFixedGridChild finds only
                // movable, unlocked children.
                return GetFixedGridChild(y - 1, x - 1);
            }
            return null;
        }

        /// <summary>
        /// Produces the action coordinate of an existing child: its bounding-box location in
        /// free-form, (1,1) in Fill, its 1-based z-order in auto-arrange, and its 1-based grid
        /// column and row in Grid. A null child, or a layout not handled here, yields
        /// (LastZOrderInsertValue, 0), which the auto-arrange branch of GetActionChildAt rejects as
        /// out of range.
        /// </summary>
        public Point GetActionInsertPos(Atom child)
        {
            if (child != null)
            {
                if (_layoutType == AtomLayoutType.FreeForm)
                    return child.BoundingBox.Location;

                if (_layoutType == AtomLayoutType.Fill)
                    return new Point(1, 1);

                if (IsAutoArrange())
                    return new Point(child.ZOrder + 1, 1);

                if (_layoutType == AtomLayoutType.Grid)
                    return new Point(child.GridLocation.X + 1, child.GridLocation.Y + 1);
            }
            return new Point(LastZOrderInsertValue, 0);
        }

        public AtomInsertPos GetInsertPos(Atom child)
        {
            AtomInsertPos pos = new AtomInsertPos(child);
            return pos;
        }

        /// <summary>
        /// Maps the rectangle's location into this atom through MapPoint and subtracts the client
        /// origin, so every branch works in client coordinates. Free-form keeps that location and
        /// appends. Fill returns (0, 0) and appends. Auto-center and auto-grid choose a z-order by
        /// overlap, auto-circular chooses it by angle, and Grid chooses a cell. GetInsertPosGrid's
        /// result, including (-1, -1) for an occupied cell under EmptyOnly, is passed on as is.
        /// </summary>
        public AtomInsertPos GetInsertPos(Rectangle rect)
        {
            Point pos = rect.Location;
            MapPoint(null, false, this, false, ref pos);
            Rectangle clientRect = this.ClientRect;
            rect.X = pos.X - clientRect.X;
            rect.Y = pos.Y - clientRect.Y;
            if (_layoutType == AtomLayoutType.FreeForm)
                return new AtomInsertPos(rect.Location, LastZOrderInsertValue);

            if (_layoutType == AtomLayoutType.Fill)
                return new AtomInsertPos(0, 0, LastZOrderInsertValue);

            else if (_layoutType == AtomLayoutType.AutoCenter || _layoutType == AtomLayoutType.AutoGrid)
            {
                // While scanning with the Scan target type the drop is not positioned: the
                // location is kept and the child is appended.
                if (this.MainWindowHost != null && MainWindowHost.InputType == InputMethodType.Scanning && _targetScanType == AtomTargetScanType.Scan)
                    return new AtomInsertPos(rect.Location, LastZOrderInsertValue);

                return new AtomInsertPos(0, 0, GetInsertPosAutoArrange(rect));
            }
            else if (_layoutType == AtomLayoutType.AutoCircular)
            {
                if (this.MainWindowHost != null && MainWindowHost.InputType == InputMethodType.Scanning && _targetScanType == AtomTargetScanType.Scan)
                    return new AtomInsertPos(rect.Location, LastZOrderInsertValue);

                return new AtomInsertPos(0, 0, GetInsertPosAutoCircular(rect));
            }
            else if (_layoutType == AtomLayoutType.Grid)
                return new AtomInsertPos(GetInsertPosGrid(rect), LastZOrderInsertValue);
            return new AtomInsertPos(0, 0, LastZOrderInsertValue);
        }

        /// <summary>
        /// Inserts at a 1-based action position, as produced by GetActionInsertPos, after shifting
        /// it to 0-based coordinates. In auto-arrange layouts the z-order comes from p.X; otherwise
        /// the atom keeps its current ZOrder. The atom's current parent is passed on, so the grid
        /// Swap and shift modes can tell a move inside this container from a move between
        /// containers.
        /// </summary>
        public void InsertAtActionPos(Atom atom, Point p)
        {
            if (atom == null)
                return;

            // adjust the X and Y coordinates by subracting 1: when the input method grid is displayed,
            // the Atom is in the coordinate system of the InputMethodHelper, which starts with 1,1 at
            // the top left. Here we want to base of 0,0

            int tempX = p.X - 1;
            int tempY = p.Y - 1;
            int z = atom.ZOrder;
            if (IsAutoArrange())
                z = p.X;

            this.InsertAtPos(atom, new AtomInsertPos (tempX, tempY, z), atom.Parent);
        }        

        /// <summary>
        /// Places the atom for the current layout, then adds it at p.Z with the grid restriction
        /// ignored, because any grid cell has already been assigned here. A refused grid insert (an
        /// occupied cell under EmptyOnly) returns false without adding. Fill and the auto layouts
        /// ignore p's position and leave placement to the next layout pass.
        /// </summary>
        public virtual bool InsertAtPos(Atom atom, AtomInsertPos p, AtomOpen origParent)
		{
			if (atom == null)
				return false;

            int z = p.Z;
            if (_layoutType == AtomLayoutType.FreeForm)
            {
                atom.Position = p.Position;
                Rectangle cr = this.ClientRect;
                Rectangle ar = atom.BoundingBox;
                // Free-form stores the distance to each client edge as Padding, which
                // LayoutFreeform uses to anchor right-aligned, bottom-aligned or stretched
                // children. Example: client 200x100, position (10, 20) and a 50x30 atom give
                // Padding(10, 20, 140, 50).
                atom.Padding = new Padding(p.X, p.Y, (cr.Width - (p.X + ar.Width)), (cr.Height - (p.Y + ar.Height)));
            }
            else if (_layoutType == AtomLayoutType.Grid)
            {
                if (InsertFixedGridChild(atom, p, origParent) == false)
                    return false;
            }
            return AddChild(atom, z, true);
        }		

		/// <summary>
		/// Fills the empty space of an auto or grid layout with clones of the atom. Free-form and
		/// Fill return early. Layout is suspended while the clones are added.
		/// </summary>
		public void FillWith(Atom atom)
		{
			if (atom == null)
				return;

			if (_layoutType == AtomLayoutType.FreeForm || _layoutType == AtomLayoutType.Fill)
				return;

			bool bOldLayout = LayoutEnabled;
			LayoutEnabled = false;

			if (_layoutType == AtomLayoutType.AutoCenter)
				LayoutAutoCenter(atom);
			else if (_layoutType == AtomLayoutType.AutoGrid)
				LayoutAutoGrid(atom);
			else if (_layoutType == AtomLayoutType.AutoCircular)
				LayoutAutoCircular(atom, null);
			else if (_layoutType == AtomLayoutType.Grid)
				this.FillFixedGrid(atom);

			// _layoutChanged is cleared before layout is re-enabled, so the adds made during the
			// fill count as already laid out.
			_layoutChanged = false;
			LayoutEnabled = bOldLayout;

			Invalidate();
		}

		/// <summary>
		/// Clones the atom into each empty cell in row-major order. SetFixedGridChild places the
		/// clone before AddChild runs. AddChild then searches for the first empty cell, which is
		/// the same cell because every earlier cell in this row-major pass is already filled.
		/// </summary>
		private void FillFixedGrid(Atom atom)
		{
			for (int row = 0; row < _gridRows; ++row)
			{
				for (int col = 0; col < _gridCols; ++col)
				{
					if (GetFixedGridChild(row, col) == null)
					{
						Atom newAtom = (Atom)atom.Clone();
						Debug.Assert(newAtom != null);
						newAtom.ValidateName();
						SetFixedGridChild(newAtom, col, row);
						AddChild(newAtom);
					}
				}
			}
		}

		/// <summary>
		/// True for the layouts that position children by list order instead of by a stored
		/// location. Callers use it to read insert coordinates as z-order indexes.
		/// </summary>
		public virtual bool IsAutoArrange()
		{
			return LayoutType == AtomLayoutType.AutoCenter || LayoutType == AtomLayoutType.AutoCircular || LayoutType == AtomLayoutType.AutoGrid;
		}

		/// <summary>
		/// Read-only wrapper over the live list: it shows later adds and removes but cannot make
		/// them.
		/// </summary>
		public ReadOnlyCollection<Atom> Children { get { return _children.AsReadOnly();} }
		public virtual ReadOnlyCollection<Atom> HitTestChildren { get { return this.Children;} }

		/// <summary>
		/// Measures how far the visible children extend beyond the atom. The client rectangle,
		/// moved to (0,0), is unioned with each visible child's box after that child's Scale and
		/// Offset are applied. A dimension that fits within Size is reported as 0. Example: a
		/// 100x80 client and Size with a child at (60, 10) sized 70x20 at scale 1 and no offset
		/// union to 130x80, so the result is (130, 0).
		/// </summary>
		public System.Drawing.Size GetScrollSize()
		{
			if (this.HasChildren == false)
				return System.Drawing.Size.Empty;

			RectangleF r = (RectangleF)this.ClientRect;
			r.X = r.Y = 0;
			foreach (Atom atom in this.Children)
			{
				if (atom.Visible)
				{
					RectangleF ar = new RectangleF(
						atom.BoundingBox.X * atom.Scale.X + atom.Offset.X, 
						atom.BoundingBox.Y * atom.Scale.Y + atom.Offset.Y, 
						atom.BoundingBox.Width * atom.Scale.X, 
						atom.BoundingBox.Height * atom.Scale.Y);
					r = RectangleF.Union(r, ar);
				}
			}

			float w = r.Width;
			if (w <= this.Size.Width)
				w = 0;
			float h = r.Height;
			if (h <= this.Size.Height)
				h = 0;

			return new System.Drawing.Size((int)(w + 0.5), (int)(h + 0.5));
		}

        /// <summary>
        /// Lists the property-pane entries for the current layout: arrangement and dynamic insert
        /// for auto layouts; the grid settings for Grid, with ScrollType only for power users;
        /// GridMargin for Grid, AutoCenter and AutoGrid; then the target settings. As an iterator
        /// it reads the layout when enumerated, not when called.
        /// </summary>
        public IEnumerable<PropertyPaneProperty> GetGroupProps()
        {
            yield return new PropertyPaneProperty("PropertyLayoutType", 29);

            if (IsAutoArrange())
            {
                yield return new PropertyPaneProperty("ArrangeBy", 36);
                yield return new PropertyPaneProperty("DynamicInsert", 37);
            }
            else if (LayoutType == AtomLayoutType.Grid)
            {
                yield return new PropertyPaneProperty("GridRows", 30);
                yield return new PropertyPaneProperty("GridColumns", 31);
                yield return new PropertyPaneProperty("GridInsert", 33);
                yield return new PropertyPaneProperty("GridSnap", 34);
                yield return new PropertyPaneProperty("GridVisible", 35);
                if (LWDataManager.IsPowerUser)
                {
                    yield return new PropertyPaneProperty("ScrollType", 1000);
                }
            }

            if (LayoutType == AtomLayoutType.Grid || LayoutType == AtomLayoutType.AutoCenter ||
                LayoutType == AtomLayoutType.AutoGrid)
            {
                yield return new PropertyPaneProperty("GridMargin", 32);
            }

            yield return new PropertyPaneProperty(XmlNode_IsTarget, 49);
            if (IsTarget)
            {
                yield return new PropertyPaneProperty("TargetScanType", 56);
            }
        }

		/// <summary>
		/// Appends the child. LastZOrderInsertValue lies past the end, and in Grid the child takes
		/// the first empty cell.
		/// </summary>
		public bool AddChild(Atom newChild)
		{
			lock (MyLockAddChild)
			{
				return this.AddChild(newChild, AtomOpen.LastZOrderInsertValue, false);
			}
		}

		public bool AddChild(Atom newChild, int zOrder)
		{
			lock (MyLockAddChild)
			{
				return this.AddChild(newChild, zOrder, false);
			}
		}

		/// <summary>
		/// Central add path; the other overloads and most internal callers end here.
		/// </summary>
		public bool AddChild(Atom newChild, int zOrder, bool ignoreGridRestriction)
		{
			lock (MyLockAddChild)
			{
				#region Validity Check
				if (newChild == null)
					return false;

				// A nested add during an add in progress reports success without adding. The check
				// comes before layout is suspended, so there is nothing to restore.
				if (_childAddInProcess)
					return true;

				bool bOldLayout = LayoutEnabled;
				LayoutEnabled = false;

				// In Fill layout every existing child is removed and disposed first, so the new
				// child becomes the only one.
				if (_layoutType == AtomLayoutType.Fill)
					RemoveChildrenExcept(null, false, true);

				PendLayout();
				_childAddInProcess = true;

				// We cannot have two children with the same name.
				// We have to check this because while iterating through a list in PopulateList (ButtonGroup)
				// we may create one or more new buttons that have a duplicate name.

				bool bSucceeded = true;
				if (this.Children.Contains(newChild))
				{
					// A child with this name already exists in the array - ignore the request.
					bSucceeded = false;
				}
				else
				{ 
					#endregion

					// Unless told to keep the child's GridLocation, Grid gives it the first empty
					// cell in row-major order and every other layout resets it to (0,0). Under
					// EmptyOnly a full grid makes the add fail.
					if (!ignoreGridRestriction)
					{
						if (_layoutType == AtomLayoutType.Grid)
						{
							Point p;
							if (!this.FindEmptyGridLocation(out p))
								bSucceeded = false;
							else
								newChild.GridLocation = p;
						}
						else
							newChild.GridLocation = new Point(0, 0);
					}

					if (bSucceeded)
					{
						// A negative or past-the-end z-order appends; any other index inserts in
						// front of the child now at that index. Example: with 3 children, zOrder 1
						// puts the new child at index 1, while zOrder 5 or LastZOrderInsertValue
						// appends it at index 3.
						if (_children.Count == 0 || zOrder < 0 || zOrder > (_children.Count - 1))
							_children.Add(newChild);
						else
							_children.Insert(zOrder, newChild);

						// Parent is set after the list holds the child. OnAddChild then lets
						// subclasses and the windowless hook react.
						newChild.Parent = this;
						OnAddChild(newChild);
					}
				}
				_childAddInProcess = false;

				PendLayout();
				LayoutEnabled = bOldLayout;

				return bSucceeded;
			}
		}

		/// <summary>
		/// Replaces all children while layout is off. The previous children are disposed only when
		/// asked. A null list just clears.
		/// </summary>
		public void SetChildrenList(List<Atom> children, bool disposePrevChildren)
		{
			bool bOldLayout = LayoutEnabled;
			LayoutEnabled = false;

			this.RemoveChildren(disposePrevChildren);
			if (children != null)
			{
				foreach(Atom a in children)
					this.AddChild(a);
			}

			LayoutEnabled = bOldLayout;
		}

		/// <summary>
		/// Add and position a group of children atoms.  Used when pasting a group of
		/// Atoms.  Each child atom has its position restored.
		/// </summary>
		/// <param name="children"></param>
		/// <param name="replace"></param>
		/// <returns></returns>
		public virtual bool AddAndPlaceChildren(Atom[] children, bool[] replace, out bool selectParent)
		{
			// selectParent is always left false here. A null or empty array returns false.
			selectParent = false;

			if (children == null || children.Length == 0)
				return false;

			Rectangle cr = this.ClientRect;
			foreach (Atom atom in children)
			{
				// Each pasted box is first corrected by Atom.ValidateBoundingBox against this
				// client rectangle, then appended with AddChild, so in Grid it still goes to the
				// first empty cell.
				Rectangle r = atom.BoundingBox;
				Atom.ValidateBoundingBox(ref r, cr);
				atom.BoundingBox = r;
				AddChild(atom);
			}

			return true;
		}

		/// <summary>
		/// Removes one child without disposing it. OnBeforeRemoveChild runs even when the atom is
		/// not a child. Parent is cleared and OnAfterRemoveChild runs only when the atom was really
		/// in the list.
		/// </summary>
		public bool RemoveChild(Atom childToRemove)
		{
			if (childToRemove == null || _childRemoveInProcess)
				return false;

			bool bOldLayout = LayoutEnabled;
			LayoutEnabled = false;

			_childRemoveInProcess = true;

			// If OnBeforeRemoveChild returns false, _childRemoveInProcess and LayoutEnabled are
			// restored before returning.
			if (!this.OnBeforeRemoveChild(childToRemove))
			{
				_childRemoveInProcess = false;
				LayoutEnabled = bOldLayout;
				return false;
			}

			//
			// remove the child from our children list and dispose the child atom
			//
			bool bSuccess = _children.Remove(childToRemove);
			if (bSuccess)
			{
				childToRemove.Parent = null;
				this.OnAfterRemoveChild(childToRemove);
			}
			_childRemoveInProcess = false;

			PendLayout();
			LayoutEnabled = bOldLayout;

			return bSuccess;
		}

		public void RemoveChildren(bool bDispose)
		{
			this.RemoveChildrenExcept(null, false, bDispose);
		}

		/// <summary>
		/// Detaches, and optionally disposes, every child except exceptChild; when savableOnly is
		/// set, only saveable children are removed. Both hooks receive null to mean all children.
		/// With nothing exempt the list is simply cleared. Otherwise the removed indexes are
		/// collected and deleted after the loop.
		/// </summary>
		protected void RemoveChildrenExcept(Atom exceptChild, bool savableOnly, bool bDispose)
		{
			// Returns silently while another removal is running.
			if (_childRemoveInProcess)
				return;

			if (!this.OnBeforeRemoveChild(null))
				return;

			//
			// Iterate over our child atoms removing each one
			//
			bool bOldLayout = LayoutEnabled;
			LayoutEnabled = false;
			List<int> purgeList = null;
			if (savableOnly || exceptChild != null)
				purgeList = new List<int>(_children.Count);
			_childRemoveInProcess = true;
			for (int i = 0 ; i < _children.Count ; i++)
			{
				Atom child = _children[i];
				if (child != exceptChild)
				{
					if (savableOnly == false || child.HasCapability(Capability.Saveable))
					{
						child.Parent = null;
						if (bDispose)
							child.Dispose();
						if (savableOnly || exceptChild != null)
							purgeList.Add(i);
					}
				}
			}

			if (savableOnly || exceptChild != null)
			{
				for (int i = 0 ; i < purgeList.Count ; i++)
					_children.RemoveAt(purgeList[i]-i);
			}
			else
				_children.Clear();

			this.OnAfterRemoveChild(null);
			_childRemoveInProcess = false;

			PendLayout();
			LayoutEnabled = bOldLayout;
		}

		/// <summary>
		/// Registers windowless children with OnAddWindowless. An override that skips this base
		/// call also skips that registration.
		/// </summary>
		protected virtual void OnAddChild(Atom newChild)
		{
			if (newChild is WindowlessAtom)
			{
				this.OnAddWindowless(newChild);
			}
		}
		/// <summary>
		/// childToRemove is null when all children are being removed. The windowless hook runs for
		/// a null argument too. An override that returns false vetoes the removal.
		/// </summary>
		protected virtual bool OnBeforeRemoveChild(Atom childToRemove)
		{
			if (childToRemove == null || childToRemove is WindowlessAtom)
			{
				this.OnRemoveWindowless(childToRemove);
			}
			return true;
		}
		protected virtual void OnAfterRemoveChild(Atom childRemoved)
		{
		}

		/// <summary>
		/// Accepts only Atom subclasses that are not Page types. A child of exactly this
		/// container's own type must also fit inside the client rectangle in both width and height;
		/// children of other types are not size-checked.
		/// </summary>
		protected override bool CanAddChild(Atom child, Type type)
		{
			#region Check for the type of atom
			if (child == null || !type.IsSubclassOf(typeof(Atom)))
				return false;

			if (type == typeof(Page) || type.IsSubclassOf(typeof(Page)))
				return false;
			#endregion

			#region Check if the atom is too big
			Rectangle cr = child.BoundingBox;
			Rectangle r = this.ClientRect;
			if (type == this.GetType())
			{
				if (cr.Width > r.Width || cr.Height > r.Height)
					return false;
			}
			#endregion

			return true;
		}

		/// <summary>
		/// After this atom's own references are counted, the count is forwarded to every child and,
		/// through their overrides, to the whole subtree.
		/// </summary>
		public override void IncrementReferences(MpsContext context)
		{
			base.IncrementReferences(context);

			if (_children == null)
				return;

			foreach (Atom child in _children)
			{
				child.IncrementReferences(context);
			}
		}

		/// <summary>
		/// Matches this atom's own name first, ignoring case, then searches the descendants
		/// depth-first.
		/// </summary>
		public Atom FindChildWithName(string name)
		{
			if (name != null && name.Equals(this.Name, StringComparison.OrdinalIgnoreCase))
			{
				return this;
			}
			return this.ChildFind(name, null, true, false);
		}

		public Atom ChildFind(string name, Type type, bool bRecurse, bool includeNonVisible)
		{
			return this.ChildFind(name, type, true, null, bRecurse, includeNonVisible);
		}

		/// <summary>
		/// Depth-first pre-order search. Each child is tested with IsMatch before its own children
		/// are searched, and the first match anywhere is returned. includeNonVisible is only passed
		/// down the recursion.
		/// </summary>
		public virtual Atom ChildFind(string name, Type type, bool matchOnSubClass, AtomCallbackDelegate findCallback,
			bool bRecurse, bool includeNonVisible)
		{
			for (int i = 0 ; i < _children.Count ; i++)
			{
				Atom child = _children[i];
				if (child.IsMatch (name, type, matchOnSubClass, findCallback))
				{
					return child;
				}

				if (bRecurse && child.HasChildren)
				{
					// Recursion casts to AtomOpen; a child that reports HasChildren without being
					// an AtomOpen would throw InvalidCastException here.
					Atom temp = ((AtomOpen)child).ChildFind(name, type, matchOnSubClass, findCallback, true, includeNonVisible);
					if (temp != null)
						return temp;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects matches into results in pre-order. A null name matches any name; otherwise
		/// names are compared ignoring case. A null type matches any type; otherwise the child must
		/// be of exactly that type or a subclass. Recursion visits the children of every child,
		/// whether or not the child matched. A null results list does nothing.
		/// </summary>
		public virtual void ChildrenFind(string name, Type type, bool bRecurse, List<Atom> results)
		{
			if (results == null)
				return;

			for (int i = 0 ; i < _children.Count ; i++)
			{
				Atom child = _children[i];
                Type childType = child.GetType();

				if (name == null || (name != null && string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase)))
				{
					if (type == null || childType == type || childType.IsSubclassOf(type))
					{
						results.Add(child);
					}
				}

				if (bRecurse && child.HasChildren)
				{
					((AtomOpen)child).ChildrenFind(name, type, true, results);
				}
			}
		}

		/// <summary>
		/// Runs the layout pass for the current layout without a fill atom. Fill stretches only the
		/// first child over the whole client area at (0,0). An empty container is skipped.
		/// </summary>
		public void LayoutChildren()
		{
			if (_children == null || _children.Count <= 0)
				return;

			if (_layoutType == AtomLayoutType.FreeForm)
			{
				LayoutFreeform();
			}
			else if (_layoutType == AtomLayoutType.Fill)
			{
				Rectangle r = this.ClientRect;
				r.X = r.Y = 0;
				_children[0].BoundingBox = r;
			}
			else if (_layoutType == AtomLayoutType.AutoCenter)
				LayoutAutoCenter(null);
			else if (_layoutType == AtomLayoutType.AutoGrid)
				LayoutAutoGrid(null);
			else if (_layoutType == AtomLayoutType.AutoCircular)
				LayoutAutoCircular(null, null);
			else if (_layoutType == AtomLayoutType.Grid)
				LayoutFixedGrid();
		}

		/// <summary>
		/// SetupGrid must run first, because LayoutFixedGrid places children into the cell and
		/// scrollbar geometry it computes from the current client size.
		/// </summary>
		protected override void OnUpdateLayout()
		{
			this.SetupGrid();
			this.LayoutChildren();
		}		

		/// <summary>
		/// Finds the movable, unlocked child whose box overlaps testRect the most and returns that
		/// child's index in _children, not its position among movable children. No children or no
		/// overlap returns LastZOrderInsertValue, which appends.
		/// </summary>
		private int GetInsertPosAutoArrange(Rectangle testRect)
		{
			if (_children == null || _children.Count <= 0)
				return LastZOrderInsertValue;

			int w = testRect.Width;
			int h = testRect.Height;
			int index = AtomOpen.LastZOrderInsertValue;
			int maxArea = 0;
			Rectangle intersect = new Rectangle();
			for (int i = 0 ; i < _children.Count ; ++i)
			{
				Atom child = _children[i];
				if (child.HasCapability(Capability.Movable) == false)
					continue;

                if (child.Locked)
                    continue;

				Rectangle r = Rectangle.Intersect(child.BoundingBox, testRect);
				int area = r.Width * r.Height;
				if (area > maxArea)
				{
					maxArea = area;
					index = i;
					intersect = r;
				}
			}
			if (intersect.IsEmpty)
				return LastZOrderInsertValue;

			// The slot moves one past the child when the drop starts right of (Row) or below
			// (Column) that child's origin. Example: in Row arrangement, a drop mostly over the
			// child at index 2 that starts right of its left edge returns 3, inserting after it.
			if ((_arrangeType == AtomArrangeType.Row && testRect.X > _children[index].BoundingBox.X) || 
				(_arrangeType == AtomArrangeType.Column && testRect.Y > _children[index].BoundingBox.Y))
			{
				++index;
			}

			return index;
		}

		/// <summary>
		/// Picks a slot around the client centre by the angle of testRect's centre. The first loop
		/// counts the slots, which are the movable, unlocked children. The angle is measured from
		/// the same start angle LayoutAutoCircular uses, so slot k is the k-th movable child there.
		/// The last loop turns the slot number back into an index in _children, skipping unmovable
		/// and locked children. Screen y grows downward, so increasing angles run clockwise on
		/// screen.
		/// </summary>
		private int GetInsertPosAutoCircular(Rectangle testRect)
		{
			if (_children == null || _children.Count <= 0)
				return LastZOrderInsertValue;

			Rectangle clientRect = this.ClientRect;
			int halfW = clientRect.Width / 2;
			int halfH = clientRect.Height / 2;

			// Get our total number of atoms
			int count = 0;
			for (int i = 0 ; i < _children.Count ; i++)
			{
				Atom child = _children[i];
				if (child.HasCapability(Capability.Movable))
				{
                    if (child.Locked)
                        continue;
                    else
					++count;
				}
			}
			if (count == 0)
				return LastZOrderInsertValue;

			// Caculate the angle from the center of the circle to the center of the testRect
			float a = (float)Math.Atan2(testRect.Y + (testRect.Height / 2) - halfH, testRect.X + (testRect.Width / 2) - halfW);

			// Walk around the circle calculating positions for atoms
			// We start at PI + (PI/2) and walk clockwise.
			float currentAngle = (float)(-Math.PI / 2);

			// Calculate a progression value for moving around the circle a number of times
			// equal to the number of child atoms
			float progressValue = ((float)(Math.PI * 2) / count);

			// adjust the starting position so that when there are even numbers of atoms, there
			// will be two atoms above the center horizontal line. Without this adjustment, there
			// is one atom centered above the center line.
			if (_arrangeType == AtomArrangeType.Column)
			{
				if (count % 2 > 0)
					currentAngle = -currentAngle;
				else
					currentAngle -= (float)Math.PI / count;
			}

			// subtracting the starting value can give a negative number, so we uniformly adjust up by 2*PI
			float scanAngle = a - currentAngle;

            // Atan2 returns values from -π to π, so the difference can be negative; adding 2π
            // brings it into range.
            if (scanAngle < 0.0f) scanAngle += (float)(Math.PI * 2);

			float newHalfProg;
            if (IsOptionVisible(DynamicInsert))
				// for adding cells we need to calculate the areas that fall between spaces, not on them
				newHalfProg = progressValue/2f;
			else
				// for selection, we need to calculate the range on either side of the space
				newHalfProg = progressValue;

			// Example: 4 slots in Row arrangement start at -π/2 with a step of π/2. A drop right
			// of centre gives scanAngle π/2. With dynamic insert the half step is π/4, so the
			// index is floor(0.75π / 0.5π) = 1. For selection the half step is a full step, so the
			// index is floor(π / 0.5π) = 2. An index of count or more wraps to 0.
			int index = (int)Math.Floor((scanAngle + newHalfProg) / progressValue);
			
			if (index >= count)
				index = 0;

			//
			//Get the atom for the returned index
			//
			count = 0;
			for (int i = 0 ; i < _children.Count ; i++)
			{
				Atom child = _children[i];
				if (child.HasCapability(Capability.Movable))
				{
                    if (child.Locked)
                        continue;
                    else
                    {
                        if (count == index)
                            return i;

                        ++count;
                    }
				}
			}

			return LastZOrderInsertValue;
		}

		/// <summary>
		/// Scans every cell in row-major order using the cached SetupGrid geometry and keeps the
		/// cell with the largest overlap with testRect. On a tie the earlier cell wins, and with no
		/// overlap at all the result is cell (0,0). The result is (column, row), the order
		/// SetFixedGridChild expects.
		/// </summary>
		private Point GetInsertPosGrid(Rectangle testRect)
		{
			int w = testRect.Width;
			int h = testRect.Height;
			int r = 0;
			int c = 0;
			int maxArea = 0;
			Rectangle temp = new Rectangle(_gridX, _gridY, _gridColWidth, _gridRowHeight);
			for (int row = 0 ; row < _gridRows ; ++row)
			{
				for (int col = 0 ; col < _gridCols ; ++col)
				{
					Rectangle r2 = Rectangle.Intersect(temp, testRect);
					int area = r2.Width * r2.Height;
					if (area > maxArea)
					{
						maxArea = area;
						r = row;
						c = col;
					}
					temp.X += (_gridColWidth + _gridMargin);
				}
				temp.X = _gridX;
				temp.Y += (_gridRowHeight + _gridMargin);
			}

			// check to see if user is trying to insert a child on top of another child
			if (_gridInsertType == AtomGridInsertType.EmptyOnly && GetFixedGridChild(r, c) != null)
				return new Point(-1, -1);

			return new Point(c, r);
		}

		/// <summary>
		/// Moves the child into cell (p.X, p.Y) and handles any occupant according to GridInsert. A
		/// child that is already in that cell of this container needs nothing.
		/// </summary>
		private bool InsertFixedGridChild(Atom child, AtomInsertPos p, AtomOpen origParent)
		{
			if (child == null)
				return false;

			if (origParent == this && child.GridLocation.X == p.X && child.GridLocation.Y == p.Y)
				return true;

			// Captured before SetFixedGridChild changes the child's GridLocation, because Swap and
			// the shift direction need the cell the child came from.
			AtomInsertPos origChildPos = new AtomInsertPos(child, origParent);
			Atom oldChild = GetFixedGridChild(p.Y, p.X);
			if (oldChild != null && _gridInsertType == AtomGridInsertType.EmptyOnly)
				return false;

			SetFixedGridChild(child, p.X, p.Y);
			// An empty target cell needs nothing more.
			if (oldChild == null)
				return true;

			if (_gridInsertType == AtomGridInsertType.Replace)
			{
				// Clearing Parent removes the old occupant from this parent's children; it is not
				// disposed here.
				oldChild.Parent = null;
			}
			else if (_gridInsertType == AtomGridInsertType.Swap)
			{
				if (origParent != null)
				{
					// Within this container the occupant only receives the vacated GridLocation,
					// and LayoutFixedGrid later sizes it from that location. Across containers it
					// is inserted into the original parent at the moved child's old position.
					if (origParent == this)
						oldChild.GridLocation = new Point(origChildPos.X, origChildPos.Y);
					else
						origParent.InsertAtPos(oldChild, origChildPos, null);
				}
			}
			else if (_gridInsertType == AtomGridInsertType.ShiftRight)
			{
				// Cells are ordered row-major (row * columns + column). When the child moves
				// forward inside this container its old cell is now empty, so displaced children
				// are pushed backwards toward it; otherwise they are pushed forwards. Example: one
				// row of 4, child moved from column 0 to column 2. The occupant of column 2 goes
				// to column 1, the occupant of column 1 goes to column 0, and the chain stops
				// there because column 0 is empty.
				bool shiftLeft = (origParent == this && ((p.Y * _gridCols + p.X) > (origChildPos.Y * _gridCols + origChildPos.X)));
				Atom temp = oldChild;
				int step = shiftLeft ? -1 : 1;
				int c = p.X + step;
				// Each step reads the next cell's occupant before overwriting that cell, so the
				// chain carries one displaced child at a time and ends at the first empty cell. At
				// the end of a row, c wraps to the first column of the next row, or to the last
				// column of the previous row when moving backwards.
				for (int r = p.Y ; r >= 0 && r < _gridRows ; r += step)
				{
					for (; c >= 0 && c < _gridCols ; c += step)
					{
						temp = GetFixedGridChild(r, c);
						SetFixedGridChild(oldChild, c, r);
						if (temp == null)
							return true;

						oldChild = temp;
					}
					c = shiftLeft ? _gridCols - 1 : 0;
				}

				if (temp != null)
				{
					SetFixedGridChild(temp, 0, _gridRows);
				}
			}
			else if (_gridInsertType == AtomGridInsertType.ShiftDown)
			{
				// Column-major version of the same chain (column * rows + row): it walks along a
				// column and wraps to the next or previous column.
				bool shiftUp = (origParent == this && ((p.X * _gridRows + p.Y) > (origChildPos.X * _gridRows + origChildPos.Y)));
				Atom temp = null;
				int step = shiftUp ? -1 : 1;
				int r = p.Y + step;
				for (int c = p.X ; c >= 0 && c < _gridCols ; c += step)
				{
					for (; r >= 0 && r < _gridRows ; r += step)
					{
						temp = GetFixedGridChild(r, c);
						SetFixedGridChild(oldChild, c, r);
						if (temp == null)
							return true;

						oldChild = temp;
					}
					r = shiftUp ? _gridRows - 1 : 0;
				}

				if (temp != null)
				{
					SetFixedGridChild(temp, 0, _gridRows);
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the first cell, in row-major order, that no movable, unlocked child holds. When
		/// every cell is taken it fails only for Grid under EmptyOnly. Otherwise it reports (0, 0),
		/// so the new child shares the first cell.
		/// </summary>
		private bool FindEmptyGridLocation(out Point pos)
		{
			for (int i = 0 ; i < _gridRows ; ++i)
			{
				for (int j = 0 ; j < _gridCols ; ++j)
				{
					if (GetFixedGridChild(i, j) == null)
					{
						pos = new Point(j, i);
						return true;
					}
				}
			}
			if (_layoutType == AtomLayoutType.Grid && _gridInsertType == AtomGridInsertType.EmptyOnly)
			{
				pos = new Point(-1, -1);
				return false;
			}

			pos = new Point(0, 0);
			return true;
		}

		/// <summary>
		/// Cell rectangle in client coordinates; x is the column and y the row. Example: _gridX 5,
		/// column width 30 and margin 10 put column 2 at x = 5 + 2 * 40 = 85.
		/// </summary>
		private Rectangle GetGridRect(int x, int y)
		{
			return new Rectangle(_gridX + (x * (_gridColWidth + _gridMargin)), _gridY + (y * (_gridRowHeight + _gridMargin)), 
				_gridColWidth, _gridRowHeight);
		}

		/// <summary>
		/// Records the cell in GridLocation and sizes the child to it. Under Fill snap the child
		/// takes the whole cell. Under Center snap, a child larger than the cell in either
		/// dimension gets the rectangle Common.AspectRect computes for its size within the cell; a
		/// smaller child keeps its size and is centred. AfterResize follows every placement.
		/// Example: a 20x10 child in a 40x40 cell at (0,0) lands at (10,15).
		/// </summary>
		private void SetFixedGridChild(Atom child, int x, int y)
		{
			child.GridLocation = new Point(x, y);

			Rectangle r = GetGridRect(x, y);
			if (_gridSnapType == AtomGridSnapType.Center)
			{
				Rectangle cr = child.BoundingBox;
				Rectangle ar = Common.AspectRect(cr.Width, cr.Height, r);
				if (ar.Width < cr.Width || ar.Height < cr.Height)
					r = ar;
				else
					r = new Rectangle(r.X + (r.Width - cr.Width) / 2, r.Y + (r.Height - cr.Height) / 2, cr.Width, cr.Height);
			}
			child.BoundingBox = r;
			child.AfterResize();
		}

		/// <summary>
		/// Linear search of _children. Unmovable and locked children never occupy a cell, and when
		/// two children share a cell the first in z-order wins.
		/// </summary>
		private Atom GetFixedGridChild(int row, int col)
		{
			foreach (Atom child in _children)
			{
				if (child.HasCapability(Capability.Movable) == false)
					continue;

                if (child.Locked)
                    continue;

                Point p = child.GridLocation;
				if (p.X == col && p.Y == row)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Re-anchors children whose alignment is not top-left, using the Padding stored at insert
		/// time. Right and Bottom keep the far-edge distance, Stretch resizes to keep both edge
		/// distances, and Center centres. Padding is read before the new box is assigned and
		/// written back after it, so the stored distances survive the assignment. Example: client
		/// width 300, right padding 20 and width 50 give X = 300 - 70 = 230.
		/// </summary>
		private void LayoutFreeform()
		{
			Rectangle cr, ar;
			foreach (Atom atom in _children)
			{
				if (atom.HorizontalAlignment != HorizontalAlign.Left ||
					atom.VerticalAlignment != VerticalAlign.Top)
				{
					cr = this.ClientRect;
					ar = atom.BoundingBox;
					if (atom.HorizontalAlignment == HorizontalAlign.Right)
						ar.X = cr.Width - (atom.Padding.Right + ar.Width);
					else if (atom.HorizontalAlignment == HorizontalAlign.Stretch)
						ar.Width = cr.Width - atom.Padding.Horizontal;
					else if (atom.HorizontalAlignment == HorizontalAlign.Center)
						ar.X = (cr.Width - ar.Width) / 2;
					if (atom.VerticalAlignment == VerticalAlign.Bottom)
						ar.Y = cr.Height - (atom.Padding.Bottom + ar.Height);
					else if (atom.VerticalAlignment == VerticalAlign.Stretch)
						ar.Height = cr.Height - atom.Padding.Vertical;
					else if (atom.VerticalAlignment == VerticalAlign.Center)
						ar.Y = (cr.Height - ar.Height) / 2;
					Padding p = atom.Padding;
					atom.BoundingBox = ar;
					atom.Padding = p;
				}
			}
		}

		/// <summary>
		/// Dispatches on the arrangement; any arrangement other than Row or Column lays out
		/// nothing.
		/// </summary>
		private void LayoutAutoCenter(Atom fillAtom)
		{
			if (_arrangeType == AtomArrangeType.Row)
				LayoutAutoCenterRow(fillAtom);
			else if (_arrangeType == AtomArrangeType.Column)
				LayoutAutoCenterColumn(fillAtom);
		}

		private void LayoutAutoGrid(Atom fillAtom)
		{
			if (_arrangeType == AtomArrangeType.Row)
				LayoutAutoGridRow(fillAtom);
			else if (_arrangeType == AtomArrangeType.Column)
				LayoutAutoGridColumn(fillAtom);
		}
		/// <summary>
		/// Packs movable, unlocked children into rows that fit the client width. The block of rows
		/// is centred vertically, each row horizontally, and each child vertically within its row's
		/// height. A row wraps when its running width plus the next child and a margin would exceed
		/// the width. With a fill atom, whole extra rows of the fill atom's height are added while
		/// they fit, and the last real row and every extra row are topped up with clones.
		/// </summary>
		private void LayoutAutoCenterRow(Atom fillAtom)
		{
			Rectangle cr = this.ClientRect;
			List<AtomItemRow> itemRowList = new List<AtomItemRow>();
			AtomItemRow row = new AtomItemRow();
			itemRowList.Add(row);
			foreach (Atom atom in _children)
			{
				if (atom.HasCapability(Capability.Movable) == false)
					continue;

                if (atom.Locked)
                    continue;

                Rectangle ar = atom.BoundingBox;
				if (row.MaxWidth + ar.Width + _gridMargin > cr.Width)
				{
					row = new AtomItemRow();
					itemRowList.Add(row);
				}
				row.Add(atom, _gridMargin);
			}
			int totalH = 0;
			foreach (AtomItemRow r in itemRowList)
				totalH += r.MaxHeight + _gridMargin;

			int fillRows = 0;
			if (fillAtom != null && totalH < cr.Height)
			{
				int v = fillAtom.BoundingBox.Height + _gridMargin;
				fillRows = (cr.Height - totalH) / v;
				totalH += fillRows * v;
			}

			// The margin counted after the last row is removed before centring. Example: client
			// height 100, rows 30 and 20 high, margin 10: 30+10+20+10 = 70, minus 10 = 60, so the
			// first row starts at y = (100 - 60) / 2 = 20.
			totalH -= _gridMargin;
			int y = (cr.Height - totalH) / 2;
			int i;
			for (i = 0 ; i < itemRowList.Count + fillRows ; ++i)
			{
				AtomItemRow itemRow;
				if (i >= itemRowList.Count)
					itemRow = new AtomItemRow();
				else
					itemRow = itemRowList[i];

				if (i >= itemRowList.Count - 1)
					itemRow.Fill(this, fillAtom, cr.Width, _gridMargin);

				int x = (cr.Width - itemRow.MaxWidth) / 2;
				foreach (Atom atom in itemRow.AtomList)
				{
					Rectangle ar = atom.BoundingBox;
					int ty = y + (itemRow.MaxHeight - ar.Height) / 2;
					ar.X = x;
					ar.Y = ty;
					// ValidateBoundingBox corrects the rectangle against the client area before it
					// is assigned, and x then advances by the corrected width.
					Atom.ValidateBoundingBox(ref ar, cr);
					atom.BoundingBox = ar;
					x += ar.Width + _gridMargin;
				}
				y += itemRow.MaxHeight + _gridMargin;
			}
		}

		/// <summary>
		/// Column version of LayoutAutoCenterRow with width and height swapped. Children fill
		/// columns top to bottom, the block of columns is centred horizontally, each column
		/// vertically, and each child horizontally within its column.
		/// </summary>
		private void LayoutAutoCenterColumn(Atom fillAtom)
		{
			Rectangle cr = this.ClientRect;
			List<AtomItemCol> itemColList = new List<AtomItemCol>();
			AtomItemCol col = new AtomItemCol();
			itemColList.Add(col);
			foreach (Atom atom in _children)
			{
				if (atom.HasCapability(Capability.Movable) == false)
					continue;

                if (atom.Locked)
                    continue;

                Rectangle ar = atom.BoundingBox;
				if (col.MaxHeight + ar.Height + _gridMargin > cr.Height)
				{
					col = new AtomItemCol();
					itemColList.Add(col);
				}
				col.Add(atom, _gridMargin);
			}
			int totalW = 0;
			foreach (AtomItemCol r in itemColList)
				totalW += r.MaxWidth + _gridMargin;

			int fillCols = 0;
			if (fillAtom != null && totalW < cr.Width)
			{
				int v = fillAtom.BoundingBox.Width + _gridMargin;
				fillCols = (cr.Width - totalW) / v;
				totalW += fillCols * v;
			}

			totalW -= _gridMargin;
			int x = (cr.Width - totalW) / 2;
			int i;
			for (i = 0 ; i < itemColList.Count + fillCols; ++i)
			{
				AtomItemCol itemCol;
				if (i >= itemColList.Count)
					itemCol = new AtomItemCol();
				else
					itemCol = itemColList[i];

				if (i >= itemColList.Count - 1)
					itemCol.Fill(this, fillAtom, cr.Height, _gridMargin);

				int y = (cr.Height - itemCol.MaxHeight) / 2;
				foreach (Atom atom in itemCol.AtomList)
				{
					Rectangle ar = atom.BoundingBox;
					int tx = x + (itemCol.MaxWidth - ar.Width) / 2;
					ar.X = tx;
					ar.Y = y;
					Atom.ValidateBoundingBox(ref ar, cr);
					atom.BoundingBox = ar;
					y += ar.Height + _gridMargin;
				}
				x += itemCol.MaxWidth + _gridMargin;
			}
		}

		/// <summary>
		/// Flows movable, unlocked children left to right from the top-left corner. When the next
		/// child and a margin would pass the right edge, it wraps to a new row placed below the
		/// tallest child of the previous row plus the margin.
		/// </summary>
		private void LayoutAutoGridRow(Atom fillAtom)
		{
			Rectangle cr = this.ClientRect;
			Rectangle ar;
			int x = 0;
			int y = 0;
			int currRowH = 0;
			foreach (Atom atom in _children)
			{
				if (atom.HasCapability(Capability.Movable) == false)
					continue;

                if (atom.Locked)
                    continue;

                ar = atom.BoundingBox;
				// Example: width 100, margin 10, children 40 wide. The first two go at x 0 and x
				// 50; the third would need 100 + 40 + 10 > 100, so it wraps to x 0.
				if (x + ar.Width + _gridMargin > cr.Width)
				{
					x = 0;
					y += currRowH + _gridMargin;
					currRowH = 0;
				}
				if (ar.Height > currRowH)
					currRowH = ar.Height;
				ar.X = x;
				ar.Y = y;
				Atom.ValidateBoundingBox(ref ar, cr);
				atom.BoundingBox = ar;
				x += ar.Width + _gridMargin;
			}
			if (fillAtom == null)
				return;

			// With a fill atom, clones continue from where the children stopped, each added
			// through AddChild, until the next row would reach below the client area. Nothing is
			// filled when the current row cannot hold the fill atom's height.
			ar = fillAtom.BoundingBox;
			if (y + ar.Height > cr.Height)
				return;

			while (true)
			{
				if (x + ar.Width + _gridMargin > cr.Width)
				{
					x = 0;
					y += currRowH + _gridMargin;
					currRowH = 0;
					if (y + ar.Height > cr.Height)
						break;
				}
				if (ar.Height > currRowH)
					currRowH = ar.Height;
				ar.X = x;
				ar.Y = y;
				Atom.ValidateBoundingBox(ref ar, cr);
				Atom newAtom = (Atom)fillAtom.Clone();
				Debug.Assert(newAtom != null);
				newAtom.ValidateName();
				newAtom.BoundingBox = ar;
				AddChild(newAtom);
				x += ar.Width + _gridMargin;
			}
		}

		/// <summary>
		/// Column version of LayoutAutoGridRow: children flow top to bottom and wrap to a new
		/// column placed right of the widest child in the previous column.
		/// </summary>
		private void LayoutAutoGridColumn(Atom fillAtom)
		{
			Rectangle cr = this.ClientRect;
			Rectangle ar;
			int x = 0;
			int y = 0;
			int currColW = 0;
			foreach (Atom atom in _children)
			{
				if (atom.HasCapability(Capability.Movable) == false)
					continue;

                if (atom.Locked)
                    continue;

                ar = atom.BoundingBox;
				if (y + ar.Height + _gridMargin > cr.Height)
				{
					y = 0;
					x += currColW + _gridMargin;
					currColW = 0;
				}
				if (ar.Width > currColW)
					currColW = ar.Width;
				ar.X = x;
				ar.Y = y;
				Atom.ValidateBoundingBox(ref ar, cr);
				atom.BoundingBox = ar;
				y += ar.Height + _gridMargin;
			}
			if (fillAtom == null)
				return;

			ar = fillAtom.BoundingBox;
			if (x + ar.Width > cr.Width)
				return;

			while (true)
			{
				if (y + ar.Height + _gridMargin > cr.Height)
				{
					y = 0;
					x += currColW + _gridMargin;
					currColW = 0;
					if (x + ar.Width > cr.Width)
						break;
				}

				if (ar.Width > currColW)
					currColW = ar.Width;
				ar.X = x;
				ar.Y = y;
				Atom.ValidateBoundingBox(ref ar, cr);
				Atom newAtom = (Atom)fillAtom.Clone();
				Debug.Assert(newAtom != null);
				newAtom.ValidateName();
				newAtom.BoundingBox = ar;
				AddChild(newAtom);
				y += ar.Height + _gridMargin;
			}
		}

		/// <summary>
		/// Places movable, unlocked children at equal angles on a circle centred in the client
		/// area. Placement starts at the top (-π/2). In Column arrangement it starts at the bottom
		/// for an odd count, or half a step earlier for an even count. When modelList is given,
		/// nothing is moved; each slot is instead reported as a screen-space drop target.
		/// </summary>
		private void LayoutAutoCircular(Atom fillAtom, List<ScreenModelItem> modelList)
		{
			Rectangle cr = this.ClientRect;
			int halfW = cr.Width / 2;
			int halfH = cr.Height / 2;
			int tempW = 0;
			int tempH = 0;
			int childCount = 0;

			// Calculate how wide and tall we need to be, and how many to fill out the circle
			foreach (Atom child in _children)
			{
				if (child.HasCapability(Capability.Movable))
				{
                    if (child.Locked)
                        continue;

                    Rectangle r = child.BoundingBox;
					if (r.Width > tempW)
						tempW = r.Width;
					if (r.Height > tempH)
						tempH = r.Height;
					++childCount;
				}
			}
			// skipCount is the number of unmovable or locked children. The loop bound adds it so
			// that every existing child is visited as well as every slot.
			int skipCount = _children.Count - childCount;
			// Adjust the number of atoms based on the given fill atom. If the number
			// to be filled is the same or greater than our current count, everything
			// is fine as is.  However, filling in adjacent atoms could mean squeezing
			// in some small gaps between our edge atoms and the fill atom. We need
			// to make certain that we allow some layout for these atoms, so we check
			// here
			if (fillAtom != null)
			{
				Rectangle r = fillAtom.BoundingBox;
				int tempFillW = tempW;
				int tempFillH = tempH;
				if (r.Width > tempFillW)
					tempFillW = r.Width;
				if (r.Height > tempFillH)
					tempFillH = r.Height;

				// The fill atom decides how many slots the circle can hold, from the angle one
				// item subtends at this radius. Example: a 200x200 client and 20x20 items give
				// radius min(100-20, 100-20) = 80 and an angle of atan2(20, 80) ≈ 0.245; 2π /
				// 0.245 ≈ 25.6 truncates to 25 slots. With fewer slots than existing children, the
				// fill atom is dropped.
				int radius = Math.Min(halfW - tempFillW, halfH - tempFillH);
				float angle = (float)Math.Atan2(Math.Max(tempFillW, tempFillH), radius);

				int count = (int)((float)(Math.PI * 2) / angle);
				if (count < childCount)
				{
					// we don't have extra atoms to fill in, disable the fill atom
					fillAtom = null;
				}
				else
				{
					childCount = count;
					tempW = tempFillW;
					tempH = tempFillH;
				}
			}

			if (childCount == 0)
				return;

			// The radius keeps the largest item inside the client area: half the client size minus
			// half of that item.
			int radius2 = Math.Min(halfW - tempW / 2, halfH - tempH / 2);

			float currAng = (float)(-Math.PI / 2);
			float portion = ((float)(Math.PI * 2) / childCount);
			if (_arrangeType == AtomArrangeType.Column)
			{
				if (childCount % 2 > 0)
					currAng = -currAng;
				else
					currAng -= (float)Math.PI / childCount;
			}
			// In target mode every slot is rotated by half a step, so the reported rectangles fall
			// midway between the positions a normal layout pass would use.
			if (modelList != null)
				currAng += portion / 2;
			// Indexes past the end of _children create fill clones, which are positioned and then
			// appended with AddChild.
			for (int i = 0 ; i < childCount + skipCount ; ++i)
			{
				Atom atom;
				if (i < _children.Count)
				{
					atom = _children[i];
				}
				else
				{
					if (fillAtom == null)
						continue;
					atom = (Atom)fillAtom.Clone();
					atom.ValidateName();
				}

				if (atom.HasCapability(Capability.Movable) == false)
					continue;

                if (atom.Locked)
                    continue;

                Rectangle r = atom.BoundingBox;
				// A single slot goes to the exact centre and ends the pass.
				if (childCount == 1)
				{
					float lx = halfW - r.Width * 0.5f;
					float ly = halfH - r.Height * 0.5f;
					r.X = (int)(lx + 0.5f);
					r.Y = (int)(ly + 0.5f);
					atom.BoundingBox = r;
					return;
				}

				float x = halfW + radius2 * (float)Math.Cos((double)currAng) - r.Width * 0.5f;
				float y = halfH + radius2 * (float)Math.Sin((double)currAng) - r.Height * 0.5f;
				r.X = (int)(x + 0.5f);
				r.Y = (int)(y + 0.5f);
				if (modelList != null)
				{
					this.ClientToScreen(ref r);
					modelList.Add(new ScreenModelItem(this, r, 0, null, ScreenModelItem.ItemFlags.IsTarget));
				}
				else
				{
					atom.BoundingBox = r;
					if (i >= _children.Count)
						AddChild(atom);
				}
				currAng += portion;
			}
		}

		/// <summary>
		/// Re-applies each movable, unlocked child's stored GridLocation to the current cell
		/// geometry. The scrollbars are skipped by reference.
		/// </summary>
		private void LayoutFixedGrid()
		{
			foreach (Atom child in _children)
			{
				if (child.HasCapability(Capability.Movable) && child.Locked == false
					&& child != _scroll[ScrollH] && child != _scroll[ScrollV])
				{
					Point loc = child.GridLocation;
					SetFixedGridChild(child, loc.X, loc.Y);
				}
			}
		}

		/// <summary>
		/// Prepares existing children for the Grid layout. If their stored GridLocations are
		/// already distinct, the grid only grows to cover them. Otherwise UiOp.BuildGridModel
		/// builds a row-by-column model, and each unlocked atom takes its model cell as its new
		/// GridLocation. SetupGrid runs at the end so the cell geometry matches the new counts.
		/// </summary>
		private void GridifyChildren()
		{
			bool validGrid = true;
			int totalRows = 0;
			int totalCols = 0;
			foreach (Atom child in _children)
			{
				if (child.Locked)
					continue;

				Point childPos = child.GridLocation;
				// Two children share a cell when the first child found at this location is a
				// different one.
				Atom occupyingChild = GetFixedGridChild(childPos.Y, childPos.X);
				if (occupyingChild != null && occupyingChild != child)
				{
					validGrid = false;
					break;
				}
				else
				{
					if (childPos.X + 1 > totalCols)
						totalCols = childPos.X + 1;
					if (childPos.Y + 1 > totalRows)
						totalRows = childPos.Y + 1;
				}
			}

			if (!validGrid)
			{
				// The model's upper bounds give the new row and column counts.
				UiOp.GridModelItem[,] simpleGrid = UiOp.BuildGridModel(_children, false);
				if (simpleGrid == null)
					return;

				totalRows = simpleGrid.GetUpperBound(0) + 1;
				totalCols = simpleGrid.GetUpperBound(1) + 1;

				for (int r = 0 ; r < totalRows ; ++r)
				{
					for (int c = 0 ; c < totalCols ; ++c)
					{
						UiOp.GridModelItem modelItem = simpleGrid[r, c];
						// Each row of the model is read up to its first empty entry.
						if (modelItem == null)
							break;

						if (modelItem.Item.Atom.Locked == false)
							modelItem.Item.Atom.GridLocation = new Point(c,r);
					}
				}
			}

			// The grid only grows to cover the highest indexes found; it never shrinks here. Both
			// branches compare counts of rows and columns.
			if (totalRows > _gridRows)
				_gridRows = totalRows;
			if (totalCols > _gridCols)
				_gridCols = totalCols;
			this.SetupGrid();
		}

		/// <summary>
		/// Reads this container's element, in any order: the children list, the base atom's own
		/// element, and one value element per layout setting. Fields are set directly rather than
		/// through the properties, so no setter side effects (removing children, regridding,
		/// relayout) happen during loading.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			LayoutEnabled = false;

			XPathNodeIterator itrChildren = node.SelectChildren(XPathNodeType.Element);
			while (itrChildren.MoveNext())
			{
				XPathNavigator nodeChild = itrChildren.Current;
				string s = nodeChild.Name;
				if (string.Equals(s, XmlNode_Children, StringComparison.OrdinalIgnoreCase))
				{
					LoadAtomList(nodeChild, bDisplay);
				}
				else if (string.Equals(s, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					base.Load(nodeChild, bDisplay);
				}
				else
				{
					string v = nodeChild.GetAttribute(XmlAttr_Value, string.Empty);
					if (string.Equals(s, XmlNode_LayoutType, StringComparison.OrdinalIgnoreCase))
					{
						// The layout value is accepted only when it is an exact AtomLayoutType
						// name; any other text leaves the current layout.
						if (Enum.IsDefined(typeof(AtomLayoutType), v))
							_layoutType = (AtomLayoutType)TextConverter.Enum(typeof(AtomLayoutType), v, AtomLayoutType.FreeForm);
					}
					else if (string.Equals(s, XmlNode_DynamicInsertType, StringComparison.OrdinalIgnoreCase))
					{
						if (Enum.IsDefined(typeof(AtomOptionVisibility), v))
							_dynamicInsertType = (AtomOptionVisibility)TextConverter.Enum(typeof(AtomOptionVisibility), v, AtomOptionVisibility.DesignOnly);
					}
					else if (string.Equals(s, XmlNode_ArrangeType, StringComparison.OrdinalIgnoreCase))
					{
						_arrangeType = (AtomArrangeType)TextConverter.Enum(typeof(AtomArrangeType), v, AtomArrangeType.Row);
					}
					else if (string.Equals(s, XmlNode_GridRows, StringComparison.OrdinalIgnoreCase))
					{
						_gridRows = TextConverter.Int(v, 0);
					}
					else if (string.Equals(s, XmlNode_GridCols, StringComparison.OrdinalIgnoreCase))
					{
						_gridCols = TextConverter.Int(v, 0);
					}
					else if (string.Equals(s, XmlNode_GridMargin, StringComparison.OrdinalIgnoreCase))
					{
						_gridMargin = TextConverter.Int(v, 0);
					}
					else if (string.Equals(s, XmlNode_GridInsertType, StringComparison.OrdinalIgnoreCase))
					{
						_gridInsertType = (AtomGridInsertType)TextConverter.Enum(typeof(AtomGridInsertType), v, AtomGridInsertType.ShiftRight);
					}
					else if (string.Equals(s, XmlNode_GridLinesVisible, StringComparison.OrdinalIgnoreCase))
					{
						_gridLinesVisible = (AtomOptionVisibility)TextConverter.Enum(typeof(AtomOptionVisibility), v, AtomOptionVisibility.DesignOnly);
					}
					else if (string.Equals(s, XmlNode_GridSnap, StringComparison.OrdinalIgnoreCase))
					{
						_gridSnapType = (AtomGridSnapType)TextConverter.Enum(typeof(AtomGridSnapType), v, AtomGridSnapType.Fill);
					}
					else if (string.Equals(s, XmlNode_ScrollType, StringComparison.OrdinalIgnoreCase))
					{
						_scrollType = (AtomScrollType)TextConverter.Enum(typeof(AtomScrollType), v, AtomScrollType.None);
					}
				}
			}

			// Layout stays suspended for the whole load. It is then re-enabled with the pending
			// flag cleared and the grid geometry rebuilt.
			_layoutChanged = false;
			LayoutEnabled = true;
			this.SetupGrid();
			return true;
		}

		/// <summary>
		/// Builds one atom per child element and appends each with the grid restriction ignored, so
		/// a loaded child keeps the GridLocation it has after loading instead of moving to the
		/// first empty cell. Elements LoadOneAtom returns null for are skipped.
		/// </summary>
		public void LoadAtomList(XPathNavigator node, bool bDisplay)
		{
			XPathNodeIterator itrChildren = node.SelectChildren(XPathNodeType.Element);
			while (itrChildren.MoveNext())
			{
                Atom atom = LoadOneAtom(itrChildren.Current, this._mainWindow, bDisplay);
                if (atom != null)
                    AddChild(atom, AtomOpen.LastZOrderInsertValue, true);
			}
		}

        /// <summary>
        /// Maps an element name, ignoring case, to an atom type and constructs that atom from the
        /// node. Older predictor elements become Buttons of a predictor type, and "Picture" loads
        /// as SmartSym.
        /// </summary>
        public static Atom LoadOneAtom(XPathNavigator curNode, MainWindow mainWindow, bool bDisplay)
        {
            Atom atom = null;
            string name = curNode.Name;
            if (string.Equals(name, Button.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new Button(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, Label.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new Label(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, Line.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new Line(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, "dvlistview", StringComparison.OrdinalIgnoreCase))
                atom = new AtomListView(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, MessageWindow.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new MessageWindow(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, TextBox.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new TextBox(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, SmartSym.XmlNode_Object, StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(name, "Picture", StringComparison.OrdinalIgnoreCase))
                atom = new SmartSym(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, "predictor", StringComparison.OrdinalIgnoreCase))
                atom = AtomOpen.LoadOldWordPredictor(curNode, mainWindow, bDisplay);
			else if (string.Equals(name, "phrasePredictor", StringComparison.OrdinalIgnoreCase))
				atom = AtomOpen.LoadOldPhrasePredictor(curNode, mainWindow, bDisplay);
			else if (string.Equals(name, FreeformButton.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new FreeformButton(mainWindow, curNode, bDisplay);
			else if (string.Equals(name, Video.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
				atom = new Video(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, "RadioButton", StringComparison.OrdinalIgnoreCase))
                atom = new Checkbox(mainWindow, curNode, bDisplay);
            else if (string.Equals(name, ThorSearchBox.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                atom = new ThorSearchBox(mainWindow, curNode, bDisplay);
			else
			{
				// Any other name is tried as a type in the PelteMex.Atom namespace that has a
				// constructor taking only a MainWindow; that atom is then filled through Load.
				// With no such type or constructor the result is null.
				Type type = Type.GetType("PelteMex.Atom." + name);
				if (type != null)
				{
					System.Reflection.ConstructorInfo ci = type.GetConstructor(new Type[]{typeof(MainWindow)});
					if (ci != null)
					{
						atom = (Atom)ci.Invoke(new object[]{mainWindow});
                        atom.Load(curNode, bDisplay);
					}
				}
			}
            return atom;
        }

        /// <summary>
        /// Loads the base atom properties from every atom node nested in the given node.
        /// This is used in certain transition situations, where the Atom may be loosely typed
        /// to start (like when copying/pasting from older versions of AppStudio).
        /// </summary>
        /// <param name="node">Atom node</param>
        /// <param name="bDisplay">Loading for purposes of display?</param>
        public void LoadAtomClosedToAtomOpen(XPathNavigator node, bool bDisplay)
		{
			// Only elements named exactly Atom.XmlNode_Object, compared case-sensitively, reach
			// the base Load. This container's own settings and children are not read here.
			XPathNodeIterator itrChildren = node.SelectChildren(XPathNodeType.Element);
			while (itrChildren.MoveNext())
			{
				XPathNavigator childNode = itrChildren.Current;
				if (childNode.Name == Atom.XmlNode_Object)
				{
					base.Load(childNode, bDisplay);
				}
			}
		}

		/// <summary>
		/// Lets subclasses run the base atom's Load directly, bypassing this class's override.
		/// </summary>
		protected void LoadBase(XPathNavigator node, bool bDisplay)
		{
			base.Load(node, bDisplay);
		}

		/// <summary>
		/// Reads the optional tags list and the nested button element of an older predictor entry,
		/// then builds a Button with the given button type and tags. With several button elements
		/// the last one wins; with none, a null node is passed to the Button constructor.
		/// </summary>
		private static Atom LoadOldPredictor(XPathNavigator node, MainWindow mainWindow, bool bDisplay, ButtonType overrideType)
		{
			XPathNodeIterator itrChildren = node.SelectChildren(XPathNodeType.Element);
			List<string> tags = null;	
			XPathNavigator buttonNode = null;
			while (itrChildren.MoveNext())
			{
				XPathNavigator nodeChild = itrChildren.Current;
				string s = nodeChild.Name;
				if (string.Equals(s, "tags", StringComparison.OrdinalIgnoreCase))
				{
					tags = TextConverter.StringList(nodeChild.GetAttribute(XmlAttr_Value, string.Empty));
				}
				else if (string.Equals(s, Button.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
				{
					buttonNode = nodeChild;
				}
			}

			return new Button(mainWindow, buttonNode, bDisplay, overrideType, tags);
		}

		private static Atom LoadOldWordPredictor(XPathNavigator node, MainWindow mainWindow, bool bDisplay)
		{
			return LoadOldPredictor(node, mainWindow, bDisplay, ButtonType.WordPredictor);
		}

		/// <summary>
		/// Uses the first nested predictor element. Without one the entry loads as null, and
		/// LoadAtomList skips it.
		/// </summary>
		private static Atom LoadOldPhrasePredictor(XPathNavigator node, MainWindow mainWindow, bool bDisplay)
		{
			XPathNodeIterator itrChildren = node.SelectChildren(XPathNodeType.Element);
			while (itrChildren.MoveNext())
			{
				XPathNavigator nodeChild = itrChildren.Current;
				string s = nodeChild.Name;
				if (string.Equals(s, "predictor", StringComparison.OrdinalIgnoreCase))
				{
					return LoadOldPredictor(nodeChild, mainWindow, bDisplay, ButtonType.PhrasePredictor);
				}
			}
			return null;
		}

		/// <summary>
		/// Writes this element with a version attribute, then the layout settings as value
		/// elements, then the base atom's element. It ends with a children element holding only the
		/// saveable children, in z-order. Load accepts these parts in any order.
		/// </summary>
		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement(XmlNode_Object);
			writer.WriteAttributeString("version", _currentVersion);

			WriteXmlValue(writer, XmlNode_LayoutType, _layoutType.ToString());
			WriteXmlValue(writer, XmlNode_DynamicInsertType, _dynamicInsertType.ToString());
			WriteXmlValue(writer, XmlNode_ArrangeType, _arrangeType.ToString());
			WriteXmlValue(writer, XmlNode_GridRows, _gridRows.ToString());
			WriteXmlValue(writer, XmlNode_GridCols, _gridCols.ToString());
			WriteXmlValue(writer, XmlNode_GridMargin, _gridMargin.ToString());
			WriteXmlValue(writer, XmlNode_GridInsertType, _gridInsertType.ToString());
			WriteXmlValue(writer, XmlNode_GridLinesVisible, _gridLinesVisible.ToString());
			WriteXmlValue(writer, XmlNode_GridSnap, _gridSnapType.ToString());
			WriteXmlValue(writer, XmlNode_ScrollType, _scrollType.ToString());
			base.Save (writer);

			writer.WriteStartElement(XmlNode_Children);
			for (int i = 0 ; i < _children.Count ; i++)
			{
				if ((_children[i].Capabilities & Capability.Saveable) != 0)
				{
					_children[i].Save(writer);
				}
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Copies or clones the layout settings from another AtomOpen, and on a full copy its
		/// children too. A source of any other type is ignored.
		/// </summary>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			AtomOpen a = sourceAtom as AtomOpen;
			if (a == null)
				return;

			// On a full copy, the non-saveable children are remembered with their indexes before
			// the list is cleared, since only saveable source children are copied.
			List<AtomSlot> slotList = new List<AtomSlot>();
			if (fullCopy)
			{
				//
				// preserve the unsaveable children positions since they don't get cloned
				//
				int i;
				Atom child;
				for (i = 0 ; i < _children.Count ; i++)
				{
					child = _children[i];
					if (child.HasCapability(Capability.Saveable) == false)
						slotList.Add(new AtomSlot(child, i));
				}

				//
				// clear the our children collection
				//
				_children.Clear();
			}

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			_layoutType = a._layoutType;
			_dynamicInsertType = a._dynamicInsertType;
			_arrangeType = a._arrangeType;
			_gridRows = a._gridRows;
			_gridCols = a._gridCols;
			_gridMargin = a._gridMargin;
			_gridInsertType = a._gridInsertType;
			_gridSnapType = a._gridSnapType;
			_gridLinesVisible = a._gridLinesVisible;
			_clipContent = a._clipContent;
			// The grid geometry is rebuilt before children are inserted, because grid insertion
			// reads it.
			this.SetupGrid();

			if (fullCopy)
			{
				this.LayoutEnabled = false;
				int i;
				Atom child;
				for (i = 0 ; i < a._children.Count ; i++)
				{
					child = a._children[i];
					if (child.HasCapability(Capability.Saveable))
					{
						Atom newChild = child.NewCopyOrClone(isCopy, fullCopy);
						InsertAtPos(newChild, new AtomInsertPos(child), null);
					}
				}

				// Slots were recorded in ascending index order. Reinserting them in that order
				// puts each back at its old index as long as the copied children fill the
				// positions in front of it.
				foreach (AtomSlot s in slotList)
					_children.Insert(s._zorder, s._atom);

				_layoutChanged = false;
				this.LayoutEnabled = true;
			}
		}

		/// <summary>
		/// The z-order is the child's list index, or -1 when the atom is not a child.
		/// </summary>
		public int GetZOrderOfChild(Atom childAtom)
		{
			return _children.IndexOf(childAtom);
		}

		/// <summary>
		/// Moves a child to a new index: negative values become 0 and values past the end append.
		/// Example: with A, B, C, moving A to 1 gives B, A, C, and moving A to 10 gives B, C, A. An
		/// atom that is not a child is ignored.
		/// </summary>
		public void SetZOrderOfChild(Atom childAtom, int newZOrder)
		{
			if (newZOrder < 0)
				newZOrder = 0;

			int oldZOrder = _children.IndexOf(childAtom);
			if (oldZOrder != -1 && newZOrder != oldZOrder)
			{
				_children.RemoveAt(oldZOrder);
				if (newZOrder > (_children.Count - 1) || _children.Count == 0)
				{
					_children.Add(childAtom);
				}
				else
					_children.Insert(newZOrder, childAtom);
			}
		}

		/// <summary>
		/// Switches the dc to this atom's client space. Returning false makes Draw report
		/// NotVisible.
		/// </summary>
		protected virtual bool SetChildClipping(AtomDC dc)
		{
			return dc.SetClientSpace(_localClientMatrix, this.ClientRect.Size);
		}

		/// <summary>
		/// Runs after the children are drawn. Subclasses opt in through QueryDoPostDraw, and a
		/// hidden container outside Use mode draws its hidden-frame marker. Clipping is set for
		/// this pass and the dc state is restored afterwards.
		/// </summary>
		protected virtual void PostDrawChildren(AtomDC dc)
		{
			bool bConfigFrame = this.Visible == false && this.Mode != ApplicationMode.Use;
			bool bPostDraw = this.QueryDoPostDraw();
			if (bPostDraw == false && bConfigFrame == false)
				return;

			AtomDcState s = dc.GetState();
			this.SetPostDrawClipping(dc);
			if (bPostDraw)
				OnPostDrawChildren(dc);

			if (bConfigFrame)
				ThemeHelper.DrawHiddenRect(dc.Graphics, this.LocalRect);
			dc.SetState(s);
		}

		/// <summary>
		/// Subclasses return true to have OnPostDrawChildren called.
		/// </summary>
		protected virtual bool QueryDoPostDraw()
		{
			return false;
		}

		protected virtual void SetPostDrawClipping(AtomDC dc)
		{
			SetClipping(dc);
		}

		protected virtual void OnPostDrawChildren(AtomDC dc)
		{}

		/// <summary>
		/// Forwards the resize notice to every child; it does not lay out this container again.
		/// </summary>
		public override void AfterResize()
		{
			for (int i = 0; i < _children.Count; i++)
				_children[i].AfterResize();
		}

		/// <summary>
		/// Creates a missing scrollbar when ScrollType includes its direction and drops the bar
		/// otherwise. New bars are marked dynamic and lose the editable, modifiable and saveable
		/// capabilities.
		/// </summary>
		private void EnableScrollbars(Rectangle clientRect)
		{
			if (_scrollType == AtomScrollType.Horizontal || _scrollType == AtomScrollType.Both)
			{
				if (_scroll[ScrollH] == null)
				{
					_scroll[ScrollH] = new DvScrollBar(this._mainWindow, DvScrollBar.ScrollStyle.Horizontal | DvScrollBar.ScrollStyle.DragBar);
					_scroll[ScrollH].AddCapabilities(Capability.Dynamic);
					_scroll[ScrollH].RemoveCapabilities(Capability.Editable | Capability.Modifiable | Capability.Saveable);
				}
			}
			else if (_scroll[ScrollH] != null)
			{
				_scroll[ScrollH] = null;
			}
			if (_scrollType == AtomScrollType.Vertical || _scrollType == AtomScrollType.Both)
			{
				if (_scroll[ScrollV] == null)
				{
					_scroll[ScrollV] = new DvScrollBar(this._mainWindow, DvScrollBar.ScrollStyle.Vertical | DvScrollBar.ScrollStyle.DragBar);
					_scroll[ScrollV].AddCapabilities(Capability.Dynamic);
					_scroll[ScrollV].RemoveCapabilities(Capability.Editable | Capability.Modifiable | Capability.Saveable);
				}
			}
			else if (_scroll[ScrollV] != null)
			{
				_scroll[ScrollV] = null;
			}
		}

		/// <summary>
		/// Sets each bar's values from the client size: double the width (or height), a tenth of
		/// it, and the full size.
		/// </summary>
		private void SetScrollValues(Rectangle clientRect)
		{
			if (_scroll[ScrollH] != null)
				_scroll[ScrollH].Set(0, 0, clientRect.Width * 2, clientRect.Width / 10, clientRect.Width, false);
			if (_scroll[ScrollV] != null)
				_scroll[ScrollV].Set(0, 0, clientRect.Height * 2, clientRect.Height / 10, clientRect.Height, false);
		}

		/// <summary>
		/// Bars are strips ScrollSize thick along the bottom and right edges. When both exist, each
		/// is shortened by ScrollSize so they do not overlap in the corner.
		/// </summary>
		private void SetScrollBounds(Rectangle clientRect)
		{
			if (_scroll[ScrollH] != null)
				_scroll[ScrollH].BoundingBox = new Rectangle(0, clientRect.Height - ScrollSize, clientRect.Width - ((_scroll[ScrollV] != null) ? ScrollSize : 0), ScrollSize);
			if (_scroll[ScrollV] != null)
				_scroll[ScrollV].BoundingBox = new Rectangle(clientRect.Width - ScrollSize, 0, ScrollSize, clientRect.Height - ((_scroll[ScrollH] != null) ? ScrollSize : 0));
		}

		/// <summary>
		/// Recomputes the cached grid geometry from the client rectangle. Rows and columns are
		/// clamped to at least 1 and the margin to at least 0, so the divisions cannot divide by
		/// zero. Scrollbar strips are taken off first, cells share the space left after the
		/// margins, and the integer remainder is split to centre the grid. Example: width 102, 3
		/// columns, margin 5: column width (102 - 10) / 3 = 30, grid width 100, so _gridX = 1.
		/// </summary>
		private void SetupGrid()
		{
			Rectangle r = this.ClientRect;
			SetScrollBounds(r);
			SetScrollValues(r);

			if (_gridRows < 1)
				_gridRows = 1;
			if (_gridCols < 1)
				_gridCols = 1;
			if (_gridMargin < 0)
				_gridMargin = 0;

			if (_scroll[ScrollH] != null)
				r.Height -= ScrollSize;
			if (_scroll[ScrollV] != null)
				r.Width -= ScrollSize;
			_gridColWidth = (r.Width - ((_gridCols - 1) * _gridMargin)) / _gridCols;
			_gridRowHeight = (r.Height - ((_gridRows - 1) * _gridMargin)) / _gridRows;
			int gridW = _gridColWidth * _gridCols + (_gridCols - 1) * _gridMargin;
			int gridH = _gridRowHeight * _gridRows + (_gridRows - 1) * _gridMargin;
			_gridX = (r.Width - gridW) / 2;
			_gridY = (r.Height - gridH) / 2;
		}


		/// <summary>
		/// Draws the base atom, then grid lines, children and scrollbars in client space, and
		/// finally the post-draw pass. Client space is set up only when there are children or a
		/// grid, and the saved dc state is restored on both exits. If the client space cannot be
		/// set up, the call reports NotVisible even though the base already drew.
		/// </summary>
		public override DrawResult Draw(AtomDC dc)
		{
			DrawResult result = base.Draw(dc);

			if (result == DrawResult.NotVisible)
			{
				return result;
			}

			AtomDcState s = null;
			if (_children.Count > 0 || _layoutType == AtomLayoutType.Grid)
			{
				s = dc.GetState();

				// Reference point (0, 0) is the top left corner of the client rectangle
				if (SetChildClipping(dc) == false)
				{
					dc.SetState(s);
					return DrawResult.NotVisible;
				}
			}

			if (this._layoutType == AtomLayoutType.Grid && IsOptionVisible(this._gridLinesVisible))
			{
				Pen pen = ThemeHelper.CreatePen(Color.FromArgb(128, Color.Black), 1, ThemeLineStyle.SquareDot);
				pen.Width = -1;
				// With a margin, each cell gets its own dotted border at the cached cell
				// positions. Without one, interior lines are drawn at multiples of the cell size
				// from the client origin, across the whole client area.
				if (_gridMargin > 0)
				{
					Rectangle gridRect = new Rectangle(_gridX, _gridY, _gridColWidth, _gridRowHeight);
					for (int i = 0 ; i < _gridRows ; ++i)
					{
						for (int j = 0 ; j < _gridCols ; ++j)
						{
							ThemeHelper.DrawBorder(dc.Graphics, gridRect, pen);
							gridRect.X += _gridColWidth + _gridMargin;
						}
						gridRect.X = _gridX;
						gridRect.Y += _gridRowHeight + _gridMargin;
					}
				}
				else
				{
					Rectangle cr = this.ClientRect;
					int cw = _gridColWidth;
					int rh = _gridRowHeight;
					int x = cw;
					int y = rh;
					for (int i = 0 ; i < _gridRows - 1 ; ++i)
					{
						dc.Graphics.DrawLine(pen, 0, y, cr.Width, y);
						y += rh;
					}
					for (int i = 0 ; i < _gridCols - 1 ; ++i)
					{
						dc.Graphics.DrawLine(pen, x, 0, x, cr.Height);
						x += cw;
					}
				}
				pen.Dispose();
			}

			if (_children.Count > 0)
			{
				if (this.DrawChildren(dc) == DrawResult.DidDraw)
					result = DrawResult.DidDraw;
			}

			// The scrollbars are drawn after the children, so they paint over them.
			if (_scroll[ScrollH] != null)
				_scroll[ScrollH].Draw(dc);

			if (_scroll[ScrollV] != null)
				_scroll[ScrollV].Draw(dc);

			if (_children.Count > 0 || _layoutType == AtomLayoutType.Grid)
			{
				dc.SetState(s);
			}

			this.PostDrawChildren(dc);

			return result;
		}

		/// <summary>
		/// Draws children in list order, so higher indexes paint over lower ones. Children in
		/// hidden cells are skipped, and DidDraw is reported if any child drew.
		/// </summary>
		protected virtual DrawResult DrawChildren(AtomDC dc)
		{
			DrawResult result = DrawResult.NotNeeded;
			for (int i = 0; i < _children.Count; i++)
			{
				if (!_children[i].InHiddenCell && _children[i].Draw(dc) == DrawResult.DidDraw)
					result = DrawResult.DidDraw;
			}
			return result;
		}

		public override void OnActivate(bool bActivate)
		{
			foreach (Atom child in _children)
				child.OnActivate(bActivate);
		}

		/// <summary>
		/// Forwards the transform change to every child and pends a relayout when the size changed,
		/// since every layout depends on the client size.
		/// </summary>
		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);
			foreach (Atom child in _children)
				child.OnTransformChanged(type);

			if ((type & AtomTransformType.Size) == AtomTransformType.Size)
				PendLayout();
		}

		/// <summary>
		/// Mode changes reach every child, and through the children's overrides the whole subtree;
		/// input-method changes below are forwarded the same way.
		/// </summary>
		public override void OnModeChanged(ApplicationMode oldMode, ApplicationMode newMode)
		{
			foreach (Atom child in _children)
				child.OnModeChanged(oldMode, newMode);
		}

		public override void OnInputMethodChanged(InputMethodType oldType, InputMethodType newType)
		{
			foreach (Atom child in _children)
				child.OnInputMethodChanged(oldType, newType);
		}

		/// <summary>
		/// The base dispose runs on every call. Children are disposed and cleared only once, and
		/// only on an explicit dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!_disposed)
			{
				if (disposing)
				{
					for (int i = 0; i < _children.Count; i++)
						_children[i].Dispose();
					_children.Clear();
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Pairs a preserved non-saveable child with its index in _children for CopyOrClone.
		/// </summary>
		private class AtomSlot
		{
			public Atom _atom;
			public int _zorder;
			public AtomSlot(Atom atom, int zorder)
			{
				_atom = atom;
				_zorder = zorder;
			}
		}

		/// <summary>
		/// Functions for LayoutAutoCenter and LayoutAutoGrid
		/// </summary>

		private class AtomItemRow
		{
			/// <summary>
			/// AtomList holds the atoms of one row. MaxWidth is their total width plus the margins
			/// between them, and MaxHeight is the tallest atom.
			/// </summary>
			public List<Atom> AtomList;
			public int MaxWidth;
			public int MaxHeight;

			public AtomItemRow()
			{
				AtomList = new List<Atom>();
				MaxWidth = MaxHeight = 0;
			}

			/// <summary>
			/// No margin is added before the first atom, so a one-atom row is exactly that atom's
			/// width.
			/// </summary>
			public void Add(Atom atom, int margin)
			{
				Rectangle r = atom.BoundingBox;
				if (r.Height > this.MaxHeight)
					this.MaxHeight = r.Height;
				this.MaxWidth += r.Width;
				if (this.AtomList.Count > 0)
					this.MaxWidth += margin;
				AtomList.Add(atom);
			}

			/// <summary>
			/// Adds clones of fillAtom to this row, and to parent as children, while one more clone
			/// plus a margin still fits strictly inside maxWidth. Example: row width 70, maxWidth
			/// 150, clones 30 wide, margin 10: 70+30+10 = 110 &lt; 150 adds one, then 110+40 = 150
			/// is not below 150, so it stops.
			/// </summary>
			public void Fill(AtomOpen parent, Atom fillAtom, int maxWidth, int margin)
			{
				if (parent == null || fillAtom == null)
					return;
				Rectangle r = fillAtom.BoundingBox;
				while (this.MaxWidth + r.Width + margin < maxWidth)
				{
					Atom newAtom = (Atom)fillAtom.Clone();
					Debug.Assert(newAtom != null);
					newAtom.ValidateName();
					this.Add(newAtom, margin);
					parent.AddChild(newAtom);
				}
				
			}

			/// <summary>
			/// Publishes drop targets for this row in screen coordinates. The first is centred on
			/// the left edge of the first atom. Then there is one per atom, as wide as half that
			/// atom plus half the next (the full width for the last), starting (width + margin) / 2
			/// past the atom's left edge. Example: 40-wide atoms at x 0 and x 50 with margin 10
			/// give a 40-wide target at x = (40 + 10) / 2 = 25.
			/// </summary>
			public void AddScreenModel(AtomOpen parent, List<ScreenModelItem> modelList)
			{
				if (this.AtomList.Count <= 0)
					return;
				Rectangle r = this.AtomList[0].BoundingBox;
				Rectangle mr = new Rectangle(r.X - r.Width / 2, r.Y, r.Width, r.Height);
				parent.ClientToScreen(ref mr);
				modelList.Add(new ScreenModelItem(parent, mr, 0, null, ScreenModelItem.ItemFlags.IsTarget));
				for (int i = 0 ; i < this.AtomList.Count ; ++i)
				{
					int width;
					r = this.AtomList[i].BoundingBox;
					if (i < this.AtomList.Count - 1)
						width = r.Width / 2 + this.AtomList[i+1].BoundingBox.Width / 2;
					else
						width = r.Width;
					mr = new Rectangle(r.X + (width + parent.GridMargin) / 2, r.Y, width, r.Height);
					parent.ClientToScreen(ref mr);
					modelList.Add(new ScreenModelItem(parent, mr, 0, null, ScreenModelItem.ItemFlags.IsTarget));
				}
			}
		}

        /// <summary>
        /// Functions for LayoutAutoCenter and LayoutAutoGrid
        /// </summary>
        private class AtomItemCol
		{
			/// <summary>
			/// Column version of AtomItemRow: MaxHeight sums the heights plus margins, MaxWidth is
			/// the widest atom, and Fill and AddScreenModel work along the vertical axis.
			/// </summary>
			public List<Atom> AtomList;
			public int MaxWidth;
			public int MaxHeight;

			public AtomItemCol()
			{
				AtomList = new List<Atom>();
				MaxWidth = MaxHeight = 0;
			}

			public void Add(Atom atom, int margin)
			{
				Rectangle r = atom.BoundingBox;
				if (r.Width > this.MaxWidth)
					this.MaxWidth = r.Width;
				this.MaxHeight += r.Height;
				if (this.AtomList.Count > 0)
					this.MaxHeight += margin;
				AtomList.Add(atom);
			}

			public void Fill(AtomOpen parent, Atom fillAtom, int maxHeight, int margin)
			{
				if (parent == null || fillAtom == null)
					return;
				Rectangle r = fillAtom.BoundingBox;
				while (this.MaxHeight + r.Height + margin < maxHeight)
				{
					Atom newAtom = (Atom)fillAtom.Clone();
					Debug.Assert(newAtom != null);
					newAtom.ValidateName();
					this.Add(newAtom, margin);
					parent.AddChild(newAtom);
				}
			}

			public void AddScreenModel(AtomOpen parent, List<ScreenModelItem> modelList)
			{
				if (this.AtomList.Count <= 0)
					return;
				Rectangle r = this.AtomList[0].BoundingBox;
				Rectangle mr = new Rectangle(r.X, r.Y - r.Height / 2, r.Width, r.Height);
				parent.ClientToScreen(ref mr);
				modelList.Add(new ScreenModelItem(parent, mr, 0, null, ScreenModelItem.ItemFlags.IsTarget));
				for (int i = 0; i < this.AtomList.Count; ++i)
				{
					int height;
					r = this.AtomList[i].BoundingBox;
					if (i < this.AtomList.Count - 1)
						height = r.Height / 2 + this.AtomList[i + 1].BoundingBox.Height / 2;
					else
						height = r.Height;
					mr = new Rectangle(r.X, r.Y + (height + parent.GridMargin) / 2, r.Width, height);
					parent.ClientToScreen(ref mr);
					modelList.Add(new ScreenModelItem(parent, mr, 0, null, ScreenModelItem.ItemFlags.IsTarget));
				}
			}
        }
        /// <summary>
        /// Returns true if the visibility option resolves to visible based on the value of this.Mode.
        /// </summary>
        /// <returns></returns>
        public bool IsOptionVisible(AtomOptionVisibility option)
        {
            return ((option == AtomOptionVisibility.Always) ||
                    ((option == AtomOptionVisibility.DesignOnly) && (this.Mode == ApplicationMode.Design)));
        }

		/// <summary>
		/// Notifies this atom, then every child, and through their overrides every descendant.
		/// </summary>
		public override void ParentSubClassIdChanged()
		{
			base.ParentSubClassIdChanged();
			for (int i = 0 ; i < _children.Count ; i++)
				_children[i].ParentSubClassIdChanged();
		}

		/// <summary>
		/// Advances every child on the same tic but returns only this atom's own animation status.
		/// </summary>
		public override AnimStatus Update(int curTic)
		{
			AnimStatus status = base.Update(curTic);
			foreach (Atom child in _children)
				child.Update(curTic);

			return status;
		}

        /// <summary>
        /// Contributes scanning items to the screen model. When this atom is the root of a scanning
        /// drag-drop, the targets depend on the target scan type and the layout. Otherwise a single
        /// item for this container is added, with a flag chosen from the drag state, capabilities,
        /// movability and children, or nothing when none applies.
        /// </summary>
        public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
        {
			bool dropping = (this.MainWindowHost != null && this.MainWindowHost.InputType == InputMethodType.Scanning && (flags & ScreenModelFlags.DragTarget) != 0);
            // Root drop path: Disable adds nothing, Scan defers to the base, Fill offers only the
            // whole container, and every other layout publishes its own slot targets. AutoCenter
            // and AutoGrid share the auto-grid model.
            if (isRootAtom && dropping)
            {
				// Only if the AtomOpen is a target
				if (this._targetScanType == AtomTargetScanType.Disable)
					return;

				// if we're inserting onto ourselves, allow us to rearrange even if we need to create slot to do it
				if (this._targetScanType == AtomTargetScanType.Scan)
				{
					base.OnAddToScreenModel(modelList, flags, isRootAtom);
					return;
				}

				if (this._layoutType == AtomLayoutType.FreeForm)
				{
					this.OnAddFreeformScreenModel(modelList, flags);
					return;
				}
				else if (this._layoutType == AtomLayoutType.Fill)
				{
					// disallow dropping on Fill type AtomOpens as we don't allow adding another child to them
					modelList.Add(new ScreenModelItem(this, ScreenModelItem.ItemFlags.IsTarget));
					return;
				}
				else if (this._layoutType == AtomLayoutType.AutoCenter)
				{
					this.OnAddAutoGridScreenModel(modelList, flags);
					return;
				}
				else if (this._layoutType == AtomLayoutType.AutoGrid)
				{
					this.OnAddAutoGridScreenModel(modelList, flags);
					return;
				}
				else if (this._layoutType == AtomLayoutType.AutoCircular)
				{
					this.OnAddAutoCircularScreenModel(modelList, flags);
					return;
				}
				else if (this._layoutType == AtomLayoutType.Grid)
				{
					this.OnAddFixedGridScreenModel(modelList, flags);
					return;
				}
				return;
			}

            // Default/fall through cases
            ScreenModelItem.ItemFlags flg = ScreenModelItem.ItemFlags.None;
            // For a non-root drag target, a non-target container acts as a pass-through group. A
            // Scan container, or an empty auto-arrange ScanAndPosition container, is a direct
            // target.
            if ((flags & ScreenModelFlags.DragTarget) != 0)
            {
                if (isRootAtom)
                    flg = ScreenModelItem.ItemFlags.IsTarget;
                else
                {
                    // Check if the object is even a dragtarget
                    if (!this._isTarget)
                    {
                        // If not, treat it like a pass through group
                        flg = ScreenModelItem.ItemFlags.IsGroup;
                    }
					else if (this._targetScanType == AtomTargetScanType.Scan ||
						(this._targetScanType == AtomTargetScanType.ScanAndPosition && this.IsAutoArrange() == true && this.HasMovableChildren() == false))
					{
						// we need to support entry into empty AtomOpens.
						flg = ScreenModelItem.ItemFlags.IsTarget;
					}
					else
					{
						flg = ScreenModelItem.ItemFlags.IsGroup;
						// A grid needs a free cell to accept a drop; FindEmptyGridLocation always
						// reports one unless the grid is under EmptyOnly. A 1x1 grid is offered as
						// a plain target.
						if (this._layoutType == AtomLayoutType.Grid)
						{
							Point p;
							if (!FindEmptyGridLocation(out p))
							{
								// No room on grid - don't allow target insert to it
								return;
							}
							if (_gridCols == 1 && _gridRows == 1)
							{
								// No-grid AtomOpens act like buttons
								flg = ScreenModelItem.ItemFlags.IsTarget;
							}
						}
					}
                }
            }
            else if (HasCapability(Capability.Selectable))
            {
                // Check if it has actions. If so, consider it a button
                if (CanExecute())
                    flg = ScreenModelItem.ItemFlags.IsSelectable;
				else
					flg = ScreenModelItem.ItemFlags.IsGroup;
            }
            else if (_movableType != MovableObjectType.None)
            {
                flg = ScreenModelItem.ItemFlags.IsSelectable;
            }
            else if (_children.Count > 0)
            {
                flg = ScreenModelItem.ItemFlags.IsGroup;
            }
            else
            {
                return;
            }
            modelList.Add(new ScreenModelItem(this, flg));
        }

        /// <summary>
        /// Allocate screen cells for a freeform atom
        /// </summary>
        private void OnAddFreeformScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags)
        {
            // Splits the client area into drop cells no larger than the configured drop size. A
            // dimension smaller than one cell is split into two halves; otherwise the cell count
            // is rounded up and the space divided evenly. Example: width 250 and size 100 give 3
            // columns of 83 pixels.
            int cellSize = AppMngr.SettingsCache.FreeformDropGridSize;
            Rectangle clientRect = this.ClientRect;
            int cellWidth = 0;
            int cellHeight = 0;
            int rowCount = 2;
            int colCount = 2;
            if (clientRect.Width < cellSize)
            {
                cellWidth = clientRect.Width / 2;
            }
            else
            {
                colCount = clientRect.Width / cellSize;
                if ((colCount * cellSize) < clientRect.Width)
                {
                    colCount++;
                }
                cellWidth = clientRect.Width / colCount;
            }
            if (clientRect.Height < cellSize)
            {
                cellHeight = clientRect.Height / 2;
            }
            else
            {
                rowCount = clientRect.Height / cellSize;
                if ((rowCount * cellSize) < clientRect.Height)
                {
                    rowCount++;
                }
                cellHeight = clientRect.Height / rowCount;
            }
            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < colCount; col++)
                {
                    Rectangle cellRect = new Rectangle(col * cellWidth, row * cellHeight, cellWidth, cellHeight);
                    this.ClientToScreen(ref cellRect);
                    modelList.Add(new ScreenModelItem(this, cellRect, 0, null, ScreenModelItem.ItemFlags.IsTarget));
                }
            }
        }

        private bool HasMovableChildren()
        {
            return this.NumMovableChildren() > 0;
        }

        /// <summary>
        /// Counts the children the auto and grid layouts position: movable and not locked.
        /// </summary>
        private int NumMovableChildren()
        {
            int cnt = 0;
            Atom atom;
            for (int i = 0 ; i < _children.Count ; i++)
            {
                atom = _children[i];
                if (atom.HasCapability(Capability.Movable) && !atom.Locked)
                    ++cnt;
            }
            return cnt;
        }

        /// <summary>
        /// Rebuilds the same row or column grouping the auto layouts use and asks each group for
        /// its gap targets. An empty container, or a drag target with no movable unlocked child, is
        /// offered as one whole target instead.
        /// </summary>
        private void OnAddAutoGridScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags)
        {
            if (_children == null || _children.Count <= 0)
            {
                // No children, we can simply make the whole thing a drop target
                modelList.Add(new ScreenModelItem(this, ScreenModelItem.ItemFlags.IsTarget));
                return;
            }

            Rectangle cr = this.ClientRect;
            bool hasCell = false;
            // Both AutoCenter and AutoGrid arrive here. Grouping follows ArrangeBy, and anything
            // other than Row is treated as Column.
            if (this._arrangeType == AtomArrangeType.Row)
            {
                List<AtomItemRow> itemRowList = new List<AtomItemRow>();
                AtomItemRow row = new AtomItemRow();
                itemRowList.Add(row);
                foreach (Atom atom in _children)
                {
                    if (atom.HasCapability(Capability.Movable) && !atom.Locked)
                    {
                        Rectangle ar = atom.BoundingBox;
                        hasCell = true;
                        if (row.MaxWidth + ar.Width + _gridMargin > cr.Width)
                        {
                            row = new AtomItemRow();
                            itemRowList.Add(row);
                        }
                        row.Add(atom, _gridMargin);
                    }
                }
                foreach (AtomItemRow r in itemRowList)
                {
                    r.AddScreenModel(this, modelList);
                }
            }
            else
            {
                List<AtomItemCol> itemColList = new List<AtomItemCol>();
                AtomItemCol col = new AtomItemCol();
                itemColList.Add(col);
                foreach (Atom atom in _children)
                {
                    if (atom.HasCapability(Capability.Movable) && !atom.Locked)
                    {
                        Rectangle ar = atom.BoundingBox;
                        hasCell = true;
                        if (col.MaxHeight + ar.Height + _gridMargin > cr.Height)
                        {
                            col = new AtomItemCol();
                            itemColList.Add(col);
                        }
                        col.Add(atom, _gridMargin);
                    }
                }
                foreach (AtomItemCol r in itemColList)
                {
                    r.AddScreenModel(this, modelList);
                }
            }
            if (!hasCell && (flags & ScreenModelFlags.DragTarget) != 0)
                modelList.Add(new ScreenModelItem(this, ScreenModelItem.ItemFlags.IsTarget));
        }

        /// <summary>
        /// An empty container is one target, and one with no movable children adds the base item as
        /// a non-root. With several movable children, LayoutAutoCircular reports the in-between
        /// targets. With one, two targets are placed on opposite sides of the circle: left and
        /// right in Column arrangement, top and bottom in Row.
        /// </summary>
        private void OnAddAutoCircularScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags)
        {
            if (_children == null || _children.Count <= 0)
            {
                modelList.Add(new ScreenModelItem(this, ScreenModelItem.ItemFlags.IsTarget));
                return;
            }

            // Centered, calculate how many we can fit
            int moveCount = NumMovableChildren();
            if (moveCount <= 0)
            {
                base.OnAddToScreenModel(modelList, flags, false);
                return;
            }

            if (moveCount > 1)
            {
                this.LayoutAutoCircular(null, modelList);
            }
            else
            {
                Rectangle cr = this.ClientRect;
                int halfW = cr.Width / 2;
                int halfH = cr.Height / 2;
                Atom atom = _children[0];
                Rectangle ar = atom.BoundingBox;
                int childW = atom.BoundingBox.Width / 2;
                int childH = atom.BoundingBox.Height / 2;
                // Example: a 200x200 client and a 40x20 child give radius min(100-20, 100-10) =
                // 80. In Row arrangement the two targets sit at (80, 10) and (80, 170).
                int radius = Math.Min(halfW - childW, halfH - childH);
                int xLeft = 0, xRight = 0, yTop = 0, yBottom = 0;
                if (_arrangeType == AtomArrangeType.Column)
                {
                    xLeft = -(radius + childW);
                    xRight = radius - childW;
                    yTop = yBottom = -childH;
                }
                else
                {
                    xLeft = xRight = -childW;
                    yTop = -(radius + childH);
                    yBottom = radius - childH;
                }
                Rectangle r = new Rectangle(halfW + xLeft, halfH + yTop, ar.Width, ar.Height);
                this.ClientToScreen(ref r);
                modelList.Add(new ScreenModelItem(this, r, 0, null, ScreenModelItem.ItemFlags.IsTarget));
                r = new Rectangle(halfW + xRight, halfH + yBottom, ar.Width, ar.Height);
                this.ClientToScreen(ref r);
                modelList.Add(new ScreenModelItem(this, r, 0, null, ScreenModelItem.ItemFlags.IsTarget));
            }
        }

        /// <summary>
        /// A grid of one row and one column is a single target. Otherwise each cell becomes a
        /// screen-space target, except occupied cells when GridInsert is EmptyOnly.
        /// </summary>
        private void OnAddFixedGridScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags)
        {
            if (_gridRows <= 1 && _gridCols <= 1)
            {
                modelList.Add(new ScreenModelItem(this, ScreenModelItem.ItemFlags.IsTarget));
                return;
            }

            Rectangle r;
            for (int i = 0; i < _gridRows; i++)
            {
                for (int j = 0; j < _gridCols; j++)
                {
                    if (GetFixedGridChild(i, j) != null && _gridInsertType == AtomGridInsertType.EmptyOnly)
                        continue;
                    r = GetGridRect(j, i);
                    ClientToScreen(ref r);
                    modelList.Add(new ScreenModelItem(this, r, i + _gridCols + j, null, ScreenModelItem.ItemFlags.IsTarget));
                }
            }
        }
	}
}
