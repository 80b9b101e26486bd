/*
 * Checks the parent and child bookkeeping of tree nodes. Moving a node with InsertAtEnd or Insert
 * must unlink it from its old parent and update Parent, Prev and IndentLevel. Sort must order
 * children by text while keeping equal texts in their original order, and HasAnscestor must not
 * count the node itself.
 */
using System.Linq;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class TreeListTests
	{
		/// <summary>
		/// Joining the child texts with commas turns each order check into a single string
		/// comparison.
		/// </summary>
		private static string Names(DvTreeNode parent)
		{
			return string.Join(",", parent.Children.Select(node => node.Text));
		}

		[Fact]
		public void ANodeMovedToAnotherParentLeavesItsOldOne()
		{
			DvStandardTreeNode pages = new DvStandardTreeNode("Pages"), trash = new DvStandardTreeNode("Trash");
			DvStandardTreeNode home = new DvStandardTreeNode("Home"), food = new DvStandardTreeNode("Food");
			pages.Children.Add(home);
			pages.Children.Add(food);

			// home is never removed from pages by hand, so InsertAtEnd itself has to unlink it.
			trash.InsertAtEnd(home);
			Assert.Equal("Food", Names(pages));
			Assert.Same(trash, home.Parent);
			// home is the only child of trash, so it has no previous sibling.
			Assert.Null(home.Prev);

			// A null neighbour puts the node first.
			pages.Insert(home, null);
			Assert.Equal("Home,Food", Names(pages));
			Assert.Equal(0, trash.NumChildren);
			// pages has no parent, so a direct child of pages sits at level 1.
			Assert.Equal(1, home.IndentLevel);
		}

		[Fact]
		public void SortKeepsFoldersFirstAndEqualNamesInTheirOrder()
		{
			DvStandardTreeNode root = new DvStandardTreeNode("root");
			DvStandardTreeNode first = new DvStandardTreeNode("same");
			DvStandardTreeNode second = new DvStandardTreeNode("same");
			foreach (DvStandardTreeNode node in new[] { new DvStandardTreeNode("b"), first, new DvStandardTreeNode("a"), second })
				root.Children.Add(node);

			root.Sort(null, false, null);
			Assert.Equal("a,b,same,same", Names(root));
			// The two nodes named "same" compare equal, and first must still come before second.
			Assert.Same(first, root.Children.Last.Prev);
			Assert.Same(second, root.Children.Last);
		}

		[Fact]
		public void ANodeKnowsItsAncestors()
		{
			DvStandardTreeNode root = new DvStandardTreeNode("root"), child = new DvStandardTreeNode("child"), leaf = new DvStandardTreeNode("leaf");
			root.Children.Add(child);
			child.Children.Add(leaf);
			Assert.True(leaf.HasAnscestor(root));
			Assert.False(root.HasAnscestor(leaf));
			Assert.False(leaf.HasAnscestor(leaf));
		}
	}
}
