/*
 * Shows, edits and stores a block of rich text as a page atom, keeping all text and formatting in
 * one TextContent object and caching its first and last visible lines for drawing. Content is
 * built by a constructor or by Load from XML, and changed by the text setters, in-place editing,
 * drag and drop, and the symbolate paths that swap words for symbol buttons. Every one of these
 * paths ends the same way: refresh the cached lines, regrow the bounding box when AutoGrow is on,
 * then Invalidate. While the label resizes its own box, _suppressResizingContent stays set so the
 * size notification does not start another layout. Spoken-text highlighting is kept in a highlight
 * list that a bookmark callback rebuilds for each word and that OnDraw passes to the content.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections.Generic;

using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.WinControls;
using PelteMex.LWData;
using ProjectSys;

using IExportDiscovery = PelteMex.Interfaces.IExportDiscovery;
using IAtomSymbolatable = PelteMex.Interfaces.IAtomSymbolatable;
using SymbolateProperties = PelteMex.Interfaces.SymbolateProperties;
using SymbolateLocation = PelteMex.Interfaces.SymbolateLocation;

namespace PelteMex.Atom
{
	/// <summary>
	/// This is the big one! This is our text box. It is an atom that displays rich text (documents) on the screen.
	/// It can have possbibly TONS of formatting available within any particular text area because it uses a
	/// ContentContainer to manage the text and formatting. As a bonus, it also supports inline symbols as well. :)
	/// </summary>
	public class Label : AtomClosed, IAtomSymbolatable
	{
		#region Constructor/Init
		// NOTE:  If you make modifications to this format, please update the "PropertyFont" in the ctor and Load() below!
		// Format changes should also increment the _currentVersion string to handle backwards compatibility.
		readonly string _currentVersion = "1.0";
		/// <summary>
		/// Fallback maximum width used by MaxWidth when the label has no parent, so an auto-growing
		/// label still has a finite limit to lay text out against.
		/// </summary>
		private const int noBoundingBoxWd = 5000;
		/// <summary>
		/// Fallback maximum height used by MaxHeight when there is no parent, the counterpart of
		/// noBoundingBoxWd.
		/// </summary>
		private const int noBoundingBoxHgt = 5000;
		/// <summary>
		/// Symbol height passed to InsertSymButton when text is symbolated; it is saved as
		/// "symbolateHeight" and read back in Load.
		/// </summary>
		private int _symbolateSymHt = SymbolateProperties.DefaultSymbolateHeight;

		/// <summary>
		/// Holds all text and formatting. It stays null from Initialize until a constructor or Load
		/// creates it. Members that do not test for null assume one of those has already run.
		/// </summary>
		private TextContent _textContent;
		private LabelEditor _editor;
		protected AtomSelectType _selectionType;
		private bool _suppressDraw;
		/// <summary>
		/// First and last lines handed to TextContent.Draw. Every path that changes content, size
		/// or format recomputes both before invalidating, so painting always uses the current
		/// range.
		/// </summary>
		private TextLine _startLine;
		private TextLine _endLine;
		/// <summary>
		/// Which dimensions follow the text extent. Any value other than None also forces Left or
		/// Top justification on the growing axis.
		/// </summary>
		private AutogrowLabel _autoGrow;
		/// <summary>
		/// When set, MaxHeight measures the available space against this button's parent, and
		/// in-place editing resizes the button whenever the line count changes.
		/// </summary>
		private Button _symbolateButton;

		private static Color WordHighlightColor = Color.Yellow;

		/// <summary>
		/// Base constructor: a 100 by 100 box and no content yet.
		/// </summary>
		public Label(MainWindow mainWindow) : base(mainWindow)
		{
			// Initialize leaves _textContent null, so the chained constructors must create content
			// themselves.
			Initialize(new Rectangle(0, 0, 100, 100));
		}

		public Label(MainWindow mainWindow, string text, TextFormatting format, HorizontalJust hJust, 
			VerticalJust vJust, Rectangle rect) : this(mainWindow)
		{	// Used by the quick text UI
			// The box is set before TextContent is built so the content is laid out to the
			// caller's rectangle.
			_boundingBox = rect;

			// If the requested format differs from the theme's base format, it is written in front
			// of the text as markup. The text then carries its own look while the content's base
			// format stays the theme's.
			TextFormatting baseFormat = GetBaseTextFormatting();
			if (format != baseFormat)
			{
				text = format.GetMarkup(null) + text;
			}

			_textContent = new TextContent(this, text, _boundingBox.Width, _boundingBox.Height,
				new TextFormatting(baseFormat), new ParaFormatting(1.0f, 1.0f, hJust, 0.0f), vJust);
		}

		/// <summary>
		/// Resets per-instance state to defaults; it creates no content.
		/// </summary>
		private void Initialize(Rectangle rect)
		{
			_startLine = _endLine = null;
			_autoGrow = AutogrowLabel.None;
			_boundingBox = rect;
			TextCue = String.Empty;

			// Selectable is not among these; the SelectionType setter adds or removes it.
			Capabilities = Capability.Editable | Capability.Modifiable | Capability.Movable | Capability.Saveable |
				Capability.EditInPlace | Capability.Sizable;


			_textContent = null;  // Don't want clear to dispose of font

			// Caches the global symbols setting, which Symbolate reads when the mode is Defer and
			// which HandleGlobalSymbolateSettingChange refreshes.
			_globalSymbolateSetting = LWDataManager.Settings.GetBoolean("MsgWndUseSymbols", false);
		}

		public Label(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{	// This is called from the deserialize factory method so make sure it does nothing more than default initialization
			// The chained this(mainWindow) has already run Initialize with the same rectangle, so
			// this call restores the same defaults right before Load fills them in.
			Initialize(new Rectangle(0, 0, 100, 100));
			// Load is the step that creates _textContent for a deserialized label.
			Load(node, bDisplay);
		}

		public static string XmlNode_Object = "label";
		public override string XmlNode_ObjectProp
		{
			get
			{
				return XmlNode_Object;
			}
		}

		public void Clear()
		{
			_textContent.Clear();
		}

		public override string FriendlyObjectName { get { return "Label"; } }

		public override ScriptEventType SupportedEventTypes
		{
			get
			{
				// Selected is offered as a script event only while the label is Selectable, which
				// depends on SelectionType.
				return base.SupportedEventTypes | (HasCapability(Capability.Selectable) ? ScriptEventType.Selected : 0);
			}
		}

		public override ScriptEventType DefaultEventType
		{
			get
			{
				return HasCapability(Capability.Selectable) ? ScriptEventType.Selected : base.DefaultEventType;
			}
		}
		#endregion

		#region Theme stuff
		public override Themes.Theme Theme
		{
			get
			{
				return base.Theme;
			}
			set
			{
				// The old theme is captured before base.Theme changes it, so the reference
				// comparison below sees the real change.
				Themes.Theme oldTheme = Theme;
				base.Theme = value;

				// Base formatting is rebuilt only when content exists and the theme object
				// actually changed. Layout is pended in every case.
				if (_textContent != null && !ReferenceEquals(oldTheme, value))
				{
					ResetTextFormatting(GetBaseTextFormatting());
				}

				PendLayout();
			}
		}
		#endregion

		#region Event handlers
		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);
			// Only size changes reflow here; moves are handled by AfterMove.
			if ((type & AtomTransformType.Size) != AtomTransformType.None)
			{
				// Set while the label resizes its own box through RecalculateBoundingBox, so the
				// resulting size notification does not pend another layout.
				if (!_suppressResizingContent)
				{
					PendLayout();
				}
			}
		}

		protected override void OnUpdateLayout()
		{
			if (!_suppressResizingContent)
			{
				// Reflows the text to the current extent first; an auto-growing box is then fitted
				// to that text.
				ResizeContent();

				if (_autoGrow != AutogrowLabel.None)
				{
					// The flag brackets the BoundingBox assignment inside RecalculateBoundingBox
					// so OnTransformChanged skips PendLayout for it.
					_suppressResizingContent = true;
					RecalculateBoundingBox();
					_suppressResizingContent = false;
				}
			}
		}

		public override void AfterMove()
		{
			// MaxWidth and MaxHeight subtract the label's position, so after a move the growth
			// limits change and the text must reflow.
			ResizeContent();

			if (_autoGrow != AutogrowLabel.None)
			{
				_suppressResizingContent = true;
				RecalculateBoundingBox();
				_suppressResizingContent = false;
			}
		}

		/// <summary>
		/// Used to reflow the text when the page width changes.
		/// We have to do it manually because we don't have a backpointer to the control.
		/// I tried subclassing OnParentChanged, but it isn't called when the page width changes.
		/// 
		/// Wait.  We have one now, I think, if we're hooked up to a page.  Just in case, this code
		/// still exists.  If that doesn't work, we can subclass OnParentChanged and we should
		/// have a parent for that one, but we may not remember to fix this one because the
		/// code here will work in more situations.
		/// </summary>
		public override AtomOpen Parent
		{
			get
			{
				return base.Parent;
			}
			set
			{
				// Parent is assigned before ResizeContent because MaxWidth and MaxHeight read
				// Parent.ClientRect.
				base.Parent = value;
				ResizeContent();
			}
		}

		public override string PropertySpeakText
		{
			get
			{
				return SpeakingText;
			}
		}

		public override Color PropertyTextColor
		{
			get
			{
				return TextColor;
			}
			set
			{
				TextColor = value;
			}
		}

		public override Color PropertyTextBackgroundColor
		{
			get
			{
				return TextBackgroundColor;
			}
			set
			{
				TextBackgroundColor = value;
			}
		}

		public override FontDescr PropertyFont
		{
			get
			{
				// Each read wraps the current content font in a new FontDescr.
				return new FontDescr(Font);
			}
			set
			{
				// Goes through the Font setter, so UpdateFormat runs afterwards.
				Font = value.GetFont();
			}
		}

		public override HorizontalJust PropertyHorzJust
		{
			get
			{
				return HorzJust;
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
				return VertJust;
			}
			set
			{
				VertJust = value;
			}
		}

		public override MovableObjectType DragType
		{
			get
			{
				return base.DragType;
			}
			set
			{
				// DragType is stored first; the check below reads _movableType, which
				// base.DragType sets.
				base.DragType = value;

				// We want to enable text selection for movable labels
				if (_movableType != MovableObjectType.None && _selectionType == AtomSelectType.None)
				{
					// A movable label with no selection type becomes Rectangle-selectable, which
					// also adds the Selectable capability through the SelectionType setter.
					SelectionType = AtomSelectType.Rectangle;
				}
			}
		}
		#endregion

		#region Properties
		public bool ShowSelectedText
		{
			get
			{
				return _showSelected;
			}

			set
			{
				// While true, OnDraw replaces the highlight list on every paint with one range
				// covering the whole text.
				_showSelected = value;

				if (!value)
				{
					// Turning it off empties the highlight list so the whole-text highlight does
					// not stay drawn.
					ClearHighlights();
				}

				Invalidate();
			}
		}

		public string Text
		{
			get
			{
				// Plain text only, with no formatting, code or speech markup.
				return GetText(GetTextType.Plain, false, false, false);
			}
			set
			{
				// The value is treated as user text, so SetText converts it from raw text to
				// markup before inserting it.
				SetText(value, true, SymbolateType.Default);
			}
		}

		public string MarkedUpText
		{
			get
			{
				// Full document markup, including formatting, code and speech, so it can be set
				// back through SetMarkupText without loss.
				return GetText(GetTextType.DocumentMarkup, true, true, true);
			}
			set
			{
				SetMarkupText(value);
			}
		}

		/// <summary>
		/// Temporarily provided for the sake of the Quick dialog, which is dependent on ImageCueEditor, which
		/// it no longer uses but still opens - until this property *and* ImageCueEditor and the dependent controls
		/// are eliminated.  Use MarkedUpText instead.
		/// </summary>
		public string RichTextEditorMarkedUpText
		{
			get
			{
				return MarkedUpText;
			}
			set
			{
				MarkedUpText = value;
				// Syncs the theme text properties after the new markup is in place.
				SetThemePropTextProps();
			}
		}

		public string SpeakingText
		{
			get
			{
				return GetText(GetTextType.Speaking, false, false, true);
			}
		}

		public override System.Drawing.Font Font
		{
			get
			{
				// Reads _textContent without a null check, so it is only valid once content
				// exists.
				return _textContent.Font;
			}

			set
			{
				// Sets the font on the content, then UpdateFormat refreshes the cached lines and
				// the auto-grow box.
				_textContent.Font = value;
				UpdateFormat();
			}
		}

		public override System.Drawing.Color TextColor
		{
			get
			{
				return _textContent.Color;
			}

			set
			{
				_textContent.Color = value;
				UpdateFormat();
			}
		}

		public override Color TextBackgroundColor
		{
			get
			{
				return _textContent.BackgroundColor;
			}
			set
			{
				_textContent.BackgroundColor = value;
				UpdateFormat();
			}
		}

		public HorizontalJust HorzJust
		{
			get { return _textContent.HorzJust; }
			set
			{
				// A label that grows in width always stays Left-justified. For example, setting
				// Center on a Width-growing label stores Left, so the text does not shift as the
				// box widens.
				if (AutoGrow == AutogrowLabel.Width || AutoGrow == AutogrowLabel.Both)
				{
					// Prevent text inside a growing object from moving!
					_textContent.HorzJust = HorizontalJust.Left;
				}
				else
				{
					_textContent.HorzJust = value;
				}
				Invalidate();
			}
		}

		public VerticalJust VertJust
		{
			get { return _textContent.VJust; }
			set
			{
				// Same rule for height: a label that grows in height always stays Top-justified.
				if (AutoGrow == AutogrowLabel.Height || AutoGrow == AutogrowLabel.Both)
				{
					// Prevent text inside a growing object from moving!
					_textContent.VJust = VerticalJust.Top;
				}
				else
				{
					_textContent.VJust = value;
				}
				Invalidate();
			}
		}

		public AutogrowLabel AutoGrow
		{
			get
			{
				return _autoGrow;
			}
			set
			{
				// The field must change before RecalculateBoundingBox, which reads _autoGrow to
				// decide which dimensions follow the text.
				_autoGrow = value;

				if (value == AutogrowLabel.Height || value == AutogrowLabel.Both)
				{
					// Justification is written directly on the content here. Going through
					// VertJust or HorzJust would apply the same rule and also Invalidate.
					_textContent.VJust = VerticalJust.Top;
				}

				if (value == AutogrowLabel.Width || value == AutogrowLabel.Both)
				{
					_textContent.HorzJust = HorizontalJust.Left;
				}

				// Suppressed so the box change made by RecalculateBoundingBox does not pend a
				// layout through OnTransformChanged.
				_suppressResizingContent = true;
				RecalculateBoundingBox();
				_suppressResizingContent = false;
				Invalidate();
			}
		}

		public AtomSelectType SelectionType
		{
			get
			{
				return _selectionType;
			}
			set
			{
				_selectionType = value;

				// The Selectable capability always follows this value: removed for None and added
				// for any other type.
				if (_selectionType == AtomSelectType.None)
				{
					RemoveCapabilities(Capability.Selectable);
				}
				else
				{
					AddCapabilities(Capability.Selectable);
				}
			}
		}
		#endregion

		#region Property bag stuff
		public override IEnumerator GetPropertyEnumerator()
		{
			// While symbolated, the text and justification entries are left out of the property
			// pane.
			if (!Symbolate)
			{
				yield return new PropertyPaneProperty("Text", BasicProperty.Text);
				yield return new PropertyPaneProperty("RichTextEditorMarkedUpText", BasicProperty.RichTextEditorMarkedUpText);
				yield return new PropertyPaneProperty("HorzJust", BasicProperty.HorzJust);
				yield return new PropertyPaneProperty("VertJust", BasicProperty.VertJust);
			}
			yield return new PropertyPaneProperty("Font", BasicProperty.Font);
			yield return new PropertyPaneProperty("TextColor", BasicProperty.TextColor);
			yield return new PropertyPaneProperty("TextBackgroundColor", BasicProperty.TextBackgroundColor);
			yield return new PropertyPaneProperty("Hidden", BasicProperty.Hidden);
			yield return new PropertyPaneProperty("Disabled", BasicProperty.Disabled);
			yield return new PropertyPaneProperty(XmlNode_Locked, BasicProperty.Locked);
			yield return new PropertyPaneProperty("Name", BasicProperty.Name);
			yield return new PropertyPaneProperty("Events", BasicProperty.Events);
			yield return new PropertyPaneProperty("AudioCue", BasicProperty.Default);

			yield return new PropertyPaneProperty("AutoGrow", BasicProperty.Default);
			yield return new PropertyPaneProperty("SelectionType", BasicProperty.Default);
			yield return new PropertyPaneProperty("DragType", BasicProperty.DragType);

			yield return new PropertyPaneProperty("SymbolMode", BasicProperty.Symbolate);
			yield return new PropertyPaneProperty("SymbolateProps", BasicProperty.SymbolateProps);

			// The line leading and alignment entries appear only for power users.
			if (LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty("PropertyLineLeading", BasicProperty.LineLeading);
			}

			if (LWDataManager.IsPowerUser)
			{
				yield return new PropertyPaneProperty("HorizontalAlignment", BasicProperty.HorizontalAlignment);
				yield return new PropertyPaneProperty("VerticalAlignment", BasicProperty.VerticalAlignment);
			}
		}
		#endregion

		#region Styling
		public void ChangeFontSize(float amount)
		{
			if (_textContent != null)
			{
				// Null start and end are passed along to the content's ChangeFontSize unchanged.
				_textContent.ChangeFontSize(null, null, amount);
			}
		}

		public override AtomStyle CopyStyle()
		{
			AtomStyle style = new AtomStyle();

			// Without content, the style falls back to the theme's default font, centred, black on
			// transparent. These match the font and centring the placeholder uses in OnDraw.
			if (_textContent == null)
			{
				style.Font = _mainWindow.Theme.DefaultTextFormatting.FontDescr.GetFont();
				style.HorzJust = HorizontalJust.Center;
				style.VertJust = VerticalJust.Center;
				style.TextColor = Color.Black;
				style.TextBackgroundColor = Color.Transparent;
			}
			else
			{
				style.Font = Font;
				style.HorzJust = HorzJust;
				style.VertJust = VertJust;
				style.TextColor = TextColor;
				style.TextBackgroundColor = TextBackgroundColor;
			}
			return style;
		}

		public override void OnPasteStyle(AtomStyle style)
		{
			// Only members the style actually carries are applied. Each goes through its property
			// setter, so a partial style changes just those attributes and still refreshes layout.
			if (style != null)
			{
				if (style.Font != null)
				{
					Font = style.Font;
				}
				if (style.HorzJust != null)
				{
					HorzJust = style.HorzJust.Value;
				}
				if (style.VertJust != null)
				{
					VertJust = style.VertJust.Value;
				}
				if (style.TextColor != null)
				{
					TextColor = style.TextColor.Value;
				}
				if (style.TextBackgroundColor != null)
				{
					TextBackgroundColor = style.TextBackgroundColor.Value;
				}
			}
		}
		#endregion

		#region Public Text API
		public void SetText(string text)
		{
			SetText(text, true, SymbolateType.Default);
		}

		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			if (_textContent == null)
			{
				// Returns null rather than an empty string while there is no content.
				return null;
			}
			return _textContent.GetText(type, includeFormatting, includeCode, includeSpeech); //without xml declaration
		}

		public override void SetText(string text, bool isUserText, SymbolateType symbolateType)
		{
			// User text is converted to markup first; text that is not user text is assumed to
			// already be markup.
			if (isUserText)
			{
				SetMarkupText(TextContent.ConvertRawText(text), symbolateType);
			}
			else
			{
				SetMarkupText(text, symbolateType);
			}
		}
		#endregion

		#region Copying
		public override void IncrementReferences(MpsContext context)
		{
			base.IncrementReferences(context);
			if (_textContent != null)
			{
				// Media referenced inside the text is counted under this atom's reference path, in
				// addition to the atom-level references counted by the base.
				_textContent.IncrementReferences(context.MediaManager, GetRefPath());
			}
		}
		#endregion

		#region Public API
		// This is also used directly by symbolate for updating symbols on the fly.
		public void SetMarkupText(string text)
		{
			SetMarkupText(text, SymbolateType.Default);
		}

		public void SetMarkupText(string text, SymbolateType symbolateType)
		{
			if (_textContent == null)
			{
				// A no-op before content exists, for example on a label that has not been loaded
				// yet.
				return;
			}

			_textContent.Clear();
			bool bHasCode;
			bool bSymbolate = false;
			// Saves AlwaysSymbolate so it can be restored after the insert. Never therefore turns
			// content symbolation off for this one insertion only.
			bool bVarsComputed = _textContent.AlwaysSymbolate;

			// If anything was specified, that overrides Symbolate
			if (symbolateType == SymbolateType.Always)
			{
				bSymbolate = true;
			}
			else if (symbolateType == SymbolateType.Default && Symbolate)
			{
				if (!TextContent.ContainsButton(text))
				{
					bSymbolate = true;
				}
			}
			else if (symbolateType == SymbolateType.Never)
			{
				_textContent.AlwaysSymbolate = false;
			}
			// The content was cleared above, so this inserts into an empty document; the code flag
			// is not used here.
			_textContent.InsertText(text, null, out bHasCode);

			if (bSymbolate)
			{
				// SymbolateAll reads the just-inserted text back as plain text and rebuilds it as
				// symbol buttons.
				SymbolateAll();
			}
			// Restores the value saved before the Never branch could change it.
			_textContent.AlwaysSymbolate = bVarsComputed;

			// The inserted text replaced all lines, so the cached range is recomputed before the
			// box is regrown and the label redrawn.
			_startLine = _textContent.GetFirstLine();
			_endLine = _textContent.GetLastVisibleLine(_startLine);

			if (_autoGrow != AutogrowLabel.None)
			{
				RecalculateBoundingBox();
			}

			Invalidate();
		}

		public override TextFormatting GetTextFormattingStyle()
		{
			if (_textContent == null)
			{
				return GetBaseTextFormatting();
			}
			// The format at the first text position stands for the whole label.
			return _textContent.TextFormatAt(_textContent.StartPositionOf());
		}

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// A source that is not a Label is ignored entirely, including the common atom data
			// copied by the base.
			Label source = sourceAtom as Label;
			if (source == null)
			{
				return;
			}

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);	// Copy the common atom stuff

			// Dispose old Content
			if (_textContent != null)
			{
				// The old content is disposed before it is replaced by the clone.
				_textContent.Dispose();
			}

			// Copy the Object specific stuff
			_textContent = source._textContent.Clone() as TextContent;
			_textContent.Owner = this;

			_autoGrow = source.AutoGrow;
			_selectionType = source._selectionType;

			_startLine = _textContent.GetFirstLine();
			_endLine = _textContent.GetLastVisibleLine(_startLine);

			// The field is copied directly, bypassing the SymbolMode setter, so the cloned text is
			// not re-symbolated. The Defer registration the setter would make is done just below
			// instead.
			_labelSymbolMode = source.SymbolMode;

			// Register for the global symbolate change (for this copy)
			if (_labelSymbolMode == SymbolMode.Defer)
			{
				LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged += new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
			}

			// Copy the global symbolate setting
			_globalSymbolateSetting = source._globalSymbolateSetting;

			_symbolateLocation = source.SymbolateLoc;
			_symbolateSameWidth = source.SymbolateAllSameWidth;
			_symbolateSymHt = source.SymbolateHgt;
			_symbolateWhat = source._symbolateWhat;
			// The word list goes through CopySymbolateWords rather than being assigned directly
			// from the source.
			_symbolateWordList = SymbolateProperties.CopySymbolateWords(source._symbolateWordList);
		}
		#endregion

		#region Load
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			string text = null;
			string quickText = null;
			// Each element child is matched by name, case-insensitively. Unknown names are
			// ignored, and a later element overwrites what an earlier one set.
			XPathNodeIterator nodeSet = node.SelectChildren(XPathNodeType.Element);
			bool bHasQuickTextFormatting = false;
			TextFormatting quickTextFormatting = null;
			while (nodeSet.MoveNext())
			{
				//
				// This stuff was added for Test Editor
				//
				if (string.Equals(nodeSet.Current.Name, "quickText", StringComparison.OrdinalIgnoreCase))
				{
					// quickText is only used when there is no non-empty "text" element, per the
					// branches after the loop.
					quickText = nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty);
				}
				else if (string.Equals(nodeSet.Current.Name, "quickTextFormat", StringComparison.OrdinalIgnoreCase))
				{
					bHasQuickTextFormatting = true;
					quickTextFormatting = TextFormatting.Load(nodeSet.Current);
				}
				else if (string.Equals(nodeSet.Current.Name, XmlAttr_Text, StringComparison.OrdinalIgnoreCase))
				{
					text = nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty);
				}
				else if (string.Equals(nodeSet.Current.Name, "autoGrow", StringComparison.OrdinalIgnoreCase))
				{
					// Legacy boolean form: true means Both and false means None. The newer
					// "autoGrowLabel" element stores the full enum value.
					if (TextConverter.Bool(nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), false))
					{
						_autoGrow = AutogrowLabel.Both; // Width and Height
					}
					else
					{
						_autoGrow = AutogrowLabel.None;
					}
				}
				else if (string.Equals(nodeSet.Current.Name, "autoGrowLabel", StringComparison.OrdinalIgnoreCase))
				{
					// A value that does not parse falls back to None.
					_autoGrow = (AutogrowLabel)TextConverter.Enum(typeof(AutogrowLabel),
						nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), AutogrowLabel.None);
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolate", StringComparison.OrdinalIgnoreCase))
				{
					// Backwards compat with True/False.  New code writes "symbolMode", to match the atom property
					string atr = nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty);
					// Only the exact strings "False" and "True" are recognised; any other value
					// leaves the mode unchanged.
					if (atr == "False")
					{
						_labelSymbolMode = SymbolMode.Off;
					}
					else if (atr == "True")
					{
						_labelSymbolMode = SymbolMode.On;
					}
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolMode", StringComparison.OrdinalIgnoreCase))
				{
					// A value that does not parse falls back to Off.
					_labelSymbolMode = (SymbolMode)TextConverter.Enum(typeof(SymbolMode),
						nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), SymbolMode.Off);

					// Register for the global symbolate change, if necessary
					if (_labelSymbolMode == SymbolMode.Defer)
					{
						// A Defer label subscribes to global setting changes so
						// HandleGlobalSymbolateSettingChange can re-symbolate it later.
						LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged += new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
					}
				}
				else if (string.Equals(nodeSet.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					// The common atom properties are nested in a child element named after the
					// base type and loaded by the base class.
					base.Load(nodeSet.Current, bDisplay);
				}
				else if (string.Equals(nodeSet.Current.Name, "SelectionType", StringComparison.OrdinalIgnoreCase))
				{
					// Goes through the property so the Selectable capability is updated too.
					SelectionType = (AtomSelectType)TextConverter.Enum(typeof(AtomSelectType), 
						nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), AtomSelectType.None);
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolateLocation", StringComparison.OrdinalIgnoreCase))
				{
					// This and the other symbolate setters call Resymbolate, which does nothing
					// while _textContent is still null.
					SymbolateLoc = (SymbolateLocation)TextConverter.Enum(typeof(SymbolateLocation),
						nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), SymbolateLocation.OnTop);
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolateHeight", StringComparison.OrdinalIgnoreCase))
				{
					// A value that does not parse becomes 0.
					SymbolateHgt = TextConverter.Int(nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), 0);
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolateSameWidth", StringComparison.OrdinalIgnoreCase))
				{
					_symbolateSameWidth = TextConverter.Bool(nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty), false);
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolateWhat", StringComparison.OrdinalIgnoreCase))
				{
					string strSymbolateWhat = nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty);
					// Special exception for Label3 in layout FDRToggle - we had a WordsSelectedFromWordList that NEVER actually worked, but existed by
					// some miracle - we now pretend that it never existed.
					if (Enum.IsDefined(typeof(SymbolateWordType), strSymbolateWhat))
					{
						SymbolateWhat = (SymbolateWordType)TextConverter.Enum(typeof(SymbolateWordType), strSymbolateWhat, SymbolateWordType.All);
					}
				}
				else if (string.Equals(nodeSet.Current.Name, "symbolateWords", StringComparison.OrdinalIgnoreCase))
				{
					string words = nodeSet.Current.GetAttribute(XmlAttr_Value, string.Empty);
					if (string.IsNullOrEmpty(words))
					{
						SymbolateWords = null;
					}
					else
					{
						// The words are pipe-separated and each is trimmed, so "cat | dog" becomes
						// "cat" and "dog".
						string[] symWords = words.Split(new char[] { '|' });
						if (symWords != null)
						{
							SymbolateWords = new List<string>();
							for (int i = 0; i < symWords.Length; i++)
							{
								SymbolateWords.Add(symWords[i].Trim());
							}
						}
					}
				}
			}

			// The base format comes from the theme when available, so saved markup, which omits
			// the base style, picks up the current theme.
			TextFormatting baseFormat = GetBaseTextFormatting();
			// Load always happens before Display in this class now. Some day they should all be so.
			if (!string.IsNullOrEmpty(text))
			{
				if (_textContent == null)
				{
					// Existing content is reused. Otherwise new content starts Left and Top with
					// unit leading.
					_textContent = new TextContent(this, "", _boundingBox.Width, _boundingBox.Height, baseFormat, new ParaFormatting(1.0f, 1.0f, HorizontalJust.Left, 0.0f), VerticalJust.Top);
				}
				// The content is sized to the box, or to the auto-grow limits, before text is
				// inserted so the first layout uses the right width.
				ResizeContent();
				if (text != null)
				{
					bool hasCode;
					_textContent.InsertText(text, null, out hasCode);
					_startLine = _textContent.GetFirstLine();
					_endLine = _textContent.GetLastVisibleLine(_startLine);
				}
			}
			else if (!string.IsNullOrEmpty(quickText))
			{
				if (bHasQuickTextFormatting)
				{
					// quickText is built with its own saved format when present, otherwise with
					// the base format for both arguments.
					_textContent = new TextContent(this, _boundingBox.Width, _boundingBox.Height, quickText, baseFormat, quickTextFormatting);
				}
				else
				{
					_textContent = new TextContent(this, _boundingBox.Width, _boundingBox.Height, quickText, baseFormat, baseFormat);
				}
				// quickText content is read as having at least one paragraph with one line; start
				// and end both point at that first line.
				_startLine = _textContent.Paragraphs[0].Lines[0];
				_endLine = _startLine;
			}
			else
			{
				// Need to have something so delete menu enables
				if (_textContent == null)
				{
					// Every branch leaves _textContent non-null, which PatchFinalFont below and
					// many members without null checks depend on.
					_textContent = new TextContent(this, "", _boundingBox.Width, _boundingBox.Height, baseFormat, new ParaFormatting(1.0f, 1.0f, HorizontalJust.Left, 0.0f), VerticalJust.Top);
					ResizeContent();
				}
			}

			PatchFinalFont();

			return true;
		}

		private void PatchFinalFont()
		{
			// Hack to work around errors caused by auto closing tag generation in our author switchlet.
			// The computer said so, anyway. Removing the '/' from the auto added trailing symbol button tags deals with this.
			// This tries to work around any bonehead mistakes by making sure that trailing symbol chunks on a line match the
			// font of a prior chunk. Otherwise, if you edit the end of the text it will likely change fonts accidentally.
			foreach (Paragraph paragraph in _textContent.Paragraphs)
			{
				foreach (TextLine line in paragraph.Lines)
				{
					// Only lines of exactly two chunks are touched: one content chunk followed by
					// an end-of-paragraph marker. The marker takes the first chunk's format.
					if (line.Chunks.Count == 2)
					{
						ContentChunk chunk0 = line.NthChunk(0);
						ContentChunk chunk1 = line.NthChunk(1);
						if (chunk1 is EndOfParaChunk && chunk0.TextFormat != chunk1.TextFormat)
						{
							chunk1.TextFormat = chunk0.TextFormat;
						}
					}
				}
			}
		}
		#endregion

		#region Save
		private TextFormatting GetBaseTextFormatting()
		{
			// Uses the theme helper's formatting when one exists. Otherwise it calls the base
			// atom's style directly, not this class's override, so it never reads the content.
			ThemePropHelper helper = GetThemePropHelper();
			if (helper != null)
			{
				return helper.GetTextFormatting();
			}

			return base.GetTextFormattingStyle();
		}

		public override void Save(XmlWriter outputWriter)
		{
			// element
			outputWriter.WriteStartElement(XmlNode_Object);
			// Written from _currentVersion; Load does not read it.
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);

			// children
			outputWriter.WriteStartElement(XmlAttr_Text);
			// The base style is left out of the saved markup; Load rebuilds it from
			// GetBaseTextFormatting.
			outputWriter.WriteAttributeString(XmlAttr_Value, _textContent.GetMarkUpMinusBaseStyle());
			outputWriter.WriteEndElement();

			// Need to save this and restore it after save, because the output gets modified during save
			TextFormatting baseFormat = _textContent.BaseTextFormat;

			// This stuff was added for Test Editor
			if (_textContent.CanSaveAsQuickText())
			{
				outputWriter.WriteStartElement("quickText");
				outputWriter.WriteAttributeString(XmlAttr_Value, _textContent.MakeQuickText());
				outputWriter.WriteEndElement();

				outputWriter.WriteStartElement("quickTextFormat");

				// The format at the first position is saved as the quickText format, matching how
				// Load rebuilds the quickText content.
				TextFormatting tf = _textContent.TextFormatAt(_textContent.StartPositionOf());
				tf.Save(outputWriter);
				outputWriter.WriteEndElement();
			}

			outputWriter.WriteStartElement("autoGrowLabel");
			outputWriter.WriteAttributeString(XmlAttr_Value, _autoGrow.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolMode");
			outputWriter.WriteAttributeString(XmlAttr_Value, _labelSymbolMode.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("SelectionType");
			outputWriter.WriteAttributeString(XmlAttr_Value, _selectionType.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolateLocation");
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateLoc.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolateHeight");
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateHgt.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolateWhat");
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateWhat.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolateWords");
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateProperties.SymbolateWordsString(SymbolateWords));
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolateSameWidth");
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateAllSameWidth.ToString());
			outputWriter.WriteEndElement();

			// The base atom data is written as a child of the label element, which is where Load's
			// base branch looks for it.
			base.Save(outputWriter);


			outputWriter.WriteEndElement();

			// Puts back the base format captured before saving, undoing any change the save calls
			// made to it.
			_textContent.BaseTextFormat = baseFormat;
		}
		#endregion

		#region Off to the races
		private bool _showSelected;
		private SymButtonChunk _symbolChunk;

		public override bool ContainsLocalPoint(Point point)
		{
			if (!base.ContainsLocalPoint(point))
			{
				return false;
			}

			// Outside Use mode the whole box is hit-testable.
			if (Mode != ApplicationMode.Use)
			{
				return true;
			}

			// In Use mode a Content-selection label only responds over its padded text extent;
			// other selection types use the whole box.
			return _selectionType != AtomSelectType.Content || PointInText(point);
		}

		/// <summary>
		/// Our only opportunity (that I can see) to catch text selection "events".
		/// </summary>
		/// <param name="e">Mouse event args</param>
		public override void OnMouseUp(MouseEventArgs e)
		{
			if (_selectionType == AtomSelectType.None)
			{
				return;	// We don't handle mouse up
			}

			// If we're selecting rectangle, or we're selecting content and we're within our content... raise event!!
			if (_selectionType == AtomSelectType.Rectangle ||
				(_selectionType == AtomSelectType.Content && PointInText(new Point(e.X, e.Y))))
			{
				HandleEvent(ScriptEventType.Selected);
			}
		}

		public override void DiscoverExportDependencies(IExportDiscovery exportDiscovery)
		{
			_textContent.DiscoverExportDependencies(exportDiscovery);
			base.DiscoverExportDependencies(exportDiscovery);
		}

		public void ResizeContent()
		{
			if (_textContent == null)
			{
				return;
			}

			float wd, hgt;
			// The extent depends on AutoGrow; Resize then reflows the lines into it, which
			// invalidates the cached line range.
			GetContentExtent(out wd, out hgt);
			_textContent.Resize(wd, hgt);

			_startLine = _textContent.GetFirstLine();
			_endLine = _textContent.GetLastVisibleLine(_startLine);
		}

		public void GetTextExtent(out float wd, out float hgt)
		{
			if (_textContent == null)
			{
				wd = hgt = 0;
				return;
			}
			// Reports the laid-out size of all text, not the box size.
			_textContent.GetFullExtent(out wd, out hgt);
		}

		public Rectangle GetTextExtent()
		{
			return GetTextExtent(false);
		}

		public void GetContentExtent(out float wd, out float hgt)
		{
			// A growing dimension is laid out against the space left to the parent's edge, and a
			// fixed one against the box. For example, Width with a parent 800 wide and X at 150
			// lays text out 650 wide at the box height.
			switch(_autoGrow)
			{
				case AutogrowLabel.Width:
					wd = MaxWidth();
					hgt = _boundingBox.Height;
					break;

				case AutogrowLabel.Height:
					wd = _boundingBox.Width;
					hgt = MaxHeight();
					break;

				case AutogrowLabel.Both:
					wd = MaxWidth();
					hgt = MaxHeight();
					break;

				default:
					wd = _boundingBox.Width;
					hgt = _boundingBox.Height;
					break;
			}
		}

		int MaxWidth()
		{
			if (Parent == null)
			{
				return noBoundingBoxWd;
			}
			// Space from the label's left edge to the parent's right edge.
			return Parent.ClientRect.Width - BoundingBox.X;
		}

		int MaxHeight()
		{
			if (Parent == null)
			{
				return noBoundingBoxHgt;
			}
			// Without a parented symbolate button, height is measured from the label's top to the
			// parent's bottom.
			if (_symbolateButton == null || _symbolateButton.Parent == null)
			{
				return Parent.ClientRect.Height - BoundingBox.Y;
			}
			else
			{
				// Otherwise both origins are mapped to screen coordinates and their difference is
				// taken from the button parent's height. For example, a content origin at y 100,
				// the label at y 160 and a client height of 400 give 340.
				Point contentOrigin = new Point(0, 0);
				_symbolateButton.Parent.LocalToScreen(ref contentOrigin);
				Point labelOrigin = new Point(0, 0);
				LocalToScreen(ref labelOrigin);

				return _symbolateButton.Parent.ClientRect.Height - (labelOrigin.Y - contentOrigin.Y);
			}
		}

		public Button SymbolateButton
		{
			get
			{
				return _symbolateButton;
			}
			set
			{
				_symbolateButton = value;
			}
		}

		protected override void OnDraw(AtomDC dc)
		{
			// Drawing is suppressed while the in-place editor is open, since the editor draws the
			// text instead.
			if (_suppressDraw)
			{
				return;
			}

			Rectangle rect = LocalRect;

			// IsBlank reads _textContent, so the null case is tested first; without content the
			// placeholder takes the theme's font and is centred.
			if (_textContent == null || IsBlank())
			{
				if (Mode != ApplicationMode.Use)
				{
					System.Drawing.Font baseFont = _textContent != null ? Font : _mainWindow.Theme.DefaultTextFormatting.FontDescr.GetFont();
					// The placeholder font is fetched from SystemFontManager by the base font's
					// name and size.
					System.Drawing.Font font = SystemFontManager.GetFont(baseFont.Name, baseFont.Size);
					HorizontalJust placeHJust = _textContent != null ? _textContent.HorzJust : HorizontalJust.Center;
					VerticalJust placeVJust = _textContent != null ? _textContent.VJust : VerticalJust.Center;

					// Disabled labels draw the placeholder in light gray.
					Color color = Enabled ? Color.FromArgb(1, 1, 1) : System.Drawing.Color.LightGray;

					StringFormat sf = new StringFormat();
					// Left and Top keep the StringFormat defaults; only Center and Right or Bottom
					// are set explicitly.
					if (placeHJust == HorizontalJust.Center)
					{
						sf.Alignment = StringAlignment.Center;
					}
					else if (placeHJust == HorizontalJust.Right)
					{
						sf.Alignment = StringAlignment.Far;
					}
					if (placeVJust == VerticalJust.Center)
					{
						sf.LineAlignment = StringAlignment.Center;
					}
					else if (placeVJust == VerticalJust.Bottom)
					{
						sf.LineAlignment = StringAlignment.Far;
					}
					// The placeholder word is drawn only outside Use mode, so a blank label shows
					// nothing at run time.
					dc.Graphics.DrawString("Label", font, new SolidBrush(color), rect, sf);
				}
			}
			else
			{
				if (_showSelected)	// set by PanelLabel.SelectText
				{
					// The whole-text highlight replaces any spoken-text highlights on each paint
					// while this flag is on.
					ClearHighlights();
					AddToHighlights(_textContent.StartPositionOf(), _textContent.EndPositionOf(), TTSRangeHighlightType.WordBackground, Color.Transparent);
				}

				// Draws only the cached line range. _highlights may still be null if nothing has
				// created the list yet.
				_textContent.Draw(dc, rect.X, rect.Y, _startLine, _endLine, _highlights);
			}

			if (!Visible && Mode != ApplicationMode.Use)
			{
				// In design mode a hidden label still gets an outline so it can be found.
				ThemeHelper.DrawHiddenRect(dc.Graphics, LocalRect);
			}
		}

		// this checks for the initial content of a panel, which looks like an empty paragraph
		private bool IsBlank()
		{
			// Blank means a single line that is either empty or holds only an end-of-paragraph
			// marker.
			TextLine firstLine = _textContent.GetFirstLine();

			if (firstLine == _textContent.GetLastLine())
			{
				if (firstLine.Chunks.Count == 0 || (firstLine.Chunks.Count == 1 && firstLine.Chunks[0] is EndOfParaChunk))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasContent()
		{
			if (_textContent == null)
			{
				return false;
			}
			// Any non-empty text markup, including code and speech, counts as content.
			string text = _textContent.GetText(null, null, GetTextType.TextMarkup, false, true, true);
			return text != null && text.Length > 0;
		}

		private void UpdateFormat()
		{
			// Common tail after any formatting change: refresh the cached lines, regrow the box if
			// needed, then redraw.
			_startLine = _textContent.GetFirstLine();
			_endLine = _textContent.GetLastVisibleLine(_startLine);

			if (_autoGrow != AutogrowLabel.None)
			{
				RecalculateBoundingBox();
			}

			Invalidate();
		}

		public void SetTextFormat(TextFormatting tf)
		{
			// Applies the format from the first to the last text position.
			_textContent.SetTextFormat(_textContent.StartPositionOf(), _textContent.EndPositionOf(), tf);
			UpdateFormat();
		}

		public void AppendText(string text)
		{
			bool hasCode = false;
			// Inserts at the position InsertText picks for a null argument; afterwards the same
			// refresh as SetMarkupText runs.
			_textContent.InsertText(text, null, out hasCode);

			_startLine = _textContent.GetFirstLine();
			_endLine = _textContent.GetLastVisibleLine(_startLine);

			if (_autoGrow != AutogrowLabel.None)
			{
				RecalculateBoundingBox();
			}

			Invalidate();
		}

		public void AppendRawText(string text)
		{
			// Raw text is converted to markup first, as SetText does for user text.
			AppendText(TextContent.ConvertRawText(text));
		}

		private void RecalculateBoundingBox()
		{
			float wd, hgt;
			// With AutoGrow None both branches below fall back to the box size, so the box is
			// reassigned unchanged.
			if (_autoGrow != AutogrowLabel.None)
			{
				_textContent.GetFullExtent(out wd, out hgt);
			}
			else
			{
				wd = hgt = 0;
			}

			if (_autoGrow == AutogrowLabel.Both || _autoGrow == AutogrowLabel.Width)
			{
				// Clamped to the available width. For example, text 720.3 wide with MaxWidth 650
				// gives 650.
				wd = Math.Min(wd, MaxWidth());
			}
			else
			{
				wd = _boundingBox.Width;
			}

			if (_autoGrow == AutogrowLabel.Both || _autoGrow == AutogrowLabel.Height)
			{
				hgt = Math.Min(hgt, MaxHeight());
			}
			else
			{
				hgt = _boundingBox.Height;
			}

			// Adds 0.5 before truncating to round to the nearest pixel, so a width of 120.6
			// becomes 121.
			BoundingBox = new Rectangle(_boundingBox.X, _boundingBox.Y, (int)(wd + 0.5f), (int)(hgt + 0.5f));
		}

		public override bool DoesTheTextFit(int inSoManyLines)
		{
			// A positive line limit is checked first. With 3 lines and a limit of 2 the answer is
			// false without measuring; 0 or less skips this check.
			if (inSoManyLines > 0 && _textContent.GetTotalLines() > inSoManyLines)
			{
				return false;
			}

			float wd, hgt; 
			_textContent.GetFullExtent(out wd, out hgt);
			// Otherwise the text fits only if its full extent is within the box on both axes.
			return (wd <= _boundingBox.Width && hgt <= _boundingBox.Height);
		}

		public bool HasCode()
		{
			return _textContent.HasCode();
		}

		public override void RecomputeCode()
		{
			ExecuteCode();
		}

		public void ExecuteCode()
		{
			// Code is executed only when the content has some. Evaluating it can change the text,
			// so the cached lines are refreshed.
			if (_textContent.HasCode())
			{
				bool hasCode;
				_textContent.ExecuteCode(out hasCode);

				_startLine = _textContent.GetFirstLine();
				_endLine = _textContent.GetLastVisibleLine(_startLine);

				Invalidate();
			}
		}
		#endregion

		#region Event Handlers
		#region EditInPlace event handlers
		void DisposeEditor()
		{
			if (_editor == null)
			{
				return;
			}

			// The handler is removed under the same condition under which EditInPlace added it.
			if (_symbolateButton != null)
			{
				_editor.TextChanged -= new MessageWindow.TextChangeHandler(LabelEditor_TextChanged);
			}

			// The editor is detached from its parent before it is disposed.
			_editor.Parent = null;
			_editor.Dispose();
			_editor = null;
		}

		protected override bool WantHiddenBorder 
		{
			get
			{
				// The hidden border is drawn only while no editor is open.
				return _editor == null;
			}
		}

		public override void ClientCursor(Point p, bool bInDesignMode, ref System.Windows.Forms.Cursor cursor, ref bool bInEditableArea)
		{
			if (bInDesignMode)
			{
				// In design mode the I-beam and the editable flag apply only over the padded text
				// extent.
				bInEditableArea = PointInText(p);
				if (bInEditableArea)
				{
					cursor = Cursors.IBeam;
				}
			}
			else
			{
				if (HasCapability(Capability.Selectable))
				{
					// At run time a Selectable label shows a hand cursor; other labels use the
					// base cursor.
					cursor = Cursors.Hand;
				}
				else
				{
					base.ClientCursor(p, bInDesignMode, ref cursor, ref bInEditableArea);
				}
			}
		}

		public override bool CanExecute()
		{
			return CanExecute(false);
		}

		public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
		{
			if (eCmd == EditInPlaceCmd.Start)
			{
				// Any earlier editor is disposed first so only one exists at a time.
				DisposeEditor();
				_editor = new LabelEditor(_mainWindow, this);

				float xPos, yPos;
				ContentChunk chunk;
				// The caret is placed at the text position nearest the click.
				TextPosition pos = _editor.XYToPosition(p.X, p.Y, true, out chunk, out xPos, out yPos);
				_editor.MoveTo(pos);

				if (_symbolateButton != null)
				{
					// Hook up change event for resizing, if necessary
					_editor.TextChanged += new MessageWindow.TextChangeHandler(LabelEditor_TextChanged);
					// Line count baseline that LabelEditor_TextChanged compares against to decide
					// when to resize the button.
					_numEditorLines = _editor.NumberOfLines();
				}

				// The label hides itself and stops drawing while the editor shows the text;
				// FinishEditInPlace reverses both.
				Visible = false;
				_suppressDraw = true;
			}
			else
			{
				FinishEditInPlace(eCmd);
			}
			return _editor;
		}

		// This is internal since the symbolate atom wants to call back to us when they deactivate
		internal void FinishEditInPlace(EditInPlaceCmd eCmd)
		{
			if (_editor == null)
			{
				return;
			}

			// Only Finish commits the editor's markup back to the label; any other command leaves
			// the label's text as it was.
			if (eCmd == EditInPlaceCmd.Finish && _editor.TextContent != null)
			{
				SetMarkupText(_editor.GetText(GetTextType.DocumentMarkup, true, true, true));
			}

			// The editor is given the command before it is disposed.
			_editor.EditInPlace(eCmd, Point.Empty);
			DisposeEditor();

			_mainWindow.DiscoverTextFocus();

			Visible = true;
			_suppressDraw = false;
		}

		// Changing width/height of label will cause text flow to happen
		private int _numEditorLines;
		private bool _suppressResizingContent = false;

		private void LabelEditor_TextChanged(object sender)
		{
			int numLines = _editor.NumberOfLines();

			// Only a change in line count resizes the button, so typing within a line does no
			// resizing work.
			if (_numEditorLines == numLines)
			{
				return;
			}

			_numEditorLines = numLines;

			float wd;
			float hgt;
			// The editor's content, not the label's, is measured because it holds the text being
			// typed.
			_editor.TextContent.GetFullExtent(out wd, out hgt);

			// Suppressed so the label does not reflow its own content while the button resizes
			// around it.
			_suppressResizingContent = true;
			_symbolateButton.ResizeDuringSymbolate(hgt);

			// because author is buggy and will draw editor incorrectly after resize until it is forced to redraw fully
			// and to avoid all redraw shenanigans... this was way easier than figuring out how to make the editor redraw properly
			Visible = false;
			_suppressResizingContent = false;
		}
		#endregion EditInPlace event handlers

		#region Drag & drop event handlers
		/// <summary>
		/// Called during a drag and drop operation when the mouse enters this atom.
		/// </summary>
		/// <param name="e">Arguments from the event raised by the framework</param>
		public override void OnDragEnter(DragEventArgs e)
		{
			DataObjectHelper dataHelper = new DataObjectHelper(e.Data);
			// Copy is offered only for data carrying text and only when no system dialog is open.
			e.Effect = _mainWindow.InSystemDialog() || !dataHelper.HasText() ? DragDropEffects.None : DragDropEffects.Copy;
		}

		public override void OnDragDrop(DragEventArgs e)
		{
			if (_mainWindow.InSystemDialog())
			{
				return;
			}

			Page page = PageOf();
			if (page == null)
			{
				return;
			}

			// The page edit is bracketed by pre and post notifications named "Drag & Drop".
			MainWindowHost.OnPrePageEdit(page, "Drag & Drop");

			DataObjectHelper dataHelper = new DataObjectHelper(e.Data);
			string data = dataHelper.GetTextContent();
			if (data == null || data.Length == 0)
			{
				return;
			}

			// The dropped text is treated as user text and replaces the whole content.
			SetText(data, true, SymbolateType.Default);

			MainWindowHost.OnPostPageEdit(page, "Drag & Drop");
		}
		#endregion
		#endregion

		#region Virtual function implementations
		public bool ParentPointInText(Point p)
		{
			// Converts from parent coordinates to local ones by subtracting the box origin. For
			// example, (210, 90) with the box at (200, 80) becomes (10, 10).
			p.X = p.X - BoundingBox.X;
			p.Y = p.Y - BoundingBox.Y;
			return PointInText(p);
		}

		// Used by ContainsLocalPoint to speed up, but also by PointInText to decide text selection
		Rectangle GetTextExtent(bool forSelect)
		{
			if (_textContent == null)
			{
				// Without content an empty rectangle is returned, so nothing hit-tests as text.
				return new Rectangle();
			}
			Rectangle rect = ClientRect;
			float wd, hgt; 
			_textContent.GetFullExtent(out wd, out hgt);
			int width = (int)(wd + 0.5);
			int height = (int)(hgt + 0.5);
			if (forSelect)
			{
				// For selection the text width is padded by 4 and held to at least 10, and the
				// client rect to at least 10 wide, so short or empty text stays clickable.
				width += 4;
				if (width < 10)
				{
					width = 10;
				}
				if (rect.Width < 10)
				{
					rect.Width = 10;
				}
			}

			// When the text is shorter than the client rect, the rect is shrunk to the text and
			// shifted by the vertical justification. For example, a rect 100 high with text height
			// 20.6, which rounds to 21, and Center gives Y plus 39 and height 21.
			if (height < rect.Height)
			{
				VerticalJust vJust = _textContent.VJust;
				if (vJust == VerticalJust.Center)
				{
					rect.Y += (rect.Height - height)/2;
				}
				else if (vJust == VerticalJust.Bottom)
				{
					rect.Y += (rect.Height - height);
				}
				rect.Height = height;
			}

			// Same for width. For example, a rect 200 wide, text width 50.4 rounding to 50, padded
			// to 54 for selection, and Right justification gives X plus 146 and width 54.
			if (width < rect.Width)
			{
				HorizontalJust hJust = _textContent.HorzJust;
				if (hJust == HorizontalJust.Center)
				{
					rect.X += (rect.Width - width)/2;
				}
				else if (hJust == HorizontalJust.Right)
				{
					rect.X += (rect.Width - width);
				}
				rect.Width = width;
			}
			return rect;
		}

		private bool PointInText(Point p)
		{
			return GetTextExtent(true).Contains(p);
		}

		bool _disposed;
		protected override void Dispose(bool disposing)
		{
			// Base disposal runs first. _disposed keeps the cleanup below from running twice.
			base.Dispose(disposing);
			if (!_disposed)
			{
				if (disposing)
				{
					if (_textContent != null)
					{
						_textContent.Dispose();
						_textContent = null;
					}
					if (_editor != null)
					{
						_editor.Dispose();
						_editor = null;
					}

					// Unregister for the global symbolate change
					if (_labelSymbolMode == SymbolMode.Defer)
					{
						LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged -= new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
					}
				}
				_disposed = true;
			}
		}

		public override void ParentSubClassIdChanged()
		{
			if (_textContent != null)
			{
				// A changed parent subclass can change the theme base formatting, so it is rebuilt
				// before redraw.
				ResetTextFormatting(GetBaseTextFormatting());
			}
			base.ParentSubClassIdChanged();
			Invalidate();
		}

		// Change base format and make sure startLine and endLine stay pointing to same text. Not clear how to do this better.
		private void ResetTextFormatting(TextFormatting format)
		{
			// The start line is recorded as a paragraph index and offset, because resetting the
			// base format rebuilds lines and the old line object would no longer be drawn. For
			// example, paragraph 2 at offset 40 is mapped back to whichever new line holds that
			// text.
			int paraIdx = 0;
			int offset = 0;

			if (_startLine != null)
			{
				TextPosition startPos = _startLine.StartPositionOf();
				Paragraph paragraph;
				_textContent.PositionToParaOffset(startPos, out paragraph, out offset);
				paraIdx = startPos.ParaIdx;
			}

			_textContent.ResetBaseTextFormatting(format);

			if (_startLine == null)
			{
				// With no previous start line, drawing starts at the first line.
				_startLine = _textContent.GetFirstLine();
			}
			else
			{
				TextPosition startPos = TextContent.ParaOffsetToPosition(_textContent.NthParagraph(paraIdx), offset);
				_startLine = _textContent.LineFromPosition(startPos);
			}

			_endLine = _textContent.GetLastVisibleLine(_startLine);
		}

		#region Debugging aids
		public override string ToString()
		{
			// Debug text showing type, name and the content's own string form.
			return GetType().Name + " (" + Name + ") \"" + _textContent + "\"";
		}
		#endregion
		#endregion

		#region Symbolate

		public void SymbolateAll()
		{
			// The plain text is captured before Clear empties the content; everything is rebuilt
			// from it.
			string text = GetText(GetTextType.Plain, false, false, false);
			_textContent.Clear();

			SymbolReference symRef;
			// A media manager is passed only in Use mode; in other modes the lookup gets null.
			if (Mode == ApplicationMode.Use)
			{
				symRef = LWDataManager.GetBestSymbolRef(text, SymbolateWhat, SymbolateWords, this.MainWindow.MediaManager);
			}
			else
			{
				symRef = LWDataManager.GetBestSymbolRef(text, SymbolateWhat, SymbolateWords, null);
			}
			// If one symbol matches the whole text, a single button covers it. Otherwise the text
			// is split into chunks and each chunk gets its own lookup.
			if (symRef != null)
			{
				_textContent.InsertSymButton(text, symRef, SymbolateHgt, _textContent.EndPositionOf(), null, null);
			}
			else
			{
				while (TextContent.GetTextChunk(ref text, out string chunk, out bool isNewLine))
				{
					if (chunk != null)
					{
						// Chunks holding line breaks are inserted as text with each newline turned
						// into a paragraph marker.
						if (chunk.Contains("\n"))
						{
							bool hasCode;
							_textContent.InsertText(chunk.Replace("\n", "{:p}"), _textContent.EndPositionOf(), out hasCode);
						}
						else
						{
							if (Mode == ApplicationMode.Use)
							{
								symRef = LWDataManager.GetBestSymbolRef(chunk, SymbolateWhat, SymbolateWords, this.MainWindow.MediaManager);
							}
							else
							{
								symRef = LWDataManager.GetBestSymbolRef(chunk, SymbolateWhat, SymbolateWords, null);
							}
							// Each remaining chunk becomes a button even when the lookup found
							// nothing, in which case symRef is null here.
							_textContent.InsertSymButton(chunk, symRef, SymbolateHgt, _textContent.EndPositionOf(), null, null);
						}
					}
				}
			}
			// The lines were all replaced, so the cached range is refreshed before redraw.
			_startLine = _textContent.GetFirstLine();
			_endLine = _textContent.GetLastVisibleLine(_startLine);

			Invalidate();
		}

		public void DesymbolateAll()
		{
			string text = GetText(GetTextType.Plain, false, false, false);
			// Reinserts the plain text through Text, which uses Default symbolation. Callers
			// switch Symbolate off first so this produces ordinary text.
			Text = text;
		}

		private bool _globalSymbolateSetting;

		#region Handle global symbolate setting
		private void HandleGlobalSymbolateSettingChange(object sender, PropertyChangedEventArgs e)
		{
			// The cached setting is refreshed on every notification. Only Defer labels with
			// content act on the change.
			_globalSymbolateSetting = LWDataManager.Settings.GetBoolean("MsgWndUseSymbols", false);

			if (_labelSymbolMode == SymbolMode.Defer && _textContent != null)
			{
				_textContent.AlwaysSymbolate = _globalSymbolateSetting;

				if (_globalSymbolateSetting)
				{
					// Leading is computed from the current first line before the text is rebuilt
					// as symbols.
					int leading = SymbolateLeading;
					_textContent.SetLineLeading(null, null, leading);
					_textContent.SetParaLeading(null, null, leading);
					SymbolateAll();
				}
				else
				{
					// Leading goes back to 1 for both lines and paragraphs when symbols are
					// removed.
					_textContent.SetLineLeading(null, null, 1);
					_textContent.SetParaLeading(null, null, 1);
					DesymbolateAll();
				}
			}
		}

		public bool Symbolate
		{
			get
			{
				// On and Off are absolute. For Defer the final expression yields the cached global
				// setting, and any other mode value yields true.
				if (_labelSymbolMode == SymbolMode.On)
				{
					return true;
				}
				else if (_labelSymbolMode == SymbolMode.Off)
				{
					return false;
				}
				else
				{
					return _labelSymbolMode != SymbolMode.Defer || _globalSymbolateSetting;
				}
			}
		}
		#endregion

		private SymbolMode _labelSymbolMode;
		public SymbolMode SymbolMode
		{
			get
			{
				return _labelSymbolMode;
			}
			set
			{
				_labelSymbolMode = value;

				// Register for the global symbolate change, if necessary
				if (_labelSymbolMode == SymbolMode.Defer)
				{
					LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged += new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
				}
				else
				{
					LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged -= new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
				}

				// Update text
				if (_textContent != null)
				{
					// The new mode is applied to the existing text right away, symbolating or
					// desymbolating it along with the matching leading.
					_textContent.AlwaysSymbolate = Symbolate;
					if (Symbolate)
					{
						int leading = SymbolateLeading;
						_textContent.SetLineLeading(null, null, leading);
						_textContent.SetParaLeading(null, null, leading);
						SymbolateAll();
					}
					else
					{
						_textContent.SetLineLeading(null, null, 1);
						_textContent.SetParaLeading(null, null, 1);
						DesymbolateAll();
					}
				}
			}
		}

		private int SymbolateLeading
		{
			get
			{
				if (_textContent == null)
				{
					return 20;
				}
				// Four fifths of the first line's rounded height, using integer arithmetic. For
				// example, 25.3 rounds to 25, then 25 times 4 is 100, and 100 divided by 5 gives
				// 20, the same value returned when there is no content.
				return (int)(_textContent.GetFirstLine().GetHeight() + 0.5f) * 4 / 5;	// Never change text content height if we're explicitly leading them
			}
		}

		// Symbolate options are used by both the label atom (for storage)
		// and the symbolate atom itself for display
		public int SymbolateHgt
		{
			get
			{
				return _symbolateSymHt;
			}
			set
			{
				_symbolateSymHt = value;
				// Passing false re-lays out existing symbols without looking them up again; only a
				// change in which words get symbols passes true.
				Resymbolate(false);
			}
		}

		private SymbolateLocation _symbolateLocation;
		public SymbolateLocation SymbolateLoc
		{
			get
			{
				return _symbolateLocation;
			}
			set
			{
				_symbolateLocation = value;
				Resymbolate(false);
			}
		}

		private bool _symbolateSameWidth;
		public bool SymbolateAllSameWidth
		{
			get
			{
				return _symbolateSameWidth;
			}
			set
			{
				_symbolateSameWidth = value;
				Resymbolate(false);
			}
		}

		private List<string> _symbolateWordList;
		private SymbolateWordType _symbolateWhat;
		public SymbolateWordType SymbolateWhat
		{
			get
			{
				return _symbolateWhat;
			}
			set
			{
				_symbolateWhat = value;
				Resymbolate(true);
			}
		}
		public List<string> SymbolateWords
		{
			get
			{
				return _symbolateWordList;
			}
			set
			{
				_symbolateWordList = value;
				// The word list matters only for list-based modes, so symbols are fetched again
				// only then.
				if (SymbolateWhat == SymbolateWordType.WordsOnList || SymbolateWhat == SymbolateWordType.WordsNotOnList)
				{
					Resymbolate(true);
				}
			}
		}


		public SymbolateProperties SymbolateProps
		{
			get
			{
				return new SymbolateProperties(this);
			}
			set
			{
				// Compared before the fields are overwritten, so the new values are checked
				// against the current ones.
				bool props = DoSymbolsChange(value);
				_symbolateSymHt = value.height;
				_symbolateLocation = value.location;
				_symbolateSameWidth = value.symsAllSameWidth;
				_symbolateWordList = value.wordList;
				_symbolateWhat = value.symbolateWhat;

				// Symbols are fetched again only when the word selection changed; height, location
				// and width changes just re-lay out.
				Resymbolate(props);
			}
		}

		/// <summary>
		/// True when the new properties would pick different words. A mode change always counts.
		/// Outside list modes, nothing else matters.
		/// </summary>
		private bool DoSymbolsChange(SymbolateProperties props)
		{
			if (_symbolateWhat != props.symbolateWhat)
			{
				return true;
			}

			if (_symbolateWhat != SymbolateWordType.WordsOnList && _symbolateWhat != SymbolateWordType.WordsNotOnList)
			{
				return false;
			}

			if (_symbolateWordList == null)
			{
				return props.wordList != null;
			}
			else if (props.wordList == null)
			{
				return true;
			}

			// Lists of different length differ. Otherwise each current word must appear in the new
			// list, so order is ignored: "a", "b" and "b", "a" compare equal.
			if (_symbolateWordList.Count != props.wordList.Count)
			{
				return true;
			}

			foreach (string word in _symbolateWordList)
			{
				if (!props.wordList.Contains(word))
				{
					return true;
				}
			}
			return false;
		}

		private void Resymbolate(bool refetchSymbol)
		{
			if (_textContent != null)
			{
				// Re-lays out symbol buttons, fetching symbols again if asked, then refreshes the
				// cached lines and redraws.
				_textContent.Resymbolate(refetchSymbol);
				_startLine = _textContent.GetFirstLine();
				_endLine = _textContent.GetLastVisibleLine(_startLine);
				Invalidate();
			}
		}
		#endregion
 
		#region Temporarily accessible for TestEditor (until it becomes server driven). Not like they are private.
		public override int PropertySymbolateHgt
		{
			get
			{
				return SymbolateHgt;
			}
			set
			{
				SymbolateHgt = value;
			}
		}

		public override SymbolateLocation PropertySymbolateLoc
		{
			get
			{
				return SymbolateLoc;
			}
			set
			{
				SymbolateLoc = value;
			}
		}

		public override SymbolateWordType PropertySymbolateWhat
		{
			get
			{
				return SymbolateWhat;
			}
			set
			{
				SymbolateWhat = value;
			}
		}
 
		public override List<string> PropertySymbolateWords
		{
			get
			{
				return SymbolateWords;
			}
			set
			{
				SymbolateWords = value;
			}
		}
 
		public override int PropertyLineLeading
		{
			get
			{
				// The leading at the first text position, truncated to int, stands for the whole
				// label.
				return (int)_textContent.ParaFormatAt(_textContent.StartPositionOf()).LineLeading;
			}
			set
			{
				// Line and paragraph leading are both set to the same value.
				_textContent.SetLineLeading(null, null, value);
				_textContent.SetParaLeading(null, null, value);
				UpdateFormat();
			}
		}
 
		public override void DoSymbolateAll()
		{
			// The setter already symbolates existing content; SymbolateAll then runs once more.
			this.SymbolMode = SymbolMode.On;
			SymbolateAll();
		}

		public override void DoDesymbolateAll()
		{
			this.SymbolMode = SymbolMode.Off;
			DesymbolateAll();
		}
		#endregion

		#region TTS highlighting
		public override void ReadAndHighlightYourText(TTSHighlightType hType, TTSRangeHighlightType highlightStyle1, Color highlightColor1, TTSRangeHighlightType highlightStyle2, Color highlightColor2, SoundFinishedCallback finishedCallback)
		{
			// The speaking text is taken before highlights are cleared; its positions are what the
			// bookmark callback walks.
			string text = _textContent.GetSpeakingText(null, null);
			ClearHighlights();
			if (hType == TTSHighlightType.None)
			{
				// No highlighting means no bookmark info, so HighlightCallback is never called.
				AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, text, true, false, null, finishedCallback);
			}
			else
			{
				// HighlightCallback receives a Start, then one Word per spoken word, then End, and
				// moves the highlight along the text.
				TTSBookmarkInfo info = new TTSBookmarkInfo(hType, highlightStyle1, highlightColor1, highlightStyle2, highlightColor2, new TTSBookmarkCallback(HighlightCallback));
				AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, text, true, false, info, finishedCallback);
			}
		}

		#region TTS highlighting
		/// <summary>
		/// Start of the word currently highlighted, advanced with each Word bookmark.
		/// </summary>
		private TextPosition _currentWordPos;
		/// <summary>
		/// Position just past the last word found, or null when the next word's start is not yet
		/// known.
		/// </summary>
		private TextPosition _currentWordEnd;
		/// <summary>
		/// Null until ClearHighlights creates it, and set back to null by the End bookmark.
		/// AddToHighlights requires it to exist.
		/// </summary>
		private List<TextHighlightRange> _highlights;

		private void HighlightCallback(TTSBookmarkCallbackType type, string bookmark, TTSBookmarkInfo info)
		{
			if (_textContent == null)
			{
				return;
			}

			if (type == TTSBookmarkCallbackType.Start)
			{
				// Start resets the walk to the beginning of the text and forgets any symbol
				// highlight.
				_currentWordPos = _textContent.StartPositionOf();
				_currentWordEnd = null;
				_symbolChunk = null;
			}
			else if (type == TTSBookmarkCallbackType.Word)
			{
				ClearHighlights();

				// We actually receive bookmark messages along with audio, so if we have time to find the end of the previous word we will.
				if (_currentWordEnd != null)
				{
					// Continues after the previous word instead of searching from the start again.
					_currentWordPos = _textContent.NextPosition(_currentWordEnd);
					_currentWordEnd = null;
				}

				if (_currentWordPos == null)
				{
					return;
				}

				// Snaps to the start of the next word, so spaces and punctuation between words are
				// skipped.
				_currentWordPos = _textContent.MoveToStartOfWord(_currentWordPos, true);

				if (_currentWordPos != null)
				{
					if (info.Type == TTSHighlightType.Word)
					{
						// Word mode highlights just the word. The end is then moved one position
						// past it so the next bookmark starts after it.
						_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
						if (_currentWordEnd == null)
						{
							return;
						}
						AddToHighlights(_currentWordPos, _currentWordEnd, info.Style1, info.Color1);
						_currentWordEnd = _textContent.NextPosition(_currentWordEnd);
					}
					else if (info.Type == TTSHighlightType.Sentence)
					{
						TextPosition senStart, senEnd;
						// Sentence mode highlights the whole sentence holding the word; the word
						// end is kept only to move the walk forward.
						_textContent.SentenceBoundaryFromPosition(_currentWordPos, out senStart, out senEnd);
						AddToHighlights(senStart, senEnd, info.Style1, info.Color1);

						// Don't care about this end marker, we just need to find where this word begins in the new sentence
						_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
					}
					else if (info.Type == TTSHighlightType.TwoLevelWord)
					{
						TextPosition senStart, senEnd;
						_textContent.SentenceBoundaryFromPosition(_currentWordPos, out senStart, out senEnd);
						// Two-level mode draws the sentence in the second style and the word over
						// it in the first.
						if (senStart != null && senEnd != null)
						{
							AddToHighlights(senStart, senEnd, info.Style2, info.Color2);
						}
						_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
						if (_currentWordEnd != null)
						{
							AddToHighlights(_currentWordPos, _currentWordEnd, info.Style1, info.Color1);
						}
					}
					else if (info.Type == TTSHighlightType.SymbolateButton)
					{
						// Symbol mode flags the button chunk itself instead of adding a range. The
						// previous chunk is unflagged when the word moves to another chunk.
						SymButtonChunk tmp = _textContent.ChunkFromPosition(_currentWordPos) as SymButtonChunk;
						if (_symbolChunk != null && _symbolChunk != tmp)
						{
							_symbolChunk.HighlightSymbol = false;
						}
						_symbolChunk = tmp;
						if (_symbolChunk != null)
						{
							_symbolChunk.HighlightSymbol = true;
						}
						_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
					}
				}
				Invalidate();
			}
			else if (type == TTSBookmarkCallbackType.End)
			{
				// Force _highlights to be null. clearHighlights and Invalidate both check for null, so no further action is necessary
				if (_symbolChunk != null)
				{
					_symbolChunk.HighlightSymbol = false;	// Have to reset, since we don't always null _highlights
					_symbolChunk = null;
				}
				// With the list null, Draw receives no highlights and the next ClearHighlights
				// creates a new list.
				_highlights = null;
				Invalidate();
			}
		}

		private void ClearHighlights()
		{
			// Creates the list on first use and reuses it afterwards, so callers always call this
			// before AddToHighlights.
			if (_highlights == null)
			{
				_highlights = new List<TextHighlightRange>();
			}
			else
			{
				_highlights.Clear();
			}
		}

		private void AddToHighlights(TextPosition startPos, TextPosition endPos, TTSRangeHighlightType hiType, Color color)
		{
			// Appends without merging, so overlapping ranges, such as sentence then word, are
			// drawn in the order added.
			TextHighlightRange r = new TextHighlightRange(hiType, startPos, endPos, color);
			_highlights.Add(r);
		}

		#endregion
		#endregion
	}
}
