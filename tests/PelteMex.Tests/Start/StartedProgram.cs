using System;
using System.IO;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests
{
	/// <summary>
	/// The program as Program.Main starts it behind the licence check (Program.OpenMainWindow), on a
	/// user folder of its own (Mono takes the profile root from XDG_CONFIG_HOME). One program runs in a
	/// process at a time: it owns the data store, the performance log and the sound thread. So the tests
	/// that need it share this one, in the collection "Started program", which closes it when they are done.
	/// </summary>
	public static class StartedProgram
	{
		private static PelteMex.Atlas.Atlas _atlas;
		private static string _userFolder;

		public static string UserFolder
		{
			get
			{
				if (_userFolder == null)
				{
					_userFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "user-" + Guid.NewGuid().ToString("N"))).FullName;
					Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _userFolder);
					LWDataManager.ApplicationPathMngr = null;
				}
				return _userFolder;
			}
		}

		/// <summary>The main window, started on first use and again after a test closed it.</summary>
		public static PelteMex.Atlas.Atlas Atlas
		{
			get
			{
				if (_atlas == null)
					_atlas = Open(new string[0]);
				return _atlas;
			}
		}

		public static AppMngr AppMngr { get { return Atlas.AppMngr; } }

		/// <summary>Starts a main window with args as its command line, once the shared one is closed.</summary>
		public static PelteMex.Atlas.Atlas Open(string[] args)
		{
			Shutdown();
			Assert.NotNull(UserFolder);
			string[] commandLine = new string[args.Length + 1];
			commandLine[0] = "PelteMex.exe";
			args.CopyTo(commandLine, 1);
			PelteMex.Atlas.Atlas atlas;
			using (SingletonAppHelper singleton = new SingletonAppHelper("BMS_TEST"))
				atlas = PelteMex.Atlas.Program.OpenMainWindow(singleton, commandLine);
			atlas.Show();
			Application.DoEvents();
			return atlas;
		}

		/// <summary>Closes the main window as a user does, which shuts the app core and the data store down.</summary>
		public static void Close(PelteMex.Atlas.Atlas atlas)
		{
			atlas.Close();
			atlas.Dispose();
		}

		public static void Shutdown()
		{
			if (_atlas != null)
				Close(_atlas);
			_atlas = null;
		}
	}

	[CollectionDefinition("Started program")]
	public class StartedProgramCollection : ICollectionFixture<StartedProgramCollection>, IDisposable
	{
		public void Dispose()
		{
			StartedProgram.Shutdown();
		}
	}
}
