/*
 * Hosts a tree of project records (activities, folders and pages) with a small hover toolbar that
 * the tree view draws inside itself. ProjectTree gets its nested ProjectTreeView from an
 * overridable factory, hosts it, and builds a root node from the owner and manager. Its public
 * methods add, find or rebuild nodes by record. The tree view paints its Toolbar after the base
 * draw. Mouse events inside the toolbar's box are shifted to toolbar-local coordinates and sent to
 * it; other events go to the base tree. Toolbar buttons and keys act on the hovered or selected
 * MpsRecordTreeNode by calling OnTask with a ProjectTask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.AppManager;
using ProjectSys;
using PelteMex.WinControls;
using PelteMex.Core;

namespace PelteMex.CoreDialogs
{
	#region Topic Tab Control

	/// <summary>
	/// Wraps a ProjectTreeView as its hosted control and keeps the root node, icon mask and display
	/// flags that the record nodes are built with.
	/// </summary>
	public class ProjectTree : ControlHost
	{
		#region ProjectTreeView
		/// <summary>
		/// Tree view that also implements IControlHost so its own Toolbar can use it as a host;
		/// most host members forward to _controlHost, while the scroll members do nothing.
		/// </summary>
		public class ProjectTreeView : DvTreeView, IControlHost
		{
            public ProjectTreeView(ControlHost controlHost) : base(controlHost)   
			{
                _owner = controlHost;

                // Each button gets smallSz for its first pair of size arguments and smallImgSz for
                // its second pair.
                int smallSz = 20;
                int smallImgSz = 16;

				// Toolbar items
				_toolbar = new Toolbar(this);
				// The toolbar starts hidden; OnNodeEnter shows it when a node is hovered.
				_toolbar.Visible = false;

                // Button order matters: OnNodeEnter toggles items 1, 3 and 4 by index (Open Page,
                // Print Page, Print Activity), so inserting or reordering buttons changes which
                // ones hide; TbBtn lists the same order.
                CustomToolbarButton btn = new CustomToolbarButton(null, DvToolbarButtonType.DropDown, "Tools", Resources.ToolsIcon, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbToolsClick;
				_toolbar.Add(btn);

                btn = new CustomToolbarButton(null, "Open Page", Resources.openHS, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbOpenPageClick;
				_toolbar.Add(btn);

                btn = new CustomToolbarButton(null, DvToolbarButtonType.DropDown, "New Page/Activity", Resources.NewDocumentHS, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbNewClick;
				_toolbar.Add(btn);

                btn = new CustomToolbarButton(null, "Print Page", Resources.PrintHS, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbPrintPageClick;
				_toolbar.Add(btn);

                btn = new CustomToolbarButton(null, DvToolbarButtonType.DropDown, "Print Activity", Resources.PrintHS, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbPrintActivityClick;
				_toolbar.Add(btn);

                btn = new CustomToolbarButton(null, "Edit Macros", Resources.Macro16, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbEditMacrosClick;
				_toolbar.Add(btn);

                btn = new CustomToolbarButton(null, "Edit Shared Variables", Resources.variable, smallSz, smallSz, smallImgSz, smallImgSz, null);
                btn.ToolTipOnRight = true;
                btn.Click += TbEditVariablesClick;
				_toolbar.Add(btn);
			}

			#region Properties/Fields

			private ControlHost _owner;

			private Toolbar _toolbar;
			/// <summary>
			/// Set while the last mouse move was inside the toolbar, so OnMouseEnter and
			/// OnMouseLeave reach the toolbar only once per crossing.
			/// </summary>
			private bool _mouseInToolbar;

			/// <summary>
			/// When true, losing focus keeps the current selection (see OnFocus).
			/// </summary>
			private bool _holdSelection;

			private bool _alwaysShowSelection;

			/// <summary>
			/// Node that was hovered when a dropdown menu was opened; the menu item handlers act on
			/// it, because the hover node can change while the menu is open.
			/// </summary>
			private MpsRecordTreeNode _menuNode;

            public bool ShowToolbar
            {
                get { return this._showToolbar; }
                set { this._showToolbar = value; }
            }
            /// <summary>
            /// Defaults to true; when false, OnNodeEnter returns before showing the toolbar.
            /// </summary>
            private bool _showToolbar = true;

	        #endregion

			public bool HoldSelection
			{
				get { return _holdSelection; }
				set { _holdSelection = value; }
			}

			#region Toolbar Event Handling

			private enum TbBtn { Tools, OpenPage, NewPage, PrintPage, PrintActivity, EditMacros, EditVariables }

			/// <summary>
			/// The Tools button shows the hovered node's own context menu instead of building one
			/// here.
			/// </summary>
			void TbToolsClick(object sender, EventArgs e)
			{
				MpsRecordTreeNode node = HoverNode as MpsRecordTreeNode;
				if (node != null)
					node.ShowContextMenu();
			}

			void TbOpenPageClick(object sender, EventArgs e)
			{
				MpsRecordTreeNode node = HoverNode as MpsRecordTreeNode;
				if (node != null)
					node.OnTask(ProjectTask.OpenPage);
			}

			/// <summary>
			/// Stores the hover node in _menuNode before the menu opens, so the three item handlers
			/// below use that node.
			/// </summary>
			void TbNewClick(object sender, EventArgs e)
			{
				_menuNode = HoverNode as MpsRecordTreeNode;

                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Items.Add("Page...", null, TbNewPageClick);
                menu.Items.Add("Page from Template...", null, TbNewPageFromTemplateClick);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add("Activity...", null, TbNewActivityClick);
                ShowContextMenu(menu);
			}

			void TbNewPageClick(object sender, EventArgs e)
			{
				if (_menuNode != null)
					_menuNode.OnTask(ProjectTask.NewBlankPage);
			}

			void TbNewPageFromTemplateClick(object sender, EventArgs e)
			{
				if (_menuNode != null)
					_menuNode.OnTask(ProjectTask.NewPageFromTemplate);
			}

			/// <summary>
			/// "Activity..." maps to NewBlankProject, since activities are handled as project
			/// records.
			/// </summary>
			void TbNewActivityClick(object sender, EventArgs e)
			{
				if (_menuNode != null)
					_menuNode.OnTask(ProjectTask.NewBlankProject);
			}

			void TbNewActivityFromTemplateClick(object sender, EventArgs e)
			{
				if (_menuNode != null)
					_menuNode.OnTask(ProjectTask.NewProjectFromTemplate);
			}

			void TbPrintPageClick(object sender, EventArgs e)
			{
				MpsRecordTreeNode node = HoverNode as MpsRecordTreeNode;
				if (node != null)
					node.OnTask(ProjectTask.Print);
			}

			/// <summary>
			/// Stores the hover node in _menuNode for the two print items, in the same way as
			/// TbNewClick.
			/// </summary>
			void TbPrintActivityClick(object sender, EventArgs e)
			{
				_menuNode = HoverNode as MpsRecordTreeNode;
                ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add("Print Activity...", null, TbPrintProjectClick);
				menu.Items.Add("Print All Activities...", null, TbPrintProjectAllClick); 
                ShowContextMenu(menu);
			}

			void TbPrintProjectClick(object sender, EventArgs e)
			{
				if (_menuNode != null)
					_menuNode.OnTask(ProjectTask.Print);
			}

			void TbPrintProjectAllClick(object sender, EventArgs e)
			{
				if (_menuNode != null)
					_menuNode.OnTask(ProjectTask.PrintAll);
			}

            /// <summary>
            /// Empty menus are not shown. BeginUpdate runs before showing and menu_Closed runs
            /// EndUpdate, so the pair matches only when the menu is actually shown; the menu opens
            /// at the screen mouse position.
            /// </summary>
            public void ShowContextMenu(ContextMenuStrip menu)
            {
                if (menu.Items.Count > 0)
                {
                    BeginUpdate();

                    menu.Closed += new ToolStripDropDownClosedEventHandler(menu_Closed);
                    menu.Show(Control.MousePosition);
                }
            }

            private void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
            {
                EndUpdate();
            }
            
			void TbEditMacrosClick(object sender, EventArgs e)
			{
				MpsRecordTreeNode node = HoverNode as MpsRecordTreeNode;
				if (node != null)
					node.OnTask(ProjectTask.EditMacros);
			}

			void TbEditVariablesClick(object sender, EventArgs e)
			{
				MpsRecordTreeNode node = HoverNode as MpsRecordTreeNode;
				if (node != null)
					node.OnTask(ProjectTask.EditVariables);
			}
			#endregion

			#region DvTreeView Event Handling

			/// <summary>
			/// On losing focus without HoldSelection, the selection is cleared before the base
			/// handles the focus change.
			/// </summary>
			public override bool OnFocus(bool bFocus)
			{
				if (!bFocus && !_holdSelection)
					SelectItem(null);
				
				return base.OnFocus(bFocus);
			}

            /// <summary>
            /// Places the toolbar at the right edge of the client area, with its bottom 4 px below
            /// the node's bottom. Example: itemY 40, node height 20 and toolbar height 28 give Y =
            /// 40 + 20 - 24 = 36 and bottom 64, against a node bottom of 60.
            /// </summary>
            protected override void OnNodeEnter(DvTreeNode node, int itemX, int itemY)
            {
                if (!_showToolbar)
                    return;

                bool isProject = node is MpsProjectTreeNode;
                _toolbar[1].Visible = !isProject; // if project hide open page
                _toolbar[3].Visible = !isProject; // if project hide print
                _toolbar[4].Visible = isProject;   // if project show print project menu

                // constrain toolbar to node's rect
                Rectangle rect = new Rectangle(_clientRect.Right - _toolbar.BoundingBox.Width,
                        itemY + node.Height - (_toolbar.BoundingBox.Height - 4),
                        _toolbar.BoundingBox.Width, _toolbar.BoundingBox.Height);
                // Keeps the toolbar inside the view: with a view bottom of 300 and a toolbar
                // bottom of 310, Y becomes 300 - 28 = 272.
                if (rect.Bottom > BoundingBox.Bottom)
                    rect.Y = BoundingBox.Bottom - rect.Height;
                _toolbar.BoundingBox = rect;

                this._toolbar.Visible = true;
            }

			/// <summary>
			/// Hides the toolbar whenever the hovered node changes or the mouse leaves a node; the
			/// next OnNodeEnter shows it again.
			/// </summary>
			protected override void OnNodeLeave(DvTreeNode node)
			{
				_toolbar.Visible = false;
			}

			#endregion

			#region IControlHost (to pass-through to _controlHost)

			/// <summary>
			/// Explicit implementation, so AllowDrop through IControlHost reads and writes the base
			/// tree's own value.
			/// </summary>
			bool IControlHost.AllowDrop
			{
				get { return base.AllowDrop; }
				set { base.AllowDrop = value; }
			}

			//
			// IControlHost implementation
			//
			public Control WinControl 
			{ 
				get { return _controlHost.WinControl; } 
			}

			/// <summary>
			/// The toolbar host reports that it cannot scroll and ignores all scroll settings.
			/// </summary>
			public bool CanScroll(ScrollDirection dir) { return false; }
			public void SetHScroll(int nVal, int nMin, int nMax, int nIncrement, int nPageSize) { }
			public void SetVScroll(int nVal, int nMin, int nMax, int nIncrement, int nPageSize) { }
			public void EnableScroll(bool horizontal, bool vertival) { } 
			public void IsScrollEnabled(out bool horizontal, out bool vertival) { horizontal = vertival = false; }
			/// <summary>
			/// Through IControlHost, a full invalidate repaints this tree via the base, while
			/// Invalidate(Rectangle) goes to the outer host.
			/// </summary>
			void IControlHost.Invalidate()
			{
				base.Invalidate();
			}
			public void Invalidate(Rectangle rect)
			{
				_controlHost.Invalidate(rect);
			}
			public System.Drawing.Graphics CreateGraphics()
			{
				return _controlHost.CreateGraphics();
			}

			public Control.ControlCollection Controls
			{
				get { return _controlHost.Controls; }
			}

			/// <summary>
			/// Reads the _boundingBox field but writes through the BoundingBox property, so any
			/// logic in that setter still runs.
			/// </summary>
			public Rectangle Bounds
			{
				get { return this._boundingBox; }
				set { this.BoundingBox = value; }
			}

			public bool Focus()
			{
				return _controlHost.Focus();
			}

			public bool Focused
			{
				get { return _controlHost.Focused; }
			}

			public bool Capture
			{
				get { return _controlHost.Capture; }
				set { _controlHost.Capture = value; }
			}

			public Point PointToClient(Point p)
			{
				return _controlHost.PointToClient(p);
			}

			public Point PointToScreen(Point p)
			{
				return _controlHost.PointToScreen(p);
			}

			public IAsyncResult BeginInvoke(Delegate method)
			{
				return _controlHost.BeginInvoke(method);
			}

			public Cursor Cursor
			{
				get { return _controlHost.Cursor; }
				set { _controlHost.Cursor = value; }
			}

			public Size ScrollSize
			{
				get { return _controlHost.ScrollSize; }
				set { _controlHost.ScrollSize = value; }
			}

			#endregion

			#region Toolbar Mouse Routing

			// Mouse Messages from Form

			private bool InToolbar(int x, int y)
			{
				return _toolbar.BoundingBox.Contains(x, y);
			}
			/// <summary>
			/// Hit test used for routing: the box is extended 10 px downward and counts only while
			/// the toolbar is visible. Example: a box at Y 36 with height 28 accepts Y values from
			/// 36 up to 73.
			/// </summary>
			private bool InToolbar(Point p)
			{
				Rectangle r = _toolbar.BoundingBox;
				r.Height += 10;	// extend for ease in clicking
				return _toolbar.Visible && r.Contains(p);
			}

			private MouseEventArgs ToolbarMouseArgs(MouseEventArgs e)
			{
				// Converts to toolbar-local coordinates: with the toolbar at X 120, a click at X
				// 150 reaches it as X 30.
				return new MouseEventArgs(e.Button, e.Clicks, e.X - _toolbar.BoundingBox.X, e.Y - _toolbar.BoundingBox.Y, e.Delta);
			}

			/// <summary>
			/// The toolbar is drawn after the nodes so that it stays on top of them.
			/// </summary>
			protected override void DoDraw(Graphics g)
			{
				base.DoDraw(g);

				if (_toolbar.Visible)
					_toolbar.OnDraw(g, 1);
			}
	  
			/// <summary>
			/// Presses inside the toolbar go only to the toolbar, so the tree does not select the
			/// node under it.
			/// </summary>
			public override void OnMouseDown(MouseEventArgs e)
			{
				if (InToolbar(e.Location))
					_toolbar.OnMouseDown(ToolbarMouseArgs(e));
				else
					base.OnMouseDown(e);
			}

			/// <summary>
			/// Builds enter and leave events for the toolbar from plain moves; the base tree sees
			/// only moves outside the toolbar.
			/// </summary>
			public override void OnMouseMove(MouseEventArgs e)
			{
				if (InToolbar(e.Location))
				{
					MouseEventArgs args = ToolbarMouseArgs(e);
					if (!_mouseInToolbar)
					{
						_mouseInToolbar = true;
						_toolbar.OnMouseEnter(args);
					}
					_toolbar.OnMouseMove(args);
				}
				else
				{
					if (_mouseInToolbar)
					{
						_mouseInToolbar = false;
						_toolbar.OnMouseLeave();
					}

					base.OnMouseMove(e);
				}

			}

			/// <summary>
			/// Delete, Ctrl+C and Ctrl+V act on the selected node. Modifiers must be exactly
			/// Control, so Ctrl+Shift+C does not copy. The base still receives every key
			/// afterwards.
			/// </summary>
			public override void OnKeyDown(KeyEventArgs e)
			{
				MpsRecordTreeNode node = Selected as MpsRecordTreeNode;
				if (node != null)
				{
					if (e.KeyCode == Keys.Delete) node.OnTask(ProjectTask.Delete);
					else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C) node.OnTask(ProjectTask.Copy);
					else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V) node.OnTask(ProjectTask.Paste);
				}
				base.OnKeyDown(e);
			}

			public override void OnMouseUp(MouseEventArgs e)
			{
				if (InToolbar(e.Location))
					_toolbar.OnMouseUp(ToolbarMouseArgs(e));
				else
					base.OnMouseUp(e);
			}

			public override void OnMouseDoubleClick(MouseEventArgs e)
			{
				if (InToolbar(e.Location))
					_toolbar.OnMouseDoubleClick(ToolbarMouseArgs(e));
				else
					base.OnMouseDoubleClick(e);
			}

			/// <summary>
			/// Leaving the whole view also ends the toolbar's hover state if the pointer went out
			/// through the toolbar.
			/// </summary>
			public override void OnMouseLeave()
			{
				if (_mouseInToolbar)
				{
					_mouseInToolbar = false;
					_toolbar.OnMouseLeave();
				}

				base.OnMouseLeave();
			}

			/// <summary>
			/// Hides the toolbar on wheel scrolling, because its position was computed from the
			/// hovered node's row, which scrolling moves.
			/// </summary>
			public override void OnMouseWheel(MouseEventArgs e)
			{
				_toolbar.Visible = false;
				base.OnMouseWheel(e);
			}

			#endregion

			#region Nested Classes

            public bool AlwaysShowSelection
            {
                get { return this._alwaysShowSelection; }
                set { this._alwaysShowSelection = value; }
            }

			#region Inner Classes (Toolbar)

			/// <summary>
			/// Keeps its own Visible flag, which the view checks when drawing and hit testing. It
			/// uses a transparent background with 2 px padding and creates a MainGroup as its main
			/// group.
			/// </summary>
			private class Toolbar : DvToolbar
			{
				bool _visible;
				public bool Visible
				{
					get { return _visible; }
					set { _visible = value; }
				}

				public Toolbar(IControlHost ctlHost)
					: base(ctlHost)
				{
					BackColor = Color.Transparent;
					Padding = new Padding(2);
				}

				protected override DvToolbarGroup CreateMainGroup(DvToolbar owner)
				{
					return new MainGroup(this);
				}
			}

			/// <summary>
			/// Main button group that draws a rounded, outlined background and reports its measured
			/// size back to the owning toolbar.
			/// </summary>
			public class MainGroup : DvToolbarGroup
			{
				private DvToolbar _owner;

				public MainGroup(DvToolbar owner)
				{
					_owner = owner;
					_padding = new Padding(5);
				}

				public override void Draw(Graphics g, Rectangle rect)
				{
					System.Drawing.Drawing2D.GraphicsPath gp = PelteMex.WinControls.WinControl.RoundRect(rect, 5, 1);

					// While the group is hot it uses the highlight gradient; otherwise it uses the
					// normal control gradient.
					Brush brush = _hotState ? AtlasControls.ControlGradientHighlightBrush(rect) : AtlasControls.ControlGradientBrush(rect);
					g.FillPath(brush, gp);
					
					// Antialiasing is switched on after the fill, so only the outline is smoothed.
					// The setting stays on g for base.Draw and any later drawing.
					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					g.DrawPath(SystemPens.ControlDark, gp);

					base.Draw(g, rect);
				}

				public override DvToolbar GetToolbar() { return _owner; }

				protected override void Invalidate() 
				{
					// Invalidates the whole host, which for this toolbar is the ProjectTreeView.
					_owner.ControlHost.Invalidate();
				}
				protected override void UpdateParentLayout()
				{
					// Keeps the toolbar's position but takes the group's measured width and
					// height; OnNodeEnter uses that size to place the toolbar.
					_owner.BoundingBox = new Rectangle(_owner.BoundingBox.X, _owner.BoundingBox.Y, _width, _height);
				}
			}

			#endregion

			#endregion
		}
		#endregion

		#region ItemIcons enum
		/// <summary>
		/// Bit flags that are combined in IconMask; All (0xFFFF) sets the three defined bits and
		/// more.
		/// </summary>
		[Flags]
		public enum ItemIcons
		{
			None = 0,
			Macro = 1 << 0,
			AnyVariable = 1 << 1,
			SetupVariable = 1 << 2,
			All = 0xFFFF
		}
		#endregion

		protected ProjectTreeView _tree;

		private IProjectAtlas _owner;
		private MpsManager _projectMngr;
		private MpsRootTreeNode _projectRootTreeNode;

		/// <summary>
		/// Defaults to All, so HasIcon returns true for every flag until icons are removed.
		/// </summary>
		private ItemIcons _iconMask = ItemIcons.All;
		private bool _setupOnly = false;
        /// <summary>
        /// Starts at -1; within this class it is only read and written through InternalCopyRecId.
        /// </summary>
        private int _copyPageId = -1;

		/// <summary>
		/// Display name for subproject (if different from record name). This is set from the project file, just prior to importing it
		/// at runtime. Used when there is no loaded subproject, to give the tree a nodename.
		/// </summary>
		public string ProjectDisplayName{get;set;}
		
		public DvTreeView Tree
		{
			get { return _tree; }
		}

		/// <summary>
		/// Only the public constructor calls _create; this one leaves the tree, owner and root node
		/// unset.
		/// </summary>
		private ProjectTree() : base() {}
		public ProjectTree(IProjectAtlas owner, MpsManager projectMngr)
		{
			// FactoryTreeControl is virtual and runs inside the constructor, so an override runs
			// before a derived constructor's body.
			_create(owner, projectMngr, FactoryTreeControl());
		}

		protected virtual ProjectTreeView FactoryTreeControl()
		{
			return new ProjectTreeView(this);
		}

		/// <summary>
		/// Hosts the view before building the root node, but does not add the root node to the
		/// tree; BuildBackwards and UpdateProjectNode add it on demand.
		/// </summary>
		private void _create(IProjectAtlas owner, MpsManager projectMngr, ProjectTreeView projTree)
		{
			_tree = projTree;
			_tree.Padding = new Padding(0); // Don't offset tree from outer borders

			SetHostedControl(_tree);
			
			_owner = owner;
			_projectMngr = projectMngr;
            _projectRootTreeNode = new MpsRootTreeNode(_owner, _projectMngr, this);
		}

		public ItemIcons IconMask
		{
			get { return _iconMask; }
			set { _iconMask = value; }
		}

		public bool SetupOnly
		{
			get { return _setupOnly; }
			set { _setupOnly = value; }
		}

		public bool ShowToolbar
		{
			get { return _tree.ShowToolbar; }
			set { _tree.ShowToolbar = value; }
		}

		public bool HoldSelection
		{
			get { return _tree.HoldSelection; }
			set { _tree.HoldSelection = value; }
		}

		public bool AlwaysShowSelection
		{
			get { return _tree.AlwaysShowSelection; }
			set { _tree.AlwaysShowSelection = value; }
		}

		public MpsRootTreeNode ProjectRootTreeNode
		{
			get { return _projectRootTreeNode; }
		}

		public MpsManager ProjectMngr
		{
			get { return _projectMngr; }
		}

        /// <summary>
        /// Designer will sometimes need to turn off default behavior of menus if
        /// it intends on implementing its own.
        /// </summary>
        public bool DisableMenus { get; set; }

        /// <summary>
        /// Designers will want to turn off double-click to do something special.
        /// </summary>
        public bool DisableDoubleClick { get; set; }
        
        /// <summary>
		/// This is used internally to keep track of copied pages that don't have a page file yet.
		/// </summary>
        public int InternalCopyRecId
        {
            get { return _copyPageId; }
            set { _copyPageId = value; }
        }

		/// <summary>
		/// Given a record, rebuilds the tree with the path of folders from the project root
		/// down to that record and expands it.
		/// </summary>
		/// <param name="fromRecord"></param>
		public void BuildBackwards(DataManager.DataRecord fromRecord)
		{
			// make sure project root node is in the tree
			if (_projectRootTreeNode.Parent == null)
				Tree.Children.Add(_projectRootTreeNode);

			// project root present in tree

			// clear all of project root's children
			_projectRootTreeNode.Children.Clear();

			// get the number of parent folders of pageId
			List<DataManager.DataFolder> parents = new List<DataManager.DataFolder>();
			// Walks the FirstParent chain upward: for a record in C, inside B, inside root A, this
			// collects C, B, A, and the reverse below gives A, B, C.
			for (DataManager.DataFolder f = fromRecord.FirstParent; f != null; f = f.FirstParent)
				parents.Add(f);
			// list is in reverse order
			parents.Reverse();

			// add parents of pageId to the project file
			// continue on until the root record is found
			MpsRecordTreeNode prevNode = null;
			// Folders above the root record are skipped, because prevNode stays null until the
			// root is met; if the root is not in the chain, nothing is added.
			foreach (DataManager.DataFolder folder in parents)
			{
				// found root
				if (folder == _projectRootTreeNode.Record)
				{
					// Nodes below are attached under the existing root node, whose children were
					// just cleared.
					prevNode = _projectRootTreeNode;
					continue;
				}
				
				// add folders between root record and pageId
				// in sequential order
				if (prevNode != null)
				{
					// Factory may return null; such a folder is skipped, and later folders attach
					// to the last node that was added.
					MpsRecordTreeNode node = MpsRecordTreeNode.Factory(_owner, folder, this);
					if (node != null)
					{
						prevNode.Children.Add(node);
						prevNode = node;
					}
				}
			}

			// add pageId to tree
			if (prevNode != null)
				prevNode.Children.Add(MpsRecordTreeNode.Factory(_owner, fromRecord, this));
			
			// Expands everything so that the record's whole path is visible.
			_tree.ExpandAll();
			_tree.Invalidate();
		}

		/// <summary>
		/// Keeps project item text updated when activity file fineName is changed.
		/// </summary>
		public void UpdateProjectNode()
		{
			// make sure project root node is in the tree
			if (_projectRootTreeNode.Parent == null)
				Tree.Children.Add(_projectRootTreeNode);

			// The root node must already be in the tree before it refreshes from the project file
			// and becomes selected.
			_projectRootTreeNode.ProjectFileChanged();

            _projectRootTreeNode.Selected = true;
		}

		/// <summary>
		/// Update a page's attributes. 
		/// </summary>
		/// <param name="pageID"></param>
		public void UpdatePage(int pageID)
		{
			MpsPageTreeNode node = FindPageNode(pageID);
			if (node == null) return;

			node.Update();
		}

		/// <summary>
		/// Add a new page to the project file. 
		/// </summary>
		/// <param name="page"></param>
		public MpsPageTreeNode AddPageToProject(PelteMex.Atom.Page page, int projectID)
		{
			// A negative id selects the root project. Otherwise a record that is not an MpsProject
			// gives null, and the overload below then uses the root node.
			MpsProject project = projectID < 0 ? _projectMngr.RootProject : _projectMngr.GetRecord(projectID) as MpsProject;
			return AddPageToProject(page, project);
		}

		public MpsPageTreeNode AddPageToProject(PelteMex.Atom.Page page, MpsProject project)
		{
			if (page == null) return null;
			
			MpsRecordTreeNode parentFolderNode;
			
			if (project == null)
				parentFolderNode = _projectRootTreeNode;
			else
				parentFolderNode = FindProjectNode(project.RecordID);

			if (parentFolderNode == null) return null;

			// a page saved over another of its name (Save Page As, overwrite) takes the place of the
			// record that Page.AddPage took out of the folder
			List<MpsRecordTreeNode> removed = new List<MpsRecordTreeNode>();
			// Removes page nodes whose record no longer lists this folder as a parent. They are
			// collected first and removed in a second loop, so Children is not changed while it is
			// being enumerated.
			foreach (MpsRecordTreeNode node in parentFolderNode.Children)
				if (node is MpsPageTreeNode && !node.Record.ParentFolders.Contains((DataManager.DataFolder)parentFolderNode.Record))
					removed.Add(node);
			foreach (MpsRecordTreeNode node in removed)
				node.Remove();

			// The returned node is cast to MpsPageTreeNode for the caller.
			MpsRecordTreeNode treeNode = parentFolderNode.AddPageNode(page, null);
		
			return (MpsPageTreeNode)treeNode;
		}

		public MpsProjectTreeNode AddSubProject(MpsProject parentProject, MpsProject subproject)
		{
			// Both projects are required; a null for either returns null before any node is made.
			if (parentProject == null || subproject == null) return null;

			MpsRecordTreeNode parentFolderNode;

			if (parentProject == null)
				parentFolderNode = _projectRootTreeNode;
			else
				parentFolderNode = FindProjectNode(parentProject.RecordID);

			if (parentFolderNode == null) return null;
			
			// Add new project node to tree under parent project 
			MpsProjectTreeNode treeNode = new MpsProjectTreeNode(_owner, subproject, this);
			// The node is attached before BuildTree fills its children; EnsureVisible then brings
			// it into view.
			parentFolderNode.Children.Add(treeNode);
			treeNode.BuildTree(subproject);
			treeNode.EnsureVisible();
			Invalidate();

			return treeNode;
		}

		
        public MpsProjectTreeNode FindProjectNode(int projectID)
		{
			return FindRecordNode(projectID) as MpsProjectTreeNode;
		}

		public MpsPageTreeNode FindPageNode(int pageID)
		{
			return FindRecordNode(pageID) as MpsPageTreeNode;
		}

        /// <summary>
        /// True only when every bit of icon is in the mask. Example: mask Macro|AnyVariable (3) and
        /// icon Macro|SetupVariable (5) give 3 &amp; 5 = 1, not 5, so false. None is always true.
        /// </summary>
        public bool HasIcon(ItemIcons icon)
        {
            if ((_iconMask & icon) != icon) return false;
            return true;
        }

        public void AddIcon(ItemIcons icon)
        {
            _iconMask |= icon;
        }

        public void RemoveIcon(ItemIcons icon)
        {
            _iconMask &= ~icon;
        }

		#region Internal

		private MpsRecordTreeNode FindRecordNode(int recordID)
		{
			// Matches on Record.RecordID. FindProjectNode and FindPageNode cast the match, so a
			// page id passed to FindProjectNode gives null.
			return Tree.FindNode(delegate(DvTreeNode node) {
																MpsRecordTreeNode treeNode = node as MpsRecordTreeNode;
																return treeNode != null && treeNode.Record.RecordID == recordID;
																}, true) as MpsRecordTreeNode;
		}

		#endregion

		/// <summary>
		/// Returns false without calling the base, so this host claims no command keys, and keys
		/// continue to normal processing such as the tree's OnKeyDown.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			return false;
		}
	}
    
    
	#endregion

}
