/*
 * Builds boards in memory with BoardFiles, writes them to bytes and reads them back through
 * TitanHelper.LoadBoard. The first test checks that grouping, next-button links, labels, actions,
 * macros and display settings survive the round trip. The second checks that a label's text keeps
 * its characters when its font's character set is 204. The third checks that a board written under
 * a refused version number, one grouped in a loop, or one cut short comes back as null.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using PelteMex.TitanConverter;
using Xunit;

namespace PelteMex.Tests.TitanConverter
{
	public class BoardReadingTests
	{
		[Fact]
		public void ABoardReadsBackItsButtonsGroupsItemsActionsAndMacros()
		{
			// The second argument is the parent's index in the button list, and -1 means no
			// parent; hello and next both name index 0, the group.
			TitanButton group = BoardFiles.Button("group", -1, new Rectangle(100000, 100000, 400000, 300000));
			TitanButton hello = BoardFiles.Button("hello", 0, new Rectangle(150000, 150000, 200000, 100000), new TitanAction(TitanActionEnum.Speak, "Hello there"));
			hello.ItemList.Add(BoardFiles.Text("Hello", 250000, 160000));
			hello.ItemList[0].ItemColor = 0xFF0000FF;
			((TitanTextItem)hello.ItemList[0]).HorizontalAlign = StringAlignment.Center;
			hello.Status = new TitanStatus();
			TitanButton next = BoardFiles.Button("next", 0, new Rectangle(150000, 260000, 200000, 100000));
			next.WhereNextNumber = 1;
			TitanBoard board = BoardFiles.Board(group, hello, next);
			TitanMacro macro = new TitanMacro { Name = "greet" };
			macro.ActionList.Add(new TitanAction(TitanActionEnum.Type, "Hi"));
			board.MacroList.Add(macro);
			board.MessageDisplay.HighlightTime = 250;

			TitanBoard read = TitanHelper.LoadBoard(new MemoryStream(BoardFiles.Bytes(board, BoardFiles.Version)));

			// Enumerating the read board yields an unnamed entry ahead of the buttons, so
			// ButtonList indexes run one lower: buttons[0] is group, buttons[1] is hello and
			// buttons[2] is next, which is why next's WhereNextNumber of 1 resolves to hello.
			Assert.Equal(new[] { "", "group", "hello", "next" }, read.Select(b => b.Name).ToArray());
			TitanButton[] buttons = read.ButtonList.ToArray();
			Assert.Null(buttons[0].ParentButton);
			Assert.Same(buttons[0], buttons[1].ParentButton);
			Assert.Same(buttons[0], buttons[2].ParentButton);
			Assert.Same(buttons[1], buttons[0].ChildButton);
			Assert.True(buttons[0].IsParent);
			Assert.Same(buttons[1], buttons[2].WhereNextButton);
			Assert.Equal(new Rectangle(150000, 150000, 200000, 100000), buttons[1].BoundingBox);
			Assert.Equal("Hello", buttons[1].GetFirstTextItem().Text);
			Assert.Equal(0xFF0000FFu, buttons[1].GetFirstTextItem().ItemColor);
			Assert.NotNull(buttons[1].Status);
			Assert.Null(buttons[2].Status);
			Assert.Equal("Hello there", buttons[1].ActionList.Single().GetString());
			Assert.Equal("greet", read.MacroList.Single().Name);
			Assert.Equal("Hi", read.MacroList.Single().ActionList.Single().GetString());
			Assert.Equal(250, read.MessageDisplay.HighlightTime);

			// At 96 pixels an inch a centred label sits around its anchor, below the button's top.
			read.RecalculateViewCoordinates(0.00096);
			// The scale multiplies board units: 150000 × 0.00096 = 144, 200000 × 0.00096 = 192 and
			// 100000 × 0.00096 = 96, which gives the expected box of 144, 144, 192, 96.
			Rectangle button = buttons[1].ViewBoundingBox;
			Rectangle label = buttons[1].GetFirstTextItem().ViewBoundingBox;
			Assert.Equal(new Rectangle(144, 144, 192, 96), button);
			Assert.True(label.Width > 0 && label.Height > 0);
			// The label's anchor x of 250000 scales to 240, and its anchor y of 160000 scales to
			// 153.6, which reads back as a top of 154.
			Assert.InRange(label.Left + label.Width / 2, 239, 241);
			Assert.Equal(154, label.Top);
		}

		[Fact]
		public void ALabelInAFontOfAnotherCharacterSetReadsBackAsWritten()
		{
			TitanButton button = BoardFiles.Button("privet", -1, new Rectangle(0, 0, 200000, 100000));
			TitanTextItem label = BoardFiles.Text("\u041f\u0440\u0438\u0432\u0435\u0442", 100000, 10000);
			label.Font.CharacterSet = 204;
			button.ItemList.Add(label);

			TitanBoard read = TitanHelper.LoadBoard(new MemoryStream(BoardFiles.Bytes(BoardFiles.Board(button), BoardFiles.Version)));

			Assert.Equal("\u041f\u0440\u0438\u0432\u0435\u0442", read.ButtonList.Single().GetFirstTextItem().Text);
		}

		[Fact]
		public void BoardsOfUnknownVersionsOrGroupedInThemselvesDoNotLoad()
		{
			TitanBoard board = BoardFiles.Board(BoardFiles.Button("a", -1, new Rectangle(0, 0, 10, 10)));
			// Version 119 loads, while the versions written on the next two lines, one above it
			// and one below it, are both refused.
			Assert.NotNull(TitanHelper.LoadBoard(new MemoryStream(BoardFiles.Bytes(board, 119))));
			Assert.Null(TitanHelper.LoadBoard(new MemoryStream(BoardFiles.Bytes(board, 120))));
			Assert.Null(TitanHelper.LoadBoard(new MemoryStream(BoardFiles.Bytes(board, 103))));

			// Button a names index 1 as its parent and b names index 0, so each one groups the
			// other.
			TitanBoard circle = BoardFiles.Board(BoardFiles.Button("a", 1, new Rectangle(0, 0, 10, 10)), BoardFiles.Button("b", 0, new Rectangle(0, 0, 10, 10)));
			Assert.Null(TitanHelper.LoadBoard(new MemoryStream(BoardFiles.Bytes(circle, 119))));

			// Dropping the last three bytes of a good file makes the load fail instead of
			// returning a partial board.
			byte[] cut = BoardFiles.Bytes(board, 119);
			Assert.Null(TitanHelper.LoadBoard(new MemoryStream(cut, 0, cut.Length - 3)));
		}
	}
}
