/*
 * Declares an abstract theme class that passes its theme and object type to the base under the
 * fixed name "Edit".
 */
using System;

using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemeEditClass : ThemeClass
	{
		protected ThemeEditClass(Theme theme, Type objectType)
			: base(theme, objectType, "Edit")
		{
		}
	}
}
