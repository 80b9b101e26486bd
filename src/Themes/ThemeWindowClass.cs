/*
 * Provides an abstract base for window theme classes, fixing the class name to "Page".
 */
using System;
using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemeWindowClass : ThemeClass
	{
		protected ThemeWindowClass(Theme theme, Type objectType) : base(theme, objectType, "Page") { }
	}
}
