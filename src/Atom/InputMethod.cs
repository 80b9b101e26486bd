/*
 * Base class for alternative input methods. It builds a screen model, a flat list of
 * ScreenModelItem entries taken from an atom tree, highlights entries in it, and turns a chosen
 * entry into a down/up selection pair sent to the base handler. A static factory maps an
 * InputMethodType to a subclass, and two helpers convert between the type and its display name.
 * Update calls the OnUpdate hook only while not suspended, and Draw paints each highlighted entry
 * through its atom using one shared HighlightInfo. HitTest builds the model lazily and Reset
 * empties it, so after a Reset the next hit test rebuilds it with the current flags.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.LWData;
using PelteMex.AppManager;
using PelteMex.Native;

namespace PelteMex.Atom
{
	public class InputMethod : InputHandler, IDisposable
	{
		#region constants
		public const string SETTING_HIGHLIGHTCOLOR = "HighlightColor";
		public const string SETTING_HIGHLIGHTSTYLE = "HighlightStyle";
		public const string SETTING_SWITCH1KEY = "Switch1Key";
		public const string SETTING_SWITCH2KEY = "Switch2Key";

		public static Color DEFAULT_HIGHLIGHTCOLOR = Color.FromArgb(128, Color.Red);
		public const HighlightStyle DEFAULT_HIGHLIGHTSTYLE = HighlightStyle.Outline;

		public const int DEFAULT_HIGHLIGHTWIDTH = 10;

		public const Keys DEFAULT_SWITCH1KEY = Keys.Left;
		public const Keys DEFAULT_SWITCH2KEY = Keys.Right;

		public static ScreenModelFlags DEFAULT_SCREENMODEL_FLAGS = ScreenModelFlags.Selectable | ScreenModelFlags.DragSource;
		#endregion


		#region static methods

		/// <summary>
		/// Types without a case give null. The reverse lookup maps any unmatched string, including
		/// "Simple Touch", to Null, so names round-trip.
		/// </summary>
		public static string InputMethodName(InputMethodType type)
		{
			string name = null;
			switch (type)
			{
				case InputMethodType.Null:
					name = "Simple Touch";
					break;
				case InputMethodType.TouchEnter:
					name = "Touch Enter";
					break;
				case InputMethodType.TouchExit:
					name = "Touch Exit";
					break;
				case InputMethodType.Scanning:
					name = "Scanning";
					break;
				case InputMethodType.MousePause:
					name = "Mouse Pause";
					break;
			}
			return name;
		}
		public static InputMethodType InputMethodFromName(string name)
		{
			InputMethodType type = InputMethodType.Null;
			switch (name)
			{
				case "Touch Enter":
					type = InputMethodType.TouchEnter;
					break;
				case "Touch Exit":
					type = InputMethodType.TouchExit;
					break;
				case "Scanning":
					type = InputMethodType.Scanning;
					break;
				case "Mouse Pause":
					type = InputMethodType.MousePause;
					break;
			}

			return type;
		}

		/// <summary>
		/// Null has no InputMethod object, so callers must handle a null result.
		/// </summary>
		public static InputMethod Factory(InputMethodType type, IInputHandler inputHandler, Atom atom)
		{
			switch (type)
			{
				case InputMethodType.Null:
					return null;
				case InputMethodType.TouchEnter:
					return new InputMethodTouchEnter(inputHandler, atom);
				case InputMethodType.TouchExit:
					return new InputMethodTouchExit(inputHandler, atom);
				case InputMethodType.Scanning:
					return new InputMethodScanning(inputHandler, atom);
				case InputMethodType.MousePause:
					return new InputMethodMousePause(inputHandler, atom);
				default:
					return null;
			}
		}

		#endregion

		#region members

		/// <summary>
		/// Flags HitTest uses when it rebuilds the model; Reset(flags) replaces them.
		/// </summary>
		protected ScreenModelFlags _modelFlags = DEFAULT_SCREENMODEL_FLAGS;
		bool _suspended;
		/// <summary>
		/// When true, each highlight change triggers a main window repaint.
		/// </summary>
		bool _autoUpdateHighlight;
		protected HotKey _switch1HotKey, _switch2HotKey;

		protected List<ScreenModelItem> _screenModel;

		protected InputMethodType _type;
		protected MainWindow _mainWindow = null;
		/// <summary>
		/// Set by DoSelection to the draggable atom just selected, and passed to AddToScreenModel
		/// only when a rebuild asks for DragTarget.
		/// </summary>
		protected Atom _modelDragAtom = null;

		/// <summary>
		/// One instance serves every highlighted item in Draw; its Style is overridden per item and
		/// then restored.
		/// </summary>
		protected HighlightInfo _highlightInfo;

		#endregion

		#region properties

		public InputMethodType Type
		{
			get { return _type; }
		}
		public bool IsSuspended
		{
			get { return _suspended; }
		}
		protected bool AutoUpdateHighlight
		{
			get { return _autoUpdateHighlight; }
			// The repaint happens before the flag is stored, so switching auto update on refreshes
			// the screen at once.
			set
			{
				if (value)
					UpdateScreen();

				_autoUpdateHighlight = value;
			}
		}

		#endregion

		#region constructors
		/// <summary>
		/// SetTarget runs first so ReloadSettings can reach the target's main window.
		/// ReloadSettings is virtual, so in a subclass its override runs here, before the subclass
		/// constructor has set _type.
		/// </summary>
		public InputMethod(IInputHandler inputHandler, Atom atom)
		{
			this.SetTarget(inputHandler, atom);

			_type = InputMethodType.Null;
			_autoUpdateHighlight = true;
			_screenModel = new List<ScreenModelItem>();

			ReloadSettings();
		}

		~InputMethod()
		{
			Dispose(false);
		}

		public override void SetTarget(IInputHandler targetHandler, Atom targetAtom)
		{
			base.SetTarget(targetHandler, targetAtom);

			// A null atom leaves _mainWindow unchanged, which is null for a fresh object.
			if (targetAtom == null)
				return;

			_mainWindow = targetAtom.MainWindow;
		}

		public virtual void ReloadSettings()
		{
			// The stored integer is cast straight to HighlightStyle, with 1 when unset. The colour
			// is stored as an ARGB integer and defaults to half-transparent red.
			HighlightStyle style = (HighlightStyle)LWDataManager.Settings.GetInteger(InputMethod.SETTING_HIGHLIGHTSTYLE, 1);
			int hilightColor = LWDataManager.Settings.GetInteger(InputMethod.SETTING_HIGHLIGHTCOLOR, InputMethod.DEFAULT_HIGHLIGHTCOLOR.ToArgb());

			_highlightInfo = new HighlightInfo(style, System.Drawing.Color.FromArgb(hilightColor), DEFAULT_HIGHLIGHTWIDTH);

			// Runs only while _type is still Null. That covers the plain base object and a
			// subclass's base constructor, and it binds both scan switch buttons to Keys.None.
			if (_type == InputMethodType.Null && _targetAtom != null)
			{
				Keys key1 = Keys.None;
				Keys key2 = Keys.None;

				_targetAtom.MainWindow.AppMngr.SetHotKey(key1, Keys.None, SysButton.ScanSelect1, true, out _switch1HotKey);
				_targetAtom.MainWindow.AppMngr.SetHotKey(key2, Keys.None, SysButton.ScanSelect2, true, out _switch2HotKey);
			}
		}

		public void Reset()
		{
			Reset(_modelFlags);
		}

		/// <summary>
		/// Emptying the model makes the next HitTest rebuild it with these flags.
		/// </summary>
		public virtual void Reset(ScreenModelFlags flags)
		{
			_modelFlags = flags;
			ClearScreenModel();
		}

		public void Update()
		{
			if (_suspended)
				return;

			OnUpdate();
		}
		
		public void Suspend()
		{
			_suspended = true;
		}

		/// <summary>
		/// Resume(true) also empties the model, so it is rebuilt on the next hit test.
		/// </summary>
		public void Resume(bool rebuild)
		{
			_suspended = false;

			if (rebuild)
				Reset();
		}
		
		/// <summary>
		/// Fills both the screen and atom-local rectangles of the item. The screen rectangle is
		/// then grown for outline or zoom styles.
		/// </summary>
		protected void SetHighlightBounds(ScreenModelItem item, HighlightInfo highlightInfo)
		{
			highlightInfo.ScreenBounds = item.BoundingBox;

			Rectangle local = item.BoundingBox;
			item.TargetAtom.ScreenToLocal(ref local);
			highlightInfo.LocalBounds = local;

			//outline is drawn half inside
			if (highlightInfo.Style == HighlightStyle.Outline)
			{
				//FreeformButton is a special case that works on a pixel level
				if (item.TargetAtom is FreeformButton)
					return;
				
				// The pen is centre-aligned, so half of its width falls outside the box. With
				// width 10, a 100x40 box at (50,50) becomes 110x50 at (45,45).
				int z = (int)(highlightInfo.OutlinePen.Width / 2);
				Rectangle r = highlightInfo.ScreenBounds;

				r.Inflate(z, z);

				highlightInfo.ScreenBounds = r;
			}
			else if (highlightInfo.Style == HighlightStyle.Zoom)
			{
				Rectangle br = _mainWindow.ScreenRect;
				Rectangle r = highlightInfo.ScreenBounds;

				// The zoom box is twice the item's size and centred on it. For r = (100,100,40,20)
				// this gives 80x40 at (80,90), before it is clamped inside the main window
				// rectangle.
				Rectangle z = new Rectangle(0, 0, r.Width * 2, r.Height * 2);
				z.Y = r.Y - (z.Height - r.Height) / 2;
				z.X = r.X - (z.Width - r.Width) / 2;

				if (z.Width > br.Width)
					z.Width = br.Width;

				if (z.X < 0)
					z.X = 0;
				else if (z.Right > br.Right)
					z.X = br.Right - z.Width;

				if (z.Y < 0)
					z.Y = 0;
				else if (z.Bottom > br.Bottom)
					z.Y = br.Bottom - z.Height;
				
				_highlightInfo.ScreenBounds = z;
			}
		}

		public void Draw(Graphics g)
		{
			if (g == null)
				return;

			// Only Style is ever overridden, so only it is saved and put back after each item.
			HighlightStyle prevStyle = _highlightInfo.Style;
			
			foreach (ScreenModelItem item in _screenModel)
			{
				if (!item.Highlighted)
					continue;

				// Default means use the configured style; any other override applies to this item
				// alone.
				if (item.HighlightStyleOverride != HighlightStyle.Default)
					_highlightInfo.Style = item.HighlightStyleOverride;

				_highlightInfo.AtomSubId = item.Identifier;

				SetHighlightBounds(item, _highlightInfo);

				item.TargetAtom.DrawHighlight(g, _highlightInfo);

				_highlightInfo.Style = prevStyle;
			}

			_highlightInfo.Style = prevStyle;

			// Runs after all highlights so subclass drawing sits on top of them.
			OnPostDraw(g);
		}

		protected virtual void OnUpdate()
		{
		}
		protected virtual void OnPostDraw(Graphics g)
		{
		}

		protected void UpdateScreen()
		{
			//the input methods can be constructed without a window
			if (_mainWindow != null)
				_mainWindow.MainWindowHost.UpdateScreen();
		}

		protected virtual void OnPreSelection()
		{
			Reset();
		}

		/// <summary>
		/// A null item yields a null target and identifier -1, and these are still sent down and
		/// up.
		/// </summary>
		protected virtual void DoSelection(ScreenModelItem item, MouseEventArgs e)
		{
			Atom target = null;
			int identifier = -1;

			if (item != null)
			{
				target = item.TargetAtom;
				identifier = item.Identifier;
			}

			// The drag atom is recorded before OnPreSelection, because the default OnPreSelection
			// resets the model.
			if (target != null &&
				(_modelFlags & ScreenModelFlags.DragSource) != 0 &&
				target.DragType != MovableObjectType.None)
				_modelDragAtom = target;
			else
				_modelDragAtom = null;

			OnPreSelection();

			base.OnSelect(OnSelectType.Down, target, identifier, e);

			// Pending WM_PAINT messages are dispatched so the window repaints after the down
			// event. The thread then blocks for 200 ms before the up event.
			ACC_EatPaints();
			System.Threading.Thread.Sleep(200);

			base.OnSelect(OnSelectType.Up, target, identifier, e);
		}


		/// <summary>
		/// When an event is requested for an entry with no atom, the method returns before the
		/// screen update; the flag is still changed.
		/// </summary>
		protected void HighlightItem(ScreenModelItem item, bool highlight, bool doHighlightEvent)
		{
			if (item == null)
				return;

			item.Highlighted = highlight;
			if (doHighlightEvent)
			{
				Atom atom = item.TargetAtom;

				if (atom == null)
					return;

				atom.OnHighlight(highlight, false, item);
			}

			if (AutoUpdateHighlight)
				UpdateScreen();
		}

		/// <summary>
		/// Clears only the flags; atoms get no OnHighlight call.
		/// </summary>
		protected void UnhighlightAll()
		{
			if (_screenModel.Count == 0)
				return;

			foreach (ScreenModelItem item in _screenModel)
				item.Highlighted = false;

			if (AutoUpdateHighlight)
				UpdateScreen();
		}

		protected void ClearScreenModel()
		{
			UnhighlightAll();
            _screenModel.Clear();
		}

		/// <summary>
		/// A null target falls back to the handler's own target atom. The drag atom is passed only
		/// when DragTarget is set.
		/// </summary>
		protected void RebuildScreenModel(Atom targetAtom, bool groupScan, ScreenModelFlags flags)
		{
			if (groupScan)
				flags |= ScreenModelFlags.GroupScan;

			ClearScreenModel();

			List<Atom> depends = new List<Atom>();

			if (targetAtom == null)
				targetAtom = _targetAtom;

			Atom dragAtom = (flags & ScreenModelFlags.DragTarget) != 0 ? _modelDragAtom : null;
			targetAtom.AddToScreenModel(targetAtom, _screenModel, depends, Capability.HitTestAllowLocked, flags, dragAtom);

			//group scans need to insert the children of a group
			if ((_screenModel.Count == 1) && groupScan)
			{
				ScreenModelItem item = _screenModel[0];
				// Flags are compared with ==, so an entry that has other flags besides IsGroup is
				// not expanded.
				if (item != null && item.Flags == ScreenModelItem.ItemFlags.IsGroup)
				{
					bool addGroupMembers = false;

					if ((flags & ScreenModelFlags.Selectable) != 0 &&
						item.TargetAtom.HasChildren)
					{
						foreach (Atom child in ((AtomOpen)item.TargetAtom).Children)
						{
							if (child.HasCapability(Capability.Selectable))
							{
								addGroupMembers = true;
								break;
							}
						}
					}
					else if ((flags & ScreenModelFlags.DragTarget) != 0)
					{
						addGroupMembers = true;
					}

					if (addGroupMembers)
					{
						_screenModel.Clear();
						item.TargetAtom.AddToScreenModel(item.TargetAtom, _screenModel, depends, Capability.HitTestAllowLocked, flags, dragAtom);
					}
				}
			}
		}

		/// <summary>
		/// The first entry in list order whose box contains the point wins, and its atom must also
		/// confirm the point. Null means no hit.
		/// </summary>
		protected ScreenModelItem HitTest(Point pt)
		{
			if (_screenModel.Count == 0)
				RebuildScreenModel(null, false, _modelFlags);

			foreach (ScreenModelItem item in _screenModel)
				if (item.BoundingBox.Contains(pt) && item.TargetAtom.ContainsScreenPoint(pt))
					return item;

			return null;
		}

		#endregion

		#region old Atom touch support

		/// <summary>
		/// Peeks at WM_PAINT without removing it, then removes and dispatches it. This repeats
		/// until none remain or 200 have been handled.
		/// </summary>
		private bool ACC_EatPaints()
		{
			const uint WM_PAINT = 0xF;
			NativeMethods.MSG msg = new NativeMethods.MSG();
			int nCount = 0;
			while (NativeMethods.PeekMessage(ref msg, 0, WM_PAINT, WM_PAINT, NativeMethods.PeekMessageOption.PM_NOREMOVE))
			{
				if (msg.message == WM_PAINT)
				{
					NativeMethods.PeekMessage(ref msg, 0, WM_PAINT, WM_PAINT, NativeMethods.PeekMessageOption.PM_REMOVE);
					NativeMethods.DispatchMessage(ref msg);
				}
				else
					return true;

				if (++nCount == 200)
					break;
			}
			return false;
		}


		#endregion

		#region dispose
		private InputMethod()
		{
		}

		private bool disposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Removes each switch hot key from the app manager at most once; later calls do nothing.
		/// Without a target atom the keys are left in place.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (_switch1HotKey != null && _targetAtom != null)
				{
					_targetAtom.MainWindow.AppMngr.RemoveHotKey(_switch1HotKey);
					_switch1HotKey = null;
				}

				if (_switch2HotKey != null && _targetAtom != null)
				{
					_targetAtom.MainWindow.AppMngr.RemoveHotKey(_switch2HotKey);
					_switch2HotKey = null;
				}

				disposed = true;
			}
		}
		#endregion

	}


	/// <summary>
	/// Carries the style, colour, pen, brush, bounds and sub-identifier handed to
	/// Atom.DrawHighlight.
	/// </summary>
	public class HighlightInfo : IDisposable
	{
		HighlightStyle _style;
		Color _color;
		SolidBrush _overlayBrush;
		Pen _outlinePen;
		Rectangle _screenBounds;
		Rectangle _localBounds;
		int _atomSubId;
		bool disposed;

		public Color Color { get { return _color; } }
		public SolidBrush OverlayBrush { get { return _overlayBrush; } }
		public Pen OutlinePen { get { return _outlinePen; } }


		public HighlightStyle Style { get { return _style; } set { _style = value; } }
		public int AtomSubId { get { return _atomSubId; } set { _atomSubId = value; } }
		public Rectangle ScreenBounds { get { return _screenBounds; } set { _screenBounds = value; } }
		public Rectangle LocalBounds { get { return _localBounds; } set { _localBounds = value; } }

		public HighlightInfo(HighlightStyle style, Color color, int width)
		{
			_style = style;
			_color = color;
			// For Color.Empty no brush or pen is created, so both properties return null.
			if (!_color.IsEmpty)
			{
				_overlayBrush = new SolidBrush(color);
				_outlinePen = new Pen(color, width);
				_outlinePen.Alignment = PenAlignment.Center;
				_outlinePen.DashStyle = DashStyle.Solid;
				_outlinePen.LineJoin = LineJoin.Miter;
			}
		}

		~HighlightInfo()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					if (_outlinePen != null)
						_outlinePen.Dispose();

					_outlinePen = null;

					if (_overlayBrush != null)
						_overlayBrush.Dispose();

					_overlayBrush = null;
				}

				disposed = true;
			}
		}

	}
}
