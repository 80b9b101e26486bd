using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Services
{
	[Collection("Online services")]
	public class AzureDownloadFileTests
	{
		private readonly OnlineServicesFixture online;

		public AzureDownloadFileTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		/// <summary>Has the service convert an activity for download and returns its SAS link.</summary>
		private async Task<string> ConvertForDownload(long activityId)
		{
			using (var client = new HttpClient())
			{
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", online.Server.Store.IssueToken(false, TimeSpan.FromMinutes(5)));
				string url = online.Server.BaseUrl + "site/1/activities/" + activityId + "/conversion";
				await client.PostAsync(url, null);
				var status = await client.GetStreamAsync(url);
				return ((ActivityDownloadResponse)new DataContractJsonSerializer(typeof(ActivityDownloadResponse)).ReadObject(status)).SasUri;
			}
		}

		private static async Task<AsyncCompletedEventArgs> Download(string sasUrl, string target)
		{
			var completed = new TaskCompletionSource<AsyncCompletedEventArgs>();
			var download = new AzureDownloadFile(sasUrl);
			long lastReported = 0;
			download.TransferProgressChanged += (s, e) => lastReported = e.BytesSent;
			download.TransferCompleted += (s, e) => completed.TrySetResult(e);
			await download.Download(1, target);
			var result = await completed.Task;
			// Progress comes from the transfer's own thread and may trail the completion: it never passes the file.
			if (result.Error == null) Assert.InRange(lastReported, 1, new FileInfo(target).Length);
			return result;
		}

		[Fact]
		public async Task DownloadsTheBlobBehindTheSasLink()
		{
			var content = new byte[300000];
			new Random(7).NextBytes(content);
			long id = online.Server.Store.AddActivity("Picnic", online.Server.Store.Root.Id, content, DateTime.Now);
			string target = Path.GetTempFileName();

			var result = await Download(await ConvertForDownload(id), target);

			Assert.Null(result.Error);
			Assert.False(result.Cancelled);
			Assert.Equal(content, File.ReadAllBytes(target));
		}

		[Fact]
		public async Task ARefusedSasLinkEndsTheTransferWithAnError()
		{
			long id = online.Server.Store.AddActivity("Kept", online.Server.Store.Root.Id, new byte[] { 1, 2, 3 }, DateTime.Now);
			string sasUrl = await ConvertForDownload(id);

			var result = await Download(sasUrl.Substring(0, sasUrl.IndexOf("&sig=")) + "&sig=forged", Path.GetTempFileName());

			Assert.NotNull(result.Error);
		}
	}
}
