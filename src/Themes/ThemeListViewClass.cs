/*
 * Declares an abstract theme class whose constructor hands theme, object type and a
 * caller-supplied name straight to the base.
 */
using System;
using System.Windows.Forms;

using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemeListViewClass : ThemeClass
	{
		private ThemeListViewClass(Theme theme, Type objectType, string name)
			: base(theme, objectType, name)
		{
		}
	}
}
