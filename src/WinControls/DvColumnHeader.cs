/*
 * Holds the settings of one column in a DvListView: caption text and alignment, width, display
 * position, an image reference by index or key, a name and a free Tag. A column learns its list
 * only through SetOwner, and until then ImageList reads null and Index reads -1. Once owned,
 * ImageList forwards to the list's SmallImageList. Index is looked up in the list's Columns
 * collection on every read, so it follows removals and reordering without being stored.
 */
using System;
using System.Windows.Forms;

namespace PelteMex.WinControls {
public class DvColumnHeader {

#region Member variables
	protected int					_DisplayIndex;
	protected int					_ImageIndex;
	protected string				_ImageKey;
	protected ImageList				_ImageList;
	protected DvListView			_DvListView;
	protected string				_Name;
	protected object				_Tag;
	protected string				_Text;
	protected HorizontalAlignment	_TextAlign;
	protected int					_Width;

#endregion Member variables
#region Internal methods

	protected internal void	SetOwner(DvListView owner) {
		_DvListView = owner;
	}

#endregion Internal methods
#region Construction

	/// <summary>
	/// Defaults give no image (index -1, key null), left-aligned text, width 50 and display index
	/// 0.
	/// </summary>
	public DvColumnHeader() {
		_DisplayIndex = 0;
		_ImageIndex = -1;
		_ImageKey = null;
		_DvListView = null;
		_Name = null;
		_Tag = null;
		_Text = null;
		_TextAlign = HorizontalAlignment.Left;
		_Width = 50;
	}

	/// <summary>
	/// Only the image index is set and the image key stays null; the string constructor below does
	/// the reverse.
	/// </summary>
	public DvColumnHeader(int imageIndex) : this() {
		_ImageIndex = imageIndex;
	}

	public DvColumnHeader(string imageKey) : this() {
		_ImageKey = imageKey;
	}

#endregion Construction
#region Properties

	public int DisplayIndex {
		get {
			return _DisplayIndex;
		}
		set {
			_DisplayIndex = value;
		}
	}

	public int ImageIndex {
		get {
			return _ImageIndex;
		}
		set {
			_ImageIndex = value;
		}
	}

	public string ImageKey {
		get {
			return _ImageKey;
		}
		set {
			_ImageKey = value;
		}
	}

	public DvImageList ImageList {
		get {
			if (_DvListView != null) {
				return _DvListView.SmallImageList;
			}
			return null;
		}
	}

	public int Index {
		get {
			if (_DvListView != null) {
				return _DvListView.Columns.IndexOf(this);
			}
			return -1;
		}
	}

	public DvListView	DvListView {
		get {
			return _DvListView;
		}
	}

	public string Name {
		get {
			return _Name;
		}
		set {
			_Name = value;
		}
	}

	public object Tag {
		get {
			return _Tag;
		}
		set {
			_Tag = value;
		}
	}

	public string Text {
		get {
			return _Text;
		}
		set {
			_Text = value;
		}
	}

	public HorizontalAlignment TextAlign {
		get {
			return _TextAlign;
		}
		set {
			_TextAlign = value;
		}
	}

	public int Width {
		get {
			return _Width;
		}
		set {
			_Width = value;
		}
	}

#endregion Properties
#region Methods

	public void AutoResize(ColumnHeaderAutoResizeStyle headerAutoResize) {}

	public object Clone() {
		return null;
	}

	public override string ToString() {
		return null;
	}

#endregion Methods
}
}
