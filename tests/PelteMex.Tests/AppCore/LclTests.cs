/*
 * Checks that building a node from an LCL activity ID pulls the activity's words and their media
 * into an open project. A local server is loaded with one activity's XML and its media, and both
 * LCL URLs are pointed at it before a temporary project is opened. The node is then built through
 * an exec context on the root project. Afterwards the test reads the embedded symbol and audio
 * tables, the media manager and the variable store to see what arrived. The URLs are set before
 * the node is built, and that call is the only fetch in the test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Stubs;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	public class LclTests
	{
		[Fact]
		public void ActivityDataAndItsMediaArePulledIntoTheProject()
		{
			// A fresh GUID in the name keeps repeated runs from sharing a project file; the file
			// is deleted only after the server is disposed.
			string file = Path.Combine(Path.GetTempPath(), "appcore-lcl-" + Guid.NewGuid().ToString("N") + ".bpf");
			using (LclServerStandIn lcl = new LclServerStandIn())
			{
				// Word "cat" carries symbol 11 and audio 21. Word "dog" refers to symbol 12, which
				// is never added to the server, so the test has one missing medium.
				lcl.AddData("ActivityDataID=7", "<Activity><Word Text=\"cat\" SymbolId=\"11\" AudioId=\"21\" /><Word Text=\"dog\" SymbolId=\"12\" /></Activity>");
				MemoryStream png = new MemoryStream();
				// A real 4×4 PNG is saved so that symbol 11 can later be loaded back as an image.
				new Bitmap(4, 4).Save(png, ImageFormat.Png);
				lcl.AddMedia("SYMBOL", 11, "image/png", png.ToArray());
				lcl.AddMedia("AUDIO", 21, "audio/wav", new byte[] { 1, 2, 3 });
				LCL_Helpers.SetLclDataUrl(lcl.Url);
				LCL_Helpers.SetLclMediaUrl(lcl.Url);

				MpsManager mngr = new MpsManager();
				Assert.True(mngr.Open(file));
				MpsContext context = new MpsContext(mngr, new AseAtomEngine(null), null);
				// "7" matches the ActivityDataID=7 key that the data was added under.
				AseXmlNode node = AseXmlNode.NewXmlNodeFromLCLActivityID(new MpsContext.MpsExecContext(context, mngr.RootProject), "7");
				Assert.NotNull(node);

				MpsVariableStore store = mngr.RootProject.VariableStore;
				// Table rows use "SYM:" plus the server ID, the same symbol loads as "IMAGE:11",
				// and audio 21 is keyed "SOUND:21".
				AseTableVar symbols = (AseTableVar)store.GetVariable("EmbeddedSymbolTable").Var;
				Assert.NotNull(symbols.GetRow("SYM:11"));
				// symbol 12 is not on the server: it is left out, and the rest still comes in
				Assert.Null(symbols.GetRow("SYM:12"));
				Assert.NotNull(((AseTableVar)store.GetVariable("EmbeddedAudioTable").Var).GetRow("SOUND:21"));
				Assert.NotNull(mngr.MediaManager.LoadImage("IMAGE:11"));
				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(mngr.MediaManager.GetEmbeddedFileName("SOUND:21")));
				Assert.True(store.HasVariable("lclData"));
				mngr.Close();
			}
			File.Delete(file);
		}
	}
}
