using System;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Number functions every script can use.
	/// </summary>
	[ActionAttr(null, null, null, ActionCategory.Math)]
	public static class AseMathActions
	{
		[ActionAttr(null, "Abs_DescriptionKey")]
		public static double Abs([ActionParam("Abs_value_desc")] double value) { return Math.Abs(value); }

		/// <summary>
		/// Halves round away from zero: 2.5 gives 3.
		/// </summary>
		[ActionAttr(null, "Round_DescriptionKey")]
		public static double Round([ActionParam("Round_value_desc")] double value) { return Math.Round(value, MidpointRounding.AwayFromZero); }

		[ActionAttr(null, "Floor_DescriptionKey")]
		public static double Floor([ActionParam("Floor_value_desc")] double value) { return Math.Floor(value); }

		[ActionAttr(null, "Ceiling_DescriptionKey")]
		public static double Ceiling([ActionParam("Ceiling_value_desc")] double value) { return Math.Ceiling(value); }

		[ActionAttr(null, "Min_DescriptionKey")]
		public static double Min([ActionParam("Min_a_desc")] double a, [ActionParam("Min_b_desc")] double b) { return Math.Min(a, b); }

		[ActionAttr(null, "Max_DescriptionKey")]
		public static double Max([ActionParam("Max_a_desc")] double a, [ActionParam("Max_b_desc")] double b) { return Math.Max(a, b); }

		[ActionAttr(null, "Sqrt_DescriptionKey")]
		public static double Sqrt([ActionParam("Sqrt_value_desc")] double value) { return Math.Sqrt(value); }

		/// <summary>
		/// A whole number from minimum to maximum, both included.
		/// </summary>
		[ActionAttr(null, "RandomNumber_DescriptionKey")]
		public static double RandomNumber(AseContext context, [ActionParam("RandomNumber_minimum_desc")] double minimum, [ActionParam("RandomNumber_maximum_desc")] double maximum)
		{
			int min = (int)Math.Ceiling(Math.Min(minimum, maximum));
			int max = (int)Math.Floor(Math.Max(minimum, maximum));
			return max < min ? min : context.Random.Next(min, max + 1);
		}
	}
}
