/*
 * Checks keyboard navigation in a hosted tree. Down from Pages skips its hidden children and lands
 * on Macros. After Up, Right opens Pages so that Down enters Home. GetNode must resolve the
 * backslash path to the same node.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class TreeViewTests
	{
		private static DvStandardTreeNode Node(string text, params DvStandardTreeNode[] children)
		{
			DvStandardTreeNode node = new DvStandardTreeNode(text);
			foreach (DvStandardTreeNode child in children)
				node.Children.Add(child);
			return node;
		}

		[Fact]
		public void KeysMoveTheSelectionThroughTheVisibleNodes()
		{
			using (WinDvTreeView host = new WinDvTreeView())
			{
				host.Size = new Size(200, 200);
				DvTreeView tree = host.Tree;
				DvStandardTreeNode pages = Node("Pages", Node("Home"), Node("Food"));
				DvStandardTreeNode macros = Node("Macros");
				tree.Children.Add(pages);
				tree.Children.Add(macros);
				tree.SelectItem(pages);

				tree.OnKeyDown(new KeyEventArgs(Keys.Down));
				Assert.Same(macros, tree.Selected);

				tree.OnKeyDown(new KeyEventArgs(Keys.Up));
				// Right makes the children of Pages visible, so the next Down reaches Home instead
				// of Macros.
				tree.OnKeyDown(new KeyEventArgs(Keys.Right));
				tree.OnKeyDown(new KeyEventArgs(Keys.Down));
				Assert.Equal("Home", tree.Selected.Text);
				// Paths start with a backslash and separate each level's text with one.
				Assert.Same(tree.Selected, tree.GetNode("\\Pages\\Home"));
			}
		}
	}
}
