/*
 * Declares the checkbox and radio drawing parts as an enum, and the constructor asks CreatePart
 * for each one in enum order, so each _partList index matches its Part value.
 */
using System;

namespace PelteMex.Themes
{
	public abstract class ThemeStateControlClass : ThemeClass
	{
		/// <summary>
		/// The base returns null. It is called from the base constructor, so an override runs
		/// before the derived constructor body has run.
		/// </summary>
		protected virtual ThemePart CreatePart(ThemeStateControlClass.Part part)
		{
			return null;
		}
		public ThemeStateControlClass(Theme theme, Type objectType) : base(theme, objectType, "Checkbox")
		{
			this.AddPart(ThemeStateControlClass.Part.Background);
			this.AddPart(ThemeStateControlClass.Part.CheckFrame);
			this.AddPart(ThemeStateControlClass.Part.CheckCheck);
			this.AddPart(ThemeStateControlClass.Part.RadioFrame);
			this.AddPart(ThemeStateControlClass.Part.RadioRadio);
		}

		private void AddPart(ThemeStateControlClass.Part part)
		{
			ThemePart item = this.CreatePart(part);
			this._partList.Add(item);
		}

		public enum Part
		{
			Background,
			CheckFrame,
			CheckCheck,
			RadioFrame,
			RadioRadio
		}
	}
}
