using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	/// <summary>
	/// Summary description for Checkbox.
	/// </summary>
	//! <category>PelteMex.Atom</category> <namespace>PelteMex.Atom</namespace> <classtype>AtlasNoDesc</classtype>
	public class Checkbox : SmartSym
	{
		#region "Xml Node Definitions"

		/*! Xml Node Checkbox is node name for <Checkbox> object subnode. */
		public static string XmlNode_Object = "Checkbox";

        #endregion

		#region "Public events"

		/*! Event CheckedChanged this event is fired when the Checked property changes; */
		public event EventHandler CheckedChanged;

		#endregion

		#region "Write only properties: None"

		#endregion

		#region "Read only properties"

		#endregion

		#region "Read / Write properties"

		public override String PropertySymbol
		{
			get
			{
				// Pane uses this to make sure single symbol ref is valid... so if they are not both the same, then we aren't really valid
				if (_checkedSymbolRef != _uncheckedSymbolRef)
					return null;
				else if (_checkedSymbolRef == null)
					return null;
				return _checkedSymbolRef.Identifier;
			}

			set
			{
				// Both states share one SymbolReference built from the identifier, so the getter's
				// reference comparison sees them as the same symbol.
				_checkedSymbolRef = value != null ? new SymbolReference(value) : null;
				_uncheckedSymbolRef = _checkedSymbolRef;
			}
		}


		/*! Property Text gets or sets the text label displayed with the check box. */
		public String Text
		{
			get
			{
				if (!HasLabel)
					return "";
				return base.Text;
			}

			set
			{
				if (!HasLabel)
				{
					Atom label = new Label(_mainWindow, value, GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Center, ClientRect);
					AddChild(label);

					SymbolLayout = SmartSymLayout.LabelRightSymbolLeft;
				}
				else
				{
					base.Text = value;
				}
			}
		}

        public String MarkedUpText
		{
			get
			{
				if (!HasLabel)
					return "";

				return base.MarkedUpText;
			}
			set
			{
				if (!HasLabel)
				{
					Atom label = new Label(_mainWindow, "", GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Center, ClientRect);
					AddChild(label);

					SymbolLayout = SmartSymLayout.LabelRightSymbolLeft;
				}

				base.MarkedUpText = value;
			}
		}

		// Returns formatted Unicode text
		public string RichTextEditorMarkedUpText
		{
			get
			{
				return MarkedUpText;
			}
			set
			{
				MarkedUpText = value; 
                SetThemePropTextProps();
            }
		}

		/*! Property Selectable is true when the check box can be selected. */
		public override bool Selectable
		{
			get
			{
				return SelectionType != AtomSelectType.None;
			}
			set
			{
				SelectionType = value ? AtomSelectType.Rectangle : AtomSelectType.None;
				NotifyScanChange();
			}
		}

		/*! Property Checked If true the check box has been checked, otherwise false. */
		public bool Checked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if( _isChecked != value )
				{
					// uncheck all others, if setting this one to to "on"
					if (value && CheckboxType == CheckboxType.RadioButton)
					{
						UncheckOthers();
					}
					_isChecked = value;
					HandleStateChange();
				}
			}
		}

		/*! Property CheckedSymbolRef gets or sets the symbol reference that is used when the check box has been checked. */
		public SymbolReference CheckedSymbolRef
		{
			get
			{
				return _checkedSymbolRef;
			}
			set 
			{
				_checkedSymbolRef = value;
				SetActiveSymbolRef();
			}
		}

		/*! Property UncheckedSymbolRef gets or sets the symbol reference that is used when the check box is not checked. */
		public SymbolReference UncheckedSymbolRef
		{
			get
			{
				return _uncheckedSymbolRef;
			}
			set 
			{
				_uncheckedSymbolRef = value;
				SetActiveSymbolRef();
			}
		}

		/*! Property SymbolRef returns the symbol reference that is currently displayed based on if the check box is checked. */
		public override SymbolReference SymbolRef
		{
			get
			{
				return _isChecked ? _checkedSymbolRef : _uncheckedSymbolRef;
			}
			set 
			{
				//safe to assume that symbol ref is the one we're currently using...
				base.SymbolRef = _isChecked ? _checkedSymbolRef : _uncheckedSymbolRef;
			}
		}

		/*! Property HasFrame */
		public bool ShowFrame
		{
			get
			{
				return _showFrame;
			}
			set
			{
				if( _showFrame != value )
				{
					_showFrame = value;
					PendLayout();
				}
			}
		}

		public CheckboxType CheckboxType
		{
			get
			{
				return _checkboxType;
			}
			set
			{
				if( _checkboxType != value )
				{
					_checkboxType = value;
					PendLayout();
				}
			}
		}

		/*! Property StartChecked  gets or sets a boolean value indicates if a check box is checked when it first appears.*/
		public bool StartChecked 
		{
			get
			{
				return _initialCheckState;
			}
			set
			{
				_initialCheckState = value;

				//! set Checked to the start state
				// no Selected event is fired
				Checked = value;
			}
		}

		/*! Property CheckSize */
		public int CheckSize
		{
			get
			{
				return _checkSize;
			}
			set
			{
				if( _checkSize != value )
				{
					_checkSize = value;
					//! call ValidateCheckSize
					ValidateCheckSize();
					//! PendLayout
					PendLayout();
				}
			}
		}

		#endregion

		#region "Construction & Destruction"

		/*! Constructor new Checkbox */
		public Checkbox(MainWindow mainWindow) : base(mainWindow)
		{
			//! Set _checkedSymbolRef and _uncheckedSymbolRef null
			_checkedSymbolRef = null;
			_uncheckedSymbolRef = null;

			//! Set SelectionType "Rectangle"
			SelectionType = AtomSelectType.Rectangle;
			//! add capabilities EditInPlace
			AddCapabilities(Capability.EditInPlace);
		}

		/*! <param name="mainWindow">A reference to the applications main window.</param> */
		public Checkbox(MainWindow mainWindow, bool bDisplay) : this(mainWindow)
		{
		}

		/*! <param name="mainWindow">A reference to the applications main window.</param> */
		/*! <param name="rect">Overall bounding rectangle for the check box.</param> */
		public Checkbox(MainWindow mainWindow, Rectangle rect) : this(mainWindow)
		{
			BoundingBox = rect;
		}

		/*! Constructor <param name="mainWindow">A reference to the main application class.</param> */
		/*! <param name="rect">Overall bounding rectangle for the check box.</param> */
		/*! <param name="type">Type of check box, see declaration for options.</param> */
		public Checkbox(MainWindow mainWindow, Rectangle rect, CheckboxType type) : this(mainWindow, rect)
		{
			CheckboxType = type;
		}

		/*! Constructor <param name="mainWindow">A reference to the main application class.</param> */
		/*! <param name="node">An XMLPath navigator pointing to appropriate node in a .vocab file.</param> */
		/*! <param name="bDisplay">If true the atom is rendered, otherwise the atom is not rendered in the atom pane.</param> */
		public Checkbox(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			// load data from .vocab file
			Load(node,bDisplay);
		}

		#endregion

		#region "Object overrides"

		/*! Property ClassType("PelteMex.Atom.Atom") */
		public override Theme.Class ClassType
		{
			get
			{
				return Theme.Class.StateControl;
			}
		}

		/*! Property XmlNode_ObjectProp("Checkbox") */
		public override String XmlNode_ObjectProp
		{
			get
			{
				return XmlNode_Object;
			}
		}

		/*! Property FriendlyObjectName("Check Box") */
		public override string FriendlyObjectName
		{
			get
			{
				if (CheckboxType == CheckboxType.CheckBox)
				{
					return _friendlyCheck;
				}
				else
				{
					return _friendlyRadio;
				}
			}
		}

		// Return supported event types
		public override ScriptEventType SupportedEventTypes
		{
			get
			{
				return base.SupportedEventTypes |
					ScriptEventType.Selected;
			}
		}

		//get default event type
		public override ScriptEventType DefaultEventType
		{
			get
			{
				return ScriptEventType.Selected;
			}
		}

		/*! Method ToString() returns type, name and text of the check box. */
		public override string ToString()
		{
			return GetType().Name + " (" + Name + ") \"" + Text + "\"";
		}

        //! Method GetPropertyEnumerator();
        /*! Method GetPropertyEnumerator get the list of properties. */
        public override IEnumerator GetPropertyEnumerator()
		{
            yield return new PropertyPaneProperty("Text", PropertyDescId.TextStr);
            yield return new PropertyPaneProperty("RichTextEditorMarkedUpText", PropertyDescId.RteStr);
            yield return new PropertyPaneProperty("CheckedSymbolRef", PropertyDescId.SymbolStr);
            yield return new PropertyPaneProperty("Font", PropertyDescId.FontStr);
            yield return new PropertyPaneProperty("TextColor", PropertyDescId.TextColorStr);
            yield return new PropertyPaneProperty("TextBackgroundColor", PropertyDescId.TextBgColorStr);
            yield return new PropertyPaneProperty("SymbolLayout", PropertyDescId.LayoutStr);
            yield return new PropertyPaneProperty("HorzJust", PropertyDescId.HorzJustStr);
            yield return new PropertyPaneProperty("VertJust", PropertyDescId.VertJustStr);
            yield return new PropertyPaneProperty("CheckedSymbolRef", PropertyDescId.CheckedSymbolStr);
            yield return new PropertyPaneProperty("UncheckedSymbolRef", PropertyDescId.UncheckedSymbolStr);
            yield return new PropertyPaneProperty("SubClassId", PropertyDescId.SubClassIdStr);
            yield return new PropertyPaneProperty("Shape", PropertyDescId.ShapeStr);
            yield return new PropertyPaneProperty("BgColor", PropertyDescId.BgColorStr);
            yield return new PropertyPaneProperty("BgGradient", PropertyDescId.BgGradientStr);
            yield return new PropertyPaneProperty("BgGradientColor", PropertyDescId.BgGradientColorStr);
            yield return new PropertyPaneProperty("BorderColor", PropertyDescId.BorderColorStr);
            yield return new PropertyPaneProperty("BorderWidth", PropertyDescId.BorderWidthStr);
            yield return new PropertyPaneProperty("BorderStyle", PropertyDescId.BorderStyleStr);

            yield return new PropertyPaneProperty("Hidden", PropertyDescId.HiddenStr);
            yield return new PropertyPaneProperty("Disabled", PropertyDescId.DisabledStr);
            yield return new PropertyPaneProperty("Selectable", PropertyDescId.SelectableStr);
            yield return new PropertyPaneProperty(Atom.XmlNode_Locked, PropertyDescId.LockedStr);

            if (LWDataManager.IsPowerUser)
            {
                yield return new PropertyPaneProperty(Atom.XmlNode_Scannable, PropertyDescId.ScannableStr);
                yield return new PropertyPaneProperty("RowColAudioCue", PropertyDescId.None);
            }

            yield return new PropertyPaneProperty("Name", PropertyDescId.NameStr);
            yield return new PropertyPaneProperty("Events", PropertyDescId.EventStr);
            yield return new PropertyPaneProperty("AudioCue", PropertyDescId.None);
            yield return new PropertyPaneProperty("StartChecked", PropertyDescId.None);
            yield return new PropertyPaneProperty("TextPosition", PropertyDescId.None);
            yield return new PropertyPaneProperty("MaintainAspect", PropertyDescId.None);
            yield return new PropertyPaneProperty("CheckboxType", PropertyDescId.CheckBoxTypeStr);
            yield return new PropertyPaneProperty("ShowFrame", PropertyDescId.None);
            yield return new PropertyPaneProperty("HorizontalAlignment", PropertyDescId.HAlignStr);
            yield return new PropertyPaneProperty("VerticalAlignment", PropertyDescId.VAlignStr);
        }


		public override void ClientCursor(Point p, bool bInDesignMode,
			ref Cursor cursor,ref bool bInEditableArea)
		{
			if( bInDesignMode )
			{
				if( SymFrameRect.Contains(p) )
				{
					bInEditableArea = true;
					cursor = Cursors.Hand;
					return;
				}
			}
			else
			{
				// check for for this button being selectable
				if (!bInDesignMode && HasCapability(Capability.Selectable))
				{
					cursor = Cursors.Hand;
					return;
				}

				base.ClientCursor(p,bInDesignMode,ref cursor,ref bInEditableArea);
			}
		}

		public override bool CanExecute()
		{
			return CanExecute(true);
		}

        public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
        {
            if (eCmd == EditInPlaceCmd.Start)
            {
                if (SymFrameRect.Contains(p))
                {
                    // Mouse down and up to start editing
                    OnMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0));
                    OnMouseUp(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0));
                }
            }

            return this;
        }//eof EditInPlace()

		public override bool EditInPlacePersists()
		{
			return false;
		}  

		#endregion

		#region "Sizing"

		public override Rectangle ClientRect
		{
			get
			{
				// subtract off interior spacing
				return _propHelper.GetRect(ThemeRect.Client, LocalRect );
			}
		}

		public override void AfterResize()
		{
			// validate the size of the radio button / check box
			if( ShowFrame )
				ValidateCheckSize();

			base.AfterResize();
		}

		#endregion

		#region "Text"

		/*! Method GetText (GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech) */
		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			// Get text from attached label object
			if( HasLabel )
				return base.GetText(type, includeFormatting, includeCode, includeSpeech);
			return "";
		}

		#endregion

		#region "ValidateCheckSize"

		/*! Method ValidateCheckSize */
		private void ValidateCheckSize()
		{
			// This always resets the size to zero, whatever value was loaded or set. MaxSymbolSize
			// is therefore 0 by 0 after any call.
			_checkSize = 0;
		}

		#endregion

		#region "Load / Save / Copy"

		/*! Method Load (XPathNavigator node, bool bDisplay) */
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			// get the file version information
			string version = node.GetAttribute("version", string.Empty);

			// check for version 2.0 file format
			if( !version.Equals(_xmlVersion,StringComparison.OrdinalIgnoreCase) )
			{
				//call LoadOlderVersions for older version
				LoadOlderVersions(node, bDisplay);
			}
			else
			{
				string name = node.Name;

				// handle Radio Button types 
				if (string.Equals(name, XmlNode_RadioButton, StringComparison.OrdinalIgnoreCase))
				{
					XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
					while(iterator.MoveNext()) 
					{
						if (string.Equals(iterator.Current.Name, XmlNode_Checkbox, StringComparison.OrdinalIgnoreCase))
						{
							node = iterator.Current;
							break;
						}
					}
				}
                MpsMediaCacheManager mediaManager = MainWindow.MediaManager;

				XPathNodeIterator checkBoxIterator = node.SelectChildren(XPathNodeType.Element);

				while (checkBoxIterator.MoveNext())
				{
					XPathNavigator child = checkBoxIterator.Current;
					name = child.Name;
					if (name.Equals(XmlNode_CheckedSymbolRef, StringComparison.OrdinalIgnoreCase))
					{
						//! instantiate _checkedSymbolRef symbol reference for media manager for successful media operations
						_checkedSymbolRef = new SymbolReference(child, mediaManager);
					}
					else if (name.Equals(XmlNode_UncheckedSymbolRef, StringComparison.OrdinalIgnoreCase))
					{
						//! instantiate _uncheckedSymbolRef symbol reference for media manager for successful media operations
						_uncheckedSymbolRef = new SymbolReference(child, mediaManager);
					}
					else if (name.Equals(XmlNode_InitialCheckState, StringComparison.OrdinalIgnoreCase))
					{
						// XmlConvert.ToBoolean throws FormatException when the value attribute is
						// missing or not "true", "false", "1" or "0".
						_initialCheckState = XmlConvert.ToBoolean(child.GetAttribute(XmlAttr_Value, string.Empty));
					}
					else if (string.Equals(name, XmlNode_CheckType, StringComparison.OrdinalIgnoreCase))
					{
						_checkboxType = (CheckboxType)TextConverter.Enum(typeof(CheckboxType), child.GetAttribute(XmlAttr_Value, string.Empty), CheckboxType.CheckBox);
					}
					else if (string.Equals(name, XmlNode_ShowFrame, StringComparison.OrdinalIgnoreCase))
					{
						_showFrame = XmlConvert.ToBoolean(child.GetAttribute(XmlAttr_Value, string.Empty));
					}
					else if (string.Equals(name, XmlNode_CheckSize, StringComparison.OrdinalIgnoreCase))
					{
						_checkSize = TextConverter.Int(child.GetAttribute(XmlAttr_Value, string.Empty), 0);
					}
					else if (name.Equals(base.XmlNode_ObjectProp))
					{
						base.Load(child, bDisplay);
					}
					else if (name.Equals(XmlNode_CheckedSymbol, StringComparison.OrdinalIgnoreCase))
					{
						// encapsulate symbol reference with media manager
						_checkedSymbolRef = new SymbolReference(child.GetAttribute(XmlAttr_Value, string.Empty), 0, mediaManager);
					}
					else if (name.Equals(XmlNode_UncheckedSymbol, StringComparison.OrdinalIgnoreCase))
					{
						// encapsulate symbol reference with media manager
						_uncheckedSymbolRef = new SymbolReference(child.GetAttribute(XmlAttr_Value, string.Empty), 0, mediaManager);
					}
				}

				// instantiate check box state based on initial check state
				_isChecked = !_initialCheckState;
				// _isChecked is first forced to the opposite of the stored start state so the
				// Checked setter always sees a change and runs HandleStateChange, which sets the
				// active symbol and raises CheckedChanged. If both were equal the setter would do
				// nothing and the symbol would stay unset.
				Checked = _initialCheckState;

				// validate check size
				ValidateCheckSize();
			}

			// if intended state is checked, then draw state convert to actual state while in draw cycle
			// Needed for radio button groups
			if (_initialCheckState == true && _checkboxType == CheckboxType.RadioButton)
				_checkStateOnDraw = true;

			return true;
		}

		/*! Method LoadOlderVersions (IXPathNavigable nodeNavigable, bool bDisplay) loads file formats before version 2.0 */
		private void LoadOlderVersions(IXPathNavigable nodeNavigable, bool bDisplay)
		{
			_checkboxType = CheckboxType.CheckBox;

			XPathNavigator node = nodeNavigable.CreateNavigator();
			string version = node.GetAttribute("version", string.Empty);

			System.Drawing.Font font = null;
			string text = string.Empty;
			Color textColor = Color.Black;
			bool hasTextSettings = false;
			string markedUpText = "";
			HorizontalJust textPosition = HorizontalJust.Right;
			Label label = new Label(MainWindow, "", GetTextFormattingStyle(), HorizontalJust.Right, VerticalJust.Center, new Rectangle(0, 0, 0, 0));

			// version 1.0 files hold the text settings on the check box itself
			if (version.Equals("1.0", StringComparison.OrdinalIgnoreCase))
			{
				// Version 1.0 files keep font, color and text on the check box itself. The
				// starting font is Arial at 20, which is used when no font element is found.
				hasTextSettings = true;
				font = new System.Drawing.Font("Arial", 20f, FontStyle.Regular);
			}

			XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
			while (iterator.MoveNext())
			{
				XPathNavigator child = iterator.Current;
				if (string.Equals(child.Name, XmlNode_InitialCheckState, StringComparison.OrdinalIgnoreCase))
				{
					_initialCheckState = XmlConvert.ToBoolean(child.GetAttribute(XmlAttr_Value, string.Empty));
					// In older formats the current state follows the start state directly, and no
					// CheckedChanged event is raised.
					_isChecked = _initialCheckState;
				}
				else if (string.Equals(child.Name, "textPosition", StringComparison.OrdinalIgnoreCase))
				{
					textPosition = (HorizontalJust)TextConverter.Enum(typeof(HorizontalJust), child.GetAttribute(XmlAttr_Value, string.Empty), HorizontalJust.Left);
				}
				else if (string.Equals(child.Name, AtomClosed.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
				{
					LoadAtomClosedToAtomOpen(child, bDisplay);
				}
				else if (string.Equals(child.Name, "markedUpText", StringComparison.OrdinalIgnoreCase))
				{
					markedUpText = child.GetAttribute(XmlAttr_Value, string.Empty);
				}
				else if (hasTextSettings)
				{
					if (string.Equals(child.Name, XmlAttr_Text, StringComparison.OrdinalIgnoreCase))
					{
						text = child.GetAttribute(XmlAttr_Value, string.Empty);
					}
					else if (string.Equals(child.Name, "foreColor", StringComparison.OrdinalIgnoreCase))
					{
						textColor = TextConverter.Color(child.GetAttribute(XmlAttr_Value, string.Empty));
					}
					else if (string.Equals(child.Name, "font", StringComparison.OrdinalIgnoreCase))
					{
						string fontFamily = child.GetAttribute("fontFamily", string.Empty);
						float fontSize = XmlConvert.ToSingle(child.GetAttribute("fontSize", string.Empty));
						GraphicsUnit unit = (GraphicsUnit)TextConverter.Enum(typeof(GraphicsUnit), child.GetAttribute("gfxUnit", string.Empty), GraphicsUnit.Pixel);
						FontStyle style = (FontStyle)TextConverter.Enum(typeof(FontStyle), child.GetAttribute("style", string.Empty), FontStyle.Regular);
						try
						{
							// The old font is disposed before its replacement is made. If GetFont
							// throws, the catch keeps a font that has already been disposed.
							font.Dispose();
							font = SystemFontManager.GetFont(fontFamily, fontSize, style, unit);
						}
						catch
						{
							// keep the current font
						}
					}
				}
			}

			label.SetMarkupText(markedUpText);
			label.HorzJust = textPosition;
			SetContent(label, SmartSymLayout.LabelRightSymbolLeft);

			if (hasTextSettings)
			{
				Font = new FontDescr(font).GetFont();
				TextColor = textColor;
				TextBackgroundColor = Color.Transparent;
				Text = text;
				// The local font is disposed once the FontDescr has been made from it.
				font.Dispose();
			}
		}

		/*! Method Save (XmlWriter writer) */
		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement(XmlNode_Object);

			writer.WriteAttributeString("version", _xmlVersion);

			writer.WriteAttributeString(Atom.XmlNode_Name, Name);

			// checked symbol
			if (_checkedSymbolRef!=null)
                _checkedSymbolRef.Save(writer, XmlNode_CheckedSymbolRef);

			// unchecked symbol
			if (_uncheckedSymbolRef!=null)
                _uncheckedSymbolRef.Save(writer, XmlNode_UncheckedSymbolRef);

			// initial check state
			WriteXmlValue(writer, XmlNode_InitialCheckState, XmlConvert.ToString(_initialCheckState));

			// checkbox type
			WriteXmlValue(writer, XmlNode_CheckType, _checkboxType.ToString());

			// check dimension
			WriteXmlValue(writer, XmlNode_CheckSize, _checkSize.ToString());

			//! Save _showFrame as
			WriteXmlValue(writer, XmlNode_ShowFrame, XmlConvert.ToString(_showFrame));

			//! Call base.Save
			base.Save(writer);

			writer.WriteEndElement();
		}

		/*! Method CopyOrClone (Atom sourceAtom, bool isCopy, bool fullCopy) */
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			Checkbox source = sourceAtom as Checkbox;
			if (source == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			_checkboxType = source._checkboxType;
			_state = source._state;
			_isChecked = source._isChecked;
			_initialCheckState = source._initialCheckState;
			// Symbol references are shared with the source, not copied.
			_checkedSymbolRef = source._checkedSymbolRef;
			_uncheckedSymbolRef = source._uncheckedSymbolRef;
			_checkSize = source._checkSize;
			_showFrame = source._showFrame;

			// a checked radio button unchecks its peers when drawn
			if (_checkboxType == CheckboxType.RadioButton && _isChecked)
				_checkStateOnDraw = true;
		}
		
		#endregion

		#region "userProcessKeyboardMsg; mouseDown; mouseUp; mouseMove"

		/*! Method OnMouseEnter */
		public override void OnMouseEnter(MouseEventArgs e)
		{
			if (AppMngr.SettingsCache.ShowHoverState)
				SetState (ControlState.Hover);
			base.OnMouseEnter(e);
		}

		/*! Method OnMouseLeave() */
		public override void OnMouseLeave()
		{
			// show state as normal state
			SetState (ControlState.Normal);
			base.OnMouseLeave();
		}

		/*! Method OnMouseDown(MouseEventArgs e) */
		/*! <param name="e">Mouse event object.</param> */
		public override void OnMouseDown(MouseEventArgs e)
		{
			// mouse down
			_mouseDown = true;
			MouseCapture = true;

			// show state as pressed
			SetState( ControlState.Pressed );
		}

		/*! Method OnMouseUp(MouseEventArgs e) */
		/*! <param name="e">Mouse event object.</param> */
		public override void OnMouseUp(MouseEventArgs e)
		{
			// toggle the button
			if( _mouseDown == false )
				return;

			// not in mouse down mode anymore
			_mouseDown = false;
			MouseCapture = false;

			// if mouse is still in button
			if (LocalRect.Contains(e.X,e.Y))
			{
				// change the state
				DoCheckChange();

				// we are hover mode
				SetState ( (AppMngr.SettingsCache.ShowHoverState)   ? ControlState.Hover : ControlState.Normal );
			}
			else
			{
				// mouse has moved out of button, non pressed state
				SetState( ControlState.Normal );
			}

			if (Events.GetInterruptType(ScriptEventType.Selected) == ScriptInterruptType.Keep)
				Cursor = Cursors.Default;
		}

		/*! Method OnMouseMove (MouseEventArgs e) */
		public override void OnMouseMove(MouseEventArgs e)
		{
			if (_mouseDown)
			{
				// where is mouse based on mouse down state
				if (LocalRect.Contains(e.X,e.Y))
				{
					// show pressed state
					SetState ( ControlState.Pressed );
				}
				else
				{
					// show normal state
					SetState ( (AppMngr.SettingsCache.ShowHoverState)   ? ControlState.Hover : ControlState.Normal  );
				}
			}
			else
			{
				// mouse is not down, show the hover state
				if (AppMngr.SettingsCache.ShowHoverState && LocalRect.Contains(e.X,e.Y))
				{
					SetState( ControlState.Hover );
				}
				else
				{
					SetState (ControlState.Normal);
				}
			}
		}

		#endregion

		#region "Button state, toggle operation"

		/*! Method DoCheckChange */
		private void DoCheckChange(bool fireEvent)
		{
			// A check box always toggles. A radio button at run time can only be turned on, and
			// turning one off happens only through its peers.
			if (CheckboxType == CheckboxType.CheckBox)
			{
				Checked = !_isChecked;
			}
			else 
			{
				// radio button behavior is different during run time.
				if (Mode == ApplicationMode.Use)
				{
					// only turn it on
					Checked = true;
				}
				else
				{
					// during design, it is OK to toggle the checked status of an individual
					// radio button as this is how the initial checked state is determined.
					Checked = !_isChecked;
				}
			}
			// The Selected script event fires only at run time.
			if( fireEvent && Mode == ApplicationMode.Use )
				HandleEvent( ScriptEventType.Selected );
		}//eof (DoCheckChange() Overloaded)

        /// <summary>
        /// Routine to perform actually changing the check box state;
        /// </summary>
        /*! Method DoCheckChange */
        private void DoCheckChange()
        {
            DoCheckChange(true);
        }//eof DoCheckChange

		/*! Method UncheckOthers */
		private void UncheckOthers()
		{
			// apply only to children
			if( Parent == null )
			{
				_checkStateOnDraw = true;
				return;
			}

			// set items other than this one as off
			foreach( Atom atm in Parent.Children)
			{
				if( atm != this )
				{
					Checkbox radio = atm as Checkbox;
					// Any peer that is not a plain check box counts as a radio button in the
					// group. Check boxes that share the same parent are left alone.
					if( radio != null && radio.CheckboxType != CheckboxType.CheckBox )
					{
						// turn off
						radio.Checked = false;
						radio.Invalidate();
					}
				}
			}
		}//eof UncheckOthers()

		/*! Method SetState (ControlState newState) */
		private void SetState( ControlState newState )
		{
			// Show no hover state during design
			if (Mode == ApplicationMode.Design && newState == ControlState.Hover)
				newState = ControlState.Normal;

			// Redrawing happens only when the state actually changes, so repeated mouse moves do
			// not keep invalidating.
			if( _state != newState )
			{
				_state = newState;
				Invalidate();
			}
		}//eof SetState()

		/*! Method HandleStateChange() */
		private void HandleStateChange()
		{
			// active symbol has been changed; alert widget to change
            SetActiveSymbolRef(); 

			// fire off event handler
			OnCheckChanged();
			// call PostCheckChanged
			PostCheckChanged();
			// invalid rendering
			Invalidate();
		}//eof HandleStateChange()

		/*! Method SetActiveSymbolRef() */
		private void SetActiveSymbolRef()
		{
			// This goes through the SymbolRef setter, which ignores the value passed in and hands
			// the current checked or unchecked reference to the base class.
			SymbolRef = _isChecked ? _checkedSymbolRef : _uncheckedSymbolRef;
		}

		/*! Method OnCheckChanged() */
		private void OnCheckChanged()
		{
			//! if not null, CheckedChanged(this,EventArgs.Empty)
			if( CheckedChanged != null )
				CheckedChanged(this, EventArgs.Empty);
		}//eof OnCheckChanged()

		/*! Method PostCheckChanged */
		protected virtual void PostCheckChanged()
		{
			/* default empty */
		}

		#endregion

		#region "Drawing"

		/*! Property ForceSquareImage */
		protected override bool ForceSquareImage
		{
			get
			{
				// With a frame, or when either state has no symbol of its own, the image is kept
				// square so the theme's mark fits it.
				if (_showFrame)
					return true;
				else
					return (_checkedSymbolRef == null || _uncheckedSymbolRef == null);
			}
		}

		// Force symbol to be displayed
		protected override bool ForceSymbolVisible
		{
			get { return true; }
		}

		/*! Property MaxSymbolSize */
		protected override Size MaxSymbolSize
		{
			get
			{
				return new Size(_checkSize, _checkSize);
			}
		}

		/*! Property SymbolPadding */
		protected override Padding SymbolPadding
		{
			get
			{
				// Without a frame the base padding is used. With one, the padding equals the theme
				// frame's thickness for the current type.
				if (!_showFrame)
					return base.SymbolPadding;

                return new Padding(_propHelper.GetPartSize(_checkboxType == CheckboxType.CheckBox ? (int)ThemeStateControlClass.Part.CheckFrame : (int)ThemeStateControlClass.Part.RadioFrame, ThemePart.ThemePartDimension.Thickness));
			}
		}

		/*! Method DoDrawImage(AtomDC dc) */
		protected override void DoDrawImage(AtomDC dc)
		{
			// on / off state for check state
			ControlState state = _state;

			if (_isChecked)
			{
                    // The theme has separate checked variants, so the checked flag is combined
                    // with the hover or pressed state. Disabled overrides both and keeps only the
                    // checked flag.
                    if (state == ControlState.Normal)
                        state = ControlState.Checked;
				    else if (state == ControlState.Hover)
                        state = ControlState.Hover|ControlState.Checked;
				    else if (state == ControlState.Pressed)
                        state = ControlState.Pressed|ControlState.Checked;

				if (Disabled)
					state = ControlState.Disabled|ControlState.Checked;
			}else if (Disabled)
				state = ControlState.Disabled;

			// draw frame (checkbox/radio-button)
			if( _showFrame )
                _propHelper.DrawPart(dc, _checkboxType == CheckboxType.CheckBox ? (int)ThemeStateControlClass.Part.CheckFrame : (int)ThemeStateControlClass.Part.RadioFrame, SymFrameRect, state);

			// draw check mark or radio button dot
            if (SymbolRef == null)
                _propHelper.DrawPart(dc, _checkboxType == CheckboxType.CheckBox ? (int)ThemeStateControlClass.Part.CheckCheck : (int)ThemeStateControlClass.Part.RadioRadio, SymImageRect, state);
			else
                base.DoDrawImage(dc);
		}

		/*! Method OnDraw(AtomDC dc) */
		protected override void OnDraw(AtomDC dc)
		{
			// Radio buttons loaded or copied before they had a parent could not uncheck their
			// peers then. They are marked, and the peers are cleared here on the first draw, once
			// Parent is set.
			if (_checkStateOnDraw && _checkboxType == CheckboxType.RadioButton)
			{
				if (_isChecked)
					UncheckOthers();
				_checkStateOnDraw = false;
			}


			// A checked control draws its background as pressed unless it is hovered, so the
			// checked state shows even when the mouse is away.
			ControlState state = (_isChecked && _state != ControlState.Hover) ? ControlState.Pressed : _state;
            _propHelper.DrawPart(dc, (int)ThemeStateControlClass.Part.Background, LocalRect, Disabled ? ControlState.Disabled : state);

			// next draw inherited components
			base.OnDraw(dc);
		}

		#endregion

		//! Method IncrementReferences( MpsContext context ) 
		public override void IncrementReferences(MpsContext context)
		{
			// call base implemention for the internal symbol
			base.IncrementReferences(context);

			// increment reference for checked / unchecked symbol
			if (_isChecked && _uncheckedSymbolRef != null)
			{
				context.MediaManager.AddReference(_uncheckedSymbolRef.Identifier, GetRefPath());
			}
			else
				if (!_isChecked && _checkedSymbolRef != null)
			{
				context.MediaManager.AddReference(_checkedSymbolRef.Identifier, GetRefPath());
			}
		}
		#region "Private Members"

		/*! Field _state control state variable <state> */
		private ControlState _state = ControlState.Normal;
		/*! Field _checkboxType check box or radio button; */
		private CheckboxType _checkboxType = CheckboxType.CheckBox;
		/*! Field _isChecked _checked = true equals checked state */
		private bool _isChecked = false;
		/*! Field _initialCheckState _initialCheckState = true toggle button starts out pressed (down) */
		private bool _initialCheckState = false;
		/*! Field _checkedSymbolRef symbol for when the button is pressed in (up) */
		private SymbolReference _checkedSymbolRef = null;
		/*! Field _uncheckedSymbolRef symbol for when the button is pressed out (not in) */
		private SymbolReference _uncheckedSymbolRef = null;
		/*! Field _checkSize check box size in pixels; */
		private int _checkSize;
		/*! Field _checkStateOnDraw Since IsChecked will not update properly when parent has not yet been set... */
		private bool _checkStateOnDraw = false;
		/*! Field _showFrame */
		private bool _showFrame = false;
		/*! Field _mouseDown status of mouse */
		private bool _mouseDown = false;

		private const string _xmlVersion = "2.0";
		/*! Xml Node CheckedSymbol is node name for checked states attribute. */
		private const string XmlNode_CheckedSymbol = "checkedSymbol";
		/*! Xml Node UncheckedSymbol is node name for unchecked states attribute. */
		private const string XmlNode_UncheckedSymbol = "uncheckedSymbol";
		/*! Xml Node CheckedSymbolRef is for checked symbol reference. */
		private const string XmlNode_CheckedSymbolRef = "checkedSymbolRef";
		/*! Xml Node UncheckedSymbolRef is for unchecked Symbol reference. */
		private const string XmlNode_UncheckedSymbolRef = "uncheckedSymbolRef";
		/*! Xml Node InitialCheckState is for initial checked state. */
		private const string XmlNode_InitialCheckState = "initialCheckState";
		/*! Xml Node ShowFrame is for drawing frame node. */
		private const string XmlNode_ShowFrame = "showFrame";
		/*! Xml Node CheckType is for checked type. */
		private const string XmlNode_CheckType = "checkType";
		/*! Xml Node CheckSize is for checked size; */
		private const string XmlNode_CheckSize = "checkSize";

		private const string _friendlyCheck = "Check Box";
		private const string _friendlyRadio = "Radio Button";

		/*! Xml Node Checkbox is node name for <Checkbox> object. */
		public const string XmlNode_Checkbox = "Checkbox";
		/*! Xml Node RadioButton */
		public const string XmlNode_RadioButton = "RadioButton";

		#endregion
	}
}
