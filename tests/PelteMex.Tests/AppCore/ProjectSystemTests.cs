/*
 * Exercises the project system through MpsManager. Each test opens a project file in a temporary
 * folder, changes it, closes it, and usually opens it again to see what persisted. Covered are
 * folders, pages, properties, events and thumbnails; macros, variables and enums, and how a
 * running context resolves them; page neighbours and history in an MpsContext; and embedded media
 * whose life follows its references. The constructor creates the folder and Dispose deletes it
 * with its contents.
 */
using System;
using System.Drawing;
using System.IO;
using DataManager;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using PelteMex.Atom;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	public class ProjectSystemTests : IDisposable
	{
		/// <summary>
		/// xUnit builds one instance per test, so each test gets its own folder and no two tests
		/// share files.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "appcore-projects-" + Guid.NewGuid().ToString("N"));

		public ProjectSystemTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		private string FileName(string name)
		{
			// The root project takes its name from the file, so opening "Story" gives a root
			// project named "Story".
			return Path.Combine(_dir, name + ".bpf");
		}

		[Fact]
		public void ProjectFoldersPagesPropertiesAndEventsSurviveReopening()
		{
			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(FileName("Story")));
			MpsRootProject root = mngr.RootProject;
			Assert.Equal("Story", root.Name);
			root.Properties[ContentPropertyList.Type.Author] = "Ann";
			root.SetThemeGuid(new Guid("1C8AD31B-CC6A-43b8-9F02-285B2CDDBFB5"));
			// The backslash path creates the Chapter folder with the Part project in it, and the
			// same path finds the project again after reopening.
			MpsProject activity = root.AddRelativeProject(@"Chapter\Part");
			activity.Events.Add(new ScriptEvent(ScriptEventType.ActivityOpen, "score = 1"));
			// Saved after its event is added; the pages added afterwards still persist through
			// Close, as the page count of 2 shows.
			activity.Save();
			activity.Add(new MpsPage("Page 1"));
			activity.Add(new MpsPage("Page 2"));
			MpsPage page = activity.GetPage("Page 2");
			Assert.True(page.SaveThumbnail(new Bitmap(8, 8), true));
			mngr.Close();

			mngr = new MpsManager();
			// Reopened read-only, since every check below only reads.
			Assert.True(mngr.Open(FileName("Story"), FileAccess.Read));
			root = mngr.RootProject;
			Assert.Equal("Ann", root.Properties[ContentPropertyList.Type.Author]);
			activity = root.GetProjectRelative(@"Chapter\Part");
			Assert.NotNull(activity);
			Assert.Equal("score = 1", activity.Events.GetEvent(ScriptEventType.ActivityOpen).Script);
			Assert.Equal(2, activity.PageCount());
			// The root project has no pages here, so the total across all projects equals the
			// activity's 2.
			Assert.Equal(2, mngr.GetTotalNumPages());
			page = activity.GetPage("Page 2");
			// The full path starts at the root and names folder, project and page, without the
			// root project's own name.
			Assert.Equal(@"\Chapter\Part\Page 2", page.GetFullPathName());
			// the page has no theme of its own and takes the root project's
			Assert.Equal(root.ThemeGuid, page.GetThemeGuid());
			Assert.True(page.HasThumbnail());
			Assert.Equal(8, page.LoadThumbnail().Width);
			// Page 1 is found although it lies two levels below the root, which has no pages of
			// its own.
			Assert.Equal("Page 1", mngr.FindFirstPage(true).Name);
			// LastPage returns the same object that GetPage did.
			Assert.Same(page, activity.LastPage());
			mngr.Close();
		}

		[Fact]
		public void MacrosVariablesAndEnumsPersistInTheirFolders()
		{
			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(FileName("Vars")));
			MpsRootProject root = mngr.RootProject;
			MpsPage page = new MpsPage("Page");
			root.Add(page);
			Assert.True(root.AddMacro(new MpsMacro("Twice", "doubles", "RETURN x * 2", new[] { "x" })));
			// The SaveToProject flag keeps 3.0 through reopening and through the reset at the
			// later ResetAllVariables call.
			Assert.True(root.VariableStore.AddVariable(new MpsVariable("score", new AseSingleVar(3.0), MpsVarFlags.SaveToProject)));
			// The page variable has the same name as the root one but no current value, only an
			// initial value of 7.
			MpsVariable pageScore = new MpsVariable("score", null, MpsVarFlags.None);
			pageScore.InitialValue = new AseSingleVar(7.0);
			Assert.True(page.VariableStore.AddVariable(pageScore));
			AseEnum colours = new AseEnum();
			colours.Name = "Colours";
			Assert.True(root.AddEnum(colours));
			mngr.Close();

			mngr = new MpsManager();
			Assert.True(mngr.Open(FileName("Vars")));
			root = mngr.RootProject;
			page = root.GetPage("Page");
			Assert.True(root.HasMacros);
			// The lookup "twice" finds the macro added as "Twice", so macro names match regardless
			// of case, as enum names do for "colours".
			Assert.Equal("RETURN x * 2", root.GetMacro("twice").Script);
			// The page has no macros of its own, so the one macro returned comes from the root
			// project.
			Assert.Single(page.GetMacros(true, true));
			// a copy, as an import or paste makes it, takes its new name into its prototype
			MpsMacro copy = (MpsMacro)root.GetMacro("twice").CopyTo(root.MacroStore);
			copy.Rename("Thrice");
			// The prototype is the new name followed by the parameter list, here just x.
			Assert.Equal("Thrice(x)", copy.GetPrototypeString(false));
			Assert.Equal(3.0, root.VariableStore.GetVariable("score").Var.Value);
			Assert.NotNull(page.GetEnum("colours"));

			// a script on the page sees the page's own variable before the root project's
			MpsContext context = new MpsContext(mngr, new AseAtomEngine(null), null);
			context.SetCurrentPage(page);
			// starting to run gives each variable its initial value, but a saved one keeps its own
			context.ResetAllVariables(false);
			Assert.Equal(7.0, context.GetVariable("score").Var.Value);
			// A leading backslash resolves from the root, skipping the page's own "score".
			Assert.Equal(3.0, context.GetVariableRelative(@"\score").Var.Value);
			// The page's score, 7, is used, so Twice returns 14.
			Assert.Equal(14.0, context.Evaluate("Twice(score)", null, null));
			// Writing through the root path changes the root store's variable and leaves the
			// page's at 7.
			context.SetVariableRelative(@"\score", 5.0);
			Assert.Equal(5.0, root.VariableStore.GetVariable("score").Var.Value);
			mngr.Close();
		}

		[Fact]
		public void PageHistoryAndNeighboursFollowTheActivity()
		{
			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(FileName("Nav")));
			MpsRootProject root = mngr.RootProject;
			MpsPage a = new MpsPage("A"), b = new MpsPage("B"), c = new MpsPage("C");
			root.Add(a);
			root.Add(b);
			root.Add(c);
			MpsContext context = new MpsContext(mngr, null, null);
			// With B current, next is C and previous is A; first and last are A and C wherever the
			// current page is.
			context.SetCurrentPage(b);
			Assert.Same(c, context.PageNext());
			Assert.Same(a, context.PagePrevious());
			Assert.Same(a, context.PageFirst());
			Assert.Same(c, context.PageLast());
			context.SetCurrentPage(c);
			// There is no page after the last one, so the result is null rather than a wrap-around
			// to A.
			Assert.Null(context.PageNext());

			// After pushing A, B and C, two steps back reach B, then A, leaving no page behind and
			// two pages ahead.
			context.PushPage(a);
			context.PushPage(b);
			context.PushPage(c);
			Assert.Same(b, context.PageBack());
			Assert.Same(a, context.PageBack());
			Assert.False(context.HasPageBack());
			Assert.Equal(2, context.GetForwardPages().Length);
			context.PushPage(c);
			// a new page drops the pages ahead
			Assert.False(context.HasPageForward());
			// The path is found from the record ID; B sits directly under the root.
			Assert.Equal(@"\B", context.GetPagePath(b.RecordID));
			mngr.Close();
		}

		[Fact]
		public void EmbeddedMediaLiveWhileReferencedAndGoWithTheLastReference()
		{
			string sound = Path.Combine(_dir, "bell.wav");
			File.WriteAllBytes(sound, new byte[] { 1, 2, 3, 4, 5 });
			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(FileName("Media")));
			MpsMediaCacheManager media = mngr.MediaManager;
			// The link is "SOUND:" plus the file name, and creating it again for the same file
			// returns the same link.
			string link = media.CreateEmbeddedLink(sound);
			Assert.Equal("SOUND:bell.wav", link);
			Assert.Equal(link, media.CreateEmbeddedLink(sound));
			// "\R5" is the referring path; committing the first reference to this media reports
			// Added.
			Assert.True(media.AddReference(link, @"\R5"));
			MpsMediaCacheManager.CommitResult result;
			Assert.True(media.CommitReferences(out result));
			Assert.Equal(MpsMediaCacheManager.CommitResult.Added, result);
			// The source is deleted before reopening, so the byte check can pass only through the
			// embedded copy.
			File.Delete(sound);
			mngr.Close();

			mngr = new MpsManager();
			Assert.True(mngr.Open(FileName("Media")));
			media = mngr.MediaManager;
			// the embedded copy plays once the source file is gone
			string played = media.GetEmbeddedFileName(link);
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(played));
			// A path that is not an embedded link comes back unchanged.
			Assert.Equal(@"C:\other.wav", media.GetEmbeddedFileName(@"C:\other.wav"));
			// Removing the only referring branch and committing reports Removed, after which no
			// record is found for the link.
			Assert.True(media.RemoveReferenceBranch(@"\R5"));
			Assert.True(media.CommitReferences(out result));
			Assert.Equal(MpsMediaCacheManager.CommitResult.Removed, result);
			string uri;
			Assert.Null(media.GetRecordByRefName(link, out uri));
			mngr.Close();
		}
	}
}
