using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A tree of named panels: the tree fills the left side, and selecting a node shows that
	/// node's panel on the right. One panel may stand under several nodes.
	/// </summary>
	public class DvControlTree : SplitContainer
	{
		/// <summary>
		/// The tree on the left; with AllowCollapse false its nodes cannot be collapsed.
		/// </summary>
		public class ControlTreeView : System.Windows.Forms.TreeView
		{
			public bool AllowCollapse { get; set; }

			public ControlTreeView()
			{
				AllowCollapse = true;
			}

			protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
			{
				if (!AllowCollapse)
					e.Cancel = true;
				base.OnBeforeCollapse(e);
			}
		}

		/// <summary>
		/// One entry of the tree: its tree node (whose Tag points back here), its key and its panel.
		/// </summary>
		public class DvControlTreeNode
		{
			public TreeNode Node { get; private set; }
			public object Key { get; private set; }
			public Control Panel { get; private set; }

			public DvControlTreeNode(TreeNode node, object key, Control panel)
			{
				Node = node;
				Key = key;
				Panel = panel;
				node.Tag = this;
			}
		}

		private ControlTreeView _tree;
		private List<DvControlTreeNode> _nodes = new List<DvControlTreeNode>();

		public DvControlTree()
		{
			_tree = new ControlTreeView();
			_tree.Dock = DockStyle.Fill;
			_tree.AfterSelect += _tree_AfterSelect;
			Panel1.Controls.Add(_tree);
		}

		public ControlTreeView Tree
		{
			get { return _tree; }
		}

		/// <summary>
		/// The panel of every node in the order they were added; a panel under two nodes is listed
		/// twice.
		/// </summary>
		public Control[] ControlPanels
		{
			get { return _nodes.ConvertAll(node => node.Panel).ToArray(); }
		}

		/// <summary>
		/// The key of the selected node. Setting a key selects the first node added with it and
		/// shows its panel; an unknown key changes nothing.
		/// </summary>
		public object ActivePanel
		{
			get
			{
				DvControlTreeNode node = (_tree.SelectedNode == null) ? null : _tree.SelectedNode.Tag as DvControlTreeNode;
				return (node == null) ? null : node.Key;
			}
			set
			{
				DvControlTreeNode node = _nodes.Find(n => Object.Equals(n.Key, value));
				if (node != null)
					_tree.SelectedNode = node.Node;
			}
		}

		/// <summary>
		/// Adds a node under parentNode, or at the top with a null parent. The panel is docked in
		/// the right side, hidden until its node is selected, and its Tag points to the first node
		/// it was added under.
		/// </summary>
		public DvControlTreeNode AddPanel(DvControlTreeNode parentNode, string text, object key, Control panel)
		{
			DvControlTreeNode node = new DvControlTreeNode(new TreeNode(text), key, panel);
			if (parentNode == null)
				_tree.Nodes.Add(node.Node);
			else
				parentNode.Node.Nodes.Add(node.Node);
			_nodes.Add(node);

			if (!Panel2.Controls.Contains(panel))
			{
				panel.Dock = DockStyle.Fill;
				panel.Visible = false;
				panel.Tag = node;
				Panel2.Controls.Add(panel);
			}
			return node;
		}

		private void _tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			DvControlTreeNode selected = (e.Node == null) ? null : e.Node.Tag as DvControlTreeNode;
			if (selected == null)
				return;
			foreach (Control panel in Panel2.Controls)
				panel.Visible = (panel == selected.Panel);
		}
	}
}
