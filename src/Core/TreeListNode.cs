namespace PelteMex.Core
{
	/// <summary>
	/// A linked-list node that also owns a list of children. Adding a child sets its parent and
	/// calls OnAdded on the child, then OnChildAdded on the parent; removing reverses that.
	/// </summary>
	public class TreeListNode<T> : LinkListNode<T> where T : TreeListNode<T>
	{
		/// <summary>
		/// The children of Owner.
		/// </summary>
		public class TreeList<U> : LinkList<U> where U : TreeListNode<U>
		{
			private U _owner;

			public U Owner { get { return _owner; } }

			public TreeList(U owner)
			{
				_owner = owner;
			}

			protected override void OnAdded(U node)
			{
				node._parent = _owner;
				node.OnAdded();
				_owner.OnChildAdded(node);
			}

			protected override void OnRemoved(U node)
			{
				node._parent = null;
				node.OnRemoved();
				_owner.OnChildRemoved(node);
			}
		}

		protected T _parent;
		private TreeList<T> _children;

		public T Parent { get { return _parent; } }
		public TreeList<T> Children { get { return _children; } }
		public int NumChildren { get { return _children.Count; } }

		public TreeListNode()
		{
			_children = new TreeList<T>((T)this);
		}

		/// <summary>
		/// Inserts node among the children after the given child; a null after puts it first.
		/// </summary>
		public T Insert(T node, T after)
		{
			return _children.Insert(node, after);
		}

		public T InsertAtEnd(T node)
		{
			return _children.Add(node);
		}

		/// <summary>
		/// True when node is this node's parent, or its parent's parent, and so on up.
		/// </summary>
		public bool HasAnscestor(T node)
		{
			for (T parent = _parent; parent != null; parent = parent._parent)
			{
				if (parent == node)
					return true;
			}
			return false;
		}

		public virtual void OnAdded()
		{
		}

		public virtual void OnRemoved()
		{
		}

		protected virtual void OnChildAdded(T childNode)
		{
		}

		protected virtual void OnChildRemoved(T childNode)
		{
		}
	}
}
