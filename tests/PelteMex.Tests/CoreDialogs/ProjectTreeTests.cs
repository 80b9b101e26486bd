/*
 * Builds a root project holding a Home page, a Farm folder, and an empty Shop folder. Farm has Cow
 * and Pig pages and one setup variable. The tests then check the nodes that ProjectTree builds in
 * normal mode and in SetupOnly mode. The constructor runs before each test, so every test starts
 * from the same project. The Names and Child helpers walk a node's children through its First and
 * Next links.
 */
using System.Collections.Generic;
using System.Drawing;
using PelteMex.AseCore.Ast;
using PelteMex.CoreDialogs;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.CoreDialogs
{
	public class ProjectTreeTests : ProjectFile
	{
		public ProjectTreeTests()
		{
			MpsRootProject root = _mngr.RootProject;
			MpsProject farm = root.AddRelativeProject("Farm");
			// pages saved by the designer carry their thumbnails, which the page nodes show
			foreach (string name in new[] { "Home", "Cow", "Pig" })
			{
				MpsPage page = new MpsPage(name);
				(name == "Home" ? root : farm).Add(page);
				page.SaveThumbnail(new Bitmap(8, 8), true);
			}
			// The Setup flag is what keeps Farm in the SetupOnly tree.
			farm.VariableStore.AddVariable(new MpsVariable("animals", new AseSingleVar(2.0), MpsVarFlags.Setup));
			root.AddRelativeProject("Shop");
		}

		private static List<string> Names(DvTreeNode node)
		{
			List<string> names = new List<string>();
			for (DvTreeNode child = node.Children.First; child != null; child = child.Next)
				names.Add(child.Text);
			return names;
		}

		private static DvTreeNode Child(DvTreeNode node, string name)
		{
			for (DvTreeNode child = node.Children.First; child != null; child = child.Next)
				if (child.Text == name)
					return child;
			// Returns null when no child has that text, so a missing node makes the later Names
			// call fail.
			return null;
		}

		[Fact]
		public void TheTreeShowsTheProjectFileItsActivitiesAndPages()
		{
			using (ProjectTree tree = new ProjectTree(null, _mngr))
			{
				// This call builds the nodes from the manager passed to the constructor;
				// ProjectRootTreeNode is read only after it.
				tree.UpdateProjectNode();
				MpsRootTreeNode rootNode = tree.ProjectRootTreeNode;
				Assert.Equal("Story", rootNode.Text);
				Assert.True(rootNode.Selected);
				Assert.Equal(new[] { "Farm", "Home", "Shop" }, Names(rootNode));
				// the variable store is a record of the folder too, but gets no node
				Assert.Equal(new[] { "Cow", "Pig" }, Names(Child(rootNode, "Farm")));
				Assert.IsType<MpsPageTreeNode>(Child(rootNode, "Home"));
			}
		}

		[Fact]
		public void InSetupOnlyTheTreeKeepsOnlyWhatHoldsSetupVariables()
		{
			using (ProjectTree tree = new ProjectTree(null, _mngr))
			{
				tree.SetupOnly = true;
				tree.UpdateProjectNode();
				Assert.Equal(new[] { "Farm" }, Names(tree.ProjectRootTreeNode));
				// Farm stays because of its setup variable, but its pages hold none and are
				// dropped. Home and Shop go for the same reason.
				Assert.Empty(Names(Child(tree.ProjectRootTreeNode, "Farm")));
			}
		}
	}
}
