/*
 * Holds the state every tree node shares (expansion, check state, selection and owning DvTreeView)
 * on top of the child list supplied by TreeListNode. Adding a child copies this node's Tree onto
 * the child and all its descendants and sets indent levels; removing a child clears Tree again.
 * Check changes can cascade down to descendants and up to ancestors. Batch operations wrap their
 * work in Tree.BeginUpdate and EndUpdate, and each ends only an update it began. NextNode is a
 * pre-order step that the visibility, enumeration and search helpers build on, while drawing and
 * input are left to overridable members.
 */
namespace PelteMex.WinControls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using PelteMex.Core;

	public abstract class DvTreeNode : TreeListNode<DvTreeNode>
	{
		#region Data Members
		/// <summary>
		/// Set to true only through Expanded, which refuses nodes without children; OnChildRemoved
		/// resets it when the last child is removed.
		/// </summary>
		protected bool _expanded;
	
		/// <summary>
		/// True while the pointer is over the node: set by OnMouseEnter and cleared by
		/// OnMouseLeave.
		/// </summary>
		protected bool _hotState;
		protected CheckState _checkState;
		#endregion

		#region Public Properties
		public DvTreeView Tree { get; protected set; }
		/// <summary>
		/// Zero for a node added without a parent; otherwise one more than the parent's level at
		/// the time OnAdded ran.
		/// </summary>
		public int IndentLevel { get; private set; }
		public object Tag { get; set; }
		#endregion

		#region Display
		public abstract string Text { get; set; }
		public abstract int Width { get; }
		public abstract int Height { get; }
		/// <summary>
		/// A node with no parent is always a root; a node with a parent is a root only if its tree
		/// reports it as one.
		/// </summary>
		public bool IsRootNode { get { if (Parent == null) return true; return Tree != null && Tree.IsRootNode(this); } }
		public virtual bool CanAddChildren { get { return true; } }

		public bool Selected 
		{ 
			get 
			{ 
				if (Tree == null) 
					return false; 
				return Tree.IsItemSelected(this); 
			} 
			// Setting false calls SelectItem with null rather than with this node. A node without
			// a tree ignores the assignment and gets no OnSelected call.
			set 
			{
				if (Tree != null)
				{
					Tree.SelectItem(value ? this : null);
					OnSelected(value);
				}
			}
		}
		#endregion

		#region Expanding/Contracting
		public bool Expanded
		{
			get { return _expanded;	}
			// Assignments to a node without children are ignored. Otherwise the hooks and the tree
			// notification run even when the value is unchanged, in this order: before-hook,
			// store, after-hook, tree notification, repaint.
			set 
			{ 
				if (NumChildren <= 0) return;
				OnBeforeExpandChange(value);
				_expanded = value;
				OnAfterExpandChange(value);
				if (Tree != null)
					Tree.OnNodeExpandedChanged(this, value);
				InvalidateTree();
			}
		}
		public bool CanExpand { get { return !_expanded && (NumChildren > 0); } }
		#endregion

		#region Checking
		public CheckState Checked 
		{ 
			get { return _checkState; }
			// With PropagateChecks on, a Checked or Unchecked value is pushed to every descendant
			// and the ancestors are then recomputed. An Indeterminate value only triggers the
			// upward recomputation. All of this runs inside one BeginUpdate/EndUpdate pair.
			set 
			{
				SetCheck(value);
				if ((Tree != null) && Tree.PropagateChecks)
				{
					bool beganUpdate = false;
					if (Tree != null)
						beganUpdate = Tree.BeginUpdate();
					if (value != CheckState.Indeterminate)
						CheckAllChildren(value == CheckState.Checked);
					SetParentCheck();
					if ((Tree != null) && beganUpdate)
						Tree.EndUpdate();
				}
			}
		}
		/// <summary>
		/// Returns false and raises no notification when the state is unchanged; SetParentCheck
		/// relies on this to stop climbing.
		/// </summary>
		private bool SetCheck(CheckState state)
		{
			if (state == _checkState) return false;
			CheckState old = _checkState;
			_checkState = state;
			OnCheckChange(old, _checkState);
			if (Tree != null)
				Tree.Invalidate();
			return true;
		}
		/// <summary>
		/// Walks up the ancestors and derives each one's state from its direct children. Any
		/// Indeterminate child, or a partial count, gives Indeterminate; none checked gives
		/// Unchecked; all checked gives Checked. For example, with 3 children of which 2 are
		/// Checked, the parent becomes Indeterminate. The walk stops at the first ancestor whose
		/// state did not change, because nothing above it can change as a result.
		/// </summary>
		private void SetParentCheck()
		{
			bool newState;
			for (DvTreeNode parent = this.Parent; parent != null; parent = parent.Parent)
			{
				int numChecked = 0;
				bool hasIndeterminateChild = false;
				for(DvTreeNode child = parent.Children.First; child != null; child = child.Next)
				{
					if (child.Checked == CheckState.Checked)
						numChecked++;
					else if (child.Checked == CheckState.Indeterminate)
						hasIndeterminateChild = true;
				}

				if (hasIndeterminateChild)
					newState = parent.SetCheck(CheckState.Indeterminate);
				else if (numChecked == 0)
					newState = parent.SetCheck(CheckState.Unchecked);
				else if (numChecked < parent.NumChildren)
					newState = parent.SetCheck(CheckState.Indeterminate);
				else
					newState = parent.SetCheck(CheckState.Checked);
				if (!newState)
					break;
			}
		}

		/// <summary>
		/// Sets this node and, recursively, all its descendants to one state. A leaf ends its own
		/// update before returning early.
		/// </summary>
		private void CheckAllChildren(bool check)
		{
			bool beganUpdate = false;
			if (Tree != null)
				beganUpdate = Tree.BeginUpdate();
			SetCheck(check ? CheckState.Checked : CheckState.Unchecked);
			if ((NumChildren <= 0) && beganUpdate)
			{
				// need to re-enable updating
				Tree.EndUpdate();
				return;
			}

			for(DvTreeNode child = Children.First; child != null; child = child.Next)
				child.CheckAllChildren(check);

			if (beganUpdate)
				Tree.EndUpdate();
		}
		#endregion

		#region Constructors
		public DvTreeNode()
		{
		}
		#endregion

		#region Generic Helper Functions
		/// <summary>
		/// Tree is read before detaching so the tree can still be repainted afterwards. A node with
		/// no parent is not detached, only repainted.
		/// </summary>
		public void Remove()
		{
			DvTreeView tree = this.Tree;
			if (Parent != null)
				Parent.Children.Remove(this);
			if (tree != null)
				tree.Invalidate();
		}

		public DvTreeNode NextNode(bool recurse, bool onlyExpanded)
		{
			int dummy;
			return this.NextNode(recurse, onlyExpanded, null, out dummy);
		}

		public DvTreeNode NextNode(bool recurse, bool onlyExpanded, DvTreeNode withinParent)
		{
			int dummy;
			return this.NextNode(recurse, onlyExpanded, withinParent, out dummy);
		}

		/// <summary>
		/// Returns the node after this one in pre-order. It takes the first child when recurse is
		/// set and, if onlyExpanded is set, this node is expanded. Otherwise it takes the next
		/// sibling, or climbs to the parent's next sibling without recursing, so the parent's
		/// children are not revisited. The climb stops at root nodes and at withinParent, whose
		/// siblings are never returned. levelsChanged is +1 on descending, 0 for a sibling, and
		/// minus one per level climbed; for example, a last child whose parent has a next sibling
		/// gives -1.
		/// </summary>
		public DvTreeNode NextNode(bool recurse, bool onlyExpanded, DvTreeNode withinParent, out int levelsChanged)
		{
			levelsChanged = 0;
			if (recurse && (NumChildren > 0))
			{
				if (!onlyExpanded || (onlyExpanded && this.Expanded))
				{
					levelsChanged = 1;
					return Children.First;			// return first child
				}
			}
			// quit looking if prohibited
			if (this == withinParent)
				return null;
			// return my next sibling
			if (Next != null)
			{
				levelsChanged = 0;
				return Next;
			}
			// quit looking if prohibited
			if ((Parent != null) && (Parent != withinParent) && !IsRootNode)
			{
				// otherwise, return my parent's next sibling
				int dlevelsChanged;
				DvTreeNode parent = Parent.NextNode(false, onlyExpanded, withinParent, out dlevelsChanged);
				levelsChanged = dlevelsChanged - 1;
				return parent;
			}
			return null;
		}

		/// <summary>
		/// Enumerates every descendant in pre-order, staying inside this node. This node's own
		/// children are always included; with onlyExpanded, the descendants of any collapsed node
		/// below them are skipped.
		/// </summary>
		public IEnumerable<DvTreeNode> AllChildren(bool onlyExpanded)
		{
			if (NumChildren <= 0)
				yield break;
			
			for (DvTreeNode node = this.Children.First; node != null; node = node.NextNode(true, onlyExpanded, this))
				yield return node;			
		}
		
		/// <summary>
		/// Expand all ancestors as needed to make yourself visible.
		/// </summary>
		public void EnsureVisible()
		{
			// Stops after the first root ancestor, so nothing above a tree root is expanded.
			for (DvTreeNode n = this._parent; n != null; n = n._parent)
			{
				if (!n.Expanded)
					n.Expanded = true;
				if (n.IsRootNode)
					break;
			}
		}
		
		/// <summary>
		/// Find next node in tree which is visible.
		/// </summary>
		/// <returns>Node found or null if none exists.</returns>
		public DvTreeNode NextVisible()
		{
			return this.NextNode(true, true);
		}
		
		/// <summary>
		/// Find previous node in tree which is visible.
		/// </summary>
		/// <returns>Node found or null if none exists.</returns>
		public DvTreeNode PrevVisible()
		{
			// With no previous sibling, the previous visible row is the parent, which is null for
			// a parentless node. Otherwise it is the deepest visible row under the previous
			// sibling.
			DvTreeNode node = this.Prev;
			if (node == null)
				node = this.Parent;
			else
				node = node.LastVisibleDescendent();
			return node;
		}
		
		/// <summary>
		/// Find deepest, last descendent of me which is visible.
		/// </summary>
		/// <returns>Node found or null if none exists.</returns>
		public DvTreeNode LastVisibleDescendent()
		{
			DvTreeNode n = this;
			// Returns this node itself when it is collapsed or has no children.
			while (n.Expanded && (n.NumChildren > 0))
				n = n.Children.Last;
			return n;
		}
		
		/// <summary>
		/// Expand myself and all my children.
		/// </summary>
		public void ExpandAll()
		{
			// Expanded ignores leaves, so only nodes with children change state. Each level ends
			// only an update that it began itself.
			bool beganUpdate = false;
			if (Tree != null)
				beganUpdate = Tree.BeginUpdate();
			this.Expanded = true;
			if ((NumChildren <= 0) && beganUpdate)
			{
				// need to re-enable updating
				Tree.EndUpdate();
				return;
			}

			for(DvTreeNode child = Children.First; child != null; child = child.Next)
				child.ExpandAll();
			if (beganUpdate)
				Tree.EndUpdate();
		}
		
		/// <summary>
		/// Contract myself and all my descendents.
		/// </summary>
		public void ContractAll()
		{
			bool beganUpdate = false;
			if (Tree != null)
				beganUpdate = Tree.BeginUpdate();
			this.Expanded = false;
			if ((NumChildren <= 0) && beganUpdate)
			{
				// need to re-enable updating
				Tree.EndUpdate();
				return;
			}

			for(DvTreeNode child = Children.First; child != null; child = child.Next)
				child.ContractAll();
			if ((Tree != null) && beganUpdate)
				Tree.EndUpdate();
		}
		
		/// <summary>
		/// Nodes that can have children sort ahead of those that cannot, and ties are ordered by
		/// case-insensitive Text. For example, a folder named "b" comes before a leaf named "a".
		/// </summary>
		public static int DefaultNodeCompare(DvTreeNode node1, DvTreeNode node2)
		{
			if (node1.CanAddChildren && !node2.CanAddChildren)
				return -1;
			if (!node1.CanAddChildren && node2.CanAddChildren)
				return +1;
			return string.Compare(node1.Text, node2.Text, true);
		}
		
		/// <summary>
		/// Sorts the direct children and, with recurse, every level below them. A null callback
		/// uses DefaultNodeCompare and ignores userData.
		/// </summary>
		public void Sort(LinkList<DvTreeNode>.SortCallback sortCallback, bool recurse, object userData)
		{
			if (NumChildren <= 0)
				return;

			if (sortCallback == null)
				this.Children.Sort((node1, node2, data) => DvTreeNode.DefaultNodeCompare(node1, node2), null);
			else
				this.Children.Sort(sortCallback, userData);

			if (recurse)
			{
				for (DvTreeNode child = this.Children.First; child != null; child = child.Next)
					child.Sort(sortCallback, recurse, userData);
			}
		}
		
		/// <summary>
		/// Checks direct children only, not deeper descendants.
		/// </summary>
		public bool Contains(DvTreeNode node)
		{
			for (DvTreeNode child = this.Children.First; child != null; child = child.Next)
			{
				if (child == node)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Tests descendants in pre-order, regardless of expansion, and returns the first match.
		/// Without recurse, only direct children are tested. This node itself is never tested.
		/// </summary>
		public DvTreeNode FindNode(DvTreeView.TreeNodeFindDelegate callback, bool recurse)
		{
			if (callback == null)
				return null;
					
			for (DvTreeNode node = Children.First; node != null; node = node.NextNode(recurse, false, this))
			{
				if (callback(node))
					return node;
			}			
			return null;
		}
		
		/// <summary>
		/// Resolves a backslash-separated path of node texts, compared case-insensitively. It
		/// starts from this node's children, or from the tree's top-level nodes when the path
		/// begins with a backslash. Repeated separators count as one. The first child with matching
		/// text wins, and a match that is not the last segment but has no children ends the search
		/// with null.
		/// </summary>
		public DvTreeNode GetNodeRelative(string path)
		{
			if ((path == null) || (path.Length <= 0))
				return null;

			bool isAbsolutePath = (path[0] == '\\');

			string[] arr = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			DvTreeNode.TreeList<DvTreeNode> currentChildren = this.Children;
			if (isAbsolutePath)
			{
				DvTreeView tree = this.Tree;
				if (tree == null)
					return null;
				currentChildren = tree.Children;
			}
			for(int i = 0; i < arr.Length; i++)
			{
				string name = arr[i];
				bool isLast = (i == arr.Length - 1);

				// "." keeps the current list; as the last segment it returns that list's owner.
				if (string.Equals(name, "."))
				{
					if (isLast)
						return currentChildren.Owner;
					continue;
				}

				// ".." changes currentChildren to the Children list of the owner's parent. Paths
				// like "a\b\.." therefore return the parent of the node reached before "..".
				if (string.Equals(name, ".."))
				{
					var owner = currentChildren.Owner;
					if (owner == null)
						return null;
					var parent = owner.Parent;
					if (parent == null)
						return null;
					currentChildren = parent.Children;
					if (isLast)
						return parent;
					continue;
				}

				bool found = false;
				foreach (DvTreeNode child in currentChildren)
				{
					if (string.Equals(name, child.Text, StringComparison.OrdinalIgnoreCase))
					{
						if (isLast)
							return child;
						else if (child.NumChildren > 0)
							currentChildren = child.Children;
						else
							return null;
						found = true;
						break;
					}
				}
				if (!found)
					return null;
			}
			// Reached only for a path with no segments, such as a lone backslash, because every
			// final segment returns inside the loop.
			return null;
		}
		#endregion

		#region Drawing
		public virtual void Draw(Graphics g, Rectangle rect, bool asDropTarget) { }
		public virtual void DrawIndent(Graphics g, Rectangle lineRect, Rectangle indentRect) { }
		#endregion
		#region Callback notifications
		/// <summary>
		/// The drag-and-drop checks default to allowing every operation.
		/// </summary>
		public virtual bool CanDrag()
		{
			return true;
		}

		public virtual bool CanDrop(DvTreeNode onNode, DvTreeView.SelectionEdge dropEdge)
		{
			return true;
		}

		public virtual void OnDrop(DvTreeNode onNode)
		{
		}

		public virtual bool CanAcceptDrop(DvTreeNode dropNode, DvTreeNode onNode, DvTreeView.SelectionEdge dropEdge)
		{
			return true;
		}

		/// <summary>
		/// Default acceptance expands this node and asks for the dropped node to be inserted.
		/// </summary>
		public virtual bool OnAcceptDrop(DvTreeNode dropNode, out bool doInsert)
		{
			doInsert = true;
			this.Expanded = true;
			return true;
		}

		/// <summary>
		/// Called when this node is selected or deselected
		/// </summary>
		/// <param name="newState"></param>
		public virtual void OnSelected(bool newState)
		{
		}

		/// <summary>
		/// Called when a node is checked or unchecked
		/// </summary>
		/// <param name="newState"></param>
		public virtual void OnCheckChange(CheckState oldState, CheckState newState)
		{
		}


		public virtual void OnMouseEnter(int x, int y)	
		{
			_hotState = true;
			this.InvalidateTree();
		}
		public virtual void OnMouseLeave()	
		{
			_hotState = false;
			this.InvalidateTree();
		}
		public virtual void OnMouseMove(int x, int y) { }
		public virtual void OnMouseDown(int x, int y, System.Windows.Forms.MouseButtons buttons) { }
		public virtual void OnMouseUp(int x, int y, System.Windows.Forms.MouseButtons buttons) { }
		public virtual void OnMouseDoubleClick(int x, int y, System.Windows.Forms.MouseButtons buttons) { }
		
		/// <summary>
		/// A node added without a parent is at level 0.
		/// </summary>
		public override void OnAdded()
		{
			this.IndentLevel = this.Parent != null ? this.Parent.IndentLevel + 1 : 0;
			base.OnAdded();
		}

		public override void OnRemoved()
		{
			this.IndentLevel = 0;
			base.OnRemoved();
		}
		
		/// <summary>
		/// Tree is assigned to the child and every descendant, collapsed or not, before OnNodeAdded
		/// runs, so the tree is notified about a node that already points to it.
		/// </summary>
		protected override void OnChildAdded(DvTreeNode childNode)
		{
			base.OnChildAdded(childNode);
			childNode.Tree = this.Tree;
			if (Tree != null)
			{
				// Set children trees, too
				foreach (DvTreeNode n in childNode.AllChildren(false))
					n.Tree = this.Tree;
				Tree.OnNodeAdded(childNode);
			}
			InvalidateTree();
		}

		/// <summary>
		/// The tree is notified while the child still points to it, and then the child and its
		/// descendants are detached. Collapsing a node whose last child was removed keeps the rule
		/// that only nodes with children are expanded.
		/// </summary>
		protected override void OnChildRemoved(DvTreeNode childNode)
		{
			if (Tree != null)
			{
				Tree.OnNodeRemoved(childNode);
				childNode.Tree = null;
				// Set children trees, too
				foreach (DvTreeNode n in childNode.AllChildren(false))
					n.Tree = null;
			}
			base.OnChildRemoved(childNode);
			if (NumChildren <= 0)
				_expanded = false;
			InvalidateTree();
		}

		protected virtual void OnBeforeExpandChange(bool newState) { }
		protected virtual void OnAfterExpandChange(bool newState) { }
		#endregion
		#region Drawing Helper Functions
		protected void InvalidateTree()
		{
			if (Tree != null)
				Tree.Invalidate();
		}

		protected void DrawText(Graphics g, string text, Rectangle rect, Font font, Color color)
		{
			DrawText(g, text, rect, font, color, TextFormatFlags.Default);
		}

		/// <summary>
		/// NoPrefix makes ampersands draw literally, and NoPadding removes TextRenderer's extra
		/// side padding. Null text draws nothing.
		/// </summary>
		protected void DrawText(Graphics g, string text, Rectangle rect, Font font, Color color, TextFormatFlags flags)
		{
			if (text == null)
				return;
			flags = flags | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
			TextRenderer.DrawText(g, text, font, rect, color, flags);
		}

		protected Size MeasureText(Graphics g, string text, Font font)
		{
			return MeasureText(g, text, font, TextFormatFlags.Default);
		}

		/// <summary>
		/// Measures within a 1000 by 1000 proposed size, using the same added flags as DrawText.
		/// Null text measures as an empty size.
		/// </summary>
		protected Size MeasureText(Graphics g, string text, Font font, TextFormatFlags flags)
		{
			if (text == null)
				return new Size();
			flags = flags | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
			return TextRenderer.MeasureText(g, text, font, new Size(1000, 1000), flags);
		}
		#endregion
	
	}
}
