/*
 * Runs the activity-data MSBuild tasks the way a build would and then reopens the project to see
 * what they left in it. Each test makes a fresh empty project in the temp folder through
 * MpsManager, gives the task a BuildEngine double that records logged errors, and calls Execute.
 * The success case serves symbol media from LclServerStandIn while the task runs. It then checks
 * the stored variable, the symbol table row and the image. The failure case shares one engine
 * across three bad inputs, so it can count their errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Build.Framework;
using PelteMex.AseCore.Engine;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Stubs;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	/// <summary>
	/// The batch side of the app core: the MSBuild tasks that stuff activity data into a project, and
	/// the headless app manager they make to clean it.
	/// </summary>
	public class BatchTests
	{
		/// <summary>The build engine MSBuild hands a task: it keeps what the task logs.</summary>
		private sealed class BuildEngine : IBuildEngine
		{
			/// <summary>
			/// Only errors are kept; warnings and messages are dropped, so the count in the failure
			/// test is one entry per logged error and nothing else.
			/// </summary>
			public readonly List<string> Errors = new List<string>();
			public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e.Message); }
			public void LogWarningEvent(BuildWarningEventArgs e) { }
			public void LogMessageEvent(BuildMessageEventArgs e) { }
			public void LogCustomEvent(CustomBuildEventArgs e) { }
			public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) { return false; }
			public bool ContinueOnError { get { return false; } }
			public int LineNumberOfTaskNode { get { return 0; } }
			public int ColumnNumberOfTaskNode { get { return 0; } }
			public string ProjectFileOfTaskNode { get { return "test.proj"; } }
		}

		/// <summary>
		/// Open must succeed on a path that does not exist yet; the manager is closed before the
		/// path is returned, so the task opens the project on its own.
		/// </summary>
		private static string NewProject()
		{
			string file = Path.Combine(Path.GetTempPath(), "appcore-batch-" + Guid.NewGuid().ToString("N") + ".bpf");
			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(file));
			mngr.Close();
			return file;
		}

		[Fact]
		public void TheXmlTaskStuffsTheActivityDataAndItsMediaIntoTheProject()
		{
			string bpf = NewProject();
			string data = Path.Combine(Path.GetTempPath(), "appcore-batch-" + Guid.NewGuid().ToString("N") + ".xml");
			// SymbolId 11 ties the word to the media added under 11 below; the checks look for it
			// as the row SYM:11 and the image IMAGE:11.
			File.WriteAllText(data, "<Activity><Word Text=\"cat\" SymbolId=\"11\" /></Activity>");
			using (LclServerStandIn lcl = new LclServerStandIn())
			{
				MemoryStream png = new MemoryStream();
				// A real 4x4 PNG, so the image stored in the project can be loaded back by
				// LoadImage.
				new Bitmap(4, 4).Save(png, ImageFormat.Png);
				lcl.AddMedia("SYMBOL", 11, "image/png", png.ToArray());
				BuildEngine engine = new BuildEngine();
				StuffXmlActivityData task = new StuffXmlActivityData { BuildEngine = engine, BpfFileFullPath = bpf, XmlDataFileFullPath = data, MediaWebServiceURL = lcl.Url };
				task.Execute();
			}

			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(bpf));
			// The finally block closes the project even when an assert fails.
			try
			{
				MpsVariableStore store = mngr.RootProject.VariableStore;
				Assert.True(store.HasVariable("lclData"));
				Assert.NotNull(((PelteMex.AseCore.Ast.AseTableVar)store.GetVariable("EmbeddedSymbolTable").Var).GetRow("SYM:11"));
				Assert.NotNull(mngr.MediaManager.LoadImage("IMAGE:11"));
			}
			finally
			{
				mngr.Close();
			}
		}

		[Fact]
		public void TheTasksFailWithAnErrorWhenTheirFilesAreMissing()
		{
			BuildEngine engine = new BuildEngine();
			// Three failures: a missing project, a missing data file, and data that exists but
			// does not parse. Each must make Execute return false and log one error to the shared
			// engine, hence the count of 3 at the end.
			Assert.False(new StuffActivityData { BuildEngine = engine, BpfFileFullPath = "/nowhere/x.bpf", ActivityDataId = 7 }.Execute());
			string bpf = NewProject();
			Assert.False(new StuffXmlActivityData { BuildEngine = engine, BpfFileFullPath = bpf, XmlDataFileFullPath = "/nowhere/x.xml" }.Execute());
			// GetTempFileName creates the file; an unclosed root element then makes it fail as XML
			// rather than as a missing file.
			string bad = Path.GetTempFileName();
			File.WriteAllText(bad, "<Activity>");
			Assert.False(new StuffXmlActivityData { BuildEngine = engine, BpfFileFullPath = bpf, XmlDataFileFullPath = bad }.Execute());
			Assert.Equal(3, engine.Errors.Count);
			Assert.Contains("/nowhere/x.bpf", engine.Errors[0]);
		}
	}
}
