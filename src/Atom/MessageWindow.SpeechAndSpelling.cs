using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;

namespace PelteMex.Atom
{
    public partial class MessageWindow : AtomOpen, PelteMex.Themes.IThemeable, PelteMex.Interfaces.IAtomSymbolatable
    {
        #region speech methods

        public void SpeakAll(PelteMex.Core.SoundFinishedCallback finishedCallback) {
            String text = _textContent.GetSpeakingText(null, null);

            if (!ValidateSpeakingParams(String.IsNullOrEmpty(text), finishedCallback))
                return;

            if (SpeakTextAndHighlight(text, _textContent.StartPositionOf(), null, finishedCallback)) {
                // ClearNext is set only when speech actually started. Failed validation returns
                // false and leaves it alone.
                if (ClearAfterSpeech  &&  Autoprocessing)
                    ClearNext = true;
            }
        }

        bool SpeakTextAndHighlight(string text, TextPosition startPos, TextPosition afterHighlightPos, PelteMex.Core.TTSHighlightType hType, PelteMex.Core.TTSRangeHighlightType highlightStyle1, System.Drawing.Color highlightColor1,
                                     PelteMex.Core.TTSRangeHighlightType highlightStyle2, System.Drawing.Color highlightColor2, PelteMex.Core.SoundFinishedCallback finishedCallback)
        {
            // Validate the parameters
            if( !ValidateSpeakingParams(String.IsNullOrEmpty(text), finishedCallback))
                return false;

            // Check whether we are supposed to do highlighting at all
            if (hType == PelteMex.Core.TTSHighlightType.None) {
                // In the no-highlight path nothing moves the caret later, so it is moved right
                // away.
                AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, text, true, false, null, finishedCallback);

                // Are we supposed to move at all?
                if( afterHighlightPos != null  &&  afterHighlightPos != CurrentPosition)
                    SafeMoveTo( false, afterHighlightPos );
            }
            else {
                // A live selection would be drawn over the word highlights.
                ClearSelection();

                // With no target given, the caret returns to where it was before speaking once the
                // End callback runs.
                if( afterHighlightPos == null )
                    _afterHighlightPos = CurrentPosition;
                else
                    _afterHighlightPos = afterHighlightPos;

                // Prediction is suspended while highlighting and resumed in CleanupAfterHighlight.
                // If the End callback never comes, prediction stays suspended.
                if( _mainWindow.ThePredictor != null )
                    _mainWindow.ThePredictor.SuspendPrediction();
                _highlightStartPosition = startPos;

                PelteMex.Core.TTSBookmarkInfo info = new PelteMex.Core.TTSBookmarkInfo(hType, highlightStyle1, highlightColor1, highlightStyle2, highlightColor2, HighlightCallback);

                // Kick off the speech
                AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, text, true, false, info, finishedCallback);
            }

            return true;
        }

        // Speak the text with hintbook highlighting
        bool SpeakTextAndHighlight(string text, TextPosition startPos, TextPosition afterHighlightPos, PelteMex.Core.SoundFinishedCallback finishedCallback) {
            return SpeakTextAndHighlight( text, startPos, afterHighlightPos, 
                                          AppMngr.SettingsCache.TextHighlightType, 
                                          AppMngr.SettingsCache.TextHighlightStyle1, AppMngr.SettingsCache.TextHighlightColor1,
                                          AppMngr.SettingsCache.TextHighlightStyle2, AppMngr.SettingsCache.TextHighlightColor2, finishedCallback );
        }

        void ScrollToPosition(TextPosition pos) {

			// Make sure the highlighted words are visible
            TextLine line = MakePositionVisible(_startLine, pos);
			if (line != _startLine)
				ResetStartLine(line);
		}

        #region hintbook highlighting					
        // Callback from the TTS engine			
        void HighlightCallback( PelteMex.Core.TTSBookmarkCallbackType type, string bookmark, PelteMex.Core.TTSBookmarkInfo info) {
            if (_textContent == null)
				return;

            if (type == PelteMex.Core.TTSBookmarkCallbackType.Start) {

				// Find the position of the first word (forward or backward)
				_currentWordPos = _textContent.MoveToStartOfWord(_highlightStartPosition, true);
				_currentWordEnd = null;
				_symbolChunk = null;
			}
            else if (type == PelteMex.Core.TTSBookmarkCallbackType.Word) {
				ClearHighlights();

				// Check if we ended up trying to highlight the next word, which would happen when we
				// are doing a multiple char group highlight type
				if( _currentWordEnd != null ) {
					// A non-null end means the previous Word callback left off past a word or
					// sentence. Resume from the position after it so the next word is found from
					// there.
					_currentWordPos = _textContent.NextPosition(_currentWordEnd);
					_currentWordEnd = null;
				}
                
				// Once the walk has run past the end of the text, later Word callbacks only clear
				// the highlights and never redraw.
				if( _currentWordPos == null )
					return;

				// Make sure we are on a word and not a punctuation
				_currentWordPos = _textContent.MoveToStartOfWord(_currentWordPos, true);
				if ( _currentWordPos != null ) {
					// Highlight the current word
					switch( info.Type ) {
                        case PelteMex.Core.TTSHighlightType.Word: {
							// Find the end of the word we need to highlight
							_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
							if( _currentWordEnd == null )
								return;

							ScrollToPosition( _currentWordPos );

							AddToHighlights(_currentWordPos, _currentWordEnd, info.Style1, info.Color1);
                            
							// Move the current word pointer to the next character past the end
							_currentWordEnd = _textContent.NextPosition(_currentWordEnd);
							break;
						}
                        case PelteMex.Core.TTSHighlightType.Sentence: {
							ScrollToPosition( _currentWordPos );
							TextPosition sentenceStartPos, sentenceEndPos;

							// Find out where the current sentence we are on starts and ends
							_textContent.SentenceBoundaryFromPosition(_currentWordPos, out sentenceStartPos, out sentenceEndPos);

							// Highlight the entire sentence
							AddToHighlights(sentenceStartPos, sentenceEndPos, info.Style1, info.Color1);

							// Move the current word pointer to the next character past the end of the word
							// we just processed now
							_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
							break;
						}
                        case PelteMex.Core.TTSHighlightType.TwoLevelWord: {
							ScrollToPosition( _currentWordPos );

							TextPosition sentenceStartPos, sentenceEndPos;

							// Find out where the current sentence we are on starts and ends
							_textContent.SentenceBoundaryFromPosition(_currentWordPos, out sentenceStartPos, out sentenceEndPos);

							// Highlight the entire sentence
							if (sentenceStartPos != null && sentenceEndPos != null) {
								// Style2 and Color2 mark the sentence and Style1 and Color1 mark
								// the word. The sentence range is added first so the word range
								// comes later in the list.
								AddToHighlights(sentenceStartPos, sentenceEndPos, info.Style2, info.Color2);
							}

							// Find the end of the word we need to highlight
							_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);

							// Highlight the words
							if (_currentWordEnd != null) {
								AddToHighlights(_currentWordPos, _currentWordEnd, info.Style1, info.Color1);
							}
							break;
						}
                        case PelteMex.Core.TTSHighlightType.SymbolateButton: {
							SymButtonChunk symButtonChunk = _textContent.ChunkFromPosition( _currentWordPos ) as SymButtonChunk;

							// Only one symbol button is lit at a time. The previous one is
							// switched off when speech moves onto a different chunk.
							if (_symbolChunk != null  &&  _symbolChunk != symButtonChunk)
								_symbolChunk.HighlightSymbol = false;

							_symbolChunk = symButtonChunk;

							if( _symbolChunk != null )
								_symbolChunk.HighlightSymbol = true;

							// Find the end of the word we need to highlight
							_currentWordEnd = _textContent.FindWordEnd(_currentWordPos, true);
							if( _currentWordEnd != null )
								ScrollToPosition( _currentWordPos );
							break;
						}
					}
				}

				// Force redrawing without it checking if we changed size or anything else which is 
				// not true in this case
				_forceHighlight = true;

				// Redraw
				Invalidate();
			}
            else if (type == PelteMex.Core.TTSBookmarkCallbackType.End) {
				// Make sure we no longer highlight a symbol
				if( _symbolChunk != null ) {
					_symbolChunk.HighlightSymbol = false;
					_symbolChunk = null;
				}

				// End also runs the cleanup, which restores the caret and resumes prediction that
				// was suspended before speaking.
				CleanupAfterHighlight();
			}
		}

		// Called when we are done processing the speech
		void CleanupAfterHighlight() {
			if (_textContent == null)
				return;

			ClearSelection();

			// Remove highlights from the syllabified words
			_highlights = null;

			// Stop forcing the highlight redraw
			_forceHighlight = false;

			// The move happens after _highlights is cleared, so the repaint does not show stale
			// ranges.
			if (_afterHighlightPos != null) {
				MoveTo(_afterHighlightPos);
				_afterHighlightPos = null;
			}

			// Resume the prediction
			if( _mainWindow.ThePredictor != null )
				_mainWindow.ThePredictor.ResumePrediction();

			// Prediction was suspended during speech, so it is refreshed from the restored caret
			// position.
			UpdatePredictors();
			Invalidate();
		}

		// Clears all markers
		public void ClearHighlights() {
			if( _highlights == null )
				_highlights = new List<TextHighlightRange>();
			else
				_highlights.Clear();
		}

		// Adds a highlight marker to the list to mark it for highlighting
		public void AddToHighlights( TextPosition startPos, TextPosition endPos, PelteMex.Core.TTSRangeHighlightType hiType, System. Drawing.Color color) {
			// Callers must run ClearHighlights first. Until then _highlights can be null, for
			// example after CleanupAfterHighlight.
			_highlights.Add( new TextHighlightRange( hiType, startPos, endPos, color ));
		}

#endregion
					
        bool ChunkHandleMouseDown(ContentChunk chunk, TextPosition pos, System.Windows.Forms.MouseEventArgs e) {

			// A press on a slot only places the caret. Editing happens on mouse up.
			if( chunk is SlotButtonChunk  ||  chunk is SlotChunk ) {
                SafeMoveTo(false, pos);
				return true;
			}

			return false;
		}

		bool ChunkHandleMouseDrag(ContentChunk chunk, TextPosition pos, System.Windows.Forms.MouseEventArgs e) {
			return false;
		}

		bool ChunkHandleMouseUp(ContentChunk chunk, TextPosition pos, System.Windows.Forms.MouseEventArgs e) {

			if( chunk is SpeechStyleChunk ) {
				ClearNext = false;

				SpeechStyleChunk speechChunk = chunk as SpeechStyleChunk;
				using (ISpeechStyleEditor dlg = AppMngr.GetSystemDialog<ISpeechStyleEditor>( _mainWindow )) {
					dlg.InitializeDialog( speechChunk.TheSpeechStyle );

                    // This blocks the modal dialog's focus change from ending in-place editing
                    // while it is open.
                    AllowEndEditInPlace = false;
					PelteMex.Interfaces.DialogReturn dlgOk = dlg.ShowDlg();
                    AllowEndEditInPlace = true;

                    if (dlgOk == PelteMex.Interfaces.DialogReturn.Ok) {

						PelteMex.Core.SpeechStyle newStyle = dlg.CurrentStyle;

						// Make sure the style exists to avoid a crash later on
						if( !newStyle.AnyStyles() )
							newStyle = null;

						Paragraph para = null;
						int offset = 0;

						// The position is saved as paragraph and offset before restyling, because
						// ResetSpeechStyles rebuilds the chunks and a TextPosition into them would
						// go stale.
						if( newStyle != null )
							// Set aside the position we are at now if we can add the style
							_textContent.PositionToParaOffset(CurrentPosition, out para, out offset);

						_textContent.ResetSpeechStyles(chunk, speechChunk.TheSpeechStyle, newStyle);

						// Make the current position go back where it was
                        if (newStyle == null) {
                            // The marker chunk is one position wide, so selecting from pos to the
                            // next position deletes just that marker.
                            Select(pos, _textContent.NextPosition(pos));
                            DeleteSelection();
                        } else {
                            CurrentPosition = TextContent.ParaOffsetToPosition(para, offset);
                            _startLine = MakePositionVisible(_startLine, CurrentPosition);
                            ResetStartLine(_startLine);
                            Invalidate();

                            MarkAsModified();
                        }
                    }
				}
				return true;
			}

			// Check for spelling
			if( !ReallyInDesignMode() && DoSpellSuggestions()  &&  chunk is TextChunk )
				return ProcessMisspelling( pos );

			if (CanResizeChunk(chunk)) {
				SelectResizeChunk(chunk);
				return true;
			}

			return false;
		}

		bool CanResizeChunk(ContentChunk chunk) {
			return false;
		}

		void SelectResizeChunk(ContentChunk chunk) {
			TextPosition pos = new TextPosition(chunk, 0);
			SafeMoveTo(false, pos);
			_textContent.SetResizeChunk(chunk);
			Invalidate();
		}

		bool ChunkHandleRightClick(ContentChunk chunk, TextPosition pos, System.Windows.Forms.MouseEventArgs e) {
			
			PelteMex.LWData.SymbolatePrefs prefs = PelteMex.LWData.CultureBoss.SearchLanguage.SymbolatePrefs;

			// Buttons whose label is blank or whitespace have nothing to symbolate, so the click
			// falls through to the caller.
			if (chunk is SymButtonChunk && !string.IsNullOrEmpty( (chunk as SymButtonChunk).Text.Trim()) ) {
				SymButtonChunk symChunk = chunk as SymButtonChunk;

				List<PelteMex.LWData.SymbolReference> symbolRefList = PelteMex.LWData.LWDataManager.GetSymbolRefListForSymbolate( symChunk.Text, symChunk.SymbolRef, this.MainWindow.MediaManager);

				if (symbolRefList == null || symbolRefList.Count == 0 )
					return false;
				
				string newLabel;
				PelteMex.LWData.SymbolReference newSymbolRef;
				List<PelteMex.LWData.SymbolReference> symbolRefListForSymbolate;

				if (EditSymbolateButton(symChunk.Text, symbolRefList, out newLabel, out newSymbolRef, out symbolRefListForSymbolate )) {

					if( !string.IsNullOrEmpty( newLabel )) {
						List<string> identifierList = new List<string>();
						// Save the prefs
						foreach (PelteMex.LWData.SymbolReference symRef in symbolRefListForSymbolate) {
							identifierList.Add( symRef.Identifier);
							if ( prefs.SaveDefaultOnly)
								break;
						}
                        prefs.SetPreferences( newLabel, identifierList );
					}

					// Replace chunk
					ReplaceSymButtonChunk( symChunk, newLabel, newSymbolRef );                    

                    return true;
				}
                // A cancelled edit is still reported as handled, so the click is consumed.
                return true;
			}
			return false;
		}

		void ReplaceSymButtonChunk( SymButtonChunk sbChunk, string newLabel, PelteMex.LWData.SymbolReference newSymbolRef ) {

			TextPosition startPos	= new TextPosition(sbChunk, 0);
			ContentChunk nextChunk	= _textContent.NextChunk( sbChunk );

			// A button that is the last chunk has no end position to select, so it is left
			// unchanged.
			if( nextChunk != null ) {

				TextPosition endPos = new TextPosition(nextChunk, 0);

				// The marker sits at the start of the following chunk, so it survives the delete
				// and insert and gives back the caret position afterwards.
				_textContent.EmbedPositionMarker( endPos, "SymbolReplace" );
				_mainWindow.PreMsgWndInsert( this, "" );

                Select(startPos, endPos);

				// Make sure not to delete the normal symbol if we want no symbol
				if( newSymbolRef != null  &&  !newSymbolRef.HasValidSymbol )
					newSymbolRef = null;

				// Insert new button chunk
				InsertButton( newLabel, newSymbolRef, null, null );

				// Restore position
				TextPosition pos = _textContent.ExtractPositionMarker( "SymbolReplace" );
				if (pos != null)
					SafeMoveTo(false, pos);

				_mainWindow.PostMsgWndInsert( this, false, false );
			}
		}

		// In the case of symbolate we do not want to allow removing this symbol because this would mean that we 
		// want no symbol for solely punctuation character or empty symbols
		bool IsGoodSymButton(SymButtonChunk chunk) {
			if (chunk == null || string.IsNullOrEmpty( chunk.Text ))
				return false;

			for (int i = 0; i < chunk.Text.Length; i++) {
				char ch = chunk.Text[i];
				if (PelteMex.LWData.LWDataManager.IsWordCharacter(ch) || char.IsDigit(ch))
					return true;
			}

			return false;
		}

		SymButtonChunk			SymbolButtonAtPosition () {
			SymButtonChunk sbChunk = _textContent.ChunkFromPosition( CurrentPosition ) as SymButtonChunk;
			// The caret may sit just after a button, so the previous position is tried as well.
			if (IsGoodSymButton( sbChunk ))
				return sbChunk;

			// Search the previous position then
			TextPosition curPos = _textContent.PrevPosition( CurrentPosition );
			if (curPos == null)
				return null;

			sbChunk	= _textContent.ChunkFromPosition( curPos ) as SymButtonChunk;
			if (IsGoodSymButton( sbChunk ))
				return sbChunk;

			return null;
		}

		void ToggleSymButton( bool isForward ) {
			SymButtonChunk sbChunk = SymbolButtonAtPosition();
			if (sbChunk != null) {

				PelteMex.LWData.SymbolReference symbolRef = sbChunk.SymbolRef;
				List<PelteMex.LWData.SymbolReference> symbolRefList = PelteMex.LWData.LWDataManager.GetSymbolRefListForSymbolate( sbChunk.Text, symbolRef, this.MainWindow.MediaManager );
				if (symbolRefList != null  &&  symbolRefList.Count > 0) {
					// If the current symbol is not in the list, the index stays 0 and the first
					// candidate is used. The list wraps in both directions: with 3 entries,
					// forward from index 2 goes to 0 and backward from 0 goes to 2.
					int switchToIndex = 0;

					int index=0;
					foreach (PelteMex.LWData.SymbolReference symRef in symbolRefList) {
						if( SymbolIsSame( symRef, symbolRef )) {
							if( isForward ) {
								if( index == symbolRefList.Count - 1 )
									switchToIndex = 0;
								else
									switchToIndex = index + 1;
							} else {
								if( index == 0 )
									switchToIndex = symbolRefList.Count - 1;
								else
									switchToIndex = index - 1;
							}

							break;
						}
						index++;
					}

					// A list with a single entry maps back onto itself, so no replacement happens.
					if (!SymbolIsSame(symbolRefList[switchToIndex], symbolRef)) {
						ReplaceSymButtonChunk( sbChunk, sbChunk.Text, symbolRefList[switchToIndex] );
					}
				}
			}
		}

		bool SymbolIsSame(PelteMex.LWData.SymbolReference symbolRef1, PelteMex.LWData.SymbolReference symbolRef2) {
			// Null references and null identifiers both count as "", so two symbol-less references
			// compare equal. The comparison ignores case.
			string identifier1 = (symbolRef1 == null ? "" : ( symbolRef1.Identifier == null ? "" : symbolRef1.Identifier));
			string identifier2 = (symbolRef2 == null ? "" : ( symbolRef2.Identifier == null ? "" : symbolRef2.Identifier));

			return string.Equals( identifier1, identifier2, StringComparison.OrdinalIgnoreCase );
		}

		bool EditSymbolateButton(string label, List<PelteMex.LWData.SymbolReference> symbolRefList, out string newLabel, out PelteMex.LWData.SymbolReference newSymbolRef, out List<PelteMex.LWData.SymbolReference> newSymbolRefList) {

			newLabel = null;
			newSymbolRef = null;
			newSymbolRefList = null;

			// The symbol editor opens only outside runtime. In runtime a right-click on a button
			// returns false from here.
			if ( Mode != ApplicationMode.Use ) {
				using (ISymbolateBtnEditor dlg = AppMngr.GetSystemDialog<ISymbolateBtnEditor>(null)) {
					if (dlg == null)
						return false;

					dlg.InitializeDialog( symbolRefList, label );

                    AllowEndEditInPlace = false;
                    PelteMex.Interfaces.DialogReturn dlgOk = dlg.ShowDlg();
                    AllowEndEditInPlace = true;

                    if ( dlgOk == PelteMex.Interfaces.DialogReturn.Ok) {
						newLabel = dlg.CurLabel;
						newSymbolRef = dlg.CurSymbolRef;
						newSymbolRefList = dlg.CurSymbolRefList;
						return true;
					}
				}
			}

			return false;
		}
                        
		bool ProcessMisspelling(TextPosition pos) {
			TextPosition startPos, endPos;
			string sMisspelling = FindMisspelling( pos, out startPos, out endPos);
			if( sMisspelling != null) {
                List<String> suggestions;
                // A word that now passes the check, for example after it was added to a
                // dictionary, is still reported as handled but opens no dialog.
                if (!PelteMex.LWData.LWDataManager.SpellCheck.CheckWordAndSuggest(PelteMex.LWData.LWDataManager.ActiveLemmaBoss, sMisspelling, out suggestions)) {
                    ClearNext = false;

                    // FindMisspelling returns the inclusive last character, so the selection is
                    // extended one position to cover it.
                    endPos = _textContent.NextPosition(endPos);
                    Select(startPos, endPos);

                    TextPosition sentenceStartPos;
                    String sentence = GetSentenceAtPosition(startPos, out sentenceStartPos);

                    using (ISpellCheckDialog dlg = AppMngr.GetSystemDialog<ISpellCheckDialog>(this.MainWindow)) {
                        Page thisPage = PageOf();
                        // Removal is offered everywhere except on project manager pages. A window
                        // with no page allows it.
                        bool bAllowRemove = thisPage == null || thisPage.Location != Page.PageLocation.ProjectManager;

                        dlg.InitializeDialog(_mainWindow, this, sMisspelling, sentence, false, bAllowRemove, suggestions);
                        
                        AllowEndEditInPlace = false;
                        PelteMex.Interfaces.DialogReturn dlgOk = dlg.ShowDlg();
                        AllowEndEditInPlace = true;

                        if (dlgOk == PelteMex.Interfaces.DialogReturn.Cancel) {
                            ClearSelection();
                        } else {
                            // A remaining selection means a replacement was applied. The caret
                            // moves past it and the markers are rebuilt.
                            if (HasSelection()) {
                                MoveToEndOfSelection();
                                UpdateSpelling(MsgWndActionType.Refresh, null);
                                Invalidate();
                            }
                        }
                    }

                    if (TextChanged != null)
                        TextChanged(this);
                }
				return true;
			}

			return false;
		}

        string FindMisspelling(TextPosition pos, out TextPosition startPos, out TextPosition endPos) {
            foreach( TextRange curRange in _misspellings) {
                // Both ends are inclusive, so a click exactly at a range's stored end position
                // also matches. That end is one past the word, as CheckForMisspelling stores it.
                if( pos >= curRange.StartPos  &&  pos <= curRange.EndPos ) {
                    startPos = curRange.StartPos;
                    endPos = curRange.EndPos;

                    endPos = _textContent.PrevPosition( endPos );

                    return GetText( startPos, endPos, GetTextType.Plain, false, false, false);
                }
            }

            startPos = null;
            endPos = null;
            return null;
        }

		public void EditCurrentSlot() {
			// First make sure we find the slot we are going to edit
			TextPosition editPos;
			if (HasSelection()) {
				if( _selectionStart < _selectionEnd ) {
					// Only a one-position selection in either direction, which is a single slot,
					// can be edited. Wider selections are ignored.
					if( _selectionEnd == _textContent.NextPosition( _selectionStart ))
						editPos = _selectionStart;
					else
						return;
				}
				else {
					if( _selectionStart == _textContent.NextPosition( _selectionEnd ))
						editPos = _selectionEnd;
					else
						return;
				}
			}
			else
				editPos = CurrentPosition;

			// Bail out if there is nothing to do
			ContentChunk chunk = _textContent.ChunkFromPosition( editPos );
			if (chunk == null || !(chunk is SlotChunk) && !(chunk is SlotButtonChunk))
				return;

			ClearSelection();
			SafeMoveTo( false, editPos );
			// This reuses the click handler. It passes null event arguments, so that handler must
			// not read them.
			ChunkHandleMouseUp(chunk, CurrentPosition, null);
		}

#endregion

        #region emdded code				
        public static String ResolveEmbeddedSlots(MainWindow mainWindow, String text, PelteMex.LWData.SymbolReference symbolRef , bool noSyms, out string textToSpeak)
        {
            textToSpeak = "";
            if (text == null)
                return "";

            // Slot buttons are first turned into plain slots, so the loop below handles only one
            // tag type and rebuilds buttons as needed.
            text = SubstituteForSlotButtons(mainWindow, text);
            text = DefeatureParagraphTags(text);

            // Scan break it down into regular text and slot components, as well as highlighting
            // and resolve the slots

            String result = "";
            bool bAddSpace = false;

            do {
                String leftovers = TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.Slot, false, ref text);
                if (null != leftovers && leftovers.Length > 0) {
                    // Check if the last thing we added was a symbol
                    if (bAddSpace) {
                        // The leftovers we have did not start with any whitespace.  Add a space to
                        // separate the symbol from the text
                        textToSpeak = textToSpeak + " ";
                        bAddSpace = false;
                    }

                    textToSpeak = textToSpeak + leftovers;

                    // Check if we want to symbolate the text as well - strip out punctuation since that makes the slot button
                    // only partially valid as otherwise only the punctuation would count as a character with a valid symbol and 
                    // that is confusing
                    if (symbolRef == null || noSyms || DontAddSymbolToText( leftovers)) {
                        result += leftovers;
                    } else {
                        result += SymButtonChunk.EncodeMarkup(leftovers, symbolRef);
                        bAddSpace = true;
                    }
                }

                // Process any slot chunks
                if (null != text) {
                    TextMarkupTag tag = TextMarkupTag.ParseOne(ref text);
                    // Get any replacement value for the slot
                    PelteMex.LWData.SymbolReference symbolRefOut;
                    String newValue = GetNewSlotValue(mainWindow, tag.SlotName, tag.StringValue, out symbolRefOut);
                    // If no replacement value comes back, the slot's stored value is kept.
                    if (newValue == null ) {
                        newValue = tag.StringValue;
                    }

                    // Always
                    textToSpeak = textToSpeak + newValue + " ";

                    if (symbolRef == null || noSyms) {
                        result = result + SlotChunk.EncodeMarkup(tag.SlotName, newValue);
                    } else {
                        MessageWindow msgWnd = mainWindow.MsgWnd;

                        ProjectSys.MpsMediaCacheManager mediaManager = null;
                        // The media manager is passed only in runtime mode. In other modes symbol
                        // lookup gets null.
                        if (msgWnd != null  &&  msgWnd.Mode == ApplicationMode.Use)
                            mediaManager = mainWindow.MediaManager;

                        PelteMex.LWData.SymbolReference symbolRefNew;
                        if (msgWnd != null)
                            symbolRefNew = PelteMex.LWData.LWDataManager.GetBestSymbolRef(newValue, msgWnd.SymbolateWhat, msgWnd.SymbolateWords, mediaManager);
                        else
                            symbolRefNew = PelteMex.LWData.LWDataManager.GetBestSymbolRef(newValue, mediaManager);

                        // A slot with no matching symbol is still encoded as a plain slot, so its
                        // value can be filled later.
                        if (symbolRefNew != null)
                            result += SlotButtonChunk.EncodeMarkup(newValue, symbolRefNew, SymbolButtonHeight, tag.SlotName, newValue);
						// No symbol found - still work as slot chunk though
						else
							result += SlotChunk.EncodeMarkup(tag.SlotName, newValue);
					}
                }

            } while (text != null);

            return result;
        }

        static bool DontAddSymbolToText(string text) {
            if (text == null || text.Length == 0)
                return true;

            for (int i = 0; i < text.Length; i++) {
                // Inevitably we require two spaces around symbols to make them count as symbols so if the text is 
                // puncuation or whitespace, just leave it be without trying to symbolate.
                if (!char.IsWhiteSpace(text[i])  &&  !char.IsPunctuation(text[i]))
                    return false;
            }

            // No real characters found, leave it be
            return true;
        }

        // Get rid of any designer added paragraph tags.  They may have been translated into the auto-generated
        // speak name and could confuse the manually added form.
        static string DefeatureParagraphTags(string text) {

            string newText = "";

            do {
                // Skip past remnants based on the auto-generated name
                string leftovers = TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.Paragraph, false, ref text);
                if (null != leftovers && leftovers.Length > 0)
                    newText += leftovers;

                // Move past the embedded paragraph markup
                if (null != text) {
                    // Each paragraph tag is replaced by a bare "{:p}", dropping whatever the tag
                    // held.
                    newText += "{:p}";
                    text = TextMarkupTag.SkipPastTag(text);
                }
            } while (text != null);

            return newText;
        }

        static string SubstituteForSlotButtons(MainWindow mainWindow, string text) {

            string newText = "";

            do {
                // Collect the text up to the next slot button
                string leftovers = TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.SlotButton, false, ref text);
                if (null != leftovers && leftovers.Length > 0)
                    newText += leftovers;

                // Process any slot button chunks
                if (null != text) {
                    TextMarkupTag tag = TextMarkupTag.ParseOne(ref text);
                    newText += SlotChunk.EncodeMarkup(tag.SlotName, tag.StringValue);
                }
            } while (text != null);

            return newText;
        }

		public bool HasCode()	{ return _textContent.HasCode();  }
        public override void RecomputeCode() { ExecuteCode(); }
        public void ExecuteCode() {
			if( _textContent != null  &&  _textContent.HasCode( )) {
                // Make sure we keep our old place in the field, as the code might move things around
                _textContent.EmbedPositionMarker(_currentPosition, "ResizeCurPosition");

                bool bChangedValues;
				_textContent.ExecuteCode( out bChangedValues );

                CurrentPosition = _textContent.ExtractPositionMarker("ResizeCurPosition");

                _startLine = MakePositionVisible(null, _currentPosition);
                ResetStartLine(_startLine);

                Invalidate();
			}
        }
		#endregion

		#region spellcheck management
		void UpdateSpelling(MsgWndActionType action, TextPosition prevPos) {

			if( SpellMode == MessageWindowSpellMode.None ) {
				// The list may be null here, and when spell mode is off it is emptied rather than
				// left holding stale markers.
				_misspellings?.Clear();
				return;
			}

			switch (action) {
				case MsgWndActionType.Clear:			
					_misspellings.Clear();
					Invalidate();
					break;

				case MsgWndActionType.Delete:
                    ReevaluateSpellingFrom( null, null);
                    break;

                case MsgWndActionType.InsertText:
                    ReevaluateSpellingFrom( null, null );
                    break;

                case MsgWndActionType.UndoRedo:
                    ReevaluateSpellingFrom( null, null);
                    break;

                case MsgWndActionType.Move:
                    EvaluateSpellingAfterMove( prevPos);
                    break;

				case MsgWndActionType.Refresh:
                    ReevaluateSpellingFrom( null, null );
                    break;

                case MsgWndActionType.ClearSelection:
                    break;

                case MsgWndActionType.SetSelection:
                    break;

                case MsgWndActionType.ExtendSelection:
                    break;
            }
        }

        // End of text and beyond edit region shouldn't get passed in unless they are really intended
        void ReevaluateSpellingFrom(TextPosition startPos, TextPosition endPos) {
            bool bAddedMisspelling = false;

            // Only the visible lines, from _startLine to _endLine, are checked. Text scrolled out
            // of view keeps no markers.
            TextPosition firstPos = _startLine.StartPositionOf();
            if (startPos == null || startPos < firstPos) {
                startPos = new TextPosition( firstPos);

                // Clear the entire list because we have to recheck everything from the start because we are evaluating
                // the entire page to be safe.
                if (_misspellings.Count > 0) {
                    _misspellings.Clear();
                    bAddedMisspelling = true;
                }
            } else {
                // Delete all markers we have at or beyond the start position
                for (int i = 0; i < _misspellings.Count; ) {
                    // Any range that ends at or after the start is removed, including one that
                    // straddles it, so that word is checked again.
                    if (_misspellings[i].EndPos >= startPos) {
                        _misspellings.RemoveAt(i);
                        bAddedMisspelling = true;
                    }
                    else
                        i++;
                }
            }

            if (endPos == null )
                endPos = _endLine.EndPositionOf();

            while ((startPos = _textContent.MoveToStartOfWord( startPos, false)) != null) {
                // Find the end of the word - starting position is not a chunk start
                TextPosition wordEnd;
                if (startPos >= endPos || (wordEnd = _textContent.FindWordEnd(startPos, false)) == null)
                    break;

                if (CheckForMisspelling(startPos, wordEnd))
                    bAddedMisspelling = true;

                if ( (startPos = _textContent.NextPosition( wordEnd )) == null)
                    break;
            }

            if( bAddedMisspelling)
                Invalidate();
        }

		// startPos is the start of the word, endWordPos is the end char of the word
		bool CheckForMisspelling(TextPosition startPos, TextPosition endWordPos ) {
			// The word that ends right at the caret is skipped because it may still be being
			// typed.
			if (_textContent.NextPosition( endWordPos ) == CurrentPosition)
				return false;

			if( !(_textContent.ChunkFromPosition(startPos) is TextChunk))
				return false;

			string sWord = GetText( startPos, endWordPos, GetTextType.Plain, false, false, false);
            if (!PelteMex.LWData.LWDataManager.SpellCheck.CheckWord( PelteMex.LWData.LWDataManager.ActiveLemmaBoss, sWord)) {
				// The stored range ends one past the last character.
				_misspellings.Add( new TextRange( startPos, _textContent.NextPosition( endWordPos ) ));
				return true;
			}

			return false;
		}

		void EvaluateSpellingAfterMove(TextPosition prevPos) {

			// See if the word we were standing on is marked as a misspelling
			foreach (TextRange curRange in _misspellings) {
				// A word that is already marked stays marked without being checked again.
				if (curRange.StartPos <= prevPos && curRange.EndPos >= prevPos)
					return;
			}

			// If not, find the word and evaluate it now
			TextPosition prevStart, prevEnd;
			if (_textContent.FindWordAtPosition(prevPos, false, out prevStart, out prevEnd)) {
				if (CheckForMisspelling(prevStart, prevEnd))
					Invalidate();
			}
		}
		#endregion

		void EvaluatePosition(bool afterInsert) {
			if( Autoprocessing  &&  Autocapitalize) {
                char ch;

                TextPosition testPos = CurrentPosition;

                // Find the start of this sentence
                _capitalizeNext = false;
                // The scan walks backward over whitespace. A sentence-end character, an embedded
                // object, or the start of the text turns on capitalisation. Any other character
                // stops the scan with it off.
                do {
                    // Go to the previous symbol
                    ch = PrevCharacter(testPos);
                    testPos = _textContent.PrevPosition(testPos);

                    // Check if the symbol is an embedded object chunk - in that case examine the last char of that 
                    // chunk isntead to determine sentence end
                    if (IsEmbeddedObject(ch)) {
                        if (testPos == null) {
                            // We are at the very start of the document, so capitalize
                            _capitalizeNext = true;
                            break;
                        }
                        else
                            ch = EndCharOfChunk(testPos);
                    }
                    if (IsEmbeddedObject(ch) || PelteMex.LWData.LWDataManager.IsEndSentenceCharacter(ch)) {
                        _capitalizeNext = true;
                        break;
                    }
                } while (char.IsWhiteSpace(ch));
			}

            UpdatePredictors();
		}

		public void	UpdatePredictors() {
			if (_mainWindow == null || _mainWindow.ThePredictor == null)
				return;

			// Always report new results
			if(_mainWindow.ThePredictor.DoPrediction) {
				if(_textContent == null)
					return;

				// Extract the sentence we are editing

				// Find the start of this sentence
				var para = _textContent.ParagraphFromPosition(CurrentPosition);

				// If the start of the paragraph is also the first position, that is also the position in prediction so return
				TextPosition paraStart = para.StartPositionOf();
				TextPosition prevPos = null;
                // At the start of a paragraph or of the text, prediction starts from an empty
                // context.
                if ((CurrentPosition == paraStart) || (prevPos = _textContent.PrevPosition(CurrentPosition)) == null) {
                    if (Mode == ApplicationMode.Use)
                        _mainWindow.ThePredictor.Predict(string.Empty, _mainWindow.MediaManager);
                    else
                        _mainWindow.ThePredictor.Predict(string.Empty, null);
                    return;
                }

                // If the prev position is invalid, get rid of it and test again 
                if (!_textContent.ValidatePosition(prevPos))
                    prevPos = null;
                
                // If there is nothing, we are done
                string sentence;
				if (prevPos == null)
					sentence = "";
				else {
					TextPosition sentenceStart = new TextPosition(prevPos);
					// The scan goes back to the paragraph start or to just after a sentence-end
					// character, so only the current sentence is fed to the predictor.
					while( sentenceStart != paraStart  &&  !PelteMex.LWData.LWDataManager.IsEndSentenceCharacter(PrevCharacter(sentenceStart))) {
						sentenceStart = _textContent.PrevPosition(sentenceStart);
					}

					// Extract the text to predict from
					sentence = GetText(sentenceStart, prevPos, GetTextType.Plain, false, false, false);
				}

                if (Mode == ApplicationMode.Use)
                    _mainWindow.ThePredictor.Predict(sentence, _mainWindow.MediaManager);
                else
                    _mainWindow.ThePredictor.Predict(sentence, null);
            }
            else if (_mainWindow.Mode != ApplicationMode.Design)
                _mainWindow.ThePredictor.Predict("", null);
		}

		char EndCharOfChunk(TextPosition pos) {
			ContentChunk chunk = _textContent.ChunkFromPosition(pos);
			if (chunk != null) {
				if (chunk is TabChunk)
					return '\t';

				var slotChunk = chunk as SlotChunk;
				if (slotChunk != null) {
					if (slotChunk.Value != null && slotChunk.Value.Length > 0)
						return slotChunk.Value[slotChunk.Value.Length - 1];
					else
						return '\0';
				}

				var textChunk = chunk as TextChunk;
				if (textChunk != null && textChunk.Text != null && textChunk.Text.Length > 0)
					return textChunk.Text[textChunk.Text.Length - 1];

				// A chunk with no text gives '\0', which counts as neither whitespace nor a
				// sentence end.
				return '\0';
			}

			return '\0';
		}

        public event EventHandler OnChatModeChanged;

        #region Chat Mode

        public void ToggleChatMode() {
            if (InChatMode) {
                // Toggle out
                Clear();
                if (ChatSavedContent != null) {
                    SuppressSpeech = true;
                    InsertText(ChatSavedContent);
                    SuppressSpeech = false;
                    MoveToParaOffset(ChatParaIndex, ChatParaOffset);
                }
            } else {
                // Toggle in
                ChatSavedContent = GetText(GetTextType.DocumentMarkup, true, true, true);
                // The caret is saved as paragraph and offset, because positions are invalid after
                // Clear.
                PositionToParaOffset(CurrentPosition, out int paraIndex, out int offset);
                ChatParaIndex = paraIndex;
                ChatParaOffset = offset;
                Clear();
            }
            InChatMode = !InChatMode;
            OnChatModeChanged?.Invoke(this, EventArgs.Empty);
            // The undo history is cleared because it would span two different documents.
            ClearUndo();
        }
        #endregion



        #region TTS Commands
        /// <summary>
        /// Selects the next slot or slot button
        /// If there is a selection, searches from the end of that selection
        /// </summary>
        /// <returns>True if it found a slot button or chunk, false otherwise</returns>
        public bool SelectNextSlot()
        {
            TextPosition pos;

            TextPosition startingAt;
            if (HasSelection()) {
                GetOrderedSelection(out TextPosition start, out startingAt);
                // The search starts one position past the later end of the selection, so the slot
                // that is selected now is skipped.
                pos = _textContent.NextPosition(startingAt);
            }
            else
                pos = _textContent.NextPosition(CurrentPosition);

            while(pos != null) {
                var chunk = _textContent.ChunkFromPosition(pos);
                if (chunk == null)
                    break;
                if(chunk is SlotChunk  || chunk is SlotButtonChunk) {
                    var end = _textContent.NextPosition(pos);
                    if (end == null)
                        return false;
                    Select(pos, end);
                    return true;
                }
                pos = _textContent.NextPosition(pos);
            }
            return false;
        }

        public bool SelectPreviousSlot()
        {
            TextPosition pos;
            if(HasSelection()) {
                GetOrderedSelection(out TextPosition start, out TextPosition end);
                // The search starts one position before the earlier end of the selection, so the
                // slot that is selected now is skipped.
                pos = _textContent.PrevPosition(start);
            }
            else
                pos = _textContent.PrevPosition(CurrentPosition);

            while(pos != null) {
                var chunk = _textContent.ChunkFromPosition(pos);
                if (chunk == null)
                    break;
                if(chunk is SlotChunk  || chunk is SlotButtonChunk) {
                    var end = _textContent.NextPosition(pos);
                    if (end == null)
                        return false;
                    Select(pos, end);
                    return true;
                }
                pos = _textContent.PrevPosition(pos);
            }
            return false;
        }


        #endregion

    }
}
