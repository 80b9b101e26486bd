using System;
using System.Collections;
using System.Collections.Generic;

namespace PelteMex.LWData
{
	/// <summary>
	/// A dictionary of string keys kept in a ternary search tree, so that keys can also be found
	/// by prefix, by spelling distance and in order. With ignoreCase, keys that differ only in
	/// case share one entry.
	/// </summary>
	public class TstDictionary
	{
		private readonly bool _ignoreCase;
		private TstDictionaryEntry _root;

		public TstDictionary(bool ignoreCase)
		{
			_ignoreCase = ignoreCase;
		}

		private char Fold(char c)
		{
			return _ignoreCase ? char.ToLowerInvariant(c) : c;
		}

		private string Fold(string s)
		{
			return _ignoreCase ? s.ToLowerInvariant() : s;
		}

		/// <summary>
		/// The node where the key ends, whether it holds a key or only a prefix of longer keys;
		/// null when no key starts with it.
		/// </summary>
		public TstDictionaryEntry Find(string key)
		{
			if (string.IsNullOrEmpty(key)) return null;

			TstDictionaryEntry node = _root;
			int i = 0;
			while (node != null)
			{
				char c = Fold(key[i]);
				if (c < node.SplitChar) node = node.Low;
				else if (c > node.SplitChar) node = node.High;
				else if (++i == key.Length) return node;
				else node = node.Eq;
			}
			return null;
		}

		public bool ContainsKey(string key)
		{
			TstDictionaryEntry entry = Find(key);
			return entry != null && entry.IsKey;
		}

		public void Add(string key, object value)
		{
			if (string.IsNullOrEmpty(key)) throw new ArgumentException("The key is empty.", "key");

			if (_root == null) _root = new TstDictionaryEntry { SplitChar = Fold(key[0]) };

			TstDictionaryEntry node = _root;
			int i = 0;
			while (true)
			{
				char c = Fold(key[i]);
				if (c < node.SplitChar) node = node.Low ?? (node.Low = new TstDictionaryEntry { SplitChar = c });
				else if (c > node.SplitChar) node = node.High ?? (node.High = new TstDictionaryEntry { SplitChar = c });
				else if (++i == key.Length) break;
				else node = node.Eq ?? (node.Eq = new TstDictionaryEntry { SplitChar = Fold(key[i]) });
			}

			if (node.IsKey) throw new ArgumentException("An entry with the same key already exists.", "key");

			node.Key = key;
			node.Value = value;
			node.IsKey = true;
		}

		/// <summary>
		/// The node stays in the tree as a prefix of longer keys.
		/// </summary>
		public void Remove(string key)
		{
			TstDictionaryEntry entry = Find(key);
			if (entry == null) return;

			entry.IsKey = false;
			entry.Key = null;
			entry.Value = null;
		}

		public void Clear()
		{
			_root = null;
		}

		public TstDictionaryEnumerator GetEnumerator()
		{
			return new TstDictionaryEnumerator(this);
		}

		internal IEnumerable<TstDictionaryEntry> Entries()
		{
			return Walk(_root);
		}

		private static IEnumerable<TstDictionaryEntry> Walk(TstDictionaryEntry node)
		{
			if (node == null) yield break;

			foreach (TstDictionaryEntry entry in Walk(node.Low)) yield return entry;
			if (node.IsKey) yield return node;
			foreach (TstDictionaryEntry entry in Walk(node.Eq)) yield return entry;
			foreach (TstDictionaryEntry entry in Walk(node.High)) yield return entry;
		}

		public TstDictionaryEntry GetLastEntry()
		{
			TstDictionaryEntry last = null;
			foreach (TstDictionaryEntry entry in Entries()) last = entry;
			return last;
		}

		/// <summary>
		/// The first key after the given one in the tree's order, or null at the end.
		/// </summary>
		public TstDictionaryEntry FindNext(string key)
		{
			string folded = Fold(key);
			foreach (TstDictionaryEntry entry in Entries())
			{
				if (string.CompareOrdinal(Fold(entry.Key), folded) > 0) return entry;
			}
			return null;
		}

		/// <summary>
		/// The last key before the given one in the tree's order, or null at the start.
		/// </summary>
		public TstDictionaryEntry FindPrev(string key)
		{
			string folded = Fold(key);
			TstDictionaryEntry previous = null;
			foreach (TstDictionaryEntry entry in Entries())
			{
				if (string.CompareOrdinal(Fold(entry.Key), folded) >= 0) break;
				previous = entry;
			}
			return previous;
		}

		/// <summary>
		/// The keys that start with the prefix, the prefix itself among them.
		/// </summary>
		public List<DictionaryEntry> PrefixMatch(string prefix)
		{
			var matches = new List<DictionaryEntry>();
			TstDictionaryEntry node = Find(prefix);
			if (node == null) return matches;

			if (node.IsKey) matches.Add(new DictionaryEntry(node.Key, node.Value));
			foreach (TstDictionaryEntry entry in Walk(node.Eq)) matches.Add(new DictionaryEntry(entry.Key, entry.Value));
			return matches;
		}

		/// <summary>
		/// The keys within the given number of spelling changes (letters put in, left out or
		/// changed) of the key.
		/// </summary>
		public List<DictionaryEntry> NearNeighbors(string key, int distance)
		{
			var matches = new List<DictionaryEntry>();
			if (key == null) return matches;

			string word = Fold(key);
			int[] row = new int[word.Length + 1];
			for (int j = 0; j < row.Length; j++) row[j] = j;

			NearNeighbors(_root, word, row, distance, matches);
			return matches;
		}

		// row[j] is the distance from the path down to this node's parent to word's first j letters.
		private static void NearNeighbors(TstDictionaryEntry node, string word, int[] row, int distance, List<DictionaryEntry> matches)
		{
			if (node == null) return;

			NearNeighbors(node.Low, word, row, distance, matches);

			int[] next = new int[row.Length];
			next[0] = row[0] + 1;
			int least = next[0];
			for (int j = 1; j < row.Length; j++)
			{
				int change = (word[j - 1] == node.SplitChar) ? 0 : 1;
				next[j] = Math.Min(Math.Min(next[j - 1] + 1, row[j] + 1), row[j - 1] + change);
				least = Math.Min(least, next[j]);
			}

			if (node.IsKey && next[word.Length] <= distance) matches.Add(new DictionaryEntry(node.Key, node.Value));
			if (least <= distance) NearNeighbors(node.Eq, word, next, distance, matches);

			NearNeighbors(node.High, word, row, distance, matches);
		}
	}
}
