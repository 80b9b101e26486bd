/*
 * Saves a button as a gadget and then places a copy of it from the gadget panel. A new project
 * gets a Home page holding a Star button. In design mode, TryCreateGadget writes one new file into
 * the user's gadget folder, and _made records that file so Dispose can delete it. The panel's
 * search list fills later, so the test polls for the Star item, selects it to take up the gadget
 * tool, and sends a move, a press and a release at 300,200 to place the copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atlas;
using PelteMex.Atom;
using PelteMex.WinControls;
using Button = PelteMex.Atom.Button;
using Xunit;

namespace PelteMex.Tests.Shell
{
	[Collection("Started program")]
	public class ToolPanelTests : ShellTest
	{
		private string _made;

		/// <summary>
		/// Deletes the gadget file made by the test before the base clean-up runs, so the user's
		/// gadget folder keeps only what it had before.
		/// </summary>
		public override void Dispose()
		{
			if (_made != null)
				File.Delete(_made);
			base.Dispose();
		}

		[Fact]
		public void AnObjectSavedAsAGadgetShowsInTheGadgetPanelAndIsPlacedOnThePageFromThere()
		{
			string file = Path.Combine(_dir, "Tools.bpf");
			Atlas.Atlas atlas = ShellWindow.Open();
			Assert.True(atlas.CreateProject(file));
			AppWindow window = atlas.CurrentWindow;
			window.Size = new Size(800, 600);
			MainWindow main = window.MainWindow;
			Page home = main.PageNewAndOpen(new NewPageProps(window.ProjectManager.RootProject, "Home", new Size(400, 300)), null);
			Button star = new Button(main, new Rectangle(20, 20, 120, 60), (Bitmap)null, "Star", SmartSymLayout.LabelOnlyCenter, null);
			star.Name = "Star";
			home.AddChild(star);
			atlas.SetMode(ApplicationMode.Design);

			// The design menu's New Gadget, on the selected button, saves it in the user's gadgets.
			string gadgets = atlas.AppMngr.AppUI.AppStrings[(int)AppString.UserGadgetsDir];
			string[] before = Directory.GetFiles(gadgets);
			atlas.TryCreateGadget(star);
			// The file that was not there before is the new gadget; Single fails if the call wrote
			// no file or more than one.
			_made = Directory.GetFiles(gadgets).Except(before).Single();
			GadgetTool panel = ShellWindow.All<GadgetTool>(atlas).Single();
			GadgetToolListView list = ShellWindow.Field<WinGadgetToolListView>(panel, "_searchResultList").ListView;
			DvListViewItem item = null;
			ShellWindow.WaitFor(() => (item = Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i]).FirstOrDefault(i => i.Text == "Star")) != null);

			// Picking it takes up the gadget tool; a click on the page puts a copy there.
			item.Selected = true;
			Assert.Equal(DesignToolType.GadgetTool, window.DesignModeHandler.CurrentTool);
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 300, 200, 0);
			ShellWindow.Raise(window, "OnMouseMove", click);
			ShellWindow.Raise(window, "OnMouseDown", click);
			ShellWindow.Raise(window, "OnMouseUp", click);
			Button[] stars = home.Children.OfType<Button>().Where(b => b.Text == "Star").ToArray();
			Assert.Equal(2, stars.Length);
			// Two Star buttons in different places show that a copy was added at the click, not
			// that the original was moved.
			Assert.NotEqual(star.BoundingBox.Location, stars.Single(b => b != star).BoundingBox.Location);

			main.PageCloseAll(false, false);
			ShellWindow.Close(atlas);
		}
	}
}
