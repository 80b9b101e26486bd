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
				if (_folder != null) return _folder;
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
