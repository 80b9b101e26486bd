/*
 * Combines one symbol image with up to two embedded text labels and arranges them inside the
 * element's client area according to a layout mode. Constructors and Load set the symbol reference
 * and labels. SetLabels binds the two-slot _labels array to the child list. ReorgContent measures
 * the first label's text and divides the padded client area between the symbol region
 * (SetImageRect) and the label's bounding box. OnDraw rebuilds the scaled live bitmap when it is
 * stale, and a multi-frame symbol advances on the main window's animation tick while the element
 * is active. Most property setters forward to the first label and call UpdateProp to re-lay out
 * and repaint.
 */
namespace PelteMex.Atom
{
    using PelteMex.Core;
    using PelteMex.Interfaces;
    using PelteMex.LWData;
    using PelteMex.Themes;
    using PelteMex.WinControls;
    using ProjectSys;
    using System;
    using System.Drawing;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Children are limited to Label atoms, at most two. _labels[0] is the main caption and
    /// _labels[1] is the optional alternate text.
    /// </summary>
    public class SmartSym : AtomOpen
    {
        /// <summary>
        /// Element names for persisted settings. Load and Save compare and write the same strings
        /// as literals, so renaming one here also needs the literal there.
        /// </summary>
        private const string XmlNode_Symbol = "identifier";
        private const string XmlNode_MaintainAspect = "useFrame";
        private const string XmlNode_PictureSource = "pictureSource";
        private const string XmlNode_PictureType = "pictureType";
        private const string XmlNode_SelectionType = "SelectionType";
        private const string XmlNode_SymLayout = "symlayout";
        private const string XmlNode_HJust = "hjust";
        private const string XmlNode_VJust = "vjust";
        /// <summary>
        /// Element name that Save writes and that XmlNode_ObjectProp returns.
        /// </summary>
        public static string XmlNode_Object = "SmartSym";
        /// <summary>
        /// Written as the "version" attribute by Save.
        /// </summary>
        private readonly string _currentVersion = "1.0";
        /// <summary>
        /// Cap on text height in the TopCenter and BottomCenter layouts, as a percentage of the
        /// padded client height. For example, a 200-pixel height allows at most 200*0x4b/100 = 150
        /// pixels of text.
        /// </summary>
        private const int _maxPercTextHeight = 0x4b;
        /// <summary>
        /// Cap on text width in the side-by-side layouts, as a percentage of the padded client
        /// width. For example, a 300-pixel width allows at most 120 pixels of text.
        /// </summary>
        private const int _maxPercTextWidth = 40;
        private const int _minPercTextWidth = 60;
        private bool _disposed;
        /// <summary>
        /// False means the live bitmap must be rebuilt on the next draw. ResetLiveImage clears it
        /// and ConstructLiveImage sets it.
        /// </summary>
        private bool _imageValid;
        private Label[] _labels;
        /// <summary>
        /// Scale factors used when the live bitmap was last built. OnDraw compares them with the
        /// current optimal scale, and LocalPointInSymbol multiplies by them to map a point into
        /// bitmap pixels.
        /// </summary>
        private int _liveImageScaleX;
        private int _liveImageScaleY;
        private PelteMex.Core.HorizontalJust _hJust;
        /// <summary>
        /// Re-entrancy guard that makes a nested SetLabels call return at once, for example while
        /// InitText adds a child during SetLabels.
        /// </summary>
        private bool _inSetLabels;
        private TTSHighlightType _curHilightType;
        private bool _maintainAspect;
        /// <summary>
        /// Holds the SymbolOnly layout while edit-in-place temporarily uses BottomCenter. It is
        /// restored and cleared when editing finishes.
        /// </summary>
        private SmartSymLayout? _savedEditLayout;
        private SmartSymLayout _symLayout = SmartSymLayout.BottomCenter;
        private SymbolReference _symbolRef;
        /// <summary>
        /// Recomputed on every ReorgContent. OnDraw and GetContentExtents use it to decide whether
        /// the symbol counts.
        /// </summary>
        private bool _symbolVisible;
        /// <summary>
        /// _symRgnRect is the region offered to the symbol, _symFrameRect the frame placed in it,
        /// and _symImageRect where the bitmap is drawn. All three are set only by SetImageRect.
        /// </summary>
        private Rectangle _symFrameRect;
        private Rectangle _symImageRect;
        private Rectangle _symRgnRect;
        /// <summary>
        /// Controls hit testing in Use mode. Through the SelectionType property it also adds or
        /// removes the Selectable capability.
        /// </summary>
        private AtomSelectType _selectionType;
        private PelteMex.Core.VerticalJust _vJust;

        /// <summary>
        /// A size change re-lays out with isResizing true, which skips invalidating the live image.
        /// AfterResize does that once the resize completes.
        /// </summary>
        public override void OnTransformChanged(AtomTransformType type)
        {
            base.OnTransformChanged(type);
            if ((type & AtomTransformType.Size) != 0)
            {
                this.ReorgContent(true, false);
            }
        }

        /// <summary>
        /// SetImage runs first so that setDefaultJustification, called inside InitText, can see
        /// whether a symbol exists; without one, vertical justification is forced to Center. The
        /// bounding box is set before InitText so that ClientRect sizes a newly created label.
        /// </summary>
        protected void Init(Rectangle rect, SymbolReference symbolRef, Bitmap bitmap, Label label, string text, SmartSymLayout layout, TextFormatting formatting)
        {
            this.SetImage(symbolRef, bitmap);
            this._boundingBox = rect;
            this._symLayout = layout;
            this._maintainAspect = true;
            this.InitText(label, text, false, this.ClientRect.Width, this.ClientRect.Height, formatting);
        }

        /// <summary>
        /// A null formatting falls back to GetTextFormattingStyle, which reads the first label if
        /// one is already set. Justification is computed before the label is assigned, so a
        /// caller-supplied label keeps its own justification, while a new label is created with
        /// _hJust and _vJust.
        /// </summary>
        private void InitText(Label label, string text, bool quickText, int width, int height, TextFormatting formatting)
        {
            if (formatting == null)
            {
                formatting = this.GetTextFormattingStyle();
            }
            this.setDefaultJustification();
            if (label != null)
            {
                this._labels[0] = label;
            }
            else
            {
                this._labels[0] = new Label(this._mainWindow, text, formatting, this._hJust, this._vJust, new Rectangle(0, 0, width, height));
            }
            // The label is marked embedded and given a fresh id before AddChild. CanAddChild
            // accepts it only while fewer than two children exist.
            this._labels[0].IsEmbedded = true;
            this._labels[0].GenerateUniqueId();
            this.AddChild(this._labels[0]);
        }

        /// <summary>
        /// Symbolate defaults are applied only when the label is not already symbolating. The
        /// button, visibility and bounds are always applied, and the label is stretched over the
        /// whole client rect until the next ReorgContent.
        /// </summary>
        public void InitLabelForSymbolate(Button btn)
        {
            if (!this._labels[0].Symbolate)
            {
                this._labels[0].SymbolMode = SymbolMode.On;
                this._labels[0].SymbolateWhat = SymbolateWordType.All;
                this._labels[0].SymbolateLoc = SymbolateLocation.OnTop;
                this._labels[0].SymbolateAllSameWidth = false;
                this._labels[0].AutoGrow = AutogrowLabel.Height;
            }
            this._labels[0].SymbolateButton = btn;
            this._labels[0].Visible = true;
            this._labels[0].BoundingBox = this.ClientRect;
        }

        /// <summary>
        /// Both label slots exist from the start. Slot 0 is filled by Init, Load (via SetLabels) or
        /// SetLabels itself.
        /// </summary>
        public SmartSym(MainWindow mainWindow) : base(mainWindow)
        {
            this.Capabilities = (((Capability.Editable | Capability.Modifiable) | Capability.Movable) | Capability.Saveable) | Capability.Sizable;
            this._labels = new Label[2];
        }

        /// <summary>
        /// All state comes from the XML node; see Load.
        /// </summary>
        public SmartSym(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
        {
            this.Load(node, bDisplay);
        }

        /// <summary>
        /// Each of these constructors passes Init exactly one of a bitmap, a symbol reference or
        /// neither, plus either ready-made text or a ready-made label. Labels passed in receive no
        /// formatting argument.
        /// </summary>
        public SmartSym(MainWindow mainWindow, Rectangle rect, Bitmap bitmap, string text, SmartSymLayout layout, TextFormatting formatting) : this(mainWindow)
        {
            this.Init(rect, null, bitmap, null, text, layout, formatting);
        }

        public SmartSym(MainWindow mainWindow, Rectangle rect, SymbolReference symbolRef, string text, SmartSymLayout layout, TextFormatting formatting) : this(mainWindow)
        {
            this.Init(rect, symbolRef, null, null, text, layout, formatting);
        }

        public SmartSym(MainWindow mainWindow, Rectangle rect, Bitmap bitmap, Label label, SmartSymLayout layout) : this(mainWindow)
        {
            this.Init(rect, null, bitmap, label, null, layout, null);
        }

        public SmartSym(MainWindow mainWindow, Rectangle rect, SymbolReference symbolRef, Label label, SmartSymLayout layout) : this(mainWindow)
        {
            this.Init(rect, symbolRef, null, label, null, layout, null);
        }

        public SmartSym(MainWindow mainWindow, Rectangle rect, Label label, SmartSymLayout layout, TextFormatting formatting) : this(mainWindow)
        {
            this.Init(rect, null, null, label, null, layout, formatting);
        }

        /// <summary>
        /// Advances the animated symbol one frame and repaints, but only while the element is
        /// enabled, visible and has a symbol. The handler is attached only for symbols with more
        /// than one frame.
        /// </summary>
        private void _mainWindow_OnAnimationTick(object sender, EventArgs e)
        {
            if (this._enabled && this.Visible && this._symbolRef != null)
            {
                this._symbolRef.NextBitmap();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Marks the live bitmap stale and requests a repaint, so the next OnDraw rebuilds it at
        /// the new size.
        /// </summary>
        public override void AfterResize()
        {
            if (this._symbolRef != null)
            {
                this.ResetLiveImage(true);
            }
            base.AfterResize();
        }

        public override bool CanExecute() => 
            this.CanExecute(false);

        /// <summary>
        /// Accepts only Label children and only while fewer than two exist, matching the two-slot
        /// _labels array and the casts in SetLabels.
        /// </summary>
        protected override bool CanAddChild(Atom child, Type type) => 
            ((type == typeof(Label)) && (this._children.Count < 2)) && base.CanAddChild(child, type);

        /// <summary>
        /// Labels are rebound from the child list before layout, because the children may have
        /// changed since the last layout.
        /// </summary>
        protected override void OnUpdateLayout()
        {
            this.SetLabels();
            this.ReorgContent(false, false);
            base.OnUpdateLayout();
        }

        /// <summary>
        /// Removal is refused when only one child is left, so the first label always stays backed
        /// by a child.
        /// </summary>
        protected override bool OnBeforeRemoveChild(Atom childToRemove) =>
            this._children.Count > 1;

        /// <summary>
        /// Outside design mode a selectable element shows a hand cursor; otherwise the base class
        /// chooses the cursor.
        /// </summary>
        public override void ClientCursor(Point p, bool bInDesignMode, ref System.Windows.Forms.Cursor cursor, ref bool bInEditableArea)
        {
            if (!bInDesignMode && this.HasCapability(Capability.Selectable))
            {
                cursor = System.Windows.Forms.Cursors.Hand;
            }
            else
            {
                base.ClientCursor(p, bInDesignMode, ref cursor, ref bInEditableArea);
            }
        }

        /// <summary>
        /// Asks the symbol to render at the image rectangle's size times the scale. For example, a
        /// 40x30 rect at scale 2 renders at 80x60. Both branches return true.
        /// </summary>
        private bool ConstructLiveImage(int scaleX, int scaleY)
        {
            if (this._symbolRef == null)
            {
                return true;
            }
            Rectangle symImageRect = this._symImageRect;
            this._symbolRef.InitBitmap(symImageRect.Width * scaleX, symImageRect.Height * scaleY, ImgSizeFlags.Stretch, null);
            this._imageValid = true;
            this._liveImageScaleX = scaleX;
            this._liveImageScaleY = scaleY;
            return true;
        }

        /// <summary>
        /// Starts from the first label's text style, adds the layout, and clears the theme fields
        /// so pasting the style does not carry theme bindings.
        /// </summary>
        public override AtomStyle CopyStyle()
        {
            AtomStyle style = this._labels[0].CopyStyle();
            style.SymLayout = new SmartSymLayout?(this._symLayout);
            style.ThemeClass = null;
            style.ThemeSubClassId = null;
            style.ThemeProp = null;
            return style;
        }

        /// <summary>
        /// Sources that are not SmartSym are ignored entirely, including the base copy. When the
        /// source has no symbol reference, this element's current reference is left as it was.
        /// Otherwise it receives the source's Clone().
        /// </summary>
        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            SmartSym sym = sourceAtom as SmartSym;
            if (sym != null)
            {
                base.CopyOrClone(sourceAtom, isCopy, fullCopy);
                this._maintainAspect = sym._maintainAspect;
                this._selectionType = sym._selectionType;
                this._symLayout = sym._symLayout;
                this.Padding = sym.Padding;
                this._symbolVisible = sym._symbolVisible;
                this._symRgnRect = sym._symRgnRect;
                this._symFrameRect = sym._symFrameRect;
                this._symImageRect = sym._symImageRect;
                if (sym._symbolRef != null)
                {
                    this._symbolRef = sym._symbolRef.Clone();
                }
                // Rebinds _labels to the children present after the base copy.
                this.SetLabels();
            }
        }

        public override void DiscoverExportDependencies(IExportDiscovery exportDiscovery)
        {
            base.DiscoverExportDependencies(exportDiscovery);
        }

        /// <summary>
        /// The second label is optional, so it is checked for null while the first is used
        /// directly.
        /// </summary>
        public override void DoDesymbolateAll()
        {
            this._labels[0].DoDesymbolateAll();
            if (this._labels[1] != null)
            {
                this._labels[1].DoDesymbolateAll();
            }
        }

        /// <summary>
        /// A disabled element draws the current frame through Atom.DrawDisabledImage instead of the
        /// symbol's own Draw. Any exception while drawing is swallowed, so painting continues
        /// without the image.
        /// </summary>
        protected virtual void DoDrawImage(AtomDC dc)
        {
            if (this._symbolRef != null)
            {
                Rectangle symImageRect = this._symImageRect;
                try
                {
                    Bitmap curBitmap = this._symbolRef.CurBitmap;
                    if (!base.Enabled)
                    {
                        Atom.DrawDisabledImage(dc, curBitmap, symImageRect);
                    }
                    else
                    {
                        this._symbolRef.Draw(dc.Graphics, symImageRect);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// False when there is no first label; otherwise the first label decides.
        /// </summary>
        public override bool DoesTheTextFit(int inSoManyLines) => 
            ((this._labels[0] != null) && this._labels[0].DoesTheTextFit(inSoManyLines));

        public override void DoSymbolateAll()
        {
            this._labels[0].DoSymbolateAll();
            if (this._labels[1] != null)
            {
                this._labels[1].DoSymbolateAll();
            }
        }

        /// <summary>
        /// On Start, a SymbolOnly layout is switched to BottomCenter, and ReorgContent forces the
        /// label visible so an empty label still gets space before the label starts editing. The
        /// point is shifted into label coordinates by subtracting the client origin and the label
        /// location. For example, p (50,40) with client at (5,5) and label at (0,20) becomes
        /// (45,15). On Finish the saved layout returns and the content is laid out again normally.
        /// </summary>
        public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
        {
            Point location = this._labels[0].BoundingBox.Location;
            Point p2 = this.ClientRect.Location;
            if (eCmd == EditInPlaceCmd.Start)
            {
                if (this._symLayout == SmartSymLayout.SymbolOnly)
                {
                    this._savedEditLayout = new SmartSymLayout?(this._symLayout);
                    this._symLayout = SmartSymLayout.BottomCenter;
                }
                this.ReorgContent(false, true);
            }
            Atom atom2 = this._labels[0].EditInPlace(eCmd, new Point((p.X - (p2.X + location.X)), (p.Y - (p2.Y + location.Y))));
            if (eCmd == EditInPlaceCmd.Finish)
            {
                if (this._savedEditLayout.HasValue)
                {
                    this._symLayout = this._savedEditLayout.Value;
                    this._savedEditLayout = null;
                }
                this.SetThemePropTextProps();
                this.ReorgContent(false, false);
            }
            return atom2;
        }

        /// <summary>
        /// Returns the same flag set for every child, whatever capabilities are requested.
        /// </summary>
        public override Capability FilterChildCaps(Atom childAtom, Capability eCapabilities) => 
            Capability.HitTestAllFlags;

        /// <summary>
        /// The text extent is converted into this element's coordinates. A hidden label yields only
        /// the symbol frame, a hidden symbol only the text, and otherwise the union of both.
        /// </summary>
        public Rectangle GetContentExtents()
        {
            Rectangle rect = this._labels[0].GetTextExtent();
            this._labels[0].ClientToParent(ref rect);
            Rectangle empty = Rectangle.Empty;
            if (!this._labels[0].Visible)
            {
                return this._symFrameRect;
            }
            if (!this._symbolVisible)
            {
                return rect;
            }
            return Rectangle.Union(rect, this._symFrameRect);
        }

        /// <summary>
        /// Enumerated lazily, so LWDataManager.IsPowerUser is read each time enumeration reaches
        /// one of the conditional blocks, not when the enumerator is created.
        /// </summary>
        public override System.Collections.IEnumerator GetPropertyEnumerator()
        {
            yield return new PropertyPaneProperty("Text", 26);
            yield return new PropertyPaneProperty("MarkedUpText", 25);
            yield return new PropertyPaneProperty("SymbolRef", 48);
            yield return new PropertyPaneProperty("SymbolRef", 65);
            yield return new PropertyPaneProperty("Font", 1);
            yield return new PropertyPaneProperty("TextColor", 28);
            yield return new PropertyPaneProperty("TextBackgroundColor", 39);
            yield return new PropertyPaneProperty("SymbolRef", 18);
            yield return new PropertyPaneProperty("SymbolLayout", 13);
            yield return new PropertyPaneProperty("Hidden", 14);
            yield return new PropertyPaneProperty("Disabled", 15);
            yield return new PropertyPaneProperty(XmlNode_Locked, 20);
            if (LWDataManager.IsPowerUser)
            {
                yield return new PropertyPaneProperty(XmlNode_Scannable, 59);
                yield return new PropertyPaneProperty("RowColAudioCue", 1000);
            }
            yield return new PropertyPaneProperty("Name", 16);
            yield return new PropertyPaneProperty("Events", 17);
            yield return new PropertyPaneProperty("AudioCue", 1000);
            yield return new PropertyPaneProperty("MaintainAspect", 1000);
            yield return new PropertyPaneProperty("HorzJust", 40);
            yield return new PropertyPaneProperty("VertJust", 41);
            yield return new PropertyPaneProperty(XmlNode_SelectionType, 1000);
            yield return new PropertyPaneProperty("DragType", 50);
            if (LWDataManager.IsPowerUser)
            {
                yield return new PropertyPaneProperty("PropertyLineLeading", 64);
                yield return new PropertyPaneProperty("HorizontalAlignment", 57);
                yield return new PropertyPaneProperty("VerticalAlignment", 58);
            }
        }

        /// <summary>
        /// LabelOnlyCenter never hits the symbol. For a content-only test with a bitmap, the point
        /// is made relative to the image rect, rejected if outside it, and scaled into live-bitmap
        /// pixels. It then counts as a hit only where the pixel's alpha is above zero. For example,
        /// image at (10,10), point (30,20), scale 2 gives pixel (40,20). Otherwise plain rectangle
        /// containment decides.
        /// </summary>
        public bool LocalPointInSymbol(Point point, bool contentOnly)
        {
            if (this._symLayout == SmartSymLayout.LabelOnlyCenter)
            {
                return false;
            }
            if (contentOnly && ((this._symbolRef != null) && (this._symbolRef.CurBitmap != null)))
            {
                Bitmap bmp = this._symbolRef.CurBitmap;
                Rectangle symImageRect = this._symImageRect;
                point.X -= symImageRect.X;
                point.Y -= symImageRect.Y;
                symImageRect.X = symImageRect.Y = 0;
                if (!symImageRect.Contains(point))
                {
                    return false;
                }
                point.X *= this._liveImageScaleX;
                point.Y *= this._liveImageScaleY;
                // Clamping keeps GetPixel inside the bitmap when the scaled point lands on or past
                // its edge.
                if (point.X < 0)
                {
                    point.X = 0;
                }
                else if (point.X >= bmp.Width)
                {
                    point.X = bmp.Width - 1;
                }
                if (point.Y < 0)
                {
                    point.Y = 0;
                }
                else if (point.Y >= bmp.Height)
                {
                    point.Y = bmp.Height - 1;
                }
                if (bmp.GetPixel(point.X, point.Y).A > 0)
                {
                    return true;
                }
                return false;
            }
            return this._symImageRect.Contains(point);
        }

        /// <summary>
        /// SymbolOnly never hits text. The point is converted to client coordinates, where the
        /// labels are positioned. A content-only test asks each visible label whether the point is
        /// on its text; otherwise each visible label's own box is tested.
        /// </summary>
        public bool LocalPointInText(Point point, bool contentOnly)
        {
            if (this._symLayout == SmartSymLayout.SymbolOnly)
            {
                return false;
            }
            point = this.LocalToClient(point);
            if (contentOnly)
            {
                for (int i = 0; i < this._labels.Length; i++)
                {
                    if (((this._labels[i] != null) && this._labels[i].Visible) && this._labels[i].ParentPointInText(point))
                    {
                        return true;
                    }
                }
                return false;
            }
            for (int j = 0; j < this._labels.Length; j++)
            {
                if (((this._labels[j] != null) && this._labels[j].Visible) && this._labels[j].ContainsLocalPoint(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Outside Use mode the whole box is hittable. In Use mode, None is never hit and Rectangle
        /// always is. Any other selection type hits only on the symbol or a label, and Content
        /// additionally requires the point to be on opaque pixels or text.
        /// </summary>
        public override bool ContainsLocalPoint(Point point)
        {
            if (!base.ContainsLocalPoint(point))
            {
                return false;
            }
            if (this.Mode != ApplicationMode.Use)
            {
                return true;
            }
            if (this._selectionType == AtomSelectType.None)
            {
                return false;
            }
            if (this._selectionType == AtomSelectType.Rectangle)
            {
                return true;
            }
            return (this.LocalPointInSymbol(point, this._selectionType == AtomSelectType.Content) || this.LocalPointInText(point, this._selectionType == AtomSelectType.Content));
        }

        /// <summary>
        /// Child elements are matched by name, ignoring case. Unparsable values fall back to
        /// TopCenter, Left, Top and None respectively. SelectionType goes through its property so
        /// the Selectable capability follows. After the loop, SetLabels binds the labels the base
        /// load created, and ReorgContent lays them out.
        /// </summary>
        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
            while (iterator.MoveNext())
            {
                XPathNavigator current = iterator.Current;
                string name = current.Name;
                string attribute = current.GetAttribute(XmlAttr_Value, string.Empty);
                if (string.Equals(name, "symRef", StringComparison.OrdinalIgnoreCase))
                {
                    // Assigned directly rather than through SetImage, so no animation-tick
                    // subscription is made here; OnActivate(true) makes it.
                    this._symbolRef = new SymbolReference(current, this.MainWindow.MediaManager);
                }
                else if (string.Equals(name, "useFrame", StringComparison.OrdinalIgnoreCase))
                {
                    this._maintainAspect = TextConverter.Bool(attribute, false);
                }
                else if (string.Equals(name, "symlayout", StringComparison.OrdinalIgnoreCase))
                {
                    this._symLayout = (SmartSymLayout) TextConverter.Enum(typeof(SmartSymLayout), attribute, SmartSymLayout.TopCenter);
                }
                else if (string.Equals(name, "hjust", StringComparison.OrdinalIgnoreCase))
                {
                    this._hJust = (PelteMex.Core.HorizontalJust) TextConverter.Enum(typeof(PelteMex.Core.HorizontalJust), attribute, PelteMex.Core.HorizontalJust.Left);
                }
                else if (string.Equals(name, "vjust", StringComparison.OrdinalIgnoreCase))
                {
                    this._vJust = (PelteMex.Core.VerticalJust) TextConverter.Enum(typeof(PelteMex.Core.VerticalJust), attribute, PelteMex.Core.VerticalJust.Top);
                }
                else if (string.Equals(name, "SelectionType", StringComparison.OrdinalIgnoreCase))
                {
                    this.SelectionType = (AtomSelectType) TextConverter.Enum(typeof(AtomSelectType), attribute, AtomSelectType.None);
                }
                else if (string.Equals(name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    base.Load(iterator.Current, bDisplay);
                }
                // An "identifier" element supplies a symbol by its identifier alone, through
                // SetImage.
                if (string.Equals(name, "identifier", StringComparison.OrdinalIgnoreCase))
                {
                    this.SetImage(new SymbolReference(attribute, 0, this.MainWindow.MediaManager), null);
                    continue;
                }
                // A nested element named AtomClosed.XmlNode_Object is read by LoadOldPicture.
                if (string.Equals(name, AtomClosed.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                {
                    this.LoadOldPicture(current, bDisplay);
                }
            }
            this.SetLabels();
            this.ReorgContent(false, false);
            return true;
        }

        /// <summary>
        /// Only children named Atom.XmlNode_Object are read, each through LoadBase; every other
        /// child is skipped.
        /// </summary>
        private void LoadOldPicture(XPathNavigator node, bool bDisplay)
        {
            XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
            while (iterator.MoveNext())
            {
                XPathNavigator current = iterator.Current;
                if (string.Equals(current.Name, Atom.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                {
                    this.LoadBase(current, bDisplay);
                }
            }
        }

        /// <summary>
        /// The live bitmap is marked stale on both activation and deactivation. The animation
        /// handler is attached or detached to match.
        /// </summary>
        public override void OnActivate(bool bActivate)
        {
            base.OnActivate(bActivate);
            this.ResetLiveImage(false);
            if (bActivate)
            {
                this.RegisterAnimatedSymbol();
            }
            else
            {
                this.UnregisterAnimatedSymbol();
            }
        }

        /// <summary>
        /// Nothing happens when the element is not on a page. Dropped data becomes a symbol
        /// reference that is assigned through SymbolRef, which stores its own reference and re-lays
        /// out the content.
        /// </summary>
        public override void OnDragDrop(System.Windows.Forms.DragEventArgs e)
        {
            Page page = this.PageOf();
            if (page != null)
            {
                this.MainWindowHost.OnPrePageEdit(page, "Drag & Drop");
                SymbolReference symbolRef = new DataObjectHelper(e.Data).ToSymbolRef(this.MainWindow.MediaManager);
                if (symbolRef != null)
                {
                    this.SymbolRef = symbolRef;
                    this.MainWindowHost.OnPostPageEdit(page, "Drag & Drop");
                    base.Invalidate();
                }
            }
        }

        public override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
        {
            // Offers a copy only when the dragged data holds an image, which matches what
            // OnDragDrop can convert.
            e.Effect = new DataObjectHelper(e.Data).HasImage() ? System.Windows.Forms.DragDropEffects.Copy : System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// Only the symbol is painted here. The live bitmap is rebuilt when it is stale or when the
        /// optimal scale differs from the one it was built with.
        /// </summary>
        protected override void OnDraw(AtomDC dc)
        {
            if (this._symbolVisible)
            {
                int scaleX;
                int scaleY;
                this.GetOptimalImageScale(out scaleX, out scaleY, true);
                if ((!this._imageValid || (scaleX != this._liveImageScaleX)) || (scaleY != this._liveImageScaleY))
                {
                    this.ConstructLiveImage(scaleX, scaleY);
                }
                this.DoDrawImage(dc);
            }
        }

        /// <summary>
        /// Every mouse-up raises the Selected script event, whatever the button.
        /// </summary>
        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            this.HandleEvent(ScriptEventType.Selected);
        }

        /// <summary>
        /// The layout is applied first, through the property that resets justification and re-lays
        /// out. The style is then pasted onto each existing label.
        /// </summary>
        public override void OnPasteStyle(AtomStyle style)
        {
            if (style != null)
            {
                if (style.SymLayout.HasValue)
                {
                    this.SymbolLayout = style.SymLayout.Value;
                }
                for (int i = 0; i < this._labels.Length; i++)
                {
                    if (this._labels[i] != null)
                    {
                        this._labels[i].OnPasteStyle(style);
                    }
                }
            }
        }

        /// <summary>
        /// Boolean and enum values are written as their ToString text, for example "True" or a
        /// layout name, which Load parses back with TextConverter. Base properties are written
        /// inside this element before it is closed.
        /// </summary>
        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString("version", this._currentVersion);
            writer.WriteAttributeString(XmlNode_Name, this.Name);
            if (this._symbolRef != null)
            {
                this._symbolRef.Save(writer);
            }
            WriteXmlValue(writer, "useFrame", this._maintainAspect.ToString());
            WriteXmlValue(writer, "symlayout", this._symLayout.ToString());
            WriteXmlValue(writer, "hjust", this._hJust.ToString());
            WriteXmlValue(writer, "vjust", this._vJust.ToString());
            WriteXmlValue(writer, "SelectionType", this._selectionType.ToString());
            base.Save(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The reference is stored as given, unlike the SymbolRef setter. A null reference clears
        /// the symbol, because no image is passed.
        /// </summary>
        public void SetContent(SymbolReference symbolRef, string text)
        {
            this.SetImage(symbolRef, null);
            this._labels[0].Text = text;
            this.UpdateProp();
        }

        /// <summary>
        /// A null label leaves everything unchanged. Otherwise its content is copied into the first
        /// label, which is then marked embedded and given a fresh id. The layout is set without
        /// resetting justification.
        /// </summary>
        public void SetContent(Label label, SmartSymLayout layout)
        {
            if (label != null)
            {
                if (this._labels[0] == null)
                {
                    this._labels[0] = new Label(this._mainWindow);
                }
                this._labels[0].Copy(label);
                this._labels[0].IsEmbedded = true;
                this._labels[0].GenerateUniqueId();
                this._symLayout = layout;
                this.ReorgContent(false, false);
            }
        }

        /// <summary>
        /// Padding is read only by ReorgContent, so this setter re-lays out at once, while
        /// assigning Padding directly waits for the next layout.
        /// </summary>
        public void SetPadding(System.Windows.Forms.Padding padding)
        {
            this.Padding = padding;
            this.UpdateProp();
        }

        /// <summary>
        /// Uses the symbol's native size when there is a symbol; otherwise the base class decides.
        /// </summary>
        public override Size GetImageSize()
        {
            SymbolReference symbolRef = this.SymbolRef;
            if (symbolRef == null)
            {
                return base.GetImageSize();
            }
            return new Size(symbolRef.NativeWidth, symbolRef.NativeHeight);
        }

        /// <summary>
        /// Justifies text toward the symbol. In TopCenter the text sits above the image and is
        /// bottom-justified; in LabelLeftSymbolRight it sits to the left and is right-justified.
        /// </summary>
        private void setDefaultJustification()
        {
            switch (this._symLayout)
            {
                case SmartSymLayout.TopCenter:
                    this._hJust = PelteMex.Core.HorizontalJust.Center;
                    this._vJust = PelteMex.Core.VerticalJust.Bottom;
                    break;

                case SmartSymLayout.BottomCenter:
                    this._hJust = PelteMex.Core.HorizontalJust.Center;
                    this._vJust = PelteMex.Core.VerticalJust.Top;
                    break;

                case SmartSymLayout.LabelOnlyCenter:
                    this._hJust = PelteMex.Core.HorizontalJust.Center;
                    this._vJust = PelteMex.Core.VerticalJust.Center;
                    break;

                case SmartSymLayout.SymbolOnly:
                    this._hJust = PelteMex.Core.HorizontalJust.Center;
                    this._vJust = PelteMex.Core.VerticalJust.Center;
                    break;

                case SmartSymLayout.LabelLeftSymbolRight:
                    this._hJust = PelteMex.Core.HorizontalJust.Right;
                    this._vJust = PelteMex.Core.VerticalJust.Center;
                    break;

                case SmartSymLayout.LabelRightSymbolLeft:
                    this._hJust = PelteMex.Core.HorizontalJust.Left;
                    this._vJust = PelteMex.Core.VerticalJust.Center;
                    break;
            }
            // Without a symbol there is nothing to lean toward, so vertical justification becomes
            // Center.
            if ((this._vJust != PelteMex.Core.VerticalJust.Center) && (this._symbolRef == null))
            {
                this._vJust = PelteMex.Core.VerticalJust.Center;
            }
            // Only labels already in the array receive the new justification.
            for (int i = 0; i < this._labels.Length; i++)
            {
                if (this._labels[i] != null)
                {
                    this._labels[i].HorzJust = this._hJust;
                    this._labels[i].VertJust = this._vJust;
                }
            }
        }

        public void SetSymbolateProperties(SymbolateProperties props)
        {
            this._labels[0].SymbolateProps = props;
        }

        /// <summary>
        /// Records the highlight type, then reads only the first label.
        /// </summary>
        public override void ReadAndHighlightYourText(TTSHighlightType hType, TTSRangeHighlightType highlightStyle1, Color highlightColor1, TTSRangeHighlightType highlightStyle2, Color highlightColor2, SoundFinishedCallback finishedCallback)
        {
            this._curHilightType = hType;
            this._labels[0].ReadAndHighlightYourText(hType, highlightStyle1, highlightColor1, highlightStyle2, highlightColor2, finishedCallback);
        }

        /// <summary>
        /// x and y keep the client origin, and the symbol regions are placed from it. clientRect
        /// itself is moved to the padding origin and shrunk by the padding, and the text rectangles
        /// use that origin.
        /// </summary>
        private void ReorgContent(bool isResizing, bool forceLabelVisible)
        {
            Rectangle rect = new Rectangle();
            rect = new Rectangle();
            Rectangle clientRect = this.ClientRect;
            int x = clientRect.X;
            int y = clientRect.Y;
            clientRect.X = this.Padding.Left;
            clientRect.Y = this.Padding.Top;
            clientRect.Width -= this.Padding.Horizontal;
            clientRect.Height -= this.Padding.Vertical;
            int maxTextHeight = (clientRect.Height * _maxPercTextHeight) / 100;
            int maxTextWidth = (clientRect.Width * _maxPercTextWidth) / 100;
            int textWidth = 0;
            int textHeight = 0;
            // A subclass can force an empty symbol frame to show, except in LabelOnlyCenter.
            this._symbolVisible = this._symbolRef != null;
            if ((!this._symbolVisible && (this._symLayout != SmartSymLayout.LabelOnlyCenter)) && this.ForceSymbolVisible)
            {
                this._symbolVisible = true;
            }
            // An empty label is hidden unless edit-in-place forces it visible. A hidden label
            // leaves textWidth and textHeight at zero, so the symbol gets the whole area.
            this._labels[0].Visible = forceLabelVisible || this._labels[0].HasContent();
            if (this._labels[0].Visible)
            {
                // With no symbol, the label takes the whole padded rect and the method returns
                // early, skipping the live-image reset.
                if (!this._symbolVisible)
                {
                    this.SetTextRect(clientRect);
                    return;
                }
                // The label is resized to the full width first, so the measured extent reflects
                // wrapping at that width.
                if (this._labels[0].BoundingBox.Width != clientRect.Width)
                {
                    this.SetTextRect(clientRect);
                }
                float extentWidth;
                float extentHeight;
                this._labels[0].GetTextExtent(out extentWidth, out extentHeight);
                textWidth = (int) (extentWidth + 0.5f);
                textHeight = (int) (extentHeight + 0.5f);
            }
            switch (this._symLayout)
            {
                case SmartSymLayout.TopCenter:
                    // For example, with a padded height of 200 and text of 60, the image region
                    // starts 60 lower and is 140 tall. The text then receives 200 minus the frame
                    // height SetImageRect chose, not just its measured 60.
                    if (textHeight > maxTextHeight)
                    {
                        textHeight = maxTextHeight;
                    }
                    this.SetImageRect(new Rectangle(x, y + textHeight, clientRect.Width, clientRect.Height - textHeight), PelteMex.Core.HorizontalJust.Center, PelteMex.Core.VerticalJust.Bottom);
                    textHeight = clientRect.Height - this._symFrameRect.Height;
                    rect = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, textHeight);
                    break;

                case SmartSymLayout.BottomCenter:
                    if (textHeight > maxTextHeight)
                    {
                        textHeight = maxTextHeight;
                    }
                    this.SetImageRect(new Rectangle(x, y, clientRect.Width, clientRect.Height - textHeight), PelteMex.Core.HorizontalJust.Center, PelteMex.Core.VerticalJust.Top);
                    textHeight = clientRect.Height - this._symFrameRect.Height;
                    // Text occupies the strip below the image region, measured from the padded
                    // height.
                    rect = new Rectangle(clientRect.Left, clientRect.Height - textHeight, clientRect.Width, textHeight);
                    break;

                case SmartSymLayout.SymbolOnly:
                    // The image uses the unpadded ClientRect and the label is hidden, so the empty
                    // rect is never applied to it.
                    this.SetImageRect(this.ClientRect, PelteMex.Core.HorizontalJust.Center, PelteMex.Core.VerticalJust.Center);
                    this._labels[0].Visible = false;
                    break;

                case SmartSymLayout.LabelLeftSymbolRight:
                    // For example, a padded width of 300 caps text at 120. The image region starts
                    // 120 to the right, and the text then receives 300 minus the frame width.
                    if (textWidth > maxTextWidth)
                    {
                        textWidth = maxTextWidth;
                    }
                    this.SetImageRect(new Rectangle(x + textWidth, y, clientRect.Width - textWidth, clientRect.Height), PelteMex.Core.HorizontalJust.Right, PelteMex.Core.VerticalJust.Center);
                    textWidth = clientRect.Width - this._symFrameRect.Width;
                    rect = new Rectangle(clientRect.Left, clientRect.Top, textWidth, clientRect.Height);
                    break;

                case SmartSymLayout.LabelRightSymbolLeft:
                    if (textWidth > maxTextWidth)
                    {
                        textWidth = maxTextWidth;
                    }
                    this.SetImageRect(new Rectangle(x, y, clientRect.Width - textWidth, clientRect.Height), PelteMex.Core.HorizontalJust.Left, PelteMex.Core.VerticalJust.Center);
                    textWidth = clientRect.Width - this._symFrameRect.Width;
                    rect = new Rectangle(clientRect.Width - textWidth, clientRect.Top, textWidth, clientRect.Height);
                    break;

                // The label fills the padded rect and the symbol is hidden. The symbol rectangles
                // keep whatever values they last had.
                case SmartSymLayout.LabelOnlyCenter:
                    rect = clientRect;
                    this._symbolVisible = false;
                    break;
            }
            if (this._labels[0].Visible)
            {
                this.SetTextRect(rect);
            }
            // During a resize the live bitmap is left alone; AfterResize invalidates it
            // afterwards.
            if (!isResizing && this._symbolVisible)
            {
                this.ResetLiveImage(false);
            }
        }

        /// <summary>
        /// Only marks the bitmap stale; OnDraw does the rebuild. With redraw set, it also requests
        /// a repaint.
        /// </summary>
        public void ResetLiveImage(bool redraw)
        {
            this._imageValid = false;
            if (redraw)
            {
                base.Invalidate();
            }
        }

        /// <summary>
        /// Subscribes only when the current symbol has more than one frame. HasAnimatedSymbol reads
        /// the current _symbolRef, so unsubscribing must happen before the reference changes.
        /// </summary>
        private void RegisterAnimatedSymbol()
        {
            if (this.HasAnimatedSymbol())
            {
                this._mainWindow.OnAnimationTick += new MainWindow.SymbolAnimationHandler(this._mainWindow_OnAnimationTick);
            }
        }

        private void SetTextRect(Rectangle rect)
        {
            this._labels[0].BoundingBox = rect;
        }

        /// <summary>
        /// Unsubscribes before replacing the reference, for the reason given at
        /// RegisterAnimatedSymbol. A bare image is wrapped in a new SymbolReference only when no
        /// reference is given. With both null, the symbol is cleared.
        /// </summary>
        private void SetImage(SymbolReference symbolRef, Image image)
        {
            this.UnregisterAnimatedSymbol();
            this.ResetLiveImage(false);
            this._symbolRef = symbolRef;
            if ((this._symbolRef == null) && (image != null))
            {
                this._symbolRef = new SymbolReference(image);
            }
            this.RegisterAnimatedSymbol();
        }

        /// <summary>
        /// The full region is kept in _symRgnRect, then clamped by MaxSymbolSize, where a zero
        /// dimension means no limit. The frame is fitted in the region with the given
        /// justification, or as a square of the shorter side. It is then inset by SymbolPadding to
        /// give the space the image may use.
        /// </summary>
        private void SetImageRect(Rectangle rect, PelteMex.Core.HorizontalJust hjust, PelteMex.Core.VerticalJust vjust)
        {
            this._symRgnRect = rect;
            Size maxSymbolSize = this.MaxSymbolSize;
            if ((maxSymbolSize.Width > 0) && (rect.Width > maxSymbolSize.Width))
            {
                rect.Width = maxSymbolSize.Width;
            }
            if ((maxSymbolSize.Height > 0) && (rect.Height > maxSymbolSize.Height))
            {
                rect.Height = maxSymbolSize.Height;
            }
            if (this.ForceSquareImage)
            {
                int side = Math.Min(rect.Width, rect.Height);
                this._symFrameRect = Common.AspectRect(side, side, this._symRgnRect, hjust, vjust, false);
            }
            else
            {
                this._symFrameRect = Common.AspectRect(rect.Width, rect.Height, this._symRgnRect, hjust, vjust, false);
            }
            rect = this._symFrameRect;
            System.Windows.Forms.Padding symbolPadding = this.SymbolPadding;
            rect = Rectangle.FromLTRB((rect.X + symbolPadding.Left), (rect.Y + symbolPadding.Top), (rect.Right - symbolPadding.Right), (rect.Bottom - symbolPadding.Bottom));
            // With a valid or blank symbol, the image follows its native aspect inside the inset
            // rect when MaintainAspect is on, or fills it otherwise. A forced-visible element
            // fills the rect. Any other case yields a zero-size image, so nothing is drawn or hit.
            if ((this._symbolRef != null) && this._symbolRef.HasValidOrBlankSymbol)
            {
                if (this._maintainAspect)
                {
                    this._symImageRect = Common.AspectRect(this._symbolRef.NativeWidth, this._symbolRef.NativeHeight, rect, hjust, vjust);
                }
                else
                {
                    this._symImageRect = rect;
                }
            }
            else if (this.ForceSymbolVisible)
            {
                this._symImageRect = rect;
            }
            else
            {
                this._symImageRect = new Rectangle(rect.X, rect.Y, 0, 0);
            }
            // A non-square frame is regrown around the image plus padding. For example, a 100x100
            // image with 4 pixels of padding per side gives a 108x108 frame starting 4 pixels up
            // and left. ReorgContent gives the text everything outside this frame.
            if (!this.ForceSquareImage)
            {
                this._symFrameRect.X = this._symImageRect.X - symbolPadding.Left;
                this._symFrameRect.Y = this._symImageRect.Y - symbolPadding.Top;
                this._symFrameRect.Width = this._symImageRect.Width + symbolPadding.Horizontal;
                this._symFrameRect.Height = this._symImageRect.Height + symbolPadding.Vertical;
            }
        }

        /// <summary>
        /// Used by most setters: re-lays out the content, then repaints.
        /// </summary>
        private void UpdateProp()
        {
            this.ReorgContent(false, false);
            this.Invalidate();
        }

        /// <summary>
        /// Child 0 becomes the first label, and child 1 the second label or null. The casts rely on
        /// CanAddChild admitting only labels. With no children, an existing first label is kept; if
        /// none exists, an empty one is created and added as a child. Every call gives each label a
        /// new unique id.
        /// </summary>
        private void SetLabels()
        {
            if (!this._inSetLabels)
            {
                this._inSetLabels = true;
                if (this._children.Count > 0)
                {
                    this._labels[0] = (Label)this._children[0];
                    if (this._children.Count > 1)
                    {
                        this._labels[1] = (Label)this._children[1];
                    }
                    else
                    {
                        this._labels[1] = null;
                    }
                }
                if (this._labels[0] == null)
                {
                    this.InitText(null, "", false, this.ClientRect.Width, this.ClientRect.Height, null);
                }
                foreach (Label label in this._labels)
                {
                    if (label != null)
                    {
                        label.IsEmbedded = true;
                        label.GenerateUniqueId();
                    }
                }
                this._inSetLabels = false;
            }
        }

        /// <summary>
        /// Only a symbol with more than one frame counts as animated.
        /// </summary>
        private bool HasAnimatedSymbol()
        {
            if (this._symbolRef == null)
            {
                return false;
            }
            return (this._symbolRef.NumFrames > 1);
        }

        /// <summary>
        /// Turns symbolation off on the first label only, and only when it is on.
        /// </summary>
        public void Desymbolate()
        {
            if (this._labels[0].Symbolate)
            {
                this._labels[0].SymbolMode = SymbolMode.Off;
            }
        }

        /// <summary>
        /// Taken from the first label when present, so new text matches the existing caption.
        /// </summary>
        public override TextFormatting GetTextFormattingStyle()
        {
            if (this._labels[0] != null)
            {
                return this._labels[0].GetTextFormattingStyle();
            }
            return base.GetTextFormattingStyle();
        }

        /// <summary>
        /// The symbol is registered under this element's reference path, in addition to the base
        /// references.
        /// </summary>
        public override void IncrementReferences(MpsContext context)
        {
            base.IncrementReferences(context);
            if (this._symbolRef != null)
            {
                this._symbolRef.AddReference(context, this.GetRefPath());
            }
        }

        /// <summary>
        /// Detaches only if the current symbol is animated, mirroring RegisterAnimatedSymbol.
        /// </summary>
        private void UnregisterAnimatedSymbol()
        {
            if (this.HasAnimatedSymbol())
            {
                this._mainWindow.OnAnimationTick -= new MainWindow.SymbolAnimationHandler(this._mainWindow_OnAnimationTick);
            }
        }

        /// <summary>
        /// Base disposal runs first. The _disposed flag makes the cleanup run once. Only the
        /// managed path detaches the animation handler and disposes the symbol.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!this._disposed)
            {
                if (disposing)
                {
                    this.UnregisterAnimatedSymbol();
                    if (this._symbolRef != null)
                    {
                        this._symbolRef.Dispose();
                    }
                    this._symbolRef = null;
                }
                this._disposed = true;
            }
        }

        public override string XmlNode_ObjectProp =>
            XmlNode_Object;

        public override string FriendlyObjectName =>
            "SmartSym";

        /// <summary>
        /// Selected is offered only while the element is selectable, which the SelectionType setter
        /// controls.
        /// </summary>
        public override ScriptEventType SupportedEventTypes
        {
            get
            {
                ScriptEventType supportedEventTypes = base.SupportedEventTypes;
                if (this.HasCapability(Capability.Selectable))
                {
                    supportedEventTypes |= ScriptEventType.Selected;
                }
                return supportedEventTypes;
            }
        }

        /// <summary>
        /// A selectable element defaults to Selected; otherwise the base class default applies.
        /// </summary>
        public override ScriptEventType DefaultEventType
        {
            get
            {
                if (!this.HasCapability(Capability.Selectable))
                {
                    return base.DefaultEventType;
                }
                return ScriptEventType.Selected;
            }
        }

        public override string PropertySpeakText =>
            this._labels[0].PropertySpeakText;

        public override string PropertySymbol
        {
            get => 
                this.SymbolId;
            set
            {
                this.SymbolId = value;
            }
        }

        public override Color PropertyTextColor
        {
            get => 
                this.TextColor;
            set
            {
                this.TextColor = value;
            }
        }

        public override Color PropertyTextBackgroundColor
        {
            get => 
                this.TextBackgroundColor;
            set
            {
                this.TextBackgroundColor = value;
            }
        }

        /// <summary>
        /// Wraps the first label's font in a FontDescr, and unpacks one into a Font when set.
        /// </summary>
        public override FontDescr PropertyFont
        {
            get => 
                new FontDescr(this.Font);
            set
            {
                this.Font = value.GetFont();
            }
        }

        public override int PropertyLineLeading
        {
            get => 
                this._labels[0].PropertyLineLeading;
            set
            {
                this._labels[0].PropertyLineLeading = value;
            }
        }

        /// <summary>
        /// A font change alters the text extent, so both labels are updated and the content is
        /// re-laid out. The colour setters below only repaint.
        /// </summary>
        public override System.Drawing.Font Font
        {
            get => 
                this._labels[0].Font;
            set
            {
                this._labels[0].Font = value;
                if (this._labels[1] != null)
                {
                    this._labels[1].Font = value;
                }
                this.UpdateProp();
            }
        }

        public override Color TextColor
        {
            get => 
                this._labels[0].TextColor;
            set
            {
                this._labels[0].TextColor = value;
                if (this._labels[1] != null)
                {
                    this._labels[1].TextColor = value;
                }
                base.Invalidate();
            }
        }

        public override Color TextBackgroundColor
        {
            get => 
                this._labels[0].TextBackgroundColor;
            set
            {
                this._labels[0].TextBackgroundColor = value;
                if (this._labels[1] != null)
                {
                    this._labels[1].TextBackgroundColor = value;
                }
                base.Invalidate();
            }
        }

        /// <summary>
        /// Also stored in _hJust so that Save persists it. setDefaultJustification overwrites it
        /// whenever the layout changes. Setting it does not re-lay out.
        /// </summary>
        public PelteMex.Core.HorizontalJust HorzJust
        {
            get => 
                this._labels[0].HorzJust;
            set
            {
                this._labels[0].HorzJust = this._hJust = value;
                if (this._labels[1] != null)
                {
                    this._labels[1].HorzJust = value;
                }
            }
        }

        public override PelteMex.Core.HorizontalJust PropertyHorzJust
        {
            get => 
                this.HorzJust;
            set
            {
                this.HorzJust = value;
            }
        }

        public override PelteMex.Core.VerticalJust PropertyVertJust
        {
            get => 
                this.VertJust;
            set
            {
                this.VertJust = value;
            }
        }

        /// <summary>
        /// Also stored in _vJust so that Save persists it, and it is overwritten the same way on a
        /// layout change.
        /// </summary>
        public PelteMex.Core.VerticalJust VertJust
        {
            get => 
                this._labels[0].VertJust;
            set
            {
                this._labels[0].VertJust = this._vJust = value;
                if (this._labels[1] != null)
                {
                    this._labels[1].VertJust = value;
                }
            }
        }

        /// <summary>
        /// Changing the layout discards any custom justification in favour of the layout's
        /// defaults, then re-lays out.
        /// </summary>
        public override SmartSymLayout SymbolLayout
        {
            get => 
                this._symLayout;
            set
            {
                this._symLayout = value;
                this.setDefaultJustification();
                this.UpdateProp();
            }
        }

        /// <summary>
        /// Making the element movable while SelectionType is None switches selection to Rectangle,
        /// so the element can still be hit in Use mode.
        /// </summary>
        public override MovableObjectType DragType
        {
            get => 
                base.DragType;
            set
            {
                base.DragType = value;
                if ((this._movableType != MovableObjectType.None) && (this._selectionType == AtomSelectType.None))
                {
                    this.SelectionType = AtomSelectType.Rectangle;
                }
            }
        }

        public string Text
        {
            get => 
                this.GetText(0, GetTextType.Plain, false, false, false);
            // Set as user text with default symbolation, then re-laid out.
            set
            {
                this.SetText(value, true, SymbolateType.Default);
            }
        }

        public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech) => 
            this.GetText(0, type, includeFormatting, includeCode, includeSpeech);

        /// <summary>
        /// A negative index joins both labels' text with a space, which is still appended when the
        /// second label is missing. An index past the array end is clamped to the last slot; for
        /// example, 5 becomes 1. An empty slot yields "".
        /// </summary>
        private string GetText(int index, GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
        {
            if (index < 0)
            {
                return (this._labels[0].GetText(type, includeFormatting, includeCode, includeSpeech) + " " + ((this._labels[1] != null) ? this._labels[1].GetText(type, includeFormatting, includeCode, includeSpeech) : ""));
            }
            if (index >= this._labels.Length)
            {
                index = this._labels.Length - 1;
            }
            if (this._labels[index] == null)
            {
                return "";
            }
            return this._labels[index].GetText(type, includeFormatting, includeCode, includeSpeech);
        }

        /// <summary>
        /// Reads the second label. Setting is ignored while there is no second label.
        /// </summary>
        public string AltText
        {
            get => 
                this.GetText(1, GetTextType.Plain, false, false, false);
            set
            {
                if (this._labels[1] != null)
                {
                    this._labels[1].Text = value;
                    this.UpdateProp();
                }
            }
        }

        /// <summary>
        /// Markup includes formatting, code and speech. Setting it re-lays out the content.
        /// </summary>
        public string MarkedUpText
        {
            get => 
                this.GetText(0, GetTextType.DocumentMarkup, true, true, true);
            set
            {
                this._labels[0].SetMarkupText(value);
                this.UpdateProp();
            }
        }

        public string AltMarkedUpText
        {
            get => 
                this.GetText(1, GetTextType.DocumentMarkup, true, true, true);
            set
            {
                if (this._labels[1] != null)
                {
                    this._labels[1].SetMarkupText(value);
                    this.UpdateProp();
                }
            }
        }

        /// <summary>
        /// Only the first label receives the text.
        /// </summary>
        public override void SetText(string text, bool isUserText, SymbolateType symbolateType)
        {
            this._labels[0].SetText(text, isUserText, symbolateType);
            this.UpdateProp();
        }

        public SymbolateProperties GetSymbolateProperties() => 
            this._labels[0].SymbolateProps;

        public string SpeakingText =>
            this._labels[0].SpeakingText;

        public bool ShowSelectedText
        {
            get => 
                this._labels[0].ShowSelectedText;
            set
            {
                this._labels[0].ShowSelectedText = value;
            }
        }

        /// <summary>
        /// A non-null value equal to the current reference is ignored. Any other non-null value is
        /// stored as a new SymbolReference built from it with the media manager, not as the
        /// instance passed in. Null clears the field. Both paths then re-lay out.
        /// </summary>
        public virtual SymbolReference SymbolRef
        {
            get => 
                this._symbolRef;
            set
            {
                if ((value != null) && ((this._symbolRef != null) && this._symbolRef.Equals(value)))
                {
                    return;
                }
                if (value != null)
                {
                    this.SetImage(new SymbolReference(value, this.MainWindow.MediaManager), null);
                }
                else
                {
                    this._symbolRef = null;
                }
                this.UpdateProp();
            }
        }

        public string SymbolId
        {
            get
            {
                if (this._symbolRef == null)
                {
                    return null;
                }
                return this._symbolRef.Identifier;
            }
            // Null or empty clears the symbol. Otherwise a reference is built from the identifier
            // and passed through SymbolRef.
            set
            {
                this.SymbolRef = string.IsNullOrEmpty(value) ? null : new SymbolReference(value, 0, this.MainWindow.MediaManager);
            }
        }

        public System.Drawing.Image Image
        {
            get
            {
                if (this._symbolRef == null)
                {
                    return null;
                }
                return this._symbolRef.NativeImage;
            }
            // Wraps the image in a new reference, or clears the symbol when it is null, then
            // re-lays out.
            set
            {
                this.SetImage(null, value);
                this.UpdateProp();
            }
        }

        public override bool MaintainAspect
        {
            get => 
                this._maintainAspect;
            // Affects only how SetImageRect sizes the image, so the setter re-lays out.
            set
            {
                this._maintainAspect = value;
                this.UpdateProp();
            }
        }

        /// <summary>
        /// Read only by ReorgContent. SetPadding applies a change immediately.
        /// </summary>
        public System.Windows.Forms.Padding Padding { get; set; }

        public AtomSelectType SelectionType
        {
            get => 
                this._selectionType;
            // The Selectable capability follows this value, and that capability drives the hand
            // cursor, the Selected event and Use-mode hit testing.
            set
            {
                this._selectionType = value;
                if (this._selectionType == AtomSelectType.None)
                {
                    this.RemoveCapabilities(Capability.Selectable);
                }
                else
                {
                    this.AddCapabilities(Capability.Selectable);
                }
            }
        }

        protected System.Drawing.Rectangle SymRgnRect =>
            this._symRgnRect;

        protected System.Drawing.Rectangle SymFrameRect =>
            this._symFrameRect;

        public System.Drawing.Rectangle SymImageRect =>
            this._symImageRect;

        /// <summary>
        /// Subclass hooks read by ReorgContent and SetImageRect: padding around the image, a square
        /// frame, showing an empty frame, and a maximum symbol size where zero means unlimited.
        /// </summary>
        protected virtual System.Windows.Forms.Padding SymbolPadding =>
            System.Windows.Forms.Padding.Empty;

        protected virtual bool ForceSquareImage =>
            false;

        protected virtual bool ForceSymbolVisible =>
            false;

        protected virtual System.Drawing.Size MaxSymbolSize =>
            new System.Drawing.Size(0, 0);

        /// <summary>
        /// True when the first label slot is filled.
        /// </summary>
        protected bool HasLabel =>
            (this._labels[0] != null);
    }
}
