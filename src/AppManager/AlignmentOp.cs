namespace PelteMex.AppManager
{
	using System.Drawing;
	using PelteMex.Atom;
	using PelteMex.Core;

	/// <summary>
	/// Align Operation
	/// </summary>
	public class AlignmentOp : Op
	{
		/// <summary>
		/// The type of alignment for this op
		/// </summary>
		protected AlignmentType _type;

		/// <summary>
		/// Default construtor
		/// </summary>
		/// <param name="owner">Don't really need this, but its a constant part of all ops,
		/// so we just sent it up.</param>
		public AlignmentOp(DesignMode owner, AlignmentType type) : base(owner)
		{
			_type = type;
		}

		///<inherited from="Op"/>
		public override string Name
		{
			// For example, "Align Left" for AlignmentType.Left.
			get {return "Align " + _type.ToString();}
		}

		/// <summary>
		/// Align Operation
		/// </summary>
		/// <returns>DoneEdit if aligned, otherwise Cancel</returns>
		public override OpResult Execute()
		{
			// Cancel also means nothing was marked dirty or updated.
			if (_owner == null)
				return OpResult.Cancel;

			int sCount = _owner.SelectionList.Count;

			// we have to avoid some bad UI if this op stuff gets called.
			bool ret = false;
			// Grid alignments snap each selected atom on its own, so they run even with an empty
			// selection (the loop then does nothing) and return DoneEdit.
			if (_type == AlignmentType.Grid)
				ret = AlignToGrid(true, false);
			else if (_type == AlignmentType.GridSize)
				ret = AlignToGrid(false, true);
			else if (_type == AlignmentType.GridSizeAndPos)
				ret = AlignToGrid(true, true);
			else
			{
				if (sCount <= 0)
					return OpResult.Cancel;

				// One atom aligns to its parent's client area; several align to the first selected
				// atom.
				if (sCount == 1)
					ret = AlignSingle();
				else
					ret = AlignMultiple();
			}

			if (ret == true)
			{
				_owner.SelectionsUpdate();
				_owner.SetCoordinateText(null);
				_owner.MakeSelectionsDirty();
			}

			if (ret == false)
				return OpResult.Cancel;
			return OpResult.DoneEdit;
		}

		/// <summary>
		/// Align Single
		/// </summary>
		/// <returns>TRUE if alignment was successful, FALSE if not aligned</returns>
		protected bool AlignSingle()
		{
			// if we are not aligning and no atom is selected,
			// we are done
			Atom atom = _owner.SelectionList[0].Atom;
			// An atom with no parent has nothing to align to. Alignment types not listed below
			// leave the rect unchanged but still return true.
			if (atom.Parent == null)
				return false;
			
			// get the bounding box
			Rectangle rect = atom.BoundingBox;
			// align to the left
			if (_type == AlignmentType.Left)
				rect.X = 0;
			// align to the right
			else if (_type == AlignmentType.Right)
				rect.X = atom.Parent.ClientRect.Width - rect.Width;
			// center horizontally
			else if (_type == AlignmentType.HCenter)
				rect.X = (atom.Parent.ClientRect.Width - rect.Width) / 2;
			// align to the top
			else if (_type == AlignmentType.Top)
				rect.Y = 0;
			// align to the bottom
			else if (_type == AlignmentType.Bottom)
				rect.Y = atom.Parent.ClientRect.Height - rect.Height;
			// center vertically
			else if (_type == AlignmentType.VCenter)
				rect.Y = (atom.Parent.ClientRect.Height - rect.Height) / 2;
			// center both horizontally and vertically
			else if (_type == AlignmentType.Center)
			{
				rect.X = (atom.Parent.ClientRect.Width - rect.Width) / 2;
				rect.Y = (atom.Parent.ClientRect.Height - rect.Height) / 2;
			}

			// set the new position
			atom.BoundingBox = rect;
			// we are done
			return true;
		}

		/// <summary>
		/// The first selected atom is the reference and is never moved. All atoms are compared in
		/// screen coordinates, then each is converted into its own parent's client coordinates.
		/// </summary>
		protected bool AlignMultiple()
		{
			// multiple alignments
			// get the alignment spot
			int lineLoc = 0, lineLoc2 = 0;
			Atom curAtom;
			curAtom = _owner.SelectionList[0].Atom;
			
			Rectangle modRect = curAtom.ScreenRect;
			// Right and bottom are stored negated, and negated back in the loop. Example:
			// reference Right 300 gives lineLoc -300; an atom of width 50 gets X = 300 - 50 = 250.
			if (_type == AlignmentType.Left)
				lineLoc = modRect.X;
			// align to the right
			else if (_type == AlignmentType.Right)
				lineLoc = -(modRect.Right);
			// center horizontally
			else if (_type == AlignmentType.HCenter)
				lineLoc = modRect.X + modRect.Width / 2;
			// align to the top
			else if (_type == AlignmentType.Top)
				lineLoc = modRect.Y;
			// align to the bottom
			else if (_type == AlignmentType.Bottom)
				lineLoc = -(modRect.Bottom);
			// center vertically
			else if (_type == AlignmentType.VCenter)
				lineLoc = modRect.Y + modRect.Height / 2;
			// center both horizontally and vertically
			else if (_type == AlignmentType.Center)
			{
				// Center uses both lineLoc and lineLoc2; for example, a rect at X 100 with width
				// 40 gives a centre of 120.
				lineLoc = modRect.X + modRect.Width / 2;
				lineLoc2 = modRect.Y + modRect.Height / 2;
			}

			for (int i = 1; i < _owner.SelectionList.Count; i++)
			{
				curAtom = _owner.SelectionList[i].Atom;
				// Atoms without a parent are skipped. parentOff is always (0,0), so it does not
				// change the results.
				if (curAtom.Parent != null)
				{
					// Helper Geometry: Parent rect is const
					
					// Following use only logic coordiantes

					// get the atom bounds
					modRect = curAtom.ScreenRect;
					// get the parent's bounds
					Rectangle parentRect = curAtom.Parent.ClientRect;
					// create a new guy
					Point parentOff = new Point(0, 0);
					// align to the left
					if (_type == AlignmentType.Left)
						modRect.X = lineLoc - parentOff.X;
					// align to the right
					else if (_type == AlignmentType.Right)
						modRect.X = -(lineLoc) - modRect.Width - parentOff.X;
					// center horizontally
					else if (_type == AlignmentType.HCenter)
						modRect.X = (lineLoc - modRect.Width / 2) - parentOff.X;
					// align to the top
					else if (_type == AlignmentType.Top)
						modRect.Y = lineLoc - parentOff.Y;
					// align to the bottom
					else if (_type == AlignmentType.Bottom)
						modRect.Y = -lineLoc - modRect.Height - parentOff.Y;
					// center vertically
					else if (_type == AlignmentType.VCenter)
						modRect.Y = (lineLoc - modRect.Height / 2) - parentOff.Y;
					// center both horizontally and vertically
					else if (_type == AlignmentType.Center)
					{
						modRect.X = (lineLoc - modRect.Width / 2) - parentOff.X;
						modRect.Y = (lineLoc2 - modRect.Height / 2) - parentOff.Y;
					}
					curAtom.Parent.ScreenToClient(ref modRect);
					// ValidateBoundingBox may adjust the rect against the parent's client rect, so
					// the final position can differ from the aligned line.
					Atom.ValidateBoundingBox(ref modRect, parentRect);
					// set the new position
					curAtom.BoundingBox = modRect;
				}
			} // for (i = 
			return true;
		}
        /// <summary>
        /// Rounds to the nearest grid multiple in screen coordinates. The screen delta is added to
        /// BoundingBox, so this assumes both use the same scale. A GridSize of 0 would divide by
        /// zero.
        /// </summary>
        protected bool AlignToGrid( bool doPos, bool doSize)
        {
            Size gridSize = new Size (_owner.DesignMngr.GridSize, _owner.DesignMngr.GridSize);
            int halfGridSize = _owner.DesignMngr.GridSize / 2;
            int newCoord, deltaX, deltaY;
            Rectangle rect, tmpRect;

            for (int i = 0; i < _owner.SelectionList.Count; i++)
            {
                Atom curAtom = _owner.SelectionList[i].Atom;
                rect = curAtom.ScreenRect;
                // get the bounding box
                tmpRect = curAtom.BoundingBox;
                if (doPos)
                {
                    // With grid 10: X 14 becomes (14+5)/10*10 = 10, and X 15 becomes 20. With
                    // negative X, integer division rounds toward zero, so the result is not the
                    // nearest multiple.
                    newCoord = ((rect.X + halfGridSize) / gridSize.Width) * gridSize.Width;
                    int newCoordY = ((rect.Y + halfGridSize) / gridSize.Height) * gridSize.Height;
                        
                    deltaX = newCoord - rect.X;
                    deltaY = newCoordY - rect.Y;

                    // because offset is in logical units, no more conversion needed 
                    tmpRect.X += deltaX;
                    tmpRect.Y += deltaY;
                }
		
		        if (doSize)
		        {
                    // The size rounds the same way: width 26 with grid 10 becomes 30. A width
                    // below half a grid becomes 0.
                    tmpRect.Width = ((rect.Width + halfGridSize) / gridSize.Width) * gridSize.Width;
                    tmpRect.Height = ((rect.Height + halfGridSize) / gridSize.Height) * gridSize.Height;
                }
                // set the new size/position
                curAtom.BoundingBox = tmpRect;
            }
            return true;
        }
	}
}
