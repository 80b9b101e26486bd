using System.Collections.Generic;
using System.Drawing;
using PelteMex.ActionMenu;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ActionMenuTests
	{
		[Fact]
		public void KeysMoveThroughTheActionsAndSelectingOneReportsIt()
		{
			Bitmap icon = new Bitmap(8, 8);
			using (PelteMex.ActionMenu.ActionMenu menu = new PelteMex.ActionMenu.ActionMenu(icon, icon, icon) { Size = new Size(200, 400) })
			{
				menu.Add("Say(text)", "Speaks", "say", false, false, false);
				menu.Add("Show(object)", "Shows", "show", true, true, true);
				menu.Add("Hide(object)", "Hides", "hide", false, false, false);
				List<object> chosen = new List<object>();
				menu.ItemSelected += (item, idx) => chosen.Add(item.Tag);

				menu.FirstItem();
				menu.NextItem();
				menu.NextItem();
				menu.NextItem();
				Assert.Equal(2, menu.CurrentItemIdx);
				menu.PrevItem();
				menu.SelectItem(menu.CurrentItemIdx);
				menu.SelectItem(99);
				Assert.Equal(new List<object> { "show", "hide" }, chosen);
			}
		}
	}
}
