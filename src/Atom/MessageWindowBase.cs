using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;



using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;

namespace PelteMex.Atom
{
	public partial class MessageWindow : AtomOpen, PelteMex.Themes.IThemeable, Interfaces.IAtomSymbolatable
	{
		/// <summary>
		/// Applies the font only to a real selection and returns when there is none. Undo is
		/// recorded before the change, with black text on a transparent background. Selection and
		/// cursor are captured as paragraph plus offset before `_textContent.SetFont` and rebuilt
		/// afterwards, so the restored positions refer to the content as it stands after the
		/// change.
		/// </summary>
		public void SetFont(FontDescr fdescr)
		{
			TextPosition start, end;
			GetOrderedSelection(out start, out end);

			if (start == null)
				return;

			_undoStack.RegisterTextFormat(start, end, new TextFormatting(fdescr, Color.Black, Color.Transparent));

			Paragraph last_para;
			int last_para_offset;
			// Uses the raw `_selectionStart` and `_selectionEnd` rather than the ordered start and
			// end, so `SetSelection` restores the selection in its original direction.
			_textContent.PositionToParaOffset(_selectionStart, out last_para, out last_para_offset);
			Paragraph end_para;
			int end_para_offset;
			_textContent.PositionToParaOffset(_selectionEnd, out end_para, out end_para_offset);
			Paragraph cursor_para;
			int cursor_para_offset;
			_textContent.PositionToParaOffset(CurrentPosition, out cursor_para, out cursor_para_offset);

			_textContent.SetFont(fdescr.GetFont(), start, end);

			TextPosition cursor_pos = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);
			// `MakePositionVisible` returns a start line that keeps the cursor on screen, and
			// `ResetStartLine` then applies it.
			_startLine = MakePositionVisible(_startLine, cursor_pos);
			ResetStartLine(_startLine);
			SetSelection(TextContent.ParaOffsetToPosition(last_para, last_para_offset), TextContent.ParaOffsetToPosition(end_para, end_para_offset), true);
			CurrentPosition = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);

			Invalidate();
			MarkAsModified();
		}

		/// <summary>
		/// Selects everything, applies the format, then clears the selection, so any earlier
		/// selection is lost. When `SelectAll` yields no selection (empty content), the format is
		/// written directly onto the chunk at the end position instead of going through the
		/// selection-based `SetTextFormat`.
		/// </summary>
		public void SetAllTextFormat(TextFormatting tf)
		{
			SelectAll();

			if (!HasSelection())
			{
				_textContent.ChunkFromPosition(_textContent.EndPositionOf()).TextFormat = tf;
			}
			else
			{
				SetTextFormat(tf);
			}
			
			ClearSelection();
		}

		/// <summary>
		/// Same flow as `SetAllTextFormat`. For empty content only the font changes, and the chunk
		/// keeps its existing text and background colours.
		/// </summary>
		public void SetAllFont(FontDescr fdescr)
		{
			SelectAll();

			if (!HasSelection())
			{
				ContentChunk te = _textContent.ChunkFromPosition(_textContent.EndPositionOf());
				te.TextFormat = new TextFormatting(fdescr, te.TextFormat.TheColor, te.TextFormat.BackgroundColor);
			}
			else
			{
				SetFont(fdescr);
			}

			ClearSelection();
		}

		/// <summary>
		/// With no selection the range collapses to the cursor, so only the cursor's paragraph is
		/// reformatted and no selection is restored afterwards. Undo records the format being
		/// applied.
		/// </summary>
		public void SetParagraphFormat(ParaFormatting format)
		{
			TextPosition start, end;
			GetOrderedSelection(out start, out end);

			bool hasSelection = true;
			if (start == null)
			{
				start = end = CurrentPosition;
				hasSelection = false;
			}
            
			_undoStack.RegisterParaFormat(start, end, format);

			Paragraph start_para = null;
			Paragraph end_para = null;
			int start_para_offset = 0;
			int end_para_offset = 0;

			if (hasSelection)
			{
				_textContent.PositionToParaOffset(start, out start_para, out start_para_offset);
				_textContent.PositionToParaOffset(end, out end_para, out end_para_offset);
			}

			Paragraph cursor_para;
			int cursor_para_offset;
			_textContent.PositionToParaOffset(CurrentPosition, out cursor_para, out cursor_para_offset);

			_textContent.SetParaFormat(start, end, format);

			_startLine = MakePositionVisible(_startLine, CurrentPosition);
			ResetStartLine(_startLine);

            if (hasSelection) {
                SetSelection(TextContent.ParaOffsetToPosition(start_para, start_para_offset), TextContent.ParaOffsetToPosition(end_para, end_para_offset), true);
            }
			CurrentPosition = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);

            Invalidate();
			MarkAsModified();
		}

		/// <summary>
		/// Applies one leading value to both line and paragraph leading over the selection, or over
		/// the cursor's paragraph. Undo records the paragraph format found at the cursor.
		/// </summary>
		public void SetLineAndParaLeading(int leading)
		{
			TextPosition start, end;
			GetOrderedSelection(out start, out end);

			bool hasSelection = true;
			if (start == null)
			{
				start = end = CurrentPosition;
				hasSelection = false;
			}

			_undoStack.RegisterParaFormat(start, end, _textContent.ParaFormatAt(CurrentPosition));

			Paragraph start_para = null;
			Paragraph end_para = null;
			int start_para_offset = 0;
			int end_para_offset = 0;

			if (hasSelection)
			{
				_textContent.PositionToParaOffset(start, out start_para, out start_para_offset);
				_textContent.PositionToParaOffset(end, out end_para, out end_para_offset);
			}

			Paragraph cursor_para;
			int cursor_para_offset;
			_textContent.PositionToParaOffset(CurrentPosition, out cursor_para, out cursor_para_offset);

			_textContent.SetLineLeading(start, end, leading);
			_textContent.SetParaLeading(start, end, leading);

			_startLine = MakePositionVisible(_startLine, CurrentPosition);
			ResetStartLine(_startLine);

			if (hasSelection)
			{
				SetSelection(TextContent.ParaOffsetToPosition(start_para, start_para_offset), TextContent.ParaOffsetToPosition(end_para, end_para_offset), true);
			}
			CurrentPosition = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);

			Invalidate();
			MarkAsModified();
		}

		public void SetBullet(bool doBullet, char bulletChar)
		{
			TextPosition start, end;
			GetOrderedSelection(out start, out end);

			bool hasSelection = true;
			if (start == null)
			{
				start = end = CurrentPosition;
				hasSelection = false;
			}

			// Moves the range end one position forward. `??` keeps the old end when `NextPosition`
			// returns null at the end of the content. The adjusted end is also the one captured
			// for restoring the selection.
			if (end != null)
				end = _textContent.NextPosition(end) ?? end;

			_undoStack.RegisterParaFormat(start, end, _textContent.ParaFormatAt(CurrentPosition));

			Paragraph start_para = null;
			Paragraph end_para = null;
			int start_para_offset = 0;
			int end_para_offset = 0;

			if (hasSelection)
			{
				_textContent.PositionToParaOffset(start, out start_para, out start_para_offset);
				_textContent.PositionToParaOffset(end, out end_para, out end_para_offset);
			}

			Paragraph cursor_para;
			int cursor_para_offset;
			_textContent.PositionToParaOffset(CurrentPosition, out cursor_para, out cursor_para_offset);

			bool modified;
			_textContent.SetBullet(start, end, doBullet, bulletChar, out modified);

			_startLine = MakePositionVisible(_startLine, CurrentPosition);
			ResetStartLine(_startLine);

			if (hasSelection)
			{
                SetSelection(TextContent.ParaOffsetToPosition(start_para, start_para_offset), TextContent.ParaOffsetToPosition(end_para, end_para_offset), true);
			}

			CurrentPosition = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);
			
			Invalidate();
			MarkAsModified();
		}

		/// <summary>
		/// Shifts indent by one tab width. The cast truncates toward zero, so a `HorzTabSize` of
		/// 36.5 gives -36 here and +36 in `IncreaseIndent`.
		/// </summary>
		public void DecreaseIndent()
		{
			ChangeIndent((int)-_textContent.HorzTabSize);
		}

		public void IncreaseIndent()
		{
			ChangeIndent((int)_textContent.HorzTabSize);
		}

		/// <summary>
		/// Same sequence as `SetBullet`, with the range end moved one position forward, but here
		/// there is no fallback when `NextPosition` returns null.
		/// </summary>
		public void ChangeIndent(int delta)
		{
			TextPosition start, end;
			GetOrderedSelection(out start, out end);

			bool hasSelection = true;
			if (start == null)
			{
				start = end = CurrentPosition;
				hasSelection = false;
			}

			if (end != null)
			{
				end = _textContent.NextPosition(end);
			}

			_undoStack.RegisterParaFormat(start, end, _textContent.ParaFormatAt(CurrentPosition));
			
			Paragraph start_para = null;
			Paragraph end_para = null;
			int start_para_offset = 0;
			int end_para_offset = 0;

			if (hasSelection)
			{
				_textContent.PositionToParaOffset(start, out start_para, out start_para_offset);
				_textContent.PositionToParaOffset(end, out end_para, out end_para_offset);
			}

			Paragraph cursor_para;
			int cursor_para_offset;
			_textContent.PositionToParaOffset(CurrentPosition, out cursor_para, out cursor_para_offset);

			bool modified;
			_textContent.ChangeIndent(start, end, delta, out modified);

			_startLine = MakePositionVisible(_startLine, CurrentPosition);
			ResetStartLine(_startLine);
            if (hasSelection) {
                SetSelection(TextContent.ParaOffsetToPosition(start_para, start_para_offset), TextContent.ParaOffsetToPosition(end_para, end_para_offset), true);
            }
			CurrentPosition = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);
			
			Invalidate();
			MarkAsModified();
		}

		/// <summary>
		/// Sets `formats[i]` on paragraph `startIdx + i`, using a zero-width range at each
		/// paragraph's start. For example, `startIdx` 2 and `nParas` 3 set paragraphs 2, 3 and 4
		/// from `formats[0..2]`. `formats` needs at least `nParas` entries, paragraph indices past
		/// the end are skipped, and no undo is registered.
		/// </summary>
		public void SetParagraphFormatRange(int startIdx, int nParas, List<ParaFormatting> formats)
		{
			Paragraph sel_s = null;
			Paragraph sel_e = null;
			int sel_soff = 0;
			int sel_eoff = 0;
			if (HasSelection())
			{
				_textContent.PositionToParaOffset(_selectionStart, out sel_s, out sel_soff);
				_textContent.PositionToParaOffset(_selectionEnd, out sel_e, out sel_eoff);
			}
			else
			{
				// A null `sel_s` marks that there was no selection, so none is restored later.
				sel_s = null;
			}

			Paragraph cursor_para;
			int cursor_para_offset;
			_textContent.PositionToParaOffset(CurrentPosition, out cursor_para, out cursor_para_offset);

			for (int i = 0; i < nParas; i++)
			{
				Paragraph p = _textContent.NthParagraph(i + startIdx);

				if (p != null)
				{
					_textContent.SetParaFormat(p.StartPositionOf(), p.StartPositionOf(), formats[i]);
				}
			}

			_startLine = MakePositionVisible(_startLine, CurrentPosition);
			ResetStartLine(_startLine);

			if (sel_s != null)
			{
				SetSelection
				(TextContent.ParaOffsetToPosition(sel_s, sel_soff),
				 TextContent.ParaOffsetToPosition(sel_e, sel_eoff)	);
			}
			
			CurrentPosition = TextContent.ParaOffsetToPosition(cursor_para, cursor_para_offset);
			
			Invalidate();
			MarkAsModified();
		}

		/// <summary>
		/// Moves the cursor, scrolls if needed, and updates spelling. The copy of the old position
		/// is taken before the move so the incremental spelling update knows where the cursor came
		/// from.
		/// </summary>
		private void SafeMoveTo(bool refreshSpelling, TextPosition pos)
		{
			ClearResizingChunk();

			bool doInvalidate;

			TextPosition last_pos = new TextPosition(CurrentPosition);

			SafeMoveToPosition(pos, out doInvalidate);

			EvaluatePosition(false);

			// A full spelling refresh happens when the caller asks for one, when the view
			// scrolled, or when the old position no longer exists in the content. Otherwise only
			// the move from `last_pos` is processed.
			if (refreshSpelling || doInvalidate || !_textContent.ValidatePosition(last_pos))
			{
				UpdateSpelling(MsgWndActionType.Refresh, null);
			}
			else
			{
				UpdateSpelling(MsgWndActionType.Move, last_pos);
			}

			if (doInvalidate)
                Invalidate();
		}

		/// <summary>
		/// Sets the cursor and scrolls to it. `doInvalidate` reports whether the horizontal offset
		/// or the start line changed.
		/// </summary>
		private void SafeMoveToPosition(TextPosition pos, out bool doInvalidate)
		{
			CurrentPosition = pos;

			doInvalidate = false;

			if (_noWrap)
			{
				float px, py;

				TextPosition p = pos;
				if (p == null)
				{
					p = pos;
				}

				_textContent.PositionToXY(_startLine, p, out px, out py);

				// Horizontal scrolling applies only in no-wrap mode and rounds to whole pixels.
				// With `px` 12.6 left of offset 20, the offset becomes 13. With `px` 250, offset 0
				// and width 200, it becomes 50, putting the cursor at the right edge.
				if (px < _contentXOffset)
				{
					_contentXOffset = (int)(px + 0.5f);
					doInvalidate = true;
				}
				else if (px > _contentXOffset + ContentWidth())
				{
					_contentXOffset = (int)(px + 0.5f) - ContentWidth();
					doInvalidate = true;
				}
			}

			TextLine new_start = MakePositionVisible(_startLine, pos);

			if (new_start != _startLine)
			{
				ResetStartLine(new_start);
				doInvalidate = true;
			}
		}
		
		/// <summary>
		/// Re-checks spelling only over the visible lines, from `_startLine` to `_endLine`, and
		/// does nothing until both lines and their positions exist.
		/// </summary>
		public void RefreshSpelling()
		{
			if (_startLine == null || _endLine == null || _startLine.StartPositionOf() == null || _endLine.EndPositionOf() == null)
				return;

			ReevaluateSpellingFrom(_startLine.StartPositionOf(), _endLine.EndPositionOf());
		}

		/// <summary>
		/// Moves to the end of paragraph `paraIdx` and calls `DeleteText` with an empty range
		/// there. `DeleteText` may change `_startLine` through `ref`, and a non-null result becomes
		/// the new cursor.
		/// </summary>
		public void JoinParagraphs(int paraIdx)
		{
			Paragraph para = _textContent.NthParagraph(paraIdx);
			SafeMoveTo(true, para.EndPositionOf());
            TextPosition deletePos;
            bool modified;
			if ((deletePos = _textContent.DeleteText(CurrentPosition, CurrentPosition, ref _startLine, out modified)) != null)
			{
				SafeMoveTo(true, deletePos);
				ResetStartLine(_startLine);
			}

			Invalidate();
            MarkAsModified();
        }

		/// <summary>
		/// Creates a paragraph at the cursor and moves the cursor to its start, with a full
		/// spelling refresh.
		/// </summary>
		public void NewParagraph()
		{
			Paragraph para = _textContent.NewParagraph(CurrentPosition);
			SafeMoveTo(true, para.StartPositionOf());
			ResetStartLine(_startLine);

			Invalidate();
            MarkAsModified();
        }

		/// <summary>
		/// Groups the following undoable steps into one frame. Each call must be paired with
		/// `CloseUndoFrame`, as `RespondToMouseSelection` does around its clear-and-insert.
		/// </summary>
		public void OpenUndoFrame()
		{
			_undoStack.OpenFrame(false);
		}

		public void CloseUndoFrame()
		{
			_undoStack.CloseFrame();
		}

		/// <summary>
		/// Discards both the redo and the undo history.
		/// </summary>
		public void ClearUndo()
		{
			_undoStack.ClearRedo();
			_undoStack.ClearUndo();
		}
        
		public TextPosition XYToPosition(int x, int y, bool returnClosest)
		{
			ContentChunk ctb;
			float offX, offY;
			return XYToPosition(x, y, returnClosest, out ctb, out offX, out offY);
		}

		/// <summary>
		/// Converts window coordinates to client-area coordinates by subtracting the `ClientRect`
		/// origin, then hit-tests relative to `_startLine`. Callers add `_contentXOffset` to `x`
		/// themselves before calling.
		/// </summary>
		public TextPosition XYToPosition(int x, int y, bool returnClosest, out ContentChunk chunk, out float offX, out float offY)
		{
			Rectangle r = ClientRect;

			float x2 = x - r.X;
			float y2 = y - r.Y;

			return _textContent.XYToPosition(_startLine, x2, y2, returnClosest, out chunk, out offX, out offY);
		}

		/// <summary>
		/// Reverse of `XYToPosition`: client-area coordinates are shifted by the `ClientRect`
		/// origin and rounded by adding 0.5 and truncating, so 10.4 gives 10 and 10.6 gives 11.
		/// </summary>
		public void PositionToXY(TextPosition pos, out int x, out int y)
		{
			Rectangle r = ClientRect;

			float x2, y2;
			_textContent.PositionToXY(_startLine, pos, out x2, out y2);

			x2 += r.X;
			y2 += r.Y;

			x = (int)(x2 + 0.5f);
			y = (int)(y2 + 0.5f);
		}

		/// <summary>
		/// A positive `inSoManyLines` adds a line-count limit checked first: with a limit of 3 and
		/// 4 total lines, the result is false. Zero or a negative value skips that check, leaving
		/// only the rendered-height test against the client area.
		/// </summary>
		public override bool DoesTheTextFit(int inSoManyLines)
		{
			if (inSoManyLines > 0 && _textContent.GetTotalLines() > inSoManyLines)
				return false;

			return (_textContent != null && GetTextContentRenderedHeight() <= this.ClientRect.Height);
		}

		/// <summary>
		/// Measures the height by drawing every line, first to last, into an `AtomDC` built on a
		/// `Graphics` from the main form. The `Graphics` is disposed by the `using` block.
		/// </summary>
		private float GetTextContentRenderedHeight()
		{
			using (Graphics g = _mainWindow.AppMngr.AppUI.GetWindowsForm().CreateGraphics())
			{
				AtomDC dc = new AtomDC();
				dc.Create(g, this.ClientRect.Size);
				return _textContent.Draw(dc, this.ClientRect, _textContent.GetFirstLine(), _textContent.GetLastLine(), null);
			}
		}

		/// <summary>
		/// Outside design mode the cursor is always an I-beam and the base logic is skipped.
		/// </summary>
		public override void ClientCursor(Point p, bool bInDesignMode, ref Cursor cursor, ref bool bInEditableArea)
		{
			if (!bInDesignMode)
			{
				cursor = Cursors.IBeam;
				return;
			}

			base.ClientCursor(p, bInDesignMode, ref cursor, ref bInEditableArea);
		}

		/// <summary>
		/// Order matters here. The popup closes first, child atoms take the event before capture is
		/// set, and a left press on a resize handle starts resizing and consumes the click. Modes
		/// that do not move the cursor stop after capture is set, leaving the rest to `OnMouseUp`.
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
			CloseSymbolWindow();

			Atom childAtom;
			if (RouteMouseToChild(ref e, out childAtom)) {
				childAtom.OnMouseDown(e);
				return;
			}

			MouseCapture = true;

			if (e.Button == MouseButtons.Left && _textContent.HasResizingChunk)
			{
				if (_textContent.BeginResizing(e.X - ClientRect.X, e.Y - ClientRect.Y, _startLine))
					return;
			}

			if (!IsMoveCursorResponse(ResponseForMode))
				return;

			ClearSelection();

			float x, y;
			ContentChunk chunk;
			int xx = e.X + _contentXOffset;
			// `_contentXOffset` is added so the hit test accounts for horizontal scrolling in
			// no-wrap mode. The chunk under the pointer may handle the press itself, and only
			// otherwise does shift-click extend the selection or a plain click move the cursor.
			TextPosition pos = XYToPosition(xx, e.Y, true, out chunk, out x, out y);

			if (chunk == null || !ChunkHandleMouseDown(chunk, pos, e))
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					ExtendSelection(pos);
				}
				else
				{
					SafeMoveTo(false, pos);
				}

				_mainWindow.ShowCaret(this);
			}
		}

		/// <summary>
		/// Response types in which a click positions the cursor. `Speak` is not among them, so in
		/// that mode a press never moves the cursor.
		/// </summary>
		private static bool IsMoveCursorResponse(MsgWndResponse response)
		{
			return response == MsgWndResponse.MoveCursor
				|| response == MsgWndResponse.SpeakWord
				|| response == MsgWndResponse.ShowSymbol;
		}

		/// <summary>
		/// Only used while editing in place. The first child in `Children` order that contains the
		/// point receives the event, with coordinates translated into that child's box: a point at
		/// (50,40) over a child at (30,10) becomes (20,30).
		/// </summary>
		private bool RouteMouseToChild(ref MouseEventArgs e, out Atom hitChild)
		{
			if (!_editingInPlace) {
				hitChild = null;
				return false;
			}

			Point parentPt = new Point(e.X, e.Y);
			foreach (Atom child in Children) {
				if (child.ContainsParentPoint(parentPt)) {
					//MouseEventArgs isn't really an abstract representation of a mouse event, it's an event with specific parameters filled in.
					//So, if we don't create a new event if we want to adjust those params, we end up changing the parent's if they aren't
					//dereferenced here in some other way
					e = new MouseEventArgs(e.Button, e.Clicks, e.X - child.BoundingBox.X, e.Y - child.BoundingBox.Y, e.Delta);
					hitChild = child;
					return true;
				}
			}

			hitChild = null;
			return false;
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			// An active resize takes every move and skips both child routing and selection.
			if (_textContent.CurrentlyResizing)
			{
				_textContent.UpdateResizing(e.X - ClientRect.X, e.Y - ClientRect.Y);
			} else {
				Atom childAtom;
				if (RouteMouseToChild(ref e, out childAtom)) {
					this.Cursor = Cursors.Arrow;
					childAtom.OnMouseMove(e);
					return;
				}

				Cursor = Cursors.IBeam;

				// `e.Button == 0` means no button is held. Hovering then shows the resize cursor
				// for the chunk edge under the pointer.
				if (e.Button == 0 && _textContent.HasResizingChunk)
				{
					Cursor = _textContent.ResizeCursorFromXY(_startLine, e.X - ClientRect.X, e.Y - ClientRect.Y);
				}
				else if (e.Button == MouseButtons.Left)
				{
					if (IsMoveCursorResponse(ResponseForMode))
					{
						ContentChunk chunk;

						int xx = e.X + _contentXOffset;

						// Dragging below the window extends the selection into the line after
						// `_endLine`, and dragging above it into the line before `_startLine`. `x`
						// is made client-relative because `PosFromX` works on a single line.
						if (e.Y > BoundingBox.Height)
						{
							TextLine next_line = _textContent.NextLine(_endLine);

							if (next_line != null)
							{
								xx -= ClientRect.X;
								ExtendSelection(next_line.PosFromX(xx, true, out chunk, out _));
							}
						}
						else if (e.Y < 0)
						{
							TextLine prev_line = _textContent.PrevLine(_startLine);

							if (prev_line != null)
							{
								xx -= ClientRect.X;
								ExtendSelection(prev_line.PosFromX(xx, true, out chunk, out _));
							}
						}
						else
						{
							float x, y;
							TextPosition pos = XYToPosition(xx, e.Y, true, out chunk, out x, out y);

							if (chunk == null || !ChunkHandleMouseDrag(chunk, pos, e))
							{
								ExtendSelection(pos);
							}
						}
					}
				}
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing after a resize finishes it and releases capture, without any selection or
			// script handling.
			if (_textContent.CurrentlyResizing)
			{
				EndResizing();
				MouseCapture = false;
				return;
			}
			Atom childAtom;
			if (RouteMouseToChild(ref e, out childAtom)) {
				childAtom.OnMouseUp(e);
				return;
			}

			// Records whether capture was still held, which `OnMouseDown` sets, before releasing
			// it. `RespondToMouseSelection` uses this to tell whether the press began in this
			// window.
			bool wasCapture = MouseCapture;
			MouseCapture = false;

			if (e.Button == MouseButtons.Left)
			{
				RespondToMouseSelection(e, wasCapture);

				// Script events fire only in Use mode and only after the built-in response has
				// run.
				if (Mode == ApplicationMode.Use)
				{
					HandleEvent(ScriptEventType.Selected);
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				RespondToRightMouseSelection(e);

				if (Mode == ApplicationMode.Use)
				{
					HandleEvent(ScriptEventType.RightSelected);
				}
			}
		}

		public override void OnActivate(bool bActivate)
		{
			// Activation reloads the saved text and deactivation saves it, both before the base
			// handling runs.
			if (bActivate)
				TryLoadPersistentText();
			else
				TrySavePersistentText();

			base.OnActivate(bActivate);
		}

		/// <summary>
		/// Restores text only when `_saveInPlayMode` is set and the page record has variables
		/// holding a non-empty string. The current content is replaced, and speech is muted while
		/// inserting so the restored text is not read aloud.
		/// </summary>
		private void TryLoadPersistentText()
		{
			if (!_saveInPlayMode)
				return;

			var page = this.PageOf();
			if (page is null || page.PageRecord is null || !page.PageRecord.HasVariables)
				return;

			string persistVarName = PersistenceVariableName;
			var varRef = page.PageRecord.VariableStore.GetVariable(persistVarName);
			if (varRef?.Var is null)
				return;

			string text = varRef.Var.Value as string;
			if (string.IsNullOrEmpty(text))
				return;

			Clear();
			SuppressSpeech = true;
			InsertText(text);
			SuppressSpeech = false;
		}

		private void TrySavePersistentText()
		{
			if (!_saveInPlayMode)
				return;

			Page page = this.PageOf();
			if (page is null || page.PageRecord is null || page.PageRecord.VariableStore is null)
				return;

			// Saves the `DocumentMarkup` form of the text. An existing variable is overwritten.
			// Otherwise a new one is added with the `SaveToUser` flag.
			string text = this.GetText(GetTextType.DocumentMarkup, true, true, true);
			string persistVarName = PersistenceVariableName;
			var variable = new PelteMex.AseCore.Ast.AseSingleVar(text);
			if (page.PageRecord.VariableStore.HasVariable(persistVarName))
			{
				page.PageRecord.VariableStore.SetVariable(persistVarName, variable);
				return;
			}

			var varResult = new ProjectSys.MpsVariable(persistVarName, variable, ProjectSys.MpsVarFlags.SaveToUser);
			page.PageRecord.VariableStore.AddVariable(varResult);
		}

		/// <summary>
		/// Ends the resize with the current cursor, moves to the position that returns, and re-sets
		/// the chunk captured beforehand as the resize chunk. The window is repainted even when no
		/// chunk was being resized.
		/// </summary>
		private void EndResizing()
		{
			ContentChunk chunk = _textContent.GetResizeChunk();

			if (chunk != null)
			{
				TextPosition last_pos = _textContent.EndResizing(CurrentPosition, false);				
				SafeMoveTo(true, last_pos);
				ResetStartLine(_startLine);
				_textContent.SetResizeChunk(chunk);
			}

			this.Invalidate();
		}

		/// <summary>
		/// Moves the cursor to the drop point and inserts the atom there. `origParent` is not used,
		/// and the result is false only for a null atom.
		/// </summary>
		public override bool InsertAtPos(Atom atom, AtomInsertPos p, AtomOpen origParent)
		{
			if (atom == null)
				return false;

			MoveToXY(p.X, p.Y);
			InsertAtom(atom);
			return true;
		}

		bool DoSpellSuggestions()
		{
			return SpellMode == MessageWindowSpellMode.ShowAndSuggest;
		}

		/// <summary>
		/// For text chunks in `ShowAndSuggest` mode, misspelling handling takes priority.
		/// Otherwise, or when it declines, the chunk's right-click handler runs, even if `chunk` is
		/// null.
		/// </summary>
		public void RespondToRightMouseSelection(MouseEventArgs e)
		{
			ContentChunk chunk;
			float x, y;

			int xx = e.X + _contentXOffset;
			TextPosition pos = XYToPosition(xx, e.Y, true, out chunk, out x, out y);

			if (DoSpellSuggestions() && chunk is TextChunk)
			{
				if (ProcessMisspelling(pos))
					return;
			}

			ChunkHandleRightClick(chunk, pos, e);
		}


		public override void OnMouseDoubleClick(MouseEventArgs e)
		{
			Atom childAtom;
			if (RouteMouseToChild(ref e, out childAtom)) {
				childAtom.OnMouseDoubleClick(e);
				return;
			}

			ContentChunk chunk;
			float x, y;

			int xx = e.X + _contentXOffset;
			TextPosition pos = XYToPosition(xx, e.Y, true, out chunk, out x, out y);

			// A double click is passed to the chunk's right-click handler first. Only if that
			// declines, and only in `MoveCursor` mode with focus, is the word under the pointer
			// selected.
			if (ChunkHandleRightClick(chunk, pos, e))
				return;

			switch (ResponseForMode)
			{
				case MsgWndResponse.MoveCursor:
					if (_hasFocus)
					{
						ClearSelection();
						SafeMoveTo(false, pos);
						SelectWord();
					}
					break;
			}
		}

		public override void OnMouseWheel(MouseEventArgs e)
		{
			// A positive `Delta` (wheel up) moves back one line in `Scroll` mode, or a page
			// otherwise. Scrolling down is ignored once the last line is already visible.
			if (e.Delta > 0)
			{
				if (ScrollMode == MessageWindowScrollMode.Scroll)
				{
					ScrollToLine(_textContent.PrevLine(_startLine));
				}
				else
				{
					PageUp();
				}
			}
			else if (e.Delta < 0 && _endLine != _textContent.GetLastLine())
			{
				if (ScrollMode == MessageWindowScrollMode.Scroll)
				{
					ScrollToLine(_textContent.NextLine(_startLine));
				}
				else
				{
					PageDown();
				}
			}
		}

		public override void OnSelect(OnSelectType type, Atom selected, Int32 id, MouseEventArgs e)
		{
			if (type == OnSelectType.Down)
			{
				// Non-scanning input, or a system dialog, uses the base handling. With scanning, a
				// selection made while speech (not an audio cue) is playing only stops the sound.
				if (MainWindowHost.InputType != InputMethodType.Scanning || _mainWindow.InSystemDialog())
				{
					base.OnSelect(type, selected, id, e);
				}
				else if (this.MainWindow.AppMngr.SoundManager.IsPlaying() && !this.MainWindow.AppMngr.SoundManager.IsPlayingAudioCue())
				{
					this.MainWindow.AppMngr.SoundManager.Halt();
				}
				else
				{
					// IDs at or above `SpellBaseId` stand for misspellings: `SpellBaseId + 2`
					// opens the third one.
					if (id >= SpellBaseId)
					{
						ProcessNthMisspelling(id - SpellBaseId);
						return;
					}

					// Call it the same way that it would be called when the mouse is used.
					RespondToMouseSelection(e, true);

					if (Mode == ApplicationMode.Use)
					{
						HandleEvent(ScriptEventType.Selected);
					}
				}
			}
			else if (type == OnSelectType.Up)
			{
				// With scanning input, the release is ignored because the action already ran on
				// press.
				if (MainWindowHost.InputType != InputMethodType.Scanning || _mainWindow.InSystemDialog())
				{
					base.OnSelect(type, selected, id, e);
				}
			}
		}

		private void ProcessNthMisspelling(int nth)
		{
			// Negative or out-of-range indices and a null list are ignored.
			if (nth < 0 || _misspellings == null || _misspellings.Count <= nth)
			{
				return;
			}

			TextRange range = _misspellings[nth];

			ProcessMisspelling(range.StartPos);
		}

		/// <summary>
		/// Design mode always behaves as `MoveCursor`, whatever `_responseType` is set to.
		/// </summary>
		private MsgWndResponse ResponseForMode
		{
			get
			{
				return Mode == ApplicationMode.Design ? MsgWndResponse.MoveCursor : _responseType;
			}
		}

		private void RespondToMouseSelection(MouseEventArgs e, bool wasCapture)
		{
			switch (ResponseForMode)
			{
				// Speak mode: a click during speech (not an audio cue) stops it. Otherwise, if the
				// press began here and no chunk handled the click, the whole text is spoken.
				case MsgWndResponse.Speak:
					if (this.MainWindow.AppMngr.SoundManager.IsPlaying() && !this.MainWindow.AppMngr.SoundManager.IsPlayingAudioCue())
					{
						this.MainWindow.AppMngr.SoundManager.Halt();
					}
					else
					{
						if (wasCapture && !DoChunkSpecificProcessing(e, out _))
						{
							SpeakAll(null);
						}
					}
					break;
				case MsgWndResponse.MoveCursor:
					this.MainWindow.AppMngr.SoundManager.Halt();
					// When the keyboard page is used for input, the text is edited in a string
					// prompt prefilled with the markup. Accepted text replaces the content inside
					// one undo frame, so a single undo restores the old text. `TextChanged` and
					// `AfterSysKeyboard` are raised inside that frame.
					if (_mainWindow.UseKeyboardPageForInput(false, true))
					{
						string newText;
						if (_mainWindow.KeyboardManager.GetString("Enter String", GetText(GetTextType.DocumentMarkup, true, true, true), true, out newText))
						{
							OpenUndoFrame();
							DoClear();
							InsertText(newText);
							if (this.TextChanged != null)
							{
								this.TextChanged(this);
							}
							if (this.AfterSysKeyboard != null)
							{
								this.AfterSysKeyboard(this);
							}
							CloseUndoFrame();
						}
					}
					else
					{
						if (wasCapture)
						{
							DoChunkSpecificProcessing(e, out _);
						}
					}
					break;
				case MsgWndResponse.SpeakWord:
					this.MainWindow.AppMngr.SoundManager.Halt();
					if (!DoChunkSpecificProcessing(e, out ContentChunk schunk))
					{
						// Symbol and slot button chunks speak their own full text (`GetText(-1,
						// -1)`). Elsewhere the word at the cursor is spoken.
						if (schunk is SymButtonChunk || schunk is SlotButtonChunk)
						{
							string text = schunk.GetText(-1, -1);
							if (text != null && text.Length > 0)
							{
								AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, text, true, false);
							}
						}
						else
						{
							SpeakCurrentWord(false, null);
						}
					}
					break;
				case MsgWndResponse.ShowSymbol:
					// Uses `CurrentPosition`, which `OnMouseDown` has already moved to the click
					// because `ShowSymbol` is a cursor-moving response.
					OpenSymbolWindow(this.CurrentPosition);
					break;
				default:
					//No action for this response type
					break;
			}
		}

		/// <summary>
		/// Closes any open popup, scrolls to `pos`, and returns quietly when no word with a valid
		/// symbol is found. Otherwise the word is highlighted in yellow, `_forceHighlight` is set,
		/// and the timed popup is created.
		/// </summary>
		public void OpenSymbolWindow(TextPosition pos)
		{
			CloseSymbolWindow();

			ScrollToPosition(pos);

			TextPosition startPos, endPos;
			SymbolReference symbolRef;
			int offy;
			if (!WordAndSymbolFromPosition(pos, out startPos, out endPos, out symbolRef, out offy))
				return;

			ClearHighlights();
			AddToHighlights(startPos, endPos, TTSRangeHighlightType.Word, Color.Yellow);
			_forceHighlight = true;
			Invalidate();
			CreateSymbolWindow(symbolRef, startPos, endPos, offy);
		}

		/// <summary>
		/// A symbol button with a valid symbol covers the whole chunk and sets `offy` to
		/// `SymbolateHgt`. With an invalid symbol, `offy` keeps that value and the lookup falls
		/// back to the word search. Use mode passes the media manager to the symbol lookup, while
		/// other modes pass null.
		/// </summary>
		private bool WordAndSymbolFromPosition(TextPosition pos, out TextPosition startPos, out TextPosition endPos, out SymbolReference symbolRef, out int offy)
		{
			offy = 0;

			//if click was in a word button w/ symbol, display symbol
			if (_textContent.ChunkFromPosition(pos) is SymButtonChunk symChunk) {
				offy = SymbolateHgt;
				if (SymbolReference.IsValid(symChunk.SymbolRef)) {
					startPos = new TextPosition(symChunk, 0);
					endPos = new TextPosition(symChunk, symChunk.LastIndex());
					symbolRef = symChunk.SymbolRef;
					return true;
				}
			}

			//if click in another word with symbol associated, display symbol
			if (!_textContent.FindWordAtPosition(pos, true, out startPos, out endPos)) {
				symbolRef = null;
				return false;
			}
			string word = _textContent.GetText(startPos, endPos);
			if (Mode == ApplicationMode.Use) {
				symbolRef = PelteMex.LWData.LWDataManager.GetBestSymbolRef(word, MainWindow.MediaManager);
			} else {
				symbolRef = PelteMex.LWData.LWDataManager.GetBestSymbolRef(word, null);
			}
			if (symbolRef == null) {
				return false;
			}
			if (!SymbolReference.IsValid(symbolRef)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The end x comes from the position after the word, so the popup spans it. A copy of
		/// `endPos` is used when there is no next position. Points go from atom to host coordinates
		/// and then to screen.
		/// </summary>
		private void CreateSymbolWindow(SymbolReference symbolRef, TextPosition startPos, TextPosition endPos, int offy)
		{
			int stx, sty, enx, eny;

			TextPosition epos = _textContent.NextPosition(endPos);
			if(epos == null)
				epos = new TextPosition(endPos);
				
			PositionToXY(startPos, out stx, out sty);
			PositionToXY(epos, out enx, out eny);

			sty += offy;
			eny += offy;

			Point start_xy = new Point(stx, sty);
			Point end_xy = new Point(enx, eny);

			ClientToScreen(ref start_xy);
			ClientToScreen(ref end_xy);

			start_xy = MainWindowHost.PointToScreen(start_xy);
			end_xy = MainWindowHost.PointToScreen(end_xy);

			_symbolWindow = new SymbolWindow(start_xy.X, end_xy.X, start_xy.Y, symbolRef, _mainWindow.AppMngr);

			// The timer is created once and reused. Each popup restarts it, and its tick closes
			// the popup after `SymbolWindowDelay` milliseconds.
			if (_symbolWindowTimer == null)
			{
				_symbolWindowTimer = new Timer();
				_symbolWindowTimer.Interval = SymbolWindowDelay;
				_symbolWindowTimer.Tick += new EventHandler(_symbolWindowTimer_Tick);
			}

			_symbolWindowTimer.Start();
		}

		private void _symbolWindowTimer_Tick(object sender, EventArgs e)
		{
			CloseSymbolWindow();
		}

		/// <summary>
		/// Can be called when no popup is open. Highlights are cleared and the window repainted
		/// only when a popup actually existed.
		/// </summary>
		private void CloseSymbolWindow()
		{
			_forceHighlight = false;

			if (_symbolWindowTimer != null)
			{
				_symbolWindowTimer.Stop();
			}

			if (_symbolWindow != null)
			{
				ClearHighlights();
				_symbolWindow.Close();
				_symbolWindow.Dispose();
				_symbolWindow = null;
				Invalidate();
			}
		}

		/// <summary>
		/// While text is selected, chunks get no click handling, and `chunk` comes back null.
		/// </summary>
		private bool DoChunkSpecificProcessing(MouseEventArgs e, out ContentChunk chunk)
		{
			if (HasSelection()) {
				chunk = null;
				return false;
			}

			float x, y;
			int xx = e.X + _contentXOffset;
			TextPosition pos = XYToPosition(xx, e.Y, true, out chunk, out x, out y);

			return chunk != null && ChunkHandleMouseUp(chunk, pos, e);
		}

		public void SpeakCurrentWord(bool advance, SoundFinishedCallback finishedCallback)
		{
			// The advance target is computed from the cursor before speaking: it is the start of
			// the next word, or null when not advancing.
			TextPosition last_pos = advance ? _textContent.MoveForwardWord(CurrentPosition) : null;
			
			TextPosition stp;
			string sentence = GetWordAtPosition(CurrentPosition, out stp);

			if (!ValidateSpeakingParams(String.IsNullOrEmpty(sentence), finishedCallback))
				return;

			SpeakTextAndHighlight(sentence, stp, last_pos, finishedCallback);
		}

		/// <summary>
		/// Returns false for an invalid request and, in that case, calls the callback at once, so
		/// callers waiting for speech to finish still get notified.
		/// </summary>
		public bool ValidateSpeakingParams(bool invalid_condition, SoundFinishedCallback callback)
		{
			if (invalid_condition && callback != null)
				callback();

			return !invalid_condition;
		}
		
		/// <summary>
		/// Speaks the sentence at the cursor. When advancing, the highlight is handed the start of
		/// the next sentence.
		/// </summary>
		public void SpeakSentence(bool advance, SoundFinishedCallback finishedCallback)
		{
			TextPosition stp;
			string sentence = GetSentenceAtPosition(CurrentPosition, out stp);

			if (!ValidateSpeakingParams(String.IsNullOrEmpty(sentence), finishedCallback))
				return;

			SpeakTextAndHighlight(sentence, stp, advance ? _textContent.MoveForwardSentence(CurrentPosition) : null, finishedCallback);
		}

		public void SpeakParagraph(bool advance, SoundFinishedCallback finishedCallback)
		{
			// A null paragraph counts as nothing to speak. Otherwise the whole paragraph is spoken
			// from its start.
			Paragraph p = _textContent.ParagraphFromPosition(CurrentPosition);

			if (!ValidateSpeakingParams(p == null, finishedCallback))
				return;

			string text = _textContent.GetText(p.StartPositionOf(), p.EndPositionOf());

			SpeakTextAndHighlight(text, p.StartPositionOf(), advance ? _textContent.MoveForwardParagraph(CurrentPosition) : null, finishedCallback);
		}

		/// <summary>
		/// Speaks the selection as plain text with no highlighting or advance, and notifies the
		/// callback at once when nothing is selected.
		/// </summary>
		public void SpeakSelection(SoundFinishedCallback finishedCallback)
		{
			if (!ValidateSpeakingParams(!HasSelection(), finishedCallback))
				return;

			string text = GetSelectedText(GetTextType.Plain, false, false, false);

			AppMngr.ProcessAndSpeakText(_mainWindow.MediaManager, text, true, false, null, finishedCallback);
		}

	}

}
