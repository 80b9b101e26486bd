using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a Titan board: a background button, the buttons on it, the board's
	/// macros and its message display options. After the version the datafile holds the
	/// background button, a count and the buttons, a count and the macros, then the message
	/// display. Enumerating a board gives the background button first, then the other buttons.
	/// </summary>
	public class TitanBoard : IEnumerable<TitanButton>
	{
		private static List<string> warningList = new List<string>();

		#region Constructor
		public TitanBoard()
		{
			this.BackgroundButton = new TitanButton();
			this.ButtonList = new List<TitanButton>();
			this.MacroList = new List<TitanMacro>();
			this.MessageDisplay = new TitanMessage();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Reads the board from a datafile, past its version.
		/// </summary>
		/// <param name="br">The BinaryReader that is wrapping the data buffer</param>
		/// <param name="version">The version of the data file</param>
		public void Read(BinaryReader br, short version)
		{
			this.BackgroundButton.Read(br, version);
			int buttonCount = br.ReadInt32();
			this.ButtonList = new List<TitanButton>(buttonCount);
			for (int i = 0; i < buttonCount; i++)
			{
				TitanButton button = new TitanButton();
				button.Read(br, version);
				this.ButtonList.Add(button);
			}
			// Button numbers become buttons; a parent's child is the first button grouped in it.
			foreach (TitanButton button in this.ButtonList)
			{
				button.ParentButton = this.GetButton(button.ParentNumber);
				button.WhereNextButton = this.GetButton(button.WhereNextNumber);
				if ((button.ParentButton != null) && (button.ParentButton.ChildButton == null))
				{
					button.ParentButton.ChildButton = button;
				}
			}
			// A button grouped in itself, directly or through others, could never be exported.
			foreach (TitanButton button in this.ButtonList)
			{
				int depth = 0;
				for (TitanButton parent = button.ParentButton; parent != null; parent = parent.ParentButton)
				{
					if (++depth > buttonCount)
					{
						throw new Exception("Bad button group");
					}
				}
			}
			int macroCount = br.ReadInt32();
			this.MacroList = new List<TitanMacro>(macroCount);
			for (int i = 0; i < macroCount; i++)
			{
				TitanMacro macro = new TitanMacro();
				macro.Read(br, version);
				this.MacroList.Add(macro);
			}
			this.MessageDisplay.Read(br, version);
		}

		/// <summary>
		/// Writes the board into a datafile, in the order Read expects; the version goes before
		/// it.
		/// </summary>
		/// <param name="bw">The BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the data file</param>
		public void Write(BinaryWriter bw, short version)
		{
			this.BackgroundButton.Write(bw, version);
			bw.Write(this.ButtonList.Count);
			foreach (TitanButton button in this.ButtonList)
			{
				button.Write(bw, version);
			}
			bw.Write(this.MacroCount);
			foreach (TitanMacro macro in this.MacroList)
			{
				macro.Write(bw, version);
			}
			this.MessageDisplay.Write(bw, version);
		}

		private TitanButton GetButton(int number)
		{
			if ((number < 0) || (number >= this.ButtonList.Count))
			{
				return null;
			}
			return this.ButtonList[number];
		}

		/// <summary>
		/// Sets the board scale and works out the view placement of every button and item.
		/// </summary>
		/// <param name="scale">View pixels per board unit</param>
		public void RecalculateViewCoordinates(double scale)
		{
			TitanBoard.Scale = scale;
			foreach (TitanButton button in this)
			{
				button.ViewBoundingBox = TitanBoard.RecalculateCoordinates(button.BoundingBox);
				foreach (TitanItem item in button.ItemList)
				{
					item.RecalculateViewCoordinates(button);
				}
			}
		}

		/// <summary>
		/// Scales a board rectangle into the view. The edges are scaled and rounded, so a line
		/// drawn right to left keeps its negative width.
		/// </summary>
		public static Rectangle RecalculateCoordinates(Rectangle boardRect)
		{
			return Rectangle.FromLTRB(ScaleValue(boardRect.Left), ScaleValue(boardRect.Top),
				ScaleValue(boardRect.Right), ScaleValue(boardRect.Bottom));
		}

		private static int ScaleValue(int value)
		{
			return (int)Math.Round(value * TitanBoard.Scale);
		}

		/// <summary>
		/// The view box of a text item, from the size its text takes in its font. The item's
		/// position is the top of the text and, by its alignment, its left edge, centre or right
		/// edge.
		/// </summary>
		public static Rectangle RecalculateTextCoordinates(TitanTextItem textItem, TitanButton parentButton)
		{
			int left = ScaleValue(textItem.BoundingBox.Left);
			int top = ScaleValue(textItem.BoundingBox.Top);
			Size size = Size.Empty;
			if (!string.IsNullOrEmpty(textItem.Text))
			{
				TitanFont titanFont = textItem.Font;
				FontStyle style = FontStyle.Regular;
				if (titanFont.UseBold)
					style |= FontStyle.Bold;
				if (titanFont.UseItalics)
					style |= FontStyle.Italic;
				if (titanFont.UseUnderline)
					style |= FontStyle.Underline;
				if (titanFont.UseStrikeOut)
					style |= FontStyle.Strikeout;
				string fontName = string.IsNullOrEmpty(titanFont.Name) ? "Arial" : titanFont.Name;
				using (Bitmap bitmap = new Bitmap(1, 1))
				using (Graphics graphics = Graphics.FromImage(bitmap))
				using (Font font = new Font(fontName, Math.Max(1, titanFont.Size), style, GraphicsUnit.Point))
				{
					// Measured in points, then taken to view pixels at the board scale.
					graphics.PageUnit = GraphicsUnit.Point;
					SizeF points = graphics.MeasureString(textItem.Text, font);
					double pixelsPerPoint = TitanBoard.Scale * TitanHelper.UnitsPerInch / 72.0;
					size = new Size((int)Math.Ceiling(points.Width * pixelsPerPoint), (int)Math.Ceiling(points.Height * pixelsPerPoint));
				}
			}
			if (textItem.HorizontalAlign == StringAlignment.Center)
			{
				left -= size.Width / 2;
			}
			else if (textItem.HorizontalAlign == StringAlignment.Far)
			{
				left -= size.Width;
			}
			return new Rectangle(left, top, size.Width, size.Height);
		}

		/// <summary>
		/// Notes a board feature that a file of the chosen version cannot keep.
		/// </summary>
		public static void AddWarning(string warning)
		{
			warningList.Add(warning);
		}

		public IEnumerator<TitanButton> GetEnumerator()
		{
			yield return this.BackgroundButton;
			foreach (TitanButton button in this.ButtonList)
			{
				yield return button;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		#endregion
		#region Properties
		/// <summary>
		/// View pixels per board unit, set by RecalculateViewCoordinates.
		/// </summary>
		public static double Scale { get; set; } = 1.0;

		/// <summary>
		/// The board file's path; its name and folder come from it.
		/// </summary>
		public string FullPath { get; set; }

		public string Name
		{
			get { return Path.GetFileNameWithoutExtension(this.FullPath); }
		}

		public string Folder
		{
			get { return Path.GetDirectoryName(this.FullPath); }
		}

		/// <summary>
		/// The button behind all others, whose items and actions belong to the board itself.
		/// </summary>
		public TitanButton BackgroundButton { get; set; }

		public List<TitanButton> ButtonList { get; set; }

		public List<TitanMacro> MacroList { get; set; }

		public int MacroCount
		{
			get { return this.MacroList.Count; }
		}

		public TitanMessage MessageDisplay { get; set; }

		/// <summary>
		/// Set by the converter when another board opens this one as a popup.
		/// </summary>
		public bool IsPopup { get; set; }

		public bool HasQuickMode { get; set; }

		public bool HasQuickPicture { get; set; }

		public bool HasPreviewDisplay { get; set; }
		#endregion
	}
}
