using System.Collections.Generic;
using Charity;

namespace PelteMex.LWData
{
	/// <summary>
	/// One node of a TstDictionary: a character of the tree, and the key and value of the word
	/// that ends there. A node that only carries a prefix of longer keys has IsKey false.
	/// </summary>
	public class TstDictionaryEntry
	{
		internal char SplitChar;
		internal TstDictionaryEntry Low, Eq, High;

		public string Key { get; set; }
		public object Value { get; set; }
		public bool IsKey { get; set; }

		/// <summary>
		/// The value as LemmaBoss keeps it: the partemes indexed under the key.
		/// </summary>
		public List<Parteme> PartemeList
		{
			get { return Value as List<Parteme>; }
		}
	}
}
