using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class serves as the base class for all items that can be displayed
	/// on a board.
	/// </summary>
	public abstract class TitanItem
	{
		private Rectangle boundingBox;
		private Rectangle viewBoundingBox;
		private short itemFlags;
		private uint itemColor;

		#region Constructor
		/// <summary>
		/// The default constructor.
		/// </summary>
		protected TitanItem()
		{
		}
		#endregion
		#region Methods
		/// <summary>
		/// Reads the item from a datafile.
		/// </summary>
		/// <param name="br">The BinaryReader that is wrapping the data buffer</param>
		/// <param name="version">The version of the data file</param>
		public abstract void Read(BinaryReader br, short version);

		/// <summary>
		/// Writes the item, preceded by its type, into a datafile.
		/// </summary>
		/// <param name="bw">The BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the data file</param>
		public abstract void Write(BinaryWriter bw, short version);

		/// <summary>
		/// Creates a TitanItem of the given type
		/// </summary>
		/// <param name="br">The BinaryReader object</param>
		/// <param name="version">Integer representing the version of the titan board</param>
		public static TitanItem CreateAndRead(BinaryReader br, short version)
		{
			// Type codes are 0 bitmap, 1 text, 2 line, 3 metafile; each subclass writes the same
			// code first in its Write.
			int type = br.ReadInt32();
			TitanItem newTitanItem = null;
			if (type == 0)
			{
				newTitanItem = new TitanBitmapItem();
			}
			else if (type == 1)
			{
				newTitanItem = new TitanTextItem();
			}
			else if (type == 2)
			{
				newTitanItem = new TitanLineItem();
			}
			else if (type == 3)
			{
				newTitanItem = new TitanMetafileItem();
			}
			else
			{
				throw new Exception("Unknown item type");
			}
			newTitanItem.Read(br, version);
			return newTitanItem;
		}

		/// <summary>
		/// Recalculates the view's coordinates for this item based on the 
		/// item's parent button.
		/// </summary>
		/// <param name="parentButton">The button that this item belongs to</param>
		public void RecalculateViewCoordinates(TitanButton parentButton)
        {
			// Text items get their view box from their text layout, and the board box size is
			// derived back from it by dividing by the board scale and rounding to nearest; for
			// example a view width of 250 at scale 2.5 gives 100.
			if (this is TitanTextItem)
			{
				this.ViewBoundingBox = TitanBoard.RecalculateTextCoordinates(this as TitanTextItem, parentButton);
				this.BoundingBox = new Rectangle(this.BoundingBox.Left, this.BoundingBox.Top,
					(int)((this.ViewBoundingBox.Width / TitanBoard.Scale) + 0.5), (int)((this.ViewBoundingBox.Height / TitanBoard.Scale) + .5));
				return;
			}
			this.ViewBoundingBox = TitanBoard.RecalculateCoordinates(this.BoundingBox);
		}

		/// <summary>
		/// Reads in data from a Titan data file.
		/// </summary>
		/// <param name="br">The BinaryReader that is wrapping the data buffer</param>
		/// <param name="version">The version of the data file</param>
		/// <param name="bReadColor">Whether the item has a color or not</param>
		public virtual void Read(BinaryReader br, short version, bool bReadColor)
		{
			// The file stores left, top, right and bottom; width and height are taken as right
			// minus left and bottom minus top, so left 10 and right 30 give width 20.
			Rectangle position;
			position = new Rectangle();
			position.X = br.ReadInt32();
			position.Y = br.ReadInt32();
			position.Width = br.ReadInt32() - position.X;
			position.Height = br.ReadInt32() - position.Y;
			this.BoundingBox = position;

			if (bReadColor)
			{
				this.ItemColor = TitanHelper.ReadColor(br);
			}
			// Item flags are present only from version 118 on.
			if (version >= 118)
			{
				this.Flags = br.ReadInt16();
			}
		}

		/// <summary>
		/// Writes the titan item into a data file.
		/// </summary>
		/// <param name="bw">The BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the data file</param>
		/// <param name="bWriteColor">Whether the item has a color or not</param>
		public virtual void Write(BinaryWriter bw, short version, bool bWriteColor)
		{
			bw.Write(this.BoundingBox.X);
			bw.Write(this.BoundingBox.Y);
			// Converts back to right and bottom edges so the stored form matches what Read
			// expects.
			bw.Write(this.BoundingBox.X + this.BoundingBox.Width);
			bw.Write(this.BoundingBox.Y + this.BoundingBox.Height);
			if (bWriteColor)
			{
				TitanHelper.WriteColor(bw, this.ItemColor);
			}
			if (version >= 118)
			{
				bw.Write(this.Flags);
			}
		}

		/// <summary>
		/// Checks to see if this item is valid.
		/// </summary>
		/// <param name="version">The version of the datafile</param>
		/// <param name="skipWarnings">Whether or not to suppress the warning messages</param>
		/// <returns>False if the conversion must be stopped</returns>
		public virtual bool Validate(short version, bool skipWarnings)
		{
			bool valid = true;
			// Flags that are set cannot be kept before version 118, so the item is marked invalid.
			if ((version < 118) && (this.Flags != 0))
            {
				valid = false;
				TitanBoard.AddWarning("Item flags are not supported");
            }
			return valid;
		}
		#endregion
		#region Properties
		/// <summary>
		/// The placement of the item on the board.
		/// </summary>
		public Rectangle BoundingBox
		{
			get
			{
				return boundingBox;
			}
			set
			{
				boundingBox = value;
			}
		}
		/// <summary>
		/// The placement of the item in the view.
		/// </summary>
		public Rectangle ViewBoundingBox
		{
			get
			{
				return viewBoundingBox;
			}
			set
			{
				viewBoundingBox = value;
			}
		}
		/// <summary>
		/// The item's flags.
		/// </summary>
		public short Flags
		{
			get
			{
				return itemFlags;
			}
			set
			{
				itemFlags = value;
			}
		}
		/// <summary>
		/// The color of the item.
		/// </summary>
		public uint ItemColor
		{
			get
			{
				return itemColor;
			}
			set
			{
				itemColor = value;
			}
		}
		/// <summary>
		/// The anchored value of an item, used for Magnifier content
		/// </summary>
		public bool IsAnchored
		{
			get
			{
				// Bit 16 of the flags holds the anchored state; the setter changes only that bit.
				return ((this.Flags & 16) != 0);
			}
			set
			{
				if (value == true)
				{
					this.Flags = (short)(this.Flags | 16);
				}
				else
				{
					this.Flags = (short)(this.Flags & ~16);
				}
			}
		}
		#endregion
	}
}
