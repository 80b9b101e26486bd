/*
 * Drives the Dashboard's offline banner through a full outage of the fixture's server while signed
 * in. Each manual check is compared with the banner, then the server is stopped and started again.
 * The banner changes only after the check, so its visibility is polled with WaitFor instead of
 * asserted at once.
 */
using System.Windows.Forms;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>The health check the Dashboard starts, and its offline banner.</summary>
	[Collection("Started program")]
	public class HealthCheckTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public HealthCheckTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		[Fact]
		public void TheDashboardShowsTheServicesGoingOfflineAndComingBack()
		{
			OnlineProgram.SignIn();
			var check = BmoServiceHealthCheck.Instance;
			Control banner = StartedProgram.Atlas.Dashboard.Controls.Find("offlineStatusMessagePanel", true)[0];
			try
			{
				Assert.True(check.Running);
				Assert.Equal(ServicesStatus.Available, OnlineProgram.Await(check.ManualServiceCheck()));
				Assert.False(banner.Visible);

				online.Server.Stop();
				Assert.Equal(ServicesStatus.Unavailable, OnlineProgram.Await(check.ManualServiceCheck()));
				Assert.Equal(ServicesStatus.Unavailable, check.MasterServicesStatus());
				OnlineProgram.WaitFor(() => banner.Visible);
				Assert.StartsWith("No Internet connection.", StartedProgram.Atlas.Dashboard.Controls.Find("offlineMessage", true)[0].Text);

				// Restarting through the fixture brings the same store back, so the next check
				// reports Available and the banner must hide again.
				online.Start();
				Assert.Equal(ServicesStatus.Available, OnlineProgram.Await(check.ManualServiceCheck()));
				OnlineProgram.WaitFor(() => !banner.Visible);
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}
	}
}
