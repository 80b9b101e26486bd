using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using PelteMex.Services;
using PelteMex.Services.SymbolUpdateService;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>Job 7: symbol-library and software updates from the update service.</summary>
	[Collection("Started program")]
	public class SymbolUpdateTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public SymbolUpdateTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		private class Reports : IProgress<SymbolUpdateProgressReport>
		{
			public readonly List<SymbolUpdateProgressReport> All = new List<SymbolUpdateProgressReport>();
			public void Report(SymbolUpdateProgressReport value) { All.Add(value); }
		}

		[Fact]
		public void ANewerSymbolUpdateIsDownloadedThenUnpackedIntoTheLibrary()
		{
			string updates = online.Server.Store.UpdatesDirectory;
			string packed = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			File.WriteAllText(Path.Combine(packed, "Sun.sym"), "new sun");
			ZipFile.CreateFromDirectory(packed, Path.Combine(updates, "symbols-2.1.zip"));
			File.WriteAllText(Path.Combine(updates, "MSST-3.json"),
				"{\"productID\":7,\"productName\":\"Master Symbols\",\"majorVersion\":2,\"minorVersion\":1,\"majorRevision\":0,\"minorRevision\":0,\"file\":\"symbols-2.1.zip\"}");
			string library = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			File.WriteAllText(Path.Combine(library, "Sun.sym"), "old sun");
			var reports = new Reports();
			var manager = new SymbolUpdateManager(library, OnlineProgram.App) { Progress = reports };

			Assert.True(manager.CheckForSymbolUpdates());
			OnlineProgram.Await(manager.CheckForAndDownloadSymbolUpdates());
			Assert.Contains("\"HasUpdateToApply\":true", File.ReadAllText(Path.Combine(library, "SymbolVersionInfo.json")));
			manager.ApplyDownloadedSymbolUpdate();

			Assert.True(reports.All[reports.All.Count - 1].JobFinished && reports.All[reports.All.Count - 1].Success);
			Assert.Equal("new sun", File.ReadAllText(Path.Combine(library, "Sun.sym")));
			string info = File.ReadAllText(Path.Combine(library, "SymbolVersionInfo.json"));
			Assert.Contains("\"MajorVersion\":2", info);
			Assert.Contains("\"MinorVersion\":1", info);
			Assert.Contains("\"HasUpdateToApply\":false", info);
			Assert.False(new SymbolUpdateManager(library, OnlineProgram.App).CheckForSymbolUpdates());
		}

		[Fact]
		public void TheLatestSoftwareVersionComesInTheAskedLanguage()
		{
			File.WriteAllText(Path.Combine(online.Server.Store.UpdatesDirectory, "BMST.json"),
				"{\"productID\":1,\"productName\":\"Studio\",\"majorVersion\":9,\"minorVersion\":2,\"majorRevision\":0,\"minorRevision\":5,\"file\":\"studio-9.2.zip\"}");

			var latest = new RequestSoftwareUpdatedVersion(OnlineProgram.App).RequestLatestSoftwareVersion("EN-US");

			Assert.Equal(9, latest.MajorVersion);
			Assert.Equal(2, latest.MinorVersion);
			Assert.Equal(5, latest.MinorRevision);
			Assert.Equal("en-us", latest.CultureCode);
			Assert.Equal(online.Server.BaseUrl + "updates/files/studio-9.2.zip", latest.LatestProductDownloadURL);
		}
	}
}
