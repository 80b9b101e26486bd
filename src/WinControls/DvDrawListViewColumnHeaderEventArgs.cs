/*
 * Carries what a handler needs to paint one column header of a DvListView: the Graphics, bounds,
 * column index, header object, item state, colors and font. Every value is writable, and the Draw
 * methods read the current values when called. A handler can therefore adjust bounds or colors and
 * then fall back to the list's static drawing helpers. DrawDefault is not a constructor parameter
 * and always starts false.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls {
public class DvDrawListViewColumnHeaderEventArgs : System.EventArgs {

#region Member variables
	protected Color						_BackColor;
	protected Rectangle					_Bounds;
	protected int						_ColumnIndex;
	protected bool						_DrawDefault;
	protected Font						_Font;
	protected Color						_ForeColor;
	protected Graphics					_Graphics;
	protected DvColumnHeader			_Header;
	protected ListViewItemStates		_State;

#endregion Member variables
#region Construction

	public DvDrawListViewColumnHeaderEventArgs(
		Graphics			graphics,
		Rectangle			bounds,
		int					columnIndex,
		DvColumnHeader		header,
		ListViewItemStates	state,
		Color				foreColor,
		Color				backColor,
		Font				font
	) {
		_BackColor = backColor;
		_Bounds = bounds;
		_ColumnIndex = columnIndex;
		_DrawDefault = false;
		_Font = font;
		_ForeColor = foreColor;
		_Graphics = graphics;
		_Header = header;
		_State = state;
	}

#endregion Construction
#region Properties

	public Color BackColor {
		get {
			return _BackColor;
		}
		set {
			_BackColor = value;
		}
	}

	public Rectangle Bounds {
		get {
			return _Bounds;
		}
		set {
			_Bounds = value;
		}
	}

	public int ColumnIndex {
		get {
			return _ColumnIndex;
		}
		set {
			_ColumnIndex = value;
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

	public Font Font {
		get {
			return _Font;
		}
		set {
			_Font = value;
		}
	}

	public Color ForeColor {
		get {
			return _ForeColor;
		}
		set {
			_ForeColor = value;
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

	public DvColumnHeader Header {
		get {
			return _Header;
		}
		set {
			_Header = value;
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

	/// <summary>
	/// Paints with whatever Graphics, Bounds and State hold at the time of the call.
	/// </summary>
	public void DrawBackground() {
		DvListView.DrawColBackground(_Graphics, _Bounds, _State);
	}

	/// <summary>
	/// Text and alignment are read from Header at call time, so Header must be set; font and color
	/// come from this object rather than from the header.
	/// </summary>
	public void DrawText() {
		DvListView.DrawText(_Graphics, _Header.Text, _Bounds, _Font, _ForeColor, _Header.TextAlign);
	}

	public void DrawText(TextFormatFlags flags) {
		DvListView.DrawText(_Graphics, _Header.Text, _Bounds, _Font, _ForeColor);
	}

#endregion Methods
}
}
