/*
 * Abstract theme class that passes "TabControl" as its name to ThemeClass and adds nothing else.
 */
using System;

namespace PelteMex.Themes
{
	public abstract class ThemeTabControlClass : ThemeClass
	{
		protected ThemeTabControlClass(Theme theme, Type objectType) : base(theme, objectType, "TabControl")
		{
		}
	}
}
