/*
 * Drives Export Part of Project from the Project menu and then reads both files back. DialogDriver
 * answers the SubProjectExporter window by its name: it unticks Colours, types the target path and
 * clicks Export, and driver.Seen shows that the window really opened. The exported file must hold
 * only Animals and its one page, while the source still holds Colours.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Tests.Licensing;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Shell
{
	[Collection("Started program")]
	public class ExportTests : ShellTest
	{
		[Fact]
		public void ExportKeepsOnlyTheTickedActivitiesOfTheOpenProject()
		{
			string source = Path.Combine(_dir, "Library.bpf");
			ShellWindow.MakeProject(source, "Animals/Animals page", "Colours/Colours page");

			string exported = Path.Combine(_dir, "Animals only.bpf");
			Atlas.Atlas atlas = ShellWindow.Open();
			Assert.True(atlas.OpenProject(source));
			// Actions are keyed by window name; this one closes the form itself once the export is
			// done.
			var actions = new Dictionary<string, Action<Form>>
			{
				["SubProjectExporter"] = form =>
				{
					DvTreeView tree = ShellWindow.Named<WinDvTreeView>(form, "_treeView").Tree;
					// Everything starts ticked; the user unticks one activity and names the file.
					Assert.Equal(CheckState.Checked, tree.Children[0].Checked);
					// Unticking a child of the root node leaves that activity and its pages out of
					// the exported file.
					tree.Children[0].Children.Single(n => n.Text == "Colours").Checked = CheckState.Unchecked;
					DialogDriver.Type(form, "_exportFile", exported);
					DialogDriver.Click(form, "_exportButton");
					form.Close();
				}
			};
			using (DialogDriver driver = new DialogDriver(actions))
			{
				ToolStripMenuItem projectMenu = atlas.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Project");
				projectMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&Export Part of Project...").PerformClick();
				Assert.Contains("SubProjectExporter", driver.Seen);
			}
			ShellWindow.Close(atlas);

			MpsManager project = new MpsManager();
			Assert.True(project.Open(exported, FileAccess.Read));
			Assert.NotNull(project.RootProject.GetProjectRelative("Animals"));
			Assert.Null(project.RootProject.GetProjectRelative("Colours"));
			// Two pages were made and one activity was dropped, so one page is left.
			Assert.Equal(1, project.GetTotalNumPages());
			project.Close();
			// The open project itself is left whole.
			project = new MpsManager();
			Assert.True(project.Open(source, FileAccess.Read));
			Assert.NotNull(project.RootProject.GetProjectRelative("Colours"));
			project.Close();
		}
	}
}
