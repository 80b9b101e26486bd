/*
 * Applies one reposition command to the atoms in the owner's current selection; the RepositionType
 * given at construction picks the command. Execute dispatches on that type to one helper. The
 * helpers cover z-order moves, sizing to the parent or to the first selected atom, and swapping,
 * alphabetizing or shuffling either placements or child lists. Others center, fill or grid
 * selections grouped into bins by UiOp.BinSelections. Each helper returns false when it did
 * nothing, and only on success does Execute mark the selections dirty, refresh them and report
 * DoneEdit instead of Cancel. The static CanSwap, CanAlphabetize and CanShuffle checks share the
 * two capability masks at the end of the class.
 */
using System;
using System.Collections.Generic;
using PelteMex.Atom;
using PelteMex.Core;
using System.Drawing;

namespace PelteMex.AppManager
{
    using Atom = PelteMex.Atom.Atom;

    public class RepositionOp : Op
    {
        /// <summary>
        /// The command kind fixed at construction; Execute and the sizing and centering helpers all
        /// branch on it again.
        /// </summary>
        protected RepositionType _type;

        #region Constructor and properties

        //***************************************************
        public RepositionOp(DesignMode owner, RepositionType type) : base(owner)
        {
            _type = type;
        }

        //***************************************************
        public override string Name
        {
            // Display name built from the enum member's name, for example "Reposition Center".
            get { return "Reposition " + _type.ToString(); }
        }

        #endregion

        #region Execution

        //*************************************************
        public override OpResult Execute()
        {
            // With no owner there is no selection to act on, so the op cancels before touching
            // anything.
            if (_owner == null)
            {
                return OpResult.Cancel;
            }

            int selectionCnt = _owner.SelectionList.Count;
            bool success = false;

            // An empty selection also cancels, which lets RepositionSingle index SelectionList[0]
            // without a check of its own.
            if (selectionCnt <= 0)
            {
                return OpResult.Cancel;
            }

            // The three centering types share one helper, which reads _type again to decide which
            // axes move.
            if (_type == RepositionType.HCenter ||
                _type == RepositionType.VCenter ||
                _type == RepositionType.Center)
            {
                success = RepositionCenter();
            }
            else if (_type == RepositionType.SwapContents)
            {
                success = RepositionSwap(true);
            }
            else if (_type == RepositionType.SwapPositions)
            {
                success = RepositionSwap(false);
            }
            else if (_type == RepositionType.AlphabetizeContents)
            {
                success = RepositionAlphabetize(true);
            }
            else if (_type == RepositionType.AlphabetizePositions)
            {
                success = RepositionAlphabetize(false);
            }
            else if (_type == RepositionType.ShuffleContents)
            {
                success = RepositionShuffle(true);
            }
            else if (_type == RepositionType.ShufflePositions)
            {
                success = RepositionShuffle(false);
            }
            else if (_type == RepositionType.BringToFront)
            {
                success = BringToFront();
            }
            else if (_type == RepositionType.SendToBack)
            {
                success = SendToBack();
            }
            else if (_type == RepositionType.BringForward)
            {
                success = BringForward();
            }
            else if (_type == RepositionType.SendBackward)
            {
                success = SendBackward();
            }
            else if (_type == RepositionType.FillInParent)
            {
                success = RepositionFill();
            }
            else if (_type == RepositionType.Gridify)
            {
                // Grid cells are spaced by the spray tool's X and Y spacing; the two gridify types
                // differ only in whether the grid spans the bin's extents or the parent's whole
                // client area.
                success = RepositionGridify(_owner.DesignMngr.SprayToolSpacingX,
                                            _owner.DesignMngr.SprayToolSpacingY,
                                            false);
            }
            else if (_type == RepositionType.GridifyInParent)
            {
                success = RepositionGridify(_owner.DesignMngr.SprayToolSpacingX, 
                                            _owner.DesignMngr.SprayToolSpacingY, 
                                            true);
            }
            else if (selectionCnt == 1)
            {
                success = RepositionSingle();
            }
            else
            {
                success = RepositionMultiple();
            }

            // Dirty-marking and refresh run only when a helper changed something; a false result
            // reports Cancel and leaves the selection as it was.
            if (success)
            {
                _owner.MakeSelectionsDirty();
                _owner.SelectionsUpdate();
            }

            return success ? OpResult.DoneEdit : OpResult.Cancel;
        }

        //*************************************************
        protected bool BringToFront()
        {
            // Atoms are processed in selection order, and the helper always reports success, so
            // Execute always refreshes afterwards.
            int selectionCnt = _owner.SelectionList.Count;

            for (int nItem = 0; nItem < selectionCnt; nItem++)
            {
                Atom curAtom = _owner.SelectionList[nItem].Atom;

                curAtom.BringToFront();
            }

            return true;
        }

        //*************************************************
        protected bool SendToBack()
        {
            int selectionCnt = _owner.SelectionList.Count;

            for (int nItem = 0; nItem < selectionCnt; nItem++)
            {
                Atom curAtom = _owner.SelectionList[nItem].Atom;

                curAtom.SendToBack();
            }

            return true;
        }

        //*************************************************
        protected bool BringForward()
        {
            int selectionCnt = _owner.SelectionList.Count;

            for (int nItem = 0; nItem < selectionCnt; nItem++)
            {
                Atom curAtom = _owner.SelectionList[nItem].Atom;

                curAtom.BringUp();
            }

            return true;
        }

        //*************************************************
        protected bool SendBackward()
        {
            int selectionCnt = _owner.SelectionList.Count;

            for (int nItem = 0; nItem < selectionCnt; nItem++)
            {
                Atom curAtom = _owner.SelectionList[nItem].Atom;

                curAtom.SendDown();
            }

            return true;
        }

        //*************************************************
        protected bool RepositionSingle()
        {
            // Execute calls this only when exactly one atom is selected.
            Atom singleAtom = _owner.SelectionList[0].Atom;

            // An atom without a parent has no client rect to size against, so nothing changes.
            if (singleAtom.Parent == null)
            {
                return false;   // Root node is probably selected.
            }

            Rectangle rcBounds = singleAtom.BoundingBox;
            Rectangle rcParentBounds = singleAtom.Parent.ClientRect;

            // The position on the stretched axis is reset to 0 so the atom spans the parent's
            // client area; for example, a parent client width of 300 gives X = 0 and Width = 300,
            // while Y and Height are untouched.
            if (_type == RepositionType.Width)
            {
                rcBounds.X = 0;
                rcBounds.Width = rcParentBounds.Width;
            }
            else if (_type == RepositionType.Height)
            {
                rcBounds.Y = 0;
                rcBounds.Height = rcParentBounds.Height;
            }
            else if (_type == RepositionType.Size)
            {
                rcBounds.X = rcBounds.Y = 0;
                rcBounds.Width = rcParentBounds.Width;
                rcBounds.Height = rcParentBounds.Height;
            }
            else
            {
                // Types other than Width, Height or Size reach here with a single selection and
                // change nothing.
                return false;
            }

            singleAtom.BoundingBox = rcBounds;

            // AfterResize runs after the new box is assigned, so the atom sees its final size.
            singleAtom.AfterResize();

            return true;
        }

        //*************************************************
        protected bool RepositionMultiple()
        {
            // The first selection is the reference size, so at least one other atom must be
            // selected.
            if (_owner.SelectionList.Count < 2)
            {
                return false;
            }

            // Start by using the size of the first selection to set the size of all the others
            int essWidth = 0;
            int essHeight = 0;
            Atom atom = _owner.SelectionList[0].Atom;
            Rectangle boundingBox = atom.BoundingBox;

            if (_type == RepositionType.Width)
            {
                essWidth = boundingBox.Width;
            }
            else if (_type == RepositionType.Height)
            {
                essHeight = boundingBox.Height;
            }
            else if (_type == RepositionType.Size)
            {
                essWidth = boundingBox.Width;
                essHeight = boundingBox.Height;
            }
            else
            {
                // Unrecognized types leave every atom untouched.
                return false;
            }

            // Now iterate through the rest of the selection list and size all other objects to
            // match the width, height, or both.
            for (int nItem = 1; nItem < _owner.SelectionList.Count; nItem++)
            {
                atom = _owner.SelectionList[nItem].Atom;

                // Parentless atoms are skipped because there is no client rect to validate
                // against; the rest of the list is still processed.
                if (atom.Parent == null)
                {
                    continue;
                }

                boundingBox = atom.BoundingBox;
                Rectangle parentBoundingBox = atom.Parent.ClientRect;

                // Only the size changes and X, Y are kept; for example, a reference width of 120
                // applied to a box at (40,10,80,30) gives (40,10,120,30) before validation.
                if (_type == RepositionType.Width)
                {
                    boundingBox.Width = essWidth;
                }
                else if (_type == RepositionType.Height)
                {
                    boundingBox.Height = essHeight;
                }
                else if (_type == RepositionType.Size)
                {
                    boundingBox.Width = essWidth;
                    boundingBox.Height = essHeight;
                }

                // ValidateBoundingBox takes the box by ref together with the parent's client rect,
                // so the assigned box can differ from the reference size.
                Atom.ValidateBoundingBox(ref boundingBox, parentBoundingBox);

                atom.BoundingBox = boundingBox;
            }

            return true;
        }

        //*************************************************
        public static bool CanSwap(List<DesignSelection> selectionList, bool swapContents)
        {
            // Swapping children needs the contents mask (Modifiable plus Swappable); swapping
            // placement needs the position mask (Modifiable plus Movable).
            Capability needed = swapContents ? _contentsCaps : _positionCaps;

            // Exactly two selections are required, and both atoms must pass HasCapability for the
            // needed mask; a third selection makes swapping unavailable.
            if (selectionList.Count == 2 &&
                selectionList[0].Atom.HasCapability(needed) &&
                selectionList[1].Atom.HasCapability(needed))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //*************************************************
        protected bool RepositionSwap(bool swapContents)
        {
            // Returns false, and so Cancel, unless CanSwap accepts the current selection.
            if (!CanSwap(_owner.SelectionList, swapContents))
            {
                return false;
            }

            SwapObjects(_owner.SelectionList[0].Atom, _owner.SelectionList[1].Atom, swapContents);

            return true;
        }

        //*************************************************
        public static void SwapObjects(Atom atom1, Atom atom2, bool swapContents)
        {
            // Both child lists are captured before either SetChildrenList call, so the second call
            // does not read the result of the first.
            if (swapContents)
            {
                List<Atom> list1 = BuildChildList(atom1);
                List<Atom> list2 = BuildChildList(atom2);

                // Only AtomOpen atoms receive a list; if just one of the pair is an AtomOpen, only
                // it gets the other's children, and BuildChildList returns null for an atom
                // without children, so that null is what gets passed.
                if (atom1 is AtomOpen open1)
                {
                    open1.SetChildrenList(list2, false);
                }

                if (atom2 is AtomOpen open2)
                {
                    open2.SetChildrenList(list1, false);
                }
            }
            else
            {
                // Box, grid location, z-order and parent are exchanged; atom1's values are saved
                // first because they are overwritten before atom2 receives them.
                AtomOpen parent1 = atom1.Parent;
                AtomOpen parent2 = atom2.Parent;
                Rectangle rc = atom1.BoundingBox;
                Point gridLoc = atom1.GridLocation;
                int zOrder = atom1.ZOrder;

                atom1.BoundingBox = atom2.BoundingBox;
                atom1.GridLocation = atom2.GridLocation;
                atom1.ZOrder = atom2.ZOrder;
                atom1.Parent = parent2;

                atom2.BoundingBox = rc;
                atom2.GridLocation = gridLoc;
                atom2.ZOrder = zOrder;
                atom2.Parent = parent1;
            }
        }

        //*************************************************
        public static bool CanAlphabetize(List<DesignSelection> selectionList, bool swapContents)
        {
            // Uses the same filter as RepositionAlphabetize: only atoms with non-empty plain text
            // and the needed capability count, and at least two must qualify.
            int selectionCnt = selectionList.Count;

            if (selectionCnt < 2)
            {
                return false;
            }

            Capability needed = swapContents ? _contentsCaps : _positionCaps;
            int movableItemCount = 0;

            for (int nItem = 0; nItem < selectionCnt; nItem++)
            {
                Atom curAtom = selectionList[nItem].Atom;
                string curText = curAtom.GetText(GetTextType.Plain, false, false, false);

                if (curText != null &&
                    curText.Length > 0 &&
                    curAtom.HasCapability(needed))
                {
                    movableItemCount++;
                }
            }

            if (movableItemCount < 2)
            {
                return false;
            }

            return true;
        }

        //*********************************************
        private static List<Atom> BuildChildList(Atom atom)
        {
            // Returns null, not an empty list, for a null atom or one without children; callers
            // pass that null straight on to SetChildrenList.
            if (atom == null || !atom.HasChildren)
            {
                return null;
            }

            List<Atom> atomList = new List<Atom>();

            // An atom that reports children but is not an AtomOpen yields an empty list.
            if (atom is AtomOpen openAtom)
            {
                foreach (Atom childAtom in openAtom.Children)
                {
                    atomList.Add(childAtom);
                }
            }

            return atomList;
        }

        //*{ class/struct
        class AlphaItem
        {
            /// <summary>
            /// Pairs an atom with its plain text, read once at construction so sorting does not
            /// query the atom again.
            /// </summary>
            public Atom Atom;
            public string UserText;

            public AlphaItem(Atom atom)
            {
                Atom = atom;

                if (Atom != null)
                {
                    UserText = Atom.GetText(GetTextType.Plain, false, false, false);
                }
            }
            
            /// <summary>
            /// Items with null text sort before items with text, and two nulls are equal; otherwise
            /// string.CompareTo applies the current culture's comparison.
            /// </summary>
            public static int Compare(AlphaItem item1, AlphaItem item2)
            {
                if (item1.UserText == null)
                {
                    if (item2.UserText == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (item2.UserText == null)
                {
                    return 1;
                }

                return item1.UserText.CompareTo(item2.UserText);
            }
        }
        //*}

        //*{ class/struct
        class AlphaPosition
        {
            /// <summary>
            /// Snapshot of an atom's placement, taken before anything moves, so values can later be
            /// handed to other atoms without reading half-updated state.
            /// </summary>
            public Atom         Atom;
            public AtomOpen     Parent;
            public Point        GridLocation;
            public int          ZOrder;
            public Rectangle    BoundingBox;
            public Rectangle    ScreenRect;

            public AlphaPosition(Atom atom)
            {
                Atom = atom;

                if (Atom != null)
                {
                    Parent = Atom.Parent;
                    GridLocation = Atom.GridLocation;
                    ZOrder = Atom.ZOrder;
                    BoundingBox = Atom.BoundingBox;
                    ScreenRect = Atom.ScreenRect;
                }
            }

            /// <summary>
            /// Null entries sort first; otherwise the order is by screen Y, then screen X, i.e. top
            /// to bottom and then left to right, so screen rects at (50,10) and (10,20) order the
            /// first one first because its Y is smaller.
            /// </summary>
            public static int Compare(AlphaPosition item1, AlphaPosition item2)
            {
                if (item1 == null)
                {
                    if (item2 == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (item2 == null)
                {
                    return 1;
                }

                // Compare Y first, then X
                int yComp = item1.ScreenRect.Y.CompareTo(item2.ScreenRect.Y);

                if (yComp != 0)
                {
                    return yComp;
                }

                int xComp = item1.ScreenRect.X.CompareTo(item2.ScreenRect.X);

                return xComp;

            }
        }
        //*}

        //*************************************************
        protected bool RepositionAlphabetize(bool swapContents)
        {
            int nMax = _owner.SelectionList.Count;

            if (nMax < 2)
            {
                return false;
            }

            // Build list of positional attributes and item aphabletization...
            List<AlphaItem> alphaItems = new List<AlphaItem>();
            List<AlphaPosition> alphaPos = new List<AlphaPosition>();

            Capability needed = swapContents ? _contentsCaps : _positionCaps;

            // Text and placement entries are added for the same qualifying atoms, so both lists
            // have the same count and can be paired by index after sorting.
            for (int nItem = 0; nItem < nMax; nItem++)
            {
                Atom curAtom = _owner.SelectionList[nItem].Atom;
                string curText = curAtom.GetText(GetTextType.Plain, false, false, false);

                if (curText != null &&
                    curText.Length > 0 &&
                    curAtom.HasCapability(needed))
                {
                    alphaItems.Add(new AlphaItem(curAtom));
                    alphaPos.Add(new AlphaPosition(curAtom));
                }
            }

            // Fewer than two qualifying atoms leaves nothing to reorder.
            if (alphaItems.Count < 2)
            {
                return false;
            }

            // Alphabetize the list by atom's text...
            alphaItems.Sort(AlphaItem.Compare);

            // Order he positions by their usage from top to bottom
            alphaPos.Sort(AlphaPosition.Compare);

            // After both sorts, index i pairs the i-th atom alphabetically with the i-th slot in
            // reading order; for example, texts C, A, B at top, middle and bottom end with A's
            // placement, or A's children, at the top.
            if (swapContents)
            {
                // Every child list is captured before any SetChildrenList call, since later calls
                // would otherwise read lists that were already replaced.
                List<List<Atom>> childLists = new List<List<Atom>>();

                nMax = alphaItems.Count;
                for (int nItem = 0; nItem < nMax; nItem++)
                {
                    childLists.Add(BuildChildList(alphaItems[nItem].Atom));
                }

                nMax = alphaPos.Count;
                for (int nItem = 0; nItem < nMax; nItem++)
                {
                    Atom curAtom = alphaItems[nItem].Atom;

                    if (curAtom is AtomOpen sourceOpen)
                    {
                        AtomOpen newOpen = alphaPos[nItem].Atom as AtomOpen;

                        // When the alphabetical atom already occupies its slot, its children stay
                        // put; a slot atom that is not an AtomOpen is skipped.
                        if (newOpen != null && sourceOpen != newOpen)
                        {
                            newOpen.SetChildrenList(childLists[nItem], false);
                        }
                    }
                }
            }
            else 
            {
                nMax = alphaPos.Count;
                for (int nItem = 0; nItem < nMax; nItem++)
                {
                    AlphaItem alphItem = alphaItems[nItem];
                    AlphaPosition alphPos = alphaPos[nItem];

                    // Each atom takes its slot's captured placement, including the parent, so
                    // atoms can move between containers; the snapshots still hold the values from
                    // before this loop.
                    alphItem.Atom.BoundingBox = alphPos.BoundingBox;
                    alphItem.Atom.GridLocation = alphPos.GridLocation;
                    alphItem.Atom.ZOrder = alphPos.ZOrder;
                    alphItem.Atom.Parent = alphPos.Parent;
                }
            }

            return true;
        }

        //*************************************************
        public static bool	CanShuffle(List<DesignSelection> selectionList, bool swapContents)
        {
            // Unlike alphabetizing, no text is required; any two atoms with the needed capability
            // are enough.
            int selectionCnt = selectionList.Count;

            if (selectionCnt < 2)
            {
                return false;
            }

            int movableItemCount = 0;
            Capability needed = swapContents ? _contentsCaps : _positionCaps;

            for (int nItem = 0; nItem < selectionCnt; nItem++)
            {
                Atom curAtom = selectionList[nItem].Atom;

                if (curAtom.HasCapability(needed))
                {
                    movableItemCount++;
                }
            }

            if (movableItemCount < 2)
            {
                return false;
            }

            return true;
        }

        //*************************************************
        protected bool RepositionShuffle(bool swapContents)
        {
            int nMax = _owner.SelectionList.Count;

            if (!CanShuffle(_owner.SelectionList, swapContents))
            {
                return false;
            }

            // Position values we're going to shuffle...
            List<AlphaPosition> alphaPos = new List<AlphaPosition>();

            Capability needed = swapContents ? _contentsCaps : _positionCaps;

            // Uses the same capability filter as CanShuffle, so at least two snapshots are
            // collected here.
            for (int nItem = 0; nItem < nMax; nItem++)
            {
                Atom curAtom = _owner.SelectionList[nItem].Atom;

                if (curAtom.HasCapability(needed))
                {
                    alphaPos.Add(new AlphaPosition(curAtom));
                }
            }

            nMax = alphaPos.Count;

            // Random order for shuffling the positions...
            int[] shuffler = new int[nMax];

            // The shuffler starts as the identity permutation 0..n-1; swapping entries keeps it a
            // permutation, so each snapshot is used exactly once.
            for (int nItem = 0; nItem < nMax; nItem++)
            {
                shuffler[nItem] = nItem;
            }

            Random rand = new Random();

            // Shuffle the positions...
            for (int nPass = 0; nPass < 10000; nPass++)
            {
                // from and to may be equal, and after 10000 random pair swaps the order can still
                // match the original, in which case nothing visibly moves.
                int from = rand.Next(nMax);
                int to = rand.Next(nMax);

                int temp = shuffler[from];
                shuffler[from] = shuffler[to];
                shuffler[to] = temp;
            }

            if (swapContents)
            {
                // Child lists are captured by original index before any reassignment, as in
                // alphabetizing.
                List<List<Atom>> childLists = new List<List<Atom>>();

                for (int nItem = 0; nItem < nMax; nItem++)
                {
                    childLists.Add(BuildChildList(alphaPos[nItem].Atom));
                }

                for (int nItem = 0; nItem < nMax; nItem++)
                {
                    Atom curAtom = alphaPos[nItem].Atom;
                    // Atom i's children go to the atom whose snapshot sits at shuffler[i]; with
                    // shuffler {2,0,1}, atom 0's children move to atom 2.
                    AlphaPosition alphPos = alphaPos[shuffler[nItem]];

                    if (curAtom is AtomOpen sourceOpen)
                    {
                        AtomOpen newOpen = alphPos.Atom as AtomOpen;

                        if (newOpen != null && sourceOpen != newOpen)
                        {
                            newOpen.SetChildrenList(childLists[nItem], false);
                        }
                    }
                }
            }
            else
            {
                for (int nItem = 0; nItem < nMax; nItem++)
                {
                    // Atom i takes the snapshot at shuffler[i]; with shuffler {2,0,1}, atom 0
                    // takes atom 2's old box, grid location, z-order and parent.
                    Atom curAtom = alphaPos[nItem].Atom;
                    AlphaPosition alphPos = alphaPos[shuffler[nItem]];

                    curAtom.BoundingBox = alphPos.BoundingBox;
                    curAtom.GridLocation = alphPos.GridLocation;
                    curAtom.ZOrder = alphPos.ZOrder;
                    curAtom.Parent = alphPos.Parent;
                }
            }

            return true;
        }

        //*************************************************
        protected bool RepositionCenter()
        {
            List<CenteringBin> bins = new List<CenteringBin>();
            List<CenteringItem> items = new List<CenteringItem>();

            // BinSelections fills both lists; each item refers to its bin through Bin, and each
            // bin supplies the ClientRect and ExtentsRect used below.
            UiOp.BinSelections(_owner.SelectionList, bins, items);

            for (int nBin = 0; nBin < bins.Count; nBin++)
            {
                CenteringBin curBin = bins[nBin];
                // The offset moves the extents to the middle of the client area; for example,
                // client width 200, extents X 20 and width 60 give (200-60)/2-20 = 50, so the
                // group's left edge moves to 70.
                float xOffsetToCenterItems = (curBin.ClientRect.Width - curBin.ExtentsRect.Width) / 2 - curBin.ExtentsRect.X;
                float yOffsetToCenterItems = (curBin.ClientRect.Height - curBin.ExtentsRect.Height) / 2 - curBin.ExtentsRect.Y;

                foreach (CenteringItem curItem in items)
                {
                    // Items in other bins, or whose atoms fail the Modifiable and Movable check,
                    // stay put; every item in a bin gets the same offset, so their spacing
                    // relative to each other is kept.
                    if (curItem.Bin != curBin ||
                        !curItem.Atom.HasCapability(Capability.Modifiable | Capability.Movable))
                    {
                        continue;
                    }

                    Rectangle rc = curItem.Atom.BoundingBox;

                    if (_type == RepositionType.Center ||
                        _type == RepositionType.HCenter)
                    {
                        // The int cast truncates toward zero, so adding 0.5 first rounds positive
                        // offsets to the nearest pixel; for example, 49.6 becomes 50.
                        rc.X += (int)(xOffsetToCenterItems + 0.5f);
                    }

                    if (_type == RepositionType.Center ||
                        _type == RepositionType.VCenter)
                    {
                        rc.Y += (int)(yOffsetToCenterItems + 0.5f);
                    }

                    curItem.Atom.BoundingBox = rc;

                    // Labels also get centered horizontal justification for any of the three
                    // centering types, including VCenter.
                    if (curItem.Atom is Label)
                    {
                        Label labelAtom = (Label)curItem.Atom;

                        labelAtom.HorzJust = HorizontalJust.Center;
                    }
                }
            }

            return true;
        }

        //*************************************************
        protected bool RepositionFill()
        {
            List<CenteringBin> bins = new List<CenteringBin>();
            List<CenteringItem> items = new List<CenteringItem>();

            UiOp.BinSelections(_owner.SelectionList, bins, items);

            for (int binItem = 0; binItem < bins.Count; binItem++)
            {
                CenteringBin curBin = bins[binItem];
                RectangleF curBinRect;
                curBinRect = new RectangleF();
                int maxSize = 0;

                for (int ii = 0; ii < items.Count; ii++)
                {
                    CenteringItem curItem = items[ii];

                    if (curItem.Bin != curBin ||
                        !curItem.Atom.HasCapability(Capability.Movable))
                        continue;

                    if (curItem.Atom.MinimumSize <= maxSize)
                        continue;

                    maxSize = curItem.Atom.MinimumSize;
                }

                // The target area is the bin's client rect with its origin reset to 0,0.
                curBinRect = curBin.ClientRect;
                curBinRect.X = curBinRect.Y = 0;

                // The scale factors map the extents onto the target; the 1/items.Count defaults
                // survive only when the extents have zero width or height. For example, a target
                // width of 400 over an extents width of 100 gives xFactor 4.
                float xFactor = (1f / items.Count), yFactor = (1f / items.Count);

                if (curBin.ExtentsRect.Width > 0)
                {
                    xFactor = curBinRect.Width / (curBin.ExtentsRect.Width);
                }

                if (curBin.ExtentsRect.Height > 0)
                {
                    yFactor = curBinRect.Height / (curBin.ExtentsRect.Height);
                }

                for (int ii = 0; ii < items.Count; ii++)
                {
                    CenteringItem curItem = items[ii];

                    if (curItem.Bin != curBin ||
                        !curItem.Atom.HasCapability(Capability.Movable))
                        continue;

                    Rectangle rc = curItem.BoundingBox;

                    float xGrow = 0, yGrow = 0;

                    // An item with zero width or height gets the whole target span times the
                    // factor instead of its own size.
                    if (rc.Width > 0)
                        xGrow = (rc.Width * xFactor);
                    else
                        xGrow = curBinRect.Width * xFactor;

                    if (rc.Height > 0)
                        yGrow = (rc.Height * yFactor);
                    else
                        yGrow = curBinRect.Height * yFactor;

                    // Each item keeps its relative place: its offset from the extents origin is
                    // scaled, so an item at X 30 in extents starting at X 10 with xFactor 4 lands
                    // at 80, and a width of 50 becomes 200.
                    RectangleF newItemRect = new RectangleF(curBinRect.X + ((rc.X - curBin.ExtentsRect.X) * xFactor),
                                                        curBinRect.Y + ((rc.Y - curBin.ExtentsRect.Y) * yFactor),
                                                                    xGrow, yGrow);

                    // Rectangle.Round rounds each float value to the nearest integer.
                    curItem.Atom.BoundingBox = Rectangle.Round(newItemRect);
                }
            }

            return true;
        }

        //*************************************************
        protected bool RepositionGridify(int xSpacing, int ySpacing, bool inParent)
        {
            List<CenteringBin> bins = new List<CenteringBin>();
            List<CenteringItem> items = new List<CenteringItem>();

            UiOp.BinSelections(_owner.SelectionList, bins, items);

            for (int binItem = 0; binItem < bins.Count; binItem++)
            {
                CenteringBin curBin = bins[binItem];
                // BuildGridModel arranges the bin's items into a rows-by-columns array; a null
                // result skips this bin.
                UiOp.GridModelItem[,] gridModel = UiOp.BuildGridModel(items, curBin);

                if (gridModel == null)
                {
                    continue;
                }

                // Dimension 1 is columns and dimension 0 is rows, matching the gridModel[yy, xx]
                // indexing below.
                int xCnt = gridModel.GetUpperBound(1) + 1;
                int yCnt = gridModel.GetUpperBound(0) + 1;
                Rectangle gridRect;

                // In-parent mode spreads the grid over the whole client area from 0,0; otherwise
                // the grid stays within the bin's ExtentsRect.
                if (inParent)
                {
                    gridRect = curBin.ClientRect;
                    gridRect.X = gridRect.Y = 0;
                }
                else
                {
                    gridRect = curBin.ExtentsRect;
                }

                // Cells share the space left after the gaps, truncated by integer division; for
                // example, width 100 with 3 columns and spacing 5 gives (100-10)/3 = 30 per cell
                // and a total of 100.
                int itemWidth = (gridRect.Width - ((xCnt - 1) * xSpacing)) / xCnt;
                int itemHeight = (gridRect.Height - ((yCnt - 1) * ySpacing)) / yCnt;
                int totalWidth = (itemWidth * xCnt) + (xSpacing * (xCnt - 1));
                int totalHeight = (itemHeight * yCnt) + (ySpacing * (yCnt - 1));

                // Stretch extents to fit grid...
                gridRect.X = gridRect.X + ((gridRect.Width - totalWidth) / 2);
                // Half of the space lost to truncation is added to the origin so the grid stays
                // centered; for example, width 101 with a total of 100 leaves 1, and 1/2 = 0
                // pixels of shift.
                gridRect.Y = gridRect.Y + ((gridRect.Height - totalHeight) / 2);

                for (int yy = 0; yy < yCnt; yy++)
                {
                    for (int xx = 0; xx < xCnt; xx++)
                    {
                        UiOp.GridModelItem curItem = gridModel[yy, xx];

                        // A null cell ends its row; any later cells in that row are not placed.
                        if (curItem == null)
                        {
                            break;
                        }

                        // Cell (xx, yy) starts one cell-plus-gap step per column and per row from
                        // the grid origin, and every item becomes exactly one cell in size.
                        curItem.Item.Atom.BoundingBox = new Rectangle(gridRect.X + (xx * (itemWidth + xSpacing)),
                                                                      gridRect.Y + (yy * (itemHeight + ySpacing)),
                                                                      itemWidth,
                                                                      itemHeight);
                    }
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Mask for moving children between atoms: Modifiable plus Swappable.
        /// </summary>
        protected static Capability _contentsCaps = Capability.Modifiable | Capability.Swappable;
        /// <summary>
        /// Mask for exchanging placement: Modifiable plus Movable.
        /// </summary>
        protected static Capability _positionCaps = Capability.Modifiable | Capability.Movable;
	}
}
