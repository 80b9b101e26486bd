using System.Collections.Generic;

namespace PelteMex.Core
{
	/// <summary>
	/// A history of states, like a browser's: Add puts a new state after the current one and drops
	/// any states ahead of it; Back and Forward move the current state and restore it. With a
	/// size limit the oldest states are dropped. The Preview calls try out going back or forward
	/// several steps, then keep the result or return to where the preview started.
	/// </summary>
	public class HistoryStack
	{
		public delegate void StackChangedEvent();
		public delegate void PreNavigateEvent();
		public delegate void PostNavigateEvent();

		/// <summary>
		/// Raised after items are added or dropped, or the current item moves.
		/// </summary>
		public event StackChangedEvent StackChanged;
		/// <summary>
		/// Raised before the stack moves to and restores another item.
		/// </summary>
		public event PreNavigateEvent PreNavigate;
		/// <summary>
		/// Raised after the stack has moved to and restored another item.
		/// </summary>
		public event PostNavigateEvent PostNavigate;

		private List<HistoryStackItem> _items = new List<HistoryStackItem>();
		private int _current = -1;
		private int _maxSize;
		private int _previewStart = -1;

		/// <summary>
		/// A stack with no size limit.
		/// </summary>
		public HistoryStack()
			: this(0)
		{
		}

		/// <summary>
		/// A stack that keeps at most maxSize states; 0 keeps all.
		/// </summary>
		public HistoryStack(int maxSize)
		{
			_maxSize = maxSize;
		}

		public int Size
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// The current state, or null when the stack is empty.
		/// </summary>
		public HistoryStackItem CurrentItem
		{
			get { return _current >= 0 ? _items[_current] : null; }
		}

		public void Add(HistoryStackItem item)
		{
			DropAfter(_current);
			_items.Add(item);
			_current = _items.Count - 1;
			if (_maxSize > 0 && _items.Count > _maxSize)
			{
				_items[0].Dispose();
				_items.RemoveAt(0);
				_current--;
			}
			OnStackChanged();
		}

		/// <summary>
		/// Puts the item in the place of the current one, or adds it to an empty stack.
		/// </summary>
		public void UpdateCurrentItem(HistoryStackItem item)
		{
			if (_current < 0)
			{
				Add(item);
				return;
			}
			_items[_current].Dispose();
			_items[_current] = item;
			OnStackChanged();
		}

		public void Clear()
		{
			foreach (HistoryStackItem item in _items)
				item.Dispose();
			_items.Clear();
			_current = -1;
			_previewStart = -1;
			OnStackChanged();
		}

		public bool CanGoBack()
		{
			return _current > 0;
		}

		public bool CanGoForward()
		{
			return _current < _items.Count - 1;
		}

		public void Back()
		{
			if (CanGoBack())
				MoveTo(_current - 1);
		}

		public void Forward()
		{
			if (CanGoForward())
				MoveTo(_current + 1);
		}

		/// <summary>
		/// The names of the steps Back would undo, the nearest first.
		/// </summary>
		public string[] BackList()
		{
			List<string> names = new List<string>();
			for (int i = _current; i > 0; i--)
				names.Add(_items[i].Name);
			return names.ToArray();
		}

		/// <summary>
		/// The names of the steps Forward would redo, the nearest first.
		/// </summary>
		public string[] ForwardList()
		{
			List<string> names = new List<string>();
			for (int i = _current + 1; i < _items.Count; i++)
				names.Add(_items[i].Name);
			return names.ToArray();
		}

		/// <summary>
		/// The items of the steps Back would undo, the nearest first.
		/// </summary>
		public HistoryStackItem[] BackItemList()
		{
			List<HistoryStackItem> items = new List<HistoryStackItem>();
			for (int i = _current; i > 0; i--)
				items.Add(_items[i]);
			return items.ToArray();
		}

		/// <summary>
		/// Marks the current state as where a preview starts.
		/// </summary>
		public void PreviewStart()
		{
			_previewStart = _current;
		}

		/// <summary>
		/// Shows the state the given number of steps back from where the preview started.
		/// </summary>
		public void BackPreview(int steps)
		{
			PreviewTo(_previewStart - steps);
		}

		/// <summary>
		/// Shows the state the given number of steps forward from where the preview started.
		/// </summary>
		public void ForwardPreview(int steps)
		{
			PreviewTo(_previewStart + steps);
		}

		/// <summary>
		/// Goes back to the state the preview started from.
		/// </summary>
		public void PreviewRestart()
		{
			PreviewTo(_previewStart);
		}

		/// <summary>
		/// Ends the preview, going back to where it started when restore is true and keeping the
		/// state shown otherwise.
		/// </summary>
		public void PreviewEnd(bool restore)
		{
			if (restore)
				PreviewRestart();
			_previewStart = -1;
		}

		private void PreviewTo(int index)
		{
			if (_previewStart < 0 || index < 0 || index >= _items.Count || index == _current)
				return;
			MoveTo(index);
		}

		private void MoveTo(int index)
		{
			if (PreNavigate != null)
				PreNavigate();
			_current = index;
			_items[_current].Restore();
			if (PostNavigate != null)
				PostNavigate();
			OnStackChanged();
		}

		private void DropAfter(int index)
		{
			for (int i = _items.Count - 1; i > index; i--)
			{
				_items[i].Dispose();
				_items.RemoveAt(i);
			}
		}

		private void OnStackChanged()
		{
			if (StackChanged != null)
				StackChanged();
		}
	}
}
