/*
 * Holds an insertion position as column X, row Y and stacking order Z, built from numbers, a
 * point, or an existing atom's location and z-order, and compared field by field.
 */
using System;
using System.Drawing;

using PelteMex.Atom;

namespace PelteMex
{
	namespace Atom
	{
		public class AtomInsertPos
		{
			public int X;
			public int Y;
			public int Z;

			public int Row
			{
				get { return Y; }
			}

			public int Col
			{
				get { return X; }
			}

			public Point Position
			{
				get { return new Point(X, Y); }
			}
			public AtomInsertPos()
			{
			}

			public AtomInsertPos(int x, int y, int z)
			{
				X = x;
				Y = y;
				Z = z;
			}

			/// <summary>
			/// Without a z-order, 100000 is used, the same value a null atom gets.
			/// </summary>
			public AtomInsertPos(int x, int y)
				: this(x, y, 100000)
			{
			}

			public AtomInsertPos(Point pos, int z)
			{
				X = pos.X;
				Y = pos.Y;
				Z = z;
			}

			public AtomInsertPos(Atom atom)
				: this(atom, atom.Parent)
			{
			}

			/// <summary>
			/// A null atom leaves X and Y at 0. A grid parent gives the atom's grid cell; any other
			/// parent, or none, gives the bounding box corner.
			/// </summary>
			public AtomInsertPos(Atom atom, AtomOpen parent)
			{
				if(atom == null)
				{
					Z = 100000;
					return;
				}

				// the grid location is in Atom coordinates, not screen coordinates. So we're 
				// not using LocalToScreen, or ClientRect.
				if(parent != null && parent.LayoutType == AtomLayoutType.Grid)
				{
					// don't use BoundingBox because it could be transformed.
					X = atom.GridLocation.X;
					Y = atom.GridLocation.Y;
				}
				else
				{
					X = atom.BoundingBox.X;
					Y = atom.BoundingBox.Y;
				}

				Z = atom.ZOrder;
			}

			/// <summary>
			/// Both operands must be non-null, since each one's fields are read directly.
			/// </summary>
			public static bool operator ==(AtomInsertPos pos1, AtomInsertPos pos2)
			{
				return (pos1.X == pos2.X && pos1.Y == pos2.Y && pos1.Z == pos2.Z);
			}

			public static bool operator !=(AtomInsertPos pos1, AtomInsertPos pos2)
			{
				return (pos1.X != pos2.X || pos1.Y != pos2.Y || pos1.Z != pos2.Z);
			}

			/// <summary>
			/// Anything that isn't an AtomInsertPos, null included, falls back to reference
			/// equality.
			/// </summary>
			public override bool Equals(object obj)
			{
				AtomInsertPos other = obj as AtomInsertPos;

				if ((object)other != null)
					return (this == other);

				return base.Equals(obj);
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}
	}
}
