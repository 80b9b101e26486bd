using System;
using System.Threading;
using System.Web;
using PelteMex.AppManager;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>Job 1: sign in through the sign-in window and out, and the token refresh the requests rest on.</summary>
	[Collection("Started program")]
	public class SignInTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public SignInTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		[Fact]
		public void SignInKeepsTheAccountsTokensAndSiteAndSignOutForgetsThem()
		{
			var account = online.Server.Store.Records;

			AppMngr app = OnlineProgram.SignIn();

			Assert.True(app.IsUserLoggedInToSSO());
			Assert.Equal(account.BmoUserId, app.GetBmoUserID());
			Assert.Equal(account.FirstName, app.GetFirstName());
			Assert.Equal(online.Server.BaseUrl + "site/1/", app.GetServiceEndpointUrl());
			Assert.Equal(ServicesStatus.Available, BmoServiceHealthCheck.Instance.ServicesAreAvailable());

			OnlineProgram.SignOut();

			Assert.False(ServiceSettings.IsUserLoggedIn);
			Assert.False(app.IsUserLoggedInToSSO());
			Assert.Null(app.GetBmoUserID());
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
				Assert.NotEqual(refreshToken, app.GetRefreshToken());
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void WhenTheRefreshIsRefusedTooTheRequestFailsAsUnauthorized()
		{
			AppMngr app = OnlineProgram.SignIn();
			try
			{
				app.SetAccessToken("expired");
				online.Server.Store.RevokeAllTokens();

				var refused = Assert.Throws<HttpException>(() => OnlineProgram.Folders(ServicesStatus.Available));

				Assert.Equal(401, refused.GetHttpCode());
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}
	}
}
