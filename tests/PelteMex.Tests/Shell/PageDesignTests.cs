/*
 * Opens a one-page project and checks that the page designer belongs to the current window and
 * that its two rulers follow the settings cache. ShowRulers hides and shows both rulers, and
 * UnitType sets their scale. A wider page is then opened, and the horizontal ruler is drawn to a
 * bitmap to find a tick at the expected pixel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using PelteMex.Atlas;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Shell
{
	[Collection("Started program")]
	public class PageDesignTests : ShellTest
	{
		[Fact]
		public void TheOpenProjectShowsOnTheDesignSurfaceWhoseRulersFollowTheSettings()
		{
			string file = Path.Combine(_dir, "Board.bpf");
			ShellWindow.MakeProject(file, "Home");

			Atlas.Atlas atlas = ShellWindow.Open();
			Assert.True(atlas.OpenProject(file));
			PageDesignCtrl designer = atlas.PageDesigner;
			Assert.Same(atlas.CurrentWindow, designer.AppWindow);
			Assert.True(designer.Visible);
			Ruler[] rulers = ShellWindow.All<Ruler>(designer).ToArray();
			Assert.Equal(2, rulers.Length);

			var settings = atlas.AppMngr.SettingsCache;
			settings.ShowRulers = false;
			Assert.All(rulers, r => Assert.False(r.Visible));
			settings.ShowRulers = true;
			Assert.All(rulers, r => Assert.True(r.Visible));

			settings.UnitType = UnitType.Centimeters;
			Assert.All(rulers, r => Assert.Equal(UnitType.Centimeters, r.ScaleMode));
			settings.UnitType = UnitType.Inches;
			Assert.All(rulers, r => Assert.Equal(UnitType.Inches, r.ScaleMode));

			// A point is 1/72 inch: at 96 dpi the major tick of 50 points stands 67 pixels in.
			designer.AppWindow.MainWindow.PageNewAndOpen(new PelteMex.Atom.NewPageProps(designer.AppWindow.ProjectManager.RootProject, "Wide", new Size(600, 400)), null);
			settings.UnitType = UnitType.Points;
			Ruler ruler = rulers.Single(r => r.Orientation == RulerOrientation.Horizontal);
			Bitmap drawn = new Bitmap(ruler.Width, ruler.Height);
			ruler.DrawToBitmap(drawn, new Rectangle(Point.Empty, ruler.Size));
			// 50 points is 50/72 of an inch, about 0.694 inch; at 96 dpi that is 66.7 pixels,
			// rounded to 67. The pixel is read 10 pixels down that column.
			Assert.Equal(Color.Black.ToArgb(), drawn.GetPixel(67, 10).ToArgb());
			ShellWindow.Close(atlas);
		}
	}
}
