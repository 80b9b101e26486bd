using PelteMex.AppManager;
using PelteMex.Interfaces;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Language
{
	/// <summary>
	/// The data store as the started program's AppMngr.InitApp opens it: the shared data the build
	/// installs, and user profiles in the program's user folder.
	/// </summary>
	static class LanguageData
	{
		public static string RecoveryMessage;

		public static string Folder
		{
			get
			{
				Assert.NotNull(StartedProgram.Atlas);
				return StartedProgram.UserFolder;
			}
		}

		/// <summary>Closes the store and opens it again, as switching users does.</summary>
		public static void Reopen()
		{
			LWDataManager.CloseDataFiles();
			var appManager = new AppMngr(null, ProductType.Atlas);
			Assert.True(LWDataManager.Open(appManager, appManager.BasePath, out RecoveryMessage, null));
		}
	}
}
