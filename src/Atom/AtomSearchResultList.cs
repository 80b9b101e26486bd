using System.Windows.Forms;

using PelteMex.LWData;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	/// <summary>
	/// An atom that wraps a search result list.
	/// </summary>
	public class AtomSearchResultList : AtomListView
	{
		#region Properties

		/// <summary>
		/// Returns the search result list that this atom wraps.
		/// </summary>
		public SearchResultList ListView
		{
			// Returns null if the wrapped list was not made by this class's Factory.
			get { return _listView as SearchResultList; }
		}

		#endregion

		#region Constructors, Factory, Copy

		/// <summary>
		/// Initializes a new instance of the AtomSearchResultList class.
		/// </summary>
		public AtomSearchResultList(MainWindow mainWindow)
			: base(mainWindow)
		{
		}

		protected override DvListView Factory()
		{
			return new SearchResultList(this);
		}

		/// <summary>
		/// Copy the content of the specified Atom into the current Atom.  What
		/// gets copied depends on the mode flags.
		/// </summary>
		/// <param name="sourceAtom">The Atom to copy from.</param>
		/// <param name="isCopy">true if this is a shallow copy.</param>
		/// <param name="fullCopy">true if writable information should be copied as well as layout.</param>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// A source of any other type copies nothing at all, not even the base layout.
			AtomSearchResultList source = sourceAtom as AtomSearchResultList;
			if (source == null)
				return;

			// The base copy runs first so that the search type is applied to this atom's list
			// after the base has done its copying.
			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
			this.ListView.SearchType = source.ListView.SearchType;
		}

		#endregion
	}
}
