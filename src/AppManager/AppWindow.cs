/*
 * Hosts a project's page tree in a window and routes input, drawing and page events to the handler
 * for the current application mode. Raw keyboard and mouse events pass through a first-crack event
 * and the hot key list, then go to _inputHandler. That is either an input method wrapping the mode
 * handler or the mode handler itself, and the InputType setter keeps the choice in step with Mode.
 * Painting draws the main window between the handler's PreDraw and PostDraw, then composites the
 * back buffer, input-method overlays, the caret and windowless atoms onto the screen. Page edits
 * and reverts push frames onto the undo stack, whose navigation is reported back to the mode
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using PelteMex.Core;
using PelteMex.Atom;
using PelteMex.Interfaces;
namespace PelteMex.AppManager
{
	public class AppWindow : MainWndHost
	{
		/// <summary>
		/// Subscribers see every key-down before hot keys and the input handler; setting Handled
		/// ends processing there.
		/// </summary>
		public delegate void KeyDownFirstCrack(KeyEventArgs e);
		public event KeyDownFirstCrack onKeyDownFirstCrack;

		private AtomDC _doubleBuffer;
		/// <summary>
		/// True only while OnPaint draws, so UpdateScreen(Graphics) does not composite a half-drawn
		/// frame.
		/// </summary>
		private bool inPaint;
        private bool _firstPaint = false;

        private ProjectSys.MpsManager _projectMngr = null;
        public ProjectSys.MpsManager ProjectManager { get { return _projectMngr; } }
        /// <summary>
        /// True only when this window built its own manager from a file name; only then may
        /// OpenProject run and OnClosing close the manager.
        /// </summary>
        private bool _projectExclusive = false;
        public bool IsprojectExclusive { get { return _projectExclusive; } }

		private InputMethod _inputMethod;
		/// <summary>
		/// Null while the mode is None, which is the case only during construction, before Design
		/// is first set.
		/// </summary>
		public AppModeHandler CurrentModeHandler { get { return (Mode == ApplicationMode.None ? null : _modeHandler[(int)Mode]); } }
		public AppModeHandler GetModeHandler(ApplicationMode mode)
		{
			return _modeHandler[(int)mode];
		}
		/// <summary>
		/// One slot per mode, indexed by the mode's integer value and filled in the constructor;
		/// None has no slot.
		/// </summary>
		private AppModeHandler[] _modeHandler;
		/// <summary>
		/// These casts rely on the handler types the constructor places in each slot.
		/// </summary>
		public UseMode UseModeHandler { get { return (UseMode)_modeHandler[(int)ApplicationMode.Use]; } }
		public ModifyMode ModifyModeHandler { get { return (ModifyMode)_modeHandler[(int)ApplicationMode.Modify]; } }
		public DesignMode DesignModeHandler { get { return (DesignMode)_modeHandler[(int)ApplicationMode.Design]; } }

		private UndoRedoStack _undoStack;
		public UndoRedoStack UndoStack { get { return _undoStack; } }

		private ApplicationMode _mode;
		private ApplicationMode _prevAppMode;

		public override InputMethodType InputType
		{
			get { return (_inputMethod == null ? InputMethodType.Null : _inputMethod.Type); }
			set
			{
				// The old method is kept so it is disposed only after its replacement is
				// installed, and so its type can be compared for the change notification.
				InputMethod inputMethodOld = _inputMethod;

				if (_inputMethod != null)
				{
					_inputMethod.Reset();
				}

				// Create new input method (if InputMethodType.Null, should delete any current method)
				_inputMethod = InputMethod.Factory(value, null, _mainWindow);

				if (_inputMethod != null)
				{
					// The input method sits in front of the current mode handler and becomes the
					// receiver of every forwarded key and mouse event.
					_inputMethod.SetTarget(CurrentModeHandler, _mainWindow);
					_inputHandler = _inputMethod;
					_inputMethod.Reset();
				}
				else
				{
					// With no input method, events go straight to the mode handler; during
					// construction this can still be null.
					_inputHandler = CurrentModeHandler;
				}

				// Clean up old input method
				InputMethodType oldType = InputMethodType.Null;
				if(inputMethodOld != null)
				{
					oldType = inputMethodOld.Type;

					inputMethodOld.Dispose();
					inputMethodOld = null;
				}
				
				// Notifies only on a real change, e.g. entering Design when the method is already
				// Null sends nothing.
				if(oldType != value)
				{
					_mainWindow.OnInputMethodChanged(oldType, value);
				}
			}
		}
		/// <summary>
		/// Last hot key pressed and its tick count, used by OnKeyDown to swallow auto-repeat;
		/// OnKeyUp clears both.
		/// </summary>
		private Keys _curHotKey = Keys.None;
		private int _curHotKeyTime = 0;

		public override ApplicationMode Mode
		{
			get { return _mode; }
			set
			{
				// None is only the initial state and can never be set again.
				if (value == _mode || value == ApplicationMode.None)
				{
					return;
				}
				// The active handler may veto; a veto leaves mode, handlers and input method
				// untouched.
				if	(_mode != ApplicationMode.None && !CurrentModeHandler.OnModeSwitch(value))
				{
					return;
				}
				
				if (_mode != ApplicationMode.None)
				{
					CurrentModeHandler.OnStop(value);
				}

				// The order matters: _mode changes before InputType is set, so the setter's
				// SetTarget and _inputHandler pick up the new mode's handler.
				_prevAppMode = _mode;
				_mode = value;

				_mainWindow.OnModeChanged(_prevAppMode, _mode);
				_mainWindow.Invalidate();

                // Design mode has no input method; other modes rebuild the one stored in the
                // settings cache.
                if (_mode == ApplicationMode.Design)
                {
                    InputType = InputMethodType.Null;
                }
                else
                {
                    // Restore the input method after Design mode, and point it at the new mode's
                    // handler after any other mode
                    InputType = _appMngr.SettingsCache.InputMethodType;
                }

                // OnStart runs only after the input routing points at this handler.
                CurrentModeHandler.OnStart(_prevAppMode);

				if (_inputMethod != null)
				{
					_inputMethod.Reset();

				}
				AppMngr.AppUI.OnModeChanged(this, _prevAppMode, _mode);
			}
		}

		private AppWindow()
			: base(null, null, null, 0, 0, 0, 0, FormBorderStyle.None, null)
		{
			_mode = _prevAppMode = ApplicationMode.None;
		}
        /// <summary>
        /// Shares an existing manager without owning it, so OpenProject refuses and closing leaves
        /// the manager open.
        /// </summary>
        public AppWindow(
            AppMngr appMngr, ProjectSys.MpsManager projectMngr, int x, int y, int width, int height, FormBorderStyle borderStyle, bool topLevelWindow, string title)
            : this(appMngr, projectMngr, false, x, y, width, height, borderStyle, topLevelWindow, title)
        {
        }
		/// <summary>
		/// Builds and owns a new manager, so the exclusive flag is set before the project file is
		/// opened.
		/// </summary>
		public AppWindow(
			AppMngr appMngr, string projFileName, int x, int y, int width, int height, FormBorderStyle borderStyle, bool topLevelWindow, string title)
            : this(appMngr, new ProjectSys.MpsManager(), true, x, y, width, height, borderStyle, topLevelWindow, title)
		{
            OpenProject(projFileName);
		}
        public bool OpenProject(string projFileName)
        {
            // Returns false without opening anything when the manager is shared or no name is
            // given. If the version check fails, the project is closed again and false is
            // returned.
            if (!_projectExclusive || string.IsNullOrEmpty(projFileName))
                return false;
            _projectMngr.Open(projFileName);
            if (!_appMngr.AppUI.CheckFileVersion(_projectMngr))
            {
                _projectMngr.Close();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clamps a content scroll offset, which is never positive, so the content cannot move past
        /// its top-left corner or leave an empty margin. With content 1000 wide in an 800 wide
        /// window, bounds.Width is -200: -300 becomes -200 and 50 becomes 0. With content 600 wide,
        /// bounds.Width is 200, so any negative X is below it and Math.Min(200, 0) pins it to 0.
        /// </summary>
        public void ValidateScrollBounds(ref Point scroll)
		{
			Size contentSize = MainWindow.GetScrollSize();

			Size bounds = new Size(
				-(contentSize.Width - this.Bounds.Width),
				-(contentSize.Height - this.Bounds.Height));

            if (contentSize.Width == 0 || scroll.X > 0)
            {
                // don't allow content to ever move off right side of screen past 0
                scroll.X = 0;
            }
            else if (scroll.X < bounds.Width) // check that we aren't left of bounds
            {
                scroll.X = Math.Min(bounds.Width, 0);
            }

            if (contentSize.Height == 0 || scroll.Y > 0)
            {
                // don't allow content to ever move off top of screen past 0
                scroll.Y = 0;
            }
            else if (scroll.Y < bounds.Height) // check that we aren't above bounds
            {
                scroll.Y = Math.Min(bounds.Height, 0);
            }
		}

        private AppWindow(
            AppMngr appMngr, ProjectSys.MpsManager projectMngr, bool exclusive, int x, int y, int width, int height, FormBorderStyle borderStyle, bool topLevelWindow, string title)
            : base(appMngr, new ProjectSys.MpsContext(projectMngr, appMngr.ScriptEngine, null), null, x, y, width, height, borderStyle, title)
        {
			this.BackColor = Color.Black;

            
			this._projectMngr = projectMngr;
            _projectExclusive = exclusive;

			// The back buffer matches the client area; OnResize keeps it in step.
			_doubleBuffer = new AtomDC(this.ClientSize);

			this.TopLevel = topLevelWindow;
			this.AllowDrop = true;
			this.Name = "AppMngrHostPanel";

			_mainWindow.PrePageChanged += new MainWindow.PageChangeEvent(mainWindow_PrePageChanged);
			_mainWindow.PostPageChanged += new MainWindow.PageChangeEvent(mainWindow_PostPageChanged);
			_mainWindow.PopupChanged += new MainWindow.PopupChangeEvent(_mainWindow_PopupChanged);

			_modeHandler = new AppModeHandler[4];
			_modeHandler[(int)ApplicationMode.Use] = new UseMode(this, ApplicationMode.Use);
			_modeHandler[(int)ApplicationMode.Modify] = new ModifyMode(this, ApplicationMode.Modify);
			_modeHandler[(int)ApplicationMode.Design] = new DesignMode(this, ApplicationMode.Design);
			_modeHandler[(int)ApplicationMode.Swap] = new SwapMode(this, ApplicationMode.Swap);
			// Every handler is targeted at the main window and loads its state before any mode is
			// entered.
			for (int mode = 0; mode < _modeHandler.Length; mode++)
			{
				_modeHandler[mode].SetTarget(_mainWindow, _mainWindow);
				_modeHandler[mode].Load();
			}

			// Starts with no input method; the Design assignment below applies the input setting
			// for that mode.
			InputType = InputMethodType.Null;
			_undoStack = new UndoRedoStack();
			_undoStack.PreNavigate += new HistoryStack.PreNavigateEvent(UndoStack_PreNavigate);
			_undoStack.PostNavigate += new HistoryStack.PostNavigateEvent(UndoStack_PostNavigate);
			_undoStack.StackChanged += new HistoryStack.StackChangedEvent(UndoStack_StackChanged);

			// Resetting to None lets the Design assignment pass the same-mode check and skips the
			// veto and OnStop calls on a mode that never started.
			_mode = _prevAppMode = ApplicationMode.None;
			this.Mode = ApplicationMode.Design;
		}

		public bool CanSwitchMode()
		{
			// If a system modal dialog is shown, don't allow the mode switch 
			// or else the mouse may be unable to select design mode.
			return (!this._mainWindow.InSystemDialog());
		}
		protected override void OnLostFocus(EventArgs e)
		{
			// this is useful in case the focus is never sent to a mode handler
			this.CurrentModeHandler.OnLostFocus();
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Snapshots the top page into a named frame before an edit; with no top page nothing is
		/// recorded.
		/// </summary>
		public void SetUndoPoint(string name)
		{
			if (this.MainWindow.TopPage == null)
			{
				return;
			}

			// Create undo operation for page edit
			UndoFrame undoFrame = new UndoFrame(name);
			undoFrame.Add(this.MainWindow.TopPage);
			this._undoStack.Add(undoFrame);
		}
		public void OnPostPageChanged(Page newPage)
		{
		}

		public void CompleteOpenEditInPlace(bool doSave)
		{
			if (this.Mode != ApplicationMode.Design)
			{
				return;
			}

			((DesignMode) this.CurrentModeHandler).CompleteOpenEditInPlace(doSave);
		}

		public void PreDraw(AtomDC dc, Rectangle clipRectangle)
		{
			this.CurrentModeHandler.PreDraw(dc.Graphics);
		}
		public void PostDraw(AtomDC dc, Rectangle clipRectangle)
		{
			this.CurrentModeHandler.PostDraw(dc.Graphics);
		}

		public void OnSysButtonDown(SysButton eBtn)
		{
			HandleSystemButton(eBtn, true);
		}
		public void OnSysButtonUp(SysButton eBtn)
		{
			HandleSystemButton(eBtn, false);
		}

		public void ContextMenuOpenPage(string pgId)
		{
			// Only opens the page within the accessCore
			if (this.Mode != ApplicationMode.Design)
			{
				return;
			}

			((DesignMode) this.CurrentModeHandler).SelectionsRemoveAll(true);
			this._mainWindow.PageOpen(pgId);
		}
		public void PageRevert(Page page)
		{
			if (page == null)
			{
				return;
			}

			page.Revert();
			this._mainWindow.Invalidate();

			// The frame is added after the revert, so it holds the reverted page.
			UndoFrame undoFrame = new UndoFrame("Revert");
			undoFrame.Add(page);
			this._undoStack.Add(undoFrame);
		}

		/// <summary>
		/// Called during application event loop.
		/// </summary>
		public override bool OnIdle()
		{
			// call the input method update interval (used by scanning)
			if (this._inputMethod != null)
			{
				this._inputMethod.Update();
			}

			if (this._mainWindow == null)
			{
				return false;
			}

            // While the project context runs, it is updated until it stops returning Continue, and
            // the call returns true. Otherwise the main window advances with the current tick
            // count and the call returns false.
            ProjectSys.MpsContext pctx = _mainWindow.ProjectContext;
            if (pctx.IsRunning)
            {
                while (pctx.Update() == AseCore.Engine.AseUpdateResult.Continue);
                return true;
            }
            else if (_mainWindow != null)
            {
                _mainWindow.Update(Environment.TickCount);
            }

			return false;
		}

        protected override void OnClosing(CancelEventArgs e)
        {
            // Only a manager this window owns is closed here.
            if (_projectExclusive)
                _projectMngr.Close();
            base.OnClosing(e);
        }

		public override void OnChildTransformChanged(Atom.Atom child, AtomTransformType type)
		{
			CurrentModeHandler.OnChildTransformChanged(child, type);
			_appMngr.AppUI.OnChildTransformChanged(this, child, type);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			inPaint = true;

            if (!_firstPaint)
            {
                _firstPaint = true;
                Focus();
            }

			// While drawing is suspended, the area is invalidated again so it is painted later.
			if (!this._mainWindow.IsDrawingSuspended())
			{
                PreDraw(_mainWindow.DC, e.ClipRectangle);
				this._mainWindow.OnPaint(new PaintEventArgs(e.Graphics, e.ClipRectangle));
                PostDraw(_mainWindow.DC, e.ClipRectangle);
			}
			else
			{
				this._mainWindow.Invalidate(e.ClipRectangle);
			}

			// Cleared before compositing, since UpdateScreen returns early while the flag is set.
			inPaint = false;
			UpdateScreen(e.Graphics);
		}

		private void UpdateScreen(Graphics screen)
		{
			if (inPaint)
			{
				return;
			}
            

            // Compositing order: the main window's back buffer, then input-method extras, then the
            // caret, all drawn into the double buffer.
            Graphics dc = _doubleBuffer.BeginPaint(screen);

			// Copy back buffer to graphics object
			_mainWindow.DC.UpdateDisplay(dc);
			// Draw extra (scanning, etc.) items
			if (_inputMethod != null)
			{
				_inputMethod.Draw(_doubleBuffer.Graphics);
			}
            _mainWindow.TryDrawCaret(_doubleBuffer);
            
			// Outside Design mode, windowless atoms draw straight to the screen, and their areas
			// are left out of the clip so the buffer copy does not paint over them.
			if (this._mode != ApplicationMode.Design)
			{
				Region screenClip;
				UpdateWindowlessAtoms(screen, out screenClip);

				_doubleBuffer.EndPaint(screen, screenClip);
			}
			else
			{
				_doubleBuffer.EndPaint(screen);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// The buffer and input method are null after Dispose, and the buffer also until the
			// constructor assigns it.
			if (_doubleBuffer != null)
			{
				_doubleBuffer.Resize(this.ClientSize);
			}
			if (_inputMethod != null)
			{
				_inputMethod.Reset();
			}
		} 

		public override void UpdateScreen()
		{
			// Builds a temporary Graphics for an immediate repaint outside the paint cycle, and
			// disposes it afterwards.
			Graphics	g = this.CreateGraphics();
			UpdateScreen(g);
			g.Dispose();
		}
		public override void CancelLastDragDrop()
		{
			// Always goes to the Use handler, whatever the current mode.
			UseModeHandler.CancelLastDragDrop();
		}

		public override void OnPrePageEdit(Atom.Page page, string name)
		{
			if (page != null)
			{
				this.SetUndoPoint(name);
			}
		}
		public override void OnPostPageEdit(Atom.Page page, string name)
		{
			if (page == null)
			{
				return;
			}

			// In Design the handler finishes the edit; in other modes the page is saved at once.
			if (this.Mode == ApplicationMode.Design)
			{
				((DesignMode) this.CurrentModeHandler).PostPageEdit(page);
			}
			else
			{
				page.Save();
			}
		}

		public override void ReloadInputMethod()
		{
			if (_inputMethod != null)
			{
				_inputMethod.ReloadSettings();
			}
		}
		public override void ResetInputMethod()
		{
			if (_inputMethod != null)
			{
				_inputMethod.Reset();
			}
		}
		public override void ResetInputMethod(ScreenModelFlags flags)
		{
			if(_inputMethod != null)
			{
				_inputMethod.Reset(flags);
			}
		}

		public override void SuspendInputMethod()
		{
			if(_inputMethod != null)
			{
				_inputMethod.Suspend();
			}
		}
		public override void ResumeInputMethod(bool rebuild)
		{
			if(_inputMethod != null)
			{
				_inputMethod.Resume(rebuild);
			}
		}

		public override bool IsInputMethodSuspended()
		{
			return (_inputMethod != null && _inputMethod.IsSuspended);
		}

		public bool PreShutDown(bool prompt, bool allowCancel)
		{	
			// Any open in-place edit is ended without saving before all pages close; false means
			// the close was cancelled.
			this.DesignModeHandler.CompleteOpenEditInPlace(false);

			if (!this.MainWindow.PageCloseAll(prompt, allowCancel))
			{
				return false;
			}

			return true;
		}

		public override void Shutdown()
		{
			// call the appMngrHost save
			for (int mode = 0; mode < _modeHandler.Length; mode++)
			{
				_modeHandler[mode].Save();
			}

			base.Shutdown();
		}
		public override void UpdateMousePosition(MouseEventArgs e)
		{
			this.OnMouseMove(e);
		}

		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// Marks every key, including arrows and Tab, as an input key, so it reaches OnKeyDown
			// instead of being used for control navigation.
			e.IsInputKey = true;
			base.OnPreviewKeyDown(e);
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Key presses are dropped while a hot key is held, so its character never reaches the
			// handler.
			if (_curHotKey != Keys.None)
			{
				return;
			}

			_inputHandler.OnKeyPress(e);
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			HotKey hk = _appMngr.HotKeyList.Find(e);
			_curHotKey = Keys.None;
			_curHotKeyTime = 0;

			if (hk != null)
			{
				HandleSystemButton(hk.SysBtn, false);
				return;
			}

			_inputHandler.OnKeyUp(e);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (onKeyDownFirstCrack != null)
			{
				onKeyDownFirstCrack(e);

				if (e.Handled)
				{
					return;
				}
			}
			// Special case used for exiting the Teacher/Admin app
			if (_appMngr.HostProduct == ProductType.Xpress && _appMngr.Product == ProductType.Xpress && e.KeyCode == Keys.F7 && e.Modifiers == Keys.Control)
			{
				Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "DisableTaskMgr", 0, RegistryValueKind.DWord);
			}

			HotKey hk = _appMngr.HotKeyList.Find(e);
			
			if (hk != null)
			{
				int time = Environment.TickCount;
				// Swallows auto-repeat. The same hot key arriving within 1000 ms of the last one
				// refreshes the timestamp and does nothing, so repeats every 30 ms fire once. The
				// key fires again only after a 1000 ms gap or a key-up.
				if (e.KeyCode == _curHotKey && time - _curHotKeyTime < 1000)
				{
					_curHotKeyTime = time;
					return;
				}
				_curHotKey = e.KeyCode;
				_curHotKeyTime = time;

				HandleSystemButton(hk.SysBtn, true);
				return;
			}

			_inputHandler.OnKeyDown(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Mouse buttons can be hot keys too; a match skips the input handler.
			HotKey hk = _appMngr.HotKeyList.Find(e);

			if (hk != null)
			{
				HandleSystemButton(hk.SysBtn, true);
				return;
			}

			_inputHandler.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			HotKey hk = _appMngr.HotKeyList.Find(e);
			if (hk != null)
			{
				HandleSystemButton(hk.SysBtn, false);
				return;
			}

			_inputHandler.OnMouseUp(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// give the main window a handle to the CurrWindow, in case it needs it.
			_appMngr.AppUI.OnAppWinMouseMove(e);
			base.OnMouseMove(e);
		}
		protected override void Dispose(bool disposing)
		{
			// Base disposal runs first, then the input method and back buffer are released and
			// nulled.
			base.Dispose(disposing);

			if (_inputMethod != null)
			{
				_inputMethod.Dispose();
			}
			_inputMethod = null;

			if (_doubleBuffer != null)
			{
				_doubleBuffer.Dispose();
			}
			_doubleBuffer = null;
		}

		#region private methods

		/// <summary>
		/// For each windowless atom, collects the non-windowless atoms drawn above it and records
		/// each overlap in both screen and local coordinates. It then hands the list to the atom,
		/// removes visible atoms from screenClip and draws them. screenClip starts as the full
		/// client area.
		/// </summary>
		private void UpdateWindowlessAtoms(Graphics g, out Region screenClip)
		{
			List<WindowlessAtom> waList = new List<WindowlessAtom>();
			RecurGetAllWindowlessAtoms(_mainWindow, waList);

			screenClip = new Region(new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height));

			// Taken at most once per call, at the first occlusion of an atom that supports
			// overlays, and disposed at the end.
			Bitmap screenBmp = null; // a bitmap of the screen used by occlusions (if needed)

			foreach (WindowlessAtom wa in waList)
			{
				Page waPage = wa.PageOf();

				// calculate occlusions
				Rectangle waLocal = wa.WindowlessBounds; // a copy with necessary transforms
				Rectangle waScreenExcl = waLocal;
				wa.LocalToScreen(ref waScreenExcl);

				List<WindowlessAtom.WAOcclusion> occludes = new List<WindowlessAtom.WAOcclusion>();

				// get the first (only 1 needed) occlusion sensing atom on top
				_mainWindow.HitTest(waScreenExcl, Capability.HitTestAllFlags, true, delegate(Atom.Atom test)
				{
					if (test == wa) // we don't want to intersect with ourself
						return false;
					if (test is WindowlessAtom) // nor with other windowless atoms
						return false;
					
					// if the test atom is below us, we don't want it's screen area 
					Page testPage = test.PageOf();
					// Within one page, atoms at or below the windowless atom's z-order are
					// skipped; across pages, the pages' z-orders decide.
					if (testPage == waPage && test.ZOrder <= wa.ZOrder)
						return false;
					if (testPage != waPage && testPage.ZOrder <= waPage.ZOrder)
						return false;

					// For supporting atoms create an image of the screen when an occlusion is found
					if (wa.SupportsOverlay && screenBmp == null)
						screenBmp = _doubleBuffer.GetBitmap();

					// determine the occlusion rect in terms of the waLocal rect
					Rectangle testLocal = test.ScreenRect;
					wa.ScreenToLocal(ref testLocal);
					
					// interset with our area (with transforms applied)
					testLocal = Rectangle.Intersect(testLocal, waLocal);
					
					// we don't want to work with empty rects
					if (testLocal.Width == 0 || testLocal.Height == 0)
						return false;

					// remove the transforms to get the proper screen rect
					Rectangle test2 = testLocal;
					wa.LocalToScreen(ref test2);

					// save off the local and screen image
					occludes.Add(new WindowlessAtom.WAOcclusion(screenBmp, test2, testLocal));

					// Returning false every time makes HitTest visit every hit, so all occluders
					// are recorded.
					return false; // keep searching till we've exhausted the list
				});

				// set the occlusions on the window-less atoms; this actually does nothing if there are none
				wa.SetOcclusion(occludes.Count > 0 ? occludes : null);
				occludes.Clear(); // this is a clone, so let the garbage collector do its work

				// update the visible screen area
				if (wa.IsWindowlessVisible)
				{
					screenClip.Exclude(waScreenExcl);
				}

				// draw the item (if visible)
				if (wa.IsWindowlessVisible)
				{
					wa.DrawWindowless(g);
				}
			}

			if (screenBmp != null)
			{
				screenBmp.Dispose();
				screenBmp = null;
			}
		}
		private void RecurGetAllWindowlessAtoms(Atom.Atom startAtom, List<WindowlessAtom> list)
		{
			// Depth-first: a child's windowless atoms come before its descendants'. The cast
			// relies on any atom with children being an AtomOpen.
			if (!startAtom.HasChildren)
			{
				return;
			}
			foreach (Atom.Atom child in ((AtomOpen)startAtom).Children)
			{
				if (child.WindowlessAtoms != null) // non-null if supported
				{
					list.AddRange(child.WindowlessAtoms);
				}
				RecurGetAllWindowlessAtoms(child, list);
			}
		}

		private void HandleSystemButton(SysButton btn, bool down)
		{
			if (down)
			{
				if (btn == SysButton.ZoomIn || btn == SysButton.ZoomOut)
				{
					Page p = _mainWindow.CurrentPage;
					// Each press changes both scale axes by 0.1, e.g. 1.0 becomes 1.1 on ZoomIn;
					// with no current page nothing scales.
					float val = (btn == SysButton.ZoomIn ? 0.1f : -0.1f);
					
					if (p != null)
					{
						p.Scale = new PointF(p.Scale.X + val, p.Scale.Y + val);
					}
				}
				else if (btn == SysButton.ProjectSetup)
				{
					_appMngr.AppUI.OnProjectSetup();
				}
				// Zoom and setup buttons are still forwarded to the input handler; button-up only
				// forwards.
				_inputHandler.OnSysButtonDown(btn);
			}
			else
			{
				_inputHandler.OnSysButtonUp(btn);
			}
		}

		#endregion

		#region event handlers

		private void mainWindow_PrePageChanged(Page curPage)
		{
			if (CurrentModeHandler != null)
				CurrentModeHandler.OnPrePageChanged(curPage, false);
		}
		private void mainWindow_PostPageChanged(Page newPage)
		{
            if (CurrentModeHandler != null)
                CurrentModeHandler.OnPostPageChanged(newPage, false);
			// Page and popup changes reset the input method so it rebuilds against the new screen
			// content.
			ResetInputMethod();
		}
		private void _mainWindow_PopupChanged(Page popup, bool opened)
		{
			if (CurrentModeHandler != null)
				CurrentModeHandler.OnPopupChanged(popup, opened);
			ResetInputMethod();
		}
		private void UndoStack_PreNavigate()
		{
			// Undo navigation is reported with isEdit true, using whichever page is current at
			// that moment.
			CurrentModeHandler.OnPrePageChanged(_mainWindow.CurrentPage, true);
		}
		private void UndoStack_PostNavigate()
		{
			CurrentModeHandler.OnPostPageChanged(this._mainWindow.CurrentPage, true);
		}
		private void UndoStack_StackChanged()
		{
			_appMngr.AppUI.OnUndoChanged(this);
		}

		#endregion
	}
}
