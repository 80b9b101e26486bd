/*
 * Holds a highlighted span between two text positions with its kind and color, works out which
 * offsets of a given chunk the span covers at a given draw time, and paints a region according to
 * the span's kind.
 */
using System;
using System.Drawing;
using PelteMex.Core;

namespace PelteMex.Atom
{
	public class TextHighlightRange
	{
		public TTSRangeHighlightType highlightType;
		public TextPosition startPos, endPos;
		public Color color;

		public TextHighlightRange(TTSRangeHighlightType hiType, TextPosition start, TextPosition end, Color clr)
		{
			highlightType = hiType;
			startPos = start;
			endPos = end;
			color = clr;
		}

		/// <summary>
		/// All accepts every kind, Editing accepts only TTSRange, and any other draw time accepts
		/// NormalRange, DisplayCopy and Effect.
		/// </summary>
		private bool DrawTimeMatchesHighlightType(HighlightDrawTime drawTime, TTSRangeHighlightType hiType)
		{
			if (drawTime == HighlightDrawTime.All)   //draw anything?
				return true;
			if (drawTime == HighlightDrawTime.Editing)
				return hiType == TTSRangeHighlightType.TTSRange;
			return hiType == TTSRangeHighlightType.NormalRange || hiType == TTSRangeHighlightType.DisplayCopy || hiType == TTSRangeHighlightType.Effect;

		}

		/// <summary>
		/// Returns false with both indices -1 when the draw time excludes this kind, the chunk has
		/// no owning line, paragraph or content, or the range lies wholly before or after the
		/// chunk.
		/// </summary>
		internal bool IntersectsChunk(HighlightDrawTime drawTime, ContentChunk chunk, out int startSel, out int endSel)
		{                                                                             
			if (!DrawTimeMatchesHighlightType(drawTime, highlightType))
			{
				startSel = endSel = -1;
				return false;
			}
			TextLine line = chunk.OwningLine;
			if (line == null)
			{
				startSel = endSel = -1;
				return false;
			}
			Paragraph p = line.OwningParagraph;
			if (p == null)
			{
				startSel = endSel = -1;
				return false;
			}
			TextContent tc = p.OwningContent;
			if (tc == null)
			{
				startSel = endSel = -1;
				return false;
			}

			int chIdx = line.Chunks.IndexOf(chunk);
			if (chIdx < 0)  //should not be???
			{
				startSel = endSel = -1;
				return false;
			}

			// The chunk's start is the line's start position moved to this chunk at offset 0; its
			// end uses the chunk's last index.
			TextPosition chStart = line.StartPositionOf();
			chStart.ChunkIdx = chIdx;
			chStart.InChunkIdx = 0;

			//see if we intersect...
			if (endPos < chStart)
			{
				startSel = endSel = -1;
				return false;
			}
			TextPosition chEnd = new TextPosition(tc, chStart.ParaIdx, chStart.LineIdx, chIdx, chunk.LastIndex());
			if (startPos > chEnd)
			{
				startSel = endSel = -1;
				return false;
			}
			//could be partial within this chunk
			int idxOfLine = p.Lines.IndexOf(line);
			if (idxOfLine < 0)            //should never be case
			{
				startSel = endSel = -1;
				return false;
			}

			int idxOfPara = tc.Paragraphs.IndexOf(p);
			if (idxOfPara < 0)        //should never be case
			{
				startSel = endSel = -1;
				return false;
			}

			// A range starting in an earlier paragraph, line or chunk selects from 0, otherwise
			// from its own offset; e.g. a start at chunk 2 offset 5 gives 0 for chunk 3 and 5 for
			// chunk 2.
			if (startPos.ParaIdx < idxOfPara)
				startSel = 0;
			else if (startPos.LineIdx < idxOfLine)
				startSel = 0;
			else if (startPos.ChunkIdx < chIdx)
				startSel = 0;
			else
				startSel = startPos.InChunkIdx;

			// In the same way, a range ending in a later paragraph, line or chunk selects through
			// the chunk's last index.
			if (endPos.ParaIdx > idxOfPara)
				endSel = chunk.LastIndex();
			else if (endPos.LineIdx > idxOfLine)
				endSel = chunk.LastIndex();
			else if (endPos.ChunkIdx > chIdx)
				endSel = chunk.LastIndex();
			else
				endSel = endPos.InChunkIdx;

			return true;
		}

		public void Draw(AtomDC dc, float x, float y, float wd, float hgt,
										 string text,	//for effect!
										 int idx, int len,		//for effect drawing
										 Font font)	//for effect! (could put font on here too but font may be already specified...)
		{
			switch (highlightType)
			{
				// NormalRange ignores the stored color and fills with the shared
				// TextContent.HighlightColor.
				case TTSRangeHighlightType.NormalRange:
					{
						SolidBrush br = new SolidBrush(TextContent.HighlightColor);
						dc.Graphics.FillRectangle(br, new RectangleF(x, y, wd, hgt));
						br.Dispose();
					}
					break;
				case TTSRangeHighlightType.TTSRange:
					dc.Graphics.FillRectangle(new SolidBrush(color), x, y, wd, hgt);
					break;
				case TTSRangeHighlightType.DisplayCopy:
					dc.Graphics.DrawRectangle(new Pen(color, 2), x, y, wd, hgt);
					break;
				case TTSRangeHighlightType.Effect:
					if (text != null)
					{
						string str;
						// Idx 0 with a negative len draws the whole text, a negative len takes the
						// rest from idx, and otherwise len is clamped; e.g. length 10, idx 7, len
						// 5 draws 3 characters.
						if ((idx == 0) && (len < 0))
							str = text;
						else if (len < 0)
							str = text.Substring(idx);
						else
							str = text.Substring(idx,
								Math.Min(len, text.Length - idx));
						ContentChunk.DrawString(dc, str, font, color, x, y);
					}
					break;
				default:								//unknown type, don't draw
					break;
			}
		}
	}
}
