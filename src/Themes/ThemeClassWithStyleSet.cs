/*
 * Adds nothing to ThemeClass; its constructor only forwards.
 */
using System;

namespace PelteMex.Themes
{
	public class ThemeClassWithStyleSet : ThemeClass
	{
		public ThemeClassWithStyleSet(Theme theme, Type objectType, string name) : base(theme, objectType, name) {}
	}
}
