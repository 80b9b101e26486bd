using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a button on a Titan board: its look, its flags, the items drawn
	/// on it and the actions it runs. Buttons refer to each other by their number on the board.
	/// </summary>
	public class TitanButton
	{
		private List<TitanItem> itemList;
		private List<TitanAction> actionList;

		#region Constructor
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TitanButton()
		{
			this.itemList = new List<TitanItem>();
			this.actionList = new List<TitanAction>();
			this.Vertices = new Point[0];
			this.Name = "";
			this.ParentNumber = -1;
			this.WhereNextNumber = -1;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Reads the button from a datafile. The parent and where-next buttons are read as button
		/// numbers (-1 for none), which the board turns into buttons once all are read.
		/// </summary>
		/// <param name="br">The BinaryReader that is wrapping the data buffer</param>
		/// <param name="version">The version of the data file</param>
		public void Read(BinaryReader br, short version)
		{
			this.Name = TitanHelper.ReadPointerString(br);
			// The type comes before the status, which reads differently for each type.
			this.ButtonType = (TitanButtonType)br.ReadInt32();
			this.Flags = br.ReadInt32();
			// Left, top, right and bottom, as the items store them.
			Rectangle position = new Rectangle();
			position.X = br.ReadInt32();
			position.Y = br.ReadInt32();
			position.Width = br.ReadInt32() - position.X;
			position.Height = br.ReadInt32() - position.Y;
			this.BoundingBox = position;
			this.BodyColor = TitanHelper.ReadColor(br);
			this.BorderColor = TitanHelper.ReadColor(br);
			this.Thickness = br.ReadInt32();
			this.Corner = br.ReadInt32();
			this.IsShadowed = br.ReadByte() != 0;
			this.IsHotspot = br.ReadByte() != 0;
			// Freeform outline points, relative to the top left corner of the bounding box; the
			// last point closes the outline on the first.
			int vertexCount = br.ReadInt32();
			this.Vertices = new Point[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				this.Vertices[i] = new Point(br.ReadInt32(), br.ReadInt32());
			}
			this.ParentNumber = br.ReadInt32();
			this.WhereNextNumber = br.ReadInt32();
			this.InCustomSequence = br.ReadByte() != 0;
			this.Sequence = br.ReadInt32();
			this.StopScanType = (TitanStopScanType)br.ReadInt32();
			this.ButtonKey = br.ReadInt32();
			if (br.ReadByte() != 0)
			{
				this.Status = new TitanStatus();
				this.Status.Read(br, this, version);
			}
			short itemCount = br.ReadInt16();
			this.itemList = new List<TitanItem>(itemCount);
			for (short i = 0; i < itemCount; i++)
			{
				this.itemList.Add(TitanItem.CreateAndRead(br, version));
			}
			short actionCount = br.ReadInt16();
			this.actionList = new List<TitanAction>(actionCount);
			for (short i = 0; i < actionCount; i++)
			{
				TitanAction action = new TitanAction();
				action.Read(br, version);
				this.actionList.Add(action);
			}
		}

		/// <summary>
		/// Writes the button into a datafile, in the order Read expects.
		/// </summary>
		/// <param name="bw">The BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the data file</param>
		public void Write(BinaryWriter bw, short version)
		{
			TitanHelper.WritePointerString(bw, this.Name);
			bw.Write((int)this.ButtonType);
			bw.Write(this.Flags);
			bw.Write(this.BoundingBox.X);
			bw.Write(this.BoundingBox.Y);
			bw.Write(this.BoundingBox.X + this.BoundingBox.Width);
			bw.Write(this.BoundingBox.Y + this.BoundingBox.Height);
			TitanHelper.WriteColor(bw, this.BodyColor);
			TitanHelper.WriteColor(bw, this.BorderColor);
			bw.Write(this.Thickness);
			bw.Write(this.Corner);
			TitanHelper.WriteBoolean(bw, this.IsShadowed);
			TitanHelper.WriteBoolean(bw, this.IsHotspot);
			bw.Write(this.VertexCount);
			foreach (Point vertex in this.Vertices)
			{
				bw.Write(vertex.X);
				bw.Write(vertex.Y);
			}
			bw.Write(this.ParentNumber);
			bw.Write(this.WhereNextNumber);
			TitanHelper.WriteBoolean(bw, this.InCustomSequence);
			bw.Write(this.Sequence);
			bw.Write((int)this.StopScanType);
			bw.Write(this.ButtonKey);
			TitanHelper.WriteBoolean(bw, this.Status != null);
			if (this.Status != null)
			{
				this.Status.Write(bw, this, version);
			}
			bw.Write((short)this.ItemCount);
			foreach (TitanItem item in this.itemList)
			{
				item.Write(bw, version);
			}
			bw.Write((short)this.ActionCount);
			foreach (TitanAction action in this.actionList)
			{
				action.Write(bw, version);
			}
		}

		/// <summary>
		/// Checks whether a button flag is set.
		/// </summary>
		public bool HasFlag(TitanButtonFlag flag)
		{
			return (this.Flags & (int)flag) != 0;
		}

		/// <summary>
		/// The text item of the given index, counting text items only; null when there are
		/// fewer.
		/// </summary>
		public TitanTextItem GetTextItem(int index)
		{
			foreach (TitanItem item in this.itemList)
			{
				if (item is TitanTextItem)
				{
					if (index == 0)
					{
						return (TitanTextItem)item;
					}
					index--;
				}
			}
			return null;
		}

		public TitanTextItem GetFirstTextItem()
		{
			return this.GetTextItem(0);
		}

		/// <summary>
		/// The bitmap or metafile item of the given index, counting those only; null when there
		/// are fewer.
		/// </summary>
		public TitanItem GetGraphicItem(int index)
		{
			foreach (TitanItem item in this.itemList)
			{
				if ((item is TitanBitmapItem) || (item is TitanMetafileItem))
				{
					if (index == 0)
					{
						return item;
					}
					index--;
				}
			}
			return null;
		}

		public TitanItem GetFirstGraphicItem()
		{
			return this.GetGraphicItem(0);
		}
		#endregion
		#region Properties
		public string Name { get; set; }

		public bool HasName
		{
			get { return !string.IsNullOrEmpty(this.Name); }
		}

		public TitanButtonType ButtonType { get; set; }

		/// <summary>
		/// The TitanButtonFlag bits of the button.
		/// </summary>
		public int Flags { get; set; }

		/// <summary>
		/// The placement of the button on the board.
		/// </summary>
		public Rectangle BoundingBox { get; set; }

		/// <summary>
		/// The placement of the button in the view.
		/// </summary>
		public Rectangle ViewBoundingBox { get; set; }

		public uint BodyColor { get; set; }

		public uint BorderColor { get; set; }

		/// <summary>
		/// The border thickness; an odd value marks a dashed border.
		/// </summary>
		public int Thickness { get; set; }

		/// <summary>
		/// The corner roundness; 0 is square and a negative value a circle.
		/// </summary>
		public int Corner { get; set; }

		public bool IsShadowed { get; set; }

		public bool IsHotspot { get; set; }

		public Point[] Vertices { get; set; }

		public int VertexCount
		{
			get { return this.Vertices.Length; }
		}

		public bool IsFreeform
		{
			get { return this.VertexCount > 0; }
		}

		/// <summary>
		/// A body of the transparency colour is not drawn.
		/// </summary>
		public bool IsTransparent
		{
			get { return this.BodyColor == Titan.TransparencyColor; }
		}

		public bool IsHidden
		{
			get { return this.HasFlag(TitanButtonFlag.Hidden); }
		}

		public bool IsUnselectable
		{
			get { return this.HasFlag(TitanButtonFlag.Unselectable); }
		}

		/// <summary>
		/// A sprite can be dragged onto a target.
		/// </summary>
		public bool IsMovable
		{
			get { return this.HasFlag(TitanButtonFlag.Sprite); }
		}

		public bool IsTarget
		{
			get { return this.HasFlag(TitanButtonFlag.Target); }
		}

		public int ParentNumber { get; set; }

		public int WhereNextNumber { get; set; }

		/// <summary>
		/// The button this one is grouped in, or null at the top of the board.
		/// </summary>
		public TitanButton ParentButton { get; set; }

		/// <summary>
		/// The first button grouped in this one, or null.
		/// </summary>
		public TitanButton ChildButton { get; set; }

		/// <summary>
		/// The button scanning goes to after this one, or null for the usual order.
		/// </summary>
		public TitanButton WhereNextButton { get; set; }

		public bool IsParent
		{
			get { return this.ChildButton != null; }
		}

		public bool InCustomSequence { get; set; }

		public int Sequence { get; set; }

		public TitanStopScanType StopScanType { get; set; }

		/// <summary>
		/// The key that selects the button, or 0.
		/// </summary>
		public int ButtonKey { get; set; }

		public bool HasButtonKey
		{
			get { return this.ButtonKey != 0; }
		}

		/// <summary>
		/// The text settings of message, preview, prediction, filename and symbolate buttons and
		/// of buttons with a quick label; null for others.
		/// </summary>
		public TitanStatus Status { get; set; }

		public List<TitanItem> ItemList
		{
			get { return this.itemList; }
		}

		public int ItemCount
		{
			get { return this.itemList.Count; }
		}

		public bool HasItems
		{
			get { return this.itemList.Count > 0; }
		}

		public List<TitanAction> ActionList
		{
			get { return this.actionList; }
		}

		public int ActionCount
		{
			get { return this.actionList.Count; }
		}

		public bool HasActions
		{
			get { return this.actionList.Count > 0; }
		}
		#endregion
	}
}
