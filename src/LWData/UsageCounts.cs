namespace PelteMex.LWData
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Resources;
	using System.Text;
	using System.Xml.XPath;

	/// <summary>
	/// Holds per-page usage counts keyed by "pageId::objectId"; Flush writes one
	/// "key&lt;TAB&gt;count" line per entry and Load reads the same layout back.
	/// </summary>
	public class UsageCounts
	{
		private Dictionary<string, int> _usage;
		private string _filename;

		public string Filename
		{
			get
			{
				return _filename;
			}
		}

		public UsageCounts()
		{
			_usage = new Dictionary<string, int>();
			_filename = null;
		}

		public void Open(string fname)
		{
			_filename = fname;
			if (File.Exists(fname))
			{
				Load(fname);
			}
		}

		/// <summary>
		/// Lines that are malformed, have an empty key, repeat a key or hold a count of zero or
		/// below are dropped, and only the first copy of a key is kept.
		/// </summary>
		private void Load(string fname)
		{
			StreamReader reader = null;

			try
			{
				reader = new StreamReader(fname, true);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] sa = line.Split('\t');
					// each line is "(ObjectId)\t(usageCount)" eg. "usageForObject792\t7"
					if (sa.Length == 2 && sa[0].Length > 0 && _usage.ContainsKey(sa[0]) == false)
					{
						int useCount = this.ParseCount(sa[1]);
						if(useCount > 0)
						{
							_usage.Add(sa[0], useCount);
						}
					}
				}
			}
			catch (System.IO.IOException)
			{
				// Something is horribly wrong with the file so lets toss it all out and hope it is fixed next time.
				_usage.Clear();
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		private int ParseCount(string p)
		{
			try
			{
				return Int32.Parse(p);
			}
			catch (System.FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			// -1 tells the caller the count could not be parsed; Load skips any count that is not
			// positive, so zero counts are dropped as well.
			return -1;
		}

		public void Close()
		{
			this.Flush();
			// After Close, Clear, Increment and GetCount will throw until a new object is made.
			_usage = null;
		}

		public void Flush()
		{
			// With no file from Open the counts live only in memory and are never saved.
			if(_filename == null)
				return;
			StreamWriter writer = null;

			try
			{
				// The file is rewritten from scratch each time; ASCII turns any character outside
				// that range into '?', so such keys will not match once read back.
				writer = new StreamWriter(_filename, false, Encoding.ASCII);
				if (writer == null)
					return;
				foreach (KeyValuePair<string, int> kvp in _usage)
				{
					string key = kvp.Key;

					if (key != null)
						writer.WriteLine(key + "\t" + kvp.Value.ToString());
				}
			}
			catch (System.IO.IOException)
			{
				// There was a problem writing the file, so it will remain stale... Nothing else to do.
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}				

		}

		public void Clear()
		{
			_usage.Clear();
		}

		public void Increment(int pageId, string objectId)
		{
			string sId = MakeId(pageId, objectId);
			int count;
			if (_usage.TryGetValue(sId, out count))
			{
				count++;
				_usage.Remove(sId);
			}
			else
			{
				count = 1;
			}
			// add it back in
			_usage.Add(sId, count);
		}

		public int GetCount(int pageId, string objectId)
		{
			string id = MakeId(pageId, objectId);
			int count;
			if (!_usage.TryGetValue(id, out count))
			{
				return 0;
			}
			return count;
		}

		// make a unique ID string from the objectId and pageId...
		// make the first part easy to parse...
		private string MakeId(int pageId, string objectId)
		{
			// The page number comes before "::", so an objectId that holds "::" cannot be confused
			// with a different page.
			return pageId.ToString() + "::" + objectId;
		}
	}
}
