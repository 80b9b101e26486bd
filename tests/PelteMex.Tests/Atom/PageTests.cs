/*
 * Saves, reopens and draws pages, and opens and closes pages and popups in use mode. Page,
 * activity and popup events are checked through script variables and the PopupChanged event. Pages
 * are made in design mode, saved, and closed with PageCloseAll, then opened by name. A page in an
 * activity is named by its folder path, such as Farm\Barn.
 */
using System.Collections.Generic;
using System.Drawing;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.Atom;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// Shares the Started program collection with the other test classes that drive the running
	/// program.
	/// </summary>
	[Collection("Started program")]
	public class PageTests
	{
		[Fact]
		public void APageWithAButtonIsSavedReopenedAndDrawn()
		{
			using (AtomApp app = new AtomApp())
			{
				MpsProject root = app.Window.ProjectManager.RootProject;
				// Makes a 400 by 300 page named Home in the root project and opens it as the
				// current page.
				Page page = app.Main.PageNewAndOpen(new NewPageProps(root, "Home", new Size(400, 300)), null);
				Assert.NotNull(page);
				Button button = new Button(app.Main, new Rectangle(20, 20, 120, 60), (Bitmap)null, "Hello", SmartSymLayout.LabelOnlyCenter, null);
				button.PropertyColor = Color.Red;
				page.AddChild(button);
				page.IsDirty = true;
				Assert.True(app.Main.PageSave());
				app.Main.PageClose(page);
				// After closing the only page, no page is current.
				Assert.Null(app.Main.CurrentPage);

				page = app.Main.PageOpen("Home");
				Assert.NotNull(page);
				Button loaded = Assert.IsType<Button>(Assert.Single(page.Children));
				Assert.Equal("Hello", loaded.Text);
				Assert.Equal(new Rectangle(20, 20, 120, 60), loaded.BoundingBox);
				// The point 80,25 lies inside the button at 20,20 sized 120 by 60, 60 across and 5
				// down, so the page bitmap shows the button's red there.
				using (Bitmap bmp = page.CreateBitmap())
					Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(80, 25).ToArgb());

				// the window shows the page as it runs
				app.Window.Mode = ApplicationMode.Use;
				loaded = Assert.IsType<Button>(Assert.Single(app.Main.CurrentPage.Children));
				using (Bitmap screen = new Bitmap(app.Window.Width, app.Window.Height))
				{
					app.Window.DrawToBitmap(screen, new Rectangle(Point.Empty, screen.Size));
					// The same point is taken from the button's screen position: 60 across and 5
					// down.
					Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(loaded.ScreenRect.X + 60, loaded.ScreenRect.Y + 5).ToArgb());
				}
			}
		}
	
		[Fact]
		public void PagesAndPopupsOpenAndCloseWithTheirEventsInUseMode()
		{
			using (AtomApp app = new AtomApp())
			{
				MpsProject root = app.Window.ProjectManager.RootProject;
				MpsProject farm = root.AddRelativeProject("Farm");
				// thisActivityName gives the activity's path, which is \Farm for this one.
				farm.Events.Add(new ScriptEvent(ScriptEventType.ActivityOpen, "activity = thisActivityName"));
				farm.Save();
				Page home = app.NewPage(root, "Home");
				home.Events.Add(new ScriptEvent(ScriptEventType.PageClose, "left = \"home\""));
				home.IsDirty = true;
				app.Main.PageSave();
				Page barn = app.NewPage(farm, "Barn");
				barn.Events.Add(new ScriptEvent(ScriptEventType.PageOpen, "opened = \"barn\""));
				barn.IsDirty = true;
				app.Main.PageSave();
				app.NewPage(root, "Help");
				// All three pages are closed, so every open below happens in use mode.
				Assert.True(app.Main.PageCloseAll(false, false));

				List<string> popups = new List<string>();
				app.Main.PopupChanged += (popup, opened) => popups.Add(popup.Name + (opened ? " opened" : " closed"));
				app.Window.Mode = ApplicationMode.Use;
				Assert.Equal("Home", app.Main.PageOpen("Home").Name);
				// Opening Barn leaves Home, which runs Home's PageClose script, Barn's PageOpen
				// script and the Farm activity's ActivityOpen script.
				Page opened = app.Main.PageOpen(@"Farm\Barn");
				app.RunScripts();
				Assert.Same(opened, app.Main.CurrentPage);
				Assert.Equal("home", app.Var("left"));
				Assert.Equal("barn", app.Var("opened"));
				Assert.Equal(@"\Farm", app.Var("activity"));
				// GoBackPage returns to Home, the page open before Barn.
				Assert.True(app.Main.GoBackPage());
				Assert.Equal("Home", app.Main.CurrentPage.Name);

				// Help opens as a popup over Home. Closing it makes Home the top page again, and
				// PopupChanged reports once for each change.
				Page help = app.Main.PopupOpen("Help", Point.Empty, HorizontalJust.Center, VerticalJust.Center, true, Color.Black);
				Assert.Same(help, app.Main.TopPage);
				app.Main.ClosePopup();
				Assert.Equal("Home", app.Main.TopPage.Name);
				Assert.Equal(new[] { "Help opened", "Help closed" }, popups);
			}
		}

		[Fact]
		public void APageOpenScriptThatDoesNotParseLeavesThePageDrawing()
		{
			using (AtomApp app = new AtomApp())
			{
				Button button = new Button(app.Main, new Rectangle(20, 20, 120, 60), (Bitmap)null, "Hello", SmartSymLayout.LabelOnlyCenter, null);
				button.Events.Add(new ScriptEvent(ScriptEventType.PageOpen, "opened = 1"));
				Page home = app.NewPage(app.Window.ProjectManager.RootProject, "Home", button);
				// Home's own PageOpen script does not parse. The button's PageOpen script still
				// runs, and drawing must not be left suspended.
				home.Events.Add(new ScriptEvent(ScriptEventType.PageOpen, "opened = (1 +"));
				home.IsDirty = true;
				app.Main.PageSave();
				Assert.True(app.Main.PageCloseAll(false, false));

				app.Window.Mode = ApplicationMode.Use;
				app.Main.PageOpen("Home");
				app.RunScripts();
				// Script numbers come back as double, so 1.0 is compared.
				Assert.Equal(1.0, app.Var("opened"));
				Assert.False(app.Main.IsDrawingSuspended());
			}
		}

		[Fact]
		public void BackFromAPageAClickOpenedReturnsToThePageOpenWhenRunStarted()
		{
			using (AtomApp app = new AtomApp())
			{
				MpsProject root = app.Window.ProjectManager.RootProject;
				app.NewPage(root, "Help", app.Scripted(10, 10, "Back", "BackPage()"));
				app.NewPage(root, "Home", app.Scripted(10, 10, "Help", "OpenPage(\"Help\")"));
				// Home was made last, so it is the current page when use mode starts.
				Assert.Equal("Home", app.Main.CurrentPage.Name);

				app.Atlas.SetMode(ApplicationMode.Use);
				app.Click(app.Main.CurrentPage.Children[0]);
				Assert.Equal("Help", app.Main.CurrentPage.Name);
				// BackPage in Help returns to Home, the page that was open when run started, not
				// the page the click opened.
				app.Click(app.Main.CurrentPage.Children[0]);
				Assert.Equal("Home", app.Main.CurrentPage.Name);
			}
		}
	}
}
