/*
 * Supplies a property-grid drop-down for picking an atom's parent. EditValue builds a fully
 * expanded tree of the page that owns the edited atom and of every container beneath it,
 * preselects the node holding the edited atom, and shows the tree through the editor service.
 * Collapsing is cancelled and a double-click closes the drop-down. On close, an unchanged
 * selection returns the original value; otherwise the selected node's Tag, which is either the
 * page or an atom, is returned.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelteMex.Atom
{
	public class ParentAtomPropertyEditor : UITypeEditor
	{
		private TreeView _tree;
		private IWindowsFormsEditorService _edSvc;
		public ParentAtomPropertyEditor()
		{
			
		}
		public override bool IsDropDownResizable
		{
			get
			{
				return true;
			}
		}
		public override object EditValue(ITypeDescriptorContext context, 
			IServiceProvider provider, object value)
		{
			Atom atom = context.Instance as Atom;
			Page page = atom.PageOf();

			_tree = new TreeView();
			TreeNode rootNode = new TreeNode(page.ToString());
			rootNode.Tag = page;
			_tree.Nodes.Add(rootNode);
			// The edited atom itself is passed as the atom to find, so selectedNode is the node
			// that holds it, or null if it is not found under the page.
			TreeNode selectedNode = AddToTreeRecurse(rootNode.Nodes, page, atom);
			_tree.ExpandAll();

			if (selectedNode != null)
				_tree.SelectedNode = selectedNode;
			_tree.ShowPlusMinus = false;
			_tree.ShowNodeToolTips = false;
			_tree.BeforeCollapse += new TreeViewCancelEventHandler(tree_BeforeCollapse);
			_tree.DoubleClick += new EventHandler(tree_DoubleClick);
			_tree.Height = 325;
			_tree.Width = 300;
			_tree.Dock = DockStyle.Fill;
			
			_edSvc = (IWindowsFormsEditorService)provider.GetService(
								typeof(IWindowsFormsEditorService));
			_edSvc.DropDownControl(_tree);

			TreeNode node = _tree.SelectedNode;

			// Closing with the preselected node still selected counts as no change, so the
			// incoming value is returned as it was.
			if (node == selectedNode)
				return value;

			return node.Tag;
		}

		private void tree_DoubleClick(object sender, EventArgs e)
		{
			if (_tree.SelectedNode != null)
				_edSvc.CloseDropDown();
		}

		/// <summary>
		/// Every collapse is cancelled, so the whole hierarchy stays visible; the plus/minus glyphs
		/// are hidden to match.
		/// </summary>
		private void tree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// A drop-down is offered only when there is an instance to edit, because EditValue reads
		/// context.Instance as an Atom.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if(context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}

		/// <summary>
		/// Adds one node per child of each AtomOpen, depth first, and returns the node whose atom
		/// equals currentParent. A match found deeper in a child's subtree is preferred over the
		/// child itself, and a later match overwrites an earlier one.
		/// </summary>
		private TreeNode AddToTreeRecurse(TreeNodeCollection nodes, Atom atomToWalk, Atom currentParent)
		{
			TreeNode currentNode = null;
			AtomOpen atm = atomToWalk as AtomOpen;
			if(atm != null)
			{
				foreach(Atom child in atm.Children)
				{
					TreeNode treeChild = new TreeNode(child.ToString());
					treeChild.Tag = child;
					nodes.Add(treeChild);
					TreeNode recurseNode = AddToTreeRecurse(treeChild.Nodes, child, currentParent);
					if(recurseNode != null)
					{
						currentNode = recurseNode;
					}
					else if(child == currentParent)
					{
						currentNode = treeChild;
					}
				}
			}
			return currentNode;
		}

	}

	
}
