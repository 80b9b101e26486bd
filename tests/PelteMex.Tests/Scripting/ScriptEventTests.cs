using System.Collections.Generic;
using PelteMex.AppManager;
using PelteMex.AseAtom;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ScriptEventTests
	{
		[Fact]
		public void QueuedEventScriptsRunInTurnFromTheIdleLoopWithTheirSettings()
		{
			AseAtomEngine engine = new AseAtomEngine(null);
			MpsContext project = new MpsContext(null, engine, null);
			using (BasicMainWndHost host = new BasicMainWndHost())
			{
				new MainWindow(null, project, host);
				EventObjectSetting[] activity = { new EventObjectSetting(EventObjectType.ActivityName, "Farm") };
				List<EventQueueItem> queue = new List<EventQueueItem>
				{
					new EventQueueItem(new ScriptEvent(ScriptEventType.ActivityOpen, "seen = thisActivityName\r\nSleep(0)"), activity),
					new EventQueueItem(new ScriptEvent(ScriptEventType.PageOpen, "seen = seen + \" \" + ToString(thisActivityName = NULL)"), null),
				};

				Assert.Equal(AseUpdateResult.Continue, project.Execute(queue));
				Assert.True(project.IsRunning);
				for (int i = 0; i < 100 && project.Update() != AseUpdateResult.NoUpdate; i++)
				{
				}
				Assert.False(project.IsRunning);
				Assert.Equal("Farm TRUE", engine.GetVariable("seen").Var.Value);
			}
		}
	}
}
