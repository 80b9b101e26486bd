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

		/// <summary>
		/// Ids of the default button and the user button styles in the User group.
		/// </summary>
		public enum SpecialSubClass { Default, User1, User2, User3, User4, User5 }
	}
}
