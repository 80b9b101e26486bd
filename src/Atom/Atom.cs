/*
 * Abstract base for objects in the atom tree: it holds animated position, size, offset and scroll,
 * a theme property helper, script events, capability flags and the parent and child links. A
 * geometry change goes through TransformChanged, which rebuilds the local matrices in
 * UpdateTransform, then the screen matrix in OnTransformChanged, then tells the parent. Coordinate
 * mapping, hit testing and drawing all read those matrices, so they must be current before any
 * mapping. Children are reached by casting this atom to AtomOpen once HasChildren or
 * HasHitTestChildren is true. Persistence writes one XML element per atom; SaveDynamic wraps it
 * with the runtime class name so LoadDynamic can rebuild the right subclass through its MainWindow
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using PelteMex.AppManager;
using PelteMex.AseCore.Engine;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Native;
using ProjectSys;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
    public abstract class Atom : Animator, IScriptEventOwner, ICloneable, IDisposable, IInputHandler, IAtom, IPropertyPaneEditable, IThemeable, ICrawlerFeedback
    {
        /// <summary>
        /// Attribute and element names for the dynamic wrapper: the wrapper element records the
        /// concrete class name in one attribute and, in the other, the name of the child element
        /// that holds the atom's own XML.
        /// </summary>
        protected const string keyDynamicWrapper = "atomwrapper";
        protected const string keyDynamicClass = "class";
        protected const string keyDynamicKey = "key";

        /// <summary>
        /// Set only by ModalStart and cleared only by ModalEnd, in each case only after the main
        /// window accepts the add or remove.
        /// </summary>
        private bool _modal;
        /// <summary>
        /// Backing field for Parent; MyParent reads and writes it directly, skipping the
        /// RemoveChild, AddChild and OnSetParent steps that the Parent setter runs.
        /// </summary>
        private AtomOpen _parent;
        private Atom _owner;
        /// <summary>
        /// Re-entry guard for the Parent setter: while it is set, Parent reads as null and writes
        /// are ignored, so RemoveChild or AddChild calling back into Parent cannot recurse.
        /// </summary>
        private bool _atomReparentInProcess;
        /// <summary>
        /// Not null after construction or Load: Load clears it and builds an empty set when the XML
        /// has no events element, and the Events setter refuses null.
        /// </summary>
        private ScriptEvents _events;
        private bool _disposed;
        private bool _visible;
        /// <summary>
        /// Raw capability flags. The Capabilities getter masks Movable off under Grid or Fill
        /// parents, but this field keeps it, so the flag returns if the atom moves to a free-layout
        /// parent.
        /// </summary>
        private Capability _capabilities;
        /// <summary>
        /// Outer XML of the designer events element, kept as text and written back unchanged by
        /// Save.
        /// </summary>
        private string _designerEvents;
        /// <summary>
        /// Script-set values looked up by case-insensitive name. A full copy builds a new
        /// dictionary, so the two atoms hold separate tables, though the stored objects themselves
        /// are shared.
        /// </summary>
        private Dictionary<string, object> _customProperties;
        /// <summary>
        /// Version string written on the atom element and on each audio cue element.
        /// </summary>
        private readonly string _currentVersion = "1.0";
        /// <summary>
        /// Distance of this atom from its parent's client edges, recomputed by the BoundingBox
        /// setter whenever the atom has a parent.
        /// </summary>
        private Padding _padding;

        protected string _name;
        protected string _uniqueId;
        /// <summary>
        /// Inset taken off all four sides of the theme client rect by ClientRect.
        /// </summary>
        protected int _clientMargin;
        protected bool _enabled;
        protected bool _locked;
        protected bool _scannable;
        protected string _message;
        protected string _audioCue;
        protected string _rowColAudioCue;
        /// <summary>
        /// While layout is disabled, PendLayout records a change in _layoutChanged instead of
        /// laying out; re-enabling runs OnUpdateLayout once if anything was recorded.
        /// </summary>
        protected bool _layoutEnabled;
        protected bool _layoutChanged;
        protected MainWindow _mainWindow;
        /// <summary>
        /// The child of the main window this atom lives under, or the atom itself when it is
        /// directly parented to the main window; OnSetParent recomputes it and PageOf reads it.
        /// </summary>
        protected Atom _topAtom;
        /// <summary>
        /// Created only when an AppMngr is reachable at construction. ClientRect, Save,
        /// GetTextFormattingStyle and Theme test it for null; the other theme property accessors
        /// use it directly, so they need it to exist.
        /// </summary>
        protected ThemePropHelper _propHelper;
        /// <summary>
        /// Created on first use by OnAddWindowless; WindowlessAtoms reports an empty list as null.
        /// </summary>
        protected List<WindowlessAtom> _windowlessAtoms;
        /// <summary>
        /// _localMatrix maps local coordinates into the parent's client space, _localClientMatrix
        /// does the same for this atom's client coordinates, and _screenMatrix maps local
        /// coordinates to the screen; Draw replaces the screen matrix with the DC transform it
        /// draws with.
        /// </summary>
        protected Matrix _localMatrix;
        protected Matrix _localClientMatrix;
        protected Matrix _screenMatrix;
        /// <summary>
        /// Each animation holds a current value that the matching property rounds to whole pixels;
        /// the immediate setters call MoveTo with zero seconds so the value jumps at once.
        /// </summary>
        protected VectorAnimation _animScroll;
        protected VectorAnimation _animSize;
        protected VectorAnimation _animOffset;
        protected MovableObjectType _movableType;
        protected bool _isTarget;
        protected AtomTargetScanType _targetScanType;
        protected GroupScanType _groupScanType;
        protected AtomImage _bkgImage;
        protected bool _scrollable;
        protected AtomScrollVisibility _scrollVisibility;
        protected AtomSwipeStyle _swipeStyle;
        /// <summary>
        /// Smallest width and height the BoundingBox setter and Load accept, and the floor the
        /// instance ResizeRect passes on.
        /// </summary>
        protected int _minimumSize = 10;
        /// <summary>
        /// -1 is also what a non-copy clone resets to; Load turns a malformed saved value into 1.
        /// </summary>
        protected int _scanOrder = -1;
        /// <summary>
        /// Every host override bit starts set; Load falls back to All when the saved value cannot
        /// be parsed.
        /// </summary>
        protected HostOverrideFlags _hostOverrideFlags = HostOverrideFlags.All;
        /// <summary>
        /// Save writes the element only when this is non-empty.
        /// </summary>
        protected string _lclId = string.Empty;

        /// <summary>
        /// When set, a hidden atom is skipped by Draw in every mode, including the editing modes
        /// that otherwise show hidden atoms.
        /// </summary>
        public bool IsEmbedded;

        public event ModalEndedEvent ModalEnded;

        /// <summary>
        /// Keeps parameterless construction inside the class; LoadDynamic and NewCopyOrClone find
        /// and call the MainWindow overload by reflection instead.
        /// </summary>
        private Atom()
        {
        }

        public Atom(MainWindow mainWindow)
        {
            // A null main window means this atom is the main window; for any other type the cast
            // gives null, leaving _mainWindow null.
            if (mainWindow == null)
                mainWindow = this as MainWindow;
            _mainWindow = mainWindow;
            _animScroll = new VectorAnimation();
            _animSize = new VectorAnimation();
            _animOffset = new VectorAnimation();
            _localMatrix = new Matrix();
            _localClientMatrix = new Matrix();
            _screenMatrix = new Matrix();
            _events = new ScriptEvents(this);
            _visible = true;
            _enabled = true;
            _scannable = true;
            _layoutEnabled = true;
            // Starting capabilities. TopLevel is not among them; OnSetParent adds it when the
            // parent is the main window and removes it otherwise.
            Capabilities = Capability.Selectable | Capability.Editable | Capability.Modifiable | Capability.Movable | Capability.Saveable | Capability.Sizable;
            _customProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The helper starts on the default theme with this atom's ClassType and the System
            // group subclass 0; without an AppMngr no helper is made.
            if (AppMngr != null)
                _propHelper = new ThemePropHelper(this, AppMngr.DefaultTheme, ClassType, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0));
        }

        /// <summary>
        /// Runs only the non-disposing path, which marks the atom disposed without touching focus
        /// or mouse capture on the main window.
        /// </summary>
        ~Atom()
        {
            Dispose(false);
        }

        // The following are IAtom interface declarations, and unless noted otherwise, should *NOT* be overridden by subclasses.

        public virtual string XmlNode_ObjectProp
        {
            // Virtual hook for the element name that SaveDynamic records as the wrapper key and
            // Load(string) requires; the base returns the shared XmlNode_Object value.
            get { return XmlNode_Object; }
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ReadOnlyCollection<WindowlessAtom> WindowlessAtoms
        {
            get
            {
                // An empty list is reported as null too, so callers only need to test for null.
                if (_windowlessAtoms == null || _windowlessAtoms.Count == 0)
                    return null;
                return new ReadOnlyCollection<WindowlessAtom>(_windowlessAtoms);
            }
        }

        protected void NotifyScanChange()
        {
            // Asks the main window to rebuild its child rect data only in Use mode, and only when
            // this atom or any descendant is selectable.
            if (HasCapability(Capability.Selectable, true) && Mode == ApplicationMode.Use)
                _mainWindow.SetChildRectChanged();
        }

        /// <summary>
        /// Moves the atom without the size floor, transform rebuild, scan notification or padding
        /// update that the BoundingBox setter performs.
        /// </summary>
        public virtual void JustMoveXY(int x, int y)
        {
            _boundingBox = new Rectangle(x, y, _boundingBox.Width, _boundingBox.Height);
        }

        public virtual Rectangle ClientRect
        {
            get
            {
                // The theme supplies the client rect within LocalRect; without a helper it is the
                // full local rect. The client margin is then taken off every side: a 100x60 atom
                // with no helper and margin 5 gives (5,5,90,50).
                Rectangle rect;
                if (_propHelper != null)
                    rect = _propHelper.GetRect(ThemeRect.Client, LocalRect);
                else
                    rect = new Rectangle(0, 0, Size.Width, Size.Height);
                rect.Inflate(-_clientMargin, -_clientMargin);
                return rect;
            }
        }

        public virtual int ClientMargin
        {
            get { return _clientMargin; }
            set
            {
                // The margin changes the client rect, so layout is run now or pended until layout
                // is enabled again.
                _clientMargin = value;
                PendLayout();
            }
        }

        public virtual Rectangle OcclusionRect
        {
            get { return BoundingBox; }
        }

        /// <summary>
        /// The base has no text and returns null; ChunkText, AudioCue and Message fall back on it
        /// and treat null as no text.
        /// </summary>
        public virtual string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
        {
            return null;
        }

        public virtual void SetText(string text, bool isUserText, SymbolateType symbolateType)
        {
        }

        // Property pane support

        public virtual bool Selectable
        {
            get { return false; }
            set { }
        }

        public virtual string PropertySpeakText
        {
            get { return null; }
        }

        public virtual string PropertySymbol
        {
            get { return null; }
            set { }
        }

        public virtual HorizontalJust PropertyHorzJust
        {
            get { return HorizontalJust.Center; }
            set { }
        }

        public virtual VerticalJust PropertyVertJust
        {
            get { return VerticalJust.Center; }
            set { }
        }

        /// <summary>
        /// Converts between the theme color reference and a plain Color for the property pane;
        /// setting stores a fixed color reference in place of any theme-linked one.
        /// </summary>
        public virtual Color PropertyColor
        {
            get { return (Color)BgColor; }
            set { BgColor = (ThemeColorRef)value; }
        }

        /// <summary>
        /// Same conversion as PropertyColor, applied to the border color.
        /// </summary>
        public virtual Color PropertyBorderColor
        {
            get { return (Color)BorderColor; }
            set { BorderColor = (ThemeColorRef)value; }
        }

        public virtual ThemeIntRef PropertyBorderWidth
        {
            get { return BorderWidth; }
            set { BorderWidth = value; }
        }

        public virtual ThemeEnumRef<ShapeType> PropertyShape
        {
            get { return Shape; }
            set { Shape = value; }
        }

        public virtual bool MaintainAspect
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// HorizontalAlignment, VerticalAlignment, Padding and DataBinding are stored and saved
        /// here; Load restores them from their own elements.
        /// </summary>
        public HorizontalAlign HorizontalAlignment { get; set; }

        public VerticalAlign VerticalAlignment { get; set; }

        public Padding Padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        public int HorizontalPages { get; set; }

        public int VerticalPages { get; set; }

        public string DataBinding { get; set; }

        /// <summary>
        /// Each of the three flag accessors sets or clears one bit of _hostOverrideFlags, leaving
        /// the other bits as they are.
        /// </summary>
        public bool HostOverrideScrollVisibility
        {
            get { return (_hostOverrideFlags & HostOverrideFlags.ScrollVis) != 0; }
            set
            {
                if (value)
                    _hostOverrideFlags |= HostOverrideFlags.ScrollVis;
                else
                    _hostOverrideFlags &= ~HostOverrideFlags.ScrollVis;
            }
        }

        public bool HostOverrideSwipeStyle
        {
            get { return (_hostOverrideFlags & HostOverrideFlags.SwipeStyle) != 0; }
            set
            {
                if (value)
                    _hostOverrideFlags |= HostOverrideFlags.SwipeStyle;
                else
                    _hostOverrideFlags &= ~HostOverrideFlags.SwipeStyle;
            }
        }

        public bool HostOverrideScrollSize
        {
            get { return (_hostOverrideFlags & HostOverrideFlags.ScrollSize) != 0; }
            set
            {
                if (value)
                    _hostOverrideFlags |= HostOverrideFlags.ScrollSize;
                else
                    _hostOverrideFlags &= ~HostOverrideFlags.ScrollSize;
            }
        }

        public HostOverrideFlags HostOverrideFlags
        {
            get { return _hostOverrideFlags; }
            set { _hostOverrideFlags = value; }
        }

        public bool Scrollable
        {
            get { return _scrollable; }
            set { _scrollable = value; }
        }

        public AtomSwipeStyle SwipeStyle
        {
            get { return _swipeStyle; }
            set { _swipeStyle = value; }
        }

        public AtomScrollVisibility ScrollVisibility
        {
            get { return _scrollVisibility; }
            set { _scrollVisibility = value; }
        }

        public virtual string ChunkText
        {
            get
            {
                // Plain text without formatting, code or speech markup; null becomes an empty
                // string so callers can use the result directly.
                string text = GetText(GetTextType.Plain, false, false, false);
                if (text == null)
                    return "";
                return text;
            }
        }

        public virtual FontDescr PropertyFont
        {
            get { return null; }
            set { }
        }

        public virtual Color PropertyTextColor
        {
            get { return Color.Black; }
            set { }
        }

        public virtual Color PropertyTextBackgroundColor
        {
            get { return Color.Transparent; }
            set { }
        }

        public virtual int PropertySymbolateHgt
        {
            get { return -1; }
            set { }
        }

        public virtual SymbolateLocation PropertySymbolateLoc
        {
            get { return SymbolateLocation.OnBottom; }
            set { }
        }

        public virtual SymbolateWordType PropertySymbolateWhat
        {
            get { return SymbolateWordType.All; }
            set { }
        }

        public virtual List<string> PropertySymbolateWords
        {
            get { return null; }
            set { }
        }

        public virtual int PropertyLineLeading
        {
            get { return 0; }
            set { }
        }

        // Drag and drop / target support

        public virtual MovableObjectType DragType
        {
            get { return _movableType; }
            set
            {
                // Giving the atom any drag type also makes it selectable; setting None later does
                // not take Selectable away.
                _movableType = value;
                if (_movableType != MovableObjectType.None)
                    AddCapabilities(Capability.Selectable);
            }
        }

        public virtual bool IsTarget
        {
            get { return _isTarget; }
            set { _isTarget = value; }
        }

        public virtual AtomTargetScanType TargetScanType
        {
            get { return _targetScanType; }
            set { _targetScanType = value; }
        }

        public virtual bool IsTransparent
        {
            // Any background alpha below 255 counts as transparent, judged on the theme color's
            // current value.
            get { return BgColor.CurVal.A < 255; }
        }

        // Audio cue and message support

        public virtual string AudioCue
        {
            get
            {
                // With no stored cue, the atom's plain text stands in.
                if (string.IsNullOrEmpty(_audioCue))
                    return GetText(GetTextType.Plain, false, false, false);
                return _audioCue;
            }
            set
            {
                // Assigning the text that would be shown anyway while no cue is stored leaves the
                // field empty, so the cue keeps following later text changes rather than holding a
                // copy.
                if (string.IsNullOrEmpty(_audioCue) && value == GetText(GetTextType.Plain, false, false, false))
                    return;
                _audioCue = value;
            }
        }

        public virtual string RowColAudioCue
        {
            get
            {
                // Falls back to AudioCue, which in turn falls back to the plain text, so a row or
                // column cue is never null while the atom has text.
                if (string.IsNullOrEmpty(_rowColAudioCue))
                    return AudioCue;
                return _rowColAudioCue;
            }
            set { _rowColAudioCue = value; }
        }

        /// <summary>
        /// Exposes the stored cue without the text fallback, so null here means no cue was ever
        /// set.
        /// </summary>
        public virtual string RealAudioCue
        {
            get { return _audioCue; }
            set { _audioCue = value; }
        }

        public virtual string Message
        {
            get
            {
                // With no stored message, the speaking form of the text, with speech included, is
                // used.
                if (string.IsNullOrEmpty(_message))
                    return GetText(GetTextType.Speaking, false, false, true);
                return _message;
            }
            set { _message = value; }
        }

        public virtual string TextCue { get; set; }

        public virtual bool HasChildren
        {
            get { return false; }
        }

        public virtual bool HasHitTestChildren
        {
            // Hit testing and screen model building consult this rather than HasChildren, so a
            // subclass can hide its children from hit testing while still having them.
            get { return HasChildren; }
        }

        public virtual SmartSymLayout SymbolLayout
        {
            get { return SmartSymLayout.BottomCenter; }
            set { }
        }

        public virtual bool VisibleSelection
        {
            get { return true; }
        }

        // Hierarchy

        public Atom Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public AtomOpen MyParent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public virtual AtomOpen Parent
        {
            get
            {
                // Reads null while a reparent is under way, so code called back from RemoveChild
                // or AddChild sees the atom as detached.
                if (_atomReparentInProcess)
                    return null;
                return _parent;
            }
            set
            {
                // A nested set during a reparent is dropped, not queued.
                if (_atomReparentInProcess)
                    return;
                _atomReparentInProcess = true;
                try
                {
                    // Setting the same parent returns early; the finally block still clears the
                    // guard.
                    if (_parent == value)
                        return;
                    // Detaches from the old parent before attaching to the new one, so the atom is
                    // never listed under two parents; OnSetParent then recomputes top atom, main
                    // window, theme and screen matrix for the whole subtree.
                    if (_parent != null)
                        _parent.RemoveChild(this);
                    _parent = value;
                    if (_parent != null)
                        _parent.AddChild(this);
                    OnSetParent();
                }
                finally
                {
                    _atomReparentInProcess = false;
                }
            }
        }

        public ApplicationMode Mode
        {
            // Read from the host each time; this needs a main window, since MainWindowHost is null
            // without one.
            get { return MainWindowHost.Mode; }
        }

        public MainWindow MainWindow
        {
            get { return _mainWindow; }
        }

        public IMainWindowHost MainWindowHost
        {
            get
            {
                if (_mainWindow != null)
                    return _mainWindow.MainWindowHost;
                return null;
            }
        }

        public AppMngr AppMngr
        {
            get
            {
                if (_mainWindow != null)
                    return _mainWindow.AppMngr;
                return null;
            }
        }

        public Atom TopAtom
        {
            get { return _topAtom; }
        }

        public Cursor Cursor
        {
            get
            {
                if (_mainWindow == null)
                    return Cursors.Default;
                return _mainWindow.Cursor;
            }
            set
            {
                if (_mainWindow != null)
                    _mainWindow.Cursor = value;
            }
        }

        public bool Modal
        {
            get { return _modal; }
        }

        public string UniqueId
        {
            get { return _uniqueId; }
        }

        public int ZOrder
        {
            get
            {
                // An atom without a parent reports z-order 0; the setter does nothing in that
                // case.
                if (_parent == null)
                    return 0;
                return _parent.GetZOrderOfChild(this);
            }
            set
            {
                if (_parent != null)
                    _parent.SetZOrderOfChild(this, value);
            }
        }

        public Point Center
        {
            // Centre in parent coordinates from Position and unscaled Size; the halves are integer
            // divisions, so a 5x5 atom at (10,10) has centre (12,12).
            get { return new Point(Position.X + Size.Width / 2, Position.Y + Size.Height / 2); }
        }

        public int MinimumSize
        {
            get { return _minimumSize; }
        }

        public Rectangle LocalRect
        {
            get { return new Rectangle(0, 0, Size.Width, Size.Height); }
        }

        public Capability Capabilities
        {
            get
            {
                // Grid and Fill parents place their children themselves, so Movable is masked off
                // here while the stored flags keep it.
                Capability caps = _capabilities;
                if (_parent != null)
                {
                    if (_parent.LayoutType == AtomLayoutType.Grid || _parent.LayoutType == AtomLayoutType.Fill)
                        caps &= ~Capability.Movable;
                }
                return caps;
            }
            set { _capabilities = value; }
        }

        public virtual bool InHiddenCell
        {
            get
            {
                // A grid child whose column or row index is at or past the parent's column or row
                // count is hidden: in a 3-column, 2-row grid, (3,0) and (0,2) are hidden.
                if (_parent != null && _parent.LayoutType == AtomLayoutType.Grid)
                {
                    if (GridLocation.X >= _parent.GridColumns || GridLocation.Y >= _parent.GridRows)
                        return true;
                }
                return false;
            }
        }

        public bool Visible
        {
            get
            {
                // A hidden grid cell overrides the visible flag, whatever it holds.
                if (InHiddenCell)
                    return false;
                return _visible;
            }
            set
            {
                // Only a real change acts. The size notification refreshes the screen matrix, the
                // redraw clears or paints the area, and scan data is rebuilt because
                // AddToScreenModel skips invisible atoms unless told otherwise.
                if (_visible != value)
                {
                    _visible = value;
                    OnTransformChanged(AtomTransformType.Size);
                    Invalidate();
                    NotifyScanChange();
                }
            }
        }

        /// <summary>
        /// Walks the raw visible flags up to the root; unlike Visible, it ignores hidden grid
        /// cells.
        /// </summary>
        public bool IsVisible()
        {
            if (!_visible)
                return false;
            if (_parent == null)
                return true;
            return _parent.IsVisible();
        }

        public bool Hidden
        {
            get { return !Visible; }
            set { Visible = !value; }
        }

        public bool Enabled
        {
            get
            {
                // Disabled when this atom or any ancestor has its own flag off.
                if (!_enabled)
                    return false;
                return _parent == null || _parent.Enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    // OnEnabled walks the subtree; the redraw is skipped when this atom's own
                    // visible flag is off, and scan data is rebuilt either way.
                    _enabled = value;
                    OnEnabled(_enabled);
                    if (_visible)
                        Invalidate();
                    NotifyScanChange();
                }
            }
        }

        public bool Scannable
        {
            get { return _scannable; }
            set { _scannable = value; }
        }

        public bool Disabled
        {
            get { return !Enabled; }
            set { Enabled = !value; }
        }

        public bool Locked
        {
            get { return _locked; }
            set
            {
                // Locking also sends the atom to the back of its parent's z-order; unlocking does
                // not restore its old place.
                _locked = value;
                if (_locked)
                    SendToBack();
            }
        }

        public int ScanOrder
        {
            get { return _scanOrder; }
            set { _scanOrder = value; }
        }

        public GroupScanType GroupScanType
        {
            get { return _groupScanType; }
            set { _groupScanType = value; }
        }

        public virtual bool Selected { get; set; }

        public bool MouseCapture
        {
            get
            {
                // True only while the main window's capture is this very atom. Setting false
                // clears the capture even when another atom holds it.
                if (_mainWindow == null || _mainWindow.MouseCapture != this)
                    return false;
                return true;
            }
            set
            {
                if (_mainWindow != null)
                    _mainWindow.MouseCapture = value ? this : null;
            }
        }

        public bool Focus
        {
            get
            {
                // True only while the main window's focus is this very atom. Setting false clears
                // focus even when another atom holds it.
                if (_mainWindow == null || _mainWindow.Focus != this)
                    return false;
                return true;
            }
            set
            {
                if (_mainWindow != null)
                    _mainWindow.Focus = value ? this : null;
            }
        }

        public ScriptEvents Events
        {
            get { return _events; }
            set
            {
                // Null is refused with an exception because Save, HandleEvent and CanExecute use
                // the event set without checking.
                if (value == null)
                    throw new NullReferenceException("Events cannot be null.");
                _events = value;
            }
        }

        public AtomDC DC
        {
            // Needs a main window; unlike Graphics, it has no null check.
            get { return _mainWindow.DC; }
        }

        public Graphics Graphics
        {
            get
            {
                if (_mainWindow == null)
                    return null;
                return _mainWindow.DC.Graphics;
            }
        }

        // Layout support

        public bool LayoutPending
        {
            // Reports pending whenever layout is disabled, whether or not a change was actually
            // recorded.
            get { return !_layoutEnabled; }
        }

        public bool LayoutEnabled
        {
            get { return _layoutEnabled; }
            set
            {
                // Disabling clears any recorded change; enabling runs OnUpdateLayout only if
                // PendLayout was called while disabled. PasteStyle uses this to run at most one
                // layout for a whole paste.
                if (_layoutEnabled == value)
                    return;
                _layoutEnabled = value;
                if (!_layoutEnabled)
                    _layoutChanged = false;
                if (_layoutEnabled && _layoutChanged)
                    OnUpdateLayout();
            }
        }

        /// <summary>
        /// Read by InHiddenCell against the parent's grid size; set from the GridLoc element in
        /// Load.
        /// </summary>
        public Point GridLocation { get; set; }

        // Theme properties

        public virtual ThemeSubClassIdRef SubClassId
        {
            get { return _propHelper.SubClassId; }
            set { _propHelper.SubClassId = value; }
        }

        public virtual ThemeEnumRef<ShapeType> Shape
        {
            get { return _propHelper.Shape; }
            set
            {
                // A shape change can move the client rect, so layout runs now or is pended, as
                // with border width and client margin.
                _propHelper.Shape = value;
                PendLayout();
            }
        }

        // Background image support

        public virtual Size GetImageSize()
        {
            // Empty unless a normal-state background image exists; otherwise the symbol's native
            // pixel size.
            if (_bkgImage == null || !_bkgImage.HasStateImage(ControlState.Normal))
                return Size.Empty;
            SymbolReference symbol = _bkgImage.GetSymbolRef(AtomImageType.Normal);
            return new Size(symbol.NativeWidth, symbol.NativeHeight);
        }

        public SymbolReference GetBkgImage(AtomImageType type)
        {
            if (_bkgImage == null)
                return null;
            return _bkgImage.GetSymbolRef(type);
        }

        public void SetBkgImage(AtomImageType type, SymbolReference image)
        {
            // A null image clears only that state's slot and never creates the image holder; a
            // non-null image creates the holder on first use. The atom redraws either way.
            if (image == null)
            {
                if (_bkgImage != null)
                    _bkgImage.SetSymbolRef(type, null);
            }
            else
            {
                if (_bkgImage == null)
                    _bkgImage = new AtomImage();
                _bkgImage.SetSymbolRef(type, image);
            }
            Invalidate();
        }

        public SymbolReference BkgImage
        {
            get { return GetBkgImage(AtomImageType.Normal); }
            set { SetBkgImage(AtomImageType.Normal, value); }
        }

        public SymbolReference BkgImagePressed
        {
            get { return GetBkgImage(AtomImageType.Pressed); }
            set { SetBkgImage(AtomImageType.Pressed, value); }
        }

        public SymbolReference BkgImageHot
        {
            get { return GetBkgImage(AtomImageType.Hot); }
            set { SetBkgImage(AtomImageType.Hot, value); }
        }

        public AtomImageWrap BkgImageWrap
        {
            get
            {
                // Without an image holder the wrap reads as Stretch; setting it creates the
                // holder.
                if (_bkgImage == null)
                    return AtomImageWrap.Stretch;
                return _bkgImage.ImageWrap;
            }
            set
            {
                if (_bkgImage == null)
                    _bkgImage = new AtomImage();
                _bkgImage.ImageWrap = value;
                Invalidate();
            }
        }

        public virtual ThemeColorRef BgColor
        {
            get { return _propHelper.BgColor; }
            set { _propHelper.BgColor = value; }
        }

        public virtual ThemeEnumRef<ThemeGradient> BgGradient
        {
            get { return _propHelper.BgGradient; }
            set { _propHelper.BgGradient = value; }
        }

        public virtual ThemeColorRef BgGradientColor
        {
            get { return _propHelper.BgGradientColor; }
            set { _propHelper.BgGradientColor = value; }
        }

        public virtual ThemeColorRef BorderColor
        {
            get { return _propHelper.BorderColor; }
            set { _propHelper.BorderColor = value; }
        }

        public virtual ThemeIntRef BorderWidth
        {
            get { return _propHelper.BorderWidth; }
            set
            {
                _propHelper.BorderWidth = value;
                PendLayout();
            }
        }

        public virtual ThemeEnumRef<ThemeLineStyle> BorderStyle
        {
            get { return _propHelper.BorderStyle; }
            set { _propHelper.BorderStyle = value; }
        }

        public virtual Font Font
        {
            // Built from the theme's family, size and style on each read; the setter rounds the
            // point size to the nearest whole point, so 10.5pt is stored as 11 and 10.4pt as 10.
            get { return SystemFontManager.GetFont((string)_propHelper.FontFamily, (int)_propHelper.FontSize, (FontStyle)_propHelper.FontStyle); }
            set { SetThemePropFont(_propHelper, value); }
        }

        public virtual Color TextColor
        {
            get { return (Color)_propHelper.FontColor; }
            set { _propHelper.FontColor = (ThemeColorRef)value; }
        }

        public virtual Color TextBackgroundColor
        {
            get { return (Color)_propHelper.FontBgColor; }
            set { _propHelper.FontBgColor = (ThemeColorRef)value; }
        }

        // Geometry

        public Matrix ScreenMatrix
        {
            get { return _screenMatrix; }
        }

        /// <summary>
        /// Raw bounding box: the setter moves the position and size animations directly, with no
        /// minimum size, transform rebuild or notifications; Load and CopyOrClone use it while the
        /// atom is being set up.
        /// </summary>
        protected Rectangle _boundingBox
        {
            get { return new Rectangle(Position, Size); }
            set
            {
                _animPos.MoveTo(value.Location, 0f, AnimFlag.None);
                _animSize.MoveTo(new PointF(value.Width, value.Height), 0f, AnimFlag.None);
            }
        }

        public Rectangle BoundingBox
        {
            get { return new Rectangle(Position, Size); }
            set
            {
                Rectangle rect = value;
                // Width and height below _minimumSize are raised to it; with the default 10, a
                // 4x30 request becomes 10x30.
                if (rect.Width < _minimumSize)
                    rect.Width = _minimumSize;
                if (rect.Height < _minimumSize)
                    rect.Height = _minimumSize;
                _animPos.MoveTo(rect.Location, 0f, AnimFlag.None);
                _animSize.MoveTo(new PointF(rect.Width, rect.Height), 0f, AnimFlag.None);
                // The matrices are rebuilt and the parent told before the scan data is refreshed,
                // so the scan rebuild sees the new geometry.
                TransformChanged(AtomTransformType.Position | AtomTransformType.Size);
                NotifyScanChange();
                // Padding is measured from the parent's client rect: with a parent client of
                // (0,0,200,100) and a box of (10,20,50,30), padding becomes left 10, top 20, right
                // 140, bottom 50.
                if (_parent != null)
                {
                    Rectangle parentClient = _parent.ClientRect;
                    _padding.Left = rect.Left;
                    _padding.Top = rect.Top;
                    _padding.Right = parentClient.Right - rect.Right;
                    _padding.Bottom = parentClient.Bottom - rect.Bottom;
                }
            }
        }

        public override Point Position
        {
            get { return base.Position; }
            set
            {
                // The base animator moves the position; TransformChanged then rebuilds the
                // matrices and tells the parent.
                base.Position = value;
                TransformChanged(AtomTransformType.Position);
            }
        }

        public override PointF Scale
        {
            get { return base.Scale; }
            set
            {
                // Scale jumps at once through a zero-second ScaleTo, then the matrices are
                // rebuilt.
                base.ScaleTo(value, 0f, AnimFlag.None);
                TransformChanged(AtomTransformType.Scale);
            }
        }

        public override float Rotation
        {
            get { return base.Rotation; }
            set
            {
                base.Rotation = value;
                TransformChanged(AtomTransformType.Rotation);
            }
        }

        public string LCLID
        {
            get { return _lclId; }
            set { _lclId = value; }
        }

        public AtomTransformType SetTransform(Point? offset, PointF? scale)
        {
            // Changes only offset and scale, leaving rotation, position and size as they are.
            return SetTransform(offset, scale, null, null, null);
        }

        public AtomTransformType SetTransform(Point? offset, PointF? scale, float? rotation, Point? position, Size? size)
        {
            // Each argument is applied only when given and different from the current value, and
            // the result names exactly those that changed; TransformChanged runs once for all of
            // them, or not at all. Passing the current position and a new scale returns Scale
            // alone.
            AtomTransformType changed = AtomTransformType.None;
            if (position.HasValue && position.Value != Position)
            {
                changed |= AtomTransformType.Position;
                // The base members and animations are set directly so that the per-property
                // setters do not each rebuild the matrices.
                base.Position = position.Value;
            }
            if (offset.HasValue && offset.Value != Offset)
            {
                changed |= AtomTransformType.Offset;
                _animOffset.MoveTo(offset.Value, 0f, AnimFlag.None);
            }
            if (scale.HasValue && scale.Value != Scale)
            {
                changed |= AtomTransformType.Scale;
                base.Scale = scale.Value;
            }
            if (size.HasValue && size.Value != Size)
            {
                changed |= AtomTransformType.Size;
                _animSize.MoveTo(new PointF(size.Value.Width, size.Value.Height), 0f, AnimFlag.None);
            }
            if (rotation.HasValue && rotation.Value != Rotation)
            {
                changed |= AtomTransformType.Rotation;
                base.Rotation = rotation.Value;
            }
            if (changed != AtomTransformType.None)
                TransformChanged(changed);
            return changed;
        }

        public Size Size
        {
            get
            {
                // The animated size is rounded to whole pixels: a current size of 49.7 by 20.2
                // reads as 50x20.
                Point size = Point.Round(_animSize.Current);
                return new Size(size.X, size.Y);
            }
            set
            {
                _animSize.MoveTo(new PointF(value.Width, value.Height), 0f, AnimFlag.None);
                // Size jumps at once, without the minimum-size floor the BoundingBox setter
                // applies.
                TransformChanged(AtomTransformType.Size);
            }
        }

        public Point Offset
        {
            // The animated offset is rounded to whole pixels; it is added to the position when the
            // local matrix is built.
            get { return Point.Round(_animOffset.Current); }
            set
            {
                _animOffset.MoveTo(value, 0f, AnimFlag.None);
                TransformChanged(AtomTransformType.Offset);
            }
        }

        public Point Scroll
        {
            // The animated scroll is rounded to whole pixels; each child adds it when building its
            // own local matrix.
            get { return Point.Round(_animScroll.Current); }
            set
            {
                // Scrolling moves the children, not this atom, so only the children rebuild their
                // matrices; the atom's own matrices are left as they are.
                _animScroll.MoveTo(value, 0f, AnimFlag.None);
                if (HasChildren)
                {
                    ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                    if (children == null || children.Count == 0)
                        return;
                    foreach (Atom child in children)
                        child.TransformChanged(AtomTransformType.Scroll);
                }
            }
        }

        public ProjectSys.MpsFolder ProjectFolder
        {
            get
            {
                // The project folder of the page this atom belongs to, or null when it has no page
                // or the page has no record.
                Page page = PageOf();
                if (page != null && page.PageRecord != null)
                    return page.PageRecord;
                return null;
            }
        }

        // Visibility, enabling and z-order helpers

        public void Hide()
        {
            Visible = false;
        }

        public void Show()
        {
            Visible = true;
        }

        public void Enable()
        {
            Enabled = true;
        }

        public void Disable()
        {
            Enabled = false;
        }

        public void BringToFront()
        {
            if (_parent == null)
                return;
            // Passes int.MaxValue as the highest index and leaves the placement to the parent.
            _parent.SetZOrderOfChild(this, int.MaxValue);
        }

        public void SendToBack()
        {
            if (_parent == null)
                return;
            _parent.SetZOrderOfChild(this, 0);
        }

        public void BringUp()
        {
            if (_parent == null)
                return;
            // Moves one step relative to the current index; keeping the index in range is up to
            // the parent.
            _parent.SetZOrderOfChild(this, _parent.GetZOrderOfChild(this) + 1);
        }

        public void SendDown()
        {
            if (_parent == null)
                return;
            _parent.SetZOrderOfChild(this, _parent.GetZOrderOfChild(this) - 1);
        }

        // Moving and sizing

        public virtual void MoveBy(Point offset)
        {
            // Turns the relative move into an absolute one and reuses Move, so the same redraw and
            // notification path runs.
            offset.X += Position.X;
            offset.Y += Position.Y;
            Move(offset);
        }

        public virtual void Move(Point point)
        {
            // Keeps the current size and changes only the location.
            Rectangle rect = BoundingBox;
            rect.X = point.X;
            rect.Y = point.Y;
            UpdateBoundingBox(rect);
        }

        public virtual void Resize(int width, int height)
        {
            UpdateBoundingBox(new Rectangle(Position.X, Position.Y, width, height));
        }

        public void UpdateBoundingBox(Rectangle rect)
        {
            // The old area is invalidated before the change and the new area after it, so both the
            // uncovered and the newly covered pixels are repainted; the owner hears of the resize
            // in between.
            Invalidate();
            BoundingBox = rect;
            AfterResize();
            Invalidate();
        }

        public virtual bool DoesTheTextFit(int inSoManyLines)
        {
            return false;
        }

        public virtual void ResizeBoundingBox(Rectangle rect)
        {
            // Unlike UpdateBoundingBox, this only sets the box, with no invalidation and no owner
            // notification.
            BoundingBox = rect;
        }

        public void UpdateTransform()
        {
            // Scale first, then rotate about the centre of the scaled box, then translate by
            // position plus offset plus the parent's scroll; a 40x20 atom at scale 2 is rotated
            // about (40,20) before being moved into place.
            Point scroll = new Point();
            if (_parent != null)
                scroll = _parent.Scroll;
            Point center = new Point((int)(Size.Width * Scale.X / 2f), (int)(Size.Height * Scale.Y / 2f));
            _localMatrix.Reset();
            _localMatrix.Scale(Scale.X, Scale.Y, MatrixOrder.Append);
            _localMatrix.RotateAt(Rotation, center, MatrixOrder.Append);
            _localMatrix.Translate(Position.X + Offset.X + scroll.X, Position.Y + Offset.Y + scroll.Y, MatrixOrder.Append);
            // The client matrix applies the client-rect shift before the local matrix, so client
            // point (0,0) lands where local point (client.X, client.Y) does.
            Rectangle client = ClientRect;
            _localClientMatrix.Reset();
            _localClientMatrix.Multiply(_localMatrix);
            _localClientMatrix.Translate(client.X, client.Y);
        }

        // Coordinate conversion

        public void LocalToScreen(ref Point pPoint)
        {
            // Local coordinates go through the screen matrix; no target atom means the result is
            // in screen coordinates.
            MapPoint(this, false, null, false, ref pPoint);
        }

        public void LocalToScreen(ref Rectangle pRect)
        {
            MapRect(this, false, null, false, ref pRect);
        }

        public Rectangle ScreenRect
        {
            get
            {
                // Maps all four corners and takes their bounding box, so under rotation the result
                // is larger than the atom.
                Rectangle rect = LocalRect;
                MapRect(this, false, null, false, ref rect);
                return rect;
            }
        }

        public void ClientToScreen(ref Point pPoint)
        {
            MapPoint(this, true, null, false, ref pPoint);
        }

        public void ClientToScreen(ref Rectangle pRect)
        {
            MapRect(this, true, null, false, ref pRect);
        }

        public void ScreenToLocal(ref Point pPoint)
        {
            MapPoint(null, false, this, false, ref pPoint);
        }

        public void ScreenToLocal(ref Rectangle pRect)
        {
            MapRect(null, false, this, false, ref pRect);
        }

        public void ScreenToClient(ref Point pPoint)
        {
            MapPoint(null, false, this, true, ref pPoint);
        }

        public void ScreenToClient(ref Rectangle pRect)
        {
            MapRect(null, false, this, true, ref pRect);
        }

        public void ClientToParent(ref Point pPoint)
        {
            // Maps into the parent's local space, not its client space; ParentToClient reads from
            // that same space.
            MapPoint(this, true, _parent, false, ref pPoint);
        }

        public void ClientToParent(ref Rectangle pRect)
        {
            MapRect(this, true, _parent, false, ref pRect);
        }

        public void ParentToClient(ref Point pPoint)
        {
            MapPoint(_parent, false, this, true, ref pPoint);
        }

        public void ParentToClient(ref Rectangle pRect)
        {
            MapRect(_parent, false, this, true, ref pRect);
        }

        public Point LocalToClient(Point point)
        {
            // A plain subtraction of the client origin: with the client rect at (5,5), local point
            // (12,8) becomes (7,3).
            Rectangle client = ClientRect;
            point.X -= client.X;
            point.Y -= client.Y;
            return point;
        }

        public Point ClientToLocal(Point point)
        {
            Rectangle client = ClientRect;
            point.X += client.X;
            point.Y += client.Y;
            return point;
        }

        public bool ResizeRect(Rectangle rectOld, ref Rectangle rectNew, ref Point offset, ResizeMode resizeMode, bool bConstrained)
        {
            // Uses this atom's own minimum size as the floor.
            return ResizeRect(rectOld, ref rectNew, ref offset, resizeMode, bConstrained, _minimumSize);
        }

        // Hit testing

        public virtual bool ContainsLocalPoint(Point point)
        {
            // The base test is the full local rectangle.
            return LocalRect.Contains(point);
        }

        public bool ContainsParentPoint(Point point)
        {
            // The point is taken as being in the parent's local space and mapped into this atom's
            // local space first.
            MapPoint(_parent, false, this, false, ref point);
            return ContainsLocalPoint(point);
        }

        public bool ContainsScreenPoint(Point point)
        {
            MapPoint(null, false, this, false, ref point);
            return ContainsLocalPoint(point);
        }

        public virtual bool IntersectsWithScreenRect(Rectangle rect)
        {
            // Compares against the screen bounding box, so a rotated atom can report an
            // intersection at its empty corners.
            return ScreenRect.IntersectsWith(rect);
        }

        public Atom SelectionHitTest(Point point, ref Point pOffset, HitTestContext hitTestContext)
        {
            bool cancel;
            // Finds the selectable atom under a screen point, allowing locked ones, and rejects a
            // hit that cannot run now instead of looking under it for another.
            Atom hit = HitTest(point, ref pOffset, Capability.Selectable | Capability.HitTestAllowLocked, hitTestContext, null, out cancel);
            if (hit != null && !hit.CanExecute())
                return null;
            return hit;
        }

        public Atom HitTest(Point point, Capability eCapabilities, HitTestContext hitTestContext)
        {
            bool cancel;
            Point offset = new Point(0, 0);
            // The offset is discarded, as is the cancel flag in every public overload.
            return HitTest(point, ref offset, eCapabilities, hitTestContext, null, out cancel);
        }

        public Atom HitTest(Point point, ref Point pOffset, Capability eCapabilities, HitTestContext hitTestContext)
        {
            bool cancel;
            return HitTest(point, ref pOffset, eCapabilities, hitTestContext, null, out cancel);
        }

        public Atom HitTest(Point point, ref Point pOffset, Capability eCapabilities, HitTestContext hitTestContext, AtomCallbackDelegate verifyCallback)
        {
            bool cancel;
            return HitTest(point, ref pOffset, eCapabilities, hitTestContext, verifyCallback, out cancel);
        }

        private Atom HitTest(Point point, ref Point pOffset, Capability eCapabilities, HitTestContext hitTestContext, AtomCallbackDelegate verifyCallback, out bool cancel)
        {
            // Works in screen coordinates: the point is mapped into each atom's own space,
            // children are tried from the end of the list backwards, and the first child hit wins.
            // cancel is raised by a top-level atom that contains the point but that neither it nor
            // any child claims, and it stops the calling parent's child loop.
            cancel = false;
            // Atoms in hidden grid cells, disabled, hidden or locked atoms are skipped, along with
            // their whole subtree, unless the matching allow flag is passed.
            if (InHiddenCell)
                return null;
            if ((eCapabilities & Capability.HitTestAllowDisabled) == 0 && !_enabled)
                return null;
            if ((eCapabilities & Capability.HitTestAllowHidden) == 0 && !_visible)
                return null;
            if ((eCapabilities & Capability.HitTestAllowLocked) == 0 && _locked)
                return null;

            Point localPoint = point;
            MapPoint(null, false, this, false, ref localPoint);
            if (!ContainsLocalPoint(localPoint))
                return null;

            bool inClient = ClientRect.Contains(localPoint);
            // With HitTestClientRect, a point on the border or margin misses this atom entirely.
            if ((eCapabilities & Capability.HitTestClientRect) != 0 && !inClient)
                return null;

            // Children are tried only for points inside the client rect, so a point on the border
            // or margin can only hit this atom itself.
            bool testChildren = HasHitTestChildren && inClient;
            Atom hitAtom = null;
            Point hitOffset = new Point();
            // Stripping the option bits leaves just the capabilities the hit atom must have; an
            // empty set matches any atom.
            Capability caps = eCapabilities & ~Capability.HitTestAllFlags;
            bool noCaps = caps == Capability.None;
            bool capsMatch = false;
            if (Parent != null)
            {
                // The parent may narrow what it asks of this child; if it narrows a non-empty
                // request to nothing, the request becomes the option bits, which this atom matches
                // only if its own capabilities carry all of them.
                caps = Parent.FilterChildCaps(this, caps);
                if (!noCaps && caps == Capability.None)
                    caps = Capability.HitTestAllFlags;
            }
            if ((caps & Capabilities) == caps)
                capsMatch = true;

            if (testChildren)
            {
                // IgnoreSelf applies to this level only; children may be hit themselves.
                Capability childCaps = eCapabilities & ~Capability.HitTestIgnoreSelf;
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).HitTestChildren;
                for (int i = children.Count - 1; i >= 0; --i)
                {
                    if (!ShouldHitTestChild(children[i]))
                        continue;
                    bool childCancel;
                    Atom childHit = children[i].HitTest(point, ref hitOffset, childCaps, hitTestContext, verifyCallback, out childCancel);
                    // A cancelling child stops the search, so atoms listed before it are not
                    // tried.
                    if (childCancel)
                        break;
                    if (childHit != null)
                    {
                        hitAtom = childHit;
                        break;
                    }
                }
            }

            // This atom is the hit only when it matches, no child was hit, IgnoreSelf is not set
            // and the optional callback agrees.
            bool hitSelf = capsMatch && hitAtom == null && (eCapabilities & Capability.HitTestIgnoreSelf) == 0;
            if (hitSelf && verifyCallback != null && !verifyCallback(this))
                hitSelf = false;
            if (hitAtom == null && !hitSelf && (Capabilities & Capability.TopLevel) != 0)
                cancel = true;
            if (hitSelf)
            {
                hitAtom = this;
                // pOffset receives the point in the hit atom's local coordinates; when a child was
                // hit, the child's offset is passed up unchanged.
                hitOffset.X = localPoint.X;
                hitOffset.Y = localPoint.Y;
            }
            pOffset = hitOffset;
            return hitAtom;
        }

        public int HitTest(Rectangle rect, Capability eCapabilities, bool bCrossing, AtomCallbackDelegate callback)
        {
            // Counts atoms picked by a screen rectangle: with bCrossing, any atom the rectangle
            // touches; without it, only atoms wholly inside. The same skip flags as the point test
            // apply, and callback can veto each atom before it is counted.
            if (InHiddenCell)
                return 0;
            if ((eCapabilities & Capability.HitTestAllowDisabled) == 0 && !_enabled)
                return 0;
            if ((eCapabilities & Capability.HitTestAllowHidden) == 0 && !_visible)
                return 0;
            if ((eCapabilities & Capability.HitTestAllowLocked) == 0 && _locked)
                return 0;

            int count = 0;
            bool containsRect = false;
            Rectangle screenRect = ScreenRect;
            bool insideRect = rect.Contains(screenRect);
            if ((bCrossing && IntersectsWithScreenRect(rect)) || (!bCrossing && insideRect))
            {
                Capability caps = eCapabilities & ~Capability.HitTestAllFlags;
                bool noCaps = caps == Capability.None;
                if (Parent != null)
                {
                    caps = Parent.FilterChildCaps(this, caps);
                    if (!noCaps && caps == Capability.None)
                        caps = Capability.HitTestAllFlags;
                }
                if ((eCapabilities & Capability.HitTestIgnoreSelf) == 0 && (caps & Capabilities) == caps)
                {
                    // When crossing and the selection rectangle lies wholly inside this atom, the
                    // atom is held back and counted only if no descendant was counted, so a drag
                    // inside a container picks its children first.
                    if (bCrossing && screenRect.Contains(rect))
                        containsRect = true;
                    else if (callback == null || callback(this))
                        count++;
                }
            }

            bool testChildren = HasChildren;
            // Children are searched only when the rectangle lies wholly inside this atom; when the
            // atom is wholly inside the rectangle, it alone is counted.
            if (insideRect || !screenRect.Contains(rect))
                testChildren = false;
            if (testChildren)
            {
                Capability childCaps = eCapabilities & ~Capability.HitTestIgnoreSelf;
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = children.Count - 1; i >= 0; --i)
                {
                    if (ShouldHitTestChild(children[i]))
                        count += children[i].HitTest(rect, childCaps, bCrossing, callback);
                }
            }
            if (containsRect && count == 0)
            {
                if (callback == null || callback(this))
                    count++;
            }
            return count;
        }

        protected virtual bool isOccluded(List<Atom> occludeList)
        {
            // Only entries that come before this atom, or before one of its ancestors, are
            // considered; the first whose screen rect fully contains this atom's screen rect hides
            // it.
            if (occludeList == null || occludeList.Count <= 0)
                return false;
            foreach (Atom occluder in occludeList)
            {
                if (occluder == this)
                    break;
                if (HasAncestor(occluder, true))
                    break;
                if (occluder.ScreenRect.Contains(ScreenRect))
                    return true;
            }
            return false;
        }

        public Atom ScanGroupHitTest(Point point)
        {
            // Returns the innermost scan group under a screen point: children are tried from the
            // end of the list backwards, and this atom is returned only when no child matched and
            // it is a scan group itself.
            if (!HasHitTestChildren)
                return null;
            Point localPoint = point;
            MapPoint(null, false, this, false, ref localPoint);
            if (!ContainsLocalPoint(localPoint))
                return null;
            Atom hit = null;
            ReadOnlyCollection<Atom> children = ((AtomOpen)this).HitTestChildren;
            for (int i = children.Count - 1; i >= 0; --i)
            {
                hit = children[i].ScanGroupHitTest(point);
                if (hit != null)
                    break;
            }
            if (hit != null)
                return hit;
            if (IsScanGroup(ScreenModelFlags.Selectable))
                return this;
            return null;
        }

        public bool IsScanGroup(ScreenModelFlags flags)
        {
            // Only open containers qualify: a drag target when DragTarget is asked, or, for
            // Selectable, a container that accepts children but is not selectable itself.
            if (!(this is AtomOpen))
                return false;
            if ((flags & ScreenModelFlags.DragTarget) != 0 && _isTarget)
                return true;
            if ((flags & ScreenModelFlags.Selectable) != 0 && !HasCapability(Capability.Selectable) && HasCapability(Capability.AcceptChildren))
                return true;
            return false;
        }

        public bool IsScannable()
        {
            // Selectable atoms and draggable atoms can be scanned directly; other containers only
            // as groups.
            if (HasCapability(Capability.Selectable) || _movableType != MovableObjectType.None)
                return true;
            return IsScanGroup(ScreenModelFlags.Selectable);
        }

        public virtual Atom AddToScreenModel(Atom target, List<ScreenModelItem> modelList, List<Atom> occludeList, Capability eCapabilities, ScreenModelFlags flags, Atom dragAtom)
        {
            // Builds the list that scanning or dragging steps through. Without GroupScan, each
            // qualifying atom adds itself and the result is null. With GroupScan, a qualifying
            // atom returns itself instead, and its parent passes a single child group up as it is
            // or becomes the group itself once a second child group appears.
            if ((eCapabilities & Capability.HitTestAllowDisabled) == 0 && !Enabled)
                return null;
            if ((eCapabilities & Capability.HitTestAllowHidden) == 0 && !Visible)
                return null;
            if ((eCapabilities & Capability.HitTestAllowLocked) == 0 && _locked)
                return null;
            // An occluded atom is dropped before anything else, and its children are not visited.
            if (isOccluded(occludeList))
                return null;

            Capability caps = eCapabilities & ~Capability.HitTestAllFlags;
            bool addSelf = false;
            bool noCaps = caps == Capability.None;
            // Target scan settings matter only while the host's input method is scanning.
            bool isScanning = MainWindowHost != null && MainWindowHost.InputType == InputMethodType.Scanning;

            // The target itself is left out of the list unless drag targets are being collected,
            // though its children are still visited.
            if (target != this || (flags & ScreenModelFlags.DragTarget) != 0)
            {
                if (Parent != null)
                {
                    caps = Parent.FilterChildCaps(this, caps);
                    if (!noCaps && caps == Capability.None)
                        caps = Capability.HitTestAllFlags;
                }
                bool qualifies = false;
                if (noCaps || (caps & Capabilities) == caps)
                {
                    // Roles are tried in this order, and only the first whose flag is requested is
                    // checked: a movable selectable atom as drag source, a target that can take
                    // dragAtom and is not scan-disabled while scanning as drag target, or a
                    // selectable atom that can run now as plain selectable.
                    if ((flags & ScreenModelFlags.DragSource) != 0 && _movableType != MovableObjectType.None && HasCapability(Capability.Selectable))
                        qualifies = true;
                    else if ((flags & ScreenModelFlags.DragTarget) != 0 && _isTarget && (!isScanning || _targetScanType != AtomTargetScanType.Disable))
                    {
                        if (dragAtom == null || CanAddChild(dragAtom))
                            qualifies = true;
                    }
                    else if ((flags & ScreenModelFlags.Selectable) != 0 && HasCapability(Capability.Selectable) && CanExecute())
                        qualifies = true;
                }
                if (qualifies)
                {
                    if ((flags & ScreenModelFlags.GroupScan) != 0)
                    {
                        // In group scanning the drag target itself is still added, while any other
                        // qualifying atom returns itself at once without visiting its children.
                        if ((flags & ScreenModelFlags.DragTarget) != 0 && target == this)
                            addSelf = true;
                        else
                            return this;
                    }
                    // A top-level atom is added only as a drag target, never as a plain selectable
                    // or drag source item.
                    if ((flags & ScreenModelFlags.DragTarget) != 0 || !HasCapability(Capability.TopLevel))
                        addSelf = true;
                }
            }

            Atom groupAtom = null;
            if (HasHitTestChildren)
            {
                Capability childCaps = eCapabilities & ~Capability.HitTestIgnoreSelf;
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).HitTestChildren;
                for (int i = children.Count - 1; i >= 0; --i)
                {
                    Atom childGroup = children[i].AddToScreenModel(target, modelList, occludeList, childCaps, flags, dragAtom);
                    if (childGroup == null)
                        continue;
                    // Child groups are added directly under the target, outside group scanning and
                    // under a top-level atom; elsewhere they are collected into a group.
                    if (target == this || (flags & ScreenModelFlags.GroupScan) == 0 || HasCapability(Capability.TopLevel))
                    {
                        if (((flags & ScreenModelFlags.DragTarget) != 0 && childGroup.IsTarget && (!isScanning || childGroup.TargetScanType != AtomTargetScanType.Disable)) || !childGroup.HasCapability(Capability.TopLevel))
                            childGroup.OnAddToScreenModel(modelList, flags, false);
                    }
                    else if (groupAtom == null)
                        groupAtom = childGroup;
                    else
                    {
                        // Two child groups make this atom the group; the loop stops there.
                        groupAtom = this;
                        break;
                    }
                }
            }
            if (addSelf)
                OnAddToScreenModel(modelList, flags, this == target);
            return groupAtom;
        }

        // Invalidation and drawing

        public virtual void Invalidate()
        {
            // Invalidates the whole atom; the rect overload maps a local area to the screen before
            // passing it to the main window.
            Invalidate(LocalRect);
        }

        public virtual void Invalidate(Rectangle rect)
        {
            if (_mainWindow == null)
                return;
            LocalToScreen(ref rect);
            _mainWindow.Invalidate(rect);
        }

        public void InvalidateClient(Rectangle rect)
        {
            // Shifts a client-space rect by the client origin so it can be invalidated in local
            // space.
            Rectangle client = ClientRect;
            rect.X += client.X;
            rect.Y += client.Y;
            Invalidate(rect);
        }

        public AtomDC GetClientDC(out AtomDcState prevState)
        {
            // Returns the main window's DC set up for drawing in this atom's client space; the DC
            // is shared, so the caller must pass prevState back to SetState when done.
            if (_mainWindow == null)
            {
                prevState = null;
                return null;
            }
            AtomDC dc = _mainWindow.DC;
            prevState = dc.GetState();
            dc.ResetClipping();
            dc.SetClientSpace(_localClientMatrix, ClientRect.Size);
            return dc;
        }

        public virtual DrawResult Draw()
        {
            // Draws in the parent's client space and restores the shared DC state afterwards.
            if (!Visible)
                return DrawResult.NotVisible;
            AtomDcState prevState;
            AtomDC dc = GetParentDC(out prevState);
            DrawResult result = Draw(dc);
            dc.SetState(prevState);
            return result;
        }

        protected virtual bool WantHiddenBorder
        {
            get { return true; }
        }

        public virtual DrawResult Draw(AtomDC dc)
        {
            // The matrices are rebuilt first so clipping and the screen matrix follow current
            // geometry.
            UpdateTransform();
            if (!Visible)
            {
                // A hidden atom is still drawn in an editing mode where it keeps the matching
                // capability (Design with Editable, Modify with Modifiable, Swap with Swappable),
                // so it can be worked on; when embedded, in Use mode or in a system dialog it is
                // skipped.
                if (IsEmbedded ||
                    Mode == ApplicationMode.Use ||
                    _mainWindow.InSystemDialog() ||
                    (Mode == ApplicationMode.Design && !HasCapability(Capability.Editable)) ||
                    (Mode == ApplicationMode.Modify && !HasCapability(Capability.Modifiable)) ||
                    (Mode == ApplicationMode.Swap && !HasCapability(Capability.Swappable)))
                    return DrawResult.NotVisible;
            }
            // Skipped when a page above covers its screen rect, judged by the top atom's z-order;
            // CreateBitmap turns this test off through IgnoreZOrderInDraw.
            if (!IgnoreZOrderInDraw && _topAtom != null && MainWindow.IsRectOccluded(ScreenRect, _topAtom.ZOrder))
                return DrawResult.NotNeeded;

            AtomDcState prevState = dc.GetState();
            // When SetClipping returns false, the DC state is restored and OnDraw is not called.
            if (!SetClipping(dc))
            {
                dc.SetState(prevState);
                return DrawResult.NotVisible;
            }
            // The DC transform at this point maps local to screen, so it replaces the screen
            // matrix; later hit tests and image scaling use this copy.
            _screenMatrix = dc.Transform.Clone();
            OnDraw(dc);
            dc.SetState(prevState);
            return DrawResult.DidDraw;
        }

        public void DrawHighlight(Graphics g, HighlightInfo highlightInfo)
        {
            if (g == null || highlightInfo == null)
                return;
            // An unknown style draws nothing.
            if (highlightInfo.Style == HighlightStyle.Outline)
                DrawOutlineHighlight(g, highlightInfo);
            else if (highlightInfo.Style == HighlightStyle.Overlay)
                DrawOverlayHighlight(g, highlightInfo);
            else if (highlightInfo.Style == HighlightStyle.Invert)
                DrawInvertHighlight(g, highlightInfo);
            else if (highlightInfo.Style == HighlightStyle.Zoom)
                DrawZoomHighlight(g, highlightInfo);
        }

        protected virtual void DrawOutlineHighlight(Graphics g, HighlightInfo highlightInfo)
        {
            ThemeHelper.DrawBorder(g, highlightInfo.ScreenBounds, highlightInfo.OutlinePen);
        }

        protected virtual void DrawOverlayHighlight(Graphics g, HighlightInfo highlightInfo)
        {
            g.FillRectangle(highlightInfo.OverlayBrush, highlightInfo.ScreenBounds);
        }

        protected virtual void DrawInvertHighlight(Graphics g, HighlightInfo highlightInfo)
        {
            // Uses the GDI handle to invert the pixels under the bounds; the handle is released
            // before the Graphics is used again.
            IntPtr hdc = g.GetHdc();
            GDI.RECT rect = new GDI.RECT(highlightInfo.ScreenBounds.X, highlightInfo.ScreenBounds.Y, highlightInfo.ScreenBounds.Width, highlightInfo.ScreenBounds.Height);
            GDI.InvertRect(hdc, ref rect);
            g.ReleaseHdc(hdc);
        }

        protected virtual void DrawZoomHighlight(Graphics g, HighlightInfo highlightInfo)
        {
            int scaleX, scaleY;
            // Renders the atom at a whole-number scale at least its screen scale, then copies the
            // highlighted part scaled by the same factors: at screen scale 1.3 the render is 2x,
            // and LocalBounds (5,5,10,10) becomes source (10,10,20,20).
            GetOptimalImageScale(out scaleX, out scaleY, true);
            Bitmap bitmap = CreateBitmap(false, new PointF(scaleX, scaleY));
            Rectangle sourceRect = highlightInfo.LocalBounds;
            sourceRect.X *= scaleX;
            sourceRect.Y *= scaleY;
            sourceRect.Width *= scaleX;
            sourceRect.Height *= scaleY;
            g.DrawImage(bitmap, highlightInfo.ScreenBounds, sourceRect, GraphicsUnit.Pixel);
            bitmap.Dispose();
        }

        // Edit in place support

        public virtual Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
        {
            return null;
        }

        public virtual bool EditInPlacePersists()
        {
            return true;
        }

        public virtual bool KeyCompletesEditInPlace(KeyEventArgs e)
        {
            return false;
        }

        public virtual bool KeyCancelsEditInPlace(KeyEventArgs e)
        {
            return false;
        }

        public virtual void DoSymbolateAll()
        {
        }

        public virtual void DoDesymbolateAll()
        {
        }

        // Speech support

        public void ReadAndHighlightYourText(SoundFinishedCallback finishedCallback)
        {
            // These overloads fill every highlight setting the caller leaves out from the settings
            // cache; the base implementation they reach does nothing.
            ReadAndHighlightYourText(AppMngr.SettingsCache.TextHighlightType, AppMngr.SettingsCache.TextHighlightStyle1, AppMngr.SettingsCache.TextHighlightColor1, AppMngr.SettingsCache.TextHighlightStyle2, AppMngr.SettingsCache.TextHighlightColor2, finishedCallback);
        }

        public void ReadAndHighlightYourText(TTSHighlightType hType, SoundFinishedCallback finishedCallback)
        {
            ReadAndHighlightYourText(hType, AppMngr.SettingsCache.TextHighlightStyle1, AppMngr.SettingsCache.TextHighlightColor1, finishedCallback);
        }

        public void ReadAndHighlightYourText(TTSHighlightType hType, TTSRangeHighlightType highlightStyle, Color highlightColor, SoundFinishedCallback finishedCallback)
        {
            ReadAndHighlightYourText(hType, highlightStyle, highlightColor, AppMngr.SettingsCache.TextHighlightStyle2, AppMngr.SettingsCache.TextHighlightColor2, finishedCallback);
        }

        public virtual void ReadAndHighlightYourText(TTSHighlightType hType, TTSRangeHighlightType highlightStyle1, Color highlightColor1, TTSRangeHighlightType highlightStyle2, Color highlightColor2, SoundFinishedCallback finishedCallback)
        {
        }

        public void SpeakText(SoundFinishedCallback finishedCallback)
        {
            // Speaks the property pane's speak text through the main window's media manager.
            AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, PropertySpeakText, true, true, null, finishedCallback);
        }

        // Capabilities

        public bool HasCapability(Capability capability)
        {
            // Every requested bit must be present, judged on the reported flags, so Movable is
            // absent under Grid and Fill parents.
            if ((Capabilities & capability) != capability)
                return false;
            return true;
        }

        public bool HasCapability(Capability capability, bool recurse)
        {
            // True when this atom or any descendant has every requested bit; descendants are
            // checked by the same rule.
            if (HasCapability(capability))
                return true;
            if (!HasChildren || !recurse)
                return false;
            ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
            for (int i = 0; i < children.Count; ++i)
            {
                if (children[i].HasCapability(capability, true))
                    return true;
            }
            return false;
        }

        public void AddCapabilities(Capability eCapabilities)
        {
            // These change the stored flags, not the reported ones, so parent layout masking still
            // applies afterwards.
            _capabilities |= eCapabilities;
        }

        public void RemoveCapabilities(Capability eCapabilities)
        {
            _capabilities &= ~eCapabilities;
        }

        public bool CanAddChild(Atom child)
        {
            // A null child is refused; the base refuses every type, so only subclasses accept
            // children.
            if (child == null)
                return false;
            return CanAddChild(child, child.GetType());
        }

        protected virtual bool CanAddChild(Atom child, Type type)
        {
            return false;
        }

        // Hierarchy queries

        public Page PageOf()
        {
            // The atom itself when it is a Page, else its top atom when that is a Page, else null.
            if (this is Page)
                return this as Page;
            return _topAtom as Page;
        }

        public virtual string GetRefPath()
        {
            Page page = PageOf();
            string path = null;
            if (page != null)
                path = page.GetRefPath();
            // Appends \A and the unique id to the page's path; with no page the null path adds
            // nothing, so the result starts at the separator.
            return path + "\\A" + _uniqueId;
        }

        public bool HasAncestor(Atom ancestor, bool recurse)
        {
            // With recurse false, only the direct parent is compared.
            if (Parent == null)
                return false;
            if (Parent == ancestor)
                return true;
            return recurse && Parent.HasAncestor(ancestor, recurse);
        }

        public bool IsDescendantOf(Atom ancestorAtom)
        {
            // Walks up from this atom comparing each parent; passing null returns true once the
            // walk reaches the root.
            for (Atom atom = this; atom != null; atom = atom.Parent)
            {
                if (atom.Parent == ancestorAtom)
                    return true;
            }
            return false;
        }

        public virtual Capability FilterChildCaps(Atom childAtom, Capability eCapabilities)
        {
            // The base asks the same of every child; containers override this to change what hit
            // tests require of their children.
            return eCapabilities;
        }

        public virtual Capability FilterChildCapsForScripting(Atom childAtom, Capability eCapabilities)
        {
            return FilterChildCaps(childAtom, eCapabilities);
        }

        public bool IsMatch(string name, Type type, bool matchOnSubClass, AtomCallbackDelegate matchCallback)
        {
            // A null name or null type matches anything; names compare case-insensitively, and
            // matchOnSubClass also accepts derived types.
            Type myType = GetType();
            if (name == null || string.Equals(_name, name, StringComparison.OrdinalIgnoreCase))
            {
                if (type == null || myType == type || (matchOnSubClass && myType.IsSubclassOf(type)))
                {
                    if (matchCallback == null || matchCallback(this))
                        return true;
                }
            }
            return false;
        }

        // Unique id and name handling

        public void GenerateUniqueId()
        {
            // An existing id is kept; only an atom without one gets a new GUID.
            if (_uniqueId == null)
                _uniqueId = Guid.NewGuid().ToString();
        }

        public Atom FindUniqueId(string id)
        {
            // Depth-first search with this atom tested before its children.
            if (_uniqueId == id)
                return this;
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = 0; i < children.Count; ++i)
                {
                    Atom found = children[i].FindUniqueId(id);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public bool RecursiveValidateUniqueId()
        {
            // Gives ids to this atom and to each saveable descendant lacking one; a child without
            // Saveable is skipped along with its whole subtree. Returns whether any id was
            // created.
            bool changed = false;
            if (!HasUniqueId())
            {
                GenerateUniqueId();
                changed = true;
            }
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = 0; i < children.Count; ++i)
                {
                    if (children[i].HasCapability(Capability.Saveable))
                        changed |= children[i].RecursiveValidateUniqueId();
                }
            }
            return changed;
        }

        public bool IsValidName(string testName)
        {
            // The current name is accepted as it is; any other must be unused in the page, or in
            // the whole main window when the atom has no page, ignoring this atom itself.
            if (testName == _name)
                return true;
            Atom scope = PageOf();
            if (scope == null)
                scope = _mainWindow;
            return !scope.NameExistsRecursive(testName, this);
        }

        public void ValidateName()
        {
            // Fixes the name's form first, then on a clash appends _1, _2 and so on to the base
            // name until a free one is found: with base name B, if B_1 is also taken the atom gets
            // B_2.
            _name = NameValidator.FixupName(NameValidator.Type.Object, _name);
            Atom scope = PageOf();
            if (scope == null)
                scope = _mainWindow;
            if (scope.NameExistsRecursive(_name, this))
            {
                // A null name is given a fixed fallback before suffixes are tried.
                if (_name == null)
                    _name = "unknown";
                string baseName = NameValidator.BaseName(_name);
                int suffix = 0;
                string newName = baseName;
                do
                {
                    suffix++;
                    newName = string.Format("{0}_{1}", baseName, suffix);
                }
                while (scope.NameExistsRecursive(newName, null));
                _name = newName;
            }
            // Children are checked after their parent, so a child cannot take a name the parent
            // has just claimed.
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = 0; i < children.Count; ++i)
                    children[i].ValidateName();
            }
        }

        // Owner notifications

        public virtual void AfterResize()
        {
            // Tells the owner, not the parent, so an atom that owns another can follow its size.
            if (Owner != null)
                Owner.AfterOwnedAtomResized(this);
        }

        public virtual void AfterOwnedAtomResized(Atom atom)
        {
        }

        public virtual void BeforeDelete()
        {
            if (Owner != null)
                Owner.BeforeOwnedAtomDeleted(this);
        }

        public virtual void BeforeOwnedAtomDeleted(Atom atom)
        {
        }

        // Style support

        public virtual AtomStyle CopyStyle()
        {
            // Captures theme class, subclass id and a clone of the theme property values;
            // PasteStyle applies them only to an atom of the same class.
            return new AtomStyle
            {
                ThemeClass = ClassType,
                ThemeSubClassId = (ThemeSubClassId)SubClassId,
                ThemeProp = (ThemeProp)_propHelper.Clone()
            };
        }

        public virtual void PasteStyle(AtomStyle style)
        {
            // Layout is disabled around OnPasteStyle so the several property changes cause at most
            // one layout, run when the previous setting is restored and only if it was enabled.
            bool layoutEnabled = LayoutEnabled;
            LayoutEnabled = false;
            OnPasteStyle(style);
            LayoutEnabled = layoutEnabled;
        }

        public virtual void OnPasteStyle(AtomStyle style)
        {
            // A style from another theme class is ignored whole, since its properties would not
            // apply.
            if (style.ThemeClass.HasValue && style.ThemeClass.Value == ClassType)
            {
                if (style.ThemeSubClassId.HasValue)
                    SubClassId = (ThemeSubClassIdRef)style.ThemeSubClassId.Value;
                if (style.ThemeProp != null)
                    _propHelper.Copy(style.ThemeProp);
            }
        }

        public virtual TextFormatting GetTextFormattingStyle()
        {
            if (_propHelper != null)
                return _propHelper.GetTextFormatting();
            // Without a helper the main window theme's default formatting is used.
            return _mainWindow.Theme.DefaultTextFormatting;
        }

        public virtual void ParentSubClassIdChanged()
        {
        }

        public virtual ThemePropHelper GetThemePropHelper()
        {
            // An atom whose helper has no real theme class (MAX_THEME_CLASS, the base ClassType)
            // borrows its parent's helper, and so on up the tree.
            if (_propHelper != null && _propHelper.SubClassId.ClassType == Theme.Class.MAX_THEME_CLASS && _parent != null)
                return _parent.GetThemePropHelper();
            return _propHelper;
        }

        public virtual bool IsBlankButton()
        {
            return false;
        }

        public bool Modify()
        {
            return false;
        }

        public virtual Atom AtomToModify(Point pt)
        {
            return this;
        }

        // Modal support

        public bool ModalStart()
        {
            return ModalStart(Color.Transparent);
        }

        public bool ModalStart(Color overlayColor)
        {
            // Fails when already modal or when the main window refuses; the overlay color is
            // handed to the main window.
            if (_modal)
                return false;
            if (_mainWindow != null && _mainWindow.ModalAdd(this, overlayColor))
            {
                _modal = true;
                return true;
            }
            return false;
        }

        public bool ModalEnd()
        {
            if (!_modal)
                return false;
            // ModalEnded is raised only when the main window actually removes the atom.
            if (_mainWindow != null && _mainWindow.ModalRemove(this))
            {
                _modal = false;
                OnModalEnded();
                return true;
            }
            return false;
        }

        public virtual void RecomputeCode()
        {
        }

        public void RecomputeEmbeddedCode()
        {
            // A hidden or disabled atom skips its whole subtree.
            if (!Visible || !Enabled)
                return;
            RecomputeCode();
            if (HasChildren)
            {
                AtomOpen open = (AtomOpen)this;
                for (int i = 0; i < open.Children.Count; ++i)
                    open.Children[i].RecomputeEmbeddedCode();
            }
        }

        public virtual void ClientCursor(Point p, bool bInDesignMode, ref Cursor cursor, ref bool bInEditableArea)
        {
            // Marks the point as editable when the atom edits in place and the point is inside its
            // client rect; outside design mode the cursor is reset to the default arrow.
            if ((Capabilities & Capability.EditInPlace) != 0)
            {
                if (ClientRect.Contains(p))
                    bInEditableArea = true;
            }
            if (!bInDesignMode)
                cursor = Cursors.Default;
        }

        public virtual bool EditInPlaceClientContains(int x, int y)
        {
            return ClientRect.Contains(x, y);
        }

        // Persistence

        public virtual bool Load(XPathNavigator node, bool bDisplay)
        {
            // Reads child elements in any order; unknown element names fall into the value group
            // and are ignored, and missing ones leave the constructor defaults.
            _name = node.GetAttribute(XmlNode_Name, string.Empty);
            // Events are cleared so that only an events element in this XML supplies them; an
            // empty set is made at the end if none was found.
            _events = null;
            bool targetScanLoaded = false;
            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext())
            {
                XPathNavigator child = iter.Current;
                string nodeName = child.Name;
                if (string.Equals(nodeName, XmlNode_BoundingBox, StringComparison.OrdinalIgnoreCase))
                {
                    // Missing or unreadable coordinates default to 10 and sizes to 50.
                    float x = TextConverter.Float(child.GetAttribute(XmlAttr_X, string.Empty), 10f);
                    float y = TextConverter.Float(child.GetAttribute(XmlAttr_Y, string.Empty), 10f);
                    float width = TextConverter.Float(child.GetAttribute(XmlAttr_Width, string.Empty), 50f);
                    float height = TextConverter.Float(child.GetAttribute(XmlAttr_Height, string.Empty), 50f);
                    if (width < _minimumSize)
                        width = _minimumSize;
                    if (height < _minimumSize)
                        height = _minimumSize;
                    // Coordinates round half away from zero and sizes round half up: x = -3.5
                    // gives -4 and width 20.5 gives 21; sizes were already raised to the minimum.
                    _boundingBox = new Rectangle((int)(x + (x < 0f ? -0.5f : 0.5f)), (int)(y + (y < 0f ? -0.5f : 0.5f)), (int)(width + 0.5f), (int)(height + 0.5f));
                }
                else if (string.Equals(nodeName, "ThemeProp", StringComparison.OrdinalIgnoreCase))
                {
                    _propHelper.Load(child);
                }
                else if (string.Equals(nodeName, XmlNode_Message, StringComparison.OrdinalIgnoreCase))
                {
                    _message = child.GetAttribute(XmlAttr_Value, string.Empty);
                }
                else if (string.Equals(nodeName, XmlNode_AudioCue, StringComparison.OrdinalIgnoreCase))
                {
                    // Only a text child sets the cue; an element without one leaves the field as
                    // it was.
                    XPathNavigator textNode = child.SelectSingleNode("descendant::text");
                    if (textNode != null)
                        _audioCue = textNode.Value;
                }
                else if (string.Equals(nodeName, XmlNode_RowColAudioCue, StringComparison.OrdinalIgnoreCase))
                {
                    XPathNavigator textNode = child.SelectSingleNode("descendant::text");
                    if (textNode != null)
                        _rowColAudioCue = textNode.Value;
                }
                else if (string.Equals(nodeName, XmlNode_TextCue, StringComparison.OrdinalIgnoreCase))
                {
                    TextCue = child.Value;
                }
                else if (string.Equals(nodeName, "events", StringComparison.OrdinalIgnoreCase))
                {
                    _events = new ScriptEvents(this, child);
                }
                else if (string.Equals(nodeName, XmlNode_BkgImage, StringComparison.OrdinalIgnoreCase))
                {
                    _bkgImage = new AtomImage(child, MainWindow.MediaManager);
                }
                else if (string.Equals(nodeName, XmlNode_DesignerEvents, StringComparison.OrdinalIgnoreCase))
                {
                    _designerEvents = child.OuterXml;
                }
                else if (string.Equals(nodeName, XmlNode_LCLID, StringComparison.OrdinalIgnoreCase))
                {
                    _lclId = child.GetAttribute(XmlAttr_Value, string.Empty);
                }
                else
                {
                    // Elements that carry their data in a value attribute share this branch, each
                    // with its own default for a bad value.
                    string value = child.GetAttribute(XmlAttr_Value, string.Empty);
                    if (string.Equals(nodeName, XmlNode_UniqueID, StringComparison.OrdinalIgnoreCase))
                        _uniqueId = value;
                    else if (string.Equals(nodeName, XmlNode_Visible, StringComparison.OrdinalIgnoreCase))
                        _visible = TextConverter.Bool(value, true);
                    else if (string.Equals(nodeName, XmlNode_Enabled, StringComparison.OrdinalIgnoreCase))
                        _enabled = TextConverter.Bool(value, true);
                    else if (string.Equals(nodeName, XmlNode_Scannable, StringComparison.OrdinalIgnoreCase))
                        _scannable = TextConverter.Bool(value, true);
                    else if (string.Equals(nodeName, XmlNode_Locked, StringComparison.OrdinalIgnoreCase))
                        _locked = TextConverter.Bool(value, false);
                    else if (string.Equals(nodeName, XmlNode_ScanOrder, StringComparison.OrdinalIgnoreCase))
                        _scanOrder = TextConverter.Int(value, 1);
                    else if (string.Equals(nodeName, XmlNode_GroupScanType, StringComparison.OrdinalIgnoreCase))
                        _groupScanType = (GroupScanType)TextConverter.Enum(typeof(GroupScanType), value, GroupScanType.Default);
                    else if (string.Equals(nodeName, XmlNode_MovableType, StringComparison.OrdinalIgnoreCase))
                        _movableType = (MovableObjectType)TextConverter.Enum(typeof(MovableObjectType), value, MovableObjectType.None);
                    else if (string.Equals(nodeName, XmlNode_IsTarget, StringComparison.OrdinalIgnoreCase))
                        _isTarget = TextConverter.Bool(value, false);
                    else if (string.Equals(nodeName, XmlNode_TargetScanType, StringComparison.OrdinalIgnoreCase))
                    {
                        // Remembered so the grid default below does not override a saved setting.
                        _targetScanType = (AtomTargetScanType)TextConverter.Enum(typeof(AtomTargetScanType), value, AtomTargetScanType.Scan);
                        targetScanLoaded = true;
                    }
                    else if (string.Equals(nodeName, XmlNode_GridLoc, StringComparison.OrdinalIgnoreCase))
                        GridLocation = TextConverter.Point(value);
                    else if (string.Equals(nodeName, XmlNode_Offset, StringComparison.OrdinalIgnoreCase))
                        OffsetTo(TextConverter.Point(value), 0f, AnimFlag.None);
                    else if (string.Equals(nodeName, XmlNode_Scroll, StringComparison.OrdinalIgnoreCase))
                        ScrollTo(TextConverter.Point(value), 0f, AnimFlag.None);
                    else if (string.Equals(nodeName, XmlNode_Rotation, StringComparison.OrdinalIgnoreCase))
                        base.RotateTo(TextConverter.Float(value, 0f), 0f, AnimFlag.None);
                    else if (string.Equals(nodeName, XmlNode_Scale, StringComparison.OrdinalIgnoreCase))
                        base.ScaleTo(TextConverter.PointF(value, new PointF(1f, 1f)), 0f, AnimFlag.None);
                    else if (string.Equals(nodeName, XmlNode_HorizontalAlignment, StringComparison.OrdinalIgnoreCase))
                        HorizontalAlignment = (HorizontalAlign)TextConverter.Enum(typeof(HorizontalAlign), value, HorizontalAlign.Left);
                    else if (string.Equals(nodeName, XmlNode_VerticalAlignment, StringComparison.OrdinalIgnoreCase))
                        VerticalAlignment = (VerticalAlign)TextConverter.Enum(typeof(VerticalAlign), value, VerticalAlign.Top);
                    else if (string.Equals(nodeName, XmlNode_Padding, StringComparison.OrdinalIgnoreCase))
                        _padding = TextConverter.Padding(value);
                    else if (string.Equals(nodeName, XmlNode_DataBinding, StringComparison.OrdinalIgnoreCase))
                        DataBinding = value;
                    else if (string.Equals(nodeName, XmlNode_ClientMargin, StringComparison.OrdinalIgnoreCase))
                        _clientMargin = TextConverter.Int(value, 0);
                    else if (string.Equals(nodeName, XmlNode_HostOverrideFlags, StringComparison.OrdinalIgnoreCase))
                        _hostOverrideFlags = (HostOverrideFlags)TextConverter.Enum(typeof(HostOverrideFlags), value, HostOverrideFlags.All);
                    else if (string.Equals(nodeName, XmlNode_Scrollable, StringComparison.OrdinalIgnoreCase))
                        _scrollable = TextConverter.Bool(value, false);
                    else if (string.Equals(nodeName, XmlNode_SwipeStyle, StringComparison.OrdinalIgnoreCase))
                        _swipeStyle = (AtomSwipeStyle)TextConverter.Enum(typeof(AtomSwipeStyle), value, AtomSwipeStyle.None);
                    else if (string.Equals(nodeName, XmlNode_ScrollVis, StringComparison.OrdinalIgnoreCase))
                        _scrollVisibility = (AtomScrollVisibility)TextConverter.Enum(typeof(AtomScrollVisibility), value, AtomScrollVisibility.Off);
                    // Runs after each value-style element, so the local matrices follow every
                    // loaded piece; the screen matrix waits for OnSetParent or the next
                    // TransformChanged.
                    UpdateTransform();
                }
            }
            // A grid container saved without a target scan setting defaults to ScanAndPosition
            // instead of the field's initial value.
            if (!targetScanLoaded)
            {
                AtomOpen open = this as AtomOpen;
                if (open != null && open.LayoutType == AtomLayoutType.Grid)
                    _targetScanType = AtomTargetScanType.ScanAndPosition;
            }
            // Makes sure the event set is never left null after loading.
            if (_events == null)
                _events = new ScriptEvents(this);
            return true;
        }

        public virtual void Save(XmlWriter writer)
        {
            // An id is created if missing, so a saved atom always carries one.
            if (!HasUniqueId())
                GenerateUniqueId();
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString(XmlAttr_Version, _currentVersion);
            writer.WriteAttributeString(XmlNode_Name, Name);
            // The parent name is written for reference only; Load does not read it back.
            if (Parent != null)
                writer.WriteAttributeString(XmlNode_Parent, Parent.Name);
            writer.WriteAttributeString(XmlAttr_Type, GetType().FullName);

            writer.WriteStartElement(XmlNode_BoundingBox);
            // Invariant culture keeps the numbers readable regardless of the machine's locale.
            writer.WriteAttributeString(XmlAttr_X, Position.X.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(XmlAttr_Y, Position.Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(XmlAttr_Width, Size.Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(XmlAttr_Height, Size.Height.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            if (_propHelper != null)
                _propHelper.Save(writer);
            if (_bkgImage != null)
                _bkgImage.Save(writer, XmlNode_BkgImage);

            // Each of these becomes a small element with a value attribute that the value branch
            // in Load reads back.
            WriteXmlValue(writer, XmlNode_UniqueID, _uniqueId);
            WriteXmlValue(writer, XmlNode_Visible, _visible.ToString());
            WriteXmlValue(writer, XmlNode_Enabled, _enabled.ToString());
            WriteXmlValue(writer, XmlNode_Scannable, _scannable.ToString());
            WriteXmlValue(writer, XmlNode_Locked, _locked.ToString());
            WriteXmlValue(writer, XmlNode_ScanOrder, _scanOrder.ToString());
            WriteXmlValue(writer, XmlNode_GroupScanType, _groupScanType.ToString());
            WriteXmlValue(writer, XmlNode_MovableType, _movableType.ToString());
            WriteXmlValue(writer, XmlNode_IsTarget, _isTarget.ToString());
            WriteXmlValue(writer, XmlNode_TargetScanType, _targetScanType.ToString());
            WriteXmlValue(writer, XmlNode_GridLoc, TextConverter.ToString(GridLocation));
            WriteXmlValue(writer, XmlNode_HorizontalAlignment, HorizontalAlignment.ToString());
            WriteXmlValue(writer, XmlNode_VerticalAlignment, VerticalAlignment.ToString());
            WriteXmlValue(writer, XmlNode_Padding, TextConverter.ToString(_padding));
            WriteXmlValue(writer, XmlNode_DataBinding, DataBinding);
            WriteXmlValue(writer, XmlNode_ClientMargin, _clientMargin.ToString());
            WriteXmlValue(writer, XmlNode_HostOverrideFlags, _hostOverrideFlags.ToString());
            WriteXmlValue(writer, XmlNode_Scrollable, _scrollable.ToString());
            WriteXmlValue(writer, XmlNode_SwipeStyle, _swipeStyle.ToString());
            WriteXmlValue(writer, XmlNode_ScrollVis, _scrollVisibility.ToString());
            if (!string.IsNullOrEmpty(_lclId))
                WriteXmlValue(writer, XmlNode_LCLID, _lclId);
            if (_message != null)
                WriteXmlValue(writer, XmlNode_Message, _message);
            // Written only when a cue is stored; an empty cue produces the element without a text
            // child, which Load reads back as no cue.
            if (_audioCue != null)
            {
                writer.WriteStartElement(XmlNode_AudioCue);
                writer.WriteAttributeString(XmlAttr_Version, _currentVersion);
                if (_audioCue.Length != 0)
                    writer.WriteElementString(XmlAttr_Text, _audioCue);
                writer.WriteEndElement();
            }
            if (_rowColAudioCue != null)
            {
                writer.WriteStartElement(XmlNode_RowColAudioCue);
                writer.WriteAttributeString(XmlAttr_Version, _currentVersion);
                if (_rowColAudioCue.Length != 0)
                    writer.WriteElementString(XmlAttr_Text, _rowColAudioCue);
                writer.WriteEndElement();
            }
            // Always written; a null cue becomes an empty element and loads back as an empty
            // string.
            writer.WriteElementString(XmlNode_TextCue, TextCue);
            _events.Save(writer);
            // The designer events XML is written raw, exactly as Load captured it.
            if (_designerEvents != null)
                writer.WriteRaw(_designerEvents);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the atom element as the document's root; clearing XmlResolver stops the document
        /// from resolving external resources.
        /// </summary>
        public bool Load(Stream stream)
        {
            if (stream == null)
                return false;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(stream);
            XPathNavigator nav = doc.CreateNavigator();
            nav.MoveToFirstChild();
            return Load(nav, false);
        }

        /// <summary>
        /// Writes the bare atom element with no wrapper, matching Load(Stream).
        /// </summary>
        public bool Save(Stream stream)
        {
            if (stream == null)
                return false;
            XmlWriter writer = XmlHelper.CreateWriter(stream);
            Save(writer);
            writer.Close();
            return true;
        }

        public bool Load(string fileName)
        {
            // Reads the wrapper format SaveDynamic writes, from a gzip stream when
            // GetCompressedFileStream returns one and as plain XML otherwise.
            FileStream fileStream = XmlHelper.GetCompressedFileStream(fileName);
            GZipStream zipStream = null;
            XPathDocument doc = null;
            try
            {
                if (fileStream != null)
                {
                    zipStream = new GZipStream(fileStream, CompressionMode.Decompress);
                    doc = new XPathDocument(zipStream);
                }
                else
                    doc = new XPathDocument(fileName);
            }
            catch
            {
                // A file that cannot be opened or parsed reports failure instead of throwing.
                return false;
            }

            bool loaded = false;
            if (doc != null)
            {
                XPathNavigator nav = doc.CreateNavigator();
                nav.MoveToFirstChild();
                string key = nav.GetAttribute(keyDynamicKey, string.Empty);
                // The wrapper's key must name this class's element, or nothing is loaded and false
                // is returned.
                if (key.Length > 0 && string.Equals(key, XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    XPathNavigator atomNode = nav.SelectSingleNode(key);
                    if (atomNode != null)
                        loaded = Load(atomNode, false);
                }
            }
            if (fileStream != null)
            {
                zipStream.Close();
                fileStream.Close();
            }
            return loaded;
        }

        public bool Save(string fileName)
        {
            return Save(fileName, true);
        }

        public bool Save(string fileName, bool compress)
        {
            FileStream fileStream = null;
            GZipStream zipStream = null;
            XmlWriter writer;
            // A compressed save creates or truncates the file; an uncompressed one deletes any
            // existing file first and lets the helper create it.
            if (compress)
            {
                fileStream = new FileStream(fileName, FileMode.Create);
                zipStream = new GZipStream(fileStream, CompressionMode.Compress);
                writer = XmlHelper.CreateWriter(zipStream);
            }
            else
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                writer = XmlHelper.CreateWriter(fileName);
            }
            if (writer == null)
                return false;
            bool saved = SaveDynamic(writer);
            // The writer is closed before the gzip and file streams so its buffered output reaches
            // them.
            writer.Close();
            if (!saved)
                return false;
            if (compress)
            {
                zipStream.Close();
                fileStream.Close();
            }
            return saved;
        }

        public bool SaveDynamic(Stream stream)
        {
            if (stream == null)
                return false;
            XmlWriter writer = XmlHelper.CreateWriter(stream);
            bool saved = SaveDynamic(writer);
            writer.Close();
            return saved;
        }

        public bool SaveDynamic(XmlWriter writer)
        {
            if (writer == null)
                return false;
            Type type = GetType();
            // Wraps the atom element in a wrapper element whose class attribute holds the runtime
            // type name and whose key attribute names the inner element; LoadDynamic uses both to
            // rebuild the right subclass.
            writer.WriteStartElement(keyDynamicWrapper);
            writer.WriteAttributeString(keyDynamicClass, type.ToString());
            writer.WriteAttributeString(keyDynamicKey, XmlNode_ObjectProp);
            Save(writer);
            writer.WriteEndElement();
            return true;
        }

        public static Atom LoadDynamic(MainWindow mainWindow, string fileName)
        {
            // Accepts gzip or plain XML the same way Load(string) does; a file that cannot be
            // opened or parsed gives null.
            FileStream fileStream = XmlHelper.GetCompressedFileStream(fileName);
            GZipStream zipStream = null;
            XPathDocument doc = null;
            try
            {
                if (fileStream != null)
                {
                    zipStream = new GZipStream(fileStream, CompressionMode.Decompress);
                    doc = new XPathDocument(zipStream);
                }
                else
                    doc = new XPathDocument(fileName);
            }
            catch
            {
                return null;
            }
            if (doc == null)
                return null;
            Atom atom = LoadDynamic(mainWindow, doc);
            if (fileStream != null)
            {
                zipStream.Close();
                fileStream.Close();
            }
            return atom;
        }

        public static Atom LoadDynamic(MainWindow mainWindow, Stream stream)
        {
            if (mainWindow == null || stream == null)
                return null;
            XPathNavigator wrapper;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(stream);
                XPathNavigator nav = doc.CreateNavigator();
                // When no wrapper element is found, the document itself is treated as the wrapper;
                // it has no key, so the page case below applies.
                wrapper = nav.SelectSingleNode(keyDynamicWrapper);
                if (wrapper == null)
                    wrapper = nav;
            }
            catch
            {
                return null;
            }
            return LoadDynamic(mainWindow, wrapper);
        }

        public static Atom LoadDynamic(MainWindow mainWindow, XPathDocument doc)
        {
            if (doc == null)
                return null;
            XPathNavigator nav = doc.CreateNavigator();
            XPathNavigator wrapper = nav.SelectSingleNode(keyDynamicWrapper);
            if (wrapper == null)
                wrapper = nav;
            return LoadDynamic(mainWindow, wrapper);
        }

        public static Atom LoadDynamic(MainWindow mainWindow, XPathNavigator node)
        {
            // Without a key, the node's first child is loaded as a Page; the key popup also forces
            // Page. Otherwise the class attribute must name a type that Type.GetType resolves and
            // that has a MainWindow constructor, public or not. Any failure gives null.
            if (mainWindow == null || node == null)
                return null;
            string className = node.GetAttribute(keyDynamicClass, string.Empty);
            string key = node.GetAttribute(keyDynamicKey, string.Empty);
            XPathNavigator atomNode = null;
            if (string.IsNullOrEmpty(key))
            {
                className = "PelteMex.Atom.Page";
                // Moves the caller's navigator onto the child element.
                node.MoveToFirstChild();
                atomNode = node;
            }
            else
            {
                if (string.Equals(key, "popup", StringComparison.OrdinalIgnoreCase))
                    className = "PelteMex.Atom.Page";
                if (className.Length == 0 || key.Length == 0)
                    return null;
                atomNode = node.SelectSingleNode(key);
            }
            if (atomNode == null)
                return null;

            Atom atom = null;
            Type type = Type.GetType(className);
            if (type != null)
            {
                Type[] paramTypes = new Type[] { typeof(MainWindow) };
                ConstructorInfo ci = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, paramTypes, null);
                if (ci != null)
                {
                    atom = (Atom)ci.Invoke(new object[] { mainWindow });
                    // A load that reports failure discards the new atom.
                    if (!atom.Load(atomNode, false))
                        return null;
                }
            }
            return atom;
        }

        public virtual void DiscoverExportDependencies(IExportDiscovery exportDiscovery)
        {
            _events.DiscoverExportDependencies(this, exportDiscovery);
        }

        public virtual void RecurAddingDesignModeAtoms(ref List<Atom> atoms)
        {
            // Adds the subtree in pre-order, skipping children in hidden grid cells along with
            // their subtrees.
            atoms.Add(this);
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = 0; i < children.Count; ++i)
                {
                    if (!children[i].InHiddenCell)
                        children[i].RecurAddingDesignModeAtoms(ref atoms);
                }
            }
        }

        public override string ToString()
        {
            // Gives the runtime type name and the atom name, for example Button (ok).
            return GetType().Name + " (" + Name + ")";
        }

        // IScriptEventOwner interface support.

        public virtual ScriptEventType SupportedEventTypes
        {
            get
            {
                // Page open, page close and highlight are supported by every atom; drag events
                // come with a drag type, target events with IsTarget, and Scroll with Scrollable.
                ScriptEventType flags = ScriptEventType.PageOpen | ScriptEventType.PageClose | ScriptEventType.Highlighted;
                if (_movableType != MovableObjectType.None)
                    flags |= ScriptEventType.DragStart |
                             ScriptEventType.DragEnter |
                             ScriptEventType.DragLeave |
                             ScriptEventType.DragDrop |
                             ScriptEventType.DragCancel;

                if (_isTarget)
                    flags |= ScriptEventType.TargetStart |
                             ScriptEventType.TargetEnter |
                             ScriptEventType.TargetLeave |
                             ScriptEventType.TargetAdd |
                             ScriptEventType.TargetRemove |
                             ScriptEventType.TargetCancel;
                if (_scrollable)
                    flags |= ScriptEventType.Scroll;
                return flags;
            }
        }
        public virtual ScriptEventType DefaultEventType
        {
            get { return ScriptEventType.PageOpen; }
        }

        // My event members: these presumably also do not need to be overridden by subclasses.

        public void HandleEvent(ScriptEventType eventType)
        {
            // Passes this atom as the this-object of the script.
            DoHandleEvent(eventType, new EventObjectSetting[] { new EventObjectSetting(EventObjectType.ThisObject, this) }, false);
        }
        public void HandleEvent(ScriptEventType eventType, EventObjectSetting[] settings)
        {
            DoHandleEvent(eventType, settings, false);
        }
        public void HandleEvent(ScriptEventType eventType, EventObjectSetting[] settings, bool run_now)
        {
            DoHandleEvent(eventType, settings, run_now);
        }

        protected virtual void HandleEvent(ScriptEventType eventType, List<EventQueueItem> eventQueue, bool run_now)
        {
            HandleEvent(eventType, new EventObjectSetting[] { new EventObjectSetting(EventObjectType.ThisObject, this) }, eventQueue, run_now);
        }

        public bool HandleEvent(string messageName)
        {
            // this version of HandleEvent always recursese through my children atoms as well.
            return DoHandleEvent(messageName, true);
        }
        public bool HandleEvent(string messageName, bool shouldRecurse)
        {
            return DoHandleEvent(messageName, shouldRecurse);
        }

        private void DoHandleEvent(ScriptEventType eventType, EventObjectSetting[] settings, bool run_now)
        {
            // Collects queued events from the subtree into one list and gives it to the main
            // window in a single call; events with an interrupt type run at once as they are
            // found.
            List<EventQueueItem> eventQueue = new List<EventQueueItem>();

            HandleEvent(eventType, settings, eventQueue, run_now);
            if (eventQueue.Count > 0)
                _mainWindow.ExecuteEvent(eventQueue);
        }

        private bool DoHandleEvent(string messageName, bool shouldRecurse)
        {
            List<EventQueueItem> eventQueue = new List<EventQueueItem>();

            HandleEvent(messageName, shouldRecurse, eventQueue);

            // Reports whether anything was queued; events that ran at once do not count.
            if (eventQueue.Count <= 0)
                return false;

            this._mainWindow.ExecuteEvent(eventQueue);
            return true;
        }

        private void HandleEvent(ScriptEventType eventType, EventObjectSetting[] settings, List<EventQueueItem> eventQueue, bool run_now)
        {
            // Page open and close reach every descendant, children before this atom, whether or
            // not this atom supports the event; each child passes itself as the this-object, not
            // the caller's settings.
            if ((eventType == ScriptEventType.PageOpen || eventType == ScriptEventType.PageClose) && HasChildren)
            {
                ReadOnlyCollection<Atom> childs = ((AtomOpen)this).Children;

                for (int j = 0; j < childs.Count; ++j)
                    childs[j].HandleEvent(eventType, eventQueue, run_now);
            }

            if ((SupportedEventTypes & eventType) == 0)
                return;
            ScriptEvent ev = _events.GetValidEvent(eventType);
            if (ev == null)
                return;
            // run_now evaluates the script at once instead of queuing or executing it.
            if (run_now)
            {
                _mainWindow.EvaluateEvent(ev, settings);
                return;
            }
            if (ev.GetExecInterruptType() == AseInterruptType.None)
            {
                eventQueue.Add(new EventQueueItem(ev, settings));
                return;
            }
            _mainWindow.ExecuteEvent(new List<EventQueueItem> { new EventQueueItem(ev, settings) });
        }

        private void HandleEvent(string messageName, bool shouldRecurse, List<EventQueueItem> eventQueue)
        {
            // Every atom in the subtree with a non-empty script for the message name runs it,
            // children first.
            if (shouldRecurse && this.HasChildren)
            {
                ReadOnlyCollection<Atom> childs = ((AtomOpen)this).Children;
                for (int j = 0; j < childs.Count; ++j)
                    childs[j].HandleEvent(messageName, shouldRecurse, eventQueue);
            }

            ScriptEvent ev = _events.GetEvent(messageName);

            if (ev == null || string.IsNullOrEmpty(ev.Script))
                return;

            EventObjectSetting[] settings = new EventObjectSetting[] { new EventObjectSetting(EventObjectType.ThisObject, this) };

            if (ev.GetExecInterruptType() == AseInterruptType.None)
                eventQueue.Add(new EventQueueItem(ev, settings));
            else
                _mainWindow.ExecuteEvent(new List<EventQueueItem> { new EventQueueItem(ev, settings) });
        }

        public virtual bool ShouldHighlight()
        {
            return true;
        }

        /// <summary>
        /// The cue is spoken only when the highlight turns on and the speak setting is on; the
        /// Highlighted event is raised in both directions.
        /// </summary>
        public virtual void OnHighlight(bool highlight, bool isMouse, ScreenModelItem item)
        {
            // Handle audiocue accessibility option here
            string audioCue = AudioCue;

            // If we are using TTL scanning and item represents a sub-item,
            // it may have its own AudioCue property.  Use the sub-item's
            // AudioCue property only when it is non-null and non-empty.
            if (item != null && !string.IsNullOrEmpty(item.AudioCue))
            {
                // A sub-item's own cue wins over the atom's.
                audioCue = item.AudioCue;
            }

            if (AppMngr.SettingsCache.SpeakAudioCue &&
                highlight &&
                !string.IsNullOrEmpty(audioCue))
            {
                AppMngr.SpeakAudioCue(audioCue);
            }

            HandleEvent(ScriptEventType.Highlighted, new EventObjectSetting[] { new EventObjectSetting(EventObjectType.ThisObject, this),
                                                                                new EventObjectSetting(EventObjectType.IsMouse, isMouse),
                                                                                new EventObjectSetting(EventObjectType.IsHighlight, highlight) });
        }

        public void SetPosition(Point offset, HorizontalJust hJust, VerticalJust vJust)
        {
            Rectangle parentRect;

            // Top-level atoms justify within the main window's bounding box, others within the
            // parent's client rect.
            if (Parent == null)
                parentRect = MainWindow.BoundingBox;
            else
                parentRect = Parent.ClientRect;
            Rectangle newRect = BoundingBox;
            Common.JustifyRect(offset, hJust, vJust, parentRect, ref newRect);
            // The box is assigned only on a real change, avoiding needless notifications.
            if (newRect != BoundingBox)
                BoundingBox = new Rectangle(newRect.Location, newRect.Size);
        }

        // My custom property methods: these are intended to allow scripting access from the Script Text Editor.
        // This facility is a kludge in the absence of a complete, programmer-visible object model exposed by
        // PelteMex, and may be deprecated at any time.

        public object GetCustomProperty(string name)
        {
            // A missing name and a stored null both read as null.
            object value = null;
            if (_customProperties.TryGetValue(name, out value))
                return value;
            return null;
        }
        public void SetCustomProperty(string name, object value)
        {
            // Setting an existing name replaces its value, whatever its case.
            _customProperties[name] = value;
        }

        // My appearance management methods

        public virtual Color GetAdjustedColor(Color inputColor)
        {
            // A disabled atom shows colors in the inactive state shade.
            return Enabled ? inputColor : ThemeHelper.StateColor(inputColor, ControlState.Inactive);
        }

        public void GetOptimalImageScale(out int scaleX, out int scaleY, bool roundUp)
        {
            // Elements 0 and 3 of the screen matrix are its x and y scale terms when there is no
            // rotation.
            GetOptimalImageScale(this._screenMatrix.Elements[0], this._screenMatrix.Elements[3], out scaleX, out scaleY, roundUp);
        }

        public static void GetOptimalImageScale(float scaleX, float scaleY, out int newScaleX, out int newScaleY, bool roundUp)
        {
            // Rounding up turns 2.4 into 3 and 0.6 into 1, and leaves 0 as 0; rounding down turns
            // 2.4 into 2 and clamps anything below 1 up to 1.
            decimal newScale_X, newScale_Y;
            if (roundUp)
            {
                newScale_X = Math.Ceiling((decimal)scaleX);
                newScale_Y = Math.Ceiling((decimal)scaleY);
            }
            else
            {
                newScale_X = Math.Floor((decimal)scaleX);
                newScale_Y = Math.Floor((decimal)scaleY);
                if (newScale_X < decimal.One)
                    newScale_X = decimal.One;
                if (newScale_Y < decimal.One)
                    newScale_Y = decimal.One;
            }
            newScaleX = decimal.ToInt32(newScale_X);
            newScaleY = decimal.ToInt32(newScale_Y);
        }

        public Bitmap CreateBitmap(int width, int height)
        {
            return CreateBitmap(width, height, ImgSizeFlags.KeepAR | ImgSizeFlags.Upsize);
        }

        public Bitmap CreateBitmap(int width, int height, ImgSizeFlags flags)
        {
            // Renders at a whole-number scale big enough to reach the requested size, at least 1,
            // then resizes: for a 100x50 atom asked for 250x80, max(2.5, 1.6) rounds up to 3 and
            // the 300x150 render is resized.
            double ratio = Math.Ceiling(Math.Max((float)width / Size.Width, (float)height / Size.Height));
            if (ratio < 1) ratio = 1;
            PointF scale = new PointF((float)ratio, (float)ratio);
            return Common.ResizeImage(CreateBitmap(scale), width, height, flags, null);
        }

        public Bitmap CreateBitmap()
        {
            return CreateBitmap(null, false, new PointF(1, 1));
        }

        public Bitmap CreateBitmap(PointF scale)
        {
            return CreateBitmap(null, false, scale);
        }
        // Create a Bitmap of this atom, with its Position reset to (0,0). 
        // If makeVisible is true:
        //      All parents and child atoms are made visible while bitmap is generated.
        //      Z-ordering is irrelevant, so everything is draw. This guarantees that the
        //      entire atom plus deformation is captured.
        // If makeVisible is false:
        //      The Bitmap is created based on current visibility settings and Z-ordering.
        // The returned Bitmap may be null if failure occurs.
        public Bitmap CreateBitmap(bool makeVisibleAndEnabled, PointF scale)
        {
            return CreateBitmap(null, makeVisibleAndEnabled, scale);
        }

        // Create a Bitmap of this atom, with its Position reset to (0,0). 
        // If makeVisible is true:
        //      All parents and child atoms are made visible while bitmap is generated.
        //      Z-ordering is irrelevant, so everything is draw. This guarantees that the
        //      entire atom plus deformation is captured.
        // If makeVisible is false:
        //      The Bitmap is created based on current visibility settings and Z-ordering.
        // The returned Bitmap may be null if failure occurs.
        // Optional parameter g allows a Graphics context to be specified, where it is legal to do so
        // (generally, when creating an image of a display element).
        public Bitmap CreateBitmap(Graphics g, bool makeVisibleAndEnabled, PointF scale)
        {
            // Moves the atom to the origin with the requested scale, renders into a new DC sized
            // to the scaled atom, then restores offset, scale, position and size; main-window
            // notifications are suspended the whole time.
            Point saveOrigPosition = Position;
            Size saveOrigSize = Size;
            PointF saveOrigScale = Scale;
            Point saveOrigOffset = Offset;
            // A zero or negative size returns null before anything is changed.
            if (saveOrigSize.Width <= 0 || saveOrigSize.Height <= 0)
                return null;

            _mainWindow.SuspendNotification();
            SetTransform(new Point(), scale, null, new Point(), null);
            AtomDC dc = new AtomDC();
            // The DC is the unscaled size times the scale: a 100x50 atom at scale 2 gets a 200x100
            // surface.
            dc.Create(g, new Size((int)(Size.Width * scale.X), (int)(Size.Height * scale.Y)));
            // Make the atom and all parents visible.
            if (makeVisibleAndEnabled)
            {
                // Each DrawEnableData saves and forces on the enabled and visible flags of this
                // atom and of each ancestor up to its top atom; ResetState puts them back after
                // drawing.
                List<DrawEnableData> savedDrawEnableData = new List<DrawEnableData>();

                savedDrawEnableData.Add(new DrawEnableData(this));
                foreach (Atom atomParent in GetParentToTopPage())
                {
                    savedDrawEnableData.Add(new DrawEnableData(atomParent));
                }
                // Ignore Z order - make sure this atom is drawn on top all other 'cv' orders
                IgnoreZOrderInDraw = true;
                Draw(dc);
                IgnoreZOrderInDraw = false;

                // Restore visibility.
                foreach (DrawEnableData enableData in savedDrawEnableData)
                {
                    enableData.ResetState();
                }
            }
            else
            {
                IgnoreZOrderInDraw = true;
                Draw(dc);
                IgnoreZOrderInDraw = false;
            }

            // Retrieve and save bitmap.
            Bitmap bitmap = dc.GetBitmap();
            // The bitmap is taken before the DC is disposed.
            dc.Dispose();

            // Restore original Position.
            SetTransform(saveOrigOffset, saveOrigScale, null, saveOrigPosition, saveOrigSize);
            _mainWindow.ResumeNotification();

            return bitmap;
        }

        public static bool IgnoreZOrderInDraw { get; set; }

        public bool hasActionScript(bool recursive)
        {
            // True when this atom has any script, or with recursive, when any descendant does.
            if (Events != null && Events.HasScript())
            {
                return true;
            }

            if (recursive && (this is AtomOpen))
            {
                foreach (Atom atom in (this as AtomOpen).Children)
                {
                    if (atom.hasActionScript(true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Atom property information methods

        public virtual string FriendlyObjectName { get { return "Object"; } }		// name (speech) of this object.

        public virtual IEnumerator GetPropertyEnumerator()
        {
            return null;
        }

        // my IDisposable interface methods:

        #region IDisposable Members

        public void Dispose()
        {
            // The finalizer is suppressed because the disposing path has already run.
            this.Dispose(true);

            // disable finalize
            System.GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // Runs once; only an explicit dispose releases focus and mouse capture held by this
            // atom, since finalizers must not touch other managed objects.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (Focus)
                        Focus = false;
                    if (MouseCapture)
                        MouseCapture = false;
                }
                _disposed = true;
            }
        }

        public virtual object Clone()
        {
            // A full clone, which gets a fresh unique id and scan order -1.
            return NewCopyOrClone(false, true);
        }

        // Clone this atom.  If fullCopy is true, we are creating an exact duplicate.
        // Otherwise, we are copying for paste styles (in which case most attributes of the
        // master editable atom are not copied, and new ids are generated).
        public object Clone(bool fullCopy)
        {
            return NewCopyOrClone(false, fullCopy);
        }

        public virtual void Copy(Atom sourceAtom)
        {
            // Copies from the source into this existing atom as a copy, so the source's id is
            // kept.
            CopyOrClone(sourceAtom, true, true);
        }

        public void Copy(Atom sourceAtom, bool fullCopy)
        {
            CopyOrClone(sourceAtom, true, fullCopy);
        }

        // new copy
        public Atom NewCopy()
        {
            return NewCopyOrClone(true, true);
        }

        public Atom NewCopy(bool fullCopy)
        {
            return NewCopyOrClone(true, fullCopy);
        }

        public Atom NewCopyOrClone(bool isCopy, bool fullCopy)
        {
            // Builds a new instance of the runtime type through its MainWindow constructor, public
            // or not, on the same main window, then copies into it; null when no such constructor
            // exists.
            Type t = this.GetType();
            Type[] paramTypes = new Type[] { typeof(MainWindow) };
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, paramTypes, null);

            Atom atom = null;
            if (ci != null)
            {
                atom = (Atom)ci.Invoke(new object[] { this._mainWindow });
                if (atom != null)
                {
                    atom.CopyOrClone(this, isCopy, fullCopy);
                }
            }
            return atom;
        }

        protected virtual void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            // Name, bounding box, theme properties and a clone of the background image are copied
            // in every case. A full copy adds flags, cues, matrices, animations, events cloned for
            // the new owner and custom properties; a copy then keeps the source's id, selection
            // and scan order, while a clone gets a fresh id and scan order -1.
            if (sourceAtom.Name != null)
                Name = string.Copy(sourceAtom.Name);
            _boundingBox = sourceAtom._boundingBox;
            // Both atoms need theme helpers here.
            _propHelper.Copy(sourceAtom._propHelper);
            _bkgImage = sourceAtom._bkgImage != null ? sourceAtom._bkgImage.Clone() : null;
            if (fullCopy)
            {
                _capabilities = sourceAtom._capabilities;
                _enabled = sourceAtom._enabled;
                _scannable = sourceAtom._scannable;
                _visible = sourceAtom._visible;
                _locked = sourceAtom._locked;
                _groupScanType = sourceAtom._groupScanType;
                _movableType = sourceAtom._movableType;
                _isTarget = sourceAtom._isTarget;
                _message = sourceAtom._message;
                _audioCue = sourceAtom._audioCue;
                _rowColAudioCue = sourceAtom._rowColAudioCue;
                GridLocation = sourceAtom.GridLocation;
                _localMatrix = sourceAtom._localMatrix.Clone();
                _localClientMatrix = sourceAtom._localClientMatrix.Clone();
                _screenMatrix = sourceAtom._screenMatrix.Clone();
                _animScroll = sourceAtom._animScroll.Clone();
                _animOffset = sourceAtom._animOffset.Clone();
                _animSize = sourceAtom._animSize.Clone();
                _animPos = sourceAtom._animPos.Clone();
                _animRot = sourceAtom._animRot.Clone();
                _animScale = sourceAtom._animScale.Clone();
                _targetScanType = sourceAtom._targetScanType;
                _clientMargin = sourceAtom._clientMargin;
                HorizontalAlignment = sourceAtom.HorizontalAlignment;
                VerticalAlignment = sourceAtom.VerticalAlignment;
                _padding = sourceAtom._padding;
                DataBinding = sourceAtom.DataBinding;
                _hostOverrideFlags = sourceAtom._hostOverrideFlags;
                _scrollable = sourceAtom._scrollable;
                _swipeStyle = sourceAtom._swipeStyle;
                _scrollVisibility = sourceAtom._scrollVisibility;
                // Events are cloned with this atom as owner, so scripts run against the copy.
                _events = sourceAtom._events.Clone(this);
                if (sourceAtom._designerEvents != null)
                    _designerEvents = string.Copy(sourceAtom._designerEvents);
                _customProperties = new Dictionary<string, object>(sourceAtom._customProperties, StringComparer.OrdinalIgnoreCase);
                if (isCopy)
                {
                    _uniqueId = sourceAtom._uniqueId;
                    Selected = sourceAtom.Selected;
                    _scanOrder = sourceAtom._scanOrder;
                    return;
                }
                _uniqueId = Guid.NewGuid().ToString();
                _scanOrder = -1;
            }
        }

        public virtual void AfterMove()
        {
        }

        // You may wish to override the following method in a subclass.

        public virtual void OnAddToScreenModel(
            List<ScreenModelItem> modelList,
            ScreenModelFlags flags,
            bool isRootAtom)
        {
            // A drag target pass marks the item as a target; any other pass marks it selectable.
            ScreenModelItem.ItemFlags itemFlags = ScreenModelItem.ItemFlags.IsSelectable;
            if ((flags & ScreenModelFlags.DragTarget) != 0)
                itemFlags = ScreenModelItem.ItemFlags.IsTarget;
            modelList.Add(new ScreenModelItem(this, itemFlags));
        }

        // The following IInputHandler interface declarations may be overridden by subclasses.
        // They are called from MainWindow when mouse/keyboard events are directed to their
        // containing window.
        // It is a the responsibility of subclasses to perform any own hit-testing to determine
        // the appropriate subpart of the Atom to which to forward events (if not 'this' itself).

        public virtual void OnMouseEnter(MouseEventArgs e)
        {
            // Mouse entry and exit go through the same highlight path as scanning, with the mouse
            // flag set.
            OnHighlight(true, true, null);
        }

        public virtual void OnMouseLeave()
        {
            OnHighlight(false, true, null);
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        public virtual void OnMouseWheel(MouseEventArgs e)
        {
        }

        public virtual void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e)
        {
            // Selection down and up are routed to the mouse handlers, so subclasses can respond to
            // both through one pair of overrides.
            if (type == OnSelectType.Down)
                OnMouseDown(e);
            else if (type == OnSelectType.Up)
                OnMouseUp(e);
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
        }

        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
        }

        public virtual void OnDragEnter(DragEventArgs e)
        {
            // The base refuses drops until a subclass says otherwise.
            e.Effect = DragDropEffects.None;
        }

        public virtual void OnDragOver(DragEventArgs e)
        {
        }

        public virtual void OnDragDrop(DragEventArgs e)
        {
        }

        public virtual void OnDragLeave(EventArgs e)
        {
        }


        public virtual void OnSysButtonDown(SysButton eBtn)
        {
        }
        public virtual void OnSysButtonUp(SysButton eBtn)
        {
        }

        public virtual void OnScreenUpdate(AtomDC dc, Rectangle rect)
        {
        }

        public virtual bool OnFocus(bool bFocus)
        {
            // Default handling: focusable atoms allow focus.
            return HasCapability(Capability.Focusable);
        }

        public virtual void OnActivate(bool bActivate)
        {
        }

        // The following IAtom interface declarations do not need to be overridden by subclasses.

        #region IAtom Members

        // Animator override method

        public override AnimStatus Update(int curTic)
        {
            // Keep track of the old invalidation rectangle
            Rectangle oldClient = ClientRect;

            // Advances the base animations and the offset, scroll and size animations each tick,
            // combining their status flags.
            AnimStatus status = base.Update(curTic) | _animOffset.Update() | _animScroll.Update() | _animSize.Update();

            // Only when position and size both moved this tick are the matrices rebuilt and an
            // area invalidated here.
            if ((status & (AnimStatus.Position | AnimStatus.Size)) == (AnimStatus.Position | AnimStatus.Size))
            {
                TransformChanged(AtomTransformType.Position | AtomTransformType.Size);

                // Invalidate both the old client area and the new bounding box area to clear all traces of the previous frame
                Point[] oldPoints = RectToPoints(oldClient);
                _screenMatrix.TransformPoints(oldPoints);
                Rectangle newBounds = Rectangle.Union(PointsToRect(oldPoints), ScreenRect);
                // The area is grown by 2 on each side and shifted by -1, so it gains three pixels
                // on the left and top and one on the right and bottom: (10,10,20,20) becomes
                // (7,7,24,24).
                newBounds.Inflate(2, 2);
                newBounds.Offset(-1, -1);

                MainWindow.Invalidate(newBounds);
            }
            return status;
        }

        public void OffsetBy(PointF delta, float seconds, AnimFlag flags)
        {
            // Each animated setter folds the animation's status into the animator's status, so the
            // combined status reflects the newly started animation.
            _animOffset.MoveBy(delta, seconds, flags);
            _status |= _animOffset.Status;
        }

        public void OffsetBy(float x, float y, float seconds, AnimFlag flags)
        {
            _animOffset.MoveBy(x, y, seconds, flags);
            _status |= _animOffset.Status;
        }

        public void OffsetTo(PointF loc, float seconds, AnimFlag flags)
        {
            _animOffset.MoveTo(loc, seconds, flags);
            _status |= _animOffset.Status;
        }

        public void OffsetTo(float x, float y, float seconds, AnimFlag flags)
        {
            _animOffset.MoveTo(x, y, seconds, flags);
            _status |= _animOffset.Status;
        }

        public void SizeBy(SizeF delta, float seconds, AnimFlag flags)
        {
            _animSize.MoveBy(new PointF(delta.Width, delta.Height), seconds, flags);
            _status |= _animSize.Status;
        }

        public void SizeBy(float width, float height, float seconds, AnimFlag flags)
        {
            _animSize.MoveBy(width, height, seconds, flags);
            _status |= _animSize.Status;
        }

        public void SizeTo(SizeF sz, float seconds, AnimFlag flags)
        {
            _animSize.MoveTo(new PointF(sz.Width, sz.Height), seconds, flags);
            _status |= _animSize.Status;
        }

        public void SizeTo(float width, float height, float seconds, AnimFlag flags)
        {
            _animSize.MoveTo(width, height, seconds, flags);
            _status |= _animSize.Status;
        }

        public void ScrollBy(PointF delta, float seconds, AnimFlag flags)
        {
            _animScroll.MoveBy(delta, seconds, flags);
            _status |= _animScroll.Status;
        }

        public void ScrollBy(float x, float y, float seconds, AnimFlag flags)
        {
            _animScroll.MoveBy(x, y, seconds, flags);
            _status |= _animScroll.Status;
        }

        public void ScrollTo(PointF loc, float seconds, AnimFlag flags)
        {
            _animScroll.MoveTo(loc, seconds, flags);
            _status |= _animScroll.Status;
        }

        public void ScrollTo(float x, float y, float seconds, AnimFlag flags)
        {
            _animScroll.MoveTo(x, y, seconds, flags);
            _status |= _animScroll.Status;
        }

        public bool SubstituteActionText(string toMatch, string replacement)
        {
            // Replaces text in every script except Localize ones, across the subtree; returns
            // whether any script contained it.
            bool success = false;
            foreach (ScriptEvent evt in this._events)
            {
                if (evt.Type != ScriptEventType.Localize)
                {
                    string script = evt.Script;
                    if (script.Contains(toMatch))
                    {
                        success = true;
                        evt.Script = script.Replace(toMatch, replacement);
                    }
                }
            }
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> myChildren = ((AtomOpen)this).Children;
                if (myChildren != null)
                    foreach (Atom childAtom in myChildren)
                        if (childAtom.SubstituteActionText(toMatch, replacement))
                            success = true;
            }
            return success;
        }

        // Other IAtom methods which probably do not need to be overridden by subclasses.

        protected void TransformChanged(AtomTransformType type)
        {
            // The local matrices are rebuilt before the screen matrix, which is built from them,
            // and the parent hears last.
            UpdateTransform();
            OnTransformChanged(type);
            if (_parent != null)
                _parent.OnChildTransformChanged(this, type);
        }

        public virtual void OnChildTransformChanged(Atom child, AtomTransformType type)
        {
        }

        public virtual void OnTransformChanged(AtomTransformType type)
        {
            // The screen matrix applies the local matrix first, then the parent's client offset,
            // then the parent's screen matrix; an atom without a parent has its local matrix as
            // its screen matrix.
            _screenMatrix.Reset();
            if (_parent != null)
            {
                _screenMatrix.Multiply(_parent.ScreenMatrix);
                Rectangle rc = _parent.ClientRect;
                _screenMatrix.Translate(rc.X, rc.Y);
            }

            _screenMatrix.Multiply(_localMatrix, MatrixOrder.Prepend);
        }

        public virtual void OnModeChanged(ApplicationMode oldMode, ApplicationMode newMode)
        {
        }

        public virtual void OnInputMethodChanged(InputMethodType oldType, InputMethodType newType)
        {
        }

        protected virtual void OnUpdateLayout()
        {
        }

        protected virtual void OnModalEnded()
        {
            // Raised only from ModalEnd after the main window has released the atom.
            if (ModalEnded != null)
                ModalEnded(this);
        }

        protected virtual void OnEnabled(bool enabled)
        {
            // Children whose own flag is off are skipped, along with their subtrees.
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                if (children == null || children.Count == 0)
                    return;
                foreach (Atom child in children)
                {
                    if (child._enabled)
                        child.OnEnabled(enabled);
                }
            }
        }

        protected virtual void OnDraw(AtomDC dc)
        {
            // The base draws only a blue outline of its local rect.
            ThemeHelper.DrawBorder(dc.Graphics, LocalRect, Pens.Blue);
        }

        protected void DrawBkgImage(AtomDC dc, ControlState state)
        {
            if (_bkgImage == null)
                return;
            // Passes the x and y screen scale terms so the image can be drawn at a resolution that
            // suits the current zoom.
            _bkgImage.Draw(dc.Graphics, LocalRect, _screenMatrix.Elements[0], _screenMatrix.Elements[3], state);
        }

        protected virtual bool SetClipping(AtomDC dc)
        {
            // Clips and transforms the DC to this atom's local space in the parent's client space.
            return dc.SetClientSpace(_localMatrix, Size);
        }

        protected virtual bool ShouldHitTestChild(Atom atom)
        {
            return true;
        }

        protected AtomDC GetDC(out AtomDcState prevState)
        {
            if (_mainWindow == null)
            {
                prevState = null;
                return null;
            }
            AtomDC dc = _mainWindow.DC;
            prevState = dc.GetState();
            // The DC is sized from the screen-mapped rect, so scaling and rotation are reflected
            // in the clip size.
            Rectangle screenRect = LocalRect;
            LocalToScreen(ref screenRect);
            dc.ResetClipping();
            dc.SetClientSpace(_localMatrix, screenRect.Size);
            return dc;
        }

        protected AtomDC GetParentDC(out AtomDcState prevState)
        {
            if (_mainWindow == null)
            {
                prevState = null;
                return null;
            }
            // Atoms with no parent draw in the current page's client space, or the main window's
            // when no page is open.
            AtomOpen parent = Parent;
            if (Parent == null)
            {
                parent = _mainWindow.CurrentPage;
                if (parent == null)
                    parent = _mainWindow;
            }
            AtomDC dc = _mainWindow.DC;
            prevState = dc.GetState();
            dc.ResetClipping();
            dc.SetClientSpace(parent._localClientMatrix, parent.Size);
            return dc;
        }

        protected bool PendLayout()
        {
            // Returns false when layout ran now, true when it was deferred.
            if (_layoutEnabled)
            {
                OnUpdateLayout();
                return false;
            }
            _layoutChanged = true;
            return true;
        }

        public virtual bool CanExecute()
        {
            return true;
        }

        protected bool CanExecute(bool allowEmptyScript)
        {
            // System popups and system buttons can always run. A movable atom runs unless an
            // exclusive script is executing. With no Selected script, the atom runs only when
            // allowEmptyScript is set and nothing exclusive is executing; with one, it runs unless
            // both it and the current execution are exclusive.
            if (PageOf() is SystemPopup || HasCapability(Capability.SystemButton))
                return true;
            bool executingExclusive = _mainWindow.ProjectContext != null && _mainWindow.ProjectContext.IsExecutingExclusive;
            if (_movableType != MovableObjectType.None && !executingExclusive)
                return true;
            ScriptEvent selectedEvent = Events.GetValidEvent(ScriptEventType.Selected);
            if (selectedEvent == null)
                return allowEmptyScript && !executingExclusive;
            return !(selectedEvent.GetExecInterruptType() == AseInterruptType.Exclusive && executingExclusive);
        }

        protected void SetThemePropTextProps()
        {
            GetThemePropHelper();
        }

        protected virtual void OnAddWindowless(Atom windowless)
        {
            // Ignores atoms that are not windowless and ones already listed.
            if (_windowlessAtoms == null)
                _windowlessAtoms = new List<WindowlessAtom>();
            WindowlessAtom windowlessAtom = windowless as WindowlessAtom;
            if (windowlessAtom != null && !_windowlessAtoms.Contains(windowlessAtom))
                _windowlessAtoms.Add(windowlessAtom);
        }

        protected virtual void OnRemoveWindowless(Atom windowless)
        {
            if (_windowlessAtoms == null)
                return;
            // A null argument clears the whole list.
            if (windowless == null)
            {
                _windowlessAtoms.Clear();
                return;
            }
            WindowlessAtom windowlessAtom = windowless as WindowlessAtom;
            if (windowlessAtom != null && _windowlessAtoms.Contains(windowlessAtom))
                _windowlessAtoms.Remove(windowlessAtom);
        }

        protected virtual bool NameExistsRecursive(string name, Atom excludeObj)
        {
            // The excluded atom's own name is skipped, but its children are still checked; names
            // compare case-insensitively.
            if (excludeObj == null || excludeObj != this)
            {
                if (string.Equals(_name, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = 0; i < children.Count; ++i)
                {
                    if (children[i].NameExistsRecursive(name, excludeObj))
                        return true;
                }
            }
            return false;
        }

        private ReadOnlyCollection<Atom> GetParentToTopPage()
        {
            // Ancestors from the parent up to and including the top atom, nearest first; empty for
            // an atom without a parent.
            List<Atom> atoms = new List<Atom>();
            GetParentToTopPageRecursiveHelper(atoms);
            return atoms.AsReadOnly();
        }

        private void GetParentToTopPageRecursiveHelper(List<Atom> atoms)
        {
            Atom parent = Parent;
            if (parent == null)
                return;
            atoms.Add(parent);
            if (parent == TopAtom)
                return;
            parent.GetParentToTopPageRecursiveHelper(atoms);
        }

        private void SetThemePropFont(ThemePropHelper prop, Font font)
        {
            if (prop != null)
            {
                // Stores the font as family, whole point size and style rather than as a Font
                // object.
                prop.FontFamily = (ThemeStringRef)font.Name;
                prop.FontSize = (ThemeIntRef)(int)(font.SizeInPoints + 0.5);
                prop.FontStyle = (ThemeEnumRef<FontStyle>)font.Style;
            }
        }

        internal bool HasUniqueId()
        {
            return _uniqueId != null;
        }

        public virtual void IncrementReferences(ProjectSys.MpsContext context)
        {
            // Registers references from the scripts and from the background image, the latter
            // under this atom's reference path.
            _events.IncrementReferences(context);
            if (_bkgImage != null)
                _bkgImage.IncrementReferences(context, GetRefPath());
        }

        protected virtual void OnSetParent()
        {
            // The theme comes from the parent except when the parent is the main window; the main
            // window and top atom are taken from the parent.
            if (_parent != null)
            {
                if (_parent != _mainWindow)
                    Theme = _parent.Theme;
                if (_mainWindow != _parent.MainWindow)
                    _mainWindow = _parent.MainWindow;
                if (_parent == _mainWindow)
                    _topAtom = this;
                else
                    _topAtom = _parent.TopAtom;
            }
            else
                _topAtom = null;

            // TopLevel is held exactly when the parent is the main window.
            if (_parent != null && _parent == _mainWindow)
                AddCapabilities(Capability.TopLevel);
            else
                RemoveCapabilities(Capability.TopLevel);

            // An atom detached from every tree gives up keyboard focus.
            if (_topAtom == null && _mainWindow.Focus == this)
                _mainWindow.Focus = null;

            // Every descendant recomputes its top atom and main window before this atom's screen
            // matrix is rebuilt.
            if (HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)this).Children;
                for (int i = 0; i < children.Count; ++i)
                    children[i].OnSetParent();
            }
            OnTransformChanged(AtomTransformType.Position | AtomTransformType.Size);
        }

        // Convert the given rectangle to an array of 4 Points
        private static Point[] RectToPoints(Rectangle pRect)
        {
            // Corners clockwise from top-left; the right and bottom corners use X plus Width and Y
            // plus Height.
            return new Point[] {new Point(pRect.X, pRect.Y),
                              new Point(pRect.X + pRect.Width, pRect.Y),
                              new Point(pRect.X + pRect.Width, pRect.Y + pRect.Height),
                              new Point(pRect.X, pRect.Y + pRect.Height) };
        }

        // Compute the bounding rectangle for the given points
        private static Rectangle PointsToRect(Point[] pts)
        {
            // Bounding box of the points: (2,5), (8,1) and (4,9) give (2,1,6,8).
            int minX = pts[0].X;
            int minY = pts[0].Y;
            int maxX = pts[0].X;
            int maxY = pts[0].Y;

            for (int i = 1; i < pts.Length; ++i)
            {
                if (pts[i].X < minX)
                    minX = pts[i].X;
                else if (pts[i].X > maxX)
                    maxX = pts[i].X;
                if (pts[i].Y < minY)
                    minY = pts[i].Y;
                else if (pts[i].Y > maxY)
                    maxY = pts[i].Y;
            }
            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        public static void MapPoints(Atom atomFrom, bool inClient, Atom atomTo, bool toClient, ref Point[] points)
        {
            // From an atom's space: the client offset if asked, then its screen matrix. Into an
            // atom's space: the inverse screen matrix, then minus the client offset. A null atom
            // on either side means screen coordinates.
            if (atomFrom != null)
            {
                if (inClient)
                {
                    Rectangle rc = atomFrom.ClientRect;
                    Matrix mx = new Matrix();
                    mx.Translate(rc.X, rc.Y);
                    mx.TransformPoints(points);
                }
                // To adjust points from atomFrom space to absolute screen coordinates,
                // multiply by matrix.
                atomFrom._screenMatrix.TransformPoints(points);
            }
            if (atomTo != null)
            {
                // To adjust points from absolute screen coordinate space to atomTo space,
                // multiply by inverse of atomTo matrix.
                Matrix inverse = atomTo._screenMatrix.Clone();
                inverse.Invert();
                inverse.TransformPoints(points);

                if (toClient)
                {
                    Rectangle rc = atomTo.ClientRect;
                    Matrix mx = new Matrix();
                    mx.Translate(rc.X, rc.Y);
                    mx.Invert();
                    mx.TransformPoints(points);
                }
            }
        }

        public static void MapPoint(Atom atomFrom, bool inClient, Atom atomTo, bool toClient, ref Point point)
        {
            Point[] pts = new Point[] { point };
            MapPoints(atomFrom, inClient, atomTo, toClient, ref pts);
            point = pts[0];
        }

        public static void MapRect(Atom atomFrom, bool inClient, Atom atomTo, bool toClient, ref Rectangle pRect)
        {
            Point[] pts = RectToPoints(pRect);
            MapPoints(atomFrom, inClient, atomTo, toClient, ref pts);
            pRect = PointsToRect(pts);
        }

        public static bool ResizeRect(Rectangle rectOld, ref Rectangle rectNew, ref Point offset, ResizeMode resizeMode, bool bConstrained, int minimumSize)
        {
            // Applies a drag of offset to the handle named by resizeMode. Only one horizontal edge
            // (right checked before left) and one vertical edge (top before bottom) moves. offset
            // is rewritten to the delta actually applied, and the result says whether the size
            // changed.
            int deltaT = 0, deltaB = 0, deltaL = 0, deltaR = 0;

            switch (resizeMode)
            {
                case ResizeMode.ResizeNW:		// top, left
                    deltaL = offset.X;
                    deltaT = offset.Y;
                    // With bConstrained, the second delta follows the first in the old aspect
                    // ratio, so the old width and height must be non-zero; a 100x50 rect dragged
                    // 20 right on the east handle moves its bottom by 10.
                    if (bConstrained)
                        deltaT = (deltaL * rectOld.Height) / rectOld.Width;
                    break;

                case ResizeMode.ResizeN:		// top
                    deltaT = offset.Y;
                    if (bConstrained)
                        deltaR = -(deltaT * rectOld.Width) / rectOld.Height;
                    break;

                case ResizeMode.ResizeNE:	// top, right
                    deltaR = offset.X;
                    deltaT = offset.Y;
                    if (bConstrained)
                        deltaT = -(deltaR * rectOld.Height) / rectOld.Width;
                    break;

                case ResizeMode.ResizeE:		// right
                    deltaR = offset.X;
                    if (bConstrained)
                        deltaB = (deltaR * rectOld.Height) / rectOld.Width;
                    break;

                case ResizeMode.ResizeSE:	// bottom, right
                    deltaR = offset.X;
                    deltaB = offset.Y;
                    if (bConstrained)
                        deltaB = (deltaR * rectOld.Height) / rectOld.Width;
                    break;

                case ResizeMode.ResizeS:		// bottom
                    deltaB = offset.Y;
                    if (bConstrained)
                        deltaR = (deltaB * rectOld.Width) / rectOld.Height;
                    break;

                case ResizeMode.ResizeSW:	// bottom, left
                    deltaL = offset.X;
                    deltaB = offset.Y;
                    if (bConstrained)
                        deltaB = -(deltaL * rectOld.Height) / rectOld.Width;
                    break;

                case ResizeMode.ResizeW:		// left
                    deltaL = offset.X;
                    if (bConstrained)
                        deltaB = -(deltaL * rectOld.Height) / rectOld.Width;
                    break;
            }
            // The new rect starts as the old one and only the dragged edges change.
            rectNew = rectOld;
            // Adjust positions as needed

            if (deltaR != 0)
            {
                // Dragging an edge past the opposite one by more than minimumSize flips the rect;
                // less than that stops at minimumSize. For (0,0,100,50) with minimum 10, an east
                // drag of -95 gives width 10, and one of -130 gives (-30,0,30,50).
                if ((rectOld.Width + deltaR) < -minimumSize)
                {
                    rectNew.X = rectOld.Right + deltaR;
                    rectNew.Width = rectOld.X - rectNew.X;
                }
                else
                {
                    if ((rectOld.Width + deltaR) < minimumSize)
                        deltaR = minimumSize - rectOld.Width;
                    rectNew.Width = rectOld.Width + deltaR;
                }
                offset.X = deltaR;
            }
            else if (deltaL != 0)
            {
                if ((rectOld.Width - deltaL) < -minimumSize)
                {
                    rectNew.Width = rectOld.X + deltaL - rectOld.Right;
                    rectNew.X = rectOld.Right;
                }
                else
                {
                    if ((rectOld.Width - deltaL) < minimumSize)
                        deltaL = rectOld.Width - minimumSize;
                    rectNew.X = rectOld.X + deltaL;
                    rectNew.Width = rectOld.Width - deltaL;
                }
                offset.X = deltaL;
            }
            if (deltaT != 0)
            {
                if ((rectOld.Height - deltaT) < -minimumSize)
                {
                    rectNew.Height = rectOld.Y + deltaT - rectOld.Bottom;
                    rectNew.Y = rectOld.Bottom;
                }
                else
                {
                    if ((rectOld.Height - deltaT) < minimumSize)
                        deltaT = rectOld.Height - minimumSize;
                    rectNew.Y = rectOld.Y + deltaT;
                    rectNew.Height = rectOld.Height - deltaT;
                }
                offset.Y = deltaT;
            }
            else if (deltaB != 0)
            {
                if ((rectOld.Height + deltaB) < -minimumSize)
                {
                    rectNew.Y = rectOld.Bottom + deltaB;
                    rectNew.Height = rectOld.Y - rectNew.Y;
                }
                else
                {
                    if ((rectOld.Height + deltaB) < minimumSize)
                        deltaB = minimumSize - rectOld.Height;
                    rectNew.Height = rectOld.Height + deltaB;
                }
                offset.Y = deltaB;
            }
            return ((rectOld.Width != rectNew.Width) || (rectOld.Height != rectNew.Height));
        }

        // This stuff was pulled out of MainWindow, as MainWindow is being de-coupled from DisplayAtom
        // The assumption is that this operation works on the normal atom BoundingBox, and not
        // any other bounds which might be indirectly specified through parameters.

        // Here is a summary of how much of rect should stay visible:
        //    The default value amountVisible of 5.  This can be overridden by the other
        //    method overloads.  This implementation will ensure that the rect has no more
        //    than 5 pixels off to one side or hanging off the bottom.
        //    In the horizontal direction, we also allow a 5 pixel leeway for the case of left or right
        //    justification i.e. such a rect can go beyond the right or left edge by up to 5 pixels.
        public static void ValidateBoundingBox(ref Rectangle rect, Rectangle rc_client)
        {
            // The default keeps 5 pixels of the rect inside the container.
            ValidateBoundingBox(ref rect, rc_client, 5);
        }

        // Overload for rect validation.  Here, amountVisible specifies how many pixels should remain
        // visible from any edge that point beyond the container rect, except for the left and right
        // edges of the rect, where the left/right/center justification rule will apply.
        public static void ValidateBoundingBox(ref Rectangle rect, Rectangle rc_client, int amountVisible)
        {
            ValidateBoundingBox(ref rect, rc_client, new Size(amountVisible, amountVisible));
        }

        // Overload for rect validation.  Here, amountVisible represents a specific amount of the rect
        // that must remain visible at all times.
        public static void ValidateBoundingBox(ref Rectangle rect, Rectangle rc_client, Size amountVisible)
        {
            // The visible amount is capped at the container size. In an 800-wide container a
            // 100-wide rect at X=900 moves to X=795, and one at X=-200 moves to X=-95; vertical
            // handling is the same.
            if (amountVisible.Width > rc_client.Width)
                amountVisible.Width = rc_client.Width;
            if (amountVisible.Height > rc_client.Height)
                amountVisible.Height = rc_client.Height;

            if (rect.X > rc_client.X + rc_client.Width - amountVisible.Width)
                rect.X = rc_client.X + rc_client.Width - amountVisible.Width;
            else if (rect.Right < rc_client.X + amountVisible.Width)
                rect.X = -rect.Width + rc_client.X + amountVisible.Width;

            if (rect.Y > rc_client.Y + rc_client.Height - amountVisible.Height)
                rect.Y = rc_client.Y + rc_client.Height - amountVisible.Height;
            else if (rect.Bottom < rc_client.Y + amountVisible.Height)
                rect.Y = -rect.Height + rc_client.Y + amountVisible.Height;
        }

        public static void ValidateRect(ref Rectangle rect, Rectangle rc_client)
        {
            ValidateRect(ref rect, rc_client, 5);
        }

        public static void ValidateRect(ref Rectangle rect, Rectangle rc_container, int amountVisible)
        {
            ValidateRect(ref rect, rc_container, new Size(amountVisible, amountVisible));
        }


        public static void ValidateRect(ref Rectangle rect, Rectangle rc_container, Size amountVisible)
        {
            // Same adjustment as ValidateBoundingBox, but the visible amount is not capped at the
            // container size.
            if (rect.X > rc_container.Right - amountVisible.Width)
                rect.X = rc_container.Right - amountVisible.Width;
            else if (rect.Right < rc_container.X + amountVisible.Width)
                rect.X = rc_container.X + amountVisible.Width - rect.Width;

            if (rect.Y > rc_container.Bottom - amountVisible.Height)
                rect.Y = rc_container.Bottom - amountVisible.Height;
            else if (rect.Bottom < rc_container.Y + amountVisible.Height)
                rect.Y = rc_container.Y + amountVisible.Height - rect.Height;
        }

        public static void SaveCapabilities(List<AtomCapabilityItem> capabilityItems, Atom atom, Capability capsToRemove)
        {
            // Null atoms, and null capabilityItems do not get added to the list.
            if (atom == null || capabilityItems == null)
                return;

            Capability prevCaps = atom.Capabilities;
            atom.RemoveCapabilities(capsToRemove);
            if (atom.Capabilities != prevCaps)
            {
                capabilityItems.Add(new AtomCapabilityItem(atom, prevCaps));
            }

            if (atom.HasChildren)
            {
                ReadOnlyCollection<Atom> children = ((AtomOpen)atom).Children;
                for (int n = 0; n < children.Count; ++n)
                    SaveCapabilities(capabilityItems, children[n], capsToRemove);
            }
        }

        public static void RestoreCapabilities(List<AtomCapabilityItem> capabilityItems)
        {
            if (capabilityItems == null)
                return;
            // Restores in list order through the Capabilities setter.
            for (int n = 0; n < capabilityItems.Count; ++n)
                capabilityItems[n].Atom.Capabilities = capabilityItems[n].Capability;
        }


        #endregion

        // Following are some miscellaneous helper routines.

        public static string XmlNode_Object = "atom";
        /// <summary>
        /// Load matches these names case-insensitively, so changing only a name's case keeps older
        /// files readable, while any other change stops those elements from loading.
        /// </summary>
        public const string XmlNode_Version = "version";
        public const string XmlNode_Name = "name";
        public const string XmlNode_Parent = "parent";
        public const string XmlNode_BoundingBox = "boundingBox";
        public const string XmlNode_Scale = "scale";
        public const string XmlNode_Offset = "offset";
        public const string XmlNode_Scroll = "scroll";
        public const string XmlNode_Rotation = "rotation";
        public const string XmlNode_UniqueID = "uniqueId";
        public const string XmlNode_Visible = "Visible";
        public const string XmlNode_Enabled = "Enabled";
        public const string XmlNode_Scannable = "Scannable";
        public const string XmlNode_Locked = "Locked";
        public const string XmlNode_ScanOrder = "scanOrder";
        public const string XmlNode_GroupScanType = "groupScanType";
        public const string XmlNode_MovableType = "MovableType";
        public const string XmlNode_IsTarget = "IsTarget";
        public const string XmlNode_TargetScanType = "targetscan";
        public const string XmlNode_GridLoc = "GridLoc";
        public const string XmlNode_Message = "message";
        public const string XmlNode_AudioCue = "audioCue";
        public const string XmlNode_RowColAudioCue = "rowColAudioCue";
        public const string XmlNode_TextCue = "textCue";
        public const string XmlNode_DesignerEvents = "designerEvents";
        public const string XmlNode_HorizontalAlignment = "horzalign";
        public const string XmlNode_VerticalAlignment = "vertalign";
        public const string XmlNode_Padding = "padding";
        public const string XmlNode_DataBinding = "DataBinding";
        public const string XmlNode_ClientMargin = "ClientMargin";
        public const string XmlNode_BkgImage = "bkgImg";
        public const string XmlNode_HostOverrideFlags = "HostOverrideFlags";
        public const string XmlNode_Scrollable = "scrollable";
        public const string XmlNode_SwipeStyle = "swipestyle";
        public const string XmlNode_ScrollVis = "scrollvis";
        public const string XmlNode_LCLID = "lclid";
       
        public const string XmlAttr_Value = "value";
        public const string XmlAttr_Type = "type";
        public const string XmlAttr_Version = "version";
        public const string XmlAttr_Text = "text";
        public const string XmlAttr_X = "X";
        public const string XmlAttr_Y = "Y";
        public const string XmlAttr_Width = "Width";
        public const string XmlAttr_Height = "Height";

        public static void WriteXmlValue(XmlWriter writer, string elementName, string valString)
        {
            // Writes an element with a single value attribute, such as Visible with value True.
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(Atom.XmlAttr_Value, valString);
            writer.WriteEndElement();
        }

        public static string SerializeBase64(object o)
        {
            // The result is a length, a colon and the base64 data; DeserializeBase64 splits at the
            // first colon, decodes the rest and reads at most that many bytes.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, o);

            byte[] streamContents = stream.GetBuffer();

            return streamContents.Length.ToString() + ":" + Convert.ToBase64String(streamContents, 0, streamContents.Length, Base64FormattingOptions.None);
        }

        public static object DeserializeBase64(string s)
        {
            int i = s.IndexOf(':');
            int usedLength = Convert.ToInt32(s.Substring(0,i));
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(s.Substring(i+1)), 0, usedLength);
            BinaryFormatter formatter = new BinaryFormatter();
            return formatter.Deserialize(stream);
        }

        public static ImageAttributes GetDisabledImageAttributes()
        {
            // Each color channel becomes 0.3 of itself plus 0.7, with alpha unchanged, so images
            // fade toward white: black becomes 0.7 gray and mid gray 0.5 becomes 0.85.
            ColorMatrix src = new ColorMatrix(new float[][] { new float[] { 0.3f, 0, 0, 0, 0 },
                                                                      new float[] { 0, 0.3f, 0, 0, 0 },
                                                                      new float[] { 0, 0, 0.3f, 0, 0 },
                                                                      new float[] { 0, 0, 0, 1, 0 },
                                                                      new float[] { 0.7f, 0.7f, 0.7f, 0, 1f } });
            ImageAttributes attr = new ImageAttributes();
            attr.SetColorMatrix(src);
            return attr;
        }

        public static void DrawDisabledImage(AtomDC dc, Image liveImage, Rectangle targetRect)
        {
            // Draws the whole image into the target rect with the faded colors and releases the
            // attributes afterwards.
            ImageAttributes attr = GetDisabledImageAttributes();

            GraphicsUnit unit = GraphicsUnit.Pixel;
            Rectangle r = Rectangle.Round(liveImage.GetBounds(ref unit));

            dc.Graphics.DrawImage(liveImage, targetRect, r.X, r.Y, r.Width, r.Height, GraphicsUnit.Pixel, attr);
            attr.Dispose();
        }

        #region ThirdPartyThemeSupport

        public virtual Theme.Class ClassType
        {
            // The base has no theme class; GetThemePropHelper treats this value as a cue to borrow
            // the parent's helper.
            get { return Theme.Class.MAX_THEME_CLASS; }
        }

        public virtual void ThemePropUpdated()
        {
            // The base response to a theme property change is a full redraw.
            Invalidate();
        }

        #endregion

        #region IThemeable

        public virtual Theme Theme
        {
            // Without a helper the theme reads as null and setting it is ignored.
            get
            {
                if (_propHelper != null)
                    return _propHelper.Theme;

                return null;
            }

            set
            {
                if (_propHelper != null)
                    _propHelper.Theme = value;
            }
        }

        public virtual PelteMex.Themes.ThemePropHelper ThemePropHelper
        {
            get { return _propHelper; }
        }

        #endregion

        #region ICrawlerFeedback
        public void SetCrawlerFeedback(string label, int level)
        {
        }

        #endregion

        #region clone and copy

        /// <summary>
        /// Writes the raw fields directly, so no redraw, scan rebuild or OnEnabled call happens
        /// while forcing or restoring.
        /// </summary>
        private struct DrawEnableData
        {
            public bool _initialEnabled;
            public bool _initialVisible;
            public Atom _atom;

            public DrawEnableData(Atom atom)
            {
                _initialEnabled = atom._enabled;
                _initialVisible = atom._visible;
                _atom = atom;
                atom._enabled = true;
                atom._visible = true;
            }

            public void ResetState()
            {
                _atom._enabled = _initialEnabled;
                _atom._visible = _initialVisible;
            }
        }

        #endregion

        /// <summary>
        /// Veto callback for hit tests and IsMatch; returning false rejects the atom.
        /// </summary>
        public delegate bool AtomCallbackDelegate(Atom atom);

        /// <summary>
        /// NotNeeded means covered by a page above, NotVisible means hidden or clipped out, DidDraw
        /// means OnDraw ran.
        /// </summary>
        public enum DrawResult
        {
            NotNeeded = 0,
            NotVisible = 1,
            DidDraw = 2,
        }

        public delegate void ModalEndedEvent(Atom atom);

        public delegate void SetUndoPointDelegate(string name);
    }
}
