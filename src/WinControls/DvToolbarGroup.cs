/*
 * Holds an ordered list of toolbar items and lays them out one after another: in a row when
 * horizontal, in a column when vertical. Each item's margins are added to its size, and the
 * group's padding surrounds all of them. The group's own size is recomputed when items are added
 * or removed and whenever the orientation, padding or minimum size changes; it is raised to
 * MinimumSize if smaller and passed upward through UpdateParentLayout. Draw, HitTest and
 * GetItemPos walk the list in the same order with the same stepping, skipping hidden items, so a
 * position from one matches the others. Mouse moves go to a single hot child in its own
 * coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace PelteMex.WinControls
{
    /// <summary>
    /// A group of toolbar items laid out in a row or a column.
    /// </summary>
    public class DvToolbarGroup : DvToolbarItem, IEnumerable<DvToolbarItem>
    {
        /// <summary>Gets or sets the orientation used when laying out this object and its children.</summary>
        public Orientation Orientation { get { return this._orientation; } set { this._orientation = value; this.UpdateLayout(); } }
        /// <summary>Gets or sets the padding used when laying out this object and its children.</summary>
        public Padding Padding { get { return this._padding; } set { this._padding = value; this.UpdateLayout(); } }
        /// <summary>Gets or sets the minimum size used when laying out this object and its children.</summary>
        public Size MinimumSize { get { return this._minSize; } set { this._minSize = value; this.UpdateLayout(); } }

        /// <summary>Indexer - item by index.</summary>
        public DvToolbarItem this[int index]
        {
            // Out-of-range indexes give null instead of an exception.
            get {
                if (index < 0 || index >= this._items.Count)
                    return null;
                return this._items[index];
            }
        }
        /// <summary>Gets the item count of this object.</summary>
        public int Count { get { return this._items.Count; } }

        /// <summary>
        /// Padding, minimum size and orientation start at their defaults: no padding, no minimum,
        /// and horizontal.
        /// </summary>
        public DvToolbarGroup(): base()
        {
            this._items = new List<DvToolbarItem>();
        }

        #region IEnumerable<DvToolbarItem> Members
        /// <summary>Gets an enumerator.</summary>
        public IEnumerator<DvToolbarItem> GetEnumerator()
        {
            if (this._items == null)
                yield break;
            foreach (DvToolbarItem item in this._items) {
                yield return item;
            }
        }

        #endregion

        #region IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// The base class's result comes first. Then, if recurse is set and a callback is given,
        /// the children are searched depth first in list order and the first match is returned.
        /// </summary>
        public override DvToolbarItem FindItem(DvToolbar.ToolbarItemFindDelegate callback, bool recurse)
        {
            DvToolbarItem item = base.FindItem(callback, recurse);
            if (item != null)
                return item;
            if (!recurse || callback == null)
                return null;
            foreach (DvToolbarItem subItem in this._items) {
                item = subItem.FindItem(callback, recurse);
                if (item != null)
                    return item;
            }
            return null;
        }

        /// <summary>Add an item to the end of the list.</summary>
        /// <param name="item">Item to add.</param>
        /// <returns>Index of the added item.</returns>
        public int Add(DvToolbarItem item)
        {
            this._items.Add(item);
            this.ItemAdded(item);
            return this._items.Count - 1;
        }
        /// <summary>Inserts an item before an item index.</summary>
        /// <param name="index">Index to insert before.</param>
        /// <param name="item">Item to add.</param>
        public void Insert(int index, DvToolbarItem item)
        {
            this._items.Insert(index, item);
            this.ItemAdded(item);
        }
        /// <summary>Internal method to handle common code when an item is added.</summary>
        /// <param name="item">Item that was added.</param>
        protected void ItemAdded(DvToolbarItem item)
        {
            // The child's parent is set first, so a size that depends on the parent's orientation,
            // such as a splitter's, is read against this group.
            item.InternalSetParent(this);
            int w = item.Width + item.Margin.Horizontal;
            int h = item.Height + item.Margin.Vertical;
            // Unlike UpdateLayout, this sums every item, hidden ones too, and only grows the
            // cross-axis size. Example, horizontal with padding 2 on each side: items 20 and 30
            // wide with 1-pixel margins give 4 + 22 + 32 = 58.
            if (this._orientation == Orientation.Vertical) {
                if (w > this.Width - this._padding.Horizontal)
                    this._width = w + this._padding.Horizontal;
                int sumH = this._padding.Vertical;
                foreach (DvToolbarItem sub in this._items)
                    sumH += sub.Height + sub.Margin.Vertical;
                this._height = sumH;
            } else {
                int sumW = this._padding.Horizontal;
                foreach (DvToolbarItem sub in this._items)
                    sumW += sub.Width + sub.Margin.Horizontal;
                this._width = sumW;
                if (h > this.Height - this._padding.Vertical)
                    this._height = h + this._padding.Vertical;
            }
            if (this._width < this._minSize.Width)
                this._width = this._minSize.Width;
            if (this._height < this._minSize.Height)
                this._height = this._minSize.Height;
            this.UpdateParentLayout();
        }

        /// <summary>Removes all items.</summary>
        public void Clear()
        {
            this._items.Clear();
            this.UpdateLayout();
        }
        /// <summary>Removes an item based on an index.</summary>
        /// <param name="i">Index of item to remove.</param>
        public void RemoveAt(int i)
        {
            this._items.RemoveAt(i);
            // Removal rebuilds the size from scratch with UpdateLayout, so the group can shrink.
            this.UpdateLayout();
        }
        /// <summary>Removes an item by reference.</summary>
        /// <param name="item">Item to remove.</param>
        public void Remove(DvToolbarItem item)
        {
            // Matches by reference and removes only the first occurrence; an item not in the list
            // is ignored.
            for (int i = 0; i < this._items.Count; i++) {
                if (this._items[i] == item) {
                    this.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>Causes the group to reposition own items and update own size.</summary>
        public void UpdateLayout()
        {
            // Only visible items count: the stacking axis sums their sizes with margins, and the
            // other axis takes the largest. Example, vertical with no padding: visible items 20x10
            // and 30x12 with 1-pixel margins give width 32 and height 12 + 14 = 26.
            int w = this._padding.Horizontal;
            int h = this._padding.Vertical;
            int extra = 0;
            if (this._orientation == Orientation.Vertical) {
                foreach (DvToolbarItem item in this._items) {
                    if (item.Visible) {
                        int iw = item.Width + item.Margin.Horizontal;
                        int ih = item.Height + item.Margin.Vertical;
                        if (iw > extra)
                            extra = iw;
                        h += ih;
                    }
                }
                w = extra + this._padding.Horizontal;
            } else {
                foreach (DvToolbarItem item in this._items) {
                    if (item.Visible) {
                        int iw = item.Width + item.Margin.Horizontal;
                        int ih = item.Height + item.Margin.Vertical;
                        if (ih > extra)
                            extra = ih;
                        w += iw;
                    }
                }
                h = extra + this._padding.Vertical;
            }

            if (w < this._minSize.Width)
                w = this._minSize.Width;
            if (h < this._minSize.Height)
                h = this._minSize.Height;
            this._width = w;
            this._height = h;
            this.UpdateParentLayout();
        }

        /// <summary>UnChecks (only) checked items in this group.</summary>
        public void UnCheckAll()
        {
            // The setter is called only on items that are currently checked.
            foreach (DvToolbarItem item in this._items) {
                if (item.Checked)
                    item.Checked = false;
            }
        }

        /// <summary>Gets the position of an item.</summary>
        /// <param name="item">Item to get postion of.</param>
        /// <param name="traverse">Traverse up position tree?</param>
        /// <returns>Position of item.</returns>
        public Point GetItemPos(DvToolbarItem item, bool traverse)
        {
            // A null item returns (0, 0) with no traversal. The walk stops at the item and returns
            // its corner inside its margin; an item that is not found or is hidden leaves (0, 0).
            Point retPos = new Point();
            if (item == null)
                return retPos;
            int xpos = this._padding.Left;
            int ypos = this._padding.Top;
            bool isVert = this._orientation == Orientation.Vertical;
            foreach (DvToolbarItem i in this._items) {
                if (i.Visible) {
                    int x = xpos + i.Margin.Left;
                    int y = ypos + i.Margin.Top;
                    if (i == item) {
                        retPos = new Point(x, y);
                        break;
                    }
                    int w = i.Width;
                    int h = i.Height;
                    if (isVert) {
                        ypos = y + h + i.Margin.Bottom;
                    } else {
                        xpos = x + w + i.Margin.Right;
                    }
                }
            }
            // With traverse, the group's own position in its parent is added recursively, so the
            // result is in the outermost group's coordinates.
            if (traverse && this._parent != null) {
                Point add = this._parent.GetItemPos(this, true);
                retPos.X += add.X;
                retPos.Y += add.Y;
            }
            return retPos;
        }

        #region DvToolbarItem members
        public override void Draw(Graphics g, Rectangle rect)
        {
            // Children are placed from rect's corner plus padding, using the same stepping that
            // GetItemPos and HitTest start from (0, 0).
            int xpos = rect.X + this._padding.Left;
            int ypos = rect.Y + this._padding.Top;
            bool isVert = this._orientation == Orientation.Vertical;
            foreach (DvToolbarItem item in this._items) {
                if (item.Visible) {
                    int x = xpos + item.Margin.Left;
                    int y = ypos + item.Margin.Top;
                    int w = item.Width;
                    int h = item.Height;
                    // Items with no width or height, such as a splitter across the row, are
                    // not drawn, but the walk still moves past their margins, as GetItemPos and
                    // HitTest do.
                    if (w > 0 && h > 0) {
                        item.Draw(g, new Rectangle(x, y, w, h));
                    }
                    if (isVert) {
                        ypos = y + h + item.Margin.Bottom;
                    } else {
                        xpos = x + w + item.Margin.Right;
                    }
                }
            }
        }
        /// <summary>
        /// Forgetting the hot child makes the next move over it send OnMouseEnter again.
        /// </summary>
        public override void OnMouseLeave()
        {
            base.OnMouseLeave();
            if (this._hotItem != null) {
                this._hotItem.OnMouseLeave();
                this._hotItem = null;
            }
        }
        public override void OnMouseMove(int x, int y)
        {
            int childX, childY;
            // Only direct children are hit-tested. When the hot child changes, the old one gets
            // OnMouseLeave before the new one gets OnMouseEnter, and each move then goes to the
            // hot child in its own coordinates: with left padding 2 and a first child with left
            // margin 1, x 10 becomes 7.
            DvToolbarItem newHot = this.HitTest(x, y, false, out childX, out childY);
            if (this._hotItem != newHot) {
                if (this._hotItem != null) {
                    this._hotItem.OnMouseLeave();
                }
                this._hotItem = newHot;
                if (this._hotItem != null) {
                    this._hotItem.OnMouseEnter(childX, childY);
                }
            }
            if (this._hotItem != null)
                this._hotItem.OnMouseMove(childX, childY);
        }
        /// <summary>
        /// Coordinates are relative to this group. A hit returns the direct child and the point
        /// relative to it, or, with recurse, whatever the child's own HitTest finds. A miss returns
        /// null and (0, 0). Zero-sized items never contain a point.
        /// </summary>
        public override DvToolbarItem HitTest(int testX, int testY, bool recurse, out int itemX, out int itemY)
        {
            int xpos = this._padding.Left;
            int ypos = this._padding.Top;
            bool isVert = this._orientation == Orientation.Vertical;
            foreach (DvToolbarItem item in this._items) {
                if (item.Visible) {
                    int x = xpos + item.Margin.Left;
                    int y = ypos + item.Margin.Top;
                    int w = item.Width;
                    int h = item.Height;

                    Rectangle bounds = new Rectangle(x, y, w, h);
                    if (bounds.Contains(testX, testY)) {
                        if (recurse)
                            return item.HitTest(testX - x, testY - y, true, out itemX, out itemY);
                        itemX = testX - x;
                        itemY = testY - y;
                        return item;
                    } else {
                        if (isVert) {
                            ypos = y + h + item.Margin.Bottom;
                        } else {
                            xpos = x + w + item.Margin.Right;
                        }
                    }
                }
            }
            itemX = itemY = 0;
            return null;
        }
        #endregion

        #region Protected members
        protected List<DvToolbarItem> _items;
        /// <summary>
        /// The child currently under the mouse, or null.
        /// </summary>
        protected DvToolbarItem _hotItem = null;
        protected Padding _padding;
        protected Orientation _orientation;
        protected Size _minSize;
        #endregion
    }
}
