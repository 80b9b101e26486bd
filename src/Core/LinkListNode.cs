namespace PelteMex.Core
{
	/// <summary>
	/// A node that links itself into one LinkList at a time; Next and Prev walk its neighbours.
	/// </summary>
	public class LinkListNode<T> where T : LinkListNode<T>
	{
		protected internal T _next;
		protected internal T _prev;
		protected internal LinkList<T> _list;

		public T Next { get { return _next; } }
		public T Prev { get { return _prev; } }
	}
}
