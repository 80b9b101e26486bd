using System;
using System.Collections.Generic;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A cache holding at most capacity entries; adding one more drops the one used least
	/// recently.
	/// </summary>
	public class LruCache<TKey, TValue>
	{
		private readonly int _capacity;
		private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
		private readonly LinkedList<KeyValuePair<TKey, TValue>> _order = new LinkedList<KeyValuePair<TKey, TValue>>();

		public LruCache(int capacity)
		{
			_capacity = Math.Max(1, capacity);
		}

		public int Count { get { lock (_map) return _map.Count; } }

		public bool Contains(TKey key)
		{
			lock (_map)
				return _map.ContainsKey(key);
		}

		/// <summary>
		/// The value for key, which becomes the most recently used; KeyNotFoundException when
		/// absent.
		/// </summary>
		public TValue this[TKey key]
		{
			get
			{
				lock (_map)
				{
					LinkedListNode<KeyValuePair<TKey, TValue>> node = _map[key];
					_order.Remove(node);
					_order.AddFirst(node);
					return node.Value.Value;
				}
			}
		}

		/// <summary>
		/// Adds or replaces the value for key.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			lock (_map)
			{
				LinkedListNode<KeyValuePair<TKey, TValue>> node;
				if (_map.TryGetValue(key, out node))
					_order.Remove(node);
				node = _order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
				_map[key] = node;
				while (_map.Count > _capacity)
				{
					_map.Remove(_order.Last.Value.Key);
					_order.RemoveLast();
				}
			}
		}
	}
}
