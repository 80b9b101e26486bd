/*
 * Builds pages with buttons, hot spots, freeform buttons and check boxes, saves them, reopens them
 * in Use mode and clicks them through AtomApp to check that scripts set variables and that check
 * states change. Most tests save a Home page, close all pages and switch mode before opening it
 * again, so they check atoms reloaded from the page file, taken again from the opened page's
 * Children. MarkPixels reads the main window's drawn bitmap and counts non-white pixels inside an
 * atom, which is how the tests see whether a check mark is drawn. The last test rewrites a saved
 * page's XML into an older layout before importing it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Themes;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// Buttons, hot spots, freeform buttons and check boxes as a user clicks them in use mode.
	/// </summary>
	[Collection("Started program")]
	public class ButtonTests
	{
		[Fact]
		public void ClickedButtonsHotspotsAndCheckBoxesDoTheirJob()
		{
			using (AtomApp app = new AtomApp())
			{
				Button button = new Button(app.Main, new Rectangle(10, 10, 100, 50), (Bitmap)null, "Go", SmartSymLayout.LabelOnlyCenter, null);
				// Each Selected script sets a variable, and app.Var reads it back after the click.
				button.Events.Add(new ScriptEvent(ScriptEventType.Selected, "said = \"go\""));
				Hotspot spot = new Hotspot(app.Main) { BoundingBox = new Rectangle(150, 10, 50, 50) };
				spot.Events.Add(new ScriptEvent(ScriptEventType.Selected, "spot = \"hit\""));
				Checkbox box = new Checkbox(app.Main, new Rectangle(10, 100, 100, 40), CheckboxType.CheckBox);
				// Two radio buttons on the same page: clicking the second is expected to clear the
				// first.
				Checkbox radioA = new Checkbox(app.Main, new Rectangle(10, 150, 100, 40), CheckboxType.RadioButton);
				Checkbox radioB = new Checkbox(app.Main, new Rectangle(10, 200, 100, 40), CheckboxType.RadioButton);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", button, spot, box, radioA, radioB);
				app.Main.PageCloseAll(false, false);

				app.Window.Mode = ApplicationMode.Use;
				Page page = app.Main.PageOpen("Home");
				// Children are indexed in the order passed to NewPage, so 0 to 4 are the button,
				// spot, box, radioA and radioB.
				app.Click(page.Children[0]);
				app.Click(page.Children[1]);
				app.Click(page.Children[2]);
				app.Click(page.Children[3]);
				app.Click(page.Children[4]);
				Assert.Equal("go", app.Var("said"));
				Assert.Equal("hit", app.Var("spot"));
				Assert.True(((Checkbox)page.Children[2]).Checked);
				// radioA was clicked before radioB, and only the last one clicked stays checked.
				Assert.False(((Checkbox)page.Children[3]).Checked);
				Assert.True(((Checkbox)page.Children[4]).Checked);
				// with the pointer away, the checked box shows its mark and the unchecked one none
				AtomApp.Raise(app.Window, "OnMouseMove", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 390, 290, 0));
				// More than 20 non-white pixels counts as a drawn mark, while the unchecked box
				// must have none at all.
				Assert.True(MarkPixels(app, page.Children[2]) > 20);
				Assert.Equal(0, MarkPixels(app, page.Children[3]));
				// A second click on the check box clears it again.
				app.Click(page.Children[2]);
				Assert.False(((Checkbox)page.Children[2]).Checked);
			}
		}

		[Fact]
		public void InEachThemeThePagePickerOffersACheckedBoxShowsItsMarkAndAnUncheckedOneNone()
		{
			using (AtomApp app = new AtomApp())
			{
				// StartChecked gives the box its state without any click.
				Checkbox on = new Checkbox(app.Main, new Rectangle(10, 10, 60, 60), CheckboxType.CheckBox) { StartChecked = true };
				Checkbox off = new Checkbox(app.Main, new Rectangle(100, 10, 60, 60), CheckboxType.CheckBox);
				Page page = app.PlayHome(on, off);
				List<Theme> offered = new List<Theme>();
				// Only themes marked UserAccessible are tried, and the Vivid theme must be among
				// them, so the loop never runs over an empty set.
				foreach (Theme theme in app.AppMngr.Themes.Values)
					if (theme.UserAccessible)
						offered.Add(theme);
				Assert.Contains(offered, t => t is PelteMex.AtlasTheme.VividTheme);
				foreach (Theme theme in offered)
				{
					// as the page's Theme picker sets it, with the pointer away
					page.Theme = theme;
					AtomApp.Raise(app.Window, "OnMouseMove", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 390, 290, 0));
					// The theme's friendly name is the assertion message, so a failure names the
					// theme.
					Assert.True(MarkPixels(app, page.Children[0]) > 20, theme.FriendlyName);
					Assert.True(MarkPixels(app, page.Children[1]) == 0, theme.FriendlyName);
				}
			}
		}

		/// <summary>The pixels of the window, as it is drawn, that differ from the page's white inside an atom.</summary>
		private static int MarkPixels(AtomApp app, PelteMex.Atom.Atom atom)
		{
			// RunScripts lets pending window messages run before the drawn bitmap is taken.
			app.RunScripts();
			using (Bitmap drawn = app.Main.DC.GetBitmap())
			{
				Rectangle r = atom.ScreenRect;
				int count = 0;
				// The loops skip a one-pixel border on each side, leaving out the atom's frame.
				// For a 60 by 60 box, that checks 58 by 58 pixels.
				for (int x = r.X + 1; x < r.Right - 1; x++)
					for (int y = r.Y + 1; y < r.Bottom - 1; y++)
						if (drawn.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
							count++;
				return count;
			}
		}
	
		[Fact]
		public void AFreeformButtonAnswersOnlyInsideItsOutlineAfterReloading()
		{
			using (AtomApp app = new AtomApp())
			{
				FreeformButton corner = new FreeformButton(app.Main, Color.Blue, Color.Black, 1, new Rectangle(0, 0, 100, 100));
				// The outline is a triangle through (0,0), (1,0) and (0,1).
				VertexArray outline = new VertexArray();
				outline.SetArray(new List<VertexArrayItem>
				{
					new VertexArrayItem(0, 0, PathPointType.Start),
					new VertexArrayItem(1, 0, PathPointType.Line),
					new VertexArrayItem(0, 1, PathPointType.Line),
				});
				corner.SetVerticies(outline);
				corner.Events.Add(new ScriptEvent(ScriptEventType.Selected, "corner = \"hit\""));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", corner);
				app.Main.PageCloseAll(false, false);

				app.Window.Mode = ApplicationMode.Use;
				Page page = app.Main.PageOpen("Home");
				Rectangle r = Assert.IsType<FreeformButton>(page.Children[0]).ScreenRect;
				// The test expects the triangle to cover the top-left half of the box. A point 10
				// pixels in from the bottom right is outside it, so no script runs and corner
				// stays null. The point near the top left is inside.
				app.Click(new Point(r.Right - 10, r.Bottom - 10));
				Assert.Null(app.Var("corner"));
				app.Click(new Point(r.X + 10, r.Y + 10));
				Assert.Equal("hit", app.Var("corner"));
			}
		}

		[Fact]
		public void AnOldPagesPhrasePredictorIsTakenInAsAPhrasePredictor()
		{
			using (AtomApp app = new AtomApp())
			{
				// an old page file, whose button is wrapped in a phrase predictor and has no type of its own
				string file = Path.Combine(app.Dir, "Old.xml");
				// The page is also saved to a file of its own, and Save must return true.
				Assert.True(app.NewPage(app.Window.ProjectManager.RootProject, "Home", new Button(app.Main, new Rectangle(20, 20, 120, 60), (Bitmap)null, "", SmartSymLayout.LabelOnlyCenter, null)).Save(file, false));
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				XmlNode button = doc.SelectSingleNode("//button");
				// Dropping buttonType and wrapping the button in phrasePredictor and predictor
				// elements rebuilds the older layout that import must still read.
				button.RemoveChild(button.SelectSingleNode("buttonType"));
				XmlElement phrase = doc.CreateElement("phrasePredictor");
				button.ParentNode.ReplaceChild(phrase, button);
				phrase.AppendChild(doc.CreateElement("predictor")).AppendChild(button);
				doc.Save(file);

				// Import must give one Button whose type is PhrasePredictor, taken from the
				// wrapper because the buttonType element is gone.
				Page page = app.Main.PageImportAndOpen(file, "Old", app.Window.ProjectManager.RootProject);
				Assert.Equal(ButtonType.PhrasePredictor, Assert.IsType<Button>(Assert.Single(page.Children)).ButtonType);
			}
		}
	}
}
