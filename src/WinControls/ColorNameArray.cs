using System;
using System.Collections.Generic;
using System.Drawing;

namespace PelteMex.WinControls
{
	/// <summary>
	/// The names of the named colours, the system colours left out; each gives its colour back
	/// through Color.FromName.
	/// </summary>
	public static class ColorNameArray
	{
		public static readonly string[] Names = GetNames();

		private static string[] GetNames()
		{
			List<string> names = new List<string>();
			foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
			{
				if (!Color.FromKnownColor(known).IsSystemColor)
					names.Add(known.ToString());
			}
			return names.ToArray();
		}
	}
}
