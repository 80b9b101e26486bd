using System.Collections.Generic;

namespace PelteMex.LWData
{
	/// <summary>
	/// Walks the keys of a TstDictionary in the tree's order (alphabetical by character code).
	/// </summary>
	public class TstDictionaryEnumerator
	{
		private readonly TstDictionary _dictionary;
		private IEnumerator<TstDictionaryEntry> _walk;

		public TstDictionaryEnumerator(TstDictionary dictionary)
		{
			_dictionary = dictionary;
			Reset();
		}

		public TstDictionaryEntry Current
		{
			get { return _walk.Current; }
		}

		public bool MoveNext()
		{
			return _walk.MoveNext();
		}

		public void Reset()
		{
			_walk = _dictionary.Entries().GetEnumerator();
		}
	}
}
