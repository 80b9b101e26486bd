using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class OnScreenKeyboardTests
	{
		[Fact]
		public void FindsNoKeyboardWhereWindowsHasNone()
		{
			// This machine has no Windows folder, so there is no osk.exe to start.
			Assert.False(OnScreenKeyboard.HasKeyboard());
			OnScreenKeyboard.Start();
		}
	}
}
