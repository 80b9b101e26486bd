namespace PelteMex.Atom
{
	/// <summary>
	/// A message window position kept as paragraph index and character offset, which stay
	/// meaningful while the chunks and lines of the text are rebuilt by an edit.
	/// </summary>
	public class MWUndoPosition
	{
		public int ParaIdx { get; private set; }
		public int Offset { get; private set; }

		public MWUndoPosition(TextPosition pos)
		{
			Paragraph para;
			int offset;
			pos.Content.PositionToParaOffset(pos, out para, out offset);
			ParaIdx = pos.ParaIdx;
			Offset = offset;
		}

		/// <summary>
		/// Null when the window no longer has that paragraph.
		/// </summary>
		public TextPosition TextPositionOf(MessageWindow window)
		{
			Paragraph para = window.TextContent.NthParagraph(ParaIdx);
			return para == null ? null : TextContent.ParaOffsetToPosition(para, Offset);
		}
	}
}
