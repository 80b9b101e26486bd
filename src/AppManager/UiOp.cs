/*
 * Supplies the base for interactive design operations plus static helpers they share. The virtual
 * handlers do nothing by default, those returning OpResult giving Continue and SupportDragDrop
 * giving false, so a derived operation overrides only what it handles. For group edits,
 * BinSelections wraps the selection in CenteringItems and bins them by parent;
 * FreeResizeCenteringItems or GroupResizeCenteringItems then compute new rectangles and apply each
 * through DoResize. BuildGridModel orders items top-left first and assigns rows and columns by
 * vertical overlap, returning a two-dimensional array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using System.Drawing.Imaging;

namespace PelteMex.AppManager
{
	public abstract class UiOp : Op
	{
		protected UiOp( DesignMode owner ) : base( owner )
		{
		}

		public virtual void OnDraw( Graphics g )
		{
		}

		public virtual void OnChildTransformChanged( Atom.Atom child, AtomTransformType type )
		{

		}

		public virtual OpResult OnMouseDown( MouseEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnMouseMove( MouseEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnMouseUp( MouseEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnMouseDoubleClick( MouseEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnMouseWheel( MouseEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		// For OnKeyPress(), assign e.Handled = true to prevent the app
		// from getting the OnKeyDown/Up events for this key event
		public virtual OpResult OnKeyPress( KeyPressEventArgs e, ref Op newOp )
		{
			return OpResult.Continue;
		}

		// For OnKeyDown(), assign e.Handled = true to prevent the app
		// from getting the OnKeyPress event for this keystroke.
		public virtual OpResult OnKeyDown( System.Windows.Forms.KeyEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnKeyUp( KeyEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnSysButtonDown( SysButton eBtn, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual bool SupportDragDrop()
		{
			return false;
		}

		public virtual OpResult OnDragEnter( DragEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnDragOver( DragEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnDragDrop( DragEventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnDragLeave( EventArgs e, ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual OpResult OnLostFocus( ref  Op newOp )
		{
			return OpResult.Continue;
		}

		public virtual void Cancel( OpCancelReason reason )
		{
		}

		// Image attributes for drawing objects that are considered
		// selected/marked, at half opacity.
		public static ImageAttributes GhostImageAttributes()
		{
			// create a matrix that alters the alpha of the image
			var matrix = new ColorMatrix( new float[][]{
				new float[]{1,0,0,0,0},
				new float[]{0,1,0,0,0},
				new float[]{0,0,1,0,0},
				new float[]{0,0,0,.5f,0},
				new float[]{0,0,0,0,1}
			} );

			// Only the alpha row departs from identity, halving alpha, so an opaque pixel draws at
			// about half opacity; it applies to bitmaps, and each call returns a new
			// ImageAttributes.
			var attributes = new ImageAttributes();
			attributes.SetColorMatrix( matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );

			return attributes;
		}

		public static Atom.Atom HitTestForParent(
			Atom.Atom parent,
			Point point,
			Capability eCapabilities,
			Atom.Atom dragAtom,
			Atom.Atom.AtomCallbackDelegate eligibleParent )
		{
			if ( parent == null )
				return null;

			Point p = new Point();
			// The requested capabilities are widened to accept children, hit the client rectangle
			// and include disabled atoms; the callback then rejects dragAtom itself, anything
			// eligibleParent refuses when given, and anything that cannot take dragAtom as a
			// child. The point returned in p is discarded.
			return parent.HitTest( point, ref p, eCapabilities | Capability.AcceptChildren |
				Capability.HitTestClientRect | Capability.HitTestAllowDisabled, HitTestContext.Unspecified,
				checkAtom => checkAtom != dragAtom &&
				( eligibleParent == null || eligibleParent( checkAtom ) ) &&
				checkAtom.CanAddChild( dragAtom ) );
		}

		internal static bool BinSelections( DesignSelectionList selectionList,
			List<CenteringBin> bins, List<CenteringItem> items )
		{
			// Null arguments return false with the lists untouched; otherwise items is appended
			// to, not cleared, and any entry that already has a bin is left in it.
			if ( selectionList == null || bins == null || items == null )
				return false;

			// gather all atoms to try to bin
			for ( int i = 0; i < selectionList.Count; i++ )
				items.Add( new CenteringItem( selectionList[i] ) );

			for ( int i = 0; i < items.Count; i++ )
			{
				var item = items[i];
				// An unbinned item opens a new bin, and the inner scan pulls in every
				// still-unbinned item with the same Parent reference, top-level atoms sharing
				// null; A and B under P plus C under Q give two bins, P's with Count 2.
				if ( item.Bin == null )	// not already binned?
				{
					CenteringBin bin = new CenteringBin( item.Atom );
					bins.Add( bin );

					item.SetBin( bin );

					// iterate through rest of selection list and find
					// items that have the same parent and add them to
					// this bin
					for ( int j = 0; j < items.Count; j++ )
					{
						if ( j == i ) //ignore same item in list
							continue;

						var otherItem = items[j];
						if ( otherItem.Bin != null )	// already added?
							continue;

						if ( otherItem.Atom.Parent != item.Atom.Parent )	// new bin
							continue;

						otherItem.SetBin( item.Bin );
					}
				}
			}

			return true;
		}

		/// <summary>
		/// A row seed's height from 5% to 95% forms the band another item must overlap to join its
		/// row in FindWithinThresholdRowCol.
		/// </summary>
		protected static float _rangeStart = 0.05f;
		protected static float _rangeEnd = 0.95f;

		internal static void FreeResizeCenteringItems( List<CenteringItem> items,
			Point offset, ResizeMode resizeMode, bool shiftState )
		{
			Rectangle rect = new Rectangle();
			for ( int i = 0; i < items.Count; i++ )
			{
				var item = items[i];
				Atom.Atom atom = item.Atom;

				// Each sizable item is resized on its own from the box snapshotted when its
				// CenteringItem was built, so a later call starts again from that box rather than
				// compounding.
				if ( atom.HasCapability( Capability.Sizable ) )
				{
					// offset is one local passed by reference, so any change ResizeRect makes to
					// it carries into later items.
					atom.ResizeRect( item.BoundingBox, ref rect, ref offset,
						resizeMode, shiftState );

					DoResize( item.Selection, rect );
				}
			}
		}

		internal static void GroupResizeCenteringItems( List<CenteringBin> bins,
			List<CenteringItem> items, Point offset, ResizeMode resizeMode, bool shiftState )
		{
			for ( int iBin = 0; iBin < bins.Count; iBin++ )
			{
				var bin = bins[iBin];

				// accumulate min size.
				Rectangle rect = new Rectangle();
				// The largest MinimumSize among the bin's sizable members, or 0 when there are
				// none, goes to ResizeRect as the group's minimum size.
				int nMinSize = 0;
				for ( int i = 0; i < items.Count; i++ )
				{
					var item = items[i];

					if ( item.Bin == bin && item.Atom.HasCapability( Capability.Sizable ) )
					{
						if ( item.Atom.MinimumSize > nMinSize )
							nMinSize = item.Atom.MinimumSize;
					}
				}

				// take into account the change in size of the group bounding rect
				Atom.Atom.ResizeRect( bin.ExtentsRect, ref rect, ref offset, resizeMode, shiftState, nMinSize );

				// find out how much the rect has changed
				float fXScale = 1.0f / items.Count;
				float fYScale = 1.0f / items.Count;
				// Each scale is new size over old extents size, so extents 100 wide resized to 200
				// give 2; zero-width or zero-height extents keep the fallback of 1 divided by the
				// item count.
				if ( bin.ExtentsRect.Width > 0 )
					fXScale = rect.Width / (float)bin.ExtentsRect.Width;
				if ( bin.ExtentsRect.Height > 0 )
					fYScale = rect.Height / (float)bin.ExtentsRect.Height;

				// transform each atom in bin
				for ( int i = 0; i < items.Count; i++ )
				{
					var item = items[i];

					if ( item.Bin == bin && item.Atom.HasCapability( Capability.Sizable ) )
					{
						RectangleF atomRect = item.BoundingBox;	// start atom rect

						// find atom's width and height based on atom's initial relationship to bounding rect
						float fAtomWidth;
						// A zero-width or zero-height member takes the group's new width or height
						// times the scale instead.
						if ( atomRect.Width > 0.0f )
							fAtomWidth = atomRect.Width * fXScale; 
						else
							fAtomWidth = rect.Width * fXScale;

						float fAtomHeight;
						if ( atomRect.Height > 0.0f )
							fAtomHeight = atomRect.Height * fYScale;
						else
							fAtomHeight = rect.Height * fYScale;

						// The member's offset from the extents origin is scaled too: extents
						// (0,0,100,50) resized to (0,0,200,50) move a member at (10,10,20,20) to
						// (20,10,40,20), rounded to whole pixels before DoResize.
						RectangleF newAtomRect = new RectangleF(
							rect.X + ( ( atomRect.X - bin.ExtentsRect.X ) * fXScale ),
							rect.Y + ( ( atomRect.Y - bin.ExtentsRect.Y ) * fYScale ),
							fAtomWidth, fAtomHeight );

						// actually perform the resize
						DoResize( item.Selection, Rectangle.Round( newAtomRect ) );
					}
				}
			}
		}

		internal static void DoResize( DesignSelection sel, Rectangle rect )
		{
			// A selection without an atom is ignored; an atom with a parent has rect checked by
			// ValidateBoundingBox against the parent's client rectangle first, while a top-level
			// atom is resized as given.
			if ( sel.Atom == null )
				return;

			if ( sel.Atom.Parent != null )
				Atom.Atom.ValidateBoundingBox( ref rect, sel.Atom.Parent.ClientRect );

			sel.Atom.ResizeBoundingBox( rect );
		}

        /// <summary>
        /// Ties a CenteringItem to a grid cell; indices of -1 mark an item
        /// FindWithinThresholdRowCol has not yet placed.
        /// </summary>
        public class GridModelItem
        {
            public GridModelItem() { }
            public GridModelItem(int rowIdx, int colIdx, CenteringItem inputItem)
            {
                RowIndex = rowIdx;
                ColIndex = colIdx;
                Item = inputItem;
            }
            public int RowIndex { get; set; }
            public int ColIndex { get; set; }
            public CenteringItem Item { get; set; }
        }

        public static GridModelItem[,] BuildGridModel(List<CenteringItem> items, CenteringBin bin)
        {
            // Only members of bin are placed, and none gives a 0 by 0 array. Columns are numbered
            // per row, so the array is as wide as the longest row and cells past a shorter row's
            // end stay null.
            List<GridModelItem> scanItemList = new List<GridModelItem>();
            foreach (var elem in items)
            {
                if (elem.Bin == bin)
                {
                    scanItemList.Add(new GridModelItem(-1, -1, elem));
                }
            }
            if (scanItemList.Count == 0)
            {
                return new GridModelItem[0, 0];
            }
            // After sorting, the first element is the topmost, leftmost item and seeds row 0;
            // later rows follow through recursion.
            scanItemList.Sort(SortTLBR);
            FindWithinThresholdRowCol(scanItemList, scanItemList[0], 0);
            int maxRows = GetMaxRows(scanItemList);
            int maxCols = GetMaxCols(scanItemList);
            GridModelItem[,] tempArray = new GridModelItem[maxRows, maxCols];
            foreach (var scanItem in scanItemList)
            {
                tempArray[scanItem.RowIndex, scanItem.ColIndex] = scanItem;
            }
            return tempArray;
        }

        public static GridModelItem[,] BuildGridModel(List<Atom.Atom> items, bool allowLocked)
        {
            // Works like the bin overload but wraps atoms directly, skipping locked ones unless
            // allowLocked is set; the wrapped items have no Selection or Bin.
            List<GridModelItem> scanItemList = new List<GridModelItem>();
            foreach (var elem in items)
            {
                if (allowLocked || !elem.Locked)
                {
                    scanItemList.Add(new GridModelItem(-1, -1, new CenteringItem(elem)));
                }
            }
            if (scanItemList.Count == 0)
            {
                return new GridModelItem[0, 0];
            }
            scanItemList.Sort(SortTLBR);
            FindWithinThresholdRowCol(scanItemList, scanItemList[0], 0);
            int maxRows = GetMaxRows(scanItemList);
            int maxCols = GetMaxCols(scanItemList);
            GridModelItem[,] tempArray = new GridModelItem[maxRows, maxCols];
            foreach (var scanItem in scanItemList)
            {
                tempArray[scanItem.RowIndex, scanItem.ColIndex] = scanItem;
            }
            return tempArray;
        }

        private static int SortTLBR(GridModelItem item1, GridModelItem item2)
        {
            // Orders by Y, then X, by the sign of the difference: a box at Y 10 sorts before one
            // at Y 20 whatever their X.
            float itemX = item1.Item.BoundingBox.X, itemY = item1.Item.BoundingBox.Y;
            float item2X = item2.Item.BoundingBox.X, item2Y = item2.Item.BoundingBox.Y;
            float yCompare = itemY - item2Y;
            if (yCompare != 0)
            {
                return (int)yCompare;
            }
            return (int)(itemX - item2X);
        }

        private static int GetMaxRows(List<GridModelItem> scanItemList)
        {
            int maxRow = -1;
            foreach (var elem in scanItemList)
            {
                if (elem.RowIndex > maxRow)
                {
                    maxRow = elem.RowIndex;
                }
            }
            return (maxRow + 1);
        }

        private static int GetMaxCols(List<GridModelItem> scanItemList)
        {
            int maxCol = -1;
            foreach (var elem in scanItemList)
            {
                if (elem.ColIndex > maxCol)
                {
                    maxCol = elem.ColIndex;
                }
            }
            return (maxCol + 1);
        }

        private static void FindWithinThresholdRowCol(List<GridModelItem> scanItemList, GridModelItem item, int row)
        {
            if (item == null || scanItemList == null)
            {
                return;
            }
            item.RowIndex = row;
            float itemY = item.Item.BoundingBox.Y;
            float itemHeight = item.Item.BoundingBox.Height;
            // The seed is placed before the scan, so it is not tested against itself. The band is
            // truncated to whole units: a seed at Y 100, height 40 spans 102 to 138.
            float itemYStart = (int)(itemY + (itemHeight * _rangeStart));
            float itemYEnd = (int)(itemY + (itemHeight * _rangeEnd));
            foreach (var scanItem in scanItemList)
            {
                // Only unplaced items are tested, and only on Y, since the band borrows each
                // item's own X and width: an item at Y 130, height 20 overlaps 130 to 138 and
                // joins, while one starting at 140 does not.
                if (scanItem.RowIndex == -1)
                {
                    RectangleF firstRect = scanItem.Item.BoundingBox;
                    RectangleF twentyPercentRect = new RectangleF(firstRect.X, itemYStart, firstRect.Width, itemYEnd - itemYStart);
                    RectangleF intersect = RectangleF.Intersect(firstRect, twentyPercentRect);
                    if (!intersect.IsEmpty)
                    {
                        scanItem.RowIndex = row;
                    }
                }
            }
            // A member starting at or below another member's bottom goes back to unplaced: with a
            // seed at Y 0, height 100 and members at Y 0 and Y 50, both height 20, the one at 50
            // leaves for a later row.
            for (int index = 0; index < scanItemList.Count; ++index)
            {
                if (scanItemList[index].RowIndex == row)
                {
                    for (int parse = 0; parse < scanItemList.Count; ++parse)
                    {
                        if (scanItemList[parse].RowIndex == row && scanItemList[parse] != scanItemList[index])
                        {
                            RectangleF firstRect = scanItemList[index].Item.BoundingBox;
                            RectangleF secondRect = scanItemList[parse].Item.BoundingBox;
                            if (secondRect.Y >= firstRect.Y + firstRect.Height)
                            {
                                scanItemList[parse].RowIndex = -1;
                            }
                        }
                    }
                }
            }
            // A member lying wholly inside another member's box also goes back to unplaced.
            for (int index = 0; index < scanItemList.Count; ++index)
            {
                if (scanItemList[index].RowIndex == row)
                {
                    for (int parse = 0; parse < scanItemList.Count; ++parse)
                    {
                        if (scanItemList[parse].RowIndex == row && scanItemList[parse] != scanItemList[index])
                        {
                            RectangleF firstRect = scanItemList[index].Item.BoundingBox;
                            RectangleF secondRect = scanItemList[parse].Item.BoundingBox;
                            if (firstRect.Contains(secondRect))
                            {
                                scanItemList[parse].RowIndex = -1;
                            }
                        }
                    }
                }
            }
            List<GridModelItem> rowItems = new List<GridModelItem>();
            foreach (var elem in scanItemList)
            {
                if (elem.RowIndex == row)
                {
                    rowItems.Add(elem);
                }
            }
            // Survivors are numbered 0, 1, 2 from left to right; items sent back keep column -1
            // until a later row numbers them.
            if (rowItems.Count > 0)
            {
                rowItems.Sort(delegate (GridModelItem item1, GridModelItem item2)
                {
                    float item1X = item1.Item.BoundingBox.X, item2X = item2.Item.BoundingBox.X;
                    return (int)(item1X - item2X);
                });
                for (int index = 0; index < rowItems.Count; ++index)
                {
                    rowItems[index].ColIndex = index;
                }
            }
            // The first unplaced item in sorted order seeds the next row, so recursion depth grows
            // with the row count; when none is left, the calls end.
            foreach (var elem in scanItemList)
            {
                if (elem.RowIndex == -1)
                {
                    FindWithinThresholdRowCol(scanItemList, elem, row + 1);
                    return;
                }
            }
        }

    }

}
