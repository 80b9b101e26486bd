using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PelteMex.Core
{
	/// <summary>
	/// A doubly linked list whose nodes carry their own links. A node added to a list leaves the
	/// list it was in first.
	/// </summary>
	public class LinkList<T> : IEnumerable<T> where T : LinkListNode<T>
	{
		public delegate int SortCallback(T node1, T node2, object userData);

		private T _first;
		private T _last;
		private int _count;

		public T First { get { return _first; } }
		public T Last { get { return _last; } }
		public int Count { get { return _count; } }
		public T this[int index] { get { return this.ElementAt(index); } }

		public T Add(T node)
		{
			return Insert(node, _last);
		}

		/// <summary>
		/// Inserts node after the given node; a null after puts it at the start.
		/// </summary>
		public T Insert(T node, T after)
		{
			if (node == null || node == after)
				return node;
			if (node._list != null)
				node._list.Remove(node);

			node._list = this;
			node._prev = after;
			node._next = (after == null) ? _first : after._next;
			if (node._prev != null)
				node._prev._next = node;
			else
				_first = node;
			if (node._next != null)
				node._next._prev = node;
			else
				_last = node;
			_count++;
			OnAdded(node);
			return node;
		}

		public bool Remove(T node)
		{
			if (node == null || node._list != this)
				return false;

			if (node._prev != null)
				node._prev._next = node._next;
			else
				_first = node._next;
			if (node._next != null)
				node._next._prev = node._prev;
			else
				_last = node._prev;
			node._prev = node._next = null;
			node._list = null;
			_count--;
			OnRemoved(node);
			return true;
		}

		public void Clear()
		{
			while (_last != null)
				Remove(_last);
		}

		/// <summary>
		/// Stable sort: nodes that compare equal keep their order.
		/// </summary>
		public void Sort(SortCallback sortCallback, object userData)
		{
			if (sortCallback == null || _count < 2)
				return;

			List<T> sorted = this.OrderBy(node => node, Comparer<T>.Create((a, b) => sortCallback(a, b, userData))).ToList();
			T prev = null;
			foreach (T node in sorted)
			{
				node._prev = prev;
				node._next = null;
				if (prev != null)
					prev._next = node;
				prev = node;
			}
			_first = sorted[0];
			_last = prev;
		}

		protected virtual void OnAdded(T node)
		{
		}

		protected virtual void OnRemoved(T node)
		{
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (T node = _first; node != null; node = node._next)
				yield return node;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
