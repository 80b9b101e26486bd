using System;
using System.IO;
using PelteMex.AppManager;
using PelteMex.Stubs;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	public class PerfEventTests
	{
		[Fact]
		public void PerformanceEventsGoToTheLogAndToTheMasterService()
		{
			string log = Path.GetTempFileName();
			using (MasterServiceStandIn server = new MasterServiceStandIn())
			{
				// The member and ids match the EvneliaOnline_* settings of the tests' App.config.
				long memberId = server.AddMember("student", "secret", 12);
				PelteMex.AtlasCore.Properties.Settings.Default["AtlasCore_EvneliaMasterSrv_EvneliaMasterSrv"] = server.Url + "/master.asmx";

				using (PerfEventMngr mngr = new PerfEventMngr())
				using (PerfEventServerManager tracker = new PerfEventServerManager())
				{
					mngr.add_handler(new PerfEventLogger(log));
					Assert.Equal(1, server.SessionCount);
					tracker.StartActivityUsageTracking();
					tracker.CheckIn();
					mngr.SendEvent("<event name=\"Score\" value=\"3\" />");
					tracker.EndActivityUsageTracking();
				}

				Assert.Equal(0, server.SessionCount);
				MasterServiceStandIn.Activity activity = Assert.Single(server.Activities);
				Assert.NotNull(activity);
				Assert.Equal(memberId, activity.MemberId);
				Assert.Equal(5, activity.FileId);
				Assert.Equal(1, activity.TimeUpdates);
				Assert.Equal(new[] { "<event name=\"Score\" value=\"3\" />" }, activity.Events);
			}
			Assert.Contains("<event name=\"Score\" value=\"3\" />", File.ReadAllText(log));
			File.Delete(log);
		}
	}
}
