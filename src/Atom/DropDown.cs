/*
 * Abstract combo-box atom. The closed control shows a label (DropList, DropButton) or a text box
 * (DropDown) beside a button. A click opens the subclass's ChildAtom as a modal popup in
 * main-window coordinates, placed below or above and optionally animated. Subclasses report a pick
 * through HandleSelectionChange, which updates the text, closes the list and raises SelChanged.
 * Closing always goes ModalEnd, then ModalEnded, then OnHideDropDown, and ends in EndHide once any
 * collapse animation is done. CalcRects lays out the button and the text area again after size,
 * style, theme, load and copy changes, and Save/Load keep style and list height.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.Atom
{
    public abstract class DropDown : AtomOpen, IThemeable
    {
        /// <summary>
        /// Element name written by Save and returned by XmlNode_ObjectProp.
        /// </summary>
        public static string XmlNode_Object = "DropDown";
        public delegate void DropDownEventHandler(object sender, string text, int nSelIdx);
        /// <summary>
        /// DropList shows a read-only label, DropDown an editable text box, and DropButton a label
        /// set through SetDropButtonLabel beside a fixed 20-wide button.
        /// </summary>
        public enum DropDownStyle { DropList, DropDown, DropButton };

        /// <summary>
        /// Raised by HandleSelectionChange after the list has been told to close.
        /// </summary>
        public event DropDownEventHandler SelChanged;

        public override string XmlNode_ObjectProp
        {
            get { return XmlNode_Object; }
        }
        /// <summary>
        /// The setter hides the atom, and it stays hidden until ShowDropDown. The setter reads the
        /// value, so it must not be null. Its Visible flag is how OnDropButtonSelect and
        /// OnAddToScreenModel tell an open list from a closed one.
        /// </summary>
        protected Atom ChildAtom
        {
            get { return _childAtom; }
            set { _childAtom = value; _childAtom.Visible = false; }
        }

        /// <summary>
        /// Requested height of the open list; GetDropDownSize reports it and ShowDropDown may
        /// shorten it to fit the window.
        /// </summary>
        public int ListHeight
        {
            get { return _listHeight; }
            set { _listHeight = value; }
        }
        /// <summary>
        /// Setting the style swaps which of label and text box is visible and lays the control out
        /// again.
        /// </summary>
        public DropDownStyle Style
        {
            get { return _style; }
            set
            {
                _style = value;
                SetStyleVisibility();
            }
        }

		/// <summary>
		/// Subclasses return true to animate opening, which only takes effect if ChildAtom
		/// implements IAnimatable.
		/// </summary>
		protected virtual bool Animate
        {
            get { return false;  }
        }
        /// <summary>
        /// ShowDropDown sets this before an animated open: false when the list opens upward.
        /// </summary>
        protected virtual bool AnimateDown
        {
            get;
            set;
        }
        /// <summary>
        /// ShowDropDown sets this to the drop-down's top edge for an upward list and to its bottom
        /// edge for a downward one.
        /// </summary>
        protected virtual int AnimationOrigin
        {
            get;
            set;
        }

        private ControlState _state;
        /// <summary>
        /// In local coordinates, as computed by CalcRects; used for hit testing, drawing and the
        /// screen model.
        /// </summary>
        private Rectangle _ButtonRect;
        /// <summary>
        /// The theme client area minus the button width; ClientRect returns it.
        /// </summary>
        private Rectangle _clientRect;


        // for list box or droplist subclass
        private Atom _childAtom = null;
        private Atom _lastFocused = null;
        private int _listHeight = 100;
        private readonly string _currentVersion = "1.0";
        /// <summary>
        /// Created on the first animated open and reused afterwards, so its AnimationDone handler
        /// is attached only once.
        /// </summary>
        private Dragimator _animator = null;
        /// <summary>
        /// True from an open until a close is requested; the animation-done handler checks it so
        /// only a finished collapse completes the hide.
        /// </summary>
        private bool _dropdownShowing = false;
        private bool _disposed = false;

        // for edit box
        protected DropDownStyle _style = DropDownStyle.DropList;
        protected TextBox   _textBox = null;

        // label is the thing that we shove the edit box into when we are collapsed
        protected Label     _label = null;

        /// <summary>
        /// Both children are always created, and the style decides which one is shown. Label
        /// visible with text box hidden matches the default DropList style. Layout comes later from
        /// CalcRects.
        /// </summary>
        public DropDown(MainWindow mainWindow) : base(mainWindow)
        {
            // Brought over from the Dropdown subclass because at that time this
            // was the lowest level to do it w/o replicating code.  Plus this way
            // both act the same.
            Capabilities = Capability.Selectable | Capability.Editable | Capability.Modifiable |           
                Capability.Movable | Capability.Saveable | Capability.Sizable;
           
            _label = new Label(mainWindow, null, GetTextFormattingStyle(), HorizontalJust.Left,
                     VerticalJust.Center, new Rectangle(0,0,100,100));          
            // The label is stripped of selection, editing and saving so it behaves as part of this
            // control. The text box keeps Selectable, so it can appear in the screen model for
            // DropDown style.
            _label.RemoveCapabilities(Capability.Selectable | Capability.Editable | Capability.Modifiable | Capability.Saveable);
            _label.Visible = true;
            AddChild(_label);

            _textBox = new TextBox(_mainWindow);
            _textBox.RemoveCapabilities(Capability.Editable | Capability.Modifiable | Capability.Saveable);
            _textBox.Visible = false;
            AddChild(_textBox);
        }
        public DropDown(MainWindow mainWindow, Rectangle r) : this(mainWindow)
        {
            BoundingBox = r;
        }
        /// <summary>
        /// BoundingBox is set before Style, so the layout that the Style setter triggers uses the
        /// final size.
        /// </summary>
        public DropDown(MainWindow mainWindow, Rectangle r, DropDownStyle style) : this(mainWindow)
        {
            BoundingBox = r;
            Style = style;
        }

        public DropDown(MainWindow mainWindow, DropDownStyle style) : this(mainWindow)
        {
            Style = style;
        }

        /// <summary>
        /// Label styles read the label; DropDown style reads the text box as plain text.
        /// </summary>
        public string GetEditBoxText()
        {
            string retStr = "";
            if (_style == DropDownStyle.DropList || _style == DropDownStyle.DropButton)
            {
                retStr = _label.Text;
            }
            else
            {
                retStr = _textBox.GetText(GetTextType.Plain, false, false, false);
            }
            return retStr;
            
        }
        
        /// <summary>
        /// Only DropList clears the label; every other style, DropButton included, clears the text
        /// box.
        /// </summary>
        public void ClearEditBox()
        {
            if (_style == DropDownStyle.DropList)
            {
                _label.Clear();
            }
            else
            {
                _textBox.Clear();
            }
        }
        /// <summary>
        /// Returns false, changing nothing, for DropList and DropButton; only DropDown style
        /// accepts text.
        /// </summary>
        public bool SetEditBoxText(string text)
        {
            if (_style == DropDownStyle.DropList || _style == DropDownStyle.DropButton)
            {
                return false;
            }
            else
            {
                _textBox.InsertText(text);
            }
            return true;
        }
        /// <summary>
        /// Returns false, changing nothing, unless the style is DropButton.
        /// </summary>
        public bool SetDropButtonLabel(string text)
        {
            if (_style != DropDownStyle.DropButton)
            {
                return false;
            }
            _label.SetText(text, true, SymbolateType.Default);
            return true;   
        }

        /// <summary>
        /// Both children receive the same black-on-transparent format, and the label's
        /// justification is set again after the format is applied.
        /// </summary>
        public virtual void SetFont(FontDescr fdescr)
        {
            TextFormatting tf = new TextFormatting(fdescr, Color.Black, Color.Transparent);
            _label.SetTextFormat(tf);
            _label.HorzJust = HorizontalJust.Left;
            _label.VertJust = VerticalJust.Center;
            _textBox.SetAllTextFormat(tf);
        }

        /// <summary>
        /// ShowDropDown uses this as the requested list size and as the target height of the open
        /// animation.
        /// </summary>
        public virtual Size GetDropDownSize()
        {
            return new Size(BoundingBox.Width, _listHeight);
        }

        /// <summary>
        /// Called by subclasses when the user picks an item. DropList writes the text to the label;
        /// DropDown and DropButton replace the text box contents. The list is then closed, and
        /// SelChanged is raised afterwards.
        /// </summary>
        protected virtual void HandleSelectionChange(string text, int idx)
        {
            if (_style == DropDownStyle.DropList)
            {
                _label.SetText(text, true, SymbolateType.Default);
            }
            else
            {
                _textBox.Clear();
                _textBox.InsertText(text, true, SymbolateType.Default);
            } 
            ShowDropDown(false);

            if (SelChanged != null)
            {
                SelChanged(this, text, idx);
            }
        }

        /// <summary>
        /// Hook with no default behaviour; ShowDropDown calls it in DropDown style with the typed
        /// text just before opening.
        /// </summary>
        protected virtual void SelectText(string text)
        {
        }

        private void SetState(ControlState newState)
        {
            // Invalidate runs only on a real change, so repeated mouse events in the same state
            // cause no repaint.
            if (_state != newState)
            {
                _state = newState;
                Invalidate();
            }
        }

        /// <summary>
        /// Runs when ChildAtom's modal loop ends. With an animator the list collapses to height 0
        /// and EndHide runs from AnimationDone; without one it is hidden at once.
        /// </summary>
        private void OnHideDropDown(Atom atom)
        {
            _dropdownShowing = false;
            if (_animator != null)
            {
                _animator.AnimateTo(new Point(0,0), 0.5f, AnimFlag.Ease);
            }
            else
            {
                EndHide();
            }
        }

        void _animator_AnimationDone(AnimResult result)
        {
            // AnimationDone fires after opens as well as closes, so the flag limits EndHide to a
            // finished collapse.
            if (!_dropdownShowing)
            {
                EndHide();
            }
            
        }
        
        private void EndHide()
        {
            // ShowDropDown subscribes on every open, so the handler must be removed here to avoid
            // running more than once on the next close.
            _childAtom.ModalEnded -= OnHideDropDown;
            _childAtom.Visible = false;

            // The child is detached from the main window, where ShowDropDown placed it, and text
            // focus is worked out again afterwards.
            _mainWindow.RemoveChild(_childAtom);
            _mainWindow.DiscoverTextFocus();
        }

        /// <summary>
        /// Passing true opens the list. Passing false only asks the child to end its modal loop,
        /// and the rest of the close happens in OnHideDropDown.
        /// </summary>
        private void ShowDropDown(bool bShow)
        {
            if (bShow)
            {
                _dropdownShowing = true;
                Size listSize = GetDropDownSize();

                _lastFocused = _mainWindow != null ? _mainWindow.Focus : null;

                Rectangle dropRect = LocalRect;
                // Converts this atom's rectangle into main-window coordinates so the list can be
                // placed there and compared with the window's bounds.
                MapRect(this, false, _mainWindow, false, ref dropRect);
                Rectangle screenRect = _mainWindow.LocalRect;

                Rectangle listRect = new Rectangle(dropRect.X, dropRect.Bottom, listSize.Width, listSize.Height);
                bool bDropUp = false;
                // Example: window bottom 600, drop-down Y 500 and bottom 520, list height 100. The
                // list would end at 620, so upper space is 495 and lower space is 75. The list
                // opens upward at Y 400 with height 100. With less room above than below, the list
                // stays below and is cut to the lower space.
                if (listRect.Bottom >= screenRect.Bottom)
                {
                    int nRevSpace = 5;   // just a nice amount to keep it from looking it hits the bottom

                    // the list won't fit below the drop down.  Check if it fits above
                    int nUpperSpace = dropRect.Y - nRevSpace;
                    int nLowerSpace = screenRect.Bottom - dropRect.Bottom - nRevSpace;

                    if(nUpperSpace > nLowerSpace)
                    {
                        bDropUp = true;
                        if (nUpperSpace > listSize.Height)
                        {
                            nUpperSpace = listSize.Height;
                        }
                        // if it does, set it above
                        listRect = new Rectangle(dropRect.X, dropRect.Y - nUpperSpace, listSize.Width, nUpperSpace);
                    }
                    else
                    {
                        // otherwise, make it fit in the space below the drop down
                        listRect.Height = nLowerSpace;
                    }
                }

                if (_style == DropDownStyle.DropDown)
                {
                    string selText = _textBox.GetText(GetTextType.Plain, false, false, false);
                    SelectText(selText);
                }
                // On the animated path only listRect's width is used. The child starts with zero
                // height at the anchor edge, and the animator grows it toward listSize.Height.
                if (Animate && _childAtom is IAnimatable)
                {
                    if (_animator == null)
                    {
                        _animator = new Dragimator((IAnimatable) _childAtom);
                        _animator.AnimationDone += _animator_AnimationDone;
                    }

                    _childAtom.Size = new Size(listRect.Width, 0);
                    if (bDropUp)
                    {
                        _childAtom.Position = dropRect.Location;
                        AnimateDown = false;
                        AnimationOrigin = dropRect.Y;
                    }
                    else
                    {
                        _childAtom.Position = new Point(dropRect.X, dropRect.Bottom);
                        AnimateDown = true;
                        AnimationOrigin = dropRect.Bottom;
                    }
                }
                else
                {
                    // Without animation the child takes the computed rectangle, already flipped or
                    // shortened if needed.
                    _childAtom.BoundingBox = listRect;
                }

                // Subscribed before ModalStart so that ending the modal loop always leads to the
                // hide path.
                _childAtom.ModalEnded += OnHideDropDown;

                // The list is a child of the main window rather than of this atom, which matches
                // listRect's coordinates.
                _mainWindow.AddChild(_childAtom);
                _childAtom.Visible = true;
                _childAtom.Focus = true;
                _childAtom.ModalStart();

                if (_animator != null)
                {
                    // Opening animates the second component from 0 to the list height; closing
                    // animates it back to 0.
                    _animator.AnimateTo(new Point(0, listSize.Height), 0.5f, AnimFlag.Ease);
                }

            }
            else
            {
                _childAtom.ModalEnd();
            }
        }
        /// <summary>
        /// Toggle the drop down list when the button is selected.
        /// </summary>
        private void OnDropButtonSelect()
        {
            // During an animated close the child stays Visible until EndHide runs, so a click in
            // that window calls ShowDropDown(false) again.
            ShowDropDown(!_childAtom.Visible);

        }

        /// <summary>
        /// Calculate rectangles for transformations. Required when the client rect and button rect need to get calculated
        /// on a size change etc.
        /// </summary>
        private void CalcRects()
        {
            // Example for the non-DropButton case: a client rect of (2,2,120,20) gives a 20x20
            // button at X 102, a client width of 100, and a label and text box at (3,0,97,20).
            Rectangle cr = _propHelper.GetRect(ThemeRect.Client, LocalRect);
            if (Style == DropDownStyle.DropButton) // we have to get extra fancy
            {
                int buttonWidth = 20;
                int buttonLeft = cr.X + (cr.Width - buttonWidth);
                _ButtonRect = new Rectangle(buttonLeft, cr.Y, buttonWidth, cr.Height);
            }
            else // The button will always be height x height and on the right side
            {
                int buttonWidth = cr.Height;
                int buttonLeft = cr.X + (cr.Width - buttonWidth);
                _ButtonRect = new Rectangle(buttonLeft, cr.Y, buttonWidth, cr.Height);
            }
            _clientRect = cr;
            _clientRect.Width -= _ButtonRect.Width;

            // adjust the client rect to make the edit space
            int edge = 3;
            // Label and text box share one rectangle, and visibility decides which is shown.
            _textBox.BoundingBox = new Rectangle(edge, 0, _clientRect.Width - edge, _clientRect.Height);
            _label.BoundingBox = new Rectangle(edge, 0, _clientRect.Width - edge, _clientRect.Height);
        }

        /// <summary>
        /// Set the styles depending upon the _style enum...
        /// </summary>
        private void SetStyleVisibility()
        {
            if (_style == DropDownStyle.DropList || _style == DropDownStyle.DropButton)
            {
                _textBox.Visible = false;
                _label.Visible = true;
            }
            else
            {
                _label.Visible = false;
                _textBox.Visible = true;
            }

            // Handle recalc for calcing the rectangles...
            CalcRects();
        }


        // AtomOpen overrides
        /// <summary>
        /// atom copy or clone...
        /// </summary>
        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            DropDown dd = sourceAtom as DropDown;
            if (dd == null)
                return;

            // Style is copied into the field rather than through the property, so the children are
            // synced explicitly below.
            base.CopyOrClone(sourceAtom, isCopy, fullCopy);
            _listHeight = dd.ListHeight;
            _style = dd.Style;

            // Handle recalc for calcing the rectangles...
            CalcRects();
            // SetStyleVisibility also runs CalcRects, so the layout is computed twice.
            SetStyleVisibility();
        }


        /// <summary>
        /// atom put in screen model... 
        /// </summary>
        public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
        {
            // Disabled or hidden drop-downs add nothing. While open, only the list contributes, in
            // place of this control.
            if (Enabled && Visible)
            {
                if (ChildAtom.Visible) // we are expanded and are adding our child as part of the screen model
                {
                    ChildAtom.OnAddToScreenModel(modelList, flags, isRootAtom);
                }
                else
                {
                    AddSelfToScreenModel(modelList, flags, isRootAtom);
                }
            }
        }

        public void AddSelfToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
        {
            // Label styles add the whole control as one selectable item.
            if (_style == DropDownStyle.DropList || _style == DropDownStyle.DropButton)
            {
                modelList.Add(new ScreenModelItem(this, ScreenModelItem.ItemFlags.IsSelectable ));
            }
            else if (_style == DropDownStyle.DropDown)
            {
                // DropDown style adds the text box, and adds this control limited to its button.
                modelList.Add(new ScreenModelItem(_textBox, ScreenModelItem.ItemFlags.IsSelectable));
                // transform the box to be able to send it...
                Rectangle buttonrect = _ButtonRect;
                // The button rectangle is mapped out of local coordinates with a null target
                // before being sent.
                MapRect(this, false, null, false,  ref buttonrect);
                ScreenModelItem item = new ScreenModelItem(this, buttonrect, ScreenModelItem.ItemFlags.IsSelectable);
                modelList.Add(item);
            }
        }
      
        /// <summary>
        /// transform changed event handlers
        /// </summary>
        public override void OnTransformChanged(AtomTransformType type)
        {
            base.OnTransformChanged(type);

            if ((type & AtomTransformType.Size) != 0)
            {
                // Handle recalc for calcing the rectangles...
                CalcRects();
            }
        }

        public override Rectangle  ClientRect
        {
            get { return _clientRect; }
        }

        /// <summary>
        /// Mouse down event handler..
        /// </summary>
        public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // && binds tighter than ||, so any press on the button opens or closes the list. In
            // label styles a press anywhere in the text area does too. In DropDown style a press
            // in the text area goes to the base class.
            if (_ButtonRect.Contains(e.Location) || (_style == DropDownStyle.DropList || _style == DropDownStyle.DropButton) && _clientRect.Contains(e.Location))
            {

                SetState(ControlState.Pressed);
                // Captures the mouse so the matching mouse-up comes back here to reset the pressed
                // state.
                MouseCapture = true;
                OnDropButtonSelect();
            }
            else
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Mouse up event handler...
        /// </summary>
        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // Resets the state only when this control handled the press; other mouse-ups go to the
            // base class.
            if (_state == ControlState.Pressed || MouseCapture)
            {
                MouseCapture = false;
                SetState(ControlState.Normal);
            }
            else
            {
                base.OnMouseUp(e);
            }
        } // OnMouseUp()

        /// <summary>
        /// Mouse enter event handler...
        /// </summary>
        public override void OnMouseEnter(System.Windows.Forms.MouseEventArgs e)
        {
            if (AppMngr.SettingsCache.ShowHoverState)
            {
                // Hover is shown only when the application setting allows it.
                SetState(ControlState.Hover);
            }
            base.OnMouseEnter(e);

        }

        /// <summary>
        /// Mouse leave event handler...
        /// </summary>
        public override void OnMouseLeave()
        {
            SetState(ControlState.Normal);
        }

        /// <summary>
        /// On draw event handler...
        /// </summary>
        protected override void OnDraw(AtomDC dc)
        {
            // Background first, then the button on top; a disabled control is always drawn as
            // Disabled whatever its state.
            _propHelper.DrawPart(dc, (int)ThemedComboBox.Part.ComboBackground, LocalRect, !Enabled ? ControlState.Disabled : _state);
            _propHelper.DrawPart(dc, (int)ThemedComboBox.Part.ComboButton, _ButtonRect, !Enabled ? ControlState.Disabled : _state);
        }


        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            string version = node.GetAttribute("version", string.Empty);

            XPathNodeIterator nodeIter = node.SelectChildren(XPathNodeType.Element);
            while (nodeIter.MoveNext())
            {
                // Child element names are compared case-insensitively. A style value that cannot
                // be read falls back to DropList.
                if (string.Equals(nodeIter.Current.Name, "style", StringComparison.OrdinalIgnoreCase))
                {
                    _style = (DropDownStyle)TextConverter.Enum(typeof(DropDownStyle),
                        nodeIter.Current.GetAttribute(Atom.XmlAttr_Value, string.Empty), DropDownStyle.DropList);
                }
                else if (string.Equals(nodeIter.Current.Name, "listHeight", StringComparison.OrdinalIgnoreCase))
                {
                    _listHeight = TextConverter.Int(nodeIter.Current.GetAttribute(Atom.XmlAttr_Value, string.Empty), 0);
                }
                else if (string.Equals(nodeIter.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    // this class doesn't need to do anything special with its objects,
                    // so it just lets the base class deal with it.                                    
                    base.Load(nodeIter.Current, bDisplay);
                } 

            }

            // Handle recalc for calcing the rectangles...
            CalcRects();
            SetStyleVisibility();
            return true;
        }

        public override void Save(XmlWriter outputWriter)
        {
            // Writes version and name, then style and listHeight, then the base class's content
            // nested inside the same element.
            outputWriter.WriteStartElement(XmlNode_Object);

            outputWriter.WriteAttributeString("version", _currentVersion);
            outputWriter.WriteAttributeString(XmlNode_Name, Name);

            outputWriter.WriteStartElement("style");
            outputWriter.WriteAttributeString(XmlAttr_Value, _style.ToString());
            outputWriter.WriteEndElement();

            outputWriter.WriteStartElement("listHeight");
            outputWriter.WriteAttributeString(XmlAttr_Value, ListHeight.ToString());
            outputWriter.WriteEndElement();

            base.Save(outputWriter);
            outputWriter.WriteEndElement();

        }
      

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!_disposed)
            {
                if (disposing)
                {
                    // EndHide runs first to detach the list from the main window before the owned
                    // children are disposed. The base has already been disposed at this point.
                    EndHide();

                    if (_animator != null)
                    {
                        _animator.Dispose();
                        _animator = null;
                    }

                    if (_label != null)
                    {
                        _label.Dispose();
                        _label = null;
                    }

                    if (_textBox != null)
                    {
                        _textBox.Dispose();
                        _textBox = null;
                    }
                }
                _disposed = true;
            }
        }



        /// <summary>
        /// Get theme class - must override for theming and IThemable interface
        /// </summary>
        public override Theme.Class ClassType
        {
            get
            {
                // Makes the theme system draw this control with the combo-box class parts used in
                // OnDraw.
                return Theme.Class.ComboBox;
            }
        }

        /// <summary>
        /// subclass id override... Must override this to be themable.
        /// </summary>
        public override ThemeSubClassIdRef SubClassId
        {
            get
            {
                return base.SubClassId;
            }

            set
            {
                base.SubClassId = value;
                // CalcRects reads the theme's client rect, so a different subclass can move the
                // button and the text area.
                CalcRects();
            }
        }
    }
}
