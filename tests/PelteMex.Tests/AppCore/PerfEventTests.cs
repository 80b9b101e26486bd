/*
 * Checks that a performance event reaches both a log file and a master web service during an
 * activity tracking session. The test writes a configuration file that turns tracking on for one
 * member, then starts a local master service with that member. TrackedRun runs in a separate app
 * domain that reads this configuration. There it sets the service URL, starts tracking, checks in,
 * sends the event and ends tracking, in that order. Only after the domain is unloaded does the
 * test read back what the service recorded.
 */
using System;
using System.IO;
using PelteMex.AppManager;
using PelteMex.Stubs;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	public class PerfEventTests
	{
		/// <summary>
		/// Runs in an app domain of its own, whose settings switch tracking on for the member the
		/// test enrols: the program reads them from its configuration alone.
		/// </summary>
		public class TrackedRun : MarshalByRefObject
		{
			public void Run(string serviceUrl, string log, string eventXml)
			{
				// The URL is stored before either manager is created, so every call they make goes
				// to the service the test started.
				PelteMex.AtlasCore.Properties.Settings.Default["AtlasCore_EvneliaMasterSrv_EvneliaMasterSrv"] = serviceUrl;
				using (PerfEventMngr mngr = new PerfEventMngr())
				using (PerfEventServerManager tracker = new PerfEventServerManager())
				{
					// The logger writes each sent event to the log file, which the test later
					// searches for the event XML.
					mngr.add_handler(new PerfEventLogger(log));
					tracker.StartActivityUsageTracking();
					tracker.CheckIn();
					mngr.SendEvent(eventXml);
					tracker.EndActivityUsageTracking();
				}
			}
		}

		[Fact]
		public void PerformanceEventsGoToTheLogAndToTheMasterService()
		{
			string log = Path.GetTempFileName();
			string config = Path.GetTempFileName();
			File.WriteAllText(config, @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration><appSettings>
  <add key=""EvneliaOnline_IsActivityTrackingOn"" value=""true"" />
  <add key=""EvneliaOnline_StudentUsername"" value=""student"" />
  <add key=""EvneliaOnline_StudentPassword"" value=""secret"" />
  <add key=""EvneliaOnline_InstitutionId"" value=""12"" />
  <add key=""EvneliaOnline_FileId"" value=""5"" />
  <add key=""EvneliaOnline_FileSetId"" value=""6"" />
  <add key=""EvneliaOnline_DeviceType"" value=""Designer"" />
</appSettings></configuration>");
			const string eventXml = "<event name=\"Score\" value=\"3\" />";
			using (MasterServiceStandIn server = new MasterServiceStandIn())
			{
				long memberId = server.AddMember("student", "secret", 12);
				// The new domain shares the test's base directory, so it loads the same
				// assemblies, but it takes the temporary configuration file.
				AppDomain domain = AppDomain.CreateDomain("tracked", null,
					new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
				try
				{
					// TrackedRun derives from MarshalByRefObject, so this returns a proxy and Run
					// executes inside the new domain.
					TrackedRun run = (TrackedRun)domain.CreateInstanceAndUnwrap(typeof(TrackedRun).Assembly.FullName, typeof(TrackedRun).FullName);
					run.Run(server.Url + "/master.asmx", log, eventXml);
				}
				finally
				{
					// Unloading in finally removes the domain even if Run throws, and it happens
					// before the service's records are checked.
					AppDomain.Unload(domain);
				}

				// logged in, started the activity, checked in with its time, sent the event, logged out
				Assert.Equal(0, server.SessionCount);
				MasterServiceStandIn.Activity activity = Assert.Single(server.Activities);
				Assert.Equal(memberId, activity.MemberId);
				// 5 is the FileId from the configuration file; member and institution come from
				// the login details added to the server.
				Assert.Equal(5, activity.FileId);
				// One time update matches the single CheckIn call.
				Assert.Equal(1, activity.TimeUpdates);
				Assert.Equal(new[] { eventXml }, activity.Events);
			}
			Assert.Contains(eventXml, File.ReadAllText(log));
			File.Delete(log);
			File.Delete(config);
		}
	}
}
