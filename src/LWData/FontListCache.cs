/*
 * Holds the installed font family names and a fixed list of font sizes. The constructor starts a
 * background job that gathers the names into a new list and then swaps that list in whole. Until
 * the job finishes, FontNames returns the empty list the constructor created.
 */
namespace PelteMex.LWData
{
	public class FontListCache
	{
		/// <summary>
		/// Volatile because the background thread replaces the list that other threads read.
		/// </summary>
		private volatile System.Collections.Generic.List<string>	_fontNames;
		private float[]										_fontSizes = new float[] {8f, 9f, 10f, 11f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 60f, 72f, 84f, 96f};

		private delegate void					PopulateFontListHandler();


		public FontListCache()
		{
			_fontNames = new System.Collections.Generic.List<string>();
			LoadFonts();
		}


		public System.Collections.Generic.List<string> FontNames { get { return _fontNames; } }
		/// <summary>
		/// Each call returns a new copy, so callers can change it without changing the stored
		/// sizes.
		/// </summary>
		public System.Collections.Generic.List<float> FontSizes { get { return new System.Collections.Generic.List<float>(_fontSizes); } }


		private void LoadFonts()
		{
			_fontNames.Clear();
			System.AsyncCallback callback = null;
			PopulateFontListHandler populateFontList = new PopulateFontListHandler(PopulateFontList);
			// Starts PopulateFontList on another thread and returns at once, with no callback.
			populateFontList.BeginInvoke(callback, null);
		}

		private void PopulateFontList()
		{
			System.Collections.Generic.List<string> fontNames = new System.Collections.Generic.List<string>();
			foreach (string fontName in PelteMex.Core.SystemFontManager.FamilyNames)
			{
				fontNames.Add(fontName);
			}
			_fontNames = fontNames;
		}
	}
}
