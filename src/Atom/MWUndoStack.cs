using System.Collections.Generic;
using PelteMex.Core;

namespace PelteMex.Atom
{
	/// <summary>
	/// Undo and redo for one message window. A step keeps the window's state (marked-up text,
	/// caret, selection) from before an edit; undo puts it back and keeps the state it replaced for
	/// redo. The edits registered inside an open frame make one step. Every Register call but
	/// RegisterInsert comes before its edit; RegisterInsert comes after it.
	/// </summary>
	public class MWUndoStack
	{
		private readonly MessageWindow _window;
		private readonly List<MessageWindowState> _undo = new List<MessageWindowState>();
		private readonly List<MessageWindowState> _redo = new List<MessageWindowState>();
		private int _frameDepth;
		private MessageWindowState _frameState;
		private bool _frameChanged;
		private bool _restoring;

		public MWUndoStack(MessageWindow window)
		{
			_window = window;
		}

		public MWUndoStack CreateCopy(MessageWindow window)
		{
			MWUndoStack copy = new MWUndoStack(window);
			copy._undo.AddRange(_undo);
			copy._redo.AddRange(_redo);
			return copy;
		}

		public bool CanUndo() { return _undo.Count > 0; }

		public bool CanRedo() { return _redo.Count > 0; }

		public void ClearUndo() { _undo.Clear(); }

		public void ClearRedo() { _redo.Clear(); }

		/// <summary>
		/// Frames nest; the outermost one takes the state before its edits. A frame opened with
		/// content counts as a step even when nothing inside it registers.
		/// </summary>
		public void OpenFrame(bool hasContent)
		{
			if (_restoring)
				return;
			if (_frameDepth++ == 0)
			{
				_frameState = Snapshot();
				_frameChanged = false;
			}
			if (hasContent)
				_frameChanged = true;
		}

		public void CloseFrame()
		{
			if (_restoring || _frameDepth == 0)
				return;
			if (--_frameDepth == 0)
			{
				if (_frameChanged)
					Push(_frameState);
				_frameState = null;
			}
		}

		public void RegisterDelete(TextPosition pos1, TextPosition pos2, bool backspace) { BeforeEdit(); }
		public void RegisterNewParagraph(TextPosition pos) { BeforeEdit(); }
		public void RegisterTextFormat(TextPosition start, TextPosition end, TextFormatting format) { BeforeEdit(); }
		public void RegisterChangeTextFormat(TextPosition start, TextPosition end) { BeforeEdit(); }
		public void RegisterParaFormat(TextPosition start, TextPosition end, ParaFormatting format) { BeforeEdit(); }
		public void RegisterSpeechStyle(TextPosition start, TextPosition end, SpeechStyle style) { BeforeEdit(); }
		public void RegisterHorzJust(TextPosition start, TextPosition end, HorizontalJust just) { BeforeEdit(); }
		public void RegisterVertJust(VerticalJust oldJust, VerticalJust newJust) { BeforeEdit(); }

		public void RegisterInsert(string text, MWUndoPosition start, MWUndoPosition end)
		{
			RegisterInsert(text, start.TextPositionOf(_window), end.TextPositionOf(_window));
		}

		/// <summary>
		/// The text from start up to end was just inserted. Outside a frame the state before it is
		/// the present text without that range.
		/// </summary>
		public void RegisterInsert(string text, TextPosition start, TextPosition end)
		{
			if (_restoring)
				return;
			if (_frameDepth > 0)
			{
				_frameChanged = true;
				return;
			}
			MessageWindowState before = Snapshot();
			TextContent content = _window.TextContent;
			string vjust = "{:vjust=" + content.VJust.ToString().ToLower() + "}";
			string head = start == null || start <= content.StartPositionOf() ? "" :
				content.GetText(content.StartPositionOf(), content.PrevPosition(start), GetTextType.DocumentMarkup, true, true, true);
			string tail = end == null ? "" :
				content.GetText(end, content.EndPositionOf(), GetTextType.DocumentMarkup, true, true, true);
			before.Content = vjust + head + tail;
			Push(before);
		}

		public void Undo()
		{
			Move(_undo, _redo);
		}

		public void Redo()
		{
			Move(_redo, _undo);
		}

		private void BeforeEdit()
		{
			if (_restoring)
				return;
			if (_frameDepth > 0)
				_frameChanged = true;
			else
			{
				Push(Snapshot());
			}
		}

		private void Push(MessageWindowState state)
		{
			_undo.Add(state);
			_redo.Clear();
		}

		private MessageWindowState Snapshot()
		{
			MessageWindowState state = _window.GetState();
			state.UndoStack = null;
			return state;
		}

		/// <summary>
		/// The window's SetState puts a copy of this stack in the window; auto-capitals and
		/// auto-spaces are held off so the text comes back as it was.
		/// </summary>
		private void Move(List<MessageWindowState> from, List<MessageWindowState> to)
		{
			if (from.Count == 0 || _frameDepth > 0)
				return;
			MessageWindowState target = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			to.Add(Snapshot());

			bool autoCaps = _window.Autocapitalize;
			bool autoSpace = _window.Autospace;
			_window.Autocapitalize = false;
			_window.Autospace = false;
			_restoring = true;
			target.UndoStack = this;
			try
			{
				_window.SetState(target);
			}
			finally
			{
				target.UndoStack = null;
				_restoring = false;
				_window.Autocapitalize = autoCaps;
				_window.Autospace = autoSpace;
			}
		}
	}
}
