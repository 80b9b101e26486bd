using System;
using System.Configuration;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.WebView.WinForms;
using Xunit;

namespace PelteMex.Tests.Services
{
	[Collection("Online services")]
	public class SignInWindowTests
	{
		private static readonly string Authority = ConfigurationManager.AppSettings["IdentityModelUrl"];
		private static readonly string RedirectUrl = ConfigurationManager.AppSettings["IdentityModelSettings.RedirectUrl"];

		public SignInWindowTests(OnlineServicesFixture online)
		{
		}

		[Fact]
		public void SignInWindowEndsAtTheRedirectWithTheAuthorizationResponse()
		{
			string start = Authority + "/connect/authorize?response_type=code&state=s1&client_id=" + ConfigurationManager.AppSettings["IdentityModelClientId"]
				+ "&redirect_uri=" + Uri.EscapeDataString(RedirectUrl);

			var result = UiThread.Run(() => new WinFormsEmbeddedBrowser().InvokeAsync(new BrowserOptions(start, RedirectUrl)
			{
				ResponseMode = OidcClientOptions.AuthorizeResponseMode.Redirect
			}));

			Assert.Equal(BrowserResultType.Success, result.ResultType);
			Assert.StartsWith(RedirectUrl + "?code=", result.Response);
			Assert.Contains("&state=s1", result.Response);
		}

		[Fact]
		public void SignInWindowReportsAnHttpErrorPage()
		{
			var result = UiThread.Run(() =>
			{
				// The window stays open on an error page until it is closed, as the user would.
				var close = new System.Windows.Forms.Timer { Interval = 1000 };
				close.Tick += (s, e) => { close.Stop(); WinFormsEmbeddedBrowser.CloseForm(); };
				close.Start();
				return new WinFormsEmbeddedBrowser().InvokeAsync(new BrowserOptions(Authority + "/connect/authorize?response_type=token", RedirectUrl));
			});

			Assert.Equal(BrowserResultType.HttpError, result.ResultType);
			Assert.Equal("400", result.Error);
		}
	}
}
