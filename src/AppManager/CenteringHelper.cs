/*
 * Groups atoms by shared parent for group edits: each CenteringItem snapshots an atom's bounding
 * box, and SetBin folds that box into its CenteringBin, which also records the parent's client
 * area and a member count.
 */
using System.Linq;
using System.Drawing;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
	public class CenteringBin
	{
		public CenteringBin( Atom.Atom child )
		{
			Parent = child.Parent;
			if ( Parent != null )
				ClientRect = Parent.ClientRect;
			else
				ClientRect = child.MainWindow.ClientRect;
		}

		public AtomOpen Parent;		// the parent the atoms have in common
		public Rectangle ClientRect;
		public Rectangle ExtentsRect;
		public int Count;
	}

	public class CenteringItem
	{
		public DesignSelection Selection;
		public Atom.Atom Atom;
		public CenteringBin Bin;
		public Rectangle BoundingBox;

		public CenteringItem( DesignSelection selection )
		{
			Selection = selection;
			Atom = selection.Atom;
			Bin = null;
			BoundingBox = Atom.BoundingBox;
		}

		public CenteringItem( Atom.Atom atom )
		{
			Atom = atom;
			Bin = null;
			BoundingBox = Atom.BoundingBox;
		}

		public void SetBin( CenteringBin bin )
		{
			Bin = bin;

			if ( Bin != null )
			{
				// Empty extents mean no member yet, so the first box is taken whole; (0,0,10,10)
				// then (10,10,20,20) give (0,0,30,30).
				if ( Bin.ExtentsRect.IsEmpty )
					Bin.ExtentsRect = BoundingBox;
				else
					Bin.ExtentsRect = Rectangle.Union( Bin.ExtentsRect, BoundingBox );

				Bin.Count++;
			}
		}
	}
}
