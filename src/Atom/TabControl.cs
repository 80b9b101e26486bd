/*
 * Implements a tab control whose child Tab atoms act as pages, and only one page is shown at a
 * time. The Visible flag on each Tab is the selection marker: GetActiveTab returns the first
 * visible Tab child, and SetActiveTab hides the old page before showing the new one. TabCollection
 * wraps the control's Children list for adding, inserting and removing pages. CalcRects lays out
 * the header strip from theme metrics, and drawing, hit-testing and scanning all read those
 * rectangles. Many layout, grid and text properties are passed through to the active tab, so the
 * control edits whichever page is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using PelteMex.WinControls;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;

namespace PelteMex.Atom
{
	#region TabControl Class

	/// <summary>
	/// The active page is the first child Tab whose Visible is true. Every path that changes pages
	/// keeps at most one Tab visible, so that lookup stays unambiguous.
	/// </summary>
	public class TabControl : AtomOpen
	{
		/// <summary>
		/// Clamping bounds used by the TabWidth and TabHeight setters. A tab height of 0 is allowed
		/// and hides the header strip entirely (see DrawTabs).
		/// </summary>
		private const int MAX_TAB_WIDTH = 1000;
		private const int MIN_TAB_WIDTH = 1;
		private const int MAX_TAB_HEIGHT = 150;
		private const int MIN_TAB_HEIGHT = 0;

		/// <summary>
		/// Written as the version attribute by Save.
		/// </summary>
		private readonly string _currentVersion = "1.0";

		private int _tabHeight = 35;
		private int _tabWidth = 150;
		/// <summary>
		/// Persisted as the spanTabs element. CalcRects reads it when the width is below the
		/// minimum.
		/// </summary>
		private bool _tabSpan = false;

		/// <summary>
		/// Raised by SetActiveTab. TabUnselected fires for the outgoing page before it is hidden,
		/// and TabSelected fires for the incoming page before it is shown.
		/// </summary>
		public delegate void TabControlEventHandler(object sender, Tab tab);

		public event TabControlEventHandler TabSelected;
		public event TabControlEventHandler TabUnselected;

		/// <summary>
		/// A thin view over the owner's Children list. Count and indexes include every child, not
		/// just Tab instances, and GetTab returns null for a child that is not a Tab.
		/// </summary>
		public class TabCollection
		{
			private TabControl _owner;
			public int Count
			{
				get { return _owner.Children.Count; }
			}

			public TabCollection(TabControl owner)
			{
				_owner = owner;
			}

			/// <summary>
			/// Appends at the end by inserting at the current child count.
			/// </summary>
			public void Add(Tab tab)
			{
				Insert(tab, _owner.Children.Count);
			}

			public void Add(string text)
			{
				// Builds a new page with the given label text, then uses the same path as
				// Add(Tab).
				Tab tab = new Tab(_owner.MainWindow);
				tab.SmartSymbol.Text = text;
				Add(tab);
			}

			public void Insert(Tab tab, int nIdx)
			{
				// A tab that arrives visible takes the selection. The first tab added to an empty
				// control takes it too, so the control always gains an active page.
				bool makeActive = tab.Visible || (_owner.GetActiveTab() == null);
				// The tab is hidden before it joins Children. GetActiveTab returns the first
				// visible tab, so a visible newcomer inserted ahead of the current page would be
				// taken as active. The old page would then never be hidden, leaving two visible
				// pages.
				tab.Visible = false;
				_owner.AddChild(tab, nIdx);
				if (makeActive)
				{
					// SetActiveTab hides the current page, shows this one, recalculates and
					// repaints.
					_owner.SetActiveTab(tab);
				}
				else
				{
					// The page stays hidden, but the header strip gains a tab, so positions are
					// recomputed and the control is repainted.
					_owner.CalcRects();
					_owner.Invalidate();
				}
			}

			public void Insert(int nIdx, string text)
			{
				Tab tab = new Tab(_owner.MainWindow);
				tab.SmartSymbol.Text = text;
				Insert(tab, nIdx);
			}

			public void Remove(Tab tab)
			{
				// The last remaining page can never be removed, so the control keeps at least one
				// tab once it has one.
				if (_owner.Children.Count <= 1)
				{
					return;
				}
				if (tab == null)
					return;

				// The tab is detached from the control before it is disposed, so the recalculation
				// below no longer sees it.
				tab.Parent = null;
				tab.Dispose();

				_owner.CalcRects();
				// After any removal the first tab is selected, even if the removed tab was not the
				// active one.
				_owner.SetActiveTab(0);
				_owner.Invalidate();
			}

			public void RemoveAt(int index)
			{
				Tab tab = _owner.GetTab(index);
				if (tab != null)
				{
					// Remove detaches and disposes the tab. When only one tab remains, Remove
					// returns early and the tab is kept.
					Remove(tab);
				}
			}

			public bool Contains(Tab tab)
			{
				return _owner.Children.Contains(tab);
			}

			public int IndexOf(Tab tab)
			{
				return _owner.Children.IndexOf(tab);
			}

			public Tab GetTab(int index)
			{
				// Out-of-range indexes give null instead of throwing. For example, with 3
				// children, -1 and 3 both return null.
				if ((index < 0) || (index > _owner.Children.Count - 1))
				{
					return null;
				}
				return _owner.Children[index] as Tab;
			}
		}

		/// <summary>
		/// Created in the base constructor, so every other constructor and Load can use it.
		/// </summary>
		public TabCollection TabPageCollection;

		public TabControl(MainWindow mainWindow) : base(mainWindow)
		{
			// These capabilities let the control be selected, moved, resized, saved and edited in
			// place in design mode.
			this.Capabilities = Capability.Selectable |
								Capability.Editable |
								Capability.Modifiable |
								Capability.Movable |
								Capability.Saveable |
								Capability.EditInPlace |
								Capability.Sizable;

			TabPageCollection = new TabCollection(this);
		}

		/// <summary>
		/// Sets the bounding box and the header height directly, without the clamping done by the
		/// TabHeight setter.
		/// </summary>
		public TabControl(MainWindow mainWindow, Rectangle r, Color colBody, int nTabHeight) : this(mainWindow)
		{
            _tabHeight = nTabHeight;
			_boundingBox = r;
		}

		/// <summary>
		/// Uses a 33-pixel header instead of the 35-pixel field default.
		/// </summary>
		public TabControl(MainWindow mainWindow, Rectangle r) : this(mainWindow, r, Color.White, 33)
		{
		}

		public TabControl(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			// Loads the saved state, which ends with InitializeTabs picking the active page.
			Load(node, bDisplay);
		}

		public static string XmlNode_Object = "TabControl";

		public override string XmlNode_ObjectProp { get { return XmlNode_Object; } }
		public override string FriendlyObjectName
		{
			get { return "Tab Control"; }
		}

		public override Theme Theme
		{
			get { return base.Theme; }
			set
			{
				// Tab metrics come from the theme, so the layout is recomputed after the theme
				// changes.
				base.Theme = value;
				CalcRects();
			}
		}

		public int TabHeight
		{
			get { return _tabHeight; }
			set
			{
				// The value is clamped to the range 0 to 150. For example, setting 200 stores 150
				// and setting -5 stores 0. Layout and repaint follow.
				_tabHeight = value;
				if (_tabHeight > MAX_TAB_HEIGHT)
				{
					_tabHeight = MAX_TAB_HEIGHT;
				}
				else if (_tabHeight < MIN_TAB_HEIGHT)
				{
					_tabHeight = MIN_TAB_HEIGHT;
				}
				CalcRects();
				this.Invalidate();
			}
		}

		public int TabWidth
		{
			get { return _tabWidth; }
			set
			{
				// The value is clamped to the range 1 to 1000. For example, setting 0 stores 1.
				_tabWidth = value;
				if (_tabWidth > MAX_TAB_WIDTH)
				{
					_tabWidth = MAX_TAB_WIDTH;
				}
				else if (_tabWidth < MIN_TAB_WIDTH)
				{
					_tabWidth = MIN_TAB_WIDTH;
				}
				CalcRects();
				this.Invalidate();
			}
		}

		/// <summary>
		/// This and the following CurrentTab* properties edit the active page's label and settings.
		/// With no active tab, the getters return a fixed default and the setters do nothing.
		/// </summary>
		public string CurrentTabMarkedUpText
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SmartSymbol.MarkedUpText;
				}
				return null;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SmartSymbol.MarkedUpText = value;
				}
			}
		}
		public SmartSymLayout CurrentTabLayout
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SmartSymbol.SymbolLayout;
				}
				return SmartSymLayout.LabelRightSymbolLeft;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SmartSymbol.SymbolLayout = value;
				}
			}
		}
		public HorizontalJust CurrentTabHorzJust
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SmartSymbol.HorzJust;
				}
				return PelteMex.Core.HorizontalJust.Center;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SmartSymbol.HorzJust = value;
				}
			}
		}
		public VerticalJust CurrentTabVertJust
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SmartSymbol.VertJust;
				}
				return PelteMex.Core.VerticalJust.Center;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SmartSymbol.VertJust = value;
				}
			}
		}
		public string CurrentTabText
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SmartSymbol.Text;
				}
				return null;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SmartSymbol.Text = value;
				}
				// The layout is recalculated even when there is no active tab and nothing was
				// changed.
				CalcRects();
			}
		}

		public bool CurrentTabVisible
		{
			get
			{
				Tab tab = GetActiveTab();
				return (tab != null && tab.TabVisible);
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.TabVisible = value;
				}
			}
		}

		public bool CurrentTabHostOverrideScrollVisibility
		{
			get
			{
				Tab tab = GetActiveTab();
				return (tab != null && tab.HostOverrideScrollVisibility);
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.HostOverrideScrollVisibility = value;
				}
			}
		}

		public bool CurrentTabHostOverrideSwipeStyle
		{
			get
			{
				Tab tab = GetActiveTab();
				return (tab != null && tab.HostOverrideSwipeStyle);
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.HostOverrideSwipeStyle = value;
				}
			}
		}

		public bool CurrentTabHostOverrideScrollSize
		{
			get
			{
				Tab tab = GetActiveTab();
				return (tab != null && tab.HostOverrideScrollSize);
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.HostOverrideScrollSize = value;
				}
			}
		}

		public bool CurrentTabScrollable
		{
			get
			{
				Tab tab = GetActiveTab();
				return (tab != null && tab.Scrollable);
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.Scrollable = value;
				}
			}
		}

		public AtomSwipeStyle CurrentTabSwipeStyle
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SwipeStyle;
				}
				return AtomSwipeStyle.None;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SwipeStyle = value;
				}
			}
		}

		public AtomScrollVisibility CurrentTabScrollVisibility
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.ScrollVisibility;
				}
				return AtomScrollVisibility.Off;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.ScrollVisibility = value;
				}
			}
		}

		/// <summary>
		/// A plain flag. It is saved and loaded, and CalcRects reads it.
		/// </summary>
		public bool TabSpan
		{
			get { return _tabSpan; }
			set { _tabSpan = value; }
		}

		/// <summary>
		/// The message and audio cue belong to the active page, so switching pages changes what
		/// these properties return.
		/// </summary>
		public override string Message
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.Message;
				}
				return null;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.Message = value;
				}
			}
		}
		public override string AudioCue
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.AudioCue;
				}
				return null;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.AudioCue = value;
				}
			}
		}

		public SymbolReference CurrentTabSymbolRef
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					return tab.SmartSymbol.SymbolRef;
				}
				return null;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.SmartSymbol.SymbolRef = value;
				}
			}
		}

		public Font CurrentTabFont
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab == null)
				{
					return null;
				}
				return tab.Font;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.Font = value;
				}
			}
		}

		public Color CurrentTabFontColor
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab == null)
				{
					return Color.White;
				}
				return tab.TextColor;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.TextColor = value;
				}
			}
		}

		public Color CurrentTabBackColor
		{
			get
			{
				Tab tab = GetActiveTab();
				if (tab == null)
				{
					return Color.Transparent;
				}
				return tab.TextBackgroundColor;
			}
			set
			{
				Tab tab = GetActiveTab();
				if (tab != null)
				{
					tab.TextBackgroundColor = value;
				}
			}
		}

		#region Property Pane

		/// <summary>
		/// Supplies the property-pane entries in order. Some entries are added only for power
		/// users, and the group properties from GetGroupProps are inserted in the middle.
		/// </summary>
		public override IEnumerator GetPropertyEnumerator()
		{
			yield return new PropertyPaneProperty("SubClassId", 5);
			yield return new PropertyPaneProperty("CurrentTabSymbolRef", 18);
			yield return new PropertyPaneProperty("CurrentTabText", 26);

			yield return new PropertyPaneProperty("CurrentTabMarkedUpText", 25);
			yield return new PropertyPaneProperty("CurrentTabSymbolRef", 48);

			yield return new PropertyPaneProperty("CurrentTabLayout", 13);
			yield return new PropertyPaneProperty("CurrentTabHorzJust", 40);
			yield return new PropertyPaneProperty("CurrentTabVertJust", 41);

			yield return new PropertyPaneProperty("CurrentTabFont", 1);
			yield return new PropertyPaneProperty("CurrentTabFontColor", 28);
			yield return new PropertyPaneProperty("CurrentTabBackColor", 39);

			yield return new PropertyPaneProperty("Events", 17);
			yield return new PropertyPaneProperty("AudioCue", 1000);
			yield return new PropertyPaneProperty("Hidden", 14);
			yield return new PropertyPaneProperty("Disabled", 15);
			yield return new PropertyPaneProperty(XmlNode_Locked, 20);
			if (LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty(XmlNode_Scannable, 59);
				yield return new PropertyPaneProperty("GroupScanType", 1000);
				yield return new PropertyPaneProperty("RowColAudioCue", 1000);
			}
			yield return new PropertyPaneProperty("Name", 16);

			yield return new PropertyPaneProperty("TabWidth", 1000);
			yield return new PropertyPaneProperty("TabHeight", 1000);

			if (LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty(XmlNode_DataBinding, 1000);
			}

			yield return new PropertyPaneProperty(XmlNode_ClientMargin, 63);
			foreach (PropertyPaneProperty p in GetGroupProps())
			{
				yield return p;
			}

			yield return new PropertyPaneProperty("HorizontalAlignment", 57);
			yield return new PropertyPaneProperty("VerticalAlignment", 58);

			if (LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty("CurrentTabVisible", 1000);
				yield return new PropertyPaneProperty("CurrentTabHostOverrideSwipeStyle", 1000);
				yield return new PropertyPaneProperty("CurrentTabHostOverrideScrollVisibility", 1000);
				yield return new PropertyPaneProperty("CurrentTabHostOverrideScrollSize", 1000);
				yield return new PropertyPaneProperty("CurrentTabScrollable", 1000);
				yield return new PropertyPaneProperty("CurrentTabSwipeStyle", 1000);
				yield return new PropertyPaneProperty("CurrentTabScrollVisibility", 1000);
				yield return new PropertyPaneProperty("TabSpan", 1000);
			}
		}
		#endregion

		/// <summary>
		/// The index overload ignores indexes that do not name a Tab. It is a safe way to select by
		/// position.
		/// </summary>
		public void SetActiveTab(int nTabIdx)
		{
			Tab tab = GetTab(nTabIdx);
			if (tab == null)
			{
				return;
			}
			SetActiveTab(tab);
		}

		/// <summary>
		/// Returns -1 when no tab is visible, otherwise the tab's position among all children.
		/// </summary>
		public int GetActiveTabIndex()
		{
			Tab tab = GetActiveTab();
			if (tab == null)
			{
				return -1;
			}
			return TabPageCollection.IndexOf(tab);
		}

		/// <summary>
		/// The tab must be non-null, because it is dereferenced unconditionally. If the tab is
		/// already active, it is hidden and shown again, and both events still fire for it.
		/// </summary>
		public void SetActiveTab(Tab tab)
		{
			Tab activeTab = GetActiveTab();
			if (activeTab != null)
			{
				if (TabUnselected != null)
				{
					TabUnselected(this, activeTab);
				}
				// The old page is hidden before the new one is shown, so GetActiveTab never sees
				// two visible tabs.
				activeTab.Visible = false;
			}
			if (TabSelected != null)
			{
				TabSelected(this, tab);
			}
			tab.Visible = true;
			// ClientMargin, and therefore ClientRect, comes from the active tab, so the layout is
			// recomputed only after the new page is visible.
			CalcRects();
			_mainWindow.ResetPrediction();
			Invalidate();
		}

		/// <summary>
		/// This is the local rectangle below the header strip. It is empty when the control is no
		/// taller than the header. For example, a height of 35 with a 35-pixel header gives an
		/// empty body.
		/// </summary>
		protected Rectangle GetBodyRect()
		{
			Rectangle r = LocalRect;

			int tabHeight = _tabHeight;

			if (r.Height <= tabHeight)
			{
				return Rectangle.Empty;
			}

			r.Y += tabHeight;
			r.Height -= tabHeight;

			return r;
		}

		/// <summary>
		/// The header strip is the top tabHeight pixels of the local rectangle, and it is empty
		/// under the same condition as the body.
		/// </summary>
		protected Rectangle GetTabRect()
		{
			Rectangle r = LocalRect;
			int tabHeight = _tabHeight;
			
			if (r.Height <= tabHeight)
			{
				return Rectangle.Empty;
			}

			r.Height = tabHeight;

			return r;
		}

		/// <summary>
		/// The returned array runs parallel to Children, and a child that is not a Tab leaves an
		/// empty rectangle at its slot. activeTabIndex receives the active tab's position for the
		/// parts-free theme painter.
		/// </summary>
		protected Rectangle[] GetTabRects(ref int activeTabIndex)
		{
			Rectangle[] rects = new Rectangle[Children.Count];

			Tab activeTab = GetActiveTab();
			activeTabIndex = -1;

			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;
				if (t != null)
				{
					rects[i] = t.TabRect;
				}
				if (t == activeTab)
				{
					activeTabIndex = i;
				}
			}

			return rects;
		}

		protected virtual void DrawBackground(AtomDC dc)
		{
			Rectangle r = GetBodyRect();
			
			if (r.IsEmpty)
			{
				return;
			}

			_propHelper.DrawPart(dc, (int)ThemedTabControl.Part.Body, r, (Enabled) ? ControlState.Normal : ControlState.Disabled);
		}

		/// <summary>
		/// The inactive tabs are drawn first and the active tab last. Because its rectangle is
		/// taller and overlaps the body, the active tab paints over its neighbours.
		/// </summary>
		protected virtual void DrawTabs(AtomDC dc)
		{
			if (_tabHeight == 0)
			{
				return;
			}

			Rectangle r = GetTabRect();
			DrawTabBackground(dc, r);

			Tab activeTab = GetActiveTab();

			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;
				if ((t != null) && (t != activeTab))
				{
					DrawTab(dc, t);
				}
			}

			if (activeTab != null)
			{
				DrawTab(dc, activeTab);
			}
		}

		protected virtual void DrawTabBackground(AtomDC dc, Rectangle tabRect)
		{
			_propHelper.DrawPart(dc, (int)ThemedTabControl.Part.TabBackground, tabRect, ControlState.Normal);
		}

		protected virtual void DrawTab(AtomDC dc, Tab tab)
		{
			// The active page is drawn Hot, and a disabled control switches to the disabled
			// variants of the same two states.
			ControlState state = (tab.Visible) ? ControlState.Hot : ControlState.Normal;
			if (!this.Enabled)
			{
				state = (tab.Visible) ? ControlState.Hot_Disabled : ControlState.Disabled;
			}

			// The theme part depends on position: the first tab uses TabLeft, the last uses
			// TabRight, and the rest use TabMiddle. A single tab is index 0, so it gets TabLeft.
			int tabIdx = TabPageCollection.IndexOf(tab);
			if (tabIdx == 0)
			{
				_propHelper.DrawPart(dc, (int)ThemedTabControl.Part.TabLeft, tab.TabRect, state);
			}
			else if (tabIdx == Children.Count - 1)
			{
				_propHelper.DrawPart(dc, (int)ThemedTabControl.Part.TabRight, tab.TabRect, state);
			}
			else
			{
				_propHelper.DrawPart(dc, (int)ThemedTabControl.Part.TabMiddle, tab.TabRect, state);
			}

			tab.SmartSymbol.Draw(dc);
		}

		/// <summary>
		/// Computes every tab's BoundingBox and header TabRect. The tabs are placed left to right,
		/// and each step advances by the tab width plus the spacing. Example with inset 4, width
		/// 150 and spacing 2: the tabs start at x = 4, 156 and 308.
		/// </summary>
		private void CalcRects()
		{
			// Each page's bounding box is sized to the client area, with its origin at 0,0.
			Rectangle r = new Rectangle(0, 0, ClientRect.Width, ClientRect.Height);

			int firstTabInset = 0;
			int tabSpacing = 0;
			int activeTabHeightDiff = 0;
			int activeTabBodyOverlap = 0;
			int tabHeadroom = 0;

			// Every metric stays 0 unless the theme subclass is a ThemedTabControl. In that case
			// all tabs sit at y = 0 and are tabHeight high.
			ThemedTabControl ttc = _propHelper.SubClassId.SubClass as ThemedTabControl;
			if (ttc != null)
			{
				firstTabInset = ttc.GetTabMetric(ThemedTabControl.TabMetrics.FirstTabInset);
				tabSpacing = ttc.GetTabMetric(ThemedTabControl.TabMetrics.TabSpacing);
				activeTabHeightDiff = ttc.GetTabMetric(ThemedTabControl.TabMetrics.ActiveTabHeightDiff);
				activeTabBodyOverlap = ttc.GetTabMetric(ThemedTabControl.TabMetrics.ActiveTabBodyOverlap);
				tabHeadroom = ttc.GetTabMetric(ThemedTabControl.TabMetrics.TabHeadroom);
			}

			int leg = firstTabInset;

			if (_tabSpan && _tabWidth < MIN_TAB_WIDTH)
			{
				_tabWidth = MAX_TAB_HEIGHT;
			}

			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;
				if (t != null)
				{
					t.BoundingBox = r;
					if (t.Visible)
					{
						// The active tab grows upward and downward into the body. Example with
						// headroom 2, tabHeight 35, height difference 3 and overlap 1: the active
						// tab is at y = 2 with height 37, and inactive tabs are at y = 5 with
						// height 33.
						t.TabRect = new Rectangle(leg, tabHeadroom, _tabWidth, _tabHeight + activeTabHeightDiff + activeTabBodyOverlap - tabHeadroom);
					}
					else
					{
						t.TabRect = new Rectangle(leg, activeTabHeightDiff + tabHeadroom, _tabWidth, _tabHeight - tabHeadroom);
					}
						
					leg += _tabWidth + tabSpacing;
				}
			}
		}

		public override ScriptEventType SupportedEventTypes
		{
			get 
			{
				// Selected is always supported, and Scroll is added only for power users.
				ScriptEventType supported = base.SupportedEventTypes | ScriptEventType.Selected;

				if (LWDataManager.IsPowerUser)
				{
					supported |= ScriptEventType.Scroll;
				}

				return supported;
			}
		}

		public override ScriptEventType DefaultEventType
		{
			get 
			{
				return ScriptEventType.Selected;
			}
		}

		/// <summary>
		/// Only this control and the active page's subtree are added. Hidden pages and their
		/// contents are left out of the design-mode list.
		/// </summary>
		public override void RecurAddingDesignModeAtoms(ref List<Atom> atoms)
		{
			// Only the active tab is in the list.
			atoms.Add(this);

			Tab activeTab = GetActiveTab();
			if (activeTab != null)
			{
				activeTab.RecurAddingDesignModeAtoms(ref atoms);
			}
		}

		/// <summary>
		/// Only Tab children are searched, and hidden pages are skipped unless includeNonVisible is
		/// set. Each tab is tested itself before its descendants, and the first match in child
		/// order wins.
		/// </summary>
		public override Atom ChildFind(string name, Type type, bool matchOnSubClass, AtomCallbackDelegate findCallback, bool bRecurse, bool includeNonVisible)
		{
			for (int i = 0; i < Children.Count; i++)
			{
                Tab childTab = Children[i] as Tab;

                if (childTab != null && (childTab.Visible || includeNonVisible))
                {
                    if (childTab.IsMatch(name, type, matchOnSubClass, findCallback))
                    {
                        return childTab;
                    }

                    if (bRecurse)
                    {
                        Atom match = childTab.ChildFind(name, type, matchOnSubClass, findCallback, bRecurse, includeNonVisible);
                        if (match != null)
                            return match;
                    }
                }
			}

			return null;
		}

		/// <summary>
		/// Children that are not tabs are always hit-tested. Among the tabs, only the active page
		/// receives hits.
		/// </summary>
		protected override bool ShouldHitTestChild(Atom atom)
		{
			if (!(atom is Tab))
				return true;

			return atom == GetActiveTab();
		}

		public Tab GetTab(int nTabIdx)
		{
			return TabPageCollection.GetTab(nTabIdx);
		}

		public Tab GetActiveTab()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;
				if (t != null)
				{
					if (t.Visible)
					{
						return t;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Hit-tests the header rectangles in child order and returns null when the point is not on
		/// any tab strip.
		/// </summary>
		private Tab GetTab(Point p)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;
				if (t != null)
				{
					if (t.TabRect.Contains(p))
					{
						return t;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Normalizes visibility after a load or a copy. The first visible tab is kept and every
		/// other tab is hidden. If none is visible, index 0 is selected, and with no tabs at all
		/// nothing is selected.
		/// </summary>
		private void InitializeTabs()
		{
			Tab activeTab = null;

			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;
				if (t != null)
				{
					if (t.Visible && (activeTab == null))
					{
						activeTab = t;
					}
					else
					{
						t.Visible = false;
					}
				}
			}

			if (activeTab == null)
			{
				SetActiveTab(0);
				return;
			}

			SetActiveTab(activeTab);
		}

		/// <summary>
		/// A new child changes the header layout, so the positions are recomputed.
		/// </summary>
		protected override void OnAddChild(Atom newChild)
		{
			CalcRects();
		}

		/// <summary>
		/// Reads the known child elements by name, with any order and case, and ignores the others.
		/// Missing width or height elements leave the current field values.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			string version = node.GetAttribute("version", String.Empty);

			XPathNodeIterator nodeList = node.SelectChildren(XPathNodeType.Element);

			while (nodeList.MoveNext())
			{
				if (String.Equals(nodeList.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					base.Load(nodeList.Current, bDisplay);
				}
				else if (String.Equals(nodeList.Current.Name, "tabWidth", StringComparison.OrdinalIgnoreCase))
				{
					// A non-numeric value gives 0. Values are assigned straight to the fields
					// without the setters' clamping.
					_tabWidth = TextConverter.Int(nodeList.Current.GetAttribute(XmlAttr_Value, String.Empty), 0);
				}
				else if (String.Equals(nodeList.Current.Name, "tabHeight", StringComparison.OrdinalIgnoreCase))
				{
					_tabHeight = TextConverter.Int(nodeList.Current.GetAttribute(XmlAttr_Value, String.Empty), 0);
				}
				else if (String.Equals(nodeList.Current.Name, "spanTabs", StringComparison.OrdinalIgnoreCase))
				{
					_tabSpan = TextConverter.Bool(nodeList.Current.GetAttribute(XmlAttr_Value, String.Empty), false);
				}
			}

			// The saved tabs may arrive with any combination of Visible flags, so one page is
			// chosen here.
			InitializeTabs();

			return true;
		}

		/// <summary>
		/// Writes the control element with its version and name attributes. The tab settings are
		/// nested inside as value elements, and the base content follows before the element is
		/// closed.
		/// </summary>
		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, this.Name);

			outputWriter.WriteStartElement("tabWidth");
			outputWriter.WriteAttributeString(XmlAttr_Value, _tabWidth.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("tabHeight");
			outputWriter.WriteAttributeString(XmlAttr_Value, _tabHeight.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("spanTabs");
			outputWriter.WriteAttributeString(XmlAttr_Value, _tabSpan.ToString());
			outputWriter.WriteEndElement();

			base.Save(outputWriter);
			outputWriter.WriteEndElement();
		}

		public override void ClientCursor(Point p, bool bInDesignMode, ref Cursor cursor, ref bool bInEditableArea)
		{
			// Only points over a tab strip are handled here. Elsewhere, the cursor and editable
			// flag are left unchanged.
			if (GetTab(p) == null)
			{
				return;
			}

			if (bInDesignMode)
			{
				bInEditableArea = true;
				cursor = Cursors.Default;
				return;
			}

			base.ClientCursor(p, bInDesignMode, ref cursor, ref bInEditableArea);
		}

		public override Atom AtomToModify(Point pt)
		{
			// The tab under the point is preferred. Otherwise the active page is used, which is
			// null when there is none.
			Tab tab = GetTab(pt);
			if (tab == null)
			{
				tab = GetActiveTab();
			}
			return tab;
		}

		public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
		{
			if (eCmd == EditInPlaceCmd.Start)
			{
				//treat this just a mouse-up to determine which tab is clicked
				this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			}
			return this;
		}

		public override bool EditInPlacePersists()
		{
			// The edit ends at once, because it only switches pages and opens no editor.
			return false;
		}

		public override bool KeyCompletesEditInPlace(KeyEventArgs e)
		{
			// Plain Enter completes the edit, while Shift+Enter does not.
			return ((e.KeyCode == Keys.Enter) && ((Control.ModifierKeys & Keys.Shift) != Keys.Shift));
		}

		public override bool KeyCancelsEditInPlace(KeyEventArgs e)
		{
			return ((e.KeyCode == Keys.Escape) && ((Control.ModifierKeys & Keys.Control) != Keys.Control));
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			Tab tab = GetTab(e.Location);
			// Clicking the tab that is already active does nothing, so no Selected event fires
			// again.
			if ((tab != null) && (tab != GetActiveTab()))
			{
				SetActiveTab(tab);
				if (Mode == ApplicationMode.Use)
				{
					// Script events and focus discovery happen only in Use mode. In design mode
					// the page just switches.
					HandleEvent(ScriptEventType.Selected);
					// we make a seperate call to "actually" set the focus
					// since we are trying to "emulate" the old set focus behavior
					if (_mainWindow != null)
					{
						_mainWindow.DiscoverTextFocus();
					}
				}
			}
		}

		protected override void OnDraw(AtomDC dc)
		{
			ThemedTabControl theme = _propHelper.SubClassId.SubClass as ThemedTabControl;

			// Themes that use parts are drawn piece by piece. Any other ThemedTabControl paints
			// the body and tabs in one call, and then each tab's label is drawn on top.
			if((theme == null) || theme.UsesPartsToDraw)
			{
				DrawBackground(dc);
				DrawTabs(dc);
			}
			else
			{
				int activeTabIndex = -1;
				Rectangle[] tabRects = GetTabRects(ref activeTabIndex);
				Rectangle bodyRect = GetBodyRect();

				theme.DrawWithoutParts(dc, _propHelper, bodyRect, tabRects, activeTabIndex);

				for (int i=0; i<Children.Count; i++)
				{
					Tab t = Children[i] as Tab;
					t.SmartSymbol.Draw(dc);
				}
			}
		}

		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);

			// Only size changes affect tab and page geometry, so moves skip the recalculation.
			if ((type & AtomTransformType.Size) == AtomTransformType.Size)
			{
				this.CalcRects();
			}
		}

		public override Rectangle ClientRect
		{
			get 
			{ 
				// The client area is the theme's client rectangle, shifted below the header and
				// then inset by the active page's margin. Example: a 400x300 client with a
				// 35-pixel header and margin 5 gives (5, 40, 390, 255).
				int tabHeight = _tabHeight;

				Rectangle r = _propHelper.GetRect(ThemeRect.Client, LocalRect);
				r.Y += tabHeight;
				r.Height -= tabHeight;

				int clientMargin = ClientMargin;
				r.Inflate(-clientMargin, -clientMargin);

				return r;
			} 
		}
        
		public override bool IsAutoArrange()
		{
			Tab activeTab = GetActiveTab();
			if (activeTab == null)
			{
				return false;
			}
			return activeTab.IsAutoArrange();
		}

		/// <summary>
		/// Guards against re-entry. If the active tab's LayoutType reaches this property again, the
		/// getter returns the base value and the setter does nothing, instead of recursing.
		/// </summary>
		private bool _inLayoutType = false;
		public override AtomLayoutType LayoutType
		{
			get
			{
				if (_inLayoutType)
				{
					return base.LayoutType;
				}
				_inLayoutType = true;

				Tab activeTab = GetActiveTab();
                // With no active tab, the layout falls back to FreeForm, not the base value.
                int layoutType = activeTab != null ? (int)activeTab.LayoutType : (int)AtomLayoutType.FreeForm;

				_inLayoutType = false;
				return (AtomLayoutType)layoutType;
			}
			set
			{
				if (_inLayoutType)
				{
					return;
				}
				_inLayoutType = true;

				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.LayoutType = value;
				}
				_inLayoutType = false;
			}
		}

		/// <summary>
		/// This and the following grid, arrange, target and margin properties pass through to the
		/// active page. The getters fall back to the base value when there is none.
		/// </summary>
		public override AtomArrangeType ArrangeBy
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.ArrangeBy;
				}
				return activeTab.ArrangeBy;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.ArrangeBy = value;
				}
			}
		}

		public override AtomOptionVisibility DynamicInsert
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.DynamicInsert;
				}
				return activeTab.DynamicInsert;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.DynamicInsert = value;
				}
			}
		}

		public override int GridRows
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.GridRows;
				}
				return activeTab.GridRows;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.GridRows = value;
				}
			}
		}
		public override int GridColumns
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.GridColumns;
				}
				return activeTab.GridColumns;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.GridColumns = value;
				}
			}
		}

		public override AtomGridInsertType GridInsert
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.GridInsert;
				}
				return activeTab.GridInsert;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.GridInsert = value;
				}
			}
		}

		public override AtomGridSnapType GridSnap
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.GridSnap;
				}
				return activeTab.GridSnap;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.GridSnap = value;
				}
			}
		}

		public override AtomOptionVisibility GridVisible
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.GridVisible;
				}
				return activeTab.GridVisible;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.GridVisible = value;
				}
			}
		}

		public override int GridMargin
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.GridMargin;
				}
				return activeTab.GridMargin;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.GridMargin = value;
				}
			}
		}

		public override bool IsTarget
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.IsTarget;
				}
				return activeTab.IsTarget;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.IsTarget = value;
				}
			}
		}
		public override AtomTargetScanType TargetScanType
		{
			get
			{
				Tab activeTab = GetActiveTab();
				if (activeTab == null)
				{
					return base.TargetScanType;
				}
				return activeTab.TargetScanType;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				if (activeTab != null)
				{
					activeTab.TargetScanType = value;
				}
			}
		}
		
		public override int ClientMargin
		{
			get
			{
				Tab activeTab = GetActiveTab();
				
				if (activeTab == null)
					return base.ClientMargin;

				return activeTab.ClientMargin;
			}
			set
			{
				Tab activeTab = GetActiveTab();
				
				if (activeTab != null)
					activeTab.ClientMargin = value;
			}
		}

		/// <summary>
		/// Uses the native size of the active tab's symbol, and the base size when there is no
		/// active tab or it has no symbol.
		/// </summary>
		public override Size GetImageSize()
		{
			Tab activeTab = GetActiveTab();
			if (activeTab == null)
			{
				return base.GetImageSize();
			}
			SymbolReference symbolRef = activeTab.SmartSymbol.SymbolRef;
			if(symbolRef==null)
			{
				return base.GetImageSize();
			}
			return new Size(symbolRef.NativeWidth, symbolRef.NativeHeight);
		}

		/// <summary>
		/// Adds the tab strips as selectable scan items identified by child index, in screen
		/// coordinates and adjusted by the theme. In Use mode the active tab contributes its page
		/// contents instead of a strip. In Modify mode every tab, the active one included, is added
		/// as a strip.
		/// </summary>
		public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
		{
			Tab activeTab = GetActiveTab();

			for (int i = 0; i < Children.Count; i++)
			{
				Tab t = Children[i] as Tab;

				if (t != null)
					if (t != activeTab || Mode == ApplicationMode.Modify)
					{
						Rectangle r = new Rectangle(t.TabRect.X, t.TabRect.Y, t.TabRect.Width, t.TabRect.Height);
						
						ThemedTabControl ttc = _propHelper.SubClassId.SubClass as ThemedTabControl;
						if (ttc != null)
						{
							r = ttc.GetTabScanningRect(r, false);
						}
						LocalToScreen(ref r);
						modelList.Add(new ScreenModelItem(this, r, i, t.AudioCue, ScreenModelItem.ItemFlags.IsSelectable));
                        
					}
					else if (t == activeTab)
						t.OnAddToScreenModel(modelList, flags, isRootAtom);
			}
		}

		public override Capability FilterChildCaps(Atom childAtom, Capability eCapabilities)
		 {
			// For tabs, non-visible children should not allow the MOVABLE capability to propagate upwards.
			 if(!childAtom.Visible)
			{
				// Hidden pages cannot pass the Movable capability up to this control.
				eCapabilities &= ~Capability.Movable;
			 }

			return eCapabilities;
		}

		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			// The text comes from the active page only. Hidden pages contribute nothing.
			Tab tab = GetActiveTab();
				
			if (tab != null)
				return tab.GetText(type, includeFormatting, includeCode, includeSpeech);

			return base.GetText(type, includeFormatting, includeCode, includeSpeech);
		}

		private bool _disposed = false;

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (!_disposed)
			{
				_disposed = true;
			}
		}

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// A source that is not a TabControl is ignored entirely, and even the base copy is
			// skipped.
			TabControl sourceTabControl = sourceAtom as TabControl;

			if (sourceTabControl == null)
			{
				return;
			}

			_tabWidth = sourceTabControl._tabWidth;
			_tabHeight = sourceTabControl._tabHeight;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			// The copied tabs may carry any Visible flags, so exactly one active page is
			// re-established.
			InitializeTabs();
		}

		public override Theme.Class ClassType
		{
			get { return Theme.Class.TabControl; }
		}

		public override ThemeSubClassIdRef SubClassId
		{
			get { return base.SubClassId; }
			set
			{
				base.SubClassId = value;
				// The subclass supplies the tab metrics and drawing parts, so the layout and paint
				// are refreshed.
				CalcRects();
				Invalidate();
			}
		}
	}
	#endregion
}
