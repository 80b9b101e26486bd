using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace PelteMex.Core
{
	/// <summary>
	/// The fonts installed on this computer, by the names shown to the user and the names stored
	/// in data, and fonts made from them.
	/// </summary>
	public static class SystemFontManager
	{
		private static List<SystemFont> _fonts;

		private static List<SystemFont> Fonts
		{
			get
			{
				if (_fonts == null)
				{
					List<SystemFont> fonts = new List<SystemFont>();
					using (InstalledFontCollection installed = new InstalledFontCollection())
					{
						foreach (FontFamily family in installed.Families)
							fonts.Add(new SystemFont(family));
					}
					_fonts = fonts;
				}
				return _fonts;
			}
		}

		/// <summary>
		/// The friendly names of the installed font families, in the system's order.
		/// </summary>
		public static IEnumerable<string> FamilyNames
		{
			get
			{
				foreach (SystemFont font in Fonts)
					yield return font.FriendlyName;
			}
		}

		/// <summary>
		/// The friendly name of the font stored under the given name; the name itself when no
		/// installed font has it.
		/// </summary>
		public static string GetFriendlyName(string dataName)
		{
			SystemFont font = Find(dataName);
			return font == null ? dataName : font.FriendlyName;
		}

		public static Font GetFont(string family, float size)
		{
			return GetFont(family, size, FontStyle.Regular, GraphicsUnit.Point);
		}

		public static Font GetFont(string family, float size, FontStyle style)
		{
			return GetFont(family, size, style, GraphicsUnit.Point);
		}

		/// <summary>
		/// A new font of the family given by its friendly or stored name. A family that is not
		/// installed is left to the system to replace.
		/// </summary>
		public static Font GetFont(string family, float size, FontStyle style, GraphicsUnit unit)
		{
			SystemFont font = Find(family);
			if (font != null)
				return new Font(font.FontFamily, size, style, unit);
			return new Font(family, size, style, unit);
		}

		/// <summary>
		/// Loads a font file held in memory, such as one from the resources, into a collection of
		/// its own. The copy it loads from stays allocated while the program runs, as the
		/// collection reads it.
		/// </summary>
		public static PrivateFontCollection LoadFontIntoCollection(byte[] fontData)
		{
			PrivateFontCollection collection = new PrivateFontCollection();
			IntPtr data = Marshal.AllocCoTaskMem(fontData.Length);
			Marshal.Copy(fontData, 0, data, fontData.Length);
			collection.AddMemoryFont(data, fontData.Length);
			return collection;
		}

		private static SystemFont Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			foreach (SystemFont font in Fonts)
			{
				if (string.Equals(font.DataName, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(font.FriendlyName, name, StringComparison.OrdinalIgnoreCase))
					return font;
			}
			return null;
		}
	}
}
