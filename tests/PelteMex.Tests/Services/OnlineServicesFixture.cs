using System;
using System.IO;
using System.Configuration;
using PelteMex.Stubs.BmoOnline;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>
	/// Starts the loopback stand-in of the online services where the settings point, on a new data
	/// folder, for the tests of the "Online services" collection, which run one at a time.
	/// </summary>
	public sealed class OnlineServicesFixture : IDisposable
	{
		private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "bmo-online-" + Guid.NewGuid().ToString("N"));

		public BmoOnlineServer Server { get; private set; }

		public OnlineServicesFixture()
		{
			Start();
		}

		/// <summary>Starts the services again, on the files they kept, after Server.Stop.</summary>
		public void Start()
		{
			var master = new Uri(ConfigurationManager.AppSettings["BmoMasterServiceHealthUrl"]);
			Server = new BmoOnlineServer(master.GetLeftPart(UriPartial.Authority), dataDirectory);
			Server.Start();
		}

		public void Dispose()
		{
			Server.Stop();
			Directory.Delete(dataDirectory, true);
		}
	}

	[CollectionDefinition("Online services")]
	public class OnlineServicesCollection : ICollectionFixture<OnlineServicesFixture>
	{
	}
}
