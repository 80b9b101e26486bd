/*
 * Carries what a handler needs to paint one DvListView item: the Graphics, the item, its bounds,
 * index and state, plus a DrawDefault flag that starts false. DrawText draws the item's own Text
 * through the list's static text helper.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls {
public class DvDrawListViewItemEventArgs : System.EventArgs {

#region Member variables
	protected Rectangle					_Bounds;
	protected bool						_DrawDefault;
	protected Graphics					_Graphics;
	protected DvListViewItem			_Item;
	protected int						_ItemIndex;
	protected ListViewItemStates		_State;

#endregion Member variables
#region Construction

	public DvDrawListViewItemEventArgs(
		Graphics			graphics,
		DvListViewItem		item,
		Rectangle			bounds,
		int					itemIndex,
		ListViewItemStates	state
	) {
		_Bounds = bounds;
		_DrawDefault = false;
		_Graphics = graphics;
		_Item = item;
		_ItemIndex = itemIndex;
		_State = state;
	}

#endregion Construction
#region Properties

	public Rectangle Bounds {
		get {
			return _Bounds;
		}
		set {
			_Bounds = value;
		}
	}

	public bool DrawDefault {
		get {
			return _DrawDefault;
		}
		set {
			_DrawDefault = value;
		}
	}

	public Graphics Graphics {
		get {
			return _Graphics;
		}
		set {
			_Graphics = value;
		}
	}

	public DvListViewItem Item {
		get {
			return _Item;
		}
		set {
			_Item = value;
		}
	}

	public int ItemIndex {
		get {
			return _ItemIndex;
		}
		set {
			_ItemIndex = value;
		}
	}

	public ListViewItemStates State {
		get {
			return _State;
		}
		set {
			_State = value;
		}
	}

#endregion Properties
#region Methods

	public void DrawBackground() {
	}

	public void DrawFocusRectangle() {
	}

	/// <summary>
	/// Default layout: one line, vertically centred, cut with an ellipsis when too long.
	/// </summary>
	public void DrawText() {
		TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
		DrawText(flags);
	}

	/// <summary>
	/// The font falls back from the item, to its list, to Control.DefaultFont. The item's Font
	/// setter turns null into the dialog font, so the item's font is null only when it was never
	/// set. In that case the item must already belong to a list, or reading its DvListView.Font
	/// throws.
	/// </summary>
	public void DrawText(TextFormatFlags flags) {
		Font font;
		if (_Item.Font != null) {
			font = _Item.Font;
		} else if (_Item.DvListView.Font != null) {
			font = _Item.DvListView.Font;
		} else {
			font = Control.DefaultFont;
		}

		DvListView.DrawText(_Graphics, _Item.Text, _Bounds, font, _Item.ForeColor);
	}

#endregion Methods
}
}
