/*
 * Checks that AlphanumericComparer compares runs of digits by their numeric value, so "Item 2" <
 * "Item 21" < "Item 1231", while the text around the digits is compared as text.
 */
using System;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class AlphanumericComparerTests
	{
		[Fact]
		public void SortsNumberRunsByValue()
		{
			string[] names = { "xyz 100", "Item 1231", "Item 21", "Item 2" };
			Array.Sort(names, new AlphanumericComparer());
			Assert.Equal(new[] { "Item 2", "Item 21", "Item 1231", "xyz 100" }, names);
		}

		[Fact]
		public void SortsNumberRunsTooLongForAnInt()
		{
			// 2345678901 and 12345678901 are both larger than int.MaxValue (2147483647), so the
			// runs must be compared without being parsed into an int.
			string[] names = { "Serial 12345678901", "Serial 9", "Serial 2345678901" };
			Array.Sort(names, new AlphanumericComparer());
			Assert.Equal(new[] { "Serial 9", "Serial 2345678901", "Serial 12345678901" }, names);
		}
	}
}
