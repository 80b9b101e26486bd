/*
 * Publishes the open project through the PublishStandalone window and reads back the store copy it
 * writes. The window first gets a product id that is not a number, which it must refuse while
 * staying open, and then a padded 12. The saved .bpm beside the source must hold the id 12, the
 * trimmed URL and the SKU.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Tests.Licensing;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Shell
{
	[Collection("Started program")]
	public class PublishTests : ShellTest
	{
		[Fact]
		public void PublishStampsTheProductAndSavesAStoreCopyAfterRefusingABadId()
		{
			string file = Path.Combine(_dir, "Shop.bpf");
			ShellWindow.MakeProject(file, "Home");
			Guid sku = Guid.NewGuid();

			Atlas.Atlas atlas = ShellWindow.Open();
			Assert.True(atlas.OpenProject(file));
			bool refused = false;
			var actions = new Dictionary<string, Action<Form>>
			{
				["PublishStandalone"] = form =>
				{
					DialogDriver.Type(form, "ProductUrl_TextBox", " https://store.example/shop ");
					DialogDriver.Type(form, "SKU_textBox", sku.ToString());
					// A product id that is no number is refused and the window stays.
					DialogDriver.Type(form, "ProductId_TextBox", "twelve");
					DialogDriver.Click(form, "_okBtn");
					// The window is checked right after the click: if it is still visible with no
					// dialog result, the bad id was refused.
					refused = form.Visible && form.DialogResult == DialogResult.None;
					DialogDriver.Type(form, "ProductId_TextBox", " 12 ");
					DialogDriver.Click(form, "_okBtn");
				}
			};
			using (DialogDriver driver = new DialogDriver(actions))
			{
				ToolStripMenuItem projectMenu = atlas.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Project");
				projectMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "P&ublish Standalone...").PerformClick();
				Assert.Contains("PublishStandalone", driver.Seen);
			}
			Assert.True(refused);
			ShellWindow.Close(atlas);

			MpsManager project = new MpsManager();
			// The store copy has the source's name with the .bpm extension, in the same folder.
			Assert.True(project.Open(Path.Combine(_dir, "Shop.bpm"), FileAccess.Read));
			Assert.Equal(12, project.ProductId);
			Assert.Equal("https://store.example/shop", project.ProductUrl);
			Assert.Equal(sku.ToString(), project.ProjectSku);
			project.Close();
		}
	}
}
