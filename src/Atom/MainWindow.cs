/*
 * Acts as the root atom of the display. It owns the page list, where entry 0 is the current page
 * and popups added by InternalPopupAdd follow it. It also owns a modal stack, the focus, mouse
 * capture, caret and timers, and a double-buffered drawing context bound to the host control. Host
 * input arrives through the On* overrides and is first offered to MouseAction listeners or key
 * delegates, then routed to the capturing atom, the top modal atom or a hit-tested child. Page
 * opening and saving pass through MaybeSavePage and PageOpenHelper into DoPageOpen, which either
 * sets CurrentPage or shows a popup; the CurrentPage setter runs page and activity scripts in Use
 * mode, swaps the child and refits. Counted SuspendDrawing and ResumeDrawing calls merge
 * invalidations and flush them once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.IO;
using PelteMex;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.AppManager;
using DataManager;
using ProjectSys;
using PelteMex.Themes;


namespace PelteMex.Atom
{
	/// <summary>
	/// Summary description for MainWindow.
	/// </summary>
	public class MainWindow : AtomOpen, IMainWindow
	{
		/// <summary>
		/// Consulted before the focused atom in OnKeyDown and OnKeyUp; a true result consumes the
		/// key, so the focus never sees it.
		/// </summary>
		public delegate bool KeyEventDelegate(KeyEventArgs e);
		public KeyEventDelegate				KeyDelegate = null;
		public delegate bool KeypressEventDelegate(KeyPressEventArgs e);
		/// <summary>
		/// Same role for OnKeyPress: a true result stops the character from reaching the focused
		/// atom.
		/// </summary>
		public KeypressEventDelegate		KeypressDelegate = null;
		
		public delegate void PageChangeEvent(Page page);
		public delegate void PopupChangeEvent(Page popup, bool opened);
		public delegate void SymbolAnimationHandler(object sender, EventArgs e);

		/// <summary>
		/// Raised by HandleChatModeChanged, which is subscribed only to the MessageWindow that
		/// currently has focus; the Focus setter moves that subscription as focus changes.
		/// </summary>
		public event EventHandler				OnChatModeChanged = null;
		/// <summary>
		/// Raised with the outgoing page before it is removed from the children.
		/// </summary>
		public event PageChangeEvent				PrePageChanged = null;
		/// <summary>
		/// Raised with the incoming page as the last step of the CurrentPage setter, after fitting.
		/// </summary>
		public event PageChangeEvent				PostPageChanged = null;
		/// <summary>
		/// Raised from OnAfterPageReload once focus, prediction and fitting have been redone.
		/// </summary>
		public event PageChangeEvent				PageReset = null;
		/// <summary>
		/// Raised with opened true in InternalPopupAdd before the popup joins the page list, and
		/// with false as the last step of PopupRemove.
		/// </summary>
		public event PopupChangeEvent				PopupChanged = null;
		/// <summary>
		/// Raised by the animation timer every 250 ms, but only while the settings cache enables
		/// symbol animation.
		/// </summary>
		public event SymbolAnimationHandler			OnAnimationTick = null;

		private AppMngr							_appMngr;
		private IMainWindowHost					_mainWindowHost;
		private Atom							_focus;
		/// <summary>
		/// Focus remembered when the window loses focus in OnFocus(false), then restored and reset
		/// on OnFocus(true).
		/// </summary>
		private NullableRef<Atom>				_prevFocus;
		private Atom							_mouseCapture;
		/// <summary>
		/// Atom that was under the pointer at the last move; used to send OnMouseLeave and
		/// OnMouseEnter when the hit atom changes. It is cleared when the current page is swapped.
		/// </summary>
		private Atom							_prevMouseAtom;
		/// <summary>
		/// Atom that received the last drag enter; GetDragAndDropArgs compares against it to send
		/// leave and enter notices. It is cleared after a drop or leave.
		/// </summary>
		private Atom							_prevDragAndDropAtom;
		/// <summary>
		/// Set by SetChildRectChanged only while drawing is suspended, and reset by the outermost
		/// SuspendDrawing.
		/// </summary>
		private bool							_childRectChanged = false;

		/// <summary>
		/// Each listener receives the target atom, args translated into that atom's local
		/// coordinates, and the original host args; returning true marks the event handled.
		/// </summary>
		public delegate bool MouseActionEvent(MouseActionType type, Atom atom, MouseEventArgs atomArgs, MouseEventArgs origArgs);
		public event MouseActionEvent				MouseAction = null;

		// caret stuff
		private System.Windows.Forms.Timer		_caretTimer = null;
		/// <summary>
		/// Toggled by the caret timer; TryDrawCaret paints the caret only while it is true.
		/// </summary>
		private bool							_caretVisible = false;
		private int								_caretBlinkDelay = 750;
		private Rectangle						_caretRect = Rectangle.Empty;
		/// <summary>
		/// Nesting depth of HideCaret calls not yet matched by ShowCaret; the caret reappears only
		/// when it drops back to zero.
		/// </summary>
		private int								_caretHideCount = 0;

		// contexts
		private MpsContext						_projContext = null;

		// predictor
		private Predictor						_predictor = null;

		// Modal stack items
		private class ModalStackItem
		{
			/// <summary>
			/// The atom pushed by ModalAdd, the focus at the time of that call, and an overlay
			/// color that DrawChildren paints behind the atom when its alpha is above zero.
			/// </summary>
			public Atom				Atom;
			public Atom				Focus;
			public Color			OverlayColor;
			public ModalStackItem(Atom atom, Atom focus, Color overlayColor)
			{
				Atom = atom;
				Focus = focus;
				OverlayColor = overlayColor;
			}
		}
		private Stack<ModalStackItem>			_modalStack = null;

		// double buffering
		private AtomDC							_dc = null;
		/// <summary>
		/// Nesting depth of SuspendDrawing; while it is above zero, Invalidate only grows
		/// _suspendRect.
		/// </summary>
		private int								_suspendDrawingCount = 0;
		/// <summary>
		/// Depth before the last suspend or resume call; the outermost SuspendDrawing resets the
		/// pending state only when this is not negative.
		/// </summary>
		private int								_prevSuspendCount;
		/// <summary>
		/// Union of every rectangle invalidated while drawing is suspended; flushed and zeroed by
		/// the outermost ResumeDrawing.
		/// </summary>
		private Rectangle						_suspendRect;

		// keyboard manager
		SystemKeyboardManager					_sysKeyboardMngr = null;

		/// <summary>
		/// Message window state carried across a page change or a switch out of Use mode.
		/// RefreshPage or OnModeChanged later applies it to a message window and RefreshPage then
		/// clears it.
		/// </summary>
		private MessageWindowState				_msgWndState = null;
		/// <summary>
		/// Entry 0 is the current page, seeded with a null page by the constructor so it always
		/// exists; TopPage reads the last entry.
		/// </summary>
		private PageList						_pageList;
		private System.Windows.Forms.Timer		_computeTimer = null;
		private System.Windows.Forms.Timer		_animationTimer = null;
		private const int						_animationTickInterval = 250;
		private Brush							_bkgBrush = null;
		/// <summary>
		/// When true, DoFitPage scales the current page to fit the window; when false, it only
		/// centers it at its own scale. Set by FitCurrentPage and cleared by ScaleCurrentPage.
		/// </summary>
		private bool							_fitPage;
		/// <summary>
		/// While true, OnChildTransformChanged ignores child changes; DoFitPage sets it around its
		/// own rescaling.
		/// </summary>
		private bool							_suspendNotification = false;
		/// <summary>
		/// Re-entry guard for RescalePopup, so scaling a popup cannot recurse through
		/// OnChildTransformChanged.
		/// </summary>
		private bool							_inRescalePopup = false;
		
		public MpsContext ProjectContext
		{
			get { return _projContext; }
		}
		public MpsMediaCacheManager MediaManager
		{
			// Null when the window has no project context, for example a window whose host has no
			// project.
			get 
			{ 
				if (null == _projContext) return null;
				return _projContext.MediaManager; 
			}
		}

		public Rectangle CaretRect
		{
			get { return _caretRect; }
		}
		public override Theme Theme
		{
			// Pages carry their own theme; with no current page, the application default theme is
			// used.
			get 
			{
				Page page = CurrentPage;
				return (null != page) ? page.Theme : _appMngr.DefaultTheme;
			}
		}

		public Predictor ThePredictor
		{
			// A predictor set on this window takes precedence; otherwise the application-wide
			// predictor is shared.
			get { return (_predictor != null) ? _predictor : _appMngr.Predictor; }
			set { _predictor = value; }
		}

		public AppMngr AppMngr
		{
			get { return _appMngr; }
			set { _appMngr = value; }
		}

		public IMainWindowHost MainWindowHost
		{
			get { return _mainWindowHost; }
		}
		
		/// <summary>
		/// When atom is set, e carries coordinates local to that atom. MapScreenPoint returns the
		/// origin when there is no atom.
		/// </summary>
		private struct AtomMouseArgs
		{
			public MouseEventArgs		e;
			public Atom					atom;
			public Point MapScreenPoint(Point p)
			{
				if (null == atom) return new Point();
				atom.ScreenToLocal(ref p);
				return p;
			}
		}
		/// <summary>
		/// Chooses the mouse target in priority order: the capturing atom, then the top of the
		/// modal stack, then a selection hit test over the whole tree. Only on a MouseMove that
		/// hits nothing selectable does it try a broader hit test, so locked atoms can still show
		/// tool tips. When a target is found, the returned args are a copy of e with the
		/// target-local point; otherwise e is returned unchanged.
		/// </summary>
		private AtomMouseArgs GetAtomMouseArgs(MouseEventArgs e, HitTestContext hitTestContext)
		{
			AtomMouseArgs	args = new AtomMouseArgs();
			Point p = new Point();
			args.atom = MouseCapture;
			if (null == e)
				return args;
			if (null != args.atom)
			{ // if we are doing some type of operation, use the current capture
				// During capture, no hit test is done; the screen point is mapped straight into
				// the capturing atom's local space, even when the pointer is outside it.
				p = args.MapScreenPoint(e.Location);
			}
			else if (_modalStack.Count > 0)
			{ // modal page
				// With a modal atom open, only it and its descendants can be hit. The point is
				// first expressed in its parent's client space, or in its own local space when it
				// has no parent.
				args.atom = _modalStack.Peek().Atom;
				Point m = e.Location;
				if (null != args.atom.Parent)
				{
					args.atom.Parent.ScreenToClient(ref m);
				}
				else
				{
					args.atom.ScreenToLocal(ref m);
				}
				Atom	selectedAtom = null;
				if (null != (selectedAtom = args.atom.SelectionHitTest(m, ref p, hitTestContext)))
				{ // this logic fixes context menus when they are inside modal windows...
					// Normally, the mouse position would be adjusted so that it is relative
					// to the atom sent in the event.  However, when doing a selection menu,
					// the coordinate remains relative to the window.  So we must select
					// the appropriate child atom, but send the parent atom in the event.
					args.atom = selectedAtom;
				}
				else
				{
					if (null != args.atom.Parent)
					{
						// On a miss, the point is moved from the parent's coordinates into the
						// modal atom's own, so the modal atom receives a point local to itself.
						Atom.MapPoint(args.atom.Parent, false, args.atom, false, ref m);
					}
					p = m;
				}
			}
			else
			{
				// No capture and no modal: a normal selection hit test from the window down, which
				// also fills p with the hit atom's local point.
				args.atom = SelectionHitTest(e.Location, ref p, hitTestContext);
			}

			// If we didn't hit a selectable atom, see if we hit something else 
			// we can at least tool tip
			if (null == args.atom && hitTestContext == HitTestContext.MouseMove)
			{
				args.atom = HitTest(e.Location, ref p, Capability.Selectable | Capability.HitTestAllowLocked, hitTestContext);
			}

			// Clicks, button and wheel delta are kept; only the location is replaced with the
			// local point.
			if (null != args.atom)
				args.e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
			else
				args.e = e;
			return args;
		}
		private struct DragAndDropArgs
		{
			public DragEventArgs	e;
			public Atom				atom;
			public Point MapScreenPoint(Point p)
			{
				if (null == atom) return new Point();
				atom.ScreenToLocal(ref p);
				return p;
			}
		}
		/// <summary>
		/// Picks the drop target like the mouse path, minus capture: the top modal atom's subtree
		/// if any, otherwise the whole tree, accepting only Editable or Modifiable atoms. It also
		/// sends leave and enter notices as the target changes.
		/// </summary>
		private DragAndDropArgs GetDragAndDropArgs(DragEventArgs e)
		{
			DragAndDropArgs		args = new DragAndDropArgs();
			Point p = new Point();
			if (_modalStack.Count > 0)
			{ // modal page
				args.atom = _modalStack.Peek().Atom;
				Point m = new Point(e.X, e.Y);
				if (null != args.atom.Parent)
				{
					args.atom.Parent.ScreenToClient(ref m);
				}
				else
				{
					args.atom.ScreenToLocal(ref m);
				}
				Atom	selectedAtom = null;
				// A hit inside the modal atom becomes the target itself; a miss keeps the modal
				// atom as target with the point in its parent's or its own space.
				if (null != (selectedAtom = args.atom.HitTest(m, ref p, Capability.Editable | Capability.Modifiable, HitTestContext.Unspecified)))
				{ // this logic fixes context menus when they are inside modal windows...
					// Normally, the mouse position would be adjusted so that it is relative
					// to the atom sent in the event.  However, when doing a selection menu,
					// the coordinate remains relative to the window.  So we must select
					// the appropriate child atom, but send the parent atom in the event.
					args.atom = selectedAtom;
				}
				else
				{
					p = m;
				}
			}
			else
			{
				args.atom = HitTest(new Point(e.X, e.Y), ref p, Capability.Editable | Capability.Modifiable, HitTestContext.Unspecified);
			}

			// Leave always goes to the previous target before enter goes to the new one, so at
			// most one atom believes a drag is over it.
			if (_prevDragAndDropAtom != args.atom)
			{
				// leaving the atom
				if (null != _prevDragAndDropAtom)
					_prevDragAndDropAtom.OnDragLeave(e);

				// entering the new atom
				if (null != args.atom)
					args.atom.OnDragEnter(e);

				_prevDragAndDropAtom = args.atom;
			}
			// args.e stays null when no target was hit; callers test args.atom before using it.
			if (null != args.atom)
				args.e = new DragEventArgs(e.Data, e.KeyState, p.X, p.Y, e.AllowedEffect, e.Effect);
			return args;
		}

		/// <summary>
		/// When the window loses focus, the focused atom is stashed and cleared, so its caret
		/// hides. On regain, the stash is restored once and prediction is reset for the restored
		/// atom. Always returns true.
		/// </summary>
		public override bool OnFocus(bool bFocus)
		{
			if (!bFocus)
			{
				_prevFocus.Value = Focus;
				Focus = null;
			}
			else if (_prevFocus.HasValue)
			{
				Focus = _prevFocus.Value;
				_prevFocus.Reset();
				ResetPrediction();
			}
			return true;
		}
		public Atom Focus
		{
			get { return _focus; }
			// Setting the same value does nothing. Otherwise the old focus hides its caret, is
			// told it lost focus and loses the chat-mode subscription, and then the new atom is
			// offered focus.
			set
			{
				if (_focus == value) return;
				if (null != _focus)
				{ 
					HideCaret(_focus);
					_focus.OnFocus(false);
					// The exact type is compared, so a subclass of MessageWindow is not subscribed
					// here or in MsgWnd.
					if (_focus.GetType() == typeof(MessageWindow))
					{
						((MessageWindow)_focus).OnChatModeChanged -= HandleChatModeChanged;
					}
				}
				_focus = value;
				if (null != _focus)
				{
					bool		setWindow = true;
					// An atom that refuses focus leaves the window with no focus, and the host
					// control is not focused either.
					if (!_focus.OnFocus(true))
					{ // atom no longer in the page list, try looking for a valid focus to set
						_focus = null;
						setWindow = false;
					}
					if (null != _focus)
					{
						if (_focus.GetType() == typeof(MessageWindow))
						{
							((MessageWindow)_focus).OnChatModeChanged += HandleChatModeChanged;
							SetMsgWndPreferences((MessageWindow)_focus);
						}

						// The host control takes keyboard focus only after the atom accepted, so
						// key events reach OnKeyDown.
						if (null != _mainWindowHost && setWindow)
							_mainWindowHost.Focus();
					}
				}
			}
		}

		public Atom MouseCapture
		{
			get { return _mouseCapture; }
			set 
			{ 
				// The host control's capture mirrors whether any atom holds capture, so drags keep
				// sending moves outside the control.
				_mouseCapture = value;
				if (null != _mainWindowHost)
					_mainWindowHost.Capture = (null != _mouseCapture);
			}
		}
		
		public Atom TopOfModalStack
		{
			// The most recently pushed modal atom, or null when no modal is open.
			get { return (_modalStack.Count > 0) ?_modalStack.Peek().Atom : null; }
		}

		public System.Windows.Forms.Cursor Cursor
		{
			get 
			{ 
				// Without a host, the default cursor is reported and setting the cursor is
				// ignored.
				return (null != _mainWindowHost) ? _mainWindowHost.Cursor : System.Windows.Forms.Cursors.Default; 
			}
			set
			{
				if (null != _mainWindowHost)
					_mainWindowHost.Cursor = value;
			}
		}
		
		/// <summary>
		/// Outside a suspend, nothing is recorded.
		/// </summary>
		public void SetChildRectChanged()
		{
			if (_suspendDrawingCount > 0)
				_childRectChanged = true;
		}
	
		public bool HasChildRectChangedDuringSuspend()
		{
			return _childRectChanged;
		}

		public bool IsDrawingSuspended()
		{
			return (_suspendDrawingCount > 0);
		}
		
		/// <summary>
		/// True when something was invalidated since the outermost SuspendDrawing and has not been
		/// flushed yet.
		/// </summary>
		public bool DidSuspendedDraw()
		{
			return (_suspendRect.Width > 0 && _suspendRect.Height > 0) ? true : false;
		}

		/// <summary>
		/// Calls nest. Only the outermost call, when the depth goes from 0 to 1, clears the pending
		/// rectangle and the child-rect flag; inner calls only raise the depth.
		/// </summary>
		public void SuspendDrawing()
		{
			if (_suspendDrawingCount == 0 && _prevSuspendCount >= 0)
			{
				if (_suspendDrawingCount < 0)
					System.Console.WriteLine("unmatched suspend");

				_suspendRect = Rectangle.Empty;
				_childRectChanged = false;
			}
			_prevSuspendCount = _suspendDrawingCount;
			_suspendDrawingCount++;
		}

		/// <summary>
		/// Must pair with SuspendDrawing. Only the call that brings the depth back to 0 flushes
		/// anything.
		/// </summary>
		public void ResumeDrawing()
		{
			_prevSuspendCount = _suspendDrawingCount;
			// The depth is lowered before Invalidate runs; otherwise Invalidate would merge the
			// rectangle into _suspendRect again instead of sending it to the host.
			_suspendDrawingCount--;
			if (_suspendDrawingCount == 0)
			{
				// A blocked window is fully repainted once drawing resumes, by widening the
				// pending area to the whole client rectangle.
				if (BlockDrawing)
				{
					BlockDrawing = false;
					_suspendRect = ClientRect;
				}
				if (_suspendRect.Width > 0 && _suspendRect.Height > 0)
				{
					Invalidate(_suspendRect);
					// Update forces the host to paint now rather than on a later paint message.
					_mainWindowHost.Update();
					// Zeroing the size makes DidSuspendedDraw report false until something new is
					// invalidated.
					_suspendRect.Width = _suspendRect.Height = 0;
				}
			}
		}

		/// <summary>
		/// While true, OnPaint only paints the background; the outermost ResumeDrawing clears it
		/// and repaints everything.
		/// </summary>
		public bool BlockDrawing {get; set;}

		public AtomDC DC
		{
			get { return _dc; }
			set { _dc = value; }
		}

		public SystemKeyboardManager KeyboardManager
		{	get { return _sysKeyboardMngr; } }

		#region Page List
		/// <summary>
		/// The last page-list entry, which is the most recently added popup when any are open,
		/// otherwise the current page.
		/// </summary>
		public Page TopPage
		{
			get
			{
				return (_pageList.Count > 0) ? _pageList[_pageList.Count-1].Page : null;
			}
		}
		/// <summary>
		/// Entry 0 of the page list; null when the list is missing or empty, or when no page is
		/// set.
		/// </summary>
		public Page CurrentPage
		{
			get
			{
				return (null == _pageList || 0 == _pageList.Count) ? null : _pageList[0].Page;
			}
			// Ordered page swap. In Use mode it runs the old page's close script and the activity
			// close and open events. It saves message window state, removes the old page and
			// clears input state, then adds the new page at the old z-order. After refreshing it,
			// the open script runs, the old page is closed and the new one is fitted.
			private set
			{
				Page	curPage = CurrentPage;
				if (ApplicationMode.Use == _mainWindowHost.Mode)
				{
					if (null != curPage)
					{
						EventObjectSetting [] execObjs = new EventObjectSetting[]
						{
							new EventObjectSetting(EventObjectType.ThisObject, curPage),
						};
						curPage.HandleEvent(ScriptEventType.PageClose, execObjs, true);
					}

					// Close runs before open, and both return early when the two pages share an
					// activity, so moving within one activity fires neither.
					ExecuteActivityEvent(ScriptEventType.ActivityClose, curPage, value);
					ExecuteActivityEvent(ScriptEventType.ActivityOpen, curPage, value);
				}

				// resetting the page also gets the position we were at previously
				if (null != value)
					GrabMessageWindowState();

				OnPrePageChange(curPage);

				// Stays -1 when there was no previous page; otherwise the new page reuses the old
				// page's child index so popups stay above it.
				int indexToInsertTo = -1;
				Page	prePage = curPage;
				if (null != curPage)
				{
					indexToInsertTo = this.Children.IndexOf(curPage);
					this.RemoveChild(curPage);
					// Focus, capture and the hover and drag trackers may point into the page just
					// removed, so all are cleared before it is closed.
					Focus = null;
					_mouseCapture = null;
					_prevMouseAtom = null;
					_prevDragAndDropAtom = null;
				}
				curPage = value; 

				// The constructor always seeds entry 0, so normally only the first branch runs;
				// the Add branch covers an empty list.
				if (_pageList.Count > 0)
				{ // replace the last page in the list with the new page
					_pageList[0].Page = curPage;
				}
				else
				{
					_pageList.Add(new PageListItem(curPage, false));
				}
				
				if (null != curPage)
				{ 
					// AddChild runs OnAddChild, which rediscovers focus. RefreshPage then restores
					// any saved message window state into the new page.
					AddChild(curPage, indexToInsertTo);
					this.RefreshPage(curPage);
					if (ApplicationMode.Use == _mainWindowHost.Mode)
					{
						EventObjectSetting [] execObjs = new EventObjectSetting[]
						{
							new EventObjectSetting(EventObjectType.ThisObject, curPage),
						};
						curPage.HandleEvent(ScriptEventType.PageOpen, execObjs);
					}
				}
				else
				{
					Focus = null;
				}

				// in the case of opening a new page while scaled this handles setting the
				// same scale on the new page
				if (null != prePage)
					prePage.Close();
				// Fitting happens after the old page is closed, so the new page gets the current
				// fit or centering mode.
				if (null != curPage)
				{
					DoFitPage();
				}

				OnPostPageChange(curPage);
			}
		}
		public int CursorBlinkDelay
		{
			get { return _caretBlinkDelay; }
			set { _caretBlinkDelay = value; }
		}
		/// <summary>
		/// Clears any popup's saved focus that lies inside the page about to be reloaded, so
		/// PopupRemove will not restore focus onto an atom that no longer exists.
		/// </summary>
		public void OnBeforePageReload(Page page)
		{
			foreach (PageListItem item in _pageList)
			{ // clear prev focus for controls that are part of the page being reloaded
				if (null != item.PrevFocus && item.PrevFocus.PageOf() == page)
					item.PrevFocus = null;
			}
		}
		/// <summary>
		/// After a reload, the atoms are new objects, so focus is rediscovered and prediction and
		/// fitting are redone before PageReset is raised.
		/// </summary>
		public void OnAfterPageReload(Page page)
		{
			DiscoverTextFocus();
			ResetPrediction();
			DoFitPage();
			if (null != PageReset)
				PageReset(page);
		}
		/// <summary>
		/// Non-null only when the focused atom is exactly a MessageWindow.
		/// </summary>
		public MessageWindow MsgWnd
		{
			get
			{
				if (null != _focus && _focus.GetType() == typeof(MessageWindow))
					return (MessageWindow)_focus;
				return null;
			}
		}
		/// <summary>
		/// Uses the focused message window when there is one; otherwise the saved state, if any;
		/// otherwise false.
		/// </summary>
		public bool InChatMode
		{
			get
			{
				MessageWindow mW = MsgWnd;
				if (null != mW) 
					return MsgWnd.InChatMode;
				return (null != _msgWndState) ? _msgWndState.InChatMode : false;
			}
		}
		#endregion

		#region Pending Keyboard Page Text Insertion Stuff
		public string PendingAbbreviation { get; set; }
		public string PendingExpansion { get; set; }
		#endregion

		/// <summary>
		/// Creates the drawing context on the host control, links the project context back to this
		/// window and seeds the page list with an empty entry 0. The timers are created but not
		/// started: EnableAnimation starts the animation and compute timers, and ShowCaret starts
		/// the caret timer.
		/// </summary>
		public MainWindow(AppMngr appMngr, MpsContext projContext, PelteMex.AppManager.IMainWindowHost mainWindowHost) : base(null)
		{
			_appMngr = appMngr;
			_mainWindowHost = mainWindowHost;
			_dc = new AtomDC();
			_dc.Create(mainWindowHost.Control);

			_projContext = projContext;
			if (null != _projContext)
			{
				_projContext.MainWindow = this;
				// Exclusive script execution starting or stopping triggers ExecuteExclusiveChanged
				// to refresh input state.
				_projContext.OnExecutingExclusiveChanged += ExecuteExclusiveChanged;
			}

			Capabilities = Capability.None;
			_modalStack = new Stack<ModalStackItem>();
			_msgWndState = null;

			PendingAbbreviation = null;
			PendingExpansion = null;
			_pageList = new PageList();
			// This seed entry is what the CurrentPage setter overwrites, which keeps index 0
			// reserved for the main page.
			_pageList.Add(new PageListItem(null, false));

			_sysKeyboardMngr = new SystemKeyboardManager(this);

			_animationTimer = new System.Windows.Forms.Timer();
			_animationTimer.Interval = _animationTickInterval;
			_animationTimer.Tick += new System.EventHandler(this._animationTimer_Tick);

			_computeTimer = new System.Windows.Forms.Timer();
			_computeTimer.Interval = 2000;  // 2 secs
			// Every 2000 ms, the compute timer recomputes embedded code across the tree while
			// enabled.
			_computeTimer.Tick += new System.EventHandler(this._computeTimer_Tick);

			// Caret timer
			_caretVisible = false;
			_caretBlinkDelay = 750;

			_caretTimer = new System.Windows.Forms.Timer();
			_caretTimer.Interval = _caretBlinkDelay;
			// The blink period is read once here, so changing CursorBlinkDelay later does not
			// alter this timer's interval.
			_caretTimer.Tick += new System.EventHandler(this._caretTimer_Elapsed);
		}
		/// <summary>
		/// Does nothing after Dispose has cleared the drawing context. Otherwise it resets the host
		/// input method and replays a zero-click mouse event at the current pointer position,
		/// converted to client and then local coordinates, so hover and cursor state catch up.
		/// </summary>
		private void ExecuteExclusiveChanged(AseCore.Engine.AseContextList contextList, bool isExecutingExclusive)
		{
			if (_dc == null) return;

			_mainWindowHost.ResetInputMethod();

			Point pt = Control.MousePosition;
			pt = _mainWindowHost.PointToClient(Control.MousePosition);
			_mainWindow.ScreenToLocal(ref pt);
			_mainWindowHost.UpdateMousePosition(new System.Windows.Forms.MouseEventArgs(Control.MouseButtons, 0, pt.X, pt.Y, 0));
		}

		/// <summary>
		/// Detaches from the project context event and then runs the finalizer branch of Dispose,
		/// which only reaches the base class.
		/// </summary>
		~MainWindow()
		{
			if (_projContext != null) _projContext.OnExecutingExclusiveChanged -= ExecuteExclusiveChanged;
			Dispose(false);
		}

		// By passing in the eventQueue, this method runs the proper ScriptEvent no matter
		// if the event is inside a page, activity, or project.
		public bool ExecuteEvent(List<EventQueueItem> eventQueue)
		{
			if (null == eventQueue) return false;
			if (null == ProjectContext) return false;
			// The project context returns a count or code; any non-zero value is reported as true.
			return (0 != ProjectContext.Execute(eventQueue));
		}
		public bool ExecuteEvent(ScriptEvent atomEvent, EventObjectSetting[] settings)
		{
			if (null == ProjectContext) return false;
			return (0 != ProjectContext.Execute(atomEvent, settings));
		}
		public object EvaluateEvent(ScriptEvent atomEvent, params EventObjectSetting[] settings)
		{
			// With no project context, this returns a boxed false rather than null.
			if (null == ProjectContext) return false;
			return ProjectContext.Evaluate(atomEvent, null, settings);
		}
		public object EvaluateExpression(string script, Atom srcAtom)
		{
			if (null == ProjectContext) return false;
			EventObjectSetting[] eventSettings = new EventObjectSetting[]
			{
				new EventObjectSetting(EventObjectType.ThisObject, srcAtom),
			};
			return ProjectContext.Evaluate(script, null, eventSettings);
		}
		/// <summary>
		/// Only ProjectClose is handled; any other type does nothing. It walks up from the page
		/// record's first parent, evaluating each enclosing project's ProjectClose event from
		/// innermost to outermost, and stops at the first ancestor that is not a project.
		/// </summary>
		public void ExecuteProjectEvent(ScriptEventType type, MpsPage curPageRec)
		{
			switch(type)
			{
				case ScriptEventType.ProjectClose:
				{
					if (null == curPageRec) return;
					DataFolder folder = curPageRec.FirstParent;
					while (null != folder)
					{
						MpsProject projRec = folder as MpsProject;
						if (null == projRec) 
							break;
						ScriptEvent projEvent = projRec.Events.GetValidEvent(type);
						if (null != projEvent)
						{
							ProjectContext.Evaluate(projEvent, projRec);  // can't lock in, since we no longer have a page rec
						}
						folder = folder.FirstParent;
					}
					break;
				}
			}
		}
		/// <summary>
		/// A page's activity is its record's first parent when that is a project. Opening fires the
		/// new page's activity event and closing fires the old page's, each given the activity's
		/// full path name.
		/// </summary>
		public void ExecuteActivityEvent(ScriptEventType type, Page curPage, Page newPage)
		{
			switch(type)
			{
				case ScriptEventType.ActivityOpen:
				case ScriptEventType.ActivityClose:
				{
					MpsProject curActivity = (null == curPage) ? null : curPage.PageRecord.FirstParent as MpsProject;
					MpsProject pktActivity = (null == newPage) ? null : newPage.PageRecord.FirstParent as MpsProject;
					// Example: moving between two pages of activity A fires nothing. Moving from a
					// page in A to a page whose parent is not a project fires only A's close.
					if (curActivity == pktActivity) return;  // same activity
					if (type == ScriptEventType.ActivityOpen)
					{
						if (null != pktActivity)
						{
							ScriptEvent activityEvent = pktActivity.Events.GetValidEvent(type);
							if (null != activityEvent)
							{
								EventObjectSetting [] execObjs = new EventObjectSetting[]
								{
									new EventObjectSetting(EventObjectType.ActivityName, pktActivity.GetFullPathName()),
								};
								ProjectContext.Evaluate(activityEvent, pktActivity, execObjs);
							}
						}
					}
					else if (type == ScriptEventType.ActivityClose)
					{
						if (null != curActivity)
						{
							ScriptEvent activityEvent = curActivity.Events.GetValidEvent(type);
							if (null != activityEvent)
							{
								EventObjectSetting [] execObjs = new EventObjectSetting[]
								{
									new EventObjectSetting(EventObjectType.ActivityName, curActivity.GetFullPathName()),
								};
								ProjectContext.Evaluate(activityEvent, curActivity, execObjs);
							}
						}
					}
					break;
				}
			}
		}

		#region Caret stuff
		/// <summary>
		/// Calls to this method are removed by the compiler unless CARET is defined where the call
		/// is made; the caret rectangle then stays empty and DrawCaret draws nothing.
		/// </summary>
		[Conditional("CARET")]
		public void SetCaretRect(Atom atom, Rectangle rect)
		{
			if (null == atom || atom != _focus) return;
			_caretRect = rect;
		}

		/// <summary>
		/// Only the focused atom can show the caret. Example: after two HideCaret calls, the count
		/// is 2, so the first ShowCaret returns false at 1 and the second reaches 0 and shows it.
		/// The blink timer is restarted so the caret starts in its visible phase.
		/// </summary>
		public bool ShowCaret(Atom atom)
		{
			if (null == atom || atom != _focus) return false;
			// A ShowCaret without a prior hide drives the count to -1, which is reset to 0, and
			// the caret still shows.
			if (--_caretHideCount > 0) return false;
			_caretHideCount = 0;
			_caretTimer.Stop();
			_caretVisible = true;
			Invalidate();
			_caretTimer.Start();
			return true;
		}

		/// <summary>
		/// Only the focused atom can hide the caret. Each call raises the hide count, so shows and
		/// hides must be balanced.
		/// </summary>
		public bool HideCaret(Atom atom)
		{
			if (null == atom || atom != _focus) return false;
			_caretHideCount++;
			if (null != _caretTimer)
				_caretTimer.Stop();
			_caretVisible = false;
			// The screen is updated at once so the erased caret does not linger until the next
			// paint.
			_mainWindowHost.UpdateScreen();
			return true;
		}
		#endregion

		#region Modal Page Management
		/// <summary>
		/// Pushes the atom with the current focus and the overlay color, and invalidates the window
		/// so the overlay is painted. Null is rejected.
		/// </summary>
		public bool ModalAdd(Atom atom, Color overlayColor)
		{
			if (null == atom) return false;

			// save off the inwardly facing portion..
			Atom prevFocus = Focus;

			Invalidate();
			_modalStack.Push(new ModalStackItem(atom, prevFocus, overlayColor));
			return true;
		}
		/// <summary>
		/// An empty stack counts as success. Only the top item can be removed; any other atom
		/// returns false and leaves the stack unchanged.
		/// </summary>
		public bool ModalRemove(Atom atom)
		{
			if (_modalStack.Count <= 0) 
				return true;
			// check the top of the modal stack
			ModalStackItem	ms = _modalStack.Peek();
			if (atom != ms.Atom) return false;
			_modalStack.Pop();
			Invalidate();
			return true;
		}
		#endregion

		#region External Support
		/// <summary>
		/// Order matters: sounds and scripts stop first, then modal popups close. Clearing the
		/// current page runs its close scripts in Use mode. Persistent variables are saved last,
		/// after those scripts could change them.
		/// </summary>
		public void Shutdown()
		{
			if (null != _appMngr)
				_appMngr.SoundManager.HaltAllSounds();
			// A window with no project, such as a system popup's own host, has no scripts to
			// stop and no variables to save.
			if (null != _projContext)
				ProjectContext.StopAll();
			CloseAllModals();
			CurrentPage = null;
			if (ApplicationMode.Use == _mainWindowHost.Mode && null != _projContext)
			{ // If we are in USE mode, then save off variables.  This way if we
				// crash, persistence exists.
				_projContext.SaveAllPersistentVariables();
			}
		}
		/// <summary>
		/// Closes modal popup pages from the top down. The loop re-reads the top after each Close,
		/// so it advances only as closing a page removes it from the modal stack. It stops at the
		/// first top item that is not a popup page.
		/// </summary>
		public void CloseAllModals()
		{
			if (null == _modalStack || _modalStack.Count <= 0) return;
			ModalStackItem item = _modalStack.Peek();
			while (null != item)
			{
				if (!(item.Atom is Page)) break;
				Page p = (Page)item.Atom;
				if (!p.OpenAsPopup) break;
				p.Close();
				if (_modalStack.Count <= 0)
					break;
				item = _modalStack.Peek();
			}
		}

		/// <summary>
		/// Resolves the path against the project context and opens it as the current page, adding
		/// it to history.
		/// </summary>
		public Page PageOpen(string pagePath)
		{
			return PageOpenHelper(_projContext.GetPageRelative(pagePath), true);
		}
		public Page PageOpen(int pageID)
		{
			return PageOpenHelper(_projContext.GetPage(pageID), true);
		}
		/// <summary>
		/// Opens the page as a popup placed by offset and justification; modal decides whether it
		/// joins the modal stack.
		/// </summary>
		public Page PopupOpen(string pagePath, Point offset, HorizontalJust hJust, VerticalJust vJust, bool modal, Color overlayColor)
		{
			return PageOpenHelper(_projContext.GetPageRelative(pagePath), true/*not opening as child page, so add it to the page cache*/, true, modal, overlayColor, offset, hJust, vJust);
		}
		public Page PopupOpen(int pageID, Point offset, HorizontalJust hJust, VerticalJust vJust, bool modal, Color overlayColor)
		{
			return PageOpenHelper(_projContext.GetPage(pageID), true/*not opening as child page, so add it to the page cache*/, true, modal, overlayColor, offset, hJust, vJust);
		}

		/// <summary>
		/// A null page means the top page. The user may cancel at the save prompt, in which case
		/// nothing closes.
		/// </summary>
		public void PageClose(Page page)
		{
			if (null == page) page = _mainWindow.TopPage;
			if (null == page) return;
			if (!MaybeSavePage(page, false, true))
				return;
			PageJustClose(page);
		}
		public bool ResetCurrentPage(bool resetSavedVars)
		{
			return ResetPage(CurrentPage, resetSavedVars);
		}
		public bool ResetPage(string pagePath, bool resetSavedVars)
		{
			MpsPage pageRec = _projContext.GetPageRelative(pagePath);
			if (null == pageRec)
				return false;
			// The page must be open; a record that exists but is not open yields false.
			return ResetPage(FindPageOpen(pageRec.RecordID), resetSavedVars);
		}
		public bool ResetPage(Page page, bool resetSavedVars)
		{
			if (null != page)
			{
				page.Reset(resetSavedVars);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the loaded page's id, or -1 when loading failed.
		/// </summary>
		public int PageLoadFile(string path)
		{
			Page p = Page.LoadFile(this, path);
			return (null != p) ? p.PageId : -1;
		}
		public bool PageLoadFileAndOpen(string path)
		{
			Page p = Page.LoadFile(this, path);
			if (null == p) return false;
			return PageOpenHelper(p, true);
		}
		/// <summary>
		/// On success, the UI is told a page was added, with project id -1 when no project was
		/// given.
		/// </summary>
		public Page PageImportAndOpen(string path, string name, MpsProject project)
		{
			Page p = Page.ImportFile(_mainWindow, path, name, project);
			if (null == p) return null;
			if (PageOpenHelper(p, true))
			{
				_appMngr.AppUI.PageAdded(p, (null != project) ? project.RecordID : -1);
				return p;
			}
			return null;
		}
		public bool PageSave()
		{
			return PageSaveHelper(this.TopPage, false);
		}
		public bool PageSaveAs()
		{
			return PageSaveHelper(this.TopPage, true);
		}

		/// <summary>
		/// First pass: each dirty page may be saved; a cancel stops everything and returns false.
		/// Second pass, when removeUnsaved: any page still dirty and never saved anywhere is closed
		/// without saving.
		/// </summary>
		public bool PageSaveAll(bool prompt, bool removeUnsaved, bool revertOnNoSave)
		{
			Page []	pages = GetDirtyPages();
			for (int i = 0; i < pages.Length; i++)
			{
				if (!MaybeSavePage(prompt, pages[i], revertOnNoSave, true))
					return false;
			}
			if (removeUnsaved)
			{
				pages = GetDirtyPages();
				for (int i = 0; i < pages.Length; i++)
				{
					if ((pages[i].Location == Page.PageLocation.Unknown))
						PageJustClose(pages[i]);
				}
			}
			_appMngr.AppUI.OnEditStatusChanged(this, false);
			return true;
		}
		public bool PageSaveAll(bool removeUnsaved, bool revertOnNoSave)
		{
			return PageSaveAll(true, removeUnsaved, revertOnNoSave);
		}

		/// <summary>
		/// Theme defaults are applied only for a blank new page; a page built from another page
		/// keeps that page's look.
		/// </summary>
		public Page PageNewAndOpen(NewPageProps props, string fromPage)
		{
			bool setDefaults = (null == fromPage);
			Page p = Page.NewPage(this, props, fromPage);
			if (!PageNewHelper(p, setDefaults))
				return null;
			return p;
		}
		public Page PageNewFileAndOpen(NewPageProps props, string fileName)
		{
			Page p = Page.NewFile(this, props, fileName, null);
			if (!PageNewHelper(p, true))
				return null;
			return p;
		}
		/// <summary>
		/// Removes the page record from its first parent; any open instance of that page is not
		/// closed here.
		/// </summary>
		public bool PageRemove(int pageID)
		{
			MpsPage page = _projContext.GetPage(pageID);
			if (null == page)
				return false;
			return page.RemoveFrom(page.FirstParent);
		}

		public bool PageCloseAll()
		{
			return PageCloseAll(true, true);
		}
		/// <summary>
		/// Prompts to save every dirty page, reverting those the user declines, then closes every
		/// open page including popups. A cancel returns false before anything is closed.
		/// </summary>
		public bool PageCloseAll(bool prompt, bool allowCancel)
		{
			Page []	pages = GetDirtyPages();
			for (int i = 0; i < pages.Length; i++)
			{
				if (!MaybeSavePage(prompt, pages[i], true, allowCancel))
					return false;
			}
			pages = GetOpenPages();
			for (int i = 0; i < pages.Length; i++)
			{
				PageJustClose(pages[i]);
			}
			_appMngr.AppUI.OnEditStatusChanged(this, false);
			return true;
		}
		public bool IsPageOpen(int pageID)
		{
			return _pageList.Contains(pageID);
		}
		public Page FindPageOpen(MpsPage pageRec)
		{
			PageListItem item = _pageList.Find(pageRec);
			return (null != item) ? item.Page : null;
		}
		public Page FindPageOpen(int pageID)
		{
			PageListItem item = _pageList.Find(pageID);
			return (null != item) ? item.Page : null;
		}
		/// <summary>
		/// Only reports whether a current page exists; it does not open one.
		/// </summary>
		public bool EnsureOpenPage()
		{
			if (null != _mainWindow.CurrentPage) return true;
			return false;
		}

		public bool MaybeSavePage(Page page, bool revertOnNoSave, bool allowCancel)
		{
			return MaybeSavePage(true, page, revertOnNoSave, allowCancel);
		}
		/// <summary>
		/// Returns true when the caller may proceed and false only on Cancel. In Design mode, a
		/// pending in-place edit is committed first so IsDirty includes it.
		/// </summary>
		public bool MaybeSavePage(bool prompt, Page page, bool revertOnNoSave, bool allowCancel)
		{
			if (null == page) return true;
			if ((this.Mode == ApplicationMode.Design) && (null != _appMngr) && (null != _appMngr.AppUI) && (null != _appMngr.AppUI.CurrentWindow))
			{
				// If an edit-in-place was spawned use it's text.
				_appMngr.AppUI.CurrentWindow.CompleteOpenEditInPlace(true);
			}
			if (!page.IsDirty) return true;

			// Outside Design mode, or with prompt false, a dirty page is saved silently as if the
			// user answered Yes.
			QueryResult result = QueryResult.Yes;
			// prompt if we are not in USE MODE
			if (prompt && (Mode == ApplicationMode.Design) )
				result = _appMngr.AppUI.QuerySavePage(page, allowCancel);
			else
				result = QueryResult.Yes;

			switch (result)
			{
				case QueryResult.Cancel:
					return false;
				case QueryResult.No:
					// Declining a save only discards changes when revertOnNoSave is set; otherwise
					// the page stays dirty and the caller proceeds.
					if (revertOnNoSave)
						page.Revert();
					break;
				case QueryResult.Yes:
					return PageSaveHelper(page, false);
			}
			return true;
		}
		/// <summary>
		/// Called from painting; the caret is painted only during its visible blink phase.
		/// </summary>
		public void TryDrawCaret(System.Drawing.Graphics g)
		{
			if (!_caretVisible) return;
			DrawCaret(g);
		}
		public void TryDrawCaret(AtomDC dc)
		{
			if (!_caretVisible) return;
			DrawCaret(dc, true, false);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Captures the page first because saving or closing can change what CurrentPage returns.
		/// </summary>
		private bool MaybeSaveCurrentPage()
		{
			Page page = CurrentPage;
			// done this way because _mainWindow.Current page gets changed
			// when we set the current page to null, so we must
			// remember it
			return MaybeSavePage(page, false, true);
		}

		/// <summary>
		/// No save prompt here. A null page means the top page. Closing the current page first
		/// clears CurrentPage so its scripts and focus cleanup run, then the page itself is closed.
		/// </summary>
		private void PageJustClose(Page page)
		{
			if (null == page) page = _mainWindow.TopPage;
			if (null == page) return;

			if (page == _mainWindow.CurrentPage)
			{
				CurrentPage = null;
				_appMngr.AppUI.OnEditStatusChanged(this, true);
			}
			page.Close();
			Invalidate();
		}
		/// <summary>
		/// A page with no saved location, or any Save As, asks the UI for a name. File pages are
		/// saved to a file; other pages are saved into the project, which returns the saved page
		/// object that replaces the local reference. A declined name prompt returns false. Edit
		/// status is cleared in every path.
		/// </summary>
		private bool PageSaveHelper(Page page, bool saveAs)
		{
			if (null == page) return false;
			bool success = false;

			if (saveAs || (page.Location == Page.PageLocation.Unknown))
			{ // prompt and save a new file
				SavePageData data = new SavePageData();
				if (_appMngr.AppUI.QueryPageName(page, saveAs, data) == QueryResult.Yes)
				{
					if (page.Location == PelteMex.Atom.Page.PageLocation.File)
					{
						success = Page.SaveAsFile(page, data.PageName, false);
					}
					else
					{
						// The project save can return a different page instance than the one
						// passed in; the rest of the method works on the returned one.
						page = Page.SaveAsPage(this, page, data.PageName, data.ProjectID, data.OverWrite);
						success = (null != page);
					}
					if (success)
						page.IsDirty = false;
					if (success)
					{
						if (page.Location == PelteMex.Atom.Page.PageLocation.File)
							_appMngr.AppUI.PageUpdated(page);
						else
							_appMngr.AppUI.PageAdded(page, data.ProjectID);
					}
				}
			}
			else
			{ // just plain save the file.
				// A page that already has a location is saved in place, and this path always
				// reports success.
				page.Save();
				_appMngr.AppUI.PageUpdated(page);
				success = true;

			}
			_appMngr.AppUI.OnEditStatusChanged(this, false);
			return success;
		}
		/// <summary>
		/// A blank page gets no theme and the system subclass. The current page may be saved first,
		/// and a cancel aborts the opening.
		/// </summary>
		private bool PageNewHelper(Page page, bool setDefaults)
		{
			if (null == page) return false;

			if (!MaybeSaveCurrentPage())
				return false;

			if (setDefaults)
			{
				page.Theme = null;
				page.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0);
			}
			if (!PageOpenHelper(page, true))
				return false;
			// An unnamed new page is marked dirty so closing it later prompts for a name.
			if (string.IsNullOrEmpty(page.Name))
				page.IsDirty = true;
			return true;
		}
		private Page PageOpenHelper(MpsPage pageRec, bool addToHistory)
		{
			return PageOpenHelper(pageRec, addToHistory, false, false, Color.Black, new Point(0, 0), HorizontalJust.Center, VerticalJust.Center);
		}
		/// <summary>
		/// When the page is already open and not being opened as a popup, it is reset and returned
		/// without a save prompt. Otherwise the current page may be saved, and a cancel returns
		/// null. A new Page instance is then built from the record and opened as current page or
		/// popup.
		/// </summary>
		private Page PageOpenHelper(MpsPage pageRec, bool addToHistory, bool openAsPopup, bool modalPopup, Color overlayColor, Point offset, HorizontalJust hJust, VerticalJust vJust)
		{
			if (null == pageRec) return null;
			Page p = FindPageOpen(pageRec.RecordID);
			if (null != p && !openAsPopup)
			{ // the page is already open, reset it
				p.Reset(false);
				p.Invalidate();
				return p;
			}
			// only bother saving the current page if we are trying to open a new page..
			if (!MaybeSaveCurrentPage())
				return null;

			p = Page.OpenPage(this, pageRec);
			if (!DoPageOpen(p, addToHistory, openAsPopup, modalPopup, overlayColor, offset, hJust, vJust))
				return null;
			return p;
		}

		public bool PageOpen(Page page, bool addToHistory)
		{
			return PageOpenHelper( page, addToHistory );
		}

		/// <summary>
		/// An already open page counts as success and is not reset, unlike the record overload.
		/// </summary>
		private bool PageOpenHelper(Page page, bool addToHistory)
		{
			if (null == page) return false;
			if (_pageList.Contains(page)) return true; // the page is already open

			// only bother saving the current page if we are trying to open a new page..
			if (!MaybeSaveCurrentPage())
				return false;
			return DoPageOpen(page, addToHistory, false, false, Color.Black, new Point(0, 0), HorizontalJust.Center, VerticalJust.Center);
		}
		/// <summary>
		/// A popup goes through ShowPopup. Otherwise the page is placed at the origin, made current
		/// and, in Use mode when addToHistory is set, pushed onto the project's page history.
		/// </summary>
		private bool DoPageOpen(Page page, bool addToHistory, bool openAsPopup, bool modalPopup, Color overlayColor, Point offset, HorizontalJust hJust, VerticalJust vJust)
		{
			if (null == page) return false;
			if (openAsPopup)
			{ // open the page as a popup
				page.ShowPopup(modalPopup, overlayColor, offset, hJust, vJust);
			}
			else
			{ // set the page as a child page
				page.Position = new Point(0, 0);
				CurrentPage = page;
				// History navigation passes addToHistory false, so moving back or forward does not
				// push a new entry.
				MpsPage pageRec = ( addToHistory && (null != CurrentPage) ) ? CurrentPage.PageRecord : null;
				if ( ApplicationMode.Use == Mode && null != pageRec )
				{ // dealing with a page record
					_projContext.PushPage(pageRec);
				}
			}
			_appMngr.AppUI.OnEditStatusChanged(this, true);
			return true;
		}
		/// <summary>
		/// Stores the new placement on the page-list entry so later ScalePopups calls reapply it
		/// after resizes.
		/// </summary>
		public void ChangePopup(Page popup, Point offset, HorizontalJust hJust, VerticalJust vJust)
		{
			PageListItem	item = _pageList.Find(popup);
			if (null == item) return;
			item.Offset = offset;
			item.HJust = hJust;
			item.VJust = vJust;
			popup.SetPosition(offset, hJust, vJust);
		}
		/// <summary>
		/// A popup that does not fit the window is shrunk, never enlarged, because the scale is
		/// capped at 1. The focus at this moment is recorded on the page-list entry as the focus to
		/// return to on removal.
		/// </summary>
		public bool InternalPopupAdd(Page popup, bool modal, Color overlayColor, Point offset, HorizontalJust hJust, VerticalJust vJust)
		{
			if (_modalStack.Count > 0 && !modal)
			{ // can't have more than one nonmodal popup open at a time
				modal = true;
			}
			if (!BoundingBox.Contains(popup.ScreenRect))
				FitPage(popup, 1.0f, hJust, vJust);
			OnPopupChanged(popup, true);
			PageListItem	item = _pageList.Add(popup, modal, Focus, offset, hJust, vJust);
			if ( null == item ) return false;
			// The page owning focus is compared before and after the child is added, because
			// adding runs OnAddChild, which rediscovers focus.
			Page origPopup = (null != _focus) ? _focus.PageOf() : null;
			if (item.Modal)
				popup.ModalStart(overlayColor);
			AddPopupChild(popup);
			Page newPopup = (null != _focus) ? _focus.PageOf() : null;
			// The recorded focus is restored when discovery left no focus, or when it stayed on
			// the same page but moved to another atom.
			if (null == _focus || (origPopup == newPopup && _focus != item.PrevFocus))
				Focus = item.PrevFocus; // restore previous focus
			// Clearing the saved state means RefreshPage will not push an old message window state
			// into the popup.
			_msgWndState = null;
			// We do this here since it also lays out everything.
			RefreshPage(popup);
			if (ApplicationMode.Use == _mainWindowHost.Mode)
			{
				EventObjectSetting [] execObjs = new EventObjectSetting[]
				{
					new EventObjectSetting(EventObjectType.ThisObject, popup),
				};
				popup.HandleEvent(ScriptEventType.PageOpen, execObjs);
			}

			if (null != _mainWindowHost)
			{
				_mainWindowHost.ResetInputMethod();
			}
			return true;
		}

		/// <summary>
		/// Returns false when the popup is not in the page list, or when a modal popup refuses to
		/// end. Focus then returns to the focus recorded when the popup opened, with two fallbacks
		/// if that would lose the user's place.
		/// </summary>
		public bool PopupRemove(Page popup)
		{
			if (null == _pageList) return false;
			PageListItem	item = _pageList.Find(popup);
			if (null == item) return false;
			bool			modal = item.Modal;
			Atom			prevFocus = item.PrevFocus;

			// ModalEnd is asked before anything changes, so a refusal leaves the popup fully open.
			if (modal && !popup.ModalEnd()) // check if we can stop right now..
				return false;

			if (!_pageList.Remove(item)) return false;

			if (null != _mainWindowHost && ApplicationMode.Use == _mainWindowHost.Mode)
			{
				EventObjectSetting [] execObjs = new EventObjectSetting[]
				{
					new EventObjectSetting(EventObjectType.ThisObject, popup),
				};
				popup.HandleEvent(ScriptEventType.PageClose, execObjs, true);
			}

			// Removing the child rediscovers focus, so the focus and its page are sampled before
			// and after to decide what to restore.
			Atom		oldFocus = _focus;
			Page		oldPopup = (null != _focus) ? _focus.PageOf() : null;
			popup.Parent.RemoveChild(popup);
			Page		newPopup = (null != _focus) ? _focus.PageOf() : null;
			Atom		lastFocus = _focus;
			Focus = prevFocus;
			// Example: if focus stayed on the same underlying page but moved, the focus from
			// before the removal wins over the recorded one.
			if (null != oldPopup && oldPopup == newPopup && oldFocus != _focus)
				Focus = oldFocus; // restore previous focus
			// If the recorded focus was rejected, the focus chosen by rediscovery is kept rather
			// than leaving none.
			if (null == _focus && null != lastFocus) // restore previous focus if we have lost it
				Focus = lastFocus;

			if (popup.Visible) 
				popup.Invalidate();
			ResetPrediction();
			OnPopupChanged(popup, false);
			return true;
		}

		/// <summary>
		/// Closes the topmost page only when it is a popup.
		/// </summary>
		public void ClosePopup()
		{
			Page top = this.TopPage;
			if (null != top && top.OpenAsPopup)
				top.Close();
		}

		/// <summary>
		/// Modal popups close first, then the remaining popups one at a time, each found afresh in
		/// the page list. The loop ends only as closing a popup takes it out of the list.
		/// </summary>
		public void CloseAllPopups()
		{
			CloseAllModals();
			Page	popup;
			while (null != (popup = FindOpenPopup()))
				popup.Close();
		}
		/// <summary>
		/// Prediction is suspended while a saved message window state is applied to the focused or
		/// the page's message window. The state is cleared once applied, so it is used only once.
		/// Outside Design mode, the predictors are then rebuilt from the buttons found in this
		/// window.
		/// </summary>
		public void RefreshPage(Page page)
		{
			if (null != ThePredictor)
				ThePredictor.SuspendPrediction();

			if (ApplicationMode.Design != Mode && null != _msgWndState)
			{
				MessageWindow		mw = MsgWnd;
				if (null == mw) mw = page.FindMessageWindow();
				// GetsOrSetsState gates the restore, so a message window that does not keep state
				// leaves the saved state for a later page.
				if (null != mw && mw.GetsOrSetsState())
				{
					mw.SetState(_msgWndState);
					_msgWndState = null;
				}
			}
			if (null != ThePredictor)
			{ // presetting predictors by reading and setting the page data...
				ThePredictor.FindButtons(this);
				ThePredictor.ResumePrediction();
			}
			page.Invalidate();
			page.RecomputeEmbeddedCode();
			if (null != MsgWnd && ApplicationMode.Design != Mode)
				MsgWnd.UpdatePredictors();
		}
		/// <summary>
		/// Focus is cleared first and then chosen in order: a focusable, accepting, visible message
		/// window on any listed page from the top down; then one among the window's direct
		/// children; then the first focusable, enabled, visible non-message child of the top page;
		/// then the top page itself if it is focusable. If none qualify, focus stays null.
		/// </summary>
		public void DiscoverTextFocus()
		{
			MessageWindow		mw = null;
			this.Focus = null;
			for (int i = _pageList.Count-1; i >= 0 && null == mw; i--)
			{
				PelteMex.Atom.Page listPage = _pageList[i].Page;
				if (null == listPage) continue;
				if (null != (mw = listPage.FindMessageWindow()))
				{
					if ((0 == (mw.Capabilities & Capability.Focusable)) || !mw.AcceptsFocusNow() || !mw.Visible)
						mw = null;
				}
				// The modal page is still searched, but the search stops there while a system
				// dialog is open, so focus cannot land on a page underneath it.
				if (listPage.Modal && InSystemDialog())
					break;
			}
			// Direct children must also be enabled, which the page-list search does not require.
			if (null == mw)
			{ // find MainWindow MessageWindow or first focusable input field on top MainWindow popup page
				foreach (Atom atom in Children)
				{
					if (null != mw) break;
					if (atom is MessageWindow)
					{ 
						mw = (MessageWindow) atom;
						if ((0 == (mw.Capabilities & Capability.Focusable)) || !mw.AcceptsFocusNow() || !mw.Enabled || !mw.Visible)
							mw = null;
					}
				}
			}
			if (null != mw)
			{
				this.Focus = mw;
				SetMsgWndPreferences(mw);
				return;
			}

			Page	page = TopPage;
			if (null == page)
			{
				this.Focus = null;
				return;
			}
			Atom		focusAtom = null;
			foreach (Atom atom in page.Children)
			{
				if (((0 != (atom.Capabilities & Capability.Focusable)) && atom.Enabled && atom.Visible) &&
					 atom.GetType() != typeof(MessageWindow))
				{
					focusAtom = atom;
					break;
				}
			}
			if (null == focusAtom)
			{
				if (0 != (page.Capabilities & Capability.Focusable))
				{
					Focus = page;
					return;
				}
			}
			Focus = focusAtom;
		}

		/// <summary>
		/// Drives both the animation and compute timers; OnModeChanged enables them only in Use
		/// mode.
		/// </summary>
		public void EnableAnimation(bool doEnable)
		{
			if (_animationTimer != null)
				_animationTimer.Enabled = doEnable;

			if (_computeTimer != null)
				_computeTimer.Enabled = doEnable;
		}

		/// <summary>
		/// True when any modal item is a SystemPopup or ButtonPanel. With no modals open, it is
		/// true only when the host itself is a SysPopupHost. With modals open but none of those
		/// types, it is false regardless of host.
		/// </summary>
		public bool InSystemDialog()
		{
			if (_modalStack.Count > 0)
			{
				foreach (ModalStackItem item in _modalStack)
				{
					if (null == item) continue;
					if (item.Atom is PelteMex.Atom.SystemPopup || item.Atom is PelteMex.Atom.ButtonPanel)
					{
						return true;
					}
				}
			}
			else if (_mainWindowHost is SysPopupHost)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the focused message window, or the current page's message window when nothing
		/// suitable has focus.
		/// </summary>
		public void ToggleChatMode()
		{
			MessageWindow		mw = MsgWnd;
			if (null == mw)
			{
				if (null == CurrentPage) return;
				mw = CurrentPage.FindMessageWindow();
			}
			if (null != mw)
				mw.ToggleChatMode();
		}

		/// <summary>
		/// An empty rect means the atom's own screen rectangle. Children later in the list than the
		/// atom's page are drawn above it, and any of those that merely intersects the rectangle
		/// counts as obscuring.
		/// </summary>
		public bool IsAtomObscured(Atom atom, Rectangle rect)
		{
			Page	page = atom.PageOf();
			if (null == page)
				return false;
			bool	obscure = false;
			if (rect == Rectangle.Empty)
				rect = atom.ScreenRect;
			// The first loop iterations only look for the atom's page; once it is passed, every
			// later child is tested.
			foreach (Atom child in _children)
			{
				if (obscure)
				{
					if (child.ScreenRect.IntersectsWith(rect))
						return true;
				}
				else if (child == page)
				{
					obscure = true;
				}
			}
			return false;
		}
		/// <summary>
		/// Reapplies the prediction setting for the current mode, rescans the buttons, forgets the
		/// previous context and refreshes the message window's predictors.
		/// </summary>
		public void ResetPrediction()
		{
			SetPredictionState();
			if (null != ThePredictor)
			{
				ThePredictor.FindButtons(this);
				ThePredictor.ClearPrevious();
			}
			if (null != MsgWnd)
				MsgWnd.UpdatePredictors();
		}

		public Page[] GetOpenPages()
		{
			return GetPageList(false);
		}
		public Page[] GetDirtyPages()
		{
			return GetPageList(true);
		}
		/// <summary>
		/// Stops at the first dirty page; null entries are skipped.
		/// </summary>
		public bool HasDirtyPages()
		{
			if (null == _pageList) return false;
			foreach (PageListItem item in _pageList)
			{
				Page page = item.Page;
				if (null == page) continue;
				if (page.IsDirty)	// if any pages are dirty, we can save...
					return true;
			}
			return false;
		}

		/// <summary>
		/// Empty or null text is ignored. The insert is bracketed by Pre/PostMsgWndInsert, with a
		/// smart space added and spoken.
		/// </summary>
		public void InsertMsgWndText(string text, string textToSpeak)
		{
			MessageWindow		mw = GetTextInsertionWindow();
			if (null == mw || null == text || text.Length <= 0) return;

			PreMsgWndInsert(mw, textToSpeak);
			mw.DoInsertText(text, false);
			PostMsgWndInsert(mw, true, true);
		}

		/// <summary>
		/// Opens an undo frame so the whole insertion undoes as one step. It speaks the given text
		/// with the current stem if any, then mutes speech for the insert itself. PostMsgWndInsert
		/// must follow to close the frame and resume prediction.
		/// </summary>
		public void PreMsgWndInsert(MessageWindow msgWnd, string textToSpeak)
		{
			if (null != ThePredictor)
				ThePredictor.SuspendPrediction();
			MessageWindow	mw = msgWnd;
			mw.OpenUndoFrame();

			if (textToSpeak != null)
				mw.EntrySpeakStemPlusText(textToSpeak);
			mw.SuppressSpeech = true;
		}

		/// <summary>
		/// When doAddSpace is set, speech is unmuted before SmartAddSpace only if speakWithSpace is
		/// set, so the space may trigger speech; otherwise the space is added silently. In every
		/// path, speech ends unmuted, the undo frame is closed and prediction resumes.
		/// </summary>
		public void PostMsgWndInsert(MessageWindow msgWnd, bool doAddSpace, bool speakWithSpace)
		{
			if (doAddSpace)
			{
				if (speakWithSpace)
					msgWnd.SuppressSpeech = false;
				msgWnd.SmartAddSpace();  // always 'speak on enter', if speechOnSpace
				msgWnd.SuppressSpeech = false;
			}
			else
				msgWnd.SuppressSpeech = false;
			MessageWindow	mw = msgWnd;
			mw.CloseUndoFrame();
			if (null != ThePredictor)
				ThePredictor.ResumePrediction();
			mw.UpdatePredictors();
		}

		/// <summary>
		/// Insertion needs a focused, enabled message window; otherwise callers silently do
		/// nothing.
		/// </summary>
		internal MessageWindow GetTextInsertionWindow()
		{
			return (null != MsgWnd && MsgWnd.Enabled) ? MsgWnd : null;
		}
		/// <summary>
		/// The key text is inserted as a key and no space is added. Text containing whitespace or
		/// sentence punctuation is spoken through PreMsgWndInsert.
		/// </summary>
		public void InsertMsgWndKey(string text)
		{
			MessageWindow		mw = GetTextInsertionWindow();
			if (null == mw || null == text || text.Length <= 0) return;
			if (null != ThePredictor)
				ThePredictor.SuspendPrediction();

			// Speak key name as part of message window entry.
			string	textToSpeak = HasWhiteSpaceOrPunc(text) ? text : null;
			PreMsgWndInsert(mw, textToSpeak);
			mw.DoInsertText(text, true);
			PostMsgWndInsert(mw, false, true);
		}
		/// <summary>
		/// Example: for "a" no character qualifies and the result is false; for " " whitespace
		/// returns true at the first character. A null string gives false.
		/// </summary>
		private bool HasWhiteSpaceOrPunc(string text)
		{
			if (null == text) return false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (Char.IsWhiteSpace(c))
					return true;
				if (LWDataManager.IsEndSentenceCharacter(c) || LWDataManager.IsMidSentenceCharacter(c))
					return true;
			}
			return false;
		}
		/// <summary>
		/// With bPreSelectStem, the partly typed word is selected and deleted first, so the symbol
		/// replaces it. With no symbol reference, the text is inserted plainly; otherwise it
		/// becomes a button entry carrying the symbol, sound and speech text.
		/// </summary>
		public void InsertMsgWndSymbol(SymbolReference symbolRef, string text, bool bPreSelectStem,
			bool bPostSmartAddSpace, string soundFile, string speechText)
		{
			MessageWindow		mw = GetTextInsertionWindow();
			if (null == mw) return;
			if (null == text) text = "";

			if (bPreSelectStem)
			{ // first select the existing word, and replace it
				mw.SelectStem(false);
				mw.DeleteSelection();
			}

			// A null speechText concatenates as an empty string, so " " is passed in that case.
			PreMsgWndInsert(mw, speechText + " ");
			if (null == symbolRef)
			{ // don't speak the text, just insert it.
				mw.InsertText(text);
			}
			else
			{
				mw.InsertButton(text, symbolRef, soundFile, speechText);
			}
			PostMsgWndInsert(mw, bPostSmartAddSpace, false);  // no need to speak since we did above
		}

		/// <summary>
		/// The predicted word is spoken before insertion, and a spoken smart space follows.
		/// </summary>
		public void InsertMsgWndPredictorWord(string text)
		{
			MessageWindow		mw = GetTextInsertionWindow();
			if (null == mw || null == text || text.Length <= 0) return;

			PreMsgWndInsert(mw, text);
			mw.InsertPrediction(text);
			PostMsgWndInsert(mw, true, true);
		}
		/// <summary>
		/// The whole phrase is spoken up front and no stem is spoken, then the phrase is inserted
		/// and a space added; PostMsgWndInsert adds no second space.
		/// </summary>
		public void InsertMsgWndPredictorPhrase(string text)
		{
			MessageWindow		mw = GetTextInsertionWindow();
			if (null == mw || null == text || text.Length <= 0) return;

			mw.EntrySpeakText(text);
			PreMsgWndInsert(mw, null);
			mw.InsertPhrasePrediction(text);
			mw.SmartAddSpace();
			PostMsgWndInsert(mw, false, true);
		}

		/// <summary>
		/// The keyboard page takes text input inside a system dialog, or anywhere when asked to;
		/// not while a keyboard is already open, which the user is told of when promptIfOpen.
		/// </summary>
		public bool UseKeyboardPageForInput(bool evenIfNoSystemDialog, bool promptIfOpen)
		{
			if (KeyboardManager.IsSystemKeyboardOpen())
			{
				if (promptIfOpen)
					ShowMessage("The keyboard is already open.", "OK");
				return false;
			}
			return evenIfNoSystemDialog || InSystemDialog();
		}
		/// <summary>
		/// Returns true only when all three checks pass; the preference check is skipped when
		/// checkPreference is false or no message window has focus.
		/// </summary>
		public bool DoSymbolButtonTextInsertion(bool checkPreference, string text)
		{
			// don't splurge if we don't prefer it.
			if (checkPreference && (null != MsgWnd) && !MsgWnd.Symbolate)
				return false;
			// Rule #4, Configurable..
			if ( KeyboardManager.IsSystemKeyboardOpen() )
				return false;

			// do not do the splurge on numbers or symbols
			if (MessageWindow.ContainsIllegalButtonText(text))
				return false;

			return true;
		}
		#endregion
		#region Shutdown stuff
		/// <summary>
		/// Shows a message box owned by this window with a single button.
		/// </summary>
		public void ShowMessage(string message, string buttonText)
		{
			AtomMessageBox.Show(this, message, buttonText);
		}

		public void OpenHomePage()
		{
			string pageString = LWDataManager.Settings.GetString("HomePage");

		}

		/// <summary>
		/// Always reports true; the video is shown as a modal dialog with the given overlay, sized
		/// by margin here or by the rectangle in the overload.
		/// </summary>
		public bool PopupVideo(string videoId, int margin, Color overlayColor)
		{
			VideoPopup p = new VideoPopup(this, videoId);
			p.ShowDialog(overlayColor, margin); 	// modal popup..
			return true;
		}
		public bool PopupVideo(string videoId, Rectangle rect, Color overlayColor)
		{
			VideoPopup p = new VideoPopup(this, videoId);
			p.ShowDialog(overlayColor, rect); 	// modal popup..
			return true;
		}
		/// <summary>
		/// An already open page that is a video player is reused; otherwise the app manager
		/// provides a player dialog. The file is loaded before the dialog is shown.
		/// </summary>
		public void OpenVideoPopup(string file)
		{
			IVideoPlayerDialog player = FindVideoPlayerDialog();
			if (null == player)
			{
				player = _appMngr.GetSystemDialog<IVideoPlayerDialog>(this);
			}
			player.PlayFile(file);
			player.ShowDlg();
		}

		/// <summary>
		/// These navigation methods ask the project context for a target and open it with history;
		/// a null target does nothing.
		/// </summary>
		public void NextPage()
		{
			MpsPage nextPage = _projContext.PageNext();
			if (null != nextPage) PageOpenHelper(nextPage, true);
		}

		public bool HasNextPage()
		{
			return (null != _projContext.PageNext());
		}
		
		public void PreviousPage()
		{
			MpsPage prevPage = _projContext.PagePrevious();
			if (null != prevPage) PageOpenHelper(prevPage, true);
		}

		public bool HasPreviousPage()
		{
			return (null != _projContext.PagePrevious());
		}

		public void FirstPage()
		{
			MpsPage firstPage = _projContext.PageFirst();
			if (null != firstPage) PageOpenHelper(firstPage, true);
		}

		public void LastPage()
		{
			MpsPage lastPage = _projContext.PageLast();
			if (null != lastPage) PageOpenHelper(lastPage, true);
		}

		/// <summary>
		/// Back and forward navigation opens without pushing history. False means no target, or the
		/// user cancelled the save prompt.
		/// </summary>
		public bool GoBackPage()
		{
			return( null != PageOpenHelper( _projContext.PageBack(), false ) );

		}

		public bool GoForwardPage()
		{
			return( null != PageOpenHelper( _projContext.PageForward(), false ) );
		}

		public bool HasPageBack()
		{
			return _projContext.HasPageBack();
		}
		public bool HasPageForward()
		{
			return _projContext.HasPageForward();
		}

		/// <summary>
		/// Opens the project's first page; an unknown path or an empty project does nothing.
		/// </summary>
		public void ProjectOpen(string projectPath)
		{
			MpsProject proj = _projContext.GetProjectRelative(projectPath);
			if (null != proj)
			{
				MpsPage page = proj.FirstPage();
				if (null != page)
					PageOpenHelper(page, true);
			}
		}

		/// <summary>
		/// resetChildren selects ResetAllVariables, which by its name covers child records too;
		/// otherwise only this project's variables are reset.
		/// </summary>
		public void ProjectReset(string projectPath, bool resetChildren, bool resetSavedVars)
		{
			MpsProject proj = _projContext.GetProjectRelative(projectPath);
			if (null != proj)
			{ // let helpers do the work
				if (resetChildren)
					proj.ResetAllVariables(resetSavedVars);
				else
					proj.ResetVariables(resetSavedVars);
			}
		}
		#endregion

		//
		// Overrides
		//

		public void OnPaint(PaintEventArgs e)
		{
			// The drawing context is reset to the clip rectangle of this paint before anything
			// draws.
			_dc.ResetClipping();
			_dc.SetClientSpace(null, e.ClipRectangle);
			// While blocked, only the background is painted and the children are skipped.
			if (this.BlockDrawing)
			{ // draw an empty screen until the DS has finished setup
				OnDraw(_dc);
				return;
			}
			Draw(_dc);
		}

		/// <summary>
		/// Sets fit mode, so later resizes keep refitting through DoFitPage, even when no page is
		/// open right now.
		/// </summary>
		public void FitCurrentPage()
		{
			_fitPage = true;
			Page	page = this.CurrentPage;
			if (null == page) return;
			// It's not clear why we are using float.MaxValue here but is probably
			// done for some historical reason
			FitPage(page, float.MaxValue, HorizontalJust.Left, VerticalJust.Top); // not sure if this is right
		}
		/// <summary>
		/// Derives a uniform scale from the page's bounding size and the window size, clamps it,
		/// then places the scaled page using hJust and vJust. Example: with maxScale 1 and a fit
		/// scale of 1.5, the scale becomes 1, so popups are only ever shrunk.
		/// </summary>
		private void FitPage(Page pg, float maxScale, HorizontalJust hJust, VerticalJust vJust)
		{
			Point		offset = new Point();
			PointF		scale = CalcFitScale(pg.BoundingBox.Size, this.Size, out offset);
			// A negative scale from CalcFitScale falls back to 1 on that axis.
			if (scale.X < 0f)
				scale.X = 1f;
			else if (scale.X > maxScale)
				scale.X = maxScale;
			if (scale.Y < 0f)
				scale.Y = 1f;
			else if (scale.Y > maxScale)
				scale.Y = maxScale;
			// The rectangle uses the page's Size, not its bounding box; only its scaled size
			// matters before JustifyRect positions it inside the window.
			Rectangle	rect = new Rectangle(0, 0, (int)(pg.Size.Width * scale.X), (int)(pg.Size.Height * scale.Y));
			PelteMex.Core.Common.JustifyRect(new Point(0, 0), hJust, vJust, this.BoundingBox, ref rect);
			pg.SetTransform(rect.Location, scale);
			this.Invalidate();
		}
		/// <summary>
		/// Leaves fit mode, so later resizes only recenter the page at this fixed scale.
		/// </summary>
		public void ScaleCurrentPage(PointF scale)
		{
			_fitPage = false;
			Page page = this.CurrentPage;
			if (null == page) return;

			if (scale != page.Scale) // don't operate unless required
				page.Scale = scale;
			CenterPage();
		}
		/// <summary>
		/// On a size change, the drawing context is resized and rebuilt against the host control
		/// before refitting, so the next paint has a buffer of the new size.
		/// </summary>
		public override void OnTransformChanged(AtomTransformType type)
		{
			if (0 != (type & AtomTransformType.Size))
			{
				_dc.Resize( this.Size );
				_dc.Create(_mainWindowHost.Control);
				DoFitPage();
			}
			base.OnTransformChanged(type);
		}

		public override void Invalidate()
		{
			Invalidate(this.LocalRect);
		}
		/// <summary>
		/// While suspended, the rectangle only grows the pending union. Example: (0,0,10,10) and
		/// (20,20,10,10) give (0,0,30,30), flushed once by ResumeDrawing.
		/// </summary>
		public override void Invalidate(Rectangle rect)
		{
			if (_suspendDrawingCount > 0)
			{
				if (_suspendRect.IsEmpty)
					_suspendRect = rect;
				else
					_suspendRect = Rectangle.Union(_suspendRect, rect);
				return;
			}

			if (null != _mainWindowHost)
			{
				// Each side grows by one pixel before it goes to the host. Example: (10,10,5,5)
				// becomes (9,9,7,7).
				rect.Inflate(1, 1);
				_mainWindowHost.Invalidate(rect);
			}
		}

		/// <summary>
		/// Forwards the change to the host and, when the child is a popup page, repositions it.
		/// </summary>
		public override void OnChildTransformChanged(Atom child, AtomTransformType type)
		{
			if (_suspendNotification) return;
			_mainWindowHost.OnChildTransformChanged(child, type);
			RescalePopup(child as Page);
		}
		/// <summary>
		/// A plain flag, not a count: nested suspends end at the first ResumeNotification.
		/// </summary>
		public void SuspendNotification()
		{
			_suspendNotification = true;
		}
		/// <summary>
		/// Because changes during the suspend were dropped, one synthetic size change for the
		/// current page is sent afterwards.
		/// </summary>
		public void ResumeNotification()
		{
			_suspendNotification = false;
			// simulate a size chance so everything gets rescaled right
			OnChildTransformChanged(CurrentPage, AtomTransformType.Size);
		}

		/// <summary>
		/// Only popup pages in the page list are rescaled. The flag makes any
		/// OnChildTransformChanged raised while scaling return at once instead of rescaling again.
		/// </summary>
		private void RescalePopup(Page page)
		{
			if (_inRescalePopup || null == page) return;
			if (!page.OpenAsPopup) return;
			try
			{
				_inRescalePopup = true;
				PageListItem	item = _pageList.Find(page);
				if (null != item)
					ScalePopup(item);
			}
			finally
			{
				_inRescalePopup = false;
			}
		}

		/// <summary>
		/// Returns true when a listener handled the event, which stops the caller's default
		/// dispatch.
		/// </summary>
		private bool OnMouseEvent(MouseActionType type, AtomMouseArgs atomArgs, MouseEventArgs origArgs)
		{
			// dont' bother if no listeners
			if (null == MouseAction) return false;

			// Listeners are called one by one because invoking a multicast delegate directly
			// returns only the last listener's result. The first true stops the rest.
			Delegate [] delList = MouseAction.GetInvocationList();
			if (null == delList || delList.Length == 0) return false;

			// for whatever reason we don't set ALL the events..
			foreach (MouseActionEvent ev in delList)
			{ 
				if (ev(type, atomArgs.atom, atomArgs.e, origArgs))
					return true;
			}
			return false; // not handled
		}

		/// <summary>
		/// A focusable target takes focus before it receives the press, so key input that follows
		/// already goes to it.
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
			AtomMouseArgs args = GetAtomMouseArgs(e, HitTestContext.MouseDown);

			if (OnMouseEvent(MouseActionType.Down, args, e))
				return;

			// The window itself is excluded, so a hit on the window does not re-enter its own
			// handler.
			if (null != args.atom && args.atom != this)
			{
				if ((0 != (args.atom.Capabilities & Capability.Focusable) && !args.atom.Focus))
					Focus = args.atom;
				args.atom.OnMouseDown(args.e);
			}
		}
		/// <summary>
		/// When the hovered atom changes, the old one gets a leave notice, and the new one may
		/// choose a cursor before its enter notice. Empty space restores the default cursor. The
		/// move is then forwarded to the target.
		/// </summary>
		public override void OnMouseMove(MouseEventArgs e)
		{
			AtomMouseArgs			args = GetAtomMouseArgs(e, HitTestContext.MouseMove);
			if (OnMouseEvent(MouseActionType.Move, args, e))
				return;

			if (_prevMouseAtom != args.atom)
			{
				if (null != _prevMouseAtom)
					_prevMouseAtom.OnMouseLeave();
				
				System.Windows.Forms.Cursor	newCursor = Cursor;
				System.Windows.Forms.Cursor oldCursor = newCursor;
				if (null != args.atom)
				{
					bool	suppress = false;
					args.atom.ClientCursor(args.e.Location, false, ref newCursor, ref suppress);
					args.atom.OnMouseEnter(e);
				}
				else
					newCursor = System.Windows.Forms.Cursors.Default;

				// The host cursor is assigned only when it actually changes.
				if (oldCursor != newCursor)
					Cursor = newCursor;
				_prevMouseAtom = args.atom;
			}
			if (null != args.atom && args.atom != this)
				args.atom.OnMouseMove(args.e);
		}
		public override void OnMouseUp(MouseEventArgs e)
		{
			AtomMouseArgs args = GetAtomMouseArgs(e, HitTestContext.MouseUp);

			if (OnMouseEvent(MouseActionType.Up, args, e))
				return;

			if (null != args.atom && args.atom != this)
			{
				args.atom.OnMouseUp(args.e);
			}

		}
		public override void OnMouseDoubleClick(MouseEventArgs e)
		{
			AtomMouseArgs args = GetAtomMouseArgs(e, HitTestContext.MouseDoubleClick);
			if (OnMouseEvent(MouseActionType.DoubleClick, args, e))
				return;

			if (null != args.atom && args.atom != this)
			{
				args.atom.OnMouseDoubleClick(args.e);
			}
		}
		public override void OnMouseWheel(MouseEventArgs e)
		{
			AtomMouseArgs args = GetAtomMouseArgs(e, HitTestContext.Unspecified);
			if (OnMouseEvent(MouseActionType.Wheel, args, e))
				return;
			if (null != args.atom && args.atom != this)
			{
				args.atom.OnMouseWheel(args.e);
			}
		}

		/// <summary>
		/// Without a selected atom, the target comes from a hit test: the MouseDown context for Up,
		/// the MouseMove context otherwise. A hit on nothing or on the window returns false. With a
		/// selected atom, the screen point is mapped into its local space.
		/// </summary>
		private bool GetSelectionData(OnSelectType type, Atom selected, int id, MouseEventArgs e, out AtomMouseArgs atomArgs)
		{
			if (null == selected)
			{
				atomArgs = GetAtomMouseArgs(e, (type == OnSelectType.Up) ? HitTestContext.MouseDown : HitTestContext.MouseMove);
				if (null == atomArgs.atom || atomArgs.atom == this)
					return false;
			}
			else
			{
				Point p = e.Location;
				selected.ScreenToLocal(ref p);
				atomArgs = new AtomMouseArgs();
				atomArgs.atom = selected;
				atomArgs.e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
			}
			return true;
		}
		/// <summary>
		/// Listeners may consume the selection first; otherwise focus moves to a focusable atom on
		/// Down, and the selected atom receives the event with local coordinates.
		/// </summary>
		public override void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e)
		{
			AtomMouseArgs		atomArgs;
			bool				gotAnAtom = GetSelectionData(type, selected, id, e, out atomArgs);
			// A Cancel still goes to listeners when nothing was hit, with default args, so they
			// can end a pending selection.
			if (!gotAnAtom && (OnSelectType.Cancel != type)) 
				return;
			// Up and Down map to the matching mouse actions; any other select type is reported as
			// SelectCancel.
			MouseActionType			action = (type == OnSelectType.Up) ? MouseActionType.Up : (type == OnSelectType.Down) ? MouseActionType.Down : MouseActionType.SelectCancel;
			if (OnMouseEvent(action, atomArgs, e))
				return;
			if (null == selected) return;

			if (OnSelectType.Down == type)
			{
				if ((0 != (selected.Capabilities & Capability.Focusable) && !selected.Focus))
					Focus = selected;
			}
			selected.OnSelect(type, selected, id, atomArgs.e);
		}

		/// <summary>
		/// The key delegate sees the key first; otherwise it goes to the focused atom, if any.
		/// </summary>
		public override void OnKeyDown(KeyEventArgs e)
		{
			if (null != KeyDelegate && KeyDelegate(e))
				return;
			if (null == _focus) return;
			_focus.OnKeyDown(e);
		}
		public override void OnKeyUp(KeyEventArgs e)
		{
			if (null != KeyDelegate && KeyDelegate(e))
				return;
			if (null == _focus) return;
			_focus.OnKeyUp(e);
		}
		public override void OnKeyPress(KeyPressEventArgs e)
		{
			if (null != KeypressDelegate && KeypressDelegate(e))
				return;
			// Characters are also withheld from a disabled focused atom, which key down and up do
			// not check.
			if (null == _focus || !_focus.Enabled) return;
			_focus.OnKeyPress(e);
		}

		/// <summary>
		/// The args are not used here; the call only updates the tracked drop target and sends its
		/// enter notice.
		/// </summary>
		public override void OnDragEnter(DragEventArgs e)
		{
			DragAndDropArgs args = GetDragAndDropArgs(e);
		}
		public override void OnDragOver(DragEventArgs e)
		{
			DragAndDropArgs	args = GetDragAndDropArgs(e);
			if (null != args.atom && args.atom != this)
			{
				args.atom.OnDragOver(args.e);
			}
		}
		public override void OnDragDrop(DragEventArgs e)
		{
			DragAndDropArgs	args = GetDragAndDropArgs(e);
			if (null != args.atom && args.atom != this)
			{
				args.atom.OnDragDrop(args.e);
			}
			// After a drop, the tracker is cleared so the next drag starts with a fresh enter.
			_prevDragAndDropAtom = null;
		}
		public override void OnDragLeave(EventArgs e)
		{
			// Only the tracked atom learns that the drag left; no hit test is done.
			if (null != _prevDragAndDropAtom) _prevDragAndDropAtom.OnDragLeave(e);
			_prevDragAndDropAtom = null;
		}

		//
		// Helpers
		//
		public bool IsRectOccluded(Rectangle screenRect, int testZ)
		{
			// Only children strictly above testZ are tested. Example: testZ 2 checks children from
			// index 3 up. A non-transparent child must fully contain the rectangle; a partial
			// overlap does not count.
			testZ++;
			if (null != Children && Children.Count > testZ)
			{
				for (int i = testZ; i < Children.Count; i++)
				{
					Atom child = Children[i];
					Rectangle rect = child.ScreenRect;
					// Only atoms that are not transparent can occlude.
					if (child.IsTransparent) continue;
					if (rect.Contains(screenRect)) 
						return true;
				}
			}
			return false;
		}

		public override void OnModeChanged(ApplicationMode oldMode, ApplicationMode newMode)
		{
			// Leaving Use mode stops sounds and scripts and saves the message window state for
			// Design mode. Entering Use mode from Design restores that state, resets variables and
			// restarts history. Prediction and the animation and compute timers follow the new
			// mode.
			if (null != _appMngr)
				_appMngr.SoundManager.HaltAllSounds();
			if (ApplicationMode.Use == oldMode)
				ProjectContext.StopAll();

			// If we are switching OUT of USE mode then
			// capture the state of the Message Window.
			if (ApplicationMode.Use == oldMode &&
				(ApplicationMode.Design == newMode) &&
				(null != MsgWnd && MsgWnd.GetsOrSetsState()))
			{
				// The state is captured only for a Use to Design switch, and only when a focused
				// message window keeps state.
				_msgWndState = MsgWnd.GetState();
			}
			ResetPrediction();
			EnableAnimation(ApplicationMode.Use == newMode);
			if (ApplicationMode.Design == oldMode && ApplicationMode.Use == newMode)
			{
				if (null != MsgWnd && MsgWnd.GetsOrSetsState() && null != _msgWndState)
					MsgWnd.SetState(_msgWndState);

				// Variables are reset without clearing saved ones, and history is cleared before
				// the current page is pushed as its only entry.
				_projContext.ResetAllVariables(false);
				_projContext.ClearPagehistory();
				// The open page is the history's first entry, so Back from the next returns to it.
				if (null != CurrentPage)
					_projContext.PushPage(CurrentPage.PageRecord);
			}
			else if (ApplicationMode.Use == oldMode && ApplicationMode.Design == newMode)
			{ // Design mode also needs persistent values, let helpers resave the values.
				_projContext.SaveAllPersistentVariables();
			}
			base.OnModeChanged(oldMode, newMode);
		}

		/// <summary>
		/// Every added child is activated, and focus is recomputed, which can move focus onto the
		/// new child.
		/// </summary>
		protected override void OnAddChild(Atom newChild)
		{
			if (null == newChild) return;
			newChild.OnActivate(true);
			DiscoverTextFocus();
		}
		/// <summary>
		/// The child is deactivated and focus recomputed before removal. This always allows the
		/// removal.
		/// </summary>
		protected override bool OnBeforeRemoveChild(Atom childToRemove)
		{
			if (null == childToRemove) return true;
			childToRemove.OnActivate(false);
			DiscoverTextFocus();
			return true;
		}

		/// <summary>
		/// Design mode fills the window with a cached tiled 32 by 32 bitmap whose faint lines at
		/// offsets 1 and 16 form a 16 pixel grid. Other modes fill with the host control's back
		/// color, or black without a host.
		/// </summary>
		protected override void OnDraw(PelteMex.Core.AtomDC dc)
		{
			if (ApplicationMode.Design == Mode)
			{
				if (null == _bkgBrush)
				{ // preparing the background tiled brush for the first time..
					// The bitmap is built once and kept in _bkgBrush, so later paints only fill.
					System.Drawing.Bitmap bmp = new Bitmap(32, 32);
					Graphics g = Graphics.FromImage(bmp);
					g.FillRectangle(SystemBrushes.Control, new Rectangle(0, 0, 32, 32));
					Pen p = new Pen(Color.FromArgb(64, SystemColors.ControlLightLight), 2.0f);
					g.DrawLine(p, 1, 1, 32, 1);
					g.DrawLine(p, 1, 16, 32, 16);
					g.DrawLine(p, 1, 1, 1, 32);
					g.DrawLine(p, 16, 1, 16, 32);
					g.Dispose();
					_bkgBrush = new TextureBrush(bmp, System.Drawing.Drawing2D.WrapMode.Tile);
				}
				dc.Graphics.FillRectangle(_bkgBrush, this.BoundingBox);
				return;
			}
			SolidBrush				winBrush = new SolidBrush((null != _mainWindowHost) ? _mainWindowHost.Control.BackColor : Color.Black);
			dc.Graphics.FillRectangle(winBrush, this.BoundingBox);
			winBrush.Dispose();
		}
		/// <summary>
		/// Children draw in list order, so later children appear on top. The result is DidDraw when
		/// any child drew.
		/// </summary>
		protected override Atom.DrawResult DrawChildren(AtomDC dc)
		{
			Atom.DrawResult		drawRes = DrawResult.NotNeeded;
			for (int i = 0; i < _children.Count; i++)
			{
				if (_children[i].InHiddenCell) continue;
				// The overlay is drawn only just before the last child, and only when that child
				// is the top modal atom with a non-zero alpha overlay. Everything drawn earlier
				// ends up under the tint.
				if ((i == (_children.Count-1)) && (_modalStack.Count > 0))
				{ // this is to fill the background color for the modal popups
					ModalStackItem		ms = _modalStack.Peek();
					Atom				child = ms.Atom;
						
					// filling the modal page's bounding box..
					// stick it above the root page...
					if (this._children[i] == child && ms.OverlayColor.A > 0)
					{
						SolidBrush		brush = new SolidBrush(ms.OverlayColor);
						// form fill the entire root page...
						Rectangle		rect = _pageList[0].Page.BoundingBox;
						// The tint covers the main page's bounds mapped into window coordinates,
						// not the whole window.
						Atom.MapRect(_pageList[0].Page, false, this, false, ref rect);
						dc.Graphics.FillRectangle(brush, rect);
						brush.Dispose();
					}
				}
				if (_children[i].Draw(dc) == DrawResult.DidDraw)
					drawRes = DrawResult.DidDraw;
			}
			return drawRes;
		}

		/// <summary>
		/// The window is the root, so nothing can occlude it.
		/// </summary>
		protected override bool isOccluded(List<Atom> occludeList)
		{
			return false;
		}

		/// <summary>
		/// With a modal open, only the top modal atom builds the screen model, so atoms under it
		/// cannot be reached. Otherwise every open popup, from the top down, goes into the occlude
		/// list before the normal walk.
		/// </summary>
		public override Atom AddToScreenModel(Atom target, List<ScreenModelItem> modelList, List<Atom> occludeList, Capability eCapabilities, ScreenModelFlags flags, Atom dragAtom)
		{
			if (_modalStack.Count > 0)
			{
				return _modalStack.Peek().Atom.AddToScreenModel(
					target, modelList, occludeList, eCapabilities, flags, dragAtom);
			}
			else if (_pageList != null)
			{ // add popups to the occlude list...
				for (int i = _pageList.Count-1; i >= 0; i--)
				{
					if (null != _pageList[i].Page && _pageList[i].Page.OpenAsPopup)
					{
						occludeList.Add(_pageList[i].Page);
					}
				}
			}
			
			return base.AddToScreenModel(target, modelList, occludeList, eCapabilities, flags, dragAtom);
		}

		/// <summary>
		/// Add a child to the atom tree without any treatment.
		/// </summary>
		/// <param name="page"></param>
		private void AddPopupChild(Page page)
		{
			// this is a bit more complex.
			// System keyboards should be the top z-order.
			if (page is SystemPopup // from the split keyboard or main keyboard item selection
				|| (this.KeyboardManager != null && KeyboardManager.IsCurrentSystemKeyboard(page)
				|| _children.Count == 0)) 
			{
				AddChild(page);
				return;
			}
			// System popups, the current system keyboard and the first child skip the duplicate
			// check; other pages are not added a second time.
			if (_children.Contains(page)) return;
			AddChild(page);
		}

		/// <summary>
		/// In Use mode, prediction follows the Prediction setting, which defaults to true. In every
		/// other mode it is forced off. Nothing changes when settings are not loaded.
		/// </summary>
		private void SetPredictionState()
		{
			if (null == LWDataManager.Settings) return;
			if (ApplicationMode.Use == _mainWindowHost.Mode)
			{
				if (null != ThePredictor)
					ThePredictor.DoPrediction = LWDataManager.Settings.GetBoolean("Prediction", true);
			}
			else if (null != ThePredictor)
			{ // in edit modes predictor is off so the lexicon is not messed up..
				ThePredictor.DoPrediction = false;
			}
		}
		/// <summary>
		/// Returns the first popup in page-list order, which is the oldest open popup.
		/// </summary>
		private Page FindOpenPopup()
		{
			foreach (PageListItem item in _pageList)
			{
				if (null != item.Page && item.Page.OpenAsPopup)
					return item.Page;
			}
			return null;
		}
		/// <summary>
		/// Each option falls back to its default when the setting is absent; only
		/// clear-after-speech defaults to off.
		/// </summary>
		private void SetMsgWndPreferences(MessageWindow mw)
		{
			if (null == mw) return;
			if (null == LWDataManager.Settings) return;
			mw.Autocapitalize = LWDataManager.Settings.GetBoolean("MsgWndAutocapitalize", true);
			mw.Autospace = LWDataManager.Settings.GetBoolean("MsgWndAutospace", true);
			mw.ClearAfterSpeech = LWDataManager.Settings.GetBoolean("MsgWndClearAfterSpeech", false);
			mw.SpeakOnEntry = LWDataManager.Settings.GetBoolean("MsgWndSpeakOnEntry", true);
		}
		/// <summary>
		/// Counts first so the array is exact, then fills it in list order, skipping null pages.
		/// bOnlyDirty keeps just the dirty ones.
		/// </summary>
		private Page[] GetPageList(bool bOnlyDirty)
		{
			int numPages = 0;
			if (null != _pageList)
			{
				foreach (PageListItem item in _pageList)
				{
					if (null != item.Page)
					{
						if (!bOnlyDirty || (bOnlyDirty && item.Page.IsDirty))
							numPages++;
					}
				}
			}
			Page[]	pages = new Page[numPages];
			if (0 == numPages) return pages;

			numPages = 0;
			foreach (PageListItem item in _pageList)
			{
				if (null != item.Page)
				{
					if (!bOnlyDirty || (bOnlyDirty && item.Page.IsDirty))
						pages[numPages++] = item.Page;
				}
			}
			return pages;
		}

		/// <summary>
		/// Draws a solid black caret into the given graphics when there is focus and a caret
		/// rectangle.
		/// </summary>
		private void DrawCaret(Graphics g)
		{
			if (null == g || null == _focus || _caretRect.IsEmpty) return;
			g.FillRectangle(Brushes.Black, _caretRect);
		}
		/// <summary>
		/// With updateScreen, this draws straight onto the host control: it fills the caret when
		/// draw is true, or repaints that area from the drawing context to erase it. Without
		/// updateScreen, it only draws into the given context, and never erases.
		/// </summary>
		private void DrawCaret(AtomDC dc, bool draw, bool updateScreen)
		{
			if (null == _focus || _caretRect.IsEmpty) return;
			if (updateScreen)
			{
				if (null == _mainWindowHost || null == _mainWindowHost.Control) return;
				// A temporary Graphics on the control is used so blinking does not need a full
				// paint; it is disposed after use.
				Graphics g = _mainWindowHost.Control.CreateGraphics();
				if (null == g) return;
				if (draw)
				{
					g.FillRectangle(Brushes.Black, _caretRect);
				}
				else
				{
					_mainWindow.DC.UpdateDisplay(g, _caretRect);
				}
				g.Dispose();
			}
			else if (null != dc && draw)
			{
				dc.Graphics.FillRectangle(Brushes.Black, _caretRect);
			}
		}

		#region Private timer methods
		/// <summary>
		/// Each tick flips the blink phase and draws or erases the caret directly on screen.
		/// </summary>
		private void _caretTimer_Elapsed(object sender, System.EventArgs e)
		{
			_caretVisible = !_caretVisible;
			DrawCaret(null, _caretVisible, true);
		}

		private void _computeTimer_Tick(object sender, System.EventArgs e)
		{
			this.RecomputeEmbeddedCode();
		}

		/// <summary>
		/// Listeners run only when the settings cache enables symbol animation.
		/// </summary>
		private void _animationTimer_Tick(object sender, System.EventArgs e)
		{
			if (null != OnAnimationTick && AppMngr.SettingsCache.DoSymbolAnimation)
				OnAnimationTick(this, System.EventArgs.Empty);
		}
		#endregion
		#region Focus Event Handlers
		// From forwarding onchatmodechanged from sub atoms so subscribers can easily be notified
		private void HandleChatModeChanged(object sender, System.EventArgs e)
		{
			if (OnChatModeChanged != null)
				OnChatModeChanged(this, System.EventArgs.Empty);
		}

		#endregion
		#region Private log preserve methods
		private void GrabMessageWindowState()
		{
			MessageWindow mW = MsgWnd;
			// The main window does not directly contain the message window
			// need to look at all the subatoms to see if one is there.
			// if it is, save off the message window state before teh current page
			// is reclaimed.
			if (null == mW && null != CurrentPage)
				mW = CurrentPage.FindMessageWindow();

			if (null != mW)
				_msgWndState = mW.GetState();
		}
		#endregion
		#region Page list maintenance methods
		/// <summary>
		/// Scans the page list for this exact atom.
		/// </summary>
		private bool InPageList(Atom atom)
		{
			foreach (PageListItem item in _pageList)
			{
				if (item.Page == atom) return true;
			}
			return false;
		}
		private void OnPrePageChange(Page curPage)
		{
			if (null != PrePageChanged)
				PrePageChanged(curPage);
		}
		private void OnPostPageChange(Page newPage)
		{
			if (null != PostPageChanged)
				PostPageChanged(newPage);
		}
		private void OnPopupChanged(Page popup, bool opened)
		{
			if (null != PopupChanged)
				PopupChanged(popup, opened);
		}
		#endregion
		#region CurrentVideo methods

		private IVideoPlayerDialog FindVideoPlayerDialog()
		{
			Page[] pages = GetOpenPages();
			foreach (Page p in pages)
			{
				if (p is IVideoPlayerDialog)
					return (IVideoPlayerDialog)p;
			}
			return null;
		}
		
		#endregion
		#region Rescaling methods
		/// <summary>
		/// The fitted rectangle is taken from AspectRect, and its longer side decides the ratio
		/// applied to both axes. Example: a 600 by 900 rectangle for a page of native height 450
		/// uses the height branch, giving 900 / 450 = 2.
		/// </summary>
		private PointF CalcFitScale(Size nativeSrcSize, Size destSize, out Point offset)
		{
			Rectangle rect = PelteMex.Core.Common.AspectRect(nativeSrcSize.Width, nativeSrcSize.Height,
				destSize.Width, destSize.Height, PelteMex.Core.HorizontalJust.Left, PelteMex.Core.VerticalJust.Top, true);
			offset = rect.Location;

			float		scale = 1f;
			// Equal sides take the width branch. A zero-sized rectangle falls through to a scale
			// of 1.
			if ((rect.Width >= rect.Height) && (0 != rect.Width))
				scale = (rect.Width / (float)nativeSrcSize.Width);
			else if ((rect.Height > rect.Width) & (0 != rect.Height))
				scale = (rect.Height / (float)nativeSrcSize.Height);
			else
				scale = 1f;
			return new PointF(scale, scale);
		}
		/// <summary>
		/// Notifications are suspended so the current page and each popup can be repositioned
		/// without each change rescaling popups again. ResumeNotification then sends one combined
		/// size change.
		/// </summary>
		public void DoFitPage()
		{
			SuspendNotification();
			if (_fitPage)
				FitCurrentPage();
			else
				CenterPage();
			ScalePopups();
			ResumeNotification();
		}
		private void ScalePopups()
		{
			for (int i = 0; i < _pageList.Count; i++)
			{
				PageListItem	popup = _pageList[i];
				ScalePopup(popup);
			}
		}
		/// <summary>
		/// The popup is placed by its stored offset and justification. If it then does not fit
		/// inside the current page's screen rectangle, it is shrunk to fit, never enlarged.
		/// </summary>
		private void ScalePopup(PageListItem popup)
		{
			Page			page = popup.Page;
			if (null == page || !page.OpenAsPopup)
				return;
			page.PositionPageInMainWindow(popup.Offset, popup.HJust, popup.VJust);
			Rectangle rect = this.CurrentPage.ScreenRect;
			if (!rect.Contains(page.ScreenRect))
			{
				this.FitPage(page, 1.0f, popup.HJust, popup.VJust);
			}
		}

		/// <summary>
		/// Nothing is done when the window has no size or no page; the offset is written only when
		/// it differs.
		/// </summary>
		private void CenterPage()
		{
			if (this.Size.IsEmpty) return;
			Page page = this.CurrentPage;
			if (null == page) return;
			Point		center = CalcCenterOffset(this.BoundingBox, page.Scale, page.Size);
			if (center != page.Offset)
				page.Offset = center;
			Invalidate();
		}
		/// <summary>
		/// The page is scaled first and then centered in the box. Example: a 400 by 300 page at
		/// scale 2 is treated as 800 by 600 before JustifyRect positions it.
		/// </summary>
		private static Point CalcCenterOffset(Rectangle boundingBox, PointF scale, Size size)
		{
			Rectangle rect = new Rectangle(0, 0, (int)(size.Width * scale.X), (int)(size.Height * scale.Y));
			PelteMex.Core.Common.JustifyRect(new Point(0, 0), HorizontalJust.Center, VerticalJust.Center, boundingBox, ref rect);
			return rect.Location;
		}
		#endregion

		#region IAtom
		public override object Clone()
		{
			// Cloning the window always throws InvalidOperationException.
			throw new System.InvalidOperationException("Why is somebody trying to Clone the MainWindow?");
		}
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// Sources that are not a MainWindow are ignored; otherwise the base copy runs.
			if (!(sourceAtom is MainWindow)) return;

			// the main window doesn't need to be cloned or copied right now
			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
		}

		/// <summary>
		/// On an explicit dispose, the timers are stopped and released, modal popups are closed,
		/// and every listed page is disposed before the list is dropped. The window's own
		/// predictor, keyboard manager and drawing context follow.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The timers, pages and drawing surface are other objects: a finalizer must not touch
			// them, as they may be finalized already.
			if (!disposing)
			{
				base.Dispose(disposing);
				return;
			}
			if (null != _caretTimer)
			{
				_caretTimer.Dispose();
				_caretTimer = null;
			}
			if (null != _animationTimer)
			{
				_animationTimer.Dispose();
				_animationTimer = null;
			}
			if (null != _computeTimer)
			{
				_computeTimer.Dispose();
				_computeTimer = null;
			}
			// Modal popups are closed while the page list still exists, before the pages are
			// disposed.
			CloseAllModals();

			if (null != _pageList)
			{
				foreach (PageListItem item in _pageList)
				{
					if (null != item.Page) 
						item.Page.Dispose();
				}
				_pageList.Clear();
				_pageList = null;
			}

			// Only a predictor set on this window is disposed; the application-wide one reached
			// through ThePredictor is left alone.
			if (null != _predictor)
			{
				_predictor.Dispose();
				_predictor = null;
			}

			if (null != _sysKeyboardMngr)
			{
				_sysKeyboardMngr.Dispose();
				_sysKeyboardMngr = null;
			}

			if (null != _dc)
			{
				_dc.Dispose();
				_dc = null;
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}
