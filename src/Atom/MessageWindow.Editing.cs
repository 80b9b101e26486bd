using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Interfaces;
using PelteMex.Dialogs;
using PelteMex.Themes;

namespace PelteMex.Atom
{
    public partial class MessageWindow : AtomOpen, IThemeable, IAtomSymbolatable
    {
        // adds the visible chunks with the ScreenModel
        public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
        {
            TextLine line = _startLine;
            int id = SlotBaseId;
            while (line != null)
            {
                for (int i = 0; i < line.Chunks.Count; i++)
                {
                    var chunk = line.NthChunk(i);
                    // Only slot chunks are reported. The ids count up from SlotBaseId in visual
                    // line order, so they depend on line and chunk order.
                    if (chunk is SlotButtonChunk || chunk is SlotChunk)
                    {
                        // Don't include individual TextChunks that are also Selectable
                        // A Selectable atom is a "root" object as far as building the ScreenModel is concerned. 
                        // Otherwise it captures the events of the child atom instead.
                        TextPosition pos = new TextPosition(chunk, 0);
                        float x; float y;
                        _textContent.PositionToXY(_startLine, pos, out x, out y);
                        float height = chunk.GetHeight(out _);
                        // The chunk is bottom-aligned in its line. For example, a line 30 high
                        // with a chunk 20 high moves y down by 10.
                        y += line.GetHeight() - height;
                        Rectangle r = Rectangle.Round(new RectangleF(x, y, chunk.GetWidth(), height));
                        LocalToScreen(ref r);
                        // SetSlotBtnGridCell will alter the value if they contain actual content
                        modelList.Add(new ScreenModelItem(this, r, id, chunk.GetSpeakingText(0,0), ScreenModelItem.ItemFlags.IsSelectable));
                        id++;
                    }
                }

                // _endLine is inclusive; its chunks are reported before the walk stops.
                if (line == _endLine)
                {
                    break;
                }
                line = _textContent.NextLine(line);
            }

            // Misspelling ids start at 2000, separate from the slot id range.
            id = SpellBaseId;
            foreach (TextRange range in _misspellings)
            {
                float sx;
                float sy; // top of the misspelling
                float ex;
                float ey; // bottom of the misspelling

                // Only misspellings on a single line (same top and bottom y) are reported. Ranges
                // that wrap across lines are skipped.
                if (range.GetXYs(this, out sx, out sy, out ex, out ey) && sy == ey)
                {
                    TextLine tLine = _textContent.LineFromPosition(range.StartPos);
                    float textLineHeightBase;
                    float textLineHeight = tLine.GetHeightAndDescent(out textLineHeightBase);

                    // The rectangle is moved up by the line height minus the base value, so it
                    // covers the full line height. For example, with height 24 and base 18, y
                    // shifts up by 6.
                    Rectangle r = Rectangle.Round(
                        new RectangleF(
                            sx,
                            sy - (textLineHeight - textLineHeightBase),
                            ex - sx,
                            textLineHeight
                        )
                    );
                    ClientToScreen(ref r);
                    modelList.Add(new ScreenModelItem(this, r, id++, "spelling", ScreenModelItem.ItemFlags.IsSelectable));
                }
            }

            base.OnAddToScreenModel(modelList, flags, isRootAtom);
        }

        // delete the current selection of text
        public void DeleteSelection()
        {
            if (!HasSelection())
            {
                return;
            }
            TextPosition pos1;
            TextPosition pos2;
            GetOrderedSelection(out pos1, out pos2);

            // add this to our undo stack
            _undoStack.RegisterDelete(pos1, pos2, false);

            // The selection is cleared before deleting so its highlights do not point into deleted
            // text.
            ClearSelection();

            TextPosition newCursorPos;
            bool heightChanged;
            newCursorPos = _textContent.DeleteText(pos1, pos2, ref _startLine, out heightChanged);
            // A height change means lines reflowed, so the start line and the whole view must be
            // recomputed. Otherwise only the cursor line is redrawn, unless no-wrap mode needs a
            // horizontal scroll.
            if (heightChanged)
            {
                SafeMoveTo(true, newCursorPos);
                ResetStartLine(_startLine);
                Invalidate();
            }
            else
            {
                if (_noWrap && MustScrollLeftOrRight(newCursorPos))
                {
                    SafeMoveTo(true, newCursorPos);
                    Invalidate();
                }
                else
                {
                    CurrentPosition = newCursorPos;
                    DisplayLineFrom(newCursorPos);

                    EvaluatePosition(false);
                    UpdateSpelling(MsgWndActionType.Delete, null);
                }
            }

            MarkAsModified();
        }

        private void MarkAsModified()
        {
            _isModified = true;
        }

        // Delete text from a range.
        public void DeleteRange(TextPosition p1, TextPosition p2)
        {
            // DeleteRange routes through the selection so undo and the redraw rules of
            // DeleteSelection apply. p2 is the exclusive end here.
            SetSelection(p1, p2);
            DeleteSelection();
        }

        // returns the current selection ordered so that pos1 is visually before pos2
        // returns null if there is no selection
        // if allForNone is true, a none-existant selection returns the whole
        // document from top to bottom
        private void GetOrderedSelection(out TextPosition p1, out TextPosition p2, bool allForNone)
        {
            if (!HasSelection())
            {
                if (allForNone)
                {
                    p1 = _textContent.StartPositionOf();
                    p2 = _textContent.EndPositionOf();
                    // With allForNone, an empty or invalid document yields both outputs null
                    // rather than a reversed range.
                    if ((p1 > p2) || !_textContent.ValidatePosition(p1) || !_textContent.ValidatePosition(p2))
                    {
                        p1 = p2 = null;
                    }
                }
                else p1 = p2 = null;

                return;
            }
            // The selection is stored anchor/active, so start may lie after end. Either way, p2 is
            // the last selected character (inclusive), one step before the exclusive bound.
            if (_selectionStart > _selectionEnd)
            {
                p1 = _selectionEnd;
                p2 = _textContent.PrevPosition(_selectionStart);
            }
            else
            {
                p1 = _selectionStart;
                p2 = _textContent.PrevPosition(_selectionEnd);
            }
        }
        private void GetOrderedSelection(out TextPosition p1, out TextPosition p2)
        {
            GetOrderedSelection(out p1, out p2, false);
        }

        // programatically set the current selection
        // can be null for one to remove it
        public void SetSelection(TextPosition pos1, TextPosition pos2)
        {
            // An invalid position, or equal positions, produces no selection. Passing null for
            // either argument clears the selection.
            if (!_textContent.ValidatePosition(pos1) || !_textContent.ValidatePosition(pos2) ||
                (pos1 == pos2))
            {
                ClearSelection();
            }
            else
            {
                SetSelection(pos1, pos2, true);
            }
            EvaluatePosition(false);
            UpdateSpelling(MsgWndActionType.SetSelection, null);

            Invalidate();
        }

        // sets teh selection - the true selection visible to user is only valid with
        // _selectionStart <= _selectionEnd. But we prefer _SelectionStart != _SelectionEnd
        // to communication what the user is doing
        //@param: fireSelectionChangedEvent - whether to fire selection changed event
        private void SetSelection(TextPosition pos1, bool setPos1, TextPosition pos2, bool setPos2, bool fireSelectionChangedEvent)
        {
            if (setPos1)
            {
                _selectionStart = pos1;
            }
            if (setPos2)
            {
                _selectionEnd = pos2;
            }

            // A null at either end means no selection, and the highlights are dropped entirely.
            if ((_selectionStart == null) || (_selectionEnd == null))
            {
                _highlights = null;     // No selection -- clear the highlights
            }
            else
            {
                ClearHighlights();
                TextPosition start = null;
                TextPosition end = null;
                // The highlight is inclusive, so its end is one position before the exclusive
                // bound. If that position does not exist, nothing is highlighted.
                if (_selectionStart <= _selectionEnd)
                {
                    start = _selectionStart;
                    end = _textContent.PrevPosition(_selectionEnd);
                }
                else
                {
                    start = _selectionEnd;
                    end = _textContent.PrevPosition(_selectionStart);
                }
                if (end != null)
                {
                    AddToHighlights(start, end, TTSRangeHighlightType.HighlightWithContrastColor, System.Drawing.Color.Transparent);
                }
            }

            ClearResizingChunk();

            // fire even if the positions haven't changed, it may be new ones at the same spot
            if (fireSelectionChangedEvent && SelectionChanged != null)
            {
                SelectionChanged(this, _selectionStart, _selectionEnd);
            }
        }

        // remove any resizing chunk that's in the current textContent
        private void ClearResizingChunk()
        {
            if (_textContent.HasResizingChunk)
            {
                _textContent.ClearResizeChunk();
                Invalidate();
            }
        }

        private Rectangle GetCursorRect()
        {
            // No cursor rectangle is reported while a selection exists or before content is
            // created.
            if (HasSelection() || _textContent == null)
            {
                return Rectangle.Empty;
            }
            UpdateTransform();

            float x; float y;
            _textContent.PositionToXY(_startLine, _currentPosition, out x, out y);
            x -= _contentXOffset;
            TextLine line = _textContent.LineFromPosition(_currentPosition);
            if (line == null) line = _startLine;

            // make sure we are within bounds, we don't want to be reported
            // as a selection rect because this does not equate to an atom

            Rectangle clientRect = ClientRect;

            // scroll windows may be very skinny and tall -the cursor may not fit
            int cursorSize = AppMngr.SettingsCache.MsgWndThickCursor ? 2 : 1;
            Rectangle r = Rectangle.Round(new RectangleF(x, y, cursorSize, line.GetHeight()));

            // A cursor that is off the top page or beyond the client area is reported as
            // Rectangle.Empty, not as a clipped rectangle.
            if (!OnTopPage(r))
            {
                return Rectangle.Empty;
            }

            if (r.X > clientRect.Width || r.Y > clientRect.Height)
            {
                return Rectangle.Empty;
            }

            // make sure cursor is totally within the surface
            if (r.Bottom > clientRect.Height)
            {
                // A cursor that runs past the bottom is shortened to fit, not dropped.
                r.Height -= (r.Bottom - clientRect.Height);
            }

            // convert to screen coordinates
            ClientToScreen(ref r);
            // A rectangle that has shrunk to zero width still gets 1 pixel, so it stays non-empty.
            if (r.Width <= 0)
            {
                r.Width = 1;
            }
            return r;
        }

        // programatically set the current selection
        // can be null for one to remove it
        private void SetSelection(TextPosition pos1, TextPosition pos2, bool fireSelectionChangedEvent)
        {
            SetSelection(pos1, true, pos2, true, fireSelectionChangedEvent);
        }

        protected void InitializeTextContent()
        {
            bool showCodeNow = ShowCodeNow();
            ParaFormatting starterParaFormat;
            VerticalJust starterVJust = _vJust;
            // The old content's paragraph format and vertical justification are read before it is
            // disposed, so a rebuilt box keeps them. A first build uses the defaults.
            if (_textContent != null)
            {
                // save the current doc para format
                starterParaFormat = _textContent.ParaFormatAt(_textContent.StartPositionOf());
                starterVJust = _textContent.VJust;
                _textContent.Dispose();
            }
            else
            {
                starterParaFormat = DefaultParaFormat(_hJust);
            }
            _textContent = new TextContent(this, null, ContentWidth(), ContentHeight(), GetTextFormattingStyle(), starterParaFormat, starterVJust, showCodeNow, _isPassword);
            _startLine = _textContent.GetFirstLine();
            ResetStartLine(_startLine);
            _currentPosition = _textContent.StartPositionOf();
            // The selection is reset without firing SelectionChanged.
            SetSelection(null, null, false);
            _textContent.StripSpeech = PelteMex.LWData.LWDataManager.Settings.GetBoolean("StripSpeechStyles", false);
            _textContent.NoWrap = _noWrap;
            _textContent.AlwaysSymbolate = Symbolate;

            _contentXOffset = 0;
        }

        // return true if we should display the user text right away
        private bool ShowCodeNow()
        {
            return PageOf() == null;
        }

        private int ContentWidth()
        {
            int width = ClientRect.Width;
            // The scroll bar width is taken out of the text layout width unless the scroll bar is
            // turned off.
            if (!_noScrollBar) width -= _ScrollBarWidth;
            return width;
        }

        private int ContentHeight()
        {
            return ClientRect.Height;
        }

        #region SpellCheck Persistence

        public static MessageWindowSpellMode SpellModeFromSettings()
        {
            bool isCheck = PelteMex.LWData.LWDataManager.Settings.GetBoolean("MsgWndCheckSpelling", false);
            bool isSuggest = false;
            // When the suggest setting is absent, it follows the check setting.
            if (PelteMex.LWData.LWDataManager.Settings.HasSetting("MsgWndSuggestSpelling"))
            {
                isSuggest = PelteMex.LWData.LWDataManager.Settings.GetBoolean("MsgWndSuggestSpelling", false);
            }
            else
            {
                isSuggest = isCheck;  // old versions had no individual setting
            }
            // Suggest without check maps to None; suggestions never show unless checking is on.
            if (isCheck && isSuggest)
            {
                return MessageWindowSpellMode.ShowAndSuggest;
            }
            else if (isCheck)
            {
                return MessageWindowSpellMode.Show;
            }
            return MessageWindowSpellMode.None;
        }

        public static void SaveSpellModeSettings(MessageWindowSpellMode mode)
        {
            bool isCheck = false;
            bool isSuggest = false;
            // None writes both settings as false, so a missing suggest setting is never left to
            // fall back on the check setting.
            switch (mode)
            {
                case MessageWindowSpellMode.Show:
                    isCheck = true;
                    break;
                case MessageWindowSpellMode.ShowAndSuggest:
                    isCheck = isSuggest = true;
                    break;
            }
            PelteMex.LWData.LWDataManager.Settings.SetBoolean("MsgWndCheckSpelling", isCheck);
            PelteMex.LWData.LWDataManager.Settings.SetBoolean("MsgWndSuggestSpelling", isSuggest);
        }

        #endregion

        private static ParaFormatting DefaultParaFormat(HorizontalJust hJust)
        {
            return new ParaFormatting(1f, 10f, hJust, 0f);
        }

        // get the basic text format.
        // depends on themes
        private TextFormatting GetBaseTextFormatting()
        {
            ThemePropHelper tph = GetThemePropHelper();
            if (tph != null)
            {
                return tph.GetTextFormatting();
            }
            return base.GetTextFormattingStyle();
        }

        // return the properties we'd use to create a TextParaRun
        public override TextFormatting GetTextFormattingStyle()
        {
            // The format is computed once and cached until ResetTextFormattingStyle clears it.
            if (_defaultTextFormat == null)
            {
                _defaultTextFormat = GetBaseTextFormatting();
            }
            return _defaultTextFormat;
        }

        // Reset the properties we us to create new TextParaRun - implies theme change
        public void ResetTextFormattingStyle()
        {
            _defaultTextFormat = null;
            GetTextFormattingStyle();
        }

        // save the given text format as the current defaults
        // the routine will only copy over the valid values based on how
        // the current theme is set
        protected void SetDefaultTF(TextFormatting tf)
        {
            RefreshFromTextFormatChange(tf);
        }

        // programatically set the default font for the text box
        protected void SetDefaultTFFont(Font font)
        {
            SetDefaultTFFont(new FontDescr(font));
        }

        // programatically set the default font for the text box
        protected void SetDefaultTFFont(FontDescr descr)
        {
            // update the base for any additional items on the text
            TextFormatting tf = new TextFormatting(_defaultTextFormat);
            tf.FontDescr = descr;
            RefreshFromTextFormatChange(tf);
        }

        // programatically set the default font for the text box
        protected void SetDefaultTFTextColor(Color color)
        {
            // update the base for any additional items on the text
            TextFormatting tf = new TextFormatting(_defaultTextFormat);
            tf.TheColor = color;
            RefreshFromTextFormatChange(tf);
        }

        // programatically set the default background color for the text box
        // if color is transparent, the color's based on theme background color
        protected void SetDefaultTFTextBkgColor(Color color)
        {
            // update the base for any additional items on the text
            TextFormatting tf = new TextFormatting(_defaultTextFormat);
            tf.BackgroundColor = color;
            RefreshFromTextFormatChange(tf);
        }

        private void RefreshFromTextFormatChange(TextFormatting newTf)
        {
            if (newTf == null)
            {
                return;
            }
            ClearSelection();

            // we're going to be manipulating the TextContent many times during
            // this process, so rather than keep track of almost all other
            // attributes we just going to remember the position in flow
            // as a paragraph/offset pair and restore that way.
            // this is mostly because at this point we just want to experiment
            // with font changes without much worry about performance
            int paraIndex;
            int paraOffset;
            // The cursor is saved as a paragraph/offset pair because resetting the base formatting
            // rebuilds the content and can invalidate TextPosition objects.
            PositionToParaOffset(CurrentPosition, out paraIndex, out paraOffset);

            _textContent.ResetBaseTextFormatting(newTf);

            _defaultTextFormat = newTf;

            MoveToParaOffset(paraIndex, paraOffset);
            Invalidate();

            MarkAsModified();
        }

        // programatically clear the text box
        // prepares for new filename
        public void Clear()
        {
            OpenUndoFrame();
            DoClear();
            CloseUndoFrame();
        }

        private void DoClear()
        {
            // The undo stack can be null here (for example, during construction), and then no undo
            // record is made.
            if (_undoStack != null)
            {
                _undoStack.RegisterDelete(
                                _textContent.StartPositionOf(),
                                _textContent.EndPositionOf(),
                                false);
            }

            InitializeTextContent();
            Invalidate();

            MarkAsModified();

            // if they're clearing, we should clear the predictorStem
            if (_mainWindow.ThePredictor != null)
            {
                _mainWindow.ThePredictor.ClearPrevious();
            }

            MoveCursor(CursorMove.DocumentBegin);
            EvaluatePosition(false);
            UpdateSpelling(MsgWndActionType.Clear, null);
        }

        private void SuppressSpelling()
        {
            _saveSpellMode = _spellMode;
            _spellMode = MessageWindowSpellMode.None;
        }

        private void RestoreSpelling()
        {
            _spellMode = _saveSpellMode;
        }

        #region low-level editing operations
        // all low-level editing operations should GO THROUGH THESE FUNCTIONS
        // This so undo/redo and macro recording can connect in one place
        // low level ops include:
        //      delete
        //      insert
        //      replace
        //      ChangeBaseTextFormatting
        //      embed atom
        //      FormatSelectionAs---
        // we can add other routines as we go
        // select, cursor move
        public void DoBackspace()
        {
            //if there's an active selection, treat backspace as a delete
            if (HasSelection())
            {
                OpenUndoFrame();
                DeleteSelection();
                CloseUndoFrame();
                return;
            }
            // PrevPosition returns null only at the start of the text, so backspace there does
            // nothing and opens no undo frame.
            TextPosition pos = _textContent.PrevPosition(CurrentPosition);
            if (pos == null)
            {
                return; // no-op at beginning of text
            }
            OpenUndoFrame();

            // add this to our undo stack
            _undoStack.RegisterDelete(pos, pos, true);

            bool heightChanged;
            TextLine oldLine = _textContent.LineFromPosition(pos);
            // The line height is captured before the delete so that a height change on this line
            // alone (for example, a tall character removed) also triggers a full reposition.
            float oldLineHeight = oldLine.GetHeight();
            // the backspace removes the character before pos
            SuppressSpelling();
            pos = _textContent.DeleteText(pos, pos, ref _startLine, out heightChanged);
            if (pos != null)
            {
                oldLine = _textContent.LineFromPosition(pos);
                if (heightChanged || oldLine.GetHeight() != oldLineHeight)
                {
                    SafeMoveTo(false, pos);
                    ResetStartLine(_startLine);
                    Invalidate();
                }
                else
                {
                    if (_noWrap && MustScrollLeftOrRight(pos))
                    {
                        SafeMoveTo(false, pos);
                        Invalidate();
                    }
                    else
                    {
                        CurrentPosition = pos;
                        DisplayLineFrom(pos);
                        EvaluatePosition(false);
                    }
                }
            }
            RestoreSpelling();
            UpdateSpelling(MsgWndActionType.Delete, null);
            MarkAsModified();

            CloseUndoFrame();
        }

        public void DoDelete()
        {
            //if there's an active selection, delete it
            if (HasSelection())
            {
                OpenUndoFrame();
                DeleteSelection();
                CloseUndoFrame();
                return;
            }
            // NextPosition null means the cursor is at the end of the text, and Delete becomes a
            // no-op.
            TextPosition pos = _textContent.NextPosition(CurrentPosition);
            if (pos == null)
            {
                return; // no-op at end of text
            }
            OpenUndoFrame();

            // add this to our undo stack
            _undoStack.RegisterDelete(CurrentPosition, CurrentPosition, false);

            bool heightChanged;
            TextLine oldLine = _textContent.LineFromPosition(CurrentPosition);
            float oldLineHeight = oldLine.GetHeight();
            // Same pattern as DoBackspace: spelling is suppressed around the edit and updated once
            // afterward.
            SuppressSpelling();
            pos = _textContent.DeleteText(CurrentPosition, CurrentPosition, ref _startLine, out heightChanged);
            if (pos != null)
            {
                oldLine = _textContent.LineFromPosition(pos);
                if (heightChanged || oldLine.GetHeight() != oldLineHeight)
                {
                    SafeMoveTo(false, pos);
                    ResetStartLine(_startLine);
                    Invalidate();
                }
                else
                {
                    if (_noWrap && MustScrollLeftOrRight(pos))
                    {
                        SafeMoveTo(false, pos);
                        Invalidate();
                    }
                    else
                    {
                        CurrentPosition = pos;
                        DisplayLineFrom(pos);
                        EvaluatePosition(false);
                    }
                }
            }
            RestoreSpelling();
            UpdateSpelling(MsgWndActionType.Delete, null);
            MarkAsModified();

            CloseUndoFrame();
        }

        // Primitive method - returns new position, doesn't change actual position
        // null means there is no action
        private TextPosition NewCursorPos(CursorMove mv, TextPosition pos)
        {
            switch (mv)
            {
                case CursorMove.Left:
                    return _textContent.PrevPosition(pos);
                case CursorMove.Right:
                    return _textContent.NextPosition(pos);
                case CursorMove.Up:
                    {
                        TextLine line = _textContent.LineFromPosition(pos);
                        TextLine prevLine = _textContent.PrevLine(line);
                        if (prevLine == null)
                        {
                            return null;    // can't move up
                        }
                        float x = line.XFromPos(pos);
                        float dummy;
                        ContentChunk dummyCC;
                        // The x offset is kept when moving between lines, so the cursor lands on
                        // the closest horizontal position in the neighbouring line.
                        return prevLine.PosFromX(x, true, out dummyCC, out dummy);
                    }
                case CursorMove.Down:
                    {
                        TextLine line = _textContent.LineFromPosition(pos);
                        TextLine nextLine = _textContent.NextLine(line);
                        if (nextLine == null)
                        {
                            return null;    // can't move down
                        }
                        float x = line.XFromPos(pos);
                        float dummy;
                        ContentChunk dummyCC;
                        return nextLine.PosFromX(x, true, out dummyCC, out dummy);
                    }
                case CursorMove.Home:
                    return _textContent.LineFromPosition(pos).StartPositionOf();
                case CursorMove.End:
                    return _textContent.LineFromPosition(pos).EndPositionOf();
                case CursorMove.ParagraphBegin:
                    return _textContent.ParagraphFromPosition(pos).StartPositionOf();
                case CursorMove.ParagraphEnd:
                    return _textContent.ParagraphFromPosition(pos).EndPositionOf();
                case CursorMove.DocumentBegin:
                    return _textContent.StartPositionOf();
                case CursorMove.DocumentEnd:
                    return _textContent.EndPositionOf();
                case CursorMove.WordBack:
                    return _textContent.MoveBackWord(pos);
                case CursorMove.WordForward:
                    return _textContent.MoveForwardWord(pos);
                case CursorMove.SentenceBack:
                    return _textContent.MoveBackSentence(pos);
                case CursorMove.SentenceForward:
                    return _textContent.MoveForwardSentence(pos);
                case CursorMove.ParagraphBack:
                    return _textContent.MoveBackParagraph(pos);
                case CursorMove.ParagraphForward:
                    return _textContent.MoveForwardParagraph(pos);
                case CursorMove.PageDown:
                    // PageDown and PageUp move the view and cursor themselves. The returned
                    // CurrentPosition is already the new position, unlike the other cases, which
                    // only compute one.
                    PageDown();
                    return CurrentPosition;
                case CursorMove.PageUp:
                    PageUp();
                    return CurrentPosition;
                default:
                    // null tells callers there is nothing to do; MoveCursor and ExtendSelection
                    // then leave the cursor in place.
                    return null;
            }
        }

        // if it returns a string, startwordpos is set to the position at the
        // beginning of that word
        // returns null if there was no word at pos
        public string GetWordAtPosition(TextPosition pos, out TextPosition startWordPos)
        {
            TextPosition endPos;     // dummy, but grabs the last char's next position
            if (!_textContent.FindWordAtPosition(pos, true, out startWordPos, out endPos))
            {
                return null;
            }
            return _textContent.GetText(startWordPos, endPos);
        }

        // deletes the word at the current position
        public void DeleteWord()
        {
            TextPosition startPos;
            TextPosition endPos;
            if (!_textContent.FindWordAtPosition(CurrentPosition, true, out startPos, out endPos))
            {
                return;
            }
            OpenUndoFrame();
            // there is a "swallow" char
            endPos = _textContent.NextPosition(endPos);
            // The end is never left before the cursor, so a cursor sitting past the word's end is
            // still inside the deleted range.
            if (endPos < CurrentPosition)
                endPos = CurrentPosition;
            Select(startPos, endPos);
            DeleteSelection();
            CloseUndoFrame();
        }

        // selects the word at the current position
        public void SelectWord()
        {
            TextPosition startPos;
            TextPosition endPos;
            if(!_textContent.FindWordAtPosition(CurrentPosition, true, out startPos, out endPos))
            {
                return;
            }
            // there is a "swallow" char
            endPos = _textContent.NextPosition(endPos);
            Select(startPos, endPos);
        }

        // string at the current position
        public string GetCurrentWord()
        {
            TextPosition start, end;
            if (!_textContent.FindWordAtPosition(CurrentPosition, true, out start, out end))
            {
                // This returns an empty string, never null, when there is no word or no text.
                return "";
            }
            string word = _textContent.GetText(start, end);
            if (word == null)
            {
                return "";
            }
            return word.Trim();
        }

        public void SpellCheck()
        {
            // first, position current pos to the end
            // remember the paragraph, offset position and try to
            // get back there when finished
            Paragraph paraStart;
            int indexStart;

            _textContent.PositionToParaOffset(CurrentPosition,
                    out paraStart, out indexStart);
            MoveCursor(CursorMove.DocumentBegin);

            _suspendAuto = true;

            TextPosition startWord;
            TextPosition endWord;
            // The cursor drives this loop. Each pass either moves past a correctly spelled word or
            // continues from wherever the dialog left the selection, so the loop ends when no
            // further word start is found.
            while ((startWord = _textContent.MoveToStartOfWord(CurrentPosition, false)) != null)
            {
                if ((endWord = _textContent.FindWordEnd(startWord, false)) == null)
                {
                    break;
                }
                string word = GetText(startWord, endWord, GetTextType.Plain, false, false, false);

                // get the sentence to pass to the dialog
                TextPosition dummyStart;
                string sentence = GetSentenceAtPosition(startWord, out dummyStart);
                // endWord becomes the position just past the word, so it can serve as an exclusive
                // end for Select and as the resume point.
                endWord = _textContent.NextPosition(endWord);

                List<string> suggestions;

                // Embedded objects are never sent to the checker. They take the "else" branch and
                // are stepped over like correct words.
                if (!IsEmbeddedObject(_textContent.CharacterAt(startWord)) && !LWDataManager.SpellCheck.CheckWordAndSuggest(LWDataManager.ActiveLemmaBoss, word, out suggestions))
                {
                    Select(startWord, endWord);

                    // requirement changed - if we only spell check, no suggestions are provided
                    //    so search for suggestions now so it can display more quickly at least the first time

                    using (ISpellCheckDialog dlg = AppMngr.GetSystemDialog<ISpellCheckDialog>(this.MainWindow))
                    {
                        dlg.InitializeDialog(_mainWindow, this, word, sentence, true, this is LabelEditor, suggestions);

                        this.AllowEndEditInPlace = false;
                        // In-place edit ending is blocked only while the modal dialog is open,
                        // then allowed again.
                        PelteMex.Interfaces.DialogReturn ret = dlg.ShowDlg();
                        this.AllowEndEditInPlace = true;

                        // Cancel ends the whole pass, not just this word. The cursor is still
                        // restored below.
                        if (ret == PelteMex.Interfaces.DialogReturn.Cancel)
                        {
                            ClearSelection();
                            break;
                        }
                    }

                    // if they made changes in the SpellDlg, we can't
                    // just start from EndSelection/EndWord - it may
                    // contain a new position
                    if (HasSelection())
                    {
                        MoveToEndOfSelection();
                    }
                }
                else	// move past the word	as the EndWord might change by user's edition. 
                {
                    if (endWord == null)
                    {
                        break;
                    }
                    CurrentPosition = endWord;
                }
            }
            _suspendAuto = false;

            // now get back to where we were originally
            TextPosition returnTo = PelteMex.Atom.TextContent.ParaOffsetToPosition(paraStart, indexStart);
            if (returnTo == null)
                returnTo = paraStart.EndPositionOf();
            MoveTo(returnTo);
            AtomMessageBox.AskOk(this.MainWindow, "The spelling check is complete.");
        }

        public bool IsEmbeddedObject(char ch)
        {
            return _textContent.IsEmbeddedObject(ch);
        }
        //returns the sentence at the position, and the position of the start of that sentence
        public string GetSentenceAtPosition(TextPosition pos, out TextPosition startSentPos)
        {
            TextPosition depSentEnd;
            _textContent.SentenceBoundaryFromPosition(pos, out startSentPos, out depSentEnd);
            string sentence = _textContent.GetText(startSentPos, depSentEnd);
            if (sentence != null) sentence = sentence.Trim();
            return sentence;
        }

        //returns the paragraph at the postion (doesn't include the return character at end of paragraph)
        public string GetParagraphAtPosition(TextPosition pos)
        {
            Paragraph p = _textContent.ParagraphFromPosition(pos);
            if (p == null)
            {
                return null;
            }
            return _textContent.GetText(p.StartPositionOf(), p.EndPositionOf());
        }

        // deletes the paragraph at the current position
        public void DeleteParagraph()
        {
            Paragraph p = _textContent.ParagraphFromPosition(CurrentPosition);
            if (p == null)
            {
                return;
            }

            TextPosition endPos = _textContent.NextPosition(p.EndPositionOf());
            if (endPos == null)
                endPos = p.EndPositionOf();
            Select(p.StartPositionOf(), endPos);
            DeleteSelection();
        }

        // returns the sentence markup at the cursor position
        public string CurrentSentenceMarkup()
        {
            TextPosition sentenceStart, sentenceEnd;
            _textContent.SentenceBoundaryFromPosition(CurrentPosition, out sentenceStart, out sentenceEnd);
            if (sentenceStart != null && sentenceEnd != null)
            {
                return _textContent.GetText(sentenceStart, sentenceEnd, GetTextType.DocumentMarkup, true, true, true);
            }
            return "";
        }

        // deletes the sentence at the current position, including the punctuation rules
        public void DeleteSentence()
        {
            TextPosition sentenceStart, sentenceEnd;
            _textContent.SentenceBoundaryFromPosition(CurrentPosition, out sentenceStart, out sentenceEnd);

            Select(sentenceStart, sentenceEnd);
            DeleteSelection();
        }

        // returns the current stem or empty string - positions document on
        // first char of stem
        public string GetStem(bool skipOverSpace)
        {
            TextPosition stemStart;
            TextPosition stemEnd;
            if (!GetStemPositions(skipOverSpace, out stemStart, out stemEnd))
            {
                return "";
            }
            return _textContent.GetText(stemStart, stemEnd);
        }

        // selects the current stem - returns false and does no action if
        // error or the stem is empty
        // if skipOverSpace is true, we allow the current position to be on the
        // first space of a valid stem
        // NOTE: ** NOT undoable **
        public bool SelectStem(bool skipOverSpace)
        {
            TextPosition stemStart;
            TextPosition stemEnd;
            if (!GetStemPositions(skipOverSpace, out stemStart, out stemEnd))
            {
                MoveTo(stemStart);
                return false;
            }
            // The selection end is exclusive, one past the stem's last character. A null here
            // leaves the cursor at the stem start and selects nothing.
            TextPosition selEnd = _textContent.NextPosition(stemEnd);
            if (selEnd == null)
            {
                MoveTo(stemStart);
                return false;
            }
            Select(stemStart, selEnd);
            return true;
        }

        // replaces the current stem with 'newStem'  NOTE NOT UNDOABLE
        public void ReplaceStem(string newStem, bool skipOverSpace)
        {
            // A named marker is embedded in the text so the original cursor spot survives the
            // select/insert. Plain TextPosition objects are not relied on across the edit.
            _textContent.EmbedPositionMarker(CurrentPosition, "ReplacePosition");
            SelectStem(skipOverSpace);
            InsertText(newStem);
            // Extracting the marker also removes it from the text. A null return means it was not
            // found, and the cursor stays where InsertText left it.
            TextPosition currentPos = _textContent.ExtractPositionMarker("ReplacePosition");
            if (currentPos != null)
            {
                SafeMoveTo(true, currentPos);
            }
        }

        // 'insertPrediction' inserts a prediction in place of the current
        // stem, automatically checking if the message window already ends
        // in a punctuation
        public void InsertPrediction(string predString)
        {
            // The prediction replaces only a stem ending right at the cursor, since skipOverSpace
            // is false.
            ReplaceStem(predString, false);
        }

        // A predicted phrase takes the place of the stem just as a predicted word does
        public void InsertPhrasePrediction(string phrase)
        {
            ReplaceStem(phrase, false);
        }

        // sets the message window cursor to the beginning of the selection
        // does NOT clear the selection
        public void MoveToStartOfSelection()
        {
            if (!HasSelection())
            {
                return;
            }
            TextPosition start, end;
            GetOrderedSelection(out start, out end);
            // While selecting, the bounds are swapped so the active end sits at the start and
            // later extensions grow from there. Otherwise the selection is dropped.
            if (_isSelecting)
            {
                if (_selectionStart < _selectionEnd)
                {
                    SwapSelectionBonds();
                }
            }
            else
            {
                ClearSelection();
            }
            SafeMoveTo(false, start);
        }


        private void MoveToEndOfSelection()
        {
            if (!HasSelection())
            {
                return;
            }
            TextPosition start, end;
            GetOrderedSelection(out start, out end);
            // end is inclusive, so the cursor goes one step past it. At the end of the text there
            // is no next position, and the cursor stays on the last character.
            TextPosition finalEnd = _textContent.NextPosition(end);
            if (finalEnd == null)
            {
                finalEnd = end;
            }
            if (_isSelecting)
            {
                // Swapping keeps the active end at the far side of the selection while selecting
                // continues.
                if (_selectionStart > _selectionEnd)
                {
                    SwapSelectionBonds();
                }
            }
            else
            {
                ClearSelection();
            }
            SafeMoveTo(false, finalEnd);
        }


        public void SwapSelectionBonds()
        {
            TextPosition temp = _selectionStart;
            _selectionStart = _selectionEnd;
            _selectionEnd = temp;

            // no need to notify of selection change. The start and end bonds never change
            // and therefore we don't need to tell the spell-check thing anything.
        }

        // inserts the given string text in front of the current selection
        // untested w/multi las
        public void InsertBeforeSelection(string text)
        {
            // The cursor moves to the selection start before the undo frame opens, so the move
            // itself is not part of the undo frame.
            MoveToStartOfSelection();
            OpenUndoFrame();
            InsertText(text);
            CloseUndoFrame();
        }

        // inserts the given string text after the current selection
        // untested w/multi sel
        public void InsertAfterSelection(string text)
        {
            MoveToEndOfSelection();
            OpenUndoFrame();
            InsertText(text);
            CloseUndoFrame();
        }

        // if skipOverSpace is true, the current stem may start on the first space or
        // second space
        private bool GetStemPositions(bool skipOverSpace, out TextPosition p1, out TextPosition p2)
        {
            // Both outputs start as null. On a false return, p1 may still hold where the caller
            // should put the cursor, and p2 stays null.
            p1 = null;
            p2 = null;

            // if there is a selection we'll look directly before the selection
            TextPosition localEndSpace;
            if (HasSelection())
            {
                TextPosition dummy;
                // With a selection, the stem is looked for just before the selection's exclusive
                // end. A null there means the selection reaches the end of the text, and no stem
                // is found.
                GetOrderedSelection(out dummy, out localEndSpace);
                // there might be a "swallow" char after the selection
                if (localEndSpace == null || (localEndSpace = _textContent.NextPosition(localEndSpace)) == null)
                {
                    return false;
                }
            }
            else
            {
                localEndSpace = new TextPosition(CurrentPosition);
            }
            // find the paragraph w/current position
            Paragraph p = _textContent.ParagraphFromPosition(localEndSpace);
            if (p == null)
            {
                p1 = new TextPosition(CurrentPosition);
                return false;
            }
            TextPosition paraStart = p.StartPositionOf();

            // if we are supposed to skip the space, do that now
            if (skipOverSpace)
            {
                // Trailing whitespace is skipped, but never past the paragraph start. For example,
                // "wor  |" backs up to "wor|".
                while (localEndSpace > paraStart)
                {
                    if (!Char.IsWhiteSpace(PrevCharacter(localEndSpace)))
                    {
                        break;
                    }
                    localEndSpace = _textContent.PrevPosition(localEndSpace);
                }
            }

            // walk backwards from localEndSpace until we hit whitespace or para beginning
            char ch = PrevCharacter(localEndSpace);
            // No stem exists if the search is at the paragraph start or the preceding character is
            // not a word character. p1 still marks that spot.
            if (localEndSpace == paraStart || !LWDataManager.IsWordCharacter(ch))
            {
                p1 = new TextPosition(localEndSpace);
                return false;
            }

            // p2 is the last stem character (inclusive) and p1 walks back to the first. For
            // example, "say wor|" gives p1 at 'w' and p2 at 'r'.
            p1 = _textContent.PrevPosition(localEndSpace);
            p2 = new TextPosition(p1);
            while (p1 > paraStart && LWDataManager.IsWordCharacter(PrevCharacter(p1)))
            {
                p1 = _textContent.PrevPosition(p1);
            }
            return true;

        }

        // return true if the next processing is to be done on the symbol itself
        private bool PrevCharIsSymButton(TextPosition pos)
        {
            TextPosition tpos = _textContent.PrevPosition(pos);
            if (tpos == null)
            {
                return false;
            }
            if (_textContent.ChunkFromPosition(tpos) is SymButtonChunk)
            {
                return true;
            }
            return false;
        }

        // return the character at the next and previous positions
        // if the position is off of the text, '\0' is returned
        private char NextCharacter(TextPosition pos)
        {
            TextPosition p;
            if ((p = _textContent.NextPosition(pos)) == null)
            {
                return '\0';
            }
            return _textContent.CharacterAt(p);
        }
        private char PrevCharacter(TextPosition pos)
        {
            TextPosition p;
            if ((p = _textContent.PrevPosition(pos)) == null)
            {
                return '\0';
            }
            return _textContent.CharacterAt(p);
        }


        // moves the cursor according to 'mv' - clears the selection
        // may scroll the text depending on movement type
        public void MoveCursor(CursorMove cursorMove)
        {
            // handle special cased moves
            if (cursorMove == CursorMove.SelectionStart)
            {
                MoveToStartOfSelection();
                return;
            }
            if (cursorMove == CursorMove.SelectionEnd)
            {
                MoveToEndOfSelection();
                return;
            }

            // In selecting mode every move extends the selection instead of clearing it.
            if (_isSelecting)
            {
                ExtendSelection(cursorMove);
                return;
            }
            ClearSelection();
            // A null from NewCursorPos leaves the cursor unmoved, but the selection is still
            // cleared and the caret shown.
            TextPosition newPos = NewCursorPos(cursorMove, CurrentPosition);
            if (newPos != null)
            {
                SafeMoveTo(false, newPos);
            }

            // Note this since it's a move without selection - it's dodgy but assume the caret is 
            // invisible any time a selection is NOT active.
            _mainWindow.ShowCaret(this);
        }

        // extends the current selection - moves the cursor according to 'mv'
        // This function also updates bClearMWTextSelectionOnExit if we leave
        // the window if mouse ops or SHIFT+Left or SHIFT+Right (don't want to
        // miss key repititions if changed)
        public void ExtendSelection(CursorMove cursorMove)
        {
            TextPosition newPos = NewCursorPos(cursorMove, CurrentPosition);
            if (newPos != null)
            {
                ExtendSelection(newPos);
            }
        }

        public void BeginSelection()
        {
            _isSelecting = true;
        }

        public void EndSelection()
        {
            _isSelecting = false;
        }

        // extends the current selection - moves the cursor to newPos
        public void ExtendSelection(TextPosition newPos)
        {
            // The Good-Enough Selection Algorithm

            bool keyboardHadFocus = HasSelection();
            // Without a real change in position there is no new selection, so nothing but the
            // caret check happens.
            if ((newPos != null) && newPos != CurrentPosition)
            {
                // there's no actual selection without new position, so we just move the cursor directly
                // this could happe after press [SHIFT+] + Delete key
                if (HasSelection() && (newPos == _selectionStart))
                {
                    ClearSelection();
                    SafeMoveTo(false, newPos);
                }
                else
                {
                    if (!HasSelection())
                    {
                        // The anchor is set from the cursor only when a new selection starts.
                        // Later extensions move only the active end.
                        SetSelection(CurrentPosition, true, null, false, false);
                    }
                    SetSelection(null, false, newPos, true, true);
                    CurrentPosition = newPos;
                    TextLine nextStart = MakePositionVisible(_startLine, newPos);
                    if (nextStart != _startLine)
                    {
                        ResetStartLine(nextStart);
                    }

                    EvaluatePosition(false);
                    UpdateSpelling(MsgWndActionType.ExtendSelection, null);
                }
                Invalidate();
            }


            // update keyboard focus if needed
            bool hasSelection = HasSelection();
            // The caret is visible only when no selection exists. It is toggled only on a
            // transition, to avoid repeated show/hide calls.
            if (keyboardHadFocus != hasSelection)
            {
                if (hasSelection)
                {
                    _mainWindow.HideCaret(this);
                }
                else
                {
                    _mainWindow.ShowCaret(this);
                }
            }
        }

        #endregion low-level editing operations


        #region exterior operations

        // associated filename
        // saver just saves and writes, returns false if the filename has not been set
        public bool SaveFile()
        {
            if(string.IsNullOrEmpty(_filename))
            {
                if(!AskForFileName(ASK_TEXT_PROMPT, out _filename))
                {
                    return false;
                }
            }
            // Missing folders on the chosen path are created before writing.
            var fileInfo = new System.IO.FileInfo(_filename);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            // Markup is written as UTF-16 with overwrite. Only this save clears the modified flag;
            // SaveAsText does not.
            using (StreamWriter sw = new StreamWriter(fileInfo.FullName, false, System.Text.Encoding.Unicode))
            {
                string markup = _textContent.GetText(null, null, GetTextType.DocumentMarkup, true, true, true);
                if (markup != null)
                {
                    sw.Write(markup);
                }
            }
            _isModified = false;
            return true;
        }

        // clears the current contents, the ask user if they want to save, may result in failure
        // without clearing the message window if they can't be saved.
        public void NewFile()
        {
            // Never ask to save the window contents if they are empty. This prevents a bug where Save dialog
            // may appear at app startup.
            string t = _textContent.GetText(null, null);
            // Empty content never prompts, even when marked modified.
            if (_isModified && t != null && t.Length > 0)
            {
                if (AtomMessageBox.AskYesNo(_mainWindow, "Do you want to save the current message window contents?") == DialogReturn.Yes)
                {
                    // A failed or cancelled save leaves the contents and filename untouched.
                    if (!SaveFile())
                    {
                        return;
                    }
                }
            }

            _filename = null;
            Clear();
        }

        // associated filename, ask user for new name which may result in no action  returns false
        private bool AskForFileName(string prompt, out string filename)
        {
            filename = null;

            using (IFileBrowserDialog dlg = AppMngr.GetSystemDialog<IFileBrowserDialog>(_mainWindow))
            {
                if (dlg == null)
                {
                    return false;
                }
                string startPath = TextStartPath();
                FileExtInfo info = FileExtensionManager.GetFileInfo(FileType.Text);
                int counter = 1;
                string deflt;
                // The default name is the first "File<n>" not already present. For example, with
                // File1 and File2 existing, it offers File3 plus the text extension.
                do
                {
                    deflt = "File" + counter + info.ExtensionList[0];
                    counter++;
                } while (File.Exists(Path.Combine(startPath, deflt)));

                dlg.InitializeDialog(FilePickerOperation.SaveFile, startPath, new FileExtInfo[] { info }, deflt, prompt);

                // Any non-Ok result or empty choice returns false with filename null.
                if (dlg.ShowDlg() != DialogReturn.Ok || dlg.Current == null || String.IsNullOrEmpty(dlg.Current[0]))
                {
                    return false;
                }
                filename = dlg.Current[0];
                return true;
            }
        }

        // associated filename, save as button pressed,
        // non-destructive, no prompts involved
        public bool SaveFileAs()
        {
            if (!AskForFileName(ASK_TEXT_PROMPT, out _filename))
            {
                return false;
            }
            return SaveFile();
        }


        public bool SaveFileTo(string internalPath)
        {
            return false;
        }

        #region Utility

        // return the path indicated by the name in the MsgWndFileResource
        // element in the PelteMex Setup file
        //
        private string TextStartPath()
        {
            return AppMngr.AppUI.AppStrings[26];
        }

        // return a suitable path for loading images
        // default is the system MyPictures path
        private string GetImagePath()
        {
            string imagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // If the pictures folder is unavailable, the first logical drive is used. The path
            // stays empty when there are no drives.
            if (String.IsNullOrEmpty(imagePath))
            {
                string[] drives = Environment.GetLogicalDrives();
                if (drives.Length > 0)
                {
                    imagePath = drives[0];
                }
            }
            return imagePath;
        }
        #endregion

        // non-associated filename, writes out text, asks for filename from user
        public bool SaveAsText()
        {
            // NOTE CAREFULLY - 
            // this function does NOT save the content in "PelteMex" mode - it writes
            // plain text only
            // the other save function SaveFile(), only takes a const filename

            string saveFileName;

            if (!AskForFileName("File Name", out saveFileName))
            {
                return false;
            }
            // Plain text is written as UTF-8. The file is not associated with the window, and the
            // modified flag is unchanged.
            using (StreamWriter sw = new StreamWriter(saveFileName, false, Encoding.UTF8))
            {
                string plainText = _textContent.GetText(null, null);
                if (plainText != null)
                {
                    sw.Write(plainText);
                }
            }
            return true;
        }

        // input is a document markup - output is the dvml file
        public bool LoadFile(string fileName)
        {
            // The whole load is one undo frame.
            OpenUndoFrame();

            bool updatePredictorPref;
            bool ret = DoLoadFile(fileName, out updatePredictorPref);

            CloseUndoFrame();

            return ret;
        }

        private bool HasMarkup(string text)
        {
            return TextMarkupTag.HasTag(text, TextMarkupTagType.AnyTag);
        }

        #endregion exterior operations
    }
}
