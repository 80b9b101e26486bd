using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.WinControls;

namespace PelteMex.AppManager
{
    /// <summary>
    /// This is the spacing center op.  It is in charge of making
    /// user adjustable spacing between selected atoms.
    /// </summary>
    public class SpacingOp : Op
    {
        /// <summary>
        /// The desired spacing type.
        /// </summary>
        protected SpacingType _type;

        /// <summary>
        /// Only atoms that are both modifiable and movable take part in spacing.
        /// </summary>
        static protected Capability _positionCaps = Capability.Modifiable | Capability.Movable;

        /// <summary>
        /// This is the constructor for the spacing op class.  This class
        /// inherits from the base class Op.
        /// </summary>
        /// <param name="owner">The design mode that is responding to an UI callback.</param>
        /// <param name="type">The desired spacing mode.</param>
        public SpacingOp(DesignMode owner, SpacingType type)
            : base(owner)
        {
            _type = type;
        }

        /// <summary>
        /// What name is this op currently associated with?
        /// </summary>
        public override string Name
        {
            get
            {
                // The enum name shows in the op name, for example "Spacing HorzInc".
                return "Spacing " + _type.ToString();
            }
        }

        /// <summary>
        /// Execution method for spacing.  This method validates the pieces needed to do work 
        /// (selection list must have at least 3 objects), then executes the spacing.
        /// </summary>
        /// <returns>The result of the spacing.  This will always be OpResult.DoneEdit if successful.</returns>
        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }
            else if(_owner.SelectionList.Count <= 2)
            {
                return OpResult.Cancel;
            }

            DoSpacing(_type);

            _owner.MakeSelectionsDirty();
            _owner.SelectionsUpdate();

            return OpResult.DoneEdit;
        }

        /// <summary>
        /// This method manages and sorts the selected atoms to determine what specific type
        /// of spacing is occuring.
        /// </summary>
        /// <param name="type">The desired spacing mode.</param>
        protected void DoSpacing(SpacingType type)
        {
            List<CenteringBin> bins = new List<CenteringBin>();
            List<CenteringItem> items = new List<CenteringItem>();
            bool horizontal = false;

            // Any type other than the four Horz types spaces vertically.
            if(type == SpacingType.HorzSame || type == SpacingType.HorzInc || type == SpacingType.HorzDec || type == SpacingType.HorzRemove)
            {
                horizontal = true;
            }

            UiOp.BinSelections(_owner.SelectionList, bins, items);
            // Items are sorted by their left or top edge, so neighbours in the list are neighbours
            // on the page. Items with equal edges compare as 0 and can keep any order.
            items.Sort(
                delegate(CenteringItem a, CenteringItem b)
                {
                    if(horizontal)
                    {
                        if(a.BoundingBox.X < b.BoundingBox.X)
                        {
                            return -1;
                        }
                        if(a.BoundingBox.X > b.BoundingBox.X)
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if(a.BoundingBox.Y < b.BoundingBox.Y)
                        {
                            return -1;
                        }
                        if(a.BoundingBox.Y > b.BoundingBox.Y)
                        {
                            return 1;
                        }
                    }
                    return 0;
                });

            // Each bin is spaced on its own. A bin with fewer than three eligible items is left
            // unchanged even if the whole selection passed the count check.
            for(int i = 0; i < bins.Count; i++)
            {
                CenteringBin bin = bins[i];
                List<CenteringItem> curItems = new List<CenteringItem>();

                for(int j = 0; j < items.Count; j++)
                {
                    CenteringItem item = items[j];

                    if(item.Bin == bin && item.Atom.HasCapability(_positionCaps))
                    {
                        curItems.Add(item);
                    }
                }

                if(curItems.Count >= 3)
                {
                    if(type == SpacingType.HorzSame)
                    {
                        SpacingMakeSame(bin, curItems, horizontal);
                    }
                    else if(type == SpacingType.HorzInc)
                    {
                        SpacingAdjust(curItems, true, horizontal);
                    }
                    else if(type == SpacingType.HorzDec)
                    {
                        SpacingAdjust(curItems, false, horizontal);
                    }
                    else if(type == SpacingType.HorzRemove)
                    {
                        RemoveSpacing(curItems, horizontal);
                    }
                    else if(type == SpacingType.VertSame)
                    {
                        SpacingMakeSame(bin, curItems, horizontal);
                    }
                    else if(type == SpacingType.VertInc)
                    {
                        SpacingAdjust(curItems, true, horizontal);
                    }
                    else if(type == SpacingType.VertDec)
                    {
                        SpacingAdjust(curItems, false, horizontal);
                    }
                    else if(type == SpacingType.VertRemove)
                    {
                        RemoveSpacing(curItems, horizontal);
                    }
                }
            }
        }

        /// <summary>
        /// This method performs the necessary updating to alter the spacing between atoms
        /// in the fashion viewed by the end user.
        /// </summary>
        /// <param name="items">The set of items to operate on.</param>
        /// <param name="inc">A bool value indicating whether or not to increment the
        /// amount of spacing between atoms or decrement it.</param>
        /// <param name="horizontal">A bool value indicating whether or not the atoms are being
        /// spaced horizontal or vertical.  If this is true, then the atoms are horizontal.</param>
        internal void SpacingAdjust(List<CenteringItem> items, bool inc, bool horizontal)
        {
            // The first item stays fixed and item i moves by 5*i, so every gap grows or shrinks by
            // 5. For four items: 0, +5, +10, +15.
            const int increment = 5;
            int incPixels = increment * ((inc) ? 1 : -1);

            for(int i = 1; i < items.Count; i++)
            {
                Atom.Atom curAtom = items[i].Atom;
                Atom.Atom prevAtom = items[i - 1].Atom;

                int newX = curAtom.BoundingBox.X;
                int newY = curAtom.BoundingBox.Y;

                int pixels = incPixels * i;
                if(horizontal)
                {
                    // Horizontal spacing adjust
                    newX += pixels;

                    // A shrink stops at the previous item's far edge, so items never overlap. The
                    // previous item has already moved in this loop.
                    if(newX < prevAtom.BoundingBox.Right)
                    {
                        newX = prevAtom.BoundingBox.Right;
                    }
                }
                else
                {
                    // Vertical spacing adjust
                    newY += pixels;

                    if(newY < prevAtom.BoundingBox.Bottom)
                    {
                        newY = prevAtom.BoundingBox.Bottom;
                    }
                }

                Rectangle newBB = curAtom.BoundingBox;
                newBB.X = newX;
                newBB.Y = newY;
                // The clamp uses the item's parent, so each item must have a parent.
                Atom.Atom.ValidateBoundingBox(ref newBB, curAtom.Parent.ClientRect);
                curAtom.BoundingBox = newBB;
            }
        }

        /// <summary>
        /// This method performs the necessary update to remove all spacing between atoms
        /// in the fashion viewed by the end user.
        /// </summary>
        /// <param name="items">The set of items to operate on.</param>
        /// <param name="horizontal">A bool value indicating whether or not the atoms are being
        /// spaced horizontal or vertical.  If this is true, then the atoms are horizontal.</param>
        internal void RemoveSpacing(List<CenteringItem> items, bool horizontal)
        {
            // The first item stays in place and each later item is placed flush against the one
            // before. Widths 20, 30 and 40 starting at x=100 give x = 100, 120, 150.
            int newX = items[0].BoundingBox.X;
            int newY = items[0].BoundingBox.Y;
            
            for(int i = 0; i < items.Count; i++)
            {
                CenteringItem item = items[i];

                if(horizontal)
                {
                    item.Atom.BoundingBox = 
                        new Rectangle(newX, item.Atom.BoundingBox.Y, 
                                        item.Atom.BoundingBox.Width, 
                                        item.Atom.BoundingBox.Height);
                    newX += item.Atom.BoundingBox.Width;
                }
                else
                {
                    item.Atom.BoundingBox = 
                        new Rectangle(item.Atom.BoundingBox.X, newY, 
                                        item.Atom.BoundingBox.Width, 
                                        item.Atom.BoundingBox.Height);
                    newY += item.Atom.BoundingBox.Height;
                }
            }
        }

        /// <summary>
        /// This method performs the necessary updating to alter the spacing between atoms
        /// so they are equal to one another in the fashion viewed by the end user.
        /// </summary>
        /// <param name="bin">The container of selected atoms.</param>
        /// <param name="items">The set of items to operate on.</param>
        /// <param name="horizontal">A bool value indicating whether or not the atoms are being
        /// spaced horizontal or vertical.  If this is true, then the atoms are horizontal.</param>
        internal void SpacingMakeSame(CenteringBin bin, List<CenteringItem> items, bool horizontal)
        {
            int totalW = 0;
            int totalH = 0;

            for(int i = 0; i < items.Count; i++)
            {
                totalW += items[i].BoundingBox.Width;
                totalH += items[i].BoundingBox.Height;
            }

            // The gap is the bin's free space shared over count-1 gaps. A width of 200 with items
            // totalling 110 across 4 items gives (200-110)/3 = 30. Integer division drops the
            // remainder, so the last item can end short of the bin edge.
            int newSpaceX = (bin.ExtentsRect.Width - totalW) / (items.Count - 1);
            int newSpaceY = (bin.ExtentsRect.Height - totalH) / (items.Count - 1);

            // Items are laid out from the bin's left or top edge, not from the first item's
            // position.
            int curX = bin.ExtentsRect.X;
            int curY = bin.ExtentsRect.Y;

            for(int i = 0; i < items.Count; i++)
            {
                CenteringItem item = items[i];

                if(horizontal)
                {
                    item.Atom.BoundingBox = new Rectangle(curX, item.Atom.BoundingBox.Y, item.Atom.BoundingBox.Width, item.Atom.BoundingBox.Height);
                    curX += item.Atom.BoundingBox.Width + newSpaceX;
                }
                else
                {
                    item.Atom.BoundingBox = new Rectangle(item.Atom.BoundingBox.X, curY, item.Atom.BoundingBox.Width, item.Atom.BoundingBox.Height);
                    curY += item.Atom.BoundingBox.Height + newSpaceY;
                }
            }
        }
    }

    /// <summary>
    /// Deletes every selected atom.
    /// </summary>
    public class DeleteOp : Op
    {
        public DeleteOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Delete";
            }
        }

        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            _owner.SelectionsDelete();
            return OpResult.DoneEdit;
        }
    }

    public class CutOp : Op
    {
        public CutOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Cut";
            }
        }

        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            _owner.ClipboardCutSelections();
            return OpResult.DoneEdit;
        }
    }

    public class CopyOp : Op
    {
        public CopyOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Copy";
            }
        }

        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            _owner.ClipboardCopySelections();
            // Copying leaves the page unchanged, so this returns Done instead of DoneEdit. Copy
            // Style does the same.
            return OpResult.Done;
        }
    }

    public class PasteOp : Op
    {
        public PasteOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Paste";
            }
        }

        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            _owner.ClipboardPaste();
            return OpResult.DoneEdit;
        }
    }

    public class CopyStyleOp : Op
    {
        public CopyStyleOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Copy Style";
            }
        }

        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            _owner.ClipboardCopyStyle();
            return OpResult.Done;
        }
    }

    public class PasteStyleOp : Op
    {
        public PasteStyleOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Paste Style";
            }
        }

        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            _owner.ClipboardPasteStyle();
            return OpResult.DoneEdit;
        }
    }

    public class LockOp : Op
    {
        public LockOp(DesignMode owner) : base(owner)
        {
        }

        public override string Name
        {
            get
            {
                return "Lock";
            }
        }

        /// <summary>
        /// Locks every selected atom and marks it dirty. The atoms stay selected.
        /// </summary>
        public override OpResult Execute()
        {
            if(_owner == null)
            {
                return OpResult.Cancel;
            }

            foreach(DesignSelection sel in _owner.SelectionList)
            {
                sel.Atom.Locked = true;
                _owner.MakeDirty(sel.Atom);
            }
            
            return OpResult.DoneEdit;
        }
    }
}
