using System;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Text functions every script can use. Positions count from 1.
	/// </summary>
	[ActionAttr(null, null, null, ActionCategory.String)]
	public static class AseStringActions
	{
		[ActionAttr(null, "StringLength_DescriptionKey")]
		public static double StringLength([ActionParam("StringLength_text_desc")] string text) { return (text ?? "").Length; }

		/// <summary>
		/// Up to length characters from position start (from 1); outside the text gives less or
		/// nothing.
		/// </summary>
		[ActionAttr(null, "Mid_DescriptionKey")]
		public static string Mid([ActionParam("Mid_text_desc")] string text, [ActionParam("Mid_start_desc")] double start, [ActionParam("Mid_length_desc")] double length)
		{
			text = text ?? "";
			int from = Math.Max(0, (int)start - 1);
			if (from >= text.Length || length <= 0)
				return "";
			return text.Substring(from, Math.Min((int)length, text.Length - from));
		}

		/// <summary>
		/// A value as text: numbers without trailing zeros.
		/// </summary>
		[ActionAttr(null, "ToString_DescriptionKey")]
		public static string ToString([ActionParam("ToString_value_desc")] object value) { return AstOperator.ToText(value); }

		/// <summary>
		/// A value as a number; 0 when it is not one.
		/// </summary>
		[ActionAttr(null, "ToNumber_DescriptionKey")]
		public static double ToNumber([ActionParam("ToNumber_value_desc")] object value)
		{
			return AstOperator.ToNumber(value) ?? 0;
		}
	}
}
