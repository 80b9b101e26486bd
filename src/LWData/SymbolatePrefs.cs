/*
 * Keeps per-word symbol choices in two maps. One is saved: it maps each word to a list of symbol
 * IDs and is read from and written to a text file. The other holds session-only overrides, one ID
 * per word, and is never written. Open must run before anything else, since it creates both maps,
 * reads two settings and loads the file. Lookups try the override first, then the saved list,
 * turning each ID into a SymbolReference through GetValidSymbolRef, and Flush or Close rewrites
 * the whole file only when SetPreferences or RemovePreference has marked it dirty.
 */
using PelteMex.Core;
using System;
using PelteMex.WinControls;
using System.IO;
using ProjectSys;
using System.Collections.Generic;

namespace PelteMex.LWData
{
	public class SymbolatePrefs
	{
		private Dictionary<string, List<string>> _wordSymMap;
		private Dictionary<string, string> _wordSymOverrides;
		private string _filename;
		private const string BlankSymbolId = "::";
		
		private bool _isDirty;
		public bool SaveDefaultOnly { get; set; }
		public bool SupplementWithSearch { get; set; }

		public SymbolatePrefs()
		{ 
		}

		public void Open(string filename)
		{
			_wordSymMap = new Dictionary<string, List<string>>();
			_wordSymOverrides = new Dictionary<string, string>();
			_filename = filename;
			SaveDefaultOnly = LWDataManager.Settings.GetBoolean("SymbolateSaveDefaultOnly", true);
			SupplementWithSearch = LWDataManager.Settings.GetBoolean("SymbolateSupplementWithSearch", true);

			if (filename != null && File.Exists(filename))
			{
				LoadSymbolPreferences(filename);
			}
            _isDirty = false;
		}
 
		/// <summary>
		/// Each line is "word|id,id,...". A line not split into exactly two parts by '|' is
		/// skipped, and reading goes on with the next line.
		/// </summary>
		private void LoadSymbolPreferences(string filename)
		{
			StreamReader reader = null;
			try
			{
				reader = new StreamReader(filename, true);
				string lineText;
				while ((lineText = reader.ReadLine()) != null)
				{
					string[] pair = lineText.Split('|');
					if (pair == null || pair.Length != 2)
						continue;
					string word = pair[0].Trim();
					string[] symbolIDs = pair[1].Split(',');
					List<string> symbolList = new List<string>();
					for (int i = 0; i < symbolIDs.Length; i++)
					{
						string symbolID = symbolIDs[i].Trim();
						// Empty IDs are kept: "cat|12,,34" stores three entries, the middle one
						// empty, which later reads as a blank symbol.
						symbolList.Add(symbolID);
					}
					SetPreferences(word, symbolList);
				}
			}
			catch (IOException)
			{
				// A read error mid-file drops every entry loaded so far, leaving an empty map.
				_wordSymMap.Clear();
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				// Loading goes through SetPreferences, which marks the data dirty, so the flag is
				// reset here.
				_isDirty = false;
			}
		}

		/// <summary>
		/// A repeated word replaces its earlier list, so in a file the last line for a word wins.
		/// The list is stored as given, by reference.
		/// </summary>
		public void SetPreferences(string word, List<string> symbolIDList)
		{
			_isDirty = true;
			List<string> oldSymbolIDList;
			if (_wordSymMap.TryGetValue(word, out oldSymbolIDList))
			{
				_wordSymMap.Remove(word);
			}

            _wordSymMap.Add(word, symbolIDList);
		}

		/// <summary>
		/// Marks the data dirty even when the word was not present.
		/// </summary>
		public void RemovePreference(string word)
		{
			_isDirty = true;
			
            if (_wordSymMap.ContainsKey(word))
			{
				_wordSymMap.Remove(word);
			}
		}

 
		public bool Flush()
		{
			// Writes to the file name given to Open.
			return Flush(_filename);
		}

		private bool Flush(string filename)
		{
			if (!_isDirty)
			{
				return true;
			}

			StreamWriter writer = null;
			try
			{		
				string path = Path.GetDirectoryName(filename);
				
                if ( ! String.IsNullOrEmpty (path) && ! Directory.Exists (path) )
                {
                    // A file name with no directory gives an empty path here, and no directory
                    // is created for it.
                    Directory.CreateDirectory (path);
                }

                // Overwrites the file in UTF-16 with a byte order mark, which the reader's
                // encoding detection reads back.
                writer = new StreamWriter(filename, false, System.Text.Encoding.Unicode);
				if (writer == null)
				{
					return false;
				}

				foreach (var keyValuePair in _wordSymMap)
				{
					List<string> symbolIDList = keyValuePair.Value;

					string symbolIDString = "";
					// Null IDs are written as empty: the list 12, null, 34 becomes "12,,34".
					foreach (string symbolID in symbolIDList)
					{
						if (symbolIDString.Length > 0)
						{
							symbolIDString += ",";
						}

						if (symbolID != null)
						{
							symbolIDString += symbolID;
						}
					}

					writer.WriteLine(keyValuePair.Key + "|" + symbolIDString);
				}
				writer.Close();
				_isDirty = false;
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}

				// The dirty flag stays set when the write failed, so the next Flush will retry.
            }
		}

		public void Close()
		{
            Flush(_filename);
		}

		/// <summary>
		/// Null, empty or BlankSymbolId gives an empty SymbolReference rather than null. Any other
		/// ID returns null when its reference has neither a valid nor a blank symbol.
		/// </summary>
		public SymbolReference GetValidSymbolRef(string symbolID, MpsMediaCacheManager cacheManager)
		{
			if (String.IsNullOrEmpty(symbolID) || symbolID == BlankSymbolId)
			{
				return new SymbolReference();
			}

			SymbolReference symbolRef = new SymbolReference(symbolID,0,cacheManager);
			if (symbolRef.HasValidOrBlankSymbol)
			{
				return symbolRef;
			}

			return null;
		}

		/// <summary>
		/// Returns null when the word has no saved list, but an empty list when every saved ID
		/// fails validation. An empty override is skipped here, whereas GetSymbolRefFromPrefs turns
		/// it into a blank reference.
		/// </summary>
		public List<SymbolReference> GetSymbolRefListFromPrefs(string word, MpsMediaCacheManager cacheManager)
		{
			List<SymbolReference> symbolRefList;

			string symbolID;
			if (_wordSymOverrides.TryGetValue(word, out symbolID) && !String.IsNullOrEmpty(symbolID))
			{
				SymbolReference symbolRef = GetValidSymbolRef(symbolID, cacheManager);
				if (symbolRef != null)
				{
					symbolRefList = new List<SymbolReference>(1);
					symbolRefList.Add(symbolRef);
					return symbolRefList;
				}
			}

			List<string> symbolIDList;
			if (!_wordSymMap.TryGetValue(word, out symbolIDList) || symbolIDList == null || symbolIDList.Count == 0)
			{
				return null;
			}
			symbolRefList = new List<SymbolReference>(symbolIDList.Count);
			foreach (string prefSymbolID in symbolIDList)
			{
				SymbolReference symbolRef = GetValidSymbolRef(prefSymbolID, cacheManager);
				if (symbolRef != null)
				{
					symbolRefList.Add(symbolRef);
				}
			}

			return symbolRefList;
		}

		/// <summary>
		/// Returns the first saved ID that validates, or null when none does.
		/// </summary>
		public SymbolReference GetSymbolRefFromPrefs(string word, MpsMediaCacheManager cacheManager)
		{
			string symbolID;
			if (_wordSymOverrides.TryGetValue(word, out symbolID))
			{
				SymbolReference symbolRef = GetValidSymbolRef(symbolID, cacheManager);
				if (symbolRef != null)
				{
						return symbolRef;
				}
			}

			List<string> symbolIDList;
			if (!_wordSymMap.TryGetValue(word, out symbolIDList) || symbolIDList == null || symbolIDList.Count == 0)
			{
                return null;
			}

            foreach (string prefSymbolID in symbolIDList)
			{
				SymbolReference symbolRef = GetValidSymbolRef(prefSymbolID, cacheManager);
				if (symbolRef != null)
				{
					return symbolRef;
				}
			}
			return null;
		}

		public void ClearOverrides()
		{
			_wordSymOverrides.Clear();
		}

		/// <summary>
		/// Replaces any earlier override for the word.
		/// </summary>
		public void AddOverride(string word, string symbolID)
		{
			string oldSymbolID;
			if (_wordSymOverrides.TryGetValue(word, out oldSymbolID))
			{
				_wordSymOverrides.Remove(word);
			}

			_wordSymOverrides.Add(word, symbolID);
		}
	}
}
