using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;

namespace PelteMex.LWData
{
	/// <summary>
	/// Enumerator class for the ExceptionManager class.
	/// </summary>
	public class ExceptionEnum : IEnumerator
	{
		/// <summary>
		/// For internal use only.
		/// </summary>
		TstDictionaryEnumerator i;
	
		// Constructors
		/// <summary>
		/// For internal use only.  Initializes an instance of the ExceptionEnum class.
		/// </summary>
		/// <param name="dict">TstDictionary</param>
		public ExceptionEnum(TstDictionary dict)
		{
			i = dict.GetEnumerator();
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>True if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
		public bool MoveNext()
		{
			return i.MoveNext();
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset()
		{   
			i.Reset();
		}

		/// <summary>
		/// Gets the current element in the collection.
		/// </summary>
		public object Current
		{
			get
			{
				return i.Current.Key;
			}
		}
	}

	/// <summary>
	/// Supports editing of the exception word list.
	/// </summary>
	public class ExceptionManager : IEnumerable 
	{
		// DATA

		/// <summary>
		/// The internal data structure.
		/// </summary>
		private TstDictionary dict;

		/// <summary>
		/// The file where the exception words are stored.
		/// </summary>
		private string filename;


		// CONSTRUCTORS

		/// <summary>
		/// Initializes an instance of the ExceptionManager class.
		/// </summary>
		public ExceptionManager() 
		{
			// The false is passed into the TstDictionary constructor.
			dict = new TstDictionary(false);
		}

		/// <summary>
		/// Code to obtain the enumerator from the TstEnumerator class.
		/// </summary>
		/// <returns>ExceptionEnum</returns>
		public IEnumerator GetEnumerator() 
		{
			return new ExceptionEnum(dict);
		}


		/// <summary>
		/// Opens the exception word list file.
		/// </summary>
		/// <param name="fname">The file to open.</param>
		public void Open(string fname) 
		{
			filename = fname;
			if (!File.Exists(fname))
				return;
			
			// The true argument lets a byte order mark choose the encoding, so files written as
			// UTF-16 by Flush read back correctly.
			StreamReader f = new StreamReader(fname, true);
			string line;
			while ((line = f.ReadLine()) != null) 
			{
				string[] t = line.Split('\t');
				// A line that does not have exactly one tab is skipped, and reading goes on with
				// the next line. Flush then rewrites the file without the skipped lines.
				if (t == null || t.Length != 2) 
					continue;
				
				// Surrounding spaces are trimmed, so keys with padding are treated as the same
				// word.
				string k = t[0].Trim();
				string v = t[1].Trim();
				Add(k,v);
			}
			f.Close();
		}

		/// <summary>
		/// Closes the exception word list.
		/// </summary>
		public void Close() {
			Flush();
			// After Close, any other call throws until the manager is reconstructed.
			dict = null;
		}

		/// <summary>
		/// Flushes the data in memory to the disk.
		/// </summary>
		/// <returns>True if successfully flushed, false otherwise.</returns>
		public bool Flush() {
			try 
			{
				// This overwrites the whole file in UTF-16. If Open was never called, filename is
				// null and the constructor throws ArgumentNullException, which this catch does not
				// handle.
				StreamWriter f = new StreamWriter(filename, false, Encoding.Unicode);
				if (f == null) return false;
				// Enumerates only keys through ExceptionEnum, then looks up each value.
				foreach (string k in this) 
				{       // k is the key value
					string v = Find(k);     // v is the value associated with the key value
					if (v != null)
						f.WriteLine(k + "\t" + v);
				}
				f.Close();
				return true;
			} catch (System.IO.IOException) {
				return false;
			}
		}

		/// <summary>
		/// Adds a new word to the exception list.
		/// </summary>
		/// <param name="word">The word being excepted.</param>
		/// <param name="exc">How the word is to be pronounced.</param>
		public void Add(string word, string exc) 
		{
			// Add replaces any existing entry instead of failing on a duplicate.
			if (dict.ContainsKey(word))
				dict.Remove(word);
			dict.Add(word, exc);
		}

		/// <summary>
		/// Removes a word from the exception word list.
		/// </summary>
		/// <param name="word">The word to remove.</param>
		public void Remove(string word) 
		{
			if (!dict.ContainsKey(word))
				throw new ArgumentException("Unknown pronunciation exception");
			dict.Remove(word);
		}

		/// <summary>
		/// Modifies an existing pronunciation exception.
		/// </summary>
		/// <param name="word">The word being excepted.</param>
		/// <param name="exc">How the word is to be pronounced.</param>
		public void Modify(string word, string exc) 
		{
			if (!dict.ContainsKey(word))
				throw new ArgumentException("Unknown pronunciation exception");
			// There's no internal way to modify a value...
			dict.Remove(word);
			dict.Add(word, exc);
		}

		/// <summary>
		/// Determines whether an exception with the given word exists.
		/// </summary>
		/// <param name="word">The word to be searched.</param>
		/// <returns>True if the specified word is in the exception word list, false otherwise.</returns>
		public bool Exists(string word) 
		{
			return dict.ContainsKey(word);
		}

		/// <summary>
		/// Searches the exception word list for the specified exception.
		/// </summary>
		/// <param name="word">The word being excepted.</param>
		/// <returns>How the word is to be pronounced if the word is in the word list, null otherwise.</returns>
		public string Find(string word) 
		{
			TstDictionaryEntry tde = dict.Find(word);
			if (tde == null || !tde.IsKey)
				return null;
			return (string) tde.Value;
		}
	}
}
