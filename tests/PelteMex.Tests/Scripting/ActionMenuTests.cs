/*
 * Drives ActionMenu and ActionPopupMenu through their navigation methods and key handling and
 * records the ItemSelected and IconClicked events. Each action is added with display text, a
 * description, a tag and three flags, and the events hand back the item, whose Tag shows which
 * action was reported. ActionPopupMenu takes a parent menu, null for a top-level one, which links
 * a submenu to the menu that opened it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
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
				// ItemSelected collects the Tag of each reported item, so the list shows which
				// actions were chosen and in what order.
				menu.ItemSelected += (item, idx) => chosen.Add(item.Tag);

				// Three NextItem calls from the first action stop at the last one, index 2,
				// without wrapping, and PrevItem then moves back to 1.
				menu.FirstItem();
				menu.NextItem();
				menu.NextItem();
				menu.NextItem();
				Assert.Equal(2, menu.CurrentItemIdx);
				menu.PrevItem();
				// Selecting index 1 reports "show", and the out-of-range 99 still reports an item:
				// the last one, "hide".
				menu.SelectItem(menu.CurrentItemIdx);
				menu.SelectItem(99);
				Assert.Equal(new List<object> { "show", "hide" }, chosen);
			}
		}

		[Fact]
		public void EndOnAMenuTallerThanItsActionsGoesToTheLastAction()
		{
			Bitmap icon = new Bitmap(8, 8);
			// MinimumSize makes the menu taller than its two actions, yet after Down, End stops at
			// index 1, the last action, rather than in the empty space below it.
			using (ActionPopupMenu menu = new ActionPopupMenu(null, icon, icon, icon, false) { MinimumSize = new Size(200, 400) })
			{
				menu.Add("Say(text)", "Speaks", "say", false, false, false);
				menu.Add("System", "System actions", "system", false, true, true);
				List<string> opened = new List<string>();
				menu.IconClicked += (item, idx, type) => opened.Add((string)item.Tag);
				menu.Show(10, 10);
				menu.DoKeyDown(new KeyEventArgs(Keys.Down));
				menu.DoKeyDown(new KeyEventArgs(Keys.End));
				Assert.Equal(1, menu.CurrentItemIdx);
				// Right on the System action raises IconClicked with its tag, not ItemSelected.
				menu.DoKeyDown(new KeyEventArgs(Keys.Right));
				Assert.Equal(new List<string> { "system" }, opened);
			}
		}

		[Fact]
		public void AnActionChosenInASubmenuClosesBothMenusAndLeftClosesOnlyTheSubmenu()
		{
			Bitmap icon = new Bitmap(8, 8);
			using (ActionPopupMenu top = new ActionPopupMenu(null, icon, icon, icon, false))
			{
				top.Add("System", "System actions", "system", false, true, true);
				List<string> opened = new List<string>();
				top.IconClicked += (item, idx, type) => opened.Add((string)item.Tag);
				top.Show(10, 10);
				// Down moves to the single System action, and Right on it raises IconClicked.
				top.DoKeyDown(new KeyEventArgs(Keys.Down));
				top.DoKeyDown(new KeyEventArgs(Keys.Right));
				Assert.Equal(new List<string> { "system" }, opened);

				using (ActionPopupMenu sub = new ActionPopupMenu(top, icon, icon, icon, false))
				{
					sub.Add("Say(text)", "Speaks", "say", false, false, false);
					sub.Show(100, 10);
					// Left closes only the submenu, and its parent's drop menu stays visible.
					sub.DoKeyDown(new KeyEventArgs(Keys.Left));
					Assert.False(sub.DropMenu.Visible);
					Assert.True(top.DropMenu.Visible);

					sub.Show(100, 10);
					List<object> chosen = new List<object>();
					sub.ItemSelected += (item, idx) => chosen.Add(item.Tag);
					sub.DoKeyDown(new KeyEventArgs(Keys.Down));
					// Down then Return chooses the submenu's first action, reports it, and hides
					// both the submenu and its parent.
					sub.DoKeyDown(new KeyEventArgs(Keys.Return));
					Assert.Equal(new List<object> { "say" }, chosen);
					Assert.False(sub.DropMenu.Visible);
					Assert.False(top.DropMenu.Visible);
				}
			}
		}
	}
}
