using System;
using System.IO;
using System.Configuration;
using System.Threading;
using PelteMex.Stubs.BmoOnline;

namespace PelteMex.Tests.Services
{
	/// <summary>
	/// Starts the loopback stand-in of the online services where the settings point, on a new data
	/// folder, before the started program of a test class first looks for them. The program's local
	/// online folder (BmoRootOnlineDirectory, under %HOME%) goes into that folder too.
	/// </summary>
	public sealed class OnlineServicesFixture : IDisposable
	{
		private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "bmo-online-" + Guid.NewGuid().ToString("N"));

		public BmoOnlineServer Server { get; private set; }

		public OnlineServicesFixture()
		{
			Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(dataDirectory, "home")).FullName);
			Start();
		}

		/// <summary>
		/// Starts the services again, on the files they kept, after Server.Stop. While another test
		/// run on this machine holds the address, it waits for it.
		/// </summary>
		public void Start()
		{
			var master = new Uri(ConfigurationManager.AppSettings["BmoMasterServiceHealthUrl"]);
			for (int attempt = 0; ; attempt++)
			{
				Server = new BmoOnlineServer(master.GetLeftPart(UriPartial.Authority), Path.Combine(dataDirectory, "server"));
				try
				{
					Server.Start();
					return;
				}
				catch (Exception) when (attempt < 300)
				{
					Thread.Sleep(1000);
				}
			}
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}
}
