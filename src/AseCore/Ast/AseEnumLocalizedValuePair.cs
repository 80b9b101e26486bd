using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// One value of an enum: the text a variable holds and the text shown for it.
	/// </summary>
	public class AseEnumLocalizedValuePair
	{
		public AseEnumLocalizedValuePair(string valueText, string localizedText)
		{
			ValueText = valueText;
			LocalizedText = localizedText;
		}

		public string ValueText { get; set; }
		public string LocalizedText { get; set; }
	}
}
