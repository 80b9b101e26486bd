using System;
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
			ShellWindow.Close(atlas);
		}
	}
}
