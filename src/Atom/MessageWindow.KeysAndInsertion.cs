/*
 * Handles the message window's file loading, keyboard and system-button input, text search, and
 * insertion of text, symbol buttons, images, inline atoms and dropped data. Keys either move the
 * caret or extend the selection, or they arm an accent that OnKeyPress later applies to the next
 * typed character. Symbolation splits the selection into formatted word and non-word chunks, then
 * rebuilds it as buttons from the longest phrases that resolve to a symbol. Most insert paths
 * follow the same order: a PreMsgWndInsert call, deleting any selection, inserting through
 * _textContent, moving the caret past the new content, registering an undo insert, marking the
 * window modified, and a PostMsgWndInsert call.
 */
namespace PelteMex.Atom
{
	using System;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Text;
	using System.IO;
	using PelteMex.Core;
	using PelteMex.Themes;
	using PelteMex.LWData;
	using PelteMex.Interfaces;
	using ProjectSys;

	public partial class MessageWindow : AtomOpen, IThemeable, IAtomSymbolatable
	{
		/// <summary>
		/// Returns false without touching the window when the name is null, empty or not an
		/// existing file. Otherwise it replaces the whole content with the file's text and moves
		/// the caret to the start. bWasFormatted reports whether the raw file text already carried
		/// markup.
		/// </summary>
		private bool DoLoadFile(string fileName, out bool bWasFormatted)
		{
			bWasFormatted = false;
			if (fileName == null || fileName.Length == 0)
				return false;

			if (!File.Exists(fileName))
			{
				return false;
			}

			// The window is cleared before reading, so an existing but empty file still leaves the
			// window empty.
			DoClear();

			string text = "";
			// Encoding.Default is only the fallback, because a byte order mark in the file
			// overrides it when detection is on.
			using (StreamReader sr = new StreamReader(fileName, Encoding.Default, true))
			{
				text = sr.ReadToEnd();
				if (text != null && text.Length > 0)
				{
					// Markup is tested on the raw file text, before raw-text conversion can change
					// its braces.
					bWasFormatted = HasMarkup(text);
					text = MaybeConvertFromASCII(text);
					bool ignore;
					// Speech is muted so that inserting the whole file is not read aloud.
					SuppressSpeech = true;
					_textContent.InsertText(text, /*bHasMarkup*/null, out ignore);
					SuppressSpeech = false;
				}
			}
			
			TextPosition s = _textContent.StartPositionOf();
			_startLine = _textContent.LineFromPosition(s);
			SafeMoveTo(true, s);
			ResetStartLine(_startLine);
			Invalidate();

			// Register the loaded contents so that loading can be undone
			_undoStack.RegisterInsert(text, _textContent.StartPositionOf(), _textContent.EndPositionOf());
			// Loading registers an undo step but still counts as an unmodified state, so closing
			// right after a load does not prompt for a save.
			_isModified = false;

			return true;
		}

		/// <summary>
		/// Text that lacks the _ourTextId marker is treated as raw and converted so that its braces
		/// are not read as markup. Text that carries the marker is kept as it stands.
		/// </summary>
		private string MaybeConvertFromASCII(string text)
		{
			if (!IsOurText(text))
				text = TextContent.ConvertRawText(text);
			return text;
		}

		private bool IsOurText(string text)
		{
			return text.Contains(_ourTextId);
		}

		/// <summary>
		/// Offers to save unsaved, non-empty content first and gives up if that save fails. It then
		/// lets the user pick a text document and loads it. One undo frame wraps both the load and
		/// any symbolation, so a single undo reverts both.
		/// </summary>
		public void ChooseAndLoadFile(bool doSymbolate)
		{
			string text = _textContent.GetText(null, null);
			if (_isModified && text != null && text.Length > 0)
			{
				if (AtomMessageBox.AskYesNo(_mainWindow, "Do you want to save the current message window contents?") == DialogReturn.Yes)
				{
					if (!SaveFile())
						return;
				}
			}
			string defPath = TextStartPath();

			FileExtInfo[] extInfo = new FileExtInfo[1];
			extInfo[0] = FileExtensionManager.GetFileInfo(FileType.TextDocs);
			IFileBrowserDialog dlg = AppMngr.GetSystemDialog<IFileBrowserDialog>(MainWindow);
			if (dlg == null)
				return;
			dlg.InitializeDialog(FilePickerOperation.OpenFile, defPath, extInfo, null, "Select Text To Load");
			if (dlg.ShowDlg() != DialogReturn.Ok)
				return;
			
			if (dlg.Current == null || dlg.Current[0] == null || dlg.Current[0].Length <= 0)
				return;

			OpenUndoFrame();
			bool bWasFormatted;
			DoLoadFile(dlg.Current[0], out bWasFormatted);
			// Files that already contain markup are left as loaded. Only plain files are
			// symbolated, either when the caller asks for it or when the window's Symbolate
			// setting is on.
			if (!bWasFormatted)
			{
				if (doSymbolate || Symbolate)
				{
					SelectAll();
					DoSymbolateSelection();
				}
			}
			CloseUndoFrame();
		}

		/// <summary>
		/// Arrow, Home and End keys move the caret, or extend the selection when Shift is held.
		/// Control widens each step to a word, a paragraph or the whole document. Several Control
		/// combinations only arm _accent and insert nothing. The caret is shown again after every
		/// key.
		/// </summary>
		public override void OnKeyDown(KeyEventArgs e)
		{
			Keys keyData = e.KeyCode;
			switch (keyData)
			{
				case Keys.Back:
					DoBackspace();
					break;
				case Keys.Delete:
					DoDelete();
					// Only Delete raises TextChanged here. Typed characters raise it from
					// OnKeyPress.
					if (TextChanged != null)
						TextChanged(this);
					break;
				case Keys.Left:
					if (e.Shift)
						if (e.Control)
						{
							ExtendSelection(CursorMove.WordBack);
						}
						else
						{
							ExtendSelection(CursorMove.Left);
						}
					else
						if (e.Control)
					{
						MoveCursor(CursorMove.WordBack);
					}
						else
						{
							MoveCursor(CursorMove.Left);
						}
					break;
				case Keys.Right:
					if (e.Shift)
						if (e.Control)
						{
							ExtendSelection(CursorMove.WordForward);
						}
						else
						{
							ExtendSelection(CursorMove.Right);
						}
					else
						if (e.Control)
					{
						MoveCursor(CursorMove.WordForward);
					}
						else
						{
							MoveCursor(CursorMove.Right);
						}
					break;
				case Keys.Up:
					if (e.Shift)
						if (e.Control)
						{
							ExtendSelection(CursorMove.ParagraphBegin);
						}
						else
						{
							ExtendSelection(CursorMove.Up);
						}
					else
						if (e.Control)
					{
						MoveCursor(CursorMove.ParagraphBegin);
					}
						else
						{
							MoveCursor(CursorMove.Up);
						}
					break;
				case Keys.Down:
					if (e.Shift)
						if (e.Control)
						{
							ExtendSelection(CursorMove.ParagraphEnd);
						}
						else
						{
							ExtendSelection(CursorMove.Down);
						}
					else
						if (e.Control)
					{
						MoveCursor(CursorMove.ParagraphEnd);
					}
						else
						{
							MoveCursor(CursorMove.Down);
						}
					break;
				case Keys.PageDown:
					PageDown();
					break;
				case Keys.PageUp:
					PageUp();
					break;
				// With Shift, Home and End extend to the paragraph's begin or end. Without Shift,
				// they move to CursorMove.Home or CursorMove.End.
				case Keys.Home:
					if (e.Shift)
						if (e.Control)
						{
							ExtendSelection(CursorMove.DocumentBegin);
						}
						else
						{
							ExtendSelection(CursorMove.ParagraphBegin);
						}
					else
						if (e.Control)
					{
						MoveCursor(CursorMove.DocumentBegin);
					}
						else
						{
							MoveCursor(CursorMove.Home);
						}
					break;
				case Keys.End:
					if (e.Shift)
						if (e.Control)
						{
							ExtendSelection(CursorMove.DocumentEnd);
						}
						else
						{
							ExtendSelection(CursorMove.ParagraphEnd);
						}
					else
						if (e.Control)
					{
						MoveCursor(CursorMove.DocumentEnd);
					}
						else
						{
							MoveCursor(CursorMove.End);
						}
					break;
				case Keys.F1:
					ToggleSymButton(false);
					break;
				case Keys.F2:
					ToggleSymButton(true);
					break;
				case Keys.F3:
					SearchAgain();
					break;
				case Keys.I:
					_iIsDown = true;
					break;
				// The accent keys do not insert a character. They set _accent, and OnKeyPress
				// applies it to the next printable character. For example, Control plus the quote
				// key followed by a letter produces that letter's acute form when _accentKeys has
				// an entry for it.
				case Keys.OemQuotes:
					if (e.Control)
						_accent = AccentKey.Acute;
					break;
				case Keys.Oemtilde:
					if (e.Control)
						if (e.Shift)
							_accent = AccentKey.Tilde;
						else
							_accent = AccentKey.Grave;
					break;
				case Keys.Oemcomma:
					if (e.Control)
						_accent = AccentKey.Cedilla;
					break;
				case Keys.OemSemicolon:
					if (e.Control && e.Shift)
						_accent = AccentKey.Umlaut;
					break;
				case Keys.F4:
					break;

				default:
					// Control+Shift+6, the key that carries ^ on US layouts, arms the circumflex.
					if (e.Control && e.Shift)
					{
						if (keyData == Keys.D6)
							_accent = AccentKey.Circumflex;
					}
					break;
			}
			_mainWindow.ShowCaret(this);
		}

		/// <summary>
		/// Maps clipboard, select-all, save, undo and redo system buttons to local actions. Every
		/// other button is passed on to the base class.
		/// </summary>
		public override void OnSysButtonDown(SysButton eBtn)
		{
			switch (eBtn)
			{
				case SysButton.Copy:
					CopyToClipboard();
					break;
				case SysButton.SelectAll:
					SelectAll();
					break;
				case SysButton.Cut:
					CutToClipboard();
					break;
				case SysButton.Paste:
					PasteFromClipboard();
					break;
				case SysButton.Save:
					this.SaveFile();
					break;
				case SysButton.Undo:
					Undo();
					break;
				case SysButton.Redo:
					Redo();
					break;
				default:
					base.OnSysButtonDown(eBtn);
					break;
			}
		}


		/// <summary>
		/// Prompts for a search string with the system keyboard and returns false when the prompt
		/// is cancelled. Any selection is cleared first, so the search starts at the caret.
		/// </summary>
		public bool Search()
		{
			string searchText;
			if (!this.MainWindow.KeyboardManager.GetStringWithSysKeyboard("Enter Search", "", false, out searchText))
				return false;

			ClearSelection();
			_searchString = searchText;
			return SearchAgain();
		}

		/// <summary>
		/// Searches forward from the caret to the document end. If that fails, it wraps around and
		/// searches from the document start up to the position just before the caret. When no
		/// search string is set yet, it prompts through Search, which stores the string and calls
		/// back here.
		/// </summary>
		public bool SearchAgain()
		{
			if (_searchString == null)
				return Search();

			// When a selection exists, such as the previous match, the search resumes just after
			// its end so that the same match is not found again.
			if (HasSelection())
			{
				TextPosition startPos;
				TextPosition endPos;
				GetOrderedSelection(out startPos, out endPos);
				CurrentPosition = _textContent.NextPosition(endPos);
				ClearSelection();
			}

			TextPosition docEnd = _textContent.EndPositionOf();
			TextPosition matchPos;
			TextPosition matchEndPos;
			if (_textContent.Find(_searchString, false, CurrentPosition, docEnd, out matchPos, out matchEndPos) == true)
			{
				// Find reports an inclusive end position, so the selection is made to the position
				// after it.
				Select(matchPos, _textContent.NextPosition(matchEndPos));
				return true;
			}
			TextPosition docStart = _textContent.StartPositionOf();
			TextPosition prevPos = _textContent.PrevPosition(CurrentPosition);
			if (prevPos != null)
			{
				if (_textContent.Find(_searchString, false, docStart, prevPos, out matchPos, out matchEndPos) == true)
				{
					Select(matchPos, _textContent.NextPosition(matchEndPos));
					return true;
				}
			}
			return false;
		}

		public void SymbolateSelection()
		{
			OpenUndoFrame();
			DoSymbolateSelection();
			CloseUndoFrame();
		}

		/// <summary>
		/// Rebuilds the selection as symbol buttons. The chunks are captured before the selection
		/// is deleted, because building them reads the selected content. Each pass of the loop
		/// consumes one or more chunks, since FindLongestSymbolateMatch advances i past whatever it
		/// used.
		/// </summary>
		private void DoSymbolateSelection()
		{
			if (!HasSelection())
				return;

			SuppressSpeech = true;
			SuppressSpelling();
			List<TextFormatPair> pairs = BuildTextPairsFromSelection();
			DeleteSelection();

			if (pairs != null)
			{
				for (int i = 0; i < pairs.Count; )
				{
					// The button takes the formatting of the first chunk in the matched run.
					TextFormatting format = pairs[i].Format;
					string label;
					SymbolReference symbolRef;
					FindLongestSymbolateMatch(pairs, ref i, out label, out symbolRef);

					string symbolString = EncodeSymbolButton(format, label, symbolRef);

					_mainWindow.PreMsgWndInsert(this, "");
					// A chunk consisting only of the "\0" character becomes a paragraph break
					// instead of a button.
					if (label == "\0")
					{
						NewParagraph();
					}
					else
					{
						DoInsertText(symbolString, false);
					}
					_mainWindow.PostMsgWndInsert(this, false, false);
				}
			}
			SuppressSpeech = false;
			RestoreSpelling();
		}
		/// <summary>
		/// Build a list of text chunks, each formatted with the proper format value
		/// that the chunk begins with.
		/// </summary>
		private List<TextFormatPair> BuildTextPairsFromSelection()
		{
			TextPosition startPos, endPos;
			GetOrderedSelection(out startPos, out endPos);
			if (startPos == null)
				return null;

			List<TextFormatPair> pairs = new List<TextFormatPair>();
			// Each chunk records the formatting at its first character. GetTextChunk advances
			// startPos past the chunk, and the loop ends once startPos passes endPos.
			while (startPos <= endPos)
			{
				TextFormatting textFormatting = _textContent.TextFormatAt(startPos);
				string text;
				bool isWord;
				bool hasPunc;
				if (!GetTextChunk(ref startPos, endPos, out text, out isWord, out hasPunc))
				{
					break;
				}
				pairs.Add(new TextFormatPair(text, new TextFormatting(textFormatting), isWord, hasPunc));
			}
			return pairs;
		}

		/// <summary>
		/// Reads one run of word characters, or one run of non-word characters, starting at pos and
		/// not going past endPos. It then leaves pos on the first position after the run. Only
		/// non-word runs can set hasPunc, so a word chunk never reports punctuation. Returns false
		/// with an empty chunk when pos is already past endPos.
		/// </summary>
		public bool GetTextChunk(ref TextPosition pos,
			TextPosition endPos, out string textChunk, out bool isWord, out bool hasPunc)
		{
			textChunk = "";
			hasPunc = false;
			if (pos > endPos)
			{
				isWord = false;
				return false;
			}

			isWord = LWDataManager.IsWordCharacter(_textContent.CharacterAt(pos));
			if (isWord == true)
			{
				do
				{
					textChunk += _textContent.CharacterAt(pos).ToString();;
					pos = _textContent.NextPosition(pos);
				}
				while (pos <= endPos && LWDataManager.IsWordCharacter(_textContent.CharacterAt(pos)));

			}
			else
			{
				char c;
				do
				{
					c = _textContent.CharacterAt(pos);
					if (char.IsPunctuation(c))
						hasPunc = true;
					textChunk += c.ToString();;
					pos = _textContent.NextPosition(pos);
					c = _textContent.CharacterAt(pos);
				}
				while (pos <= endPos && !LWDataManager.IsWordCharacter(c) && c != '\0');
			}
			return true;
		}

		/// <summary>
		/// Use the text (e.g., "Hello, world.") in the passed in TextFormatPair
		/// objects to find the longest matching phrase. As a side-effect, the
		/// index to the starting position (idx) is updated to point to the pair 
		/// following the longest matching phrase.
		/// </summary>
		private void FindLongestSymbolateMatch(List<TextFormatPair> pairs,
			ref int idx, out string label, out SymbolReference symbolRef)
		{
			// For the list-based modes, the longest run of chunks starting at idx that resolves to
			// a symbol becomes the label. The run cannot reach past the first punctuation chunk.
			// Every other mode symbolates one chunk at a time.
			if (SymbolateWhat == SymbolateWordType.WordsNotOnList || SymbolateWhat == SymbolateWordType.WordsOnList)
			{
				if (idx >= pairs.Count)
				{
					label = null;
					symbolRef = null;
					return;
				}

				// If the current item isn't a word, then simply return it by
				// itself without symbolating
				if (pairs[idx].IsWord == false)
				{
					label = pairs[idx++].Text;
					symbolRef = null;
					return;
				}

				// Find the last word having punctuation. If none is found, then
				// we're at the end of the selection so use the last pair in the list
				int stopIdx = -1;
				for (int i = idx; i < pairs.Count; i++)
				{
					if (pairs[i].HasPunc == true)
					{
						stopIdx = i;
						break;
					}
				}
				if (stopIdx < 0)
					stopIdx = pairs.Count - 1;

				// If the last item isn't a word, such as a space or tab, then
				// find a word from the end of the collection.
				while (stopIdx > idx && !pairs[stopIdx].IsWord)
					stopIdx--;

				// Look for the symbolate text starting with the stop word identified above.
				// If that isn't found, then back it up a word and look again. 
				for (int j = stopIdx; j >= idx; j--)
				{
					string symbolateText = BuildLabelFromTextPairs(pairs, idx, j);

					// Only Use mode passes the media manager to the symbol lookup. Other modes
					// pass null.
					if (Mode == ApplicationMode.Use)
						symbolRef = LWDataManager.GetBestSymbolRef(symbolateText, SymbolateWhat, SymbolateWords, MainWindow.MediaManager);
					else
						symbolRef = LWDataManager.GetBestSymbolRef(symbolateText, SymbolateWhat, SymbolateWords, null);
					if (symbolRef != null)
					{
						idx = j + 1;
						label = symbolateText;
						return;
					}
				}
				// Didn't find any matching text, so simply return whatever is in the pair.
				symbolRef = null;
				label = pairs[idx++].Text;
			}
			else // All others, e.g New Symbolate All
			{
				label = pairs[idx++].Text;
				if (Mode == ApplicationMode.Use)
					symbolRef = LWDataManager.GetBestSymbolRef(label, SymbolateWhat, null, MainWindow.MediaManager);
				else
					symbolRef = LWDataManager.GetBestSymbolRef(label, SymbolateWhat, null, null);
			}
		}

		/// <summary>
		/// Joins the chunks from si to ei, inclusive, into a label. Word chunks are copied as they
		/// are, and each non-word chunk becomes a single space. It stops early at a punctuation
		/// chunk.
		/// </summary>
		private string BuildLabelFromTextPairs(List<TextFormatPair> pairs, int si, int ei)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = si; i <= ei; i++)
			{
				if (pairs[i].HasPunc == true)
					break;
				if (pairs[i].IsWord == true)
					sb.Append(pairs[i].Text);
				else
					sb.Append(" ");
			}
			return sb.ToString();
		}

		private string EncodeSymbolButton(TextFormatting format, string label, SymbolReference symbolRef)
		{
			// The markup for the button's formatting is placed before the encoded button, so the
			// inserted button keeps the chunk's style.
			return format.GetMarkup(null) + SymButtonChunk.EncodeMarkup(label, symbolRef);
		}

		/// <summary>
		/// First tries the whole text as one button, with newlines stripped from its label. If no
		/// symbol matches, it inserts chunk by chunk. Chunks that contain a newline become plain
		/// text, with each newline replaced by {:p} markup. All other chunks become buttons even
		/// when their symbol lookup returns null.
		/// </summary>
		private void InsertSymbolatedText(string text)
		{
			text = TextContent.MakeASCIIViewableText(text);
			SymbolReference symbolRef = LWDataManager.GetBestSymbolRef(text, SymbolateWhat, SymbolateWords, MainWindow.MediaManager);
			if (symbolRef != null)
			{
				if (text.Contains("\n"))
					text = text.Replace("\n", "");
				InsertButton(text, symbolRef, /*soundFile*/null, /*speechText*/null);
			}
			else
			{
				string textChunk;
				bool hasPunc;
				while (TextContent.GetTextChunk(ref text, out textChunk, out hasPunc) == true)
				{
					if (textChunk.Contains("\n"))
					{
						InsertText(textChunk.Replace("\n", "{:p}"));
					}
					else
					{
						symbolRef = LWDataManager.GetBestSymbolRef(textChunk, SymbolateWhat, SymbolateWords, MainWindow.MediaManager);
						InsertButton(TextContent.ConvertRawText(textChunk), symbolRef, /*soundFile*/null, /*speechText*/null);
					}
				}
			}
		}

		/// <summary>
		/// Tries the whole text as one symbol first. If that fails, only chunks that contain
		/// punctuation and no newline are added, each with whatever symbol it resolves to. An empty
		/// result is returned as null rather than as an empty list.
		/// </summary>
		public static List<SymbolatedTextPair> GetSymbolatedText(string text, SymbolateWordType symType,
			List<string> symWords, MainWindow mainWindow)
		{
			List<SymbolatedTextPair> symbolatedText = new List<SymbolatedTextPair>();
			SymbolReference symbolRef = LWDataManager.GetBestSymbolRef(text, symType, symWords, mainWindow.MediaManager);
			if (symbolRef != null)
			{
				symbolatedText.Add(new SymbolatedTextPair(text, symbolRef));
			}
			else
			{
				string textChunk;
				bool hasPunc;
				while (TextContent.GetTextChunk(ref text, out textChunk, out hasPunc) == true)
				{
					if (hasPunc && !textChunk.Contains("\n"))
					{
						symbolRef = LWDataManager.GetBestSymbolRef(textChunk, symType, symWords, mainWindow.MediaManager);
						symbolatedText.Add(new SymbolatedTextPair(textChunk, symbolRef));
					}
				}
			}

			return symbolatedText.Count == 0 ? null : symbolatedText;
		}

		/// <summary>
		/// Replaces the selection with its chunks as formatted plain text. Each chunk carries only
		/// the markup that differs from the previous chunk's format, because GetMarkup is given the
		/// last format used. A "\0" chunk becomes a paragraph break.
		/// </summary>
		public void DesymbolateSelection()
		{
			if (!HasSelection())
				return;

			OpenUndoFrame();
			SuppressSpeech = true;
			SuppressSpelling();
			List<TextFormatPair> pairs = BuildTextPairsFromSelection();
			DeleteSelection();

			if (pairs != null)
			{
				TextFormatting lastFormat = null;
				for (int i = 0; i < pairs.Count; i++)
				{
					string fmtStart = pairs[i].Format.GetMarkup(lastFormat);
					lastFormat = pairs[i].Format;

					_mainWindow.PreMsgWndInsert(this, "");
					if (pairs[i].Text == "\0")
					{
						NewParagraph();
					}
					else
					{
						DoInsertText(fmtStart + pairs[i].Text, false);
					}
					_mainWindow.PostMsgWndInsert(this, false, false);
				}
			}
			SuppressSpeech = false;
			RestoreSpelling();
			CloseUndoFrame();
		}


		/// <summary>
		/// Replaces the selection with its plain text, which drops the formatting markup. Speech is
		/// switched on for the insert and then set back to its previous value.
		/// </summary>
		public void RemoveSelectionFormatting()
		{
			if (!HasSelection())
				return;

			OpenUndoFrame();
			string selectedText = GetSelectedText(GetTextType.Plain, false, false, false);
			
			// Cleanup the text to minimize any extra spaces introduce from processing
			// the text chunks.
			while (selectedText.Contains("  "))
				selectedText = selectedText.Replace("  ", " ");
			selectedText = selectedText.Replace(" .", ".");
			selectedText = selectedText.Replace(" ?", "?");
			selectedText = selectedText.Replace(" !", "!");
			selectedText = selectedText.Replace(" ,", ",");
			selectedText = selectedText.Replace(" ;", ";");
			bool oldSuppressValue = SuppressSpeech;
			SuppressSpeech = false;
			DoInsertText(selectedText, false);
			SuppressSpeech = oldSuppressValue;
			CloseUndoFrame();
		}

		/// <summary>
		/// Inserts a symbol button at the caret, or plain text when symbols are not allowed. A
		/// pending ClearNext always resets. It clears the window first only when clearing after
		/// speech and autoprocessing are both on.
		/// </summary>
		public void InsertButton(string text, SymbolReference symbolRef, string soundFile, string speechText)
		{
			if (DontAllowSymbols)
			{
				DoInsertText(text, false);
				return;
			}

			if (HasSelection())
				DeleteSelection();

			if (ClearNext)
			{
				if (ClearAfterSpeech && Autoprocessing)
					DoClear();
				ClearNext = false;
			}

			EntrySpeakStem();

			MWUndoPosition oldPosition = new MWUndoPosition(CurrentPosition);

			// Autocapitalization is used up by this insert even when the first character is
			// already uppercase.
			if (Autocapitalize && _capitalizeNext && Autoprocessing)
			{
				_capitalizeNext = false;
				if (char.IsLower(text[0]))
				{
					string firstChar = new string(char.ToUpper(text[0]), 1);
					if (text.Length > 1)
						text = firstChar + text.Substring(1);
					else
						text = firstChar;
				}
			}

			// Insert the button
			TextPosition pos = _textContent.InsertSymButton(text, symbolRef, _symbolateSymHt, CurrentPosition, soundFile, speechText);
			
			EntrySpeakText(text);

			// All this is to move the cursor to after the newly inserted button
			SafeMoveTo(false, pos);

			ResetStartLine(_startLine);
			Invalidate();

			MWUndoPosition movedPosition = new MWUndoPosition(pos);
			// Undo records the button as encoded markup, spanning from the caret position before
			// the insert to the position after it.
			_undoStack.RegisterInsert(SymButtonChunk.EncodeMarkup(text, symbolRef), oldPosition, movedPosition);

			MarkAsModified();
		}
		
		public void InsertImage(SymbolReference symRef)
		{
			InsertImage(symRef, -1, -1);
		}

		public void InsertImage(String symbolId)
		{
			InsertImage(new SymbolReference(symbolId, 0, _mainWindow.MediaManager), -1, -1);
		}

		public void InsertImage(String symbolId, int wd, int hgt)
		{
			InsertImage(new SymbolReference(symbolId, 0, _mainWindow.MediaManager), wd, hgt);
		}

		/// <summary>
		/// Width and height values of zero or less ask for sizes taken from the symbol's native
		/// dimensions. The image takes one text position, so its undo range runs from the position
		/// just before the returned position up to that position.
		/// </summary>
		public void InsertImage(SymbolReference symbolRef, int wd, int hgt)
		{
			if (symbolRef == null)
				return;

			CalculateImageDimensions(symbolRef, ref wd, ref hgt);
			_mainWindow.PreMsgWndInsert(this, "");
			if (HasSelection())
				DeleteSelection();
			EntrySpeakStem();
			// Insert the image
			TextPosition pos = _textContent.InsertInlineImage(symbolRef, wd, hgt, CurrentPosition);

			// All this is to move the cursor to after the newly inserted image
			SafeMoveTo(false, pos);

			ResetStartLine(_startLine);
			Invalidate();

			TextPosition begPos = _textContent.PrevPosition(pos);
			_undoStack.RegisterInsert(ImageChunk.EncodeMarkup(symbolRef, wd, hgt), begPos, pos);
			MarkAsModified();
			_mainWindow.PostMsgWndInsert(this, false, false);
		}

		public void InsertWraparoundImage(SymbolReference symbolRef, int x, int y, int wd, int hgt)
		{
			// A named marker is embedded at the caret before the wraparound insert and extracted
			// after it. This keeps the caret's place in the content while the text reflows around
			// the image.
			_textContent.EmbedPositionMarker(CurrentPosition, "InsertImage");
			_textContent.InsertWraparoundImage(symbolRef, x, y, wd, hgt);
			TextPosition tp = _textContent.ExtractPositionMarker("InsertImage");
			if (tp != null)
				SafeMoveTo(false, tp);
		}

		/// <summary>
		/// Missing dimensions start from the native size, capped at MAX_DROP_IMAGE_SIZE. The pair
		/// is then shrunk to fit the window. Finally, the dimension the caller did not supply is
		/// recomputed from the native aspect ratio.
		/// </summary>
		private void CalculateImageDimensions(SymbolReference symbolRef, ref int width, ref int height)
		{
			// Compute width and height for the image
			int wd = symbolRef.NativeWidth;
			int hgt = symbolRef.NativeHeight;
			int origimalWidth = width;
			int origimalHeight = height;
			if (width <= 0)
			{
				width = wd;
				if (width > MAX_DROP_IMAGE_SIZE)
					width = MAX_DROP_IMAGE_SIZE;
			}
			if (height <= 0)
			{
				height = hgt;
				if (height > MAX_DROP_IMAGE_SIZE)
					height = MAX_DROP_IMAGE_SIZE;
			}
			float nPercent;

			//if imgae size is too big,need consider image scale ratio
			if(NeedToScaleImage(width, height, out nPercent))
			{
				width = (int)(width * nPercent);
				height = (int)(height * nPercent);
			}

			// For example, take a native size of 600×200 with no caller sizes, and a fit scale of
			// 0.5 that turns 600×200 into 300×100. The width is then recomputed as 100 × 600 / 200
			// = 300. When the caller gives both sizes, no aspect correction is applied.
			if (origimalWidth <= 0)
			{
				width = (int)(height * wd / (float)hgt);
			}
			else if (origimalHeight <= 0)
			{
				height = (int)(width * hgt / (float)wd);
			}
		}

		/// <summary>
		/// The fit area is the content's MaxWidth and MaxHeight minus 20 each. The scale factor is
		/// the smaller of the two ratios, so both sides fit. For example, a fit area of 300×220 and
		/// an image of 600×200 give ratios of 0.5 and 1.1, so the factor is 0.5.
		/// </summary>
		private bool NeedToScaleImage(int imageWd, int imageHgt, out float nPercent)
		{
			nPercent = 0;

			float maxImageWd = _textContent.MaxWidth - 20;
			float maxImageHgt = _textContent.MaxHeight - 20;
			//if imgae dimensions are in mssage window maxsize, don't need to resize
			if (imageWd <= maxImageWd && imageHgt <= maxImageHgt)
				return false;

			float wdPercent = maxImageWd / imageWd;
			float hgtPercent = maxImageHgt / imageHgt;
			if (hgtPercent < wdPercent)
				nPercent = hgtPercent;
			else
				nPercent = wdPercent;
			return true;
		}

		/// <summary>
		/// Inserts the atom as one inline text position and handles undo the same way as an inline
		/// image.
		/// </summary>
		public void InsertAtom(Atom atom)
		{
			atom.Capabilities &= ~Capability.Sizable;	// Inline atoms can't be resized.
			_mainWindow.PreMsgWndInsert(this, "");
			if (HasSelection())
				DeleteSelection();
			EntrySpeakStem();
			// Insert the atom
			TextPosition pos = _textContent.InsertInlineAtom(atom, CurrentPosition);

			// All this is to move the cursor to after the newly inserted atom
			SafeMoveTo(false, pos);

			ResetStartLine(_startLine);
			Invalidate();

			TextPosition begPos = _textContent.PrevPosition(pos);
			_undoStack.RegisterInsert(AtomChunk.EncodeMarkup(atom), begPos, pos);
			MarkAsModified();
			_mainWindow.PostMsgWndInsert(this, false, false);
		}

		/// <summary>
		/// Re-lays the content around the resized atom's chunk and puts the caret where the layout
		/// returns. Atoms that are not inline in this window only reach the base handler.
		/// </summary>
		public override void AfterOwnedAtomResized(Atom atom)
		{
			ContentChunk chunk = ChunkFromAtom(atom);
			if (chunk != null)
			{
				TextPosition pos = _textContent.AfterChunkResize(chunk, CurrentPosition);
				SafeMoveTo(true, pos);
				Invalidate();
			}
			base.AfterOwnedAtomResized(atom);
		}

		public override void BeforeOwnedAtomDeleted(Atom atom)
		{
			ContentChunk chunk = ChunkFromAtom(atom);
			if (chunk != null)
			{
				// The caret is placed on the atom's chunk so that DoDelete removes it from the
				// text before the base class deletes the atom.
				TextPosition pos = new TextPosition(chunk, 0);
				SafeMoveTo(false, pos);
				DoDelete();
			}
			base.BeforeOwnedAtomDeleted(atom);
		}

		/// <summary>
		/// Scans every chunk of every line and compares atoms by reference. Returns null when the
		/// atom is not inline here.
		/// </summary>
		private ContentChunk ChunkFromAtom(Atom atom)
		{
			TextLine line = _textContent.GetFirstLine();
			while (line != null)
			{
				foreach (ContentChunk chunk in line.Chunks)
				{
					if (chunk is AtomChunk)
					{
						if (((AtomChunk)chunk).Atom == atom)
							return chunk;
					}
				}
				line = _textContent.NextLine(line);
			}
			return null;
		}

		/// <summary>
		/// Inserts the picked symbol by its identifier. It returns without inserting when no dialog
		/// is available, the dialog is cancelled or nothing is picked.
		/// </summary>
		public void AskAndInsertImage()
		{
			using (ISymbolPickerDialog dlg = AppMngr.GetSystemDialog<ISymbolPickerDialog>(MainWindow))
			{
				if (dlg == null)
					return;
				dlg.InitializeDialog(MainWindow.MediaManager, "Select Symbol", null, true, false, false);
				if (dlg.ShowDlg() != DialogReturn.Ok)
					return;
				if (dlg.CurrentSymbolRef == null)
					return;
				InsertImage(dlg.CurrentSymbolRef.Identifier);
			}
		}

		/// <summary>
		/// Drops are refused while a system dialog is open. Otherwise only images, text or sounds
		/// show the copy effect.
		/// </summary>
		public override void OnDragEnter(DragEventArgs e)
		{
			DataObjectHelper helper = new DataObjectHelper(e.Data);
			if (_mainWindow.InSystemDialog())
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			if (helper.HasImage() || helper.HasText() || helper.HasSound())
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Drops are accepted in Use mode, and in Design mode when the window is not in its edit
		/// mode. The checks run in a fixed order: image data, then a SymbolReference object, then
		/// text, then sound. Only the first kind found is inserted, at the drop point.
		/// </summary>
		public override void OnDragDrop(DragEventArgs e)
		{
			if (Mode != ApplicationMode.Use)
			{
				if (Mode != ApplicationMode.Design || _editMode == MessageWindowEditMode.EditMode)
					return;
			}
			DataObjectHelper helper = new DataObjectHelper(e.Data);
			if (_mainWindow.InSystemDialog())
				return;
			// Design-mode edits are wrapped in pre and post page-edit calls.
			if (Mode == ApplicationMode.Design)
				MainWindowHost.OnPrePageEdit(PageOf(), "Drag & Drop");
			if (helper.HasImage())
			{
				SymbolReference symbolRef;
				symbolRef = helper.ToSymbolRef(_mainWindow.MediaManager);		// Try to get the actual symbol, used to restrict size of image
				if (symbolRef != null)
				{
					int nNativeSize = symbolRef.NativeWidth;
					MoveToXY(e.X, e.Y);
					InsertImage(symbolRef);
				}
			}
			else if (helper.HasType(typeof(SymbolReference)))
			{
				SymbolReference symbolRef;
				symbolRef = (SymbolReference)helper.GetData(typeof(SymbolReference));		// Use data directly if has type SymbolReference
				MoveToXY(e.X, e.Y);
				InsertImage(symbolRef);
			}
			else if (helper.HasText())
			{
				string text;
				text = helper.GetTextContent();
				if (!string.IsNullOrEmpty(text))
				{
					MoveToXY(e.X, e.Y);
					InsertText(TextContent.ConvertRawText(text));
				}
			}
			else if (helper.HasSound())
			{
				string sound;
				sound = helper.GetSound();
				if (!string.IsNullOrEmpty(sound))
				{
					// The sound is embedded through the media manager, and only its link is
					// inserted as sound markup.
					string link = MainWindow.MediaManager.CreateEmbeddedLink(sound);
					if (!string.IsNullOrEmpty(link))
					{
						MoveToXY(e.X, e.Y);
						_mainWindow.PreMsgWndInsert(this, "");
						DoInsertText(SoundChunk.EncodeMarkup(link), false);
						_mainWindow.PostMsgWndInsert(this, false, false);
					}
				}
			}
			if (Mode == ApplicationMode.Design)
			{
				Page pg = PageOf();
				if (pg != null)
					MainWindowHost.OnPostPageEdit(pg, "Drag & Drop");
			}
		}

		/// <summary>
		/// Leaves the caret where it is when the point does not map to a text position.
		/// </summary>
		private void MoveToXY(int x, int y)
		{
			TextPosition pos = XYToPosition(x, y, true);
			if (pos != null)
				SafeMoveTo(false, pos);
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.I:
					_iIsDown = false;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Enter starts a new paragraph, and other control characters go to HandleControlKeys. A
		/// printable character replaces any selection in a separate undo frame, then gets any
		/// pending accent applied, and is inserted in its own frame.
		/// </summary>
		public override void OnKeyPress(KeyPressEventArgs e)
		{
			char ch = e.KeyChar;
			if (ch == '\r')
			{
				InsertNewLine();
			}
			else if (char.IsControl(ch))
			{
				HandleControlKeys(ch);
			}
			else
			{
				if (HasSelection())
				{
					OpenUndoFrame();
					DeleteSelection();
					CloseUndoFrame();
				}
				// The acute sign (accent ecute - used in over 100 languages) is
				// mapped to the single quote key
				if (_accent != AccentKey.None)
				{
					ch = ProcessAccent(_accent, ch);
					_accent = AccentKey.None;
				}

				string chStr;
				// A typed brace is doubled so that it is stored as a literal brace rather than
				// opening a markup tag.
				if (ch == '{')
					chStr = "{{";
				else
					chStr = new string(ch, 1);

				// We mark this by saying we have content
				_undoStack.OpenFrame(true);

				InsertText(chStr);

				CloseUndoFrame();
			}
			if (TextChanged != null)
				TextChanged(this);
		}

		/// <summary>
		/// The paragraph break is registered for undo before it is made, inside the same frame as
		/// the deletion of any selection.
		/// </summary>
		public void InsertNewLine()
		{
			OpenUndoFrame();

			if (HasSelection())
				DeleteSelection();
			_undoStack.RegisterNewParagraph(CurrentPosition);

			NewParagraph();

			CloseUndoFrame();
		}

		/// <summary>
		/// Looks the accent and character up in _accentKeys. A pair with no entry returns the
		/// character unchanged.
		/// </summary>
		private static char ProcessAccent(AccentKey acc, char ch)
		{
			for (int i = 0; i < _accentKeys.Length; i++)
			{
				if (_accentKeys[i].Accent == acc && _accentKeys[i].InChar == ch)
					return _accentKeys[i].OutChar;
			}
			return ch;
		}

		/// <summary>
		/// Slots embedded in the text are resolved before insertion, and the suppress value they
		/// yield is passed on to PreMsgWndInsert. With Default, text is symbolated only when
		/// Symbolate is on and the text holds no button yet. Never turns off AlwaysSymbolate only
		/// for this insert, and the original value is restored afterward.
		/// </summary>
		public void InsertText(string text, bool isUserText, SymbolateType symbolateType)
		{
			// When user is typing in stuff, convert '{' to "{{" so that it is not subject to auto-markup
			if (isUserText)
				text = TextContent.ConvertRawText(text);

			if (String.IsNullOrEmpty(text))
				return;

			string suppress;
			string processText = ResolveEmbeddedSlots(_mainWindow, text, /*onlyPopulated*/null, /*isDynamicText*/true, out suppress);

			_mainWindow.PreMsgWndInsert(this, suppress);
			
			bool autoSymbolate = false;
			bool origAlwaysSymbolate = _textContent.AlwaysSymbolate;
			
			if (symbolateType == SymbolateType.Always)
			{
				autoSymbolate = true;
			}
			else if (symbolateType == SymbolateType.Default)
			{
				if (Symbolate)
				{
					if (!TextContent.ContainsButton(processText))
						autoSymbolate = true;
				}
			}
			else if (symbolateType == SymbolateType.Never)
			{
				_textContent.AlwaysSymbolate = false;
			}

			if (autoSymbolate)
				InsertSymbolatedText(processText);
			else
				InsertText(processText);

			_textContent.AlwaysSymbolate = origAlwaysSymbolate;
			_mainWindow.PostMsgWndInsert(this, /*forceSuppressUserEdit*/false, false);
		}

		/// <summary>
		/// Returns true when the text holds any speech-effect, speech-style, button, code, sound or
		/// paragraph tag.
		/// </summary>
		public static bool ContainsIllegalButtonText(string text)
		{
			return TextMarkupTag.HasTag(text, TextMarkupTagType.SpeechEffect)
				|| TextMarkupTag.HasTag(text, TextMarkupTagType.SpeechStyle)
				|| TextMarkupTag.HasTag(text, TextMarkupTagType.Button)
				|| TextMarkupTag.HasTag(text, TextMarkupTagType.Code)
				|| TextMarkupTag.HasTag(text, TextMarkupTagType.Sound)
				|| TextMarkupTag.HasTag(text, TextMarkupTagType.Paragraph);
		}

		/// <summary>
		/// Passes true as DoInsertText's second argument, which every internal structured insert
		/// above passes as false.
		/// </summary>
		public void InsertText(string str)
		{
			DoInsertText(str, true);
		}
	}
}
