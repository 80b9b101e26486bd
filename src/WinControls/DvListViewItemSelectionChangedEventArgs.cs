/*
 * Event data telling that one DvListViewItem at a given index became selected or deselected; the
 * three values are fixed in the constructor and exposed through getters only.
 */
using System;
using System.Windows.Forms;

namespace PelteMex.WinControls {
public class DvListViewItemSelectionChangedEventArgs : EventArgs {
	public DvListViewItemSelectionChangedEventArgs(
		DvListViewItem		item,
		int					itemIndex,
		bool				isSelected
	) {
		_item = item;
		_itemIndex = itemIndex;
		_isSelected = isSelected;
	}

	public bool IsSelected {
		get {
			return _isSelected;
		}
	}

	public DvListViewItem Item {
		get {
			return _item;
		}
	}

	public int ItemIndex {
		get {
			return _itemIndex;
		}
	}

	protected DvListViewItem					_item;
	protected int								_itemIndex;
	protected bool								_isSelected;
}
}
