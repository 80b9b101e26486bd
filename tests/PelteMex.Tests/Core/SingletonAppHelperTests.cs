/*
 * Checks that a uniquely named SingletonAppHelper finds no other instance, and how
 * HandleCommandLine turns arguments into a verb and the arguments that follow it.
 */
using System;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class SingletonAppHelperTests
	{
		[Fact]
		public void TheFirstCopyRunsAsTheOnlyOne()
		{
			// A new GUID in the name keeps other runs and processes from sharing it.
			using (SingletonAppHelper first = new SingletonAppHelper("PelteMexTest" + Guid.NewGuid().ToString("N")))
				Assert.False(first.CheckForOtherInstances());
		}

		[Theory]
		[InlineData(new[] { "app" }, AppVerb.Open, null)]
		[InlineData(new[] { "app", "bmo://activity/7" }, AppVerb.Online, "bmo://activity/7")]
		[InlineData(new[] { "app", "c:\\a.mps" }, AppVerb.Open, "c:\\a.mps")]
		[InlineData(new[] { "app", "Player", "a.mps" }, AppVerb.Play, "a.mps")]
		[InlineData(new[] { "app", "open", "a.mps" }, AppVerb.Open, "a.mps")]
		[InlineData(new[] { "app", "fly", "a.mps" }, AppVerb.Error, null)]
		public void TheCommandLineNamesTheVerbAndItsArguments(string[] args, AppVerb expected, string firstArg)
		{
			AppVerb verb = AppVerb.Error;
			string[] rest = null;
			SingletonAppHelper.HandleCommandLine(args, (v, a, startup) => { verb = v; rest = a; }, true);
			Assert.Equal(expected, verb);
			// rest[0] is the first argument after the verb; the test expects null when no argument
			// is passed on.
			Assert.Equal(firstArg, rest == null ? null : rest[0]);
		}
	}
}
