/*
 * Saves and restores a message window's settings and text as XML, works out which atoms embedded
 * in its text take part in hit testing, prints its text page by page, and draws it. It also
 * replaces a selected word with another grammatical form and handles focus and in-place editing.
 * Load accepts child elements in any order and applies their combined effects after the loop, and
 * Save writes the same element names back in a fixed order. Printing keeps shared fields across
 * the PrintDocument events: the first PrintPage builds a separate text content and drawing
 * context, each page advances _printCurrentLine, and EndPrint disposes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using Charity;
using PelteMex;
using PelteMex.LWData;
using PelteMex.Interfaces;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.Atom
{
	public partial class MessageWindow : AtomOpen, IThemeable, IAtomSymbolatable
	{
		#region XML Loading
		/// <summary>
		/// Matches each child element by name without regard to case, and ignores names it does not
		/// know; if an element repeats, the later one wins. Text content is inserted only after the
		/// loop, so all formatting, modes and justification are already set when it goes in. Every
		/// path shown returns true.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			// Stays null when there is no content element; InsertText is then skipped and any
			// existing text stays.
			string content = null;
			
			string version = node.GetAttribute("version", string.Empty);
			{
				XPathNodeIterator nodes = node.SelectChildren(XPathNodeType.Element);
				while (nodes.MoveNext())
				{
					if (string.Equals(nodes.Current.Name, "bkgColor", StringComparison.OrdinalIgnoreCase))
					{
						BkgColor = TextConverter.Color(nodes.Current.GetAttribute(XmlAttr_Value, string.Empty));
					}
					else if (string.Equals(nodes.Current.Name, "defaultFormat", StringComparison.OrdinalIgnoreCase))
					{
						_defaultTextFormat = TextFormatting.Load(nodes.Current);
					}
					else if (string.Equals(nodes.Current.Name, "responseType", StringComparison.OrdinalIgnoreCase))
					{
						string f = nodes.Current.GetAttribute(XmlAttr_Value, string.Empty);
						ResponseType = (MsgWndResponse)TextConverter.Enum(typeof(MsgWndResponse), f, MsgWndResponse.Speak);
					}
					else if (string.Equals(nodes.Current.Name, "isPassword", StringComparison.OrdinalIgnoreCase))
					{
						_isPassword = TextConverter.Bool(nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), false);
					}
					else if (string.Equals(nodes.Current.Name, "saveInUseMode", StringComparison.OrdinalIgnoreCase))
					{
						_saveInPlayMode = TextConverter.Bool(nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), false);
					}
					else if (string.Equals(nodes.Current.Name, "saveUserText", StringComparison.OrdinalIgnoreCase))
					{
						SaveUserText = TextConverter.Bool(nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), false);
					}
					else if (string.Equals(nodes.Current.Name, "symbolateLocation", StringComparison.OrdinalIgnoreCase))
					{
						SymbolateLoc = (SymbolateLocation)TextConverter.Enum(typeof(SymbolateLocation), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), SymbolateLocation.OnTop);
					}
					else if (string.Equals(nodes.Current.Name, "symbolateHeight", StringComparison.OrdinalIgnoreCase))
					{
						SymbolateHgt = TextConverter.Int(nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), 0);
					}
					else if (string.Equals(nodes.Current.Name, "symbolateWhat", StringComparison.OrdinalIgnoreCase))
					{
						SymbolateWhat = (LWData.SymbolateWordType)TextConverter.Enum(typeof(LWData.SymbolateWordType), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), LWData.SymbolateWordType.All);
					}
					else if (string.Equals(nodes.Current.Name, "symbolateSameWidth", StringComparison.OrdinalIgnoreCase))
					{
						_symbolateSameWidth = TextConverter.Bool(nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), false);
					}
					else if (string.Equals(nodes.Current.Name, "msgWndMode", StringComparison.OrdinalIgnoreCase))
					{
						// The older msgWndMode element compares with exact case: "NoSymbols" maps
						// to Off and "Symbolate" to On. Any other value leaves the mode unchanged.
						// If a symbolMode element also appears, whichever of the two comes later
						// decides.
						string f = nodes.Current.GetAttribute(XmlAttr_Value, string.Empty);
						if (f.Equals("NoSymbols"))
							_messageWindowSymbolMode = SymbolMode.Off;
						else if (f.Equals("Symbolate"))
							_messageWindowSymbolMode = SymbolMode.On;
					}
					else if (string.Equals(nodes.Current.Name, "symbolMode", StringComparison.OrdinalIgnoreCase))
					{
						_messageWindowSymbolMode = (SymbolMode)TextConverter.Enum(typeof(SymbolMode), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), SymbolMode.Off);
						// Only Defer subscribes to the global MsgWndUseSymbols setting, so the
						// window follows that setting instead of a value of its own.
						if (_messageWindowSymbolMode == SymbolMode.Defer)
							LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged += new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
					}
					else if (string.Equals(nodes.Current.Name, "editMode", StringComparison.OrdinalIgnoreCase))
					{
						_editMode = (MessageWindowEditMode)TextConverter.Enum(typeof(MessageWindowEditMode), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), MessageWindowEditMode.PlayMode);
					}
					else if (string.Equals(nodes.Current.Name, "spellMode", StringComparison.OrdinalIgnoreCase))
					{
						_spellMode = (MessageWindowSpellMode)TextConverter.Enum(typeof(MessageWindowSpellMode), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), MessageWindowSpellMode.None);
					} 
					else if (string.Equals(nodes.Current.Name, "scrollMode", StringComparison.OrdinalIgnoreCase))
					{
						_scrollMode = (MessageWindowScrollMode)TextConverter.Enum(typeof(MessageWindowScrollMode), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), MessageWindowScrollMode.Scroll);
					}
					else if (string.Equals(nodes.Current.Name, "hjust", StringComparison.OrdinalIgnoreCase))
					{
						_hJust = (HorizontalJust) TextConverter.Enum(typeof(HorizontalJust), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), HorizontalJust.Left);
					}
					else if (string.Equals(nodes.Current.Name, "vjust", StringComparison.OrdinalIgnoreCase))
					{
						_vJust = (VerticalJust) TextConverter.Enum(typeof(VerticalJust), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), VerticalJust.Top);
					}
					else if (string.Equals(nodes.Current.Name, "content", StringComparison.OrdinalIgnoreCase))
					{
						content = nodes.Current.GetAttribute(XmlAttr_Value, string.Empty);
					}
					else if (string.Equals(nodes.Current.Name, "symbolateWords", StringComparison.OrdinalIgnoreCase))
					{
						string text = nodes.Current.GetAttribute(XmlAttr_Value, string.Empty);
						// An empty attribute clears the list. Otherwise the value is split on '|'
						// and each piece is trimmed, so "cat | dog" becomes "cat" and "dog", and
						// "a||b" keeps an empty string between them.
						if (string.IsNullOrEmpty(text))
							SymbolateWords = null;
						else
						{
							string[] words = text.Split('|');
							if (words != null)
							{
								SymbolateWords = new List<string>();
								for (int i = 0; i < words.Length; i++)
									SymbolateWords.Add(words[i].Trim());
							}
						}
					}
					else if (string.Equals(nodes.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
					{
						// Base properties are read at the point where this element appears, so a
						// base setting and one of this class's settings can overwrite each other
						// depending on their order.
						base.Load(nodes.Current, bDisplay);
					}
					else if (string.Equals(nodes.Current.Name, "keyboardIntent", StringComparison.OrdinalIgnoreCase))
					{
						this.KeyboardIntent = (KeyboardIntent)TextConverter.Enum(typeof(KeyboardIntent), nodes.Current.GetAttribute(XmlAttr_Value, string.Empty), KeyboardIntent.None);
					}
				}
			}

			// Runs after the loop so that editMode has its final value. Design and PlayAndDesign
			// modes add the child-accepting capability; nothing here removes it.
			if (_editMode == MessageWindowEditMode.DesignMode || _editMode == MessageWindowEditMode.PlayAndDesignMode)
				Capabilities |= Capability.AcceptChildren;

			// Page scroll mode turns off the scroll bar.
			if (_scrollMode == MessageWindowScrollMode.Page)
				SetNoScrollBar(true);

			if (content != null)
			{
				// The text content is set up first so that InsertText has a buffer to write into.
				InitializeTextContent();
				InsertText(content);
			}

			if (_textContent != null)
			{
				// Puts the caret at a fresh position over the content and applies the password
				// flag. This also covers text that existed before this Load when no content
				// element was read.
				SafeMoveTo(false, new TextPosition(_textContent));
				_textContent.IsPassword = _isPassword;
			}

			return true;
		}
		#endregion

		#region XML Saving
		/// <summary>
		/// Writes one object element that carries the version and name attributes. Inside it comes
		/// one child element per setting, each holding a value attribute, under the names Load
		/// recognises, and then the base properties. Only the newer symbolMode form is written,
		/// never msgWndMode.
		/// </summary>
		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);
			outputWriter.WriteStartElement("defaultFormat");
			GetTextFormattingStyle().Save(outputWriter);
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("bkgColor");
			outputWriter.WriteAttributeString(XmlAttr_Value, TextConverter.ToString(BkgColor));
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("responseType");
			outputWriter.WriteAttributeString(XmlAttr_Value, ResponseType.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("isPassword");
			outputWriter.WriteAttributeString(XmlAttr_Value, _isPassword.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("saveInUseMode");
			outputWriter.WriteAttributeString(XmlAttr_Value, _saveInPlayMode.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("saveUserText");
			outputWriter.WriteAttributeString(XmlAttr_Value, SaveUserText.ToString());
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
			// Load rebuilds the list by splitting this value on '|'.
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateProperties.SymbolateWordsString(SymbolateWords));
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolateSameWidth");
			outputWriter.WriteAttributeString(XmlAttr_Value, SymbolateAllSameWidth.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("symbolMode");
			outputWriter.WriteAttributeString(XmlAttr_Value, this.SymbolMode.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("editMode");
			outputWriter.WriteAttributeString(XmlAttr_Value, EditMode.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("spellMode");
			outputWriter.WriteAttributeString(XmlAttr_Value, SpellMode.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("scrollMode");
			outputWriter.WriteAttributeString(XmlAttr_Value, ScrollMode.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("hjust");
			outputWriter.WriteAttributeString(XmlAttr_Value, _hJust.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("vjust");
			outputWriter.WriteAttributeString(XmlAttr_Value, _vJust.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("content");
			// By default only the markup of the paragraph format at the start of the text is
			// saved, not the text itself; with no text content it is an empty string. In design
			// mode, a non-play edit mode or SaveUserText switches this to the full document
			// markup, so a play-mode window outside design saves only formatting.
			string content = _textContent != null ? _textContent.ParaFormatAt(_textContent.StartPositionOf()).GetMarkup() : "";
			if (Mode == ApplicationMode.Design)
			{
				if (EditMode != MessageWindowEditMode.PlayMode || SaveUserText)
					content = GetText(GetTextType.DocumentMarkup, true, true, true);
			}
			outputWriter.WriteAttributeString(XmlAttr_Value, content);
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("keyboardIntent");
			outputWriter.WriteAttributeString(XmlAttr_Value, KeyboardIntent.ToString());
			outputWriter.WriteEndElement();

			// Base properties go inside the object element, before it is closed on the next line.
			base.Save(outputWriter);
			outputWriter.WriteEndElement();
		}
		#endregion

		#region Atom Methods

		#region Save References
		/// <summary>
		/// Uses the same condition that decides whether Save writes the full text, so media
		/// referenced from the text are counted only when that text is saved with the project.
		/// </summary>
		public override void IncrementReferences(ProjectSys.MpsContext context)
		{
			base.IncrementReferences(context);
			if (Mode == ApplicationMode.Design)
			{
				if (_editMode != MessageWindowEditMode.PlayMode || SaveUserText)
				{
					if (_textContent != null)
							_textContent.IncrementReferences(context.MediaManager, GetRefPath());
				}
			}
		}
		#endregion

		#region Rects & Bounds
		public override bool IsTransparent
		{
			get
			{
				// Any alpha below 255 counts as transparent, so alpha 254 does as well as alpha 0.
				return _bkgColor.A != 255;
			}
		}

		public override bool HasHitTestChildren
		{
			get
			{
				if (HasChildren)
					return true;
				return HasVisibleAtomChunks();
			}
		}

		/// <summary>
		/// Walks from _startLine through NextLine and stops after _endLine. If _endLine is never
		/// met, it continues until NextLine returns null. It returns true at the first AtomChunk it
		/// finds.
		/// </summary>
		private bool HasVisibleAtomChunks()
		{
			TextLine curLine = _startLine;
			while (curLine != null)
			{
				foreach (ContentChunk chunk in curLine.Chunks)
				{
					if (chunk is AtomChunk)
						return true;
				}
				if (curLine == _endLine)
					break;
				curLine = _textContent.NextLine(curLine);
			}
			return false;
		}

		public override ReadOnlyCollection<Atom> HitTestChildren
		{
			get
			{
				// Without embedded atoms, the base list is returned unchanged.
				if (!HasVisibleAtomChunks())
					return base.HitTestChildren;

				// if MW contains atoms, these become children but count them anyway
				List<Atom> list = new List<Atom>();
				if (_children != null)
				{
					foreach (Atom a in _children)
						list.Add(a);
				}

				// Adds the atoms of every AtomChunk on the visible lines after the ordinary
				// children, walking the lines the same way as HasVisibleAtomChunks.
				TextLine curLine = _startLine;
				while (curLine != null)
				{
					foreach (ContentChunk chunk in curLine.Chunks)
					{
						if (chunk is AtomChunk)
							list.Add(((AtomChunk)chunk).Atom);
					}
					if (curLine == _endLine)
						break;
					curLine = _textContent.NextLine(curLine);
				}
				return list.AsReadOnly();
			}
		}
		#endregion

		#region Display
		/// <summary>
		/// Wrapping can change only while the plain text is empty; otherwise this throws. On
		/// success, horizontal justification across the whole content is reset to Left. The flag is
		/// stored even when there is no text content yet.
		/// </summary>
		public void SetNoWrap(bool noWrap)
		{
			if (_textContent != null)
			{
				string text = GetText(GetTextType.Plain, false, false, false);
				if (text != null && text.Length > 0)
					throw new InvalidOperationException("Attempt to set wrapping on a non-empty message window.");

				_textContent.NoWrap = noWrap;
				_textContent.SetHorzJust(_textContent.StartPositionOf(), _textContent.EndPositionOf(), HorizontalJust.Left);
			}

			_noWrap = noWrap;
		}

		/// <summary>
		/// Content is resized after the box changes so that layout follows the new bounds.
		/// </summary>
		public void Resize(Rectangle r)
		{
			BoundingBox = r;
			ResizeContent();
		}
		#endregion

		#region Printing
		#region Print Doc Stuff
		/// <summary>
		/// PrintDocument.Print raises QueryPageSettings, then BeginPrint, then PrintPage for as
		/// long as HasMorePages stays true, and finally EndPrint. The handlers share state through
		/// the _print fields.
		/// </summary>
		public void Print()
		{
			System.Drawing.Printing.PrintDocument printDoc = new System.Drawing.Printing.PrintDocument();
			
			printDoc.QueryPageSettings +=new System.Drawing.Printing.QueryPageSettingsEventHandler(printDoc_QueryPageSettings);

			printDoc.BeginPrint += new System.Drawing.Printing.PrintEventHandler(printDoc_BeginPrint);
			printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(printDoc_PrintPage);
			printDoc.EndPrint += new System.Drawing.Printing.PrintEventHandler(printDoc_EndPrint);

			printDoc.Print();
		}

		private void printDoc_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
		{
			// Orientation and margins come from global settings. System.Drawing.Printing.Margins
			// takes left, right, top, bottom in hundredths of an inch.
			e.PageSettings.Landscape = PelteMex.LWData.LWDataManager.Settings.GetBoolean("MsgWndPrintLandscape", false);
			int left = PelteMex.LWData.LWDataManager.Settings.GetInteger("MsgWndPrintMarginLeft", _defaultPhraseRank);
			int right = PelteMex.LWData.LWDataManager.Settings.GetInteger("MsgWndPrintMarginRight", _defaultPhraseRank);
			int top = PelteMex.LWData.LWDataManager.Settings.GetInteger("MsgWndPrintMarginTop", _defaultPhraseRank);
			int bottom = PelteMex.LWData.LWDataManager.Settings.GetInteger("MsgWndPrintMarginBottom", _defaultPhraseRank);
			e.PageSettings.Margins = new System.Drawing.Printing.Margins(left, right, top, bottom);
		}

		private void printDoc_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			// Clearing these makes the first PrintPage of each job build a fresh print content and
			// context.
			_printTextContent = null;
			_printCurrentLine = null;
			_printDC = null;
		}

		private void printDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			if (_printTextContent == null)
			{
				// Built once per job from the live content's full document markup; later pages
				// reuse it and continue from _printCurrentLine.
				InitializePrint(e, _textContent.GetText(null, null, GetTextType.DocumentMarkup, true, true, true), out _printTextContent, out _printDC);
				_printCurrentLine = _printTextContent.GetFirstLine();
			}

			// hook up print dc to MainWindow
			AtomDC old = MainWindow.DC;
			// The print context takes MainWindow.DC only while this page is drawn and sent, then
			// the previous one is restored.
			MainWindow.DC = _printDC;

			TextLine lastLine = _printTextContent.GetLastVisibleLine(_printCurrentLine, false);
			Rectangle bounds = new Rectangle(0, 0, _printDC.Size.Width, _printDC.Size.Height);
			// The whole bitmap is painted white on every page, so lines from the previous page do
			// not show through.
			_printDC.Graphics.FillRectangle(new SolidBrush(Color.White), bounds);
			_printTextContent.Draw(_printDC, bounds, _printCurrentLine, lastLine, null);
			// The next page starts right after the last line drawn; a null result ends the job
			// through HasMorePages.
			_printCurrentLine = _printTextContent.NextLine(lastLine);

			// send to printer
			SendToPrinter(e, _printDC);

			// restore old dc
			MainWindow.DC = old;

			e.HasMorePages = _printCurrentLine != null;
		}

		private void printDoc_EndPrint(object sender, EventArgs e)
		{
			// Disposes what the first PrintPage created and clears the fields, so a later job
			// starts from nothing.
			if (_printTextContent != null)
			{
				_printTextContent.Dispose();
				_printTextContent = null;
			}

			if (_printDC != null)
			{
				_printDC.Dispose();
				_printDC = null;
			}
			_printCurrentLine = null;
		}
		#endregion

		#region Remove Me

		private void SetupPrinterSettings(System.Drawing.Printing.PrintDocument printDoc)
		{
		}

		/// <summary>
		/// Lays the text out in a new TextContent sized to the printable area in AppMngr.DPI units.
		/// It then creates a context enlarged by pps = ceil(max(DpiX, DpiY) / AppMngr.DPI) and
		/// scaled by that factor. For example, a 600 dpi printer against a DPI of 96 gives 6.25,
		/// rounded up to 7, so an area 768 units wide becomes a 5376-pixel bitmap. The form's
		/// Graphics is used only to create the context and is disposed afterwards.
		/// </summary>
		private void InitializePrint(PrintPageEventArgs e, string text, out TextContent printTC, out AtomDC printDC)
		{
			Rectangle inches = PelteMex.AppManager.PrintManager.GetPrintableArea(e.PageSettings, AppMngr.DPI, false);
			printTC = new TextContent(this, text, inches.Width, inches.Height, GetTextFormattingStyle(), DefaultParaFormat(_hJust), _textContent.VJust, false, false);
			int pps = (int)Math.Ceiling(Math.Max(e.Graphics.DpiX, e.Graphics.DpiY)/ AppMngr.DPI);
			Graphics dcGraph = _mainWindow.AppMngr.AppUI.GetWindowsForm().CreateGraphics();
			printDC = new AtomDC();
			printDC.Create(dcGraph, new Size(pps*inches.Width, pps*inches.Height));
			Matrix mtrx = new Matrix();
			mtrx.Scale(pps, pps);
			printDC.SetClientSpace(mtrx, printDC.Size);
			dcGraph.Dispose();
		}

		private void SendToPrinter(PrintPageEventArgs ev, AtomDC dc)
		{
			// The printable area comes back in AppMngr.DPI units. Each side is mapped to printer
			// pixels on its own axis, and the whole context is copied into that rectangle.
			Rectangle margins = PelteMex.AppManager.PrintManager.GetPrintableArea(ev.PageSettings, AppMngr.DPI, false);
			Rectangle pixels = new Rectangle();
			pixels.X = PelteMex.AppManager.PrintManager.MapDPI(margins.X, ev.Graphics.DpiX, AppMngr.DPI);
			pixels.Y = PelteMex.AppManager.PrintManager.MapDPI(margins.Y, ev.Graphics.DpiY, AppMngr.DPI);
			pixels.Width = PelteMex.AppManager.PrintManager.MapDPI(margins.Width, ev.Graphics.DpiX, AppMngr.DPI);
			pixels.Height = PelteMex.AppManager.PrintManager.MapDPI(margins.Height, ev.Graphics.DpiY, AppMngr.DPI);
			dc.UpdateDisplay(ev.Graphics, 0, 0, dc.Size.Width, dc.Size.Height, pixels.X, pixels.Y, pixels.Width, pixels.Height, true);
		}
		#endregion
		#endregion

		#region Draw
		protected override void OnDraw(AtomDC dc)
		{
			DrawMessageWindow(dc, Mode == ApplicationMode.Design);
		}

		/// <summary>
		/// Sizes the content before drawing. In design with PlayMode it shows only the design
		/// title; otherwise it draws the visible lines in client coordinates and restores the
		/// context's state afterwards.
		/// </summary>
		protected void DrawMessageWindow(AtomDC dc, bool drawAsDesign)
		{
			ResizeContent(false);
			DrawBackground(dc);

			if (drawAsDesign && this.EditMode == MessageWindowEditMode.PlayMode)
			{
				// just draw a tiny string
				if (designModeFont == null)
					designModeFont = SystemFontManager.GetFont(Font.FontFamily.Name, Font.Size);

				Color textColor;
				if (Enabled)
				{
					Color clr = this.BgColor.CurVal;
					// Picks yellow on dark backgrounds (brightness below 0.5) and dark red on
					// light ones, so the title stays readable; a disabled window uses light gray.
					if (clr.GetBrightness() < 0.5)
						textColor = Color.Yellow;
					else
						textColor = Color.DarkRed;
				}
				else
					textColor = Color.LightGray;

				dc.Graphics.DrawString(_designModeTitle, designModeFont, new SolidBrush(textColor), ClientRect);
			}
			else
			{
				AtomDcState state = dc.GetState();

				Rectangle r = ClientRect;
				Matrix mtrx = new Matrix();
				mtrx.Translate(r.X, r.Y);
				// The translation moves the client origin to 0,0, so text is laid out in logical
				// units inside the window.
				dc.SetClientSpace(mtrx, r.Size);
				r.X = r.Y = 0;	// in logical units
				// Highlights are drawn only while the window has focus or highlighting is forced,
				// which is why OnFocus repaints when a selection exists.
				List<TextHighlightRange> highlight = (_hasFocus || _forceHighlight) && _highlights != null ? _highlights : null;
				// Shifting left by the horizontal offset shows the scrolled part of unwrapped
				// text.
				r.X -= _contentXOffset;
				_textContent.Draw(dc, r, _startLine, _textContent.GetLastVisibleLine(_startLine, true), highlight);
				DrawMisspellings(dc);

				dc.SetState(state);
			}
		}

		protected virtual void DrawBackground(AtomDC dc)
		{
			_propHelper.Draw(dc, this.LocalRect, Enabled ? ControlState.Normal : ControlState.Disabled);
		}

		/// <summary>
		/// Draws a red zigzag under each misspelled range whose two ends lie at the same y, using a
		/// down-and-up stroke every 4 units. For x1=10 and x2=18, this draws 10→12→14 and 14→16→18.
		/// Ranges whose ends lie at different y values, and ranges for which GetXYs fails, are
		/// skipped.
		/// </summary>
		private void DrawMisspellings(AtomDC dc)
		{
			foreach (TextRange range in _misspellings)
			{
				float x1, y1, x2, y2;
				if (range.GetXYs(this, out x1, out y1, out x2, out y2))
				{
					if (y1 == y2)
					{
						Pen pen = new Pen(Color.Red);
						while (x1 < x2)
						{
							dc.Graphics.DrawLine(pen, x1, y1, x1 + 2, y1 + 2);
							dc.Graphics.DrawLine(pen, x1 + 2, y1 + 2, x1 + 4, y1);
							x1 += 4;
						}
					}
				}
			}
		}
		#endregion

		#region Edit Methods
		private bool InSymbolButton(TextPosition pos)
		{
			return _textContent.ChunkFromPosition(pos) is SymButtonChunk;
		}

		private void DisplayLineFrom(TextPosition ipos)
		{
			Invalidate();
		}

		#endregion

		#region Utility Methods
		private bool OnTopPage(Rectangle r)
		{
			// A window that is not on a page counts as on top only when its parent is the main
			// window.
			if (PageOf() == null)	// it's not on a page
			{
				if (Parent is MainWindow)
					return true;
				return false;
			}
			else
			{
				Rectangle rect = Rectangle.Empty;
				// An empty rectangle is passed on unchanged instead of being converted to screen
				// coordinates.
				if (r != Rectangle.Empty)
				{
					rect = r;
					ClientToScreen(ref rect);
				}
				return !_mainWindow.IsAtomObscured(this, rect);
			}
		}
		#endregion
		#endregion

		#region Public API

		#region Selection
		public bool HasSelection()
		{
			// A selection needs both ends; one null end means there is none.
			return _selectionStart != null && _selectionEnd != null;
		}

		public void ClearSelection()
		{
			// Does nothing without a selection. Otherwise it clears the selection, repaints,
			// re-evaluates the position and notifies the spelling logic.
			if (!HasSelection())
				return;

			SetSelection(null, null, true);
			Invalidate();
			EvaluatePosition(false);

			UpdateSpelling(MsgWndActionType.ClearSelection, null);
		}
		#endregion

		#region Morphology
		/// <summary>
		/// Takes the single word at the selection and removes its initial capital through
		/// Uncapitalize. It collects the inflected forms of every root of that word, leaving out
		/// the word itself and duplicates, and shows them in a picker. The chosen form gets a
		/// capital back if the original had one, and the replacement runs inside one undo frame.
		/// For example, "Walked" is looked up as "walked", and choosing "walking" inserts
		/// "Walking".
		/// </summary>
		public void ShowMorphVariants()
		{
			// are we on a single word?
			string origStem = GetMorphStem();
			if (origStem == null || origStem.Length == 0)
				return;

			bool isUpper = char.IsUpper(origStem[0]);
			if (isUpper)
				origStem = Uncapitalize(origStem);

			// get roots for this stem
			List<Parteme> rootList = LWDataManager.ActiveLemmaBoss.GetRootPartemeList(origStem, false);
			if (rootList.Count == 0)
				return;

			// walk lists to get all possible forms
			List<string> forms = new List<string>();
			foreach (Parteme root in rootList)
				AddForms(root, ref forms, origStem);
			if (forms == null || forms.Count < 1)
				return;

			// show list picker
			using (IStringListPickerDialog dlg = AppMngr.GetSystemDialog<IStringListPickerDialog>(MainWindow))
			{
				dlg.SetListFontSize(24);
				dlg.InitializeDialog("Select Word Form", forms, null);
				if (dlg.ShowDlg() == DialogReturn.Ok)
				{
					if (dlg.CurrentValue != null && dlg.CurrentValue.Length > 0)
					{
						string newStem = dlg.CurrentValue;
						if (isUpper && char.IsLower(newStem[0]))
							newStem = Capitalize(newStem);
						OpenUndoFrame();
						this.ReplaceMorphStem(TextContent.ConvertRawText(newStem));
						CloseUndoFrame();
					}
				}
			}
		}

		/// <summary>
		/// Replaces the word directly with the form for targetPOS, without a picker. Unlike
		/// ShowMorphVariants, it opens no undo frame itself. Nothing happens when the lookup
		/// returns null.
		/// </summary>
		public void ChangeMorphVariant(string targetPOS)
		{
			string origStem = GetMorphStem();
			if (origStem == null || origStem.Length == 0)
				return;

			bool isUpper = char.IsUpper(origStem[0]);
			if (isUpper)
				origStem = Uncapitalize(origStem);

			string newWord = LWDataManager.ActiveLemmaBoss.GetInflectedWord(origStem, targetPOS);
			if (newWord != null)
			{
				if (isUpper && char.IsLower(newWord[0]))
					newWord = Capitalize(newWord);
					
				ReplaceMorphStem(TextContent.ConvertRawText(newWord));
			}
		}

		/// <summary>
		/// Returns null when no word positions exist, when the trimmed text is empty, or when it
		/// holds whitespace or punctuation other than an apostrophe. So "don't" passes, but
		/// "well-known" fails because '-' counts as punctuation.
		/// </summary>
		string GetMorphStem() // may return null
		{
			// retrieve selection from text buffer
			TextPosition p1, p2;
			if (!GetStemPositions(true, out p1, out p2))
				return null;

			string text = GetText(p1, p2, GetTextType.Plain, false, false, false);
			text = text.Trim();
			if (string.IsNullOrEmpty(text))
				return null;

			for (int pos = 0; pos < text.Length; pos++)
			{
				char c = text[pos];
				if (char.IsWhiteSpace(c) || (char.IsPunctuation(c) && c != '\''))
					return null;
			}
			return text;
		}

		/// <summary>
		/// Plain text goes through ReplaceStem. A symbol button is removed from p1 through the
		/// position after p2 and inserted again with the new word and its original symbol
		/// reference. The embedded marker lets the caret return to its logical place after the
		/// delete and insert have moved the text around.
		/// </summary>
		void ReplaceMorphStem(string newWord)
		{
			// are we on a single word?
			TextPosition p1, p2;
			if (!GetStemPositions(true, out p1, out p2))
			return;

			// is this an special button? NOTE that TextChunk methods do not work for generated text
			// that is not already in the text content (because text chunks don't know their parent TextContent).
			// Look for symbol buttons this way to be safe.
			char c = _textContent.CharacterAt(p1);
			if (!IsEmbeddedObject(c))
			{
				ReplaceStem(newWord, true);
				return;
			}

			SymButtonChunk symChunk = _textContent.ChunkFromPosition(p1) as SymButtonChunk;
			if (symChunk == null)
				return;

			// embed marker so we can restore position
			_textContent.EmbedPositionMarker(CurrentPosition, "ReplacePosition");
			SymbolReference symRef = symChunk.SymbolRef;
			Select(p1, _textContent.NextPosition(p2));
			DeleteSelection();
			InsertButton(newWord, symRef, null, null);

			// restore position
			TextPosition pos = _textContent.ExtractPositionMarker("ReplacePosition");
			if (pos != null)
				SafeMoveTo(true, pos);
		}

		/// <summary>
		/// Adds each form that differs from omitWord (compared with case) and is not already
		/// listed, so several roots can share one list without duplicates. A null result adds
		/// nothing.
		/// </summary>
		private void AddForms(Parteme rootParteme, ref List<string> formList, string omitWord)
		{
			List<string> aList = LWDataManager.ActiveLemmaBoss.GetAllInflectedForms(rootParteme);
			if (aList != null)
			{
				foreach (string s in aList)
				{
					if (s != omitWord && !formList.Contains(s))
						formList.Add(s);
				}
			}
		}
		#endregion

		#region Properties
		public virtual bool AcceptsFocusNow()
		{
			// An invisible window never accepts focus, in any mode.
			if (!this.IsVisible())
				return false;
			
			// Outside design, focus follows the edit mode (a dialog's own text window, such as the
			// rich text editor's, takes it too). In design, it needs a non-play edit
			// mode, selection and an active in-place edit.
			if (Mode != ApplicationMode.Design)
				return EditMode == MessageWindowEditMode.PlayMode || EditMode == MessageWindowEditMode.PlayAndDesignMode || EditMode == MessageWindowEditMode.MessageWindow;

			if (EditMode == MessageWindowEditMode.PlayMode)
				return false;

			return Selected && _editingInPlace;
		}
		#endregion

		#endregion

		#region Private API
		protected void OpenEditorTaskBar()
		{
			// Creates a new taskbar and shows it. It stays in _editorTaskbar until
			// CloseEditorTaskBar disposes it.
			_editorTaskbar = AppMngr.GetSystemDialog<IEditorTaskbar>(null);
			_editorTaskbar.InitializeDialog(this, AppMngr);
			_editorTaskbar.Show();
		}

		protected void CloseEditorTaskBar()
		{
			// Does nothing when no taskbar is open. Because the field is cleared at the end, a
			// second call also does nothing.
			if (_editorTaskbar == null)
				return;

			_editorTaskbar.Close(ToolStripDropDownCloseReason.CloseCalled);
			_editorTaskbar.Dispose();
			_editorTaskbar = null;
		}
		#endregion

		#region Overrides

		#region EditInPlace
		/// <summary>
		/// In PlayMode, Start declines by returning null. Otherwise Start maps the click to a text
		/// position, adding the horizontal offset back to account for scrolling, puts the caret
		/// there and opens the taskbar. Finish and any other command end editing, clear the
		/// selection and close the taskbar. Every case except a declined Start returns this window.
		/// </summary>
		public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
		{
			switch (eCmd)
			{
				case EditInPlaceCmd.Start:
					if (EditMode == MessageWindowEditMode.PlayMode)
						return null;	// design lets you edit but play doesn't
					_editingInPlace = true;
					int x = p.X + _contentXOffset;
					float x1, y1;
					ContentChunk dumbChunk;
					TextPosition newIPos = XYToPosition(x, p.Y, true,  out dumbChunk, out x1, out y1);
					SafeMoveTo(false, newIPos);
					OpenEditorTaskBar();
					break;

				case EditInPlaceCmd.Finish:
				default:
					_editingInPlace = false;
					ClearSelection();
					CloseEditorTaskBar();
					break;
			}
			return this;	// mess window handles its own stuff
		}

		public override bool Selected
		{
			get
			{
				return base.Selected;
			}
			set
			{
				// In design, setting Selected to either true or false makes this window the main
				// window's focus.
				base.Selected = value;
				if (Mode == ApplicationMode.Design)
					_mainWindow.Focus = this;
			}
		}

		/// <summary>
		/// When focus is not accepted, _hasFocus stays false and the result is !bFocus: a request
		/// to gain focus returns false, and a request to lose it returns true. When focus is
		/// accepted, the new state is recorded, the caret is placed and shown on gaining focus, and
		/// a repaint lets the selection highlight appear or disappear.
		/// </summary>
		public override bool OnFocus(bool bFocus)
		{
			if (!AcceptsFocusNow())
			{
				_hasFocus = false;
				return !bFocus;	// pass the buck if focus not being granted
			}
			else
			{
				_hasFocus = bFocus;
				if (_hasFocus)
				{
					_mainWindow.SetCaretRect(this, GetCursorRect());
					_mainWindow.ShowCaret(this);
				}
				if (HasSelection())
					Invalidate();
			}
			return true;
		}
		#endregion

		#endregion
	}
}
