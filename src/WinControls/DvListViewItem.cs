/*
 * Models one row of a DvListView: text, subitems, colors, font, image reference, check and indent
 * state, a name used as key, and a Tag. The nested subitem and subitem-collection types keep
 * per-value data and each subitem's link back to its row. A row stands alone until the list calls
 * SetOwner; after that, Focused, Selected, Index, EnsureVisible, Remove and ImageIndex changes
 * consult or notify the owning list. Constructors chain to the parameterless one for defaults,
 * then overlay text or subitems, image and style. Rows compare by Text for sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls {
[Serializable]
public class DvListViewItem : IComparable {

#region ListViewSubItem

	/// <summary>
	/// One sub-value of a row with its own text, colors, font, name and tag. Its owner link is set
	/// either by the constructor or by the collection on Add.
	/// </summary>
	[Serializable]
	public class ListViewSubItem {

	#region Member variables
		protected DvListViewItem	_Owner;
		protected Color				_BackColor;
		protected Rectangle			_Bounds;
		protected Font				_Font;
		protected Color				_ForeColor;
		protected string			_Name;
		protected object			_Tag;
		protected string			_Text;

	#endregion Member variables
	#region Internal methods

		protected internal void	SetOwner(DvListViewItem owner) {
			_Owner = owner;
		}

	#endregion Internal methods
	#region Construction

		/// <summary>
		/// Defaults are the system window background, the control-text foreground and no font of
		/// its own.
		/// </summary>
		public ListViewSubItem() {
			_BackColor = SystemColors.Window;
			_Font = null;
			_ForeColor = SystemColors.ControlText;
		}

		public ListViewSubItem(
			DvListViewItem owner,
			string text
		) : this() {
			_Owner = owner;
			_Text = text;
		}

		public ListViewSubItem(
			DvListViewItem owner,
			string text,
			Color foreColor,
			Color backColor,
			Font font
		) : this() {
			_Owner = owner;
			_Text = text;
			_ForeColor = foreColor;
			_BackColor = backColor;
			_Font = font;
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

	#endregion Properties
	#region Methods

		public void	ResetStyle() {}

		public override string ToString() {
			return null;
		}

	#endregion Methods
	}

#endregion ListViewSubItem
#region ListViewSubItemCollection

	/// <summary>
	/// Ordered, list-backed collection of one row's subitems. Add and AddRange set each new
	/// subitem's owner to that row, while Insert and the index setter store the subitem exactly as
	/// given.
	/// </summary>
	public class ListViewSubItemCollection {

	#region Member variables
		protected DvListViewItem						_Owner;
		protected List<ListViewSubItem>					_Items;

		public int Count {
			get {
				return _Items.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Out-of-range indexes throw from the underlying List.
		/// </summary>
		public ListViewSubItem this[int index] {
			get {
				return _Items[index];
			}
			set {
				_Items[index] = value;
			}
		}

		public virtual ListViewSubItem this[string key] {
			get {
				return null;
			}
		}

	#endregion Member variables
	#region Construction

		public ListViewSubItemCollection(DvListViewItem owner) {
			_Owner = owner;
			_Items = new List<ListViewSubItem>();
		}

	#endregion Construction
	#region Methods

		/// <summary>
		/// The owner is set before the add, so a subitem taken from another row now points here; a
		/// null item throws before the list changes.
		/// </summary>
		public ListViewSubItem Add(ListViewSubItem item) {
			item.SetOwner(_Owner);
			_Items.Add(item);
			return item;
		}

		public ListViewSubItem Add(string text) {
			ListViewSubItem item = new ListViewSubItem(_Owner, text);
			_Items.Add(item);
			return item;
		}

		public ListViewSubItem Add(string text, Color foreColor, Color backColor, Font font) {
			ListViewSubItem item = new ListViewSubItem(_Owner, text, foreColor, backColor, font);
			_Items.Add(item);
			return item;
		}

		public void AddRange(ListViewSubItem[] items) {
			foreach (ListViewSubItem item in items) {
				item.SetOwner(_Owner);
				_Items.Add(item);
			}
		}

		/// <summary>
		/// Each string becomes a new subitem with default colors and no font.
		/// </summary>
		public void AddRange(string[] items) {
			foreach (string item_s in items) {
				Add(item_s);
			}
		}

		public void AddRange(string[] items, Color foreColor, Color backColor, Font font) {
			foreach (string item_s in items) {
				Add(item_s, foreColor, backColor, font);
			}
		}

		public void Clear() {
			_Items.Clear();
		}

		public bool Contains(ListViewSubItem subItem) {
			return false;
		}

		/// <summary>
		/// Linear, case-sensitive match on Name; a null key matches any subitem whose Name was
		/// never set.
		/// </summary>
		public virtual bool ContainsKey(string key) {
			foreach (ListViewSubItem subItem in _Items) {
				if (subItem.Name == key) {
					return true;
				}
			}

			return false;
		}

		public IEnumerator GetEnumerator() {
			return _Items.GetEnumerator();
		}

		public int IndexOf(ListViewSubItem subItem) {
			return _Items.IndexOf(subItem);
		}

		/// <summary>
		/// Returns the position of the first Name match, or -1; with names a, b, b and key b the
		/// result is 1.
		/// </summary>
		public virtual int IndexOfKey(string key) {
			int i = 0;

			foreach (ListViewSubItem subItem in _Items) {
				if (subItem.Name == key) {
					return i;
				}
				i++;
			}

			return -1;
		}

		public void Insert(int index, ListViewSubItem item) {
			_Items.Insert(index, item);
		}

		public void Remove(ListViewSubItem item) {
			_Items.Remove(item);
		}

		public void RemoveAt(int index) {
			_Items.RemoveAt(index);
		}

		/// <summary>
		/// Only the first match is removed. Returning straight after Remove keeps the foreach from
		/// continuing over a list it has just changed, which would throw.
		/// </summary>
		public virtual void RemoveByKey(string key) {
			foreach (ListViewSubItem item in _Items) {
				if (item.Name == key) {
					_Items.Remove(item);
					return;
				}
			}
		}

	#endregion Methods
	}

#endregion ListViewSubItemCollection
#region Member variables
	protected Color							_BackColor;
	protected Rectangle						_Bounds;
	protected bool							_Checked;
	protected Font							_Font;
	protected Color							_ForeColor;
	protected int							_ImageIndex;
	protected string						_ImageKey;
	protected DvImageList					_ImageList;
	protected int							_IndentCount;
	/// <summary>
	/// Owning list; null until SetOwner.
	/// </summary>
	protected DvListView					_Owner;
	protected string						_Name;
	protected int							_StateImageIndex;
	protected ListViewSubItemCollection		_SubItems;
	protected object						_Tag;
	protected string						_Text;
	protected string						_ToolTipText;
	protected bool							_UseItemStyleForSubItems;

#endregion Member variables
#region Internal methods

	protected internal void		SetOwner(DvListView owner) {
		_Owner = owner;
	}

	// only for creating CApp data.
	protected internal DvListViewItem (string key, string text, string imageKey, int imageIndex) : this(text, imageIndex, null) {
		// Chains through the text and image-index constructor, then records the key as Name and
		// adds an image key, so both image index and image key end up set.
		_Name = key;
		_ImageKey = imageKey;
	}

#endregion Internal methods
#region Construction

	/// <summary>
	/// Sets every field to a default and creates the subitem collection bound to this row. Every
	/// other constructor chains here, so none starts without a collection. Font stays null here,
	/// which the setter never allows later.
	/// </summary>
	public DvListViewItem() {
		_BackColor = SystemColors.Window;
		_Checked = false;
		_Font = null;
		_ForeColor = SystemColors.ControlText;
		_ImageIndex = -1;
		_ImageKey = null;
		_ImageList = null;
		_IndentCount = 0;
		_Owner = null;
		_Name = null;
		_StateImageIndex = -1;
		_SubItems = new ListViewSubItemCollection(this);
		_Tag = null;
		_Text = null;
		_ToolTipText = null;
		_UseItemStyleForSubItems = true;
	}

	/// <summary>
	/// The cast picks the text overload; a bare null would match the string, string array and
	/// subitem array overloads alike.
	/// </summary>
	public DvListViewItem(ListViewGroup group) : this((string)null, -1, group) {
	}

	public DvListViewItem(string text) : this(text, -1, null) {
	}

	public DvListViewItem(string[] items) : this(items, -1, null) {
	}

	public DvListViewItem(ListViewSubItem[] subItems, int imageIndex) : this(subItems, imageIndex, null) {
	}

	public DvListViewItem(ListViewSubItem[] subItems, string imageKey) : this(subItems, imageKey, null) {
	}

	public DvListViewItem(string text, int imageIndex) : this(text, imageIndex, null) {
	}

	public DvListViewItem(string text, ListViewGroup group) : this(text, -1, group) {
	}

	public DvListViewItem(string text, string imageKey) : this(text, imageKey, null) {
	}

	public DvListViewItem(string[] items, int imageIndex) : this(items, imageIndex, null) {
	}

	public DvListViewItem(string[] items, ListViewGroup group) : this(items, -1, group) {
	}

	public DvListViewItem(string[] items, string imageKey) : this(items, imageKey, null) {
	}

	/// <summary>
	/// Adding through the collection rewires each passed subitem's owner to this row.
	/// </summary>
	public DvListViewItem(ListViewSubItem[] subItems, int imageIndex, ListViewGroup group) : this() {
		foreach (ListViewSubItem item in subItems) {
			_SubItems.Add(item);
		}
		_ImageIndex = imageIndex;
	}

	public DvListViewItem(ListViewSubItem[] subItems, string imageKey, ListViewGroup group) : this() {
		foreach (ListViewSubItem item in subItems) {
			_SubItems.Add(item);
		}
		_ImageKey = imageKey;
	}

	public DvListViewItem(string text, int imageIndex, ListViewGroup group) : this() {
		_Text = text;
		_ImageIndex = imageIndex;
	}

	public DvListViewItem(string text, string imageKey, ListViewGroup group) : this() {
		_Text = text;
		_ImageKey = imageKey;
	}

	/// <summary>
	/// Each string becomes a subitem and Text is left null; for example, items a and b give two
	/// subitems and no Text.
	/// </summary>
	public DvListViewItem(string[] items, int imageIndex, ListViewGroup group) : this() {
		foreach (string item in items) {
			_SubItems.Add(item);
		}
		_ImageIndex = imageIndex;
	}

	public DvListViewItem(string[] items, string imageKey, ListViewGroup group) : this() {
		foreach (string item in items) {
			_SubItems.Add(item);
		}
		_ImageKey = imageKey;
	}

	public DvListViewItem(string[] items, int imageIndex, Color foreColor, Color backColor, Font font) : this(items, imageIndex, foreColor, backColor, font, null) {
	}

	public DvListViewItem(string[] items, string imageKey, Color foreColor, Color backColor, Font font) : this(items, imageKey, foreColor, backColor, font, null) {
	}

	/// <summary>
	/// Colors and font apply to the row only; the subitems made from the strings keep their own
	/// defaults.
	/// </summary>
	public DvListViewItem(string[] items, int imageIndex, Color foreColor, Color backColor, Font font, ListViewGroup group) : this() {
		foreach (string item in items) {
			_SubItems.Add(item);
		}
		_ImageIndex = imageIndex;
		_ForeColor = foreColor;
		_BackColor = backColor;
		_Font = font;
	}

	public DvListViewItem(string[] items, string imageKey, Color foreColor, Color backColor, Font font, ListViewGroup group) : this() {
		foreach (string item in items) {
			_SubItems.Add(item);
		}
		_ImageKey = imageKey;
		_ForeColor = foreColor;
		_BackColor = backColor;
		_Font = font;
	}

#endregion Construction
#region Properties

	public Color	BackColor {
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
	}

	public bool	Checked {
		get {
			return _Checked;
		}
		set {
			_Checked = value;
		}
	}

	/// <summary>
	/// True only when the owning list's FocusedItem is this very instance; an unowned row reports
	/// false.
	/// </summary>
	public bool Focused {
		get {
			if (_Owner != null) {
				if (_Owner.FocusedItem != this) {
					return false;
				}
				return true;
			}
			return false;
		}
		set {}
	}

	/// <summary>
	/// Assigning null stores SystemFonts.DialogFont instead, so once set the font is never null.
	/// </summary>
	public Font	Font {
		get {
			return _Font;
		}
		set {
			if (value == null) {
				_Font = _Font = SystemFonts.DialogFont;
			} else {
				_Font = value;
			}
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

	public ListViewGroup Group {
		get {
			return null;
		}
		set {}
	}

	/// <summary>
	/// Unlike the ImageKey, color and text setters, this one asks the owning list to redraw the
	/// row.
	/// </summary>
	public int ImageIndex {
		get {
			return _ImageIndex;
		}
		set {
			_ImageIndex = value;
			if (_Owner != null) {
				_Owner.RedrawItem(this);
			}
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
			return _ImageList;
		}
	}

	public int IndentCount {
		get {
			return _IndentCount;
		}
		set {
			_IndentCount = value;
		}
	}

	/// <summary>
	/// Does a linear search in the owner's Items on every read. It needs an owner, since _Owner is
	/// read without a null check.
	/// </summary>
	public int Index {
		get {
			return _Owner.Items.IndexOf(this);
		}
	}

	public DvListView DvListView {
		get {
			return _Owner;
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

	public Point Position {
		get {
			return new Point(0, 0);
		}
		set {}
	}

	/// <summary>
	/// Selection lives in the owning list: reads ask its SelectedItems and writes go to
	/// OnItemSelfSelected. Unowned rows read false and ignore writes.
	/// </summary>
	public bool		Selected {
		get {
			if (_Owner == null) {
				return false;
			}
			return _Owner.SelectedItems.Contains(this);
		}
		set {
			if (_Owner != null) {
				_Owner.OnItemSelfSelected(this, value);
			}
		}
	}

	public int StateImageIndex {
		get {
			return _StateImageIndex;
		}
		set {
			_StateImageIndex = value;
		}
	}

	public ListViewSubItemCollection SubItems {
		get {
			return _SubItems;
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

	public string ToolTipText {
		get {
			return _ToolTipText;
		}
		set {
			_ToolTipText = value;
		}
	}

	public bool UseItemStyleForSubItems {
		get {
			return _UseItemStyleForSubItems;
		}
		set {
			_UseItemStyleForSubItems = value;
		}
	}

#endregion Properties
#region Methods

	public void BeginEdit() {}

	public virtual object Clone() {
		return null;
	}

	/// <summary>
	/// Needs an owner, and passes the row's current Index to it.
	/// </summary>
	public virtual void EnsureVisible() {
		_Owner.EnsureVisible(Index);
	}

	public DvListViewItem FindNearestItem(SearchDirectionHint searchDirection) {
		return null;
	}

	public Rectangle GetBounds(ItemBoundsPortion portion) {
		return _Bounds;
	}

	public ListViewSubItem GetSubItemAt(int x, int y) {
		return null;
	}

	/// <summary>
	/// Does nothing when the row has no owner.
	/// </summary>
	public virtual void Remove() {
		if (_Owner != null) {
			_Owner.Items.Remove(this);
		}
	}

	public override string ToString() {
		return null;
	}

#endregion Methods
#region IComparable Members

	/// <summary>
	/// Orders by Text with String.Compare, which is culture-aware and case-sensitive; a null Text
	/// sorts before any string, and two nulls are equal. A null or non-row argument throws
	/// ArgumentException.
	/// </summary>
	public int CompareTo(object obj) {
		DvListViewItem item = obj as DvListViewItem;
		if (item != null)
			return String.Compare(_Text, item.Text);
		else
			throw new ArgumentException("CompareTo(): Object is not a DvListViewItem.");
	}

	#endregion IComparable Members
}
}
