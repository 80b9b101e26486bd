using System;
using System.IO;

namespace PelteMex.Tests
{
	/// <summary>
	/// The media players that the program leaves to the collector print from their finalizers
	/// (CMFPlayerCLI.stop). When the runner unloads the test domain, the console's stream may be finalized
	/// first, and a write to it then kills the process before the runner's summary: so once the domain
	/// starts to unload, the console writes nowhere.
	/// </summary>
	internal static class QuietFinalizers
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			AppDomain.CurrentDomain.DomainUnload += (sender, e) => Console.SetOut(TextWriter.Null);
		}
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>The compiler's attribute for a module initializer, which net48's library lacks.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
