/*
 * Builds boards in memory and turns them into the byte image that LoadBoard reads: a short version
 * number, then whatever TitanBoard.Write emits for that version. Button, Text and Board fill in
 * the fields every test would otherwise repeat, and Save writes the image at Version to disk.
 */
using System.Drawing;
using System.IO;
using PelteMex.TitanConverter;

namespace PelteMex.Tests.TitanConverter
{
	/// <summary>
	/// Makes old board files for the converter's tests, through the board's own writer.
	/// </summary>
	static class BoardFiles
	{
		/// <summary>
		/// A version LoadBoard accepts; the reading tests show 120 and 103 refused.
		/// </summary>
		public const short Version = 119;

		public static TitanButton Button(string name, int parent, Rectangle box, params TitanAction[] actions)
		{
			TitanButton button = new TitanButton { Name = name, ParentNumber = parent, BoundingBox = box, ButtonType = TitanButtonType.Action, BodyColor = 0xFFFFFFFF, Thickness = 1000 };
			button.ActionList.AddRange(actions);
			return button;
		}

		public static TitanTextItem Text(string text, int left, int top)
		{
			return new TitanTextItem { Text = text, BoundingBox = new Rectangle(left, top, 0, 0), ItemColor = 0xFF000000 };
		}

		public static TitanBoard Board(params TitanButton[] buttons)
		{
			TitanBoard board = new TitanBoard();
			// The background spans 800000 by 600000 board units, which at 96 dots per 100000 units
			// becomes a 768 by 576 page.
			board.BackgroundButton = new TitanButton { ButtonType = TitanButtonType.Dummy, BoundingBox = new Rectangle(0, 0, 800000, 600000), BodyColor = 0xFFC0C0C0 };
			board.ButtonList.AddRange(buttons);
			return board;
		}

		public static byte[] Bytes(TitanBoard board, short version)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(version);
			board.Write(bw, version);
			bw.Flush();
			return stream.ToArray();
		}

		public static string Save(TitanBoard board, string path)
		{
			File.WriteAllBytes(path, Bytes(board, Version));
			return path;
		}
	}
}
