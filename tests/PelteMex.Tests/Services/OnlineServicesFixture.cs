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
		public BmoOnlineServer Server { get; }

		public OnlineServicesFixture()
		{
			var master = new Uri(ConfigurationManager.AppSettings["BmoMasterServiceHealthUrl"]);
			Server = new BmoOnlineServer(master.GetLeftPart(UriPartial.Authority), Path.Combine(Path.GetTempPath(), "bmo-online-" + Guid.NewGuid().ToString("N")));
			Server.Start();
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}

	[CollectionDefinition("Online services")]
	public class OnlineServicesCollection : ICollectionFixture<OnlineServicesFixture>
	{
	}
}
