using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace PelteMex.AseAction
{
	/// <summary>
	/// Images the program carries, by name, loaded once: NAME.png among the embedded resources.
	/// </summary>
	static class ResourceCache
	{
		private static readonly Dictionary<string, Bitmap> _icons = new Dictionary<string, Bitmap>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The 16x16 icon of that name; null when the program carries none.
		/// </summary>
		public static Bitmap Get16x16Icon(string name)
		{
			lock (_icons)
			{
				Bitmap icon;
				if (_icons.TryGetValue(name, out icon))
					return icon;
				foreach (string resource in typeof(ResourceCache).Assembly.GetManifestResourceNames())
				{
					if (resource.EndsWith("." + name + ".png", StringComparison.OrdinalIgnoreCase))
					{
						using (Stream stream = typeof(ResourceCache).Assembly.GetManifestResourceStream(resource))
							icon = new Bitmap(new Bitmap(stream), 16, 16);
						break;
					}
				}
				_icons[name] = icon;
				return icon;
			}
		}
	}
}
