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
		/// <summary>
		/// A whole number from 1 to maximum, both included (the old boards' svRandomN).
		/// </summary>
		[ActionAttr(null, "RandomNumber_DescriptionKey")]
		public static double RandomNumber(AseContext context, [ActionParam("RandomNumber_maximum_desc")] double maximum)
		{
			int max = (int)Math.Floor(maximum);
			return max < 1 ? 1 : context.Random.Next(1, max + 1);
		}
	}
}
