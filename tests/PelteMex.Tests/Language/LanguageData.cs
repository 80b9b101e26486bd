using System;
using System.IO;
using PelteMex.AppManager;
using PelteMex.Interfaces;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Language
{
	/// <summary>
	/// The data store opened once for all language tests, as AppMngr.InitApp opens it: the shared data the
	/// build installs, and user profiles in a fresh folder (Mono takes the profile root from XDG_CONFIG_HOME).
	/// </summary>
	static class LanguageData
	{
		static string _folder;
		public static string RecoveryMessage;

		public static string Folder
		{
			get
			{
				// A main window started by another test may have closed the store or moved it.
				if (_folder != null && LWDataManager.LanguageManager != null && LWDataManager.WinUserPath.StartsWith(_folder))
					return _folder;
				if (_folder == null)
					_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
				LWDataManager.ApplicationPathMngr = null;
				Open();
				return _folder;
			}
		}

		static void Open()
		{
			var appManager = new AppMngr(null, ProductType.Atlas);
			Assert.True(LWDataManager.Open(appManager, appManager.BasePath, out RecoveryMessage, null));
		}

		public static void Reopen()
		{
			LWDataManager.CloseDataFiles();
			Open();
		}
	}
}
