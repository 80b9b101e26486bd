/*
 * Covers signing in and out as the account manager and the status bar report it, and the recovery
 * when the server refuses the access token. The refresh tests spoil the stored access token and
 * then make a Folders request, which must still return the root folder. Afterwards, the stored
 * tokens and the store's validity check show whether a token refresh or a fresh sign-in took
 * place.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Web;
using PelteMex.AppManager;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>Sign in through the sign-in window and out, as the status bar tells, and the token refresh and sign-in again that the requests rest on.</summary>
	[Collection("Started program")]
	public class SignInTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public SignInTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		/// <summary>What the main window's status bar says.</summary>
		private static string StatusText()
		{
			// Reads the first item of the window's one status strip; Single throws if there is no
			// strip or more than one.
			return StartedProgram.Atlas.Controls.OfType<StatusStrip>().Single().Items[0].Text;
		}

		[Fact]
		public void SignInKeepsTheAccountsTokensAndSiteAndSignOutForgetsThem()
		{
			var account = online.Server.Store.Records;

			Assert.Equal("Not signed in", StatusText());
			AppMngr app = OnlineProgram.SignIn();

			Assert.True(app.IsUserLoggedInToSSO());
			Assert.Equal("Signed in as " + account.FirstName, StatusText());
			Assert.Equal(account.BmoUserId, app.GetBmoUserID());
			Assert.Equal(account.FirstName, app.GetFirstName());
			// After sign-in, requests go to a site path under the fixture server's base URL.
			Assert.Equal(online.Server.BaseUrl + "site/1/", app.GetServiceEndpointUrl());
			Assert.Equal(ServicesStatus.Available, BmoServiceHealthCheck.Instance.ServicesAreAvailable());

			OnlineProgram.SignOut();

			Assert.False(ServiceSettings.IsUserLoggedIn);
			Assert.False(app.IsUserLoggedInToSSO());
			Assert.Null(app.GetBmoUserID());
			Assert.Equal("Not signed in", StatusText());
		}

		[Fact]
		public void ARefusedAccessTokenIsRefreshedAndTheDashboardKeepsTheNewTokens()
		{
			AppMngr app = OnlineProgram.SignIn();
			try
			{
				string refreshToken = app.GetRefreshToken();
				app.SetAccessToken("expired");

				Assert.Contains(OnlineProgram.Folders(ServicesStatus.Available), f => f.Name == ServiceSettings.BmoRootFolderServiceValue);

				Assert.NotEqual("expired", app.GetAccessToken());
				// Both tokens changed, so the refresh replaced the refresh token as well as the
				// access token.
				Assert.NotEqual(refreshToken, app.GetRefreshToken());
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void WhenTheRefreshIsRefusedTooTheUserSignsInAgainAndTheRequestGoesOn()
		{
			AppMngr app = OnlineProgram.SignIn();
			try
			{
				app.SetAccessToken("expired");
				// With every token revoked, the refresh fails too. The request below can succeed
				// only after a new sign-in, which also puts the first name back in the status bar.
				online.Server.Store.RevokeAllTokens();

				Assert.Contains(OnlineProgram.Folders(ServicesStatus.Available), f => f.Name == ServiceSettings.BmoRootFolderServiceValue);

				Assert.True(online.Server.Store.IsValidToken(app.GetAccessToken(), false));
				Assert.Equal("Signed in as " + online.Server.Store.Records.FirstName, StatusText());
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}
	}
}
