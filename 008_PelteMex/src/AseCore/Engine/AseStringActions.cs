using System;
using System.Globalization;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Text functions every script can use. Positions count from 1; a position 0 means "not
	/// found".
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
		/// The position (from 1) of find in text, without regard to case; 0 when absent.
		/// </summary>
		[ActionAttr(null, "IndexOf_DescriptionKey")]
		public static double IndexOf([ActionParam("IndexOf_text_desc")] string text, [ActionParam("IndexOf_find_desc")] string find)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
				return 0;
			return text.IndexOf(find, StringComparison.CurrentCultureIgnoreCase) + 1;
		}

		[ActionAttr(null, "Replace_DescriptionKey")]
		public static string Replace([ActionParam("Replace_text_desc")] string text, [ActionParam("Replace_find_desc")] string find, [ActionParam("Replace_with_desc")] string with)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
				return text ?? "";
			return text.Replace(find, with ?? "");
		}

		[ActionAttr(null, "ToUpper_DescriptionKey")]
		public static string ToUpper([ActionParam("ToUpper_text_desc")] string text) { return (text ?? "").ToUpper(CultureInfo.CurrentCulture); }

		[ActionAttr(null, "ToLower_DescriptionKey")]
		public static string ToLower([ActionParam("ToLower_text_desc")] string text) { return (text ?? "").ToLower(CultureInfo.CurrentCulture); }

		[ActionAttr(null, "Trim_DescriptionKey")]
		public static string Trim([ActionParam("Trim_text_desc")] string text) { return (text ?? "").Trim(); }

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
