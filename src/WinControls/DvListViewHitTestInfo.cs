/*
 * Holds one hit-test answer: the constructor stores its three arguments as given, and Item,
 * SubItem and Location return them with no further lookup into the list.
 */
using System.Windows.Forms;

namespace PelteMex.WinControls {
/// <summary>
/// Result of a hit test; item, sub-item and location are fixed at construction and read-only.
/// </summary>
public class DvListViewHitTestInfo {

#region Member variables
	protected DvListViewItem					_hitItem;
	protected DvListViewItem.ListViewSubItem	_hitSubItem;
	protected ListViewHitTestLocations			_hitLocation;

#endregion Member variables
#region Construction

	/// <summary>
	/// No argument is checked, so a null item or sub-item is stored and later returned as null.
	/// </summary>
	public DvListViewHitTestInfo(
		DvListViewItem					hitItem,
		DvListViewItem.ListViewSubItem	hitSubItem,
		ListViewHitTestLocations		hitLocation
	) {
		_hitItem = hitItem;
		_hitSubItem = hitSubItem;
		_hitLocation = hitLocation;
	}

#endregion Construction
#region Properties

	public DvListViewItem Item {
		get {
			return _hitItem;
		}
	}

	public ListViewHitTestLocations Location {
		get {
			return _hitLocation;
		}
	}

	public DvListViewItem.ListViewSubItem SubItem {
		get {
			return _hitSubItem;
		}
	}

#endregion Properties
}
}
