using System;

namespace PelteMex.Themes
{
	/// <summary>
	/// Theme class registered under the name "Button".
	/// </summary>
	public abstract class ThemeButtonClass : ThemeClass
	{
		protected ThemeButtonClass(Theme theme, Type objectType) : base(theme, objectType, "Button")
		{
		}
	}
}
