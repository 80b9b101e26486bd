using System;

namespace PelteMex.Core
{
	/// <summary>
	/// One state kept in a HistoryStack. Restore brings the state back when the stack moves onto
	/// the item; Dispose frees what the item holds when the stack drops it.
	/// </summary>
	public class HistoryStackItem : IDisposable
	{
		private string _name;

		public HistoryStackItem()
			: this(null)
		{
		}

		public HistoryStackItem(string name)
		{
			_name = name;
		}

		/// <summary>
		/// The name shown for the step that led to this state, such as in an undo menu.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		public virtual void Restore()
		{
		}

		public virtual void Dispose()
		{
		}
	}
}
