using System;

namespace PelteMex.AseAction
{
	/// <summary>
	/// A text named by its resource key.
	/// </summary>
	class LangString
	{
		public LangString(string key)
		{
			Key = key;
		}

		public string Key { get; private set; }

		public override string ToString()
		{
			return Key;
		}
	}
}
