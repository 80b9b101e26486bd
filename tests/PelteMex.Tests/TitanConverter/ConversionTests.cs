/*
 * Converts board files into pages of the started program's project, once through AtlasPort and
 * once through the main window's import command. TwoBoards writes a first board with a speaking
 * button, a board-changing button, a picture button and two unnamed message displays, and a second
 * board with a return button. The tests open the imported pages and check each button's Selected
 * script, the page and button sizes, and the warnings. The package test zips the same boards
 * together with a broken one and drives the converter and warning dialogs through Modal handlers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using PelteMex.Atom;
using PelteMex.TitanConverter;
using PelteMex.Dialogs;
using PelteMex.Tests.CoreDialogs;
using PelteMex.Tests.Shell;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.TitanConverter
{
	[Collection("Started program")]
	public class ConversionTests : ProjectFile
	{
		private static PelteMex.Atom.Button Button(Page page, string name)
		{
			return page.Children.OfType<PelteMex.Atom.Button>().Single(b => b.Name == name);
		}

		private static string Selected(Page page, string name)
		{
			return Button(page, name).Events[ScriptEventType.Selected];
		}

		/// <summary>
		/// Returns the paths of the two saved boards, first then second; the go button's
		/// ChangeBoard action names the second board by its file name without the extension.
		/// </summary>
		private string[] TwoBoards(string dir)
		{
			Directory.CreateDirectory(dir);
			TitanButton hello = BoardFiles.Button("hello", -1, new Rectangle(100000, 100000, 200000, 100000), new TitanAction(TitanActionEnum.Speak, "Hello there"));
			hello.ItemList.Add(BoardFiles.Text("Hello", 200000, 120000));
			TitanButton go = BoardFiles.Button("go", -1, new Rectangle(100000, 300000, 200000, 100000), new TitanAction(TitanActionEnum.ChangeBoard, "Second"));
			// a picture set from a bitmap kept in the action ("di"), and a selection made smaller
			MemoryStream bmp = new MemoryStream();
			new Bitmap(2, 2).Save(bmp, ImageFormat.Bmp);
			// The picture data is the marker bytes followed by the bitmap with its 14-byte BMP
			// file header skipped, which leaves the info header and the pixels.
			TitanAction picture = new TitanAction(TitanActionEnum.SetPicture) { Data = Encoding.ASCII.GetBytes("@\0di\0").Concat(bmp.ToArray().Skip(14)).ToArray() };
			TitanButton pic = BoardFiles.Button("pic", -1, new Rectangle(400000, 100000, 100000, 100000), picture, new TitanAction(TitanActionEnum.RetractLeftWord));
			// two message windows left unnamed
			TitanButton[] windows = { BoardFiles.Button("", -1, new Rectangle(0, 450000, 400000, 100000)), BoardFiles.Button("", -1, new Rectangle(400000, 450000, 400000, 100000)) };
			foreach (TitanButton window in windows)
			{
				window.ButtonType = TitanButtonType.Message;
				window.Status = new TitanStatus();
				window.Status.Font.Size = 12;
			}
			return new[]
			{
				BoardFiles.Save(BoardFiles.Board(hello, go, pic, windows[0], windows[1]), Path.Combine(dir, "First.bm2")),
				BoardFiles.Save(BoardFiles.Board(BoardFiles.Button("back", -1, new Rectangle(0, 0, 100000, 100000), new TitanAction(TitanActionEnum.Return))), Path.Combine(dir, "Second.bm2")),
			};
		}

		[Fact]
		public void BoardsBecomePagesWhoseButtonsRunTheOldActionsAsScripts()
		{
			// as the converter dialog hands them on, into the folder "Boards" of the project
			AtlasPort porter = new AtlasPort(_mngr.RootProject, StartedProgram.AppMngr);
			porter.IsConsoleApp = true;
			// The second argument is null here; the third names the folder made under the root
			// project, whose full path reads back as \Boards.
			MpsProject folder = porter.Import(new List<string>(TwoBoards(_dir)), null, "Boards");
			Assert.Equal(@"\Boards", folder.GetFullPathName());
			Assert.Empty(porter.WarningList);
			Assert.Equal(2, folder.PageCount());
			Page first = Page.OpenPage(porter.LocalMainWindow, folder.GetPage("First"));
			// board units are 100000 an inch; pages are 96 dots an inch
			Assert.Equal(new Rectangle(0, 0, 768, 576), first.BoundingBox);
			// At 96 dots for 100000 units, the hello button's 100000, 100000, 200000, 100000
			// becomes 96, 96, 192, 96, and the page's 768 by 576 is 8 by 6 inches.
			Assert.Equal(new Rectangle(96, 96, 192, 96), Button(first, "hello").BoundingBox);
			Assert.Equal("SpeakText(\"Hello there\")", Selected(first, "hello").Trim());
			Assert.Contains("OpenPage(\"Second\")", Selected(first, "go"));
			Assert.StartsWith("SetSymbol(thisObject, \"", Selected(first, "pic").Trim());
			Assert.Contains("MoveCursor(\"WordForward\")", Selected(first, "pic"));
			// Both unnamed message displays come out with the name message_window, so the two
			// share one name.
			Assert.Equal(2, first.Children.OfType<MessageWindow>().Count(w => w.Name == "message_window"));
			Page second = Page.OpenPage(porter.LocalMainWindow, folder.GetPage("Second"));
			Assert.Contains("BackPage()", Selected(second, "back"));
		}

		[Fact]
		public void AButtonThatFailsToConvertIsReportedAsAWarning()
		{
			// a message display whose button has no status record
			TitanButton window = BoardFiles.Button("", -1, new Rectangle(0, 0, 400000, 100000));
			window.ButtonType = TitanButtonType.Message;
			// With no TitanStatus set, converting this button fails, but the import still runs and
			// the failure lands in WarningList together with the board's path.
			string board = BoardFiles.Save(BoardFiles.Board(window), Path.Combine(_dir, "Note.bm2"));
			AtlasPort porter = new AtlasPort(_mngr.RootProject, StartedProgram.AppMngr);
			porter.IsConsoleApp = true;
			porter.Import(new List<string> { board }, null, "Boards");
			Assert.Contains(porter.WarningList, w => w.WarningType == WarningTypeEnum.ButtonExport && w.BoardPathList.Contains(board));
		}

		[Fact]
		public void TheMainWindowConvertsAPackageIntoAnActivityAndReportsTheBoardsThatDoNotLoad()
		{
			string[] boards = TwoBoards(Path.Combine(_dir, "boards"));
			string package = Path.Combine(_dir, "Farm.zbp");
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(package)))
			{
				foreach (string board in boards)
				{
					zip.PutNextEntry(new ZipEntry("Farm/" + Path.GetFileName(board)));
					byte[] bytes = File.ReadAllBytes(board);
					zip.Write(bytes, 0, bytes.Length);
				}
				// A three-byte entry that cannot load as a board. The dialog still lists it, which
				// gives 3 entries, but it yields no page, so the activity ends up with 2.
				zip.PutNextEntry(new ZipEntry("Farm/Broken.bm2"));
				zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
			}
			// The test's own project manager closes the project before the started program opens
			// the same file.
			_mngr.Close();
			PelteMex.Atlas.Atlas atlas = StartedProgram.Atlas;
			Assert.True(atlas.OpenProject(_file));

			string name = null, report = null;
			int listed = 0;
			// The handlers are registered before the import call that shows the dialogs. The
			// converter form's handler reads the suggested name and the board count, then
			// registers the warning form's handler, and only after that clicks OK, because the
			// warnings appear once conversion runs.
			Modal.WhenShown<TitanConverterForm>(form =>
			{
				name = ShellWindow.Named<System.Windows.Forms.TextBox>(form, "activityNameTextBox").Text;
				listed = ShellWindow.Named<ListBox>(form, "boardListBox").Items.Count;
				Modal.WhenShown<WarningForm>(warnings =>
				{
					report = ShellWindow.Named<System.Windows.Forms.TextBox>(warnings, "warningTextBox").Text;
					Modal.Click(warnings, "okButton");
				});
				Modal.Click(form, "okButton");
			});
			MpsRootProject root = atlas.CurrentWindow.ProjectManager.RootProject;
			Assert.True(atlas.ImportFromEvnelia(root, null, false, package));

			// the package's folder names the new activity, and its boards are listed
			Assert.Equal("Farm", name);
			Assert.Equal(3, listed);
			Assert.Contains("Broken", report);
			// remembered for "Import Most Recent"
			Assert.Equal(new[] { package.Replace('/', '\\') }, AtlasPort.GetRecentBoardPathList());
			MpsProject farm = Assert.IsType<MpsProject>(root.GetRecordRelative("Farm"));
			Assert.Equal(2, farm.PageCount());
			// the tree shows the new activity with its pages
			Assert.Equal(2, atlas.ProjectTree.FindProjectNode(farm.RecordID).Children.Count);
			ShellWindow.Close(atlas);
		}
	}
}
