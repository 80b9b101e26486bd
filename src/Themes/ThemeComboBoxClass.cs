/*
 * Abstract theme class that registers under the "ComboBox" name and adds nothing else.
 */
using System;

namespace PelteMex.Themes
{
	public abstract class ThemeComboBoxClass : ThemeClass
	{
		public ThemeComboBoxClass(Theme theme, Type objectType) : base(theme, objectType, "ComboBox")
		{
		}
	}
}
