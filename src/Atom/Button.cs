/*
 * Implements a clickable page atom that, for every type except Group, keeps one SmartSym child
 * holding its symbol and caption, and forwards most text, font, color, layout and symbol
 * properties to it. GetSmartSym re-binds _smartSym after loading, copying, layout updates and type
 * changes: it prunes extra children and creates a SmartSym when none exists. The _inGetSmartSym
 * flag stops that re-binding while the base class loads children. Mouse handlers drive a normal,
 * hot and pressed state, and a release inside the button runs OnClicked. Insert methods push the
 * button's text and symbol into the message window, and drag-and-drop turns dropped media into
 * content or script actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Themes;
using Res = PelteMex.AtlasCore.Atom.Res;
using LW = PelteMex.LWData;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	/// <summary>
	/// The button type sets the child rules. Standard and Symbolate buttons keep a single SmartSym.
	/// Group buttons hold free-form children and have no _smartSym. The three predictor types keep
	/// a SmartSym but accept no added children and refuse drops.
	/// </summary>
	public class Button : AtomOpen
	{
		/// <summary>
		/// Element name written by Save. Load finds the base class's own element through
		/// base.XmlNode_ObjectProp instead.
		/// </summary>
		public static String XmlNode_Object = "button";
		/// <summary>
		/// Padding put on every side of the SmartSym for Symbolate buttons. Every other type gets a
		/// padding of 0.
		/// </summary>
		private const int SYMBOLATE_PADDING = 10;

		#region Button events
		public delegate void OnButtonSelectHandler(object sender, MouseEventArgs args);
		/// <summary>
		/// Raised by OnClicked after the usage count is incremented and before predictor insertion
		/// and the Selected script run.
		/// </summary>
		public event OnButtonSelectHandler OnButtonSelect;
		#endregion
		#region Data members
		private bool _disposed = false;
		
		private object _Tag = null;

		/// <summary>
		/// Visual state used by OnDraw to pick the background image or theme drawing. It changes
		/// only through SetState, which redraws only when the value actually differs.
		/// </summary>
		protected ControlState _state = ControlState.Normal;
		/// <summary>
		/// True from OnMouseDown until OnMouseUp, so move and up events from a press that started
		/// outside this button are ignored.
		/// </summary>
		protected bool _mouseDown = false;
		protected ButtonType _buttonType;
		/// <summary>
		/// Content child for non-group types. GetSmartSym sets it to null for Group buttons, which
		/// is why nearly every forwarding member tests it first.
		/// </summary>
		protected SmartSym _smartSym = null;
		List<String> _predictionTags = null;
		
		/// <summary>
		/// Inside a system dialog, drops are refused unless this is true and the data carries an
		/// image.
		/// </summary>
		protected bool AcceptDragImageInSysMenu = false;
		/// <summary>
		/// Passed to DrawUsageCount: true centres the usage badge, false puts it in the
		/// bottom-right corner of the client area.
		/// </summary>
		protected bool _centerUsageCount;
		#endregion	// Data members

		#region Properties
		public override string FriendlyObjectName
		{
			get
			{
				return "Button";
			}
		}

		public override string XmlNode_ObjectProp
		{
			get { return Button.XmlNode_Object; }
		}

		public override ScriptEventType SupportedEventTypes
		{
			get
			{
				return base.SupportedEventTypes | ScriptEventType.Selected;
			}
		}

		public override ScriptEventType DefaultEventType
		{
			get
			{
				return ScriptEventType.Selected;
			}
		}

		public override Rectangle ClientRect
		{
			get 
			{
				// Takes the theme client area of the local rect and shrinks it by _clientMargin on
				// every side. For example, a 100x60 area with a margin of 4 becomes 92x52, offset
				// by 4,4.
				Rectangle r = _propHelper.GetRect(ThemeRect.Client, this._clipContent, LocalRect);
				r.Inflate(-_clientMargin, -_clientMargin);
				return r;
			}
		}
		public override int PropertyLineLeading
		{
			get
			{
				// With no SmartSym, as on a group button, the getter reports 0 and the setter
				// discards the value.
				return _smartSym == null ? 0 : _smartSym.PropertyLineLeading;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.PropertyLineLeading = value;
			}
		}
		public PelteMex.Interfaces.SymbolateProperties SymbolateProps
		{
			get
			{
				return _smartSym == null ? null : _smartSym.GetSymbolateProperties();
			}
			set
			{
				if (_smartSym != null)
					_smartSym.SetSymbolateProperties(value);
			}
		}

		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			// The button's own SmartSym is tried first. If it yields null or empty text, the first
			// child in child order that is a SmartSym or Label supplies the result, even if that
			// text is empty too. A final null becomes "".
			String s = null;

			if (_smartSym != null)
				s = _smartSym.GetText(type, includeFormatting, includeCode, includeSpeech);

			if (String.IsNullOrEmpty(s) && HasChildren)
			{
				foreach (Atom atom in _children)
				{
					SmartSym smart = atom as SmartSym;
					if (smart != null)
						return smart.GetText(type, includeFormatting, includeCode, includeSpeech);
					Label label = atom as Label;
					if (label != null)
						return label.GetText(type, includeFormatting, includeCode, includeSpeech);
				}
			}

			return s == null ? "" : s;
		}

		public override void SetText(String text, bool isUserText, SymbolateType symbolateType)
		{
			// Writes to the own SmartSym when there is one. Otherwise it writes only to the first
			// SmartSym or Label child and stops there. With no matching child nothing changes.
			if (_smartSym != null)
			{
				_smartSym.SetText(text, isUserText, symbolateType);
				Invalidate();
			}
			else if (HasChildren)
			{
				foreach (Atom atom in _children)
				{
					SmartSym smart = atom as SmartSym;
					if (smart != null)
					{
						smart.SetText(text, isUserText, symbolateType);
						Invalidate();
						break;
					}
					Label label = atom as Label;
					if (label != null)
					{
						label.SetText(text, isUserText, symbolateType);
						Invalidate();
						break;
					}
				}
			}
			return;
		}
		public override string PropertySpeakText
		{
			get
			{
				// Spoken text joins every Label descendant in reading order, not only the
				// SmartSym's text.
				return GetAllText(GetTextType.Speaking, false, false, true);
			}
		}

		public override String PropertySymbol
		{
			get
			{
				if (_smartSym != null)
					return _smartSym.PropertySymbol;
				// Without an own SmartSym, the symbol comes from the first SmartSym child. A
				// button with no children has none.
				if (!HasChildren)
					return null;
				foreach (Atom atom in _children)
					if (atom is SmartSym)
						return (atom as SmartSym).PropertySymbol;
				return null;
			}
			set
			{
				// The first SmartSym child takes the value. Only without one does the setter fall
				// back to SymbolRef, which itself forwards only to _smartSym.
				if (HasChildren)
				{
					foreach (Atom atom in _children)
						if (atom is SmartSym)
						{
							(atom as SmartSym).PropertySymbol = value;
							Invalidate();
							return;
						}
				}
				SymbolRef = value == null ? null : new PelteMex.LWData.SymbolReference(value);
				Invalidate();
				return;
			}
		}

		public override FontDescr PropertyFont
		{
			get
			{
				if (_smartSym != null)
					return _smartSym.PropertyFont;
				// Without a SmartSym the font comes from the base text formatting style, and the
				// setter is ignored.
				TextFormatting formatting = GetTextFormattingStyle();
				return formatting.FontDescr;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.PropertyFont = value;
			}
		}
		public override Color PropertyTextColor
		{
			get
			{
				// Without a SmartSym these report black text on a transparent background, and
				// their setters are ignored.
				return _smartSym != null ? _smartSym.PropertyTextColor : Color.Black; 
			}
			set
			{
				if (_smartSym != null)
					_smartSym.PropertyTextColor = value; 
			}
		}
		public override Color PropertyTextBackgroundColor
		{
			get
			{
				return _smartSym != null ? _smartSym.PropertyTextBackgroundColor : Color.Transparent;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.PropertyTextBackgroundColor = value;
			}
		}

		public override HorizontalJust PropertyHorzJust
		{
			get
			{
				return this.HorzJust;
			}
			set
			{
				HorzJust = value;
			}
		}
		public override VerticalJust PropertyVertJust
		{
			get
			{
				return this.VertJust;
			}
			set
			{
				VertJust = value;
			}
		}

		public override string AudioCue
		{
			get
			{
				// A predictor's cue is its current plain caption, so it follows whatever the
				// SmartSym shows. The setter still stores the base value, which non-predictors
				// report.
				if (IsPredictor)
					return GetText(GetTextType.Plain, false, false, false);

				return base.AudioCue;
			}
			set
			{
				base.AudioCue = value;
			}
		}
		
		public ButtonType ButtonType
		{
			get { return _buttonType; }
			set 
			{
				// A predictor switching to Standard, Symbolate or Group has its SmartSym content
				// cleared. A non-predictor becoming Symbolate loses its symbol reference and keeps
				// only its text.
				if (IsPredictor && _smartSym != null)
				{
					switch (value)
					{
						case ButtonType.Standard:
						case ButtonType.Symbolate:
						case ButtonType.Group:
							_smartSym.SetContent(null, null);
							break;
						default:
							break;
					}
				}
				else if (value == ButtonType.Symbolate && _smartSym != null)
				{
					_smartSym.SymbolRef = null;
				}
				// The previous type is kept so that a Symbolate-to-Standard change can desymbolate
				// the caption further down.
				ButtonType oldButtonType = _buttonType;

				_buttonType = value;
				// Group buttons stop highlighting text and drop an empty SmartSym (no text and no
				// image), then lay out their children free-form. Every other type fills the client
				// area with its SmartSym.
				if (this._buttonType == ButtonType.Group)
				{
					if (_smartSym != null)
					{
						_smartSym.ShowSelectedText = false;
						if (_smartSym.Text.Length <= 0 && _smartSym.Image == null)
							RemoveChild(_smartSym);
					}
					this.LayoutType = AtomLayoutType.FreeForm;
				}
				else
				{
					this.LayoutType = AtomLayoutType.Fill;
				}

				// Re-binds _smartSym for the new type. For Group it ends as null. For other types
				// an existing or new SmartSym is bound, which the Symbolate calls below rely on.
				GetSmartSym();

				if (value == ButtonType.Symbolate)
				{
					// Symbolate buttons prepare the SmartSym's label for symbolating and
					// left-justify it.
					_smartSym.InitLabelForSymbolate(this);
					_smartSym.HorzJust = HorizontalJust.Left;
				}
				else
				{
					if (value == ButtonType.Standard && oldButtonType == ButtonType.Symbolate)
						_smartSym.Desymbolate();
				}


                if (this._buttonType == ButtonType.Symbolate)
                {
                    // Padding follows the final type. The null test covers Group buttons, which
                    // have no SmartSym.
                    _smartSym.SetPadding(new Padding(Button.SYMBOLATE_PADDING));
                }
                else
                {
                    if( _smartSym != null )
                    {
                        _smartSym.SetPadding(new Padding(0));
                    }
                }
			}
		}

		public ButtonTypeForPicker ButtonTypeForPicker
		{
			get
			{
				// The picker shows fewer choices: phrase and character predictors are reported as
				// WordPredictor. Setting WordPredictor through the picker therefore turns them
				// into word predictors. Unknown picker values fall back to Standard.
				switch (ButtonType)
				{
					case ButtonType.Standard:
						return ButtonTypeForPicker.Standard;
					case ButtonType.Symbolate:
						return ButtonTypeForPicker.Symbolate;
					case ButtonType.Group:
						return ButtonTypeForPicker.Group;
					default:
						return ButtonTypeForPicker.WordPredictor;
				}
			}
			set
			{
				switch (value)
				{
					case ButtonTypeForPicker.Standard:
						ButtonType = ButtonType.Standard;
						break;
					case ButtonTypeForPicker.Symbolate:
						ButtonType = ButtonType.Symbolate;
						break;
					case ButtonTypeForPicker.Group:
						ButtonType = ButtonType.Group;
						break;
					case ButtonTypeForPicker.WordPredictor:
						ButtonType = ButtonType.WordPredictor;
						break;
					default:
						ButtonType = ButtonType.Standard;
						break;
				}
			}
		}

		public bool IsPredictor
		{
			get
			{
				// These three types share behaviour: CanAddChild refuses children, no AudioCue row
				// is offered, clicks run DoPredictorInsertion, and drags are refused.
				return 	_buttonType == ButtonType.WordPredictor ||
						_buttonType == ButtonType.PhrasePredictor ||
						_buttonType == ButtonType.CharPredictor;
			}
		}

		public virtual string Text
		{
			get 
			{
				// Returns "" without a SmartSym, and the setter is ignored then.
				if (_smartSym != null)
					return _smartSym.Text;
				else
					return "";
			}
			set
			{
				if (_smartSym != null)
					_smartSym.Text = value;
			}
		}

		public virtual String SpeakingText
		{
			get
			{
				if (_smartSym != null)
					return _smartSym.SpeakingText;
				else
					return "";
			}
		}

		public String MarkedUpText
		{
			get
			{
				// Without a SmartSym, returns markup for default paragraph formatting (spacing 1,
				// left, indent 0) followed by the base text style. The editor thus gets empty text
				// that carries the button's style.
				if (_smartSym != null)
					return _smartSym.MarkedUpText;

				TextFormatting formatting = GetTextFormattingStyle();
				ParaFormatting paraFormatting = new ParaFormatting(1f, 1f, HorizontalJust.Left, 0);
				return paraFormatting.GetMarkup() + formatting.GetMarkup(null);
			}
			set
			{
				if (_smartSym != null)
					_smartSym.MarkedUpText = value;
			}
		}
		public String RichTextEditorMarkedUpText
		{
			get
			{
				return this.MarkedUpText;
			}
			set
			{
				// After new markup is applied, SetThemePropTextProps brings the theme text
				// properties in line with it.
				this.MarkedUpText = value;
				SetThemePropTextProps();
			}
		}

		public override Font Font
		{
			get
			{
				// The SmartSym's font is preferred. Otherwise the font comes from the formatting
				// style. The setter writes both the base atom and the SmartSym.
				return _smartSym != null ? _smartSym.Font : GetTextFormattingStyle().FontDescr.GetFont();
			}
			set
			{
				base.Font = value;
				if (_smartSym != null)
					_smartSym.Font = value;
			}
		}
		public override Color TextColor
		{
			get
			{
				return _smartSym != null ? _smartSym.TextColor : GetTextFormattingStyle().TheColor;
			}
			set
			{
				base.TextColor = value;
				if (_smartSym != null)
					_smartSym.TextColor = value;
			}
		}
		public override Color TextBackgroundColor
		{
			get
			{
				return _smartSym != null ? _smartSym.TextBackgroundColor : GetTextFormattingStyle().BackgroundColor;
			}
			set
			{
				base.TextBackgroundColor = value;
				if (_smartSym != null)
					_smartSym.TextBackgroundColor = value;
			}
		}

		/// <summary>
		/// Remembers the justification when there is no SmartSym and reports it then. The setter
		/// always refreshes the cache as well as forwarding.
		/// </summary>
		HorizontalJust _cachedHorzJust = HorizontalJust.Left;
		public HorizontalJust HorzJust
		{
			get
			{
				return _smartSym != null ? _smartSym.HorzJust : _cachedHorzJust;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.HorzJust = value;
				_cachedHorzJust = value;
			}
		}

		VerticalJust _cachedVertJust = VerticalJust.Center;
		public VerticalJust VertJust
		{
			get
			{
				return _smartSym != null ? _smartSym.VertJust : _cachedVertJust;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.VertJust = value;
				_cachedVertJust = value;
			}
		}
		internal void ResizeDuringSymbolate(float newHgt)
		{
			// Adds the height taken by borders and margins (bounding height minus client height)
			// to the needed content height, then rounds. For example, a bounding box of 80, a
			// client height of 60 and content of 45.3 give 65.3, which resizes to 65.
			newHgt += BoundingBox.Height - ClientRect.Height;
			Resize(_boundingBox.Width, (int)(newHgt+.5f));
		}

		/// <summary>
		/// Gets or sets whether or not the text of the button should be highlighted to indicate the current
		/// most likely selection in screen scanning.  This value is false by default and is only true if scanning through
		/// word by word and is in cursor mode.  Will never return true for an image or group button.
		/// </summary>
		public bool ShowSelectedText
		{
			get
			{
				// Only Standard and Symbolate buttons forward this. For other types it reads false
				// and writes nothing.
				if (_smartSym != null && ((_buttonType == ButtonType.Standard) || (_buttonType == ButtonType.Symbolate)))
					return _smartSym.ShowSelectedText;
				return false;
			}
			set
			{
				if (_smartSym != null && ((_buttonType == ButtonType.Standard) || (_buttonType == ButtonType.Symbolate)))
					_smartSym.ShowSelectedText = value;
			}
		}

		public PelteMex.LWData.SymbolReference SymbolRef
		{
			get
			{
				if (_smartSym != null)
					return _smartSym.SymbolRef;

				// A group button has no _smartSym, so its symbol is the first child SmartSym that
				// has a non-null SymbolRef. GetImageSize and the insert methods use this.
				if (_buttonType == ButtonType.Group)
					return SymbolRefFromGroupButton();

				return null;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.SymbolRef = value;
			}
		}
		public SmartSym SmartSymbol
		{
			get { return _smartSym; }
		}
		private PelteMex.LWData.SymbolReference SymbolRefFromGroupButton()
		{
			// Guard for callers that bypass the type check in the SymbolRef getter. It also covers
			// groups with no SmartSym children, which return null.
			if (_buttonType != ButtonType.Group)
				return null;

			for (int i = 0; i < _children.Count; i++)
			{
				SmartSym child = _children[i] as SmartSym;
				if (child != null && child.SymbolRef != null)
					return child.SymbolRef;
			}

			return null;
		}

		public System.Drawing.Image Image
		{
			get
			{
				return _smartSym == null ? null : _smartSym.Image;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.Image = value; 
			}
		}

		/// <summary>
		/// GetSmartSym uses this as the layout when it creates a new SmartSym and refreshes it from
		/// the bound SmartSym afterwards, so the last layout survives a rebuild.
		/// </summary>
		SmartSymLayout _cachedSymbolLayout = SmartSymLayout.BottomCenter;
		public override SmartSymLayout SymbolLayout
		{ 
			get
			{
				return _smartSym != null ? _smartSym.SymbolLayout : _cachedSymbolLayout;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.SymbolLayout = value;
				_cachedSymbolLayout = value;
			}
		}
		public override bool MaintainAspect
		{
			get
			{
				// Reports true when there is no SmartSym.
				return (_smartSym == null) || _smartSym.MaintainAspect;
			}
			set
			{
				if (_smartSym != null)
					_smartSym.MaintainAspect = value;
			}
		}
		/// <summary>
		/// When true, clicks are not counted and the usage badge is not drawn.
		/// </summary>
		public bool SuppressUsage
		{
			get;
			set;
		}
		public object Tag
		{
			// used to get and set some tag data - used by Insert Dialog
			get { return _Tag; }
			set { _Tag = value; }
		}
		public List<String> PredictionTags
		{
			get { return _predictionTags; }
			set { _predictionTags = value; }
		}

		public override ThemeEnumRef<ShapeType> Shape
		{
			get
			{
				return base.Shape;
			}
			set
			{
				base.Shape = value;
				// The SmartSym's live image is reset after the outline changes.
				if (_smartSym != null)
					_smartSym.ResetLiveImage(false);
			}
		}
		#endregion // Properties

		public override Size GetImageSize()
		{
			// Uses the symbol's native size when there is one, e.g. a 128x96 symbol reports 128x96
			// whatever the button's size. Otherwise the base result is used.
			LW.SymbolReference symRef = SymbolRef;
			if (symRef == null)
				return base.GetImageSize();
			return new Size(symRef.NativeWidth, symRef.NativeHeight);
		}

		#region Capability Properties
		public override bool Selectable
		{
			get { return HasCapability(Capability.Selectable); }
			set {
				// Toggles the Selectable capability flag. NotifyScanChange runs on every set, even
				// when the flag was already in that state.
				if (value)
					AddCapabilities(Capability.Selectable);
				else
					RemoveCapabilities(Capability.Selectable);
				NotifyScanChange();
			}
		}
		#endregion

		#region AtomOpen Overrides
		public override IEnumerator GetPropertyEnumerator()
		{
			// Power users edit the full ButtonType enum, others the shorter picker. Rows are
			// yielded in display order and depend on the current type and user level.
			if (LW.LWDataManager.IsPowerUser)
				yield return new PropertyPaneProperty("ButtonType", Res.Type);
			else
				yield return new PropertyPaneProperty("ButtonTypeForPicker", Res.Type);

			if (_buttonType == ButtonType.Standard)
			{
				// SymbolRef is offered three times under different labels (symbol, image, sound
				// caption) as separate rows of one property.
				yield return new PropertyPaneProperty("SymbolRef", Res.Symbol);
				yield return new PropertyPaneProperty("MaintainAspect");
				yield return new PropertyPaneProperty("Text", Res.CaptionText);
				yield return new PropertyPaneProperty("RichTextEditorMarkedUpText", Res.CaptionRichText);
				yield return new PropertyPaneProperty("SymbolRef", Res.Image);
				yield return new PropertyPaneProperty("SymbolRef", Res.SoundCaption);
				if (LW.LWDataManager.IsPowerUser)
					yield return new PropertyPaneProperty("Message");
			}

			if (_buttonType == ButtonType.Symbolate)
				yield return new PropertyPaneProperty("SymbolateProps", Res.Symbolate);

			if (_buttonType == ButtonType.Group)
			{
				foreach (PropertyPaneProperty prop in GetGroupProps())
					yield return prop;
				if (LW.LWDataManager.IsPowerUser)
					yield return new PropertyPaneProperty("GroupScanType");
			}
			else
			{
				// Symbolate buttons get no layout or justification rows. The type setter sets
				// their justification to left itself.
				if (_buttonType != ButtonType.Symbolate)
				{
					yield return new PropertyPaneProperty("SymbolLayout", Res.SymbolLayout);
					yield return new PropertyPaneProperty("HorzJust", Res.HAlign);
					yield return new PropertyPaneProperty("VertJust", Res.VAlign);
				}
				yield return new PropertyPaneProperty("Font", Res.Font);
				yield return new PropertyPaneProperty("TextColor", Res.TextColor);
				yield return new PropertyPaneProperty("TextBackgroundColor", Res.TextBackground);
			}
			yield return new PropertyPaneProperty("SubClassId", Res.Appearance);
			// FreeformButton subclasses get no Shape row and, further down, no ClipContent row.
			if (!(this is FreeformButton))
				yield return new PropertyPaneProperty("Shape", Res.Shape);
			yield return new PropertyPaneProperty("BkgImage", Res.BkgImageNormal);
			if (LW.LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty("BkgImagePressed");
				yield return new PropertyPaneProperty("BkgImageHot");
				yield return new PropertyPaneProperty("BkgImageWrap");
			}
			yield return new PropertyPaneProperty("BgColor", Res.Bg);
			yield return new PropertyPaneProperty("BgGradient", Res.BgGradient);
			yield return new PropertyPaneProperty("BgGradientColor", Res.BgGradientColor);
			yield return new PropertyPaneProperty("BorderColor", Res.Border);
			yield return new PropertyPaneProperty("BorderWidth", Res.BorderWidth);
			yield return new PropertyPaneProperty("BorderStyle", Res.BorderLine);
			yield return new PropertyPaneProperty("Hidden", Res.Show);
			yield return new PropertyPaneProperty("Disabled", Res.Active);
			yield return new PropertyPaneProperty("Selectable", Res.Selectable);
			yield return new PropertyPaneProperty(XmlNode_Locked, Res.Locked);
			if (LW.LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty(XmlNode_Scannable);
				yield return new PropertyPaneProperty("RowColAudioCue");
			}
			yield return new PropertyPaneProperty("Name", Res.Name);
			yield return new PropertyPaneProperty("Events", Res.Events);
			// Predictors get no AudioCue row, because their cue is their caption.
			if (!IsPredictor)
				yield return new PropertyPaneProperty("AudioCue");
			yield return new PropertyPaneProperty("DragType", Res.DragType);

			if (!(this is FreeformButton))
				yield return new PropertyPaneProperty("ClipContent");
			yield return new PropertyPaneProperty("HorizontalAlignment", Res.HorzAlign);
			yield return new PropertyPaneProperty("VerticalAlignment", Res.VertAlign);
			if (LW.LWDataManager.IsPowerUser)
				yield return new PropertyPaneProperty(XmlNode_DataBinding);
			yield return new PropertyPaneProperty(XmlNode_ClientMargin, Res.ContentMargin);
			if (LW.LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty("PropertyLineLeading", Res.RowSpacing);
				yield return new PropertyPaneProperty("HostOverrideSwipeStyle");
				yield return new PropertyPaneProperty("HostOverrideScrollVisibility");
				yield return new PropertyPaneProperty("HostOverrideScrollSize");
				yield return new PropertyPaneProperty("Scrollable");
				yield return new PropertyPaneProperty("SwipeStyle");
				yield return new PropertyPaneProperty("ScrollVisibility");
			}
		}

		public override PelteMex.Themes.Theme.Class ClassType
		{
			get
			{
				return Theme.Class.Button;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// The default button is a 50x50 box at the origin.
		/// </summary>
		public Button(MainWindow mainWindow)
			: this(mainWindow, new Rectangle(0, 0, 50, 50))
		{
		}

		private readonly String _currentVersion = "1.0";
		public Button(MainWindow mainWindow, Rectangle rect)
			: base(mainWindow)
		{
			// No SmartSym is created here. Content constructors create one, and otherwise
			// GetSmartSym does on the next type change, load, copy or layout update.
			Capabilities = Capability.Selectable | Capability.Editable | Capability.Modifiable | 
							Capability.AcceptChildren | Capability.Movable | Capability.Saveable | 
							Capability.EditInPlace | Capability.Swappable | Capability.Sizable;

			this._layoutType = AtomLayoutType.Fill;
			_boundingBox = rect;
			SuppressUsage = false;
		}

		public Button(MainWindow mainWindow, Rectangle rect, ShapeType shapeType, Color bgColor, Color borderColor, int borderWidth)
			: this(mainWindow, rect)
		{
			QuickStyle(shapeType, bgColor, borderColor, borderWidth, ThemeGradient.None, Color.Transparent);
		}

		public Button(MainWindow mainWindow, Rectangle rect, Bitmap bitmap, String text, SmartSymLayout layout, TextFormatting formatting)
			: this(mainWindow, rect)
		{
			_cachedSymbolLayout = layout;
			// ClientRect depends on _boundingBox, which the chained constructor has already set,
			// so the SmartSym starts sized to the client area. The cached layout is set first so
			// later rebuilds keep it.
			_smartSym = new SmartSym(_mainWindow, ClientRect, bitmap, text, layout, formatting);
			AddChild(_smartSym);
		}
		
		public Button(MainWindow mainWindow, Rectangle rect, PelteMex.LWData.SymbolReference symbolRef, String text, SmartSymLayout layout, TextFormatting formatting)
			: this(mainWindow, rect)
		{
			_cachedSymbolLayout = layout;
			_smartSym = new SmartSym(_mainWindow, ClientRect, symbolRef, text, layout, formatting);
			AddChild(_smartSym);
		}

		public Button(MainWindow mainWindow, Rectangle rect, Bitmap bitmap, Label label, SmartSymLayout layout)
			: this(mainWindow, rect)
		{
			_cachedSymbolLayout = layout;
			_smartSym = new SmartSym(_mainWindow, ClientRect, bitmap, label, layout);
			AddChild(_smartSym);
		}

		public Button(MainWindow mainWindow, Rectangle rect, PelteMex.LWData.SymbolReference symbolRef, Label label, SmartSymLayout layout)
			: this(mainWindow, rect)
		{
			_cachedSymbolLayout = layout;
			_smartSym = new SmartSym(_mainWindow, ClientRect, symbolRef, label, layout);
			AddChild(_smartSym);
		}

		public Button(MainWindow mainWindow, XPathNavigator node, bool bDisplay) 
			: this(mainWindow)
		{
			// Loads after default construction, so the 50x50 box and the default capabilities stay
			// unless the loaded data changes them.
			Load(node, bDisplay);
		}

		public Button(MainWindow mainWindow, XPathNavigator node, bool bDisplay, ButtonType overrideType, List<String> predictionTags)
			: this(mainWindow)
		{
			Load(node, bDisplay, overrideType, predictionTags);
		}

		#endregion

		#region Serialization
		public override String ChunkText
		{
			get { return GetAllText(GetTextType.Plain, false, false, false); }
		}

		String GetAllText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			// Collects every Label descendant, in any tree order, for sorting below.
			List<Atom> texts = new List<Atom>();
			ChildrenFind(null, typeof(Label), true, texts); // must use true to make sure NULL is passed to selectorcallback

			if (texts == null || texts.Count == 0)
				return "";

			// Orders by screen top, then by left for equal tops. For example, labels at (top 10,
			// left 50), (10, 5) and (40, 0) are read as (10,5), (10,50), (40,0).
			texts.Sort(delegate(Atom a, Atom b) {
				if (a.ScreenRect.Top < b.ScreenRect.Top)
					return -1;
				if (a.ScreenRect.Top > b.ScreenRect.Top)
					return 1;
				return a.ScreenRect.Left - b.ScreenRect.Left;
			});

			String text = "";
			foreach (Atom atom in texts)
			{
				Label label = atom as Label;
				if (label != null)
					text += label.GetText(type, includeFormatting, includeCode, includeSpeech);
			}
			return text;
		}

		public override TextFormatting GetTextFormattingStyle()
		{
			if (_smartSym != null)
				return _smartSym.GetTextFormattingStyle();

			return base.GetTextFormattingStyle();
		}

		public void SetContent(LW.SymbolReference symbolRef, String text)
		{
			if (_smartSym != null)
				_smartSym.SetContent(symbolRef, text);
		}

		public override bool IsBlankButton()
		{
			// A group is blank when it has no children. Standard and Symbolate buttons are blank
			// without a SmartSym, or with a SmartSym that has empty text and no image. Predictors
			// never count as blank.
			if (_buttonType == ButtonType.Group)
			{
				return _children.Count <= 0;
			}
			else if ((_buttonType == ButtonType.Standard) || (_buttonType == ButtonType.Symbolate))
			{
				if (_smartSym == null)
					return true;
					
				if (_smartSym.Text.Length > 0)
					return false;
					
				if (_smartSym.Image != null)
					return false;

				return true;
			}
			
			return false;
		}

		public override void RecurAddingDesignModeAtoms(ref List<Atom> atoms)
		{
			// In design mode a group exposes its children as separate atoms. Every other type is
			// one atom.
			if (_buttonType == ButtonType.Group)
				base.RecurAddingDesignModeAtoms(ref atoms);
			else
				atoms.Add(this);
		}

		public bool DoAutoSymbol()
		{
			// Only Standard buttons are eligible for automatic symbols.
			return (_buttonType == ButtonType.Standard);
		}

		public void QuickStyle(ShapeType shapeType, Color bgColor, Color borderColor, int borderWidth, ThemeGradient gradient,Color gradientColor)
		{
			_propHelper.QuickStyle(shapeType, bgColor, borderColor, borderWidth, gradient, gradientColor);
		}

		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			return Load(node, bDisplay, ButtonType.Standard, null);
		}
		private bool Load(XPathNavigator node, bool bDisplay, ButtonType overrideType, List<String> predictionTags)
		{
			// The caller's type and tags apply first, and values in the file override them. Save
			// writes these values before the base element, so they are read before base.Load runs.
			_buttonType = overrideType;
			_predictionTags = predictionTags;

			bool isOldLayout = false;
			ButtonLayout oldLayout = ButtonLayout.BottomCenter;
			bool oldAutoLayout = false;

			XPathNodeIterator children = node.SelectChildren(XPathNodeType.Element);
			while (children.MoveNext())
			{
				XPathNavigator child = children.Current;
				String childname = child.Name;
				if (String.Equals(childname, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					// The flag makes GetSmartSym return at once while the base class loads
					// children and layout, so binding waits until every element has been read.
					_inGetSmartSym = true;
					base.Load(child, bDisplay);
					_inGetSmartSym = false;
				}
				else
				{
					String value = child.GetAttribute(XmlAttr_Value, String.Empty);
					if (String.Equals(childname, "Layout", StringComparison.OrdinalIgnoreCase))
					{
						// Files with a Layout element use the older format. Its enable attribute
						// decides in GetSmartSym whether the button keeps its type or becomes a
						// Group.
						isOldLayout = true;
						oldLayout = (ButtonLayout)TextConverter.Enum(typeof(ButtonLayout), value, ButtonLayout.BottomCenter);
						String auto = child.GetAttribute("enable", String.Empty);
						oldAutoLayout = TextConverter.Bool(auto, false);
					}
					else if (String.Equals(childname, "buttonType", StringComparison.OrdinalIgnoreCase))
					{
						// Older files store "normal" for the standard type. overrideType is
						// updated too, so the old-layout path in GetSmartSym keeps the type read
						// from the file.
						if (String.Equals(value, "normal", StringComparison.OrdinalIgnoreCase))
							value = "Standard";
						overrideType = _buttonType = (ButtonType)TextConverter.Enum(typeof(ButtonType), value, ButtonType.Standard);
					}
					else if (String.Equals(childname, "tags", StringComparison.OrdinalIgnoreCase))
					{
						_predictionTags = TextConverter.StringList(value);
					}
					else if (String.Equals(childname, "selectable", StringComparison.OrdinalIgnoreCase))
					{
						Selectable = TextConverter.Bool(value, false);
					}
					else if (String.Equals(childname, "clipcontent", StringComparison.OrdinalIgnoreCase))
					{
						_clipContent = (ThemeClipContent)TextConverter.Enum(typeof(ThemeClipContent), value, ThemeClipContent.Fit);
					}
				}
			}

			// Binds or creates the SmartSym only after all elements are read and the type is
			// final.
			GetSmartSym(isOldLayout, oldLayout, oldAutoLayout, overrideType);

			// The same Symbolate set-up and padding as the ButtonType setter, applied directly
			// because Load sets _buttonType without going through that setter.
			if (_buttonType == ButtonType.Symbolate)
			{
				_smartSym.InitLabelForSymbolate(this);
                _smartSym.SetPadding( new Padding(Button.SYMBOLATE_PADDING));
			}
			else
			{
				if( _smartSym != null )
				{
					_smartSym.SetPadding(new Padding(0));
				}
			}
			return true;
		}

		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement(XmlNode_Object);
			writer.WriteAttributeString("version", _currentVersion);
			writer.WriteAttributeString(XmlNode_Name, Name);
			WriteXmlValue(writer, "clipcontent", _clipContent.ToString());
			WriteXmlValue(writer, "buttonType", _buttonType.ToString());
			WriteXmlValue(writer, "selectable", Selectable.ToString());
			if (_predictionTags != null)
				WriteXmlValue(writer, "tags", TextConverter.ToString(_predictionTags));

			base.Save(writer);

			writer.WriteEndElement();
		}
		#endregion	// Serialization

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// Only another Button can be copied from. The type and a separate copy of the tag list
			// are taken before the base copies children.
			if (!(sourceAtom is Button))
				return;
			Button button = (Button)sourceAtom;

			_buttonType = button._buttonType;
			_predictionTags = (button._predictionTags == null) ? null : new List<String>(button._predictionTags);

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
			// The base copy brings new children, so _smartSym is re-bound to the copied SmartSym
			// instead of pointing at the source's.
			GetSmartSym();
		}

		bool _inGetSmartSym = false;
		SmartSymLayout ConvertLayout(ButtonLayout layout)
		{
			// Left and right variants of the old layouts collapse to their centre forms, e.g.
			// TopLeft becomes TopCenter. Unknown values become BottomCenter.
			switch (layout)
			{
				case ButtonLayout.BottomCenter: return SmartSymLayout.BottomCenter;
				case ButtonLayout.BottomLeft: return SmartSymLayout.BottomCenter;
				case ButtonLayout.BottomRight: return SmartSymLayout.BottomCenter;
				case ButtonLayout.LabelLeftSymbolRight: return SmartSymLayout.LabelLeftSymbolRight;
				case ButtonLayout.LabelOnlyCenter: return SmartSymLayout.LabelOnlyCenter;
				case ButtonLayout.LabelOnlyLeft: return SmartSymLayout.LabelOnlyCenter;
				case ButtonLayout.LabelOnlyRight: return SmartSymLayout.LabelOnlyCenter;
				case ButtonLayout.LabelRightSymbolLeft: return SmartSymLayout.LabelRightSymbolLeft;
				case ButtonLayout.SymbolOnly: return SmartSymLayout.SymbolOnly;
				case ButtonLayout.TopCenter: return SmartSymLayout.TopCenter;
				case ButtonLayout.TopLeft: return SmartSymLayout.TopCenter;
				case ButtonLayout.TopRight: return SmartSymLayout.TopCenter;
				default: return SmartSymLayout.BottomCenter;
			}
		}

		private void GetSmartSym()
		{
			 GetSmartSym(false, ButtonLayout.BottomCenter, false, ButtonType.Standard);
		}

		private void GetSmartSym(bool isOldLayout, ButtonLayout oldLayout, bool oldAutoLayout,ButtonType overrideType)
		{
			// Don't execute this code when we're called from button.Load() 
			if (_inGetSmartSym)
				return;

			// The flag stays set for the whole body, so removing or adding children below cannot
			// re-enter through layout hooks.
			_inGetSmartSym = true;

			// Cleared before the scan, so a Group button ends with no _smartSym and other types
			// bind only to a current child.
			this._smartSym = null;
			SmartSymLayout layout = _cachedSymbolLayout;

			if (isOldLayout)
			{
				// In old files, enabled auto layout keeps the requested type with Fill layout.
				// Without it the button becomes a free-form Group.
				if (oldAutoLayout)
				{
					_buttonType = overrideType;
					_layoutType = AtomLayoutType.Fill;
				}
				else
				{
					_buttonType = ButtonType.Group;
					_layoutType = AtomLayoutType.FreeForm;
				}
				layout = ConvertLayout(oldLayout);
			}

			if (this._buttonType != ButtonType.Group)
			{
				Label templateLabel = null;
				bool multipleSymbols = false;
				// The first child that is a SmartSym becomes _smartSym, and any other child sets
				// multipleSymbols. For non-predictors, the first Label child is cloned as a
				// template for captions.
				foreach (Atom atom in this._children)
				{
					if (_smartSym == null)
					{
						_smartSym = atom as SmartSym;
						if (_smartSym == null)
							multipleSymbols = true;
					}
					else
						multipleSymbols = true;
					if (!IsPredictor && templateLabel == null)
					{
						templateLabel = atom as Label;
						if (templateLabel != null)
							templateLabel = (Label)templateLabel.Clone();
					}
				}

				// Layout is switched off while children are pruned or added and restored
				// afterwards, so intermediate states are never laid out.
				bool layoutEnabled = LayoutEnabled;
				LayoutEnabled = false;

				// Everything except the chosen SmartSym is removed. If none was found, all
				// children go and a new SmartSym is built below.
				if (multipleSymbols)
					RemoveChildrenExcept(_smartSym, false, true);

				if (_smartSym == null)
				{
					// A new SmartSym takes its caption from the cloned label, if any, and the
					// cached layout and the current formatting style. It gets a unique id before
					// it is added.
					_smartSym = new SmartSym(_mainWindow, ClientRect, templateLabel, layout, GetTextFormattingStyle());
					_smartSym.GenerateUniqueId();
					AddChild(_smartSym);
				}
				else if (isOldLayout)	// Multi-symbol group button to single-symbol button - old project file
				{
					// Converting an old multi-symbol button: the template label's content moves
					// into the surviving SmartSym, then the children are laid out again.
					if (!IsPredictor && templateLabel != null)
						_smartSym.SetContent(templateLabel, layout);
					LayoutChildren();
				}

				_cachedSymbolLayout = _smartSym.SymbolLayout;

				_smartSym.Visible = true;

				// In design mode a predictor shows a stock symbol and a caption naming its type,
				// as a placeholder for its runtime content.
				if (IsPredictor && (this.MainWindow.Mode == ApplicationMode.Design))
				{
					_smartSym.Image = Res.Symbol72;
					if (_buttonType == ButtonType.WordPredictor)
						_smartSym.Text = "Word Predictor";
					else if (_buttonType == ButtonType.PhrasePredictor)
						_smartSym.Text = "Phrase Predictor";
					else
						_smartSym.Text = "Char Predictor";
				}

				LayoutEnabled = layoutEnabled;
			}

			_inGetSmartSym = false;
		}


		protected override bool SetChildClipping(AtomDC dc)
		{
			if (_propHelper == null)
				return base.SetChildClipping(dc);
			// Child drawing is clipped to the client area, using a copy of the local matrix, the
			// bounding size, the client margin and the clip mode.
			return _propHelper.SetClientClipping(dc, _localMatrix.Clone(), BoundingBox.Size, _clientMargin, _clipContent);
		}

		protected override void OnDraw(AtomDC dc)
		{
			if (_disposed)
				throw new ObjectDisposedException("Button");

			// A background image is used when it has a picture for the current state. Otherwise
			// the theme draws the button, forcing the disabled state when the button is not
			// enabled.
			if (_bkgImage != null && _bkgImage.HasStateImage(_state))
				DrawBkgImage(dc, _state);
			else
				_propHelper.Draw(dc, LocalRect, Enabled ? _state : ControlState.Disabled);
		}

		protected override void OnPostDrawChildren(AtomDC dc)
		{
			// The badge is drawn after the children, so it sits on top of the content.
			DrawUsageCount(dc, _centerUsageCount);
		}

		protected override bool QueryDoPostDraw()
		{
			return QueryDrawUsage();
		}

		protected virtual bool QueryDrawUsage()
		{
			// Fully invisible empty buttons (transparent background and border, no children) get
			// no badge. The badge also needs settings, use mode, no suppression and the display
			// setting turned on.
			if (IsTransparent(BgColor) && IsTransparent(BorderColor) && Children.Count <= 0)
				return false;

			if (LW.LWDataManager.Settings == null)
				return false;

			if (SuppressUsage || Mode != ApplicationMode.Use || !AppMngr.SettingsCache.DisplayButtonUsage)
				return false;

			return true;
		}
		protected bool IsTransparent(ThemeColorRef color)
		{
			// Only an explicit color with alpha 0 counts as transparent. An unset color does not.
			return color.Color != null && color.Color.Value.A == 0;
		}
		protected void DrawUsageCount(AtomDC dc, bool inMiddle)
		{
			Page page = this.PageOf();
			// Counts exist only for pages in the project manager, so other pages draw nothing.
			if (page == null || page.Location != Page.PageLocation.ProjectManager)
				return;

			String usage;
			// Without a unique id the button has never been counted, so "0" is shown.
			if (!HasUniqueId())
				usage = "0";
			else
				usage = LW.LWDataManager.Usage.GetCount(page.PageId, UniqueId).ToString();

			Font font = SystemFontManager.GetFont("Arial", 8);
			SizeF size = dc.Graphics.MeasureString(usage, font);
			size.Width += 2;
			size.Height += 2;

			// Puts the box in the bottom-right corner of the client area; halving centres it
			// instead. For example, a 100x60 client with text measuring 12x12 gives a 14x14 box at
			// 86,46, or at 43,23 when centred.
			int x = ClientRect.Width - (int)size.Width;
			int y = ClientRect.Height - (int)size.Height;
			if (inMiddle)
			{
				x /= 2;
				y /= 2;
			}

			Rectangle rect = new Rectangle(x, y, (int)size.Width, (int)size.Height);
			dc.Graphics.FillRectangle(new SolidBrush(Color.White), rect);
			dc.Graphics.DrawRectangle(new Pen(Color.Black), rect);
			dc.Graphics.DrawString(usage, font, new SolidBrush(Color.Black), rect.X + 1, rect.Y + 1);
		}

		protected override void OnUpdateLayout()
		{
			// _smartSym is re-bound before the base layout runs, so layout sees the current
			// content child.
			GetSmartSym();
			base.OnUpdateLayout();
		}

		String _cachedSymLabel = null;
		AtomStyle _cachedSymStyle = null;
		protected override bool OnBeforeRemoveChild(Atom childToRemove)
		{
			if (_smartSym != null)
			{
				// When the SmartSym is removed, or when null is passed, its style and full markup
				// text are saved so a replacement added next can inherit them. The reference is
				// cleared only when the SmartSym itself is removed.
				if (_smartSym == childToRemove || childToRemove == null)
				{
					_cachedSymStyle = _smartSym.CopyStyle();
					_cachedSymLabel = _smartSym.GetText(GetTextType.DocumentMarkup, true, true, true);

					if (_smartSym == childToRemove)
						_smartSym = null;
				}
			}
			return base.OnBeforeRemoveChild(childToRemove);
		}
		protected override void OnAddChild(Atom newChild)
		{
			if (_buttonType == ButtonType.Standard)
			{
				SmartSym newSym = newChild as SmartSym;
				// A SmartSym added to a Standard button takes the saved caption if it has none,
				// then the saved style. The cache is used once and then cleared, so replacing a
				// symbol keeps its caption and look.
				if (newSym != null && _cachedSymStyle != null)
				{
					if (String.IsNullOrEmpty(newSym.GetText(GetTextType.Plain, false, false, false)) && !String.IsNullOrEmpty(_cachedSymLabel))
						newSym.SetText(_cachedSymLabel, false, SymbolateType.Default);
					newSym.PasteStyle(_cachedSymStyle);
					_cachedSymLabel = null;
					_cachedSymStyle = null;
				}
			}
			base.OnAddChild(newChild);
		}

		protected override bool CanAddChild(Atom child, Type type)
		{
			// Standard buttons accept only SmartSym children and Group buttons accept what the
			// base allows. Symbolate and predictor buttons accept none.
			if (_buttonType == ButtonType.Standard)
			{
				if (type != typeof(SmartSym))
					return false;
			}
			else if (_buttonType != ButtonType.Group)
				return false;

			return base.CanAddChild(child, type);
		}
		/// <summary>
		/// Use this function to remove certain capabilities from this control's children.
		/// </summary>
		public override Capability FilterChildCaps(Atom childAtom, Capability eCapabilities)
		{
			// Children of a non-group button cannot hold children or be edited in place. Outside
			// design mode they also lose Editable. Group children keep whatever they were given.
			eCapabilities = (_buttonType == ButtonType.Group)
							? eCapabilities			// have to get these from the Group button
							: (eCapabilities & ~(Capability.AcceptChildren | Capability.EditInPlace));
			return (Mode == ApplicationMode.Design || _buttonType == ButtonType.Group)
					? eCapabilities
					: (eCapabilities & ~Capability.Editable);
		}

		#region Style
        /// <summary>
        /// Creates the style
        /// </summary>
		public override AtomStyle CopyStyle()
		{
			AtomStyle style;

			if (_smartSym != null)
			{
				// The style is built from the SmartSym's text style, then stamped with this
				// button's theme class, sub-class and a copy of its theme properties, so one style
				// carries both.
				style = _smartSym.CopyStyle();
				style.ThemeClass = ClassType;
				style.ThemeSubClassId = (ThemeSubClassId)SubClassId;
				style.ThemeProp = (ThemeProp)_propHelper.Clone();
			}
			else
			{
				style = base.CopyStyle();
			}

			return style;
		}

		public override void OnPasteStyle(AtomStyle style)
		{
			if( style == null )
			{
				return;
			}

			// The SmartSym takes the text part of the style, then the base applies the rest to the
			// button.
			if( _smartSym != null )
			{
				_smartSym.OnPasteStyle(style);
			}
			base.OnPasteStyle(style);
		}

		#endregion

		#region Scanning

		/// <summary>
		/// Sets cursor shape when cursor is on the client of this Atom
		/// </summary>
		public override void ClientCursor(Point p, bool bInDesignMode, ref Cursor cursor, ref bool bInEditableArea)
		{
			// In use mode a selectable button shows a hand cursor. In design mode the I-beam
			// appears only over the SmartSym's text, which marks the area as editable.
			if (!bInDesignMode && Selectable)
			{
				cursor = Cursors.Hand;
				return;
			}
			if (bInDesignMode)
				if (_buttonType == ButtonType.Symbolate || _buttonType == ButtonType.Standard || _buttonType == ButtonType.Group)
					if (_smartSym != null && _smartSym.LocalPointInText(LocalToClient(p), true))
					{
						cursor = Cursors.IBeam;
						bInEditableArea = true;
					}
		}

		public override bool CanExecute()
		{
			// Predictors are passed as a flag to the base check.
			return CanExecute(this.IsPredictor);
		}

		/// <summary>
		/// Find out whether the text will fit on specified number of lines.  Used to show all the text checkbox in prop pane.
		/// </summary>
		public override bool DoesTheTextFit(int inSoManyLines)
		{
			if (_smartSym == null)
				return false;
			return _smartSym.DoesTheTextFit(inSoManyLines);
		}

		/// <summary>
		/// Edit the text of this control in place
		/// </summary>
		public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
		{
			if (_smartSym != null)
				return _smartSym.EditInPlace(eCmd, p);
			else
				return null;
		}

		/// <summary>
		/// Reads and highlights the specified text in TTS voice format.  This must be a TTS voice.
		/// </summary>
		public override void ReadAndHighlightYourText(TTSHighlightType hType, TTSRangeHighlightType highlightStyle1, Color highlightColor1, TTSRangeHighlightType highlightStyle2, Color highlightColor2, SoundFinishedCallback finishedCallback)
		{
			if( _smartSym != null )
			{
				_smartSym.ReadAndHighlightYourText(hType, highlightStyle1, highlightColor1, highlightStyle2, highlightColor2, finishedCallback);
				return;
			}
		}

		public void InsertLabel()
		{
			if (_mainWindow == null)
				return;

			// Predictors skip the message-window path and insert their predicted word directly.
			if (IsPredictor)
			{
				DoPredictorInsertion(false);
				return;
			}

			MessageWindow messageWindow = _mainWindow.GetTextInsertionWindow();
			if (messageWindow == null)
				return;

			String text = GetAllText(GetTextType.Speaking, false, false, true);   // Label button has a Label atom child

			if (text != null && text.Length > 0)
			{
				LW.SymbolReference symRef = null;
				// When the host shows symbols, a button whose symbol is missing or has no valid id
				// inserts its text as plain text followed by a space.
				bool displayAsContent = _mainWindow.DoSymbolButtonTextInsertion(true, text);
				if (displayAsContent)
				{
					if (SymbolRef != null)
						symRef = SymbolRef.Clone();
					if ((symRef == null) || !symRef.HasValidId)
					{
						messageWindow.InsertText(text, false, SymbolateType.Default);
						messageWindow.SmartAddSpace();
						return;
					}
				}

				String speaking;
				// Embedded slots in the text are resolved against the symbol, if any. The
				// null-symbol flag tells the resolver there is no picture.
				text = MessageWindow.ResolveEmbeddedSlots(_mainWindow, text, symRef, symRef == null, out speaking);
				_mainWindow.InsertMsgWndText(text, speaking);
				messageWindow.SmartAddSpace();
			}
		}


		public void InsertSymbol()
		{
			if (_mainWindow == null)
				return;

			MessageWindow messageWindow = _mainWindow.GetTextInsertionWindow();
			if (messageWindow == null)
				return;

			String text = GetAllText(GetTextType.Speaking, false, false, true);   // Label button has a Label atom child
			// With the system keyboard open, or text the message window does not accept from
			// buttons, the label path is used instead.
			if (_mainWindow.KeyboardManager.IsSystemKeyboardOpen() ||
						MessageWindow.ContainsIllegalButtonText(text))
			{
				InsertLabel();
				return;
			}

			// Empty text inserts the symbol alone. Text with a symbol goes through slot
			// resolution. Text with no symbol inserts nothing here.
			if (String.IsNullOrEmpty(text))
			{
				if (SymbolRef != null)
					_mainWindow.InsertMsgWndSymbol(SymbolRef.Clone(), "", false, true, null, null);
			}
			else
			{
				if (SymbolRef != null)
				{
					String speaking;
					text = MessageWindow.ResolveEmbeddedSlots(_mainWindow, text, SymbolRef.Clone(), false, out speaking);
					_mainWindow.InsertMsgWndText(text, speaking);
					messageWindow.SmartAddSpace();
				}
			}
			return;
		}

		public void InsertPictureSpeech(String speechText)
		{
			if (_mainWindow == null)
				return;

			String text = GetAllText(GetTextType.Speaking, false, false, true);   // Label button has a Label atom child
			// When the host hides symbols, the supplied speech text is inserted as it stands.
			// Otherwise the symbol carries the label and the speech, or the text alone is resolved
			// when there is no symbol.
			if (!_mainWindow.DoSymbolButtonTextInsertion(false, text))
			{
				// Hide Symbol - display the raw text
				_mainWindow.InsertMsgWndText(speechText, speechText);
			}
			else if (SymbolRef != null)
			{
				if (text == null)
					text = "";	// because it can't be NULL
				_mainWindow.InsertMsgWndSymbol(SymbolRef.Clone(), text, false, true, null, speechText);
			}
			else
			{
				String speaking;
				text = MessageWindow.ResolveEmbeddedSlots(_mainWindow, text, null, true, out speaking);
				_mainWindow.InsertMsgWndText(text, speaking);
			}
		}

		public void InsertPictureSound(String soundId)
		{
			if (_mainWindow == null)
				return;
				
			String text = GetAllText(GetTextType.Speaking, false, false, true);   // Label button has a Label atom child

			// In text mode the sound is inserted as markup with no speech. Whatever the branch,
			// the sound is then played.
			if (!_mainWindow.DoSymbolButtonTextInsertion(false, text))
			{
				String markup = SoundChunk.EncodeMarkup(soundId);
				_mainWindow.InsertMsgWndText(markup, "");
			}
			else if (SymbolRef != null)
			{
				if (text == null)
					text = "";	// because it can't be NULL
				_mainWindow.InsertMsgWndSymbol(SymbolRef.Clone(), text, false, true, soundId, null);
			}
			else
			{
				String speaking;
				text = MessageWindow.ResolveEmbeddedSlots(_mainWindow, text, null, true, out speaking);
				_mainWindow.InsertMsgWndText(text, speaking);
			}
			_mainWindow.AppMngr.PlaySound(_mainWindow.ProjectContext.MediaManager, soundId);
		}

		protected void SetState(ControlState newState)
		{
			// Redraws only on a real change, so repeated mouse moves in the same state cost
			// nothing.
			if (_state != newState)
			{
				_state = newState;
				Invalidate();
			}
		}

		public override void OnMouseEnter(MouseEventArgs e)
		{
			// The hot state appears only when the hover setting is on. Mouse leave always returns
			// to Normal.
			if (AppMngr.SettingsCache.ShowHoverState)
				SetState(ControlState.Hot);
			base.OnMouseEnter(e);
		}
		public override void OnMouseLeave()
		{
			SetState(ControlState.Normal);
			base.OnMouseLeave();
		}
		public override void OnMouseDown( MouseEventArgs e) 
		{
			// Capturing the mouse keeps move and up events coming to this button after the pointer
			// leaves it.
			_mouseDown = true;
			MouseCapture = true;
			SetState(ControlState.Pressed);
		}

		public override void OnMouseUp( MouseEventArgs e) 
		{
			if (_mouseDown)
			{
				_mouseDown = false;
				MouseCapture = false;

				SetState(ControlState.Normal);
				// A click counts only when the button is released inside it. Pressing, dragging
				// out and releasing outside does not click.
				if (LocalRect.Contains(e.Location))
				{
					OnClicked(e);
				}
			}
		}

		public override void OnMouseMove( MouseEventArgs e) 
		{
			if (_mouseDown)
			{
				Rectangle rect = this.LocalRect;
				ControlState state;
				// While pressed, the look follows the pointer: pressed inside, normal outside.
				// Moving back inside shows pressed again.
				if (rect.Contains(e.Location))
					state = ControlState.Pressed;	
				else
					state = ControlState.Normal;

				SetState(state);
			}
		}

		bool InsertPredictionSymbols()
		{
			// The setting defaults to true when it is absent.
			return LW.LWDataManager.Settings.GetBoolean("MsgWndUseSymbols", true);
		}

		private void DoPredictorInsertion(bool checkScript)
		{
			if (!IsPredictor)
				return;

			String script = this.Events[ScriptEventType.Selected];
			// From a click, insertion is skipped when a Selected script exists, leaving that to
			// the script. InsertLabel passes false and always inserts.
			if ((_smartSym != null) && (!checkScript || String.IsNullOrEmpty(script)))
			{
				String text = Text;
				if (text.Length > 0)
				{
					// Only word predictors insert anything. The symbol goes in when the setting,
					// an existing symbol and the host all allow it; otherwise the word goes in
					// without a symbol.
					if (_buttonType == ButtonType.WordPredictor)
					{
						// If setting is true, we insert the symbols, if false we just insert the raw Text (!legacy mode!)
						if (InsertPredictionSymbols() && (_smartSym.SymbolRef != null) &&
									_mainWindow.DoSymbolButtonTextInsertion(true, text))
						{
							_mainWindow.InsertMsgWndSymbol(_smartSym.SymbolRef, text, true, true, null, text);
						}
						else
						{
							_mainWindow.InsertMsgWndSymbol(null, text, true, true, null, text);
						}
					}
				}
			}
		}

		protected virtual void OnClicked(MouseEventArgs args)
		{
			// The order is fixed: usage is counted, listeners are told, predictor text is inserted
			// and then the Selected script runs.
			IncrementUsage();
			if (this.OnButtonSelect != null)
				this.OnButtonSelect(this, args);

			DoPredictorInsertion(true);

			HandleEvent(ScriptEventType.Selected);
		}

		protected void IncrementUsage()
		{
			if (LW.LWDataManager.Settings == null)
				return;
			if (SuppressUsage || !AppMngr.SettingsCache.RecordButtonUsage)
				return;

			Page page = this.PageOf();
			if (page == null || page.Location != Page.PageLocation.ProjectManager)
				return;

			// The first counted click gives the button a unique id and saves the page, so the
			// count's key is stored with the project.
			if (!HasUniqueId())
			{
				GenerateUniqueId();
				page.Save();
			}
			LW.LWDataManager.Usage.Increment(page.PageId, UniqueId);
		}

		#endregion // scanning

		#region Drag and Drop
		public override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
		{
			// Predictors refuse every drop.
			if (IsPredictor)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			LW.DataObjectHelper dataObject = new LW.DataObjectHelper(e.Data);
			if (_mainWindow.InSystemDialog())
			{
				// Inside a system dialog only images are accepted, and only when
				// AcceptDragImageInSysMenu is set.
				if (AcceptDragImageInSysMenu && dataObject.HasImage())
				{
					e.Effect = DragDropEffects.Copy;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}

				return;
			}

			e.Data.GetFormats();
			e.Data.GetFormats(true);
			// Elsewhere images, text, video and sound are accepted as copies.
			if (dataObject.HasImage() || dataObject.HasText() || dataObject.HasVideo() || dataObject.HasSound())
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		public override void OnDragDrop(DragEventArgs e)
		{
			LW.DataObjectHelper dataObject = new LW.DataObjectHelper(e.Data);
			if (_mainWindow.InSystemDialog() && !(AcceptDragImageInSysMenu && dataObject.HasImage()))
				return;

			Page page = PageOf();
			if (page == null)
				return;

			LW.SymbolReference symRef = null;
			String text = null;
			// The edit is wrapped in pre- and post-edit calls for the page, including when nothing
			// changes.
			MainWindowHost.OnPrePageEdit(page, "Drag & Drop");
			bool bChanged = false;
			// An image takes priority. Otherwise a dropped symbol reference and text can both be
			// taken.
			if (dataObject.HasImage())
			{
				symRef = dataObject.ToSymbolRef(this.MainWindow.MediaManager);
				bChanged = true;
			}
			else
			{
				if (dataObject.HasType(typeof(LW.SymbolReference)))
				{
					symRef = new LW.SymbolReference((LW.SymbolReference)dataObject.GetData(typeof(LW.SymbolReference)), 
														this.MainWindow.MediaManager);
					bChanged = true;
				}

				if (dataObject.HasText())
				{
					text = dataObject.GetTextContent();
					bChanged = true;
				}
			}
			if (bChanged)
			{
				// An existing SmartSym receives only the new symbol reference.
				if (_smartSym != null)
				{
					_smartSym.SymbolRef = symRef;
				}
				else
				{
					Rectangle boundingBox = ClientRect;
					// If image is smaller than the button, keep the image size instead of forcing the image to be same size as the button.
					if (symRef != null)
					{
						// Without a SmartSym, the new symbol is no larger than its native size,
						// e.g. a 32x32 image on a 90x50 client area gets a 32x32 box.
						if (symRef.NativeWidth < boundingBox.Width)
							boundingBox.Width = symRef.NativeWidth;
						if (symRef.NativeHeight < boundingBox.Height)
							boundingBox.Height = symRef.NativeHeight;
					}
					// With no text it is symbol-only. With text it shows only the centred label.
					SmartSym newSym = new SmartSym(_mainWindow, boundingBox, symRef, text, string.IsNullOrEmpty(text) ? SmartSymLayout.SymbolOnly : SmartSymLayout.LabelOnlyCenter, null);
					// newSym.Resize() may be called in constructor, so we need to calculate how to place the image after we create it to get the correct bounding box.
					Rectangle rect = new Rectangle(e.X - newSym.BoundingBox.Width/2, e.Y - newSym.BoundingBox.Height/2, newSym.BoundingBox.Width, newSym.BoundingBox.Height);
					// The box is centred on the drop point in client coordinates, e.g. a 32x32
					// symbol dropped at 100,80 sits at 84,64. It is converted to screen
					// coordinates before the insert position is found.
					ClientToScreen(ref rect);
					AtomInsertPos eInsertPos = GetInsertPos(rect);
					InsertAtPos(newSym, eInsertPos, null);
					// Avoid warning about ApplyName
					newSym.Name = "symbol";
					// A fixed base name is assigned, and ValidateName then resolves clashes with
					// existing names.
					newSym.ValidateName();
				}
				Invalidate();
			}

			// Dropped sound and video are appended as actions to the Selected event, whether or
			// not the content changed.
			if (dataObject.HasSound())
			{
				String linkId = dataObject.GetSound();
				if (!String.IsNullOrEmpty(linkId))
					Events.AppendActionToEvent(ScriptEventType.Selected, "PlaySound(\"" + MainWindow.MediaManager.CreateEmbeddedLink(linkId) + "\")");
			}
			
			if (dataObject.HasVideo())
			{
				String linkId = dataObject.GetVideo();
				if (!String.IsNullOrEmpty(linkId))
					Events.AppendActionToEvent(ScriptEventType.Selected, "PopupVideo(\"" + MainWindow.MediaManager.CreateEmbeddedLink(linkId) + "\")");
			}

			MainWindowHost.OnPostPageEdit(page, "Drag & Drop");
		}
		#endregion // drag

		public override String ToString()
		{
			// For example, a Button named ok with caption Yes prints as: Button (ok) "Yes".
			return this.GetType().Name + " (" + Name + ") \"" + Text + "\"";
		}
		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing,
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// After disposal OnDraw throws ObjectDisposedException.
			if (!_disposed)
			{
				_disposed = true;
			}
		}
		#endregion
	}
}
