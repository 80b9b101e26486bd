/*
 * Turns on the inherited style-set flag for the Atlas button theme class.
 */
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasButtonClass : ThemeButtonClass
	{
		public AtlasButtonClass(Theme theme) : base(theme, null)
		{
			_supportsStyleSet = true;
		}
	}
}
