using System;
using System.Collections.Generic;
using System.Drawing;

using PelteMex.Core;

// Logically, this is quite similar to a TextChunk, but there are
// extensions because:
// 1. We need to be able to remember the line's location so that we use it
//    to remove or create more TextLines for a given paragraph.
// 2. The drawing operation is a bit trickier in that if there are multiple
//    chunks on the line, that must also be done by position.

namespace PelteMex.Atom
{
	public class TextLine : System.IDisposable
	{
		private Paragraph _paragraph;
		private List<ContentChunk> _chunks;
        private bool _disposed = false;

		public Paragraph OwningParagraph
		{
			get { return _paragraph; }
			set { _paragraph = value; }
		}

		public List<ContentChunk> Chunks
		{
			get { return _chunks; }
		}

        private TextLine()
        {
            // No default constructor!
        }

        public TextLine(Paragraph para, string markedUpText)
		{
			_paragraph = para;
			_chunks = new List<ContentChunk>();
			InsertText(markedUpText, null);
		}

		public TextLine DeepCopyOf()
		{
			int	i;

            // The copy starts from an empty line, since null text inserts nothing. Each copied
            // chunk is then pointed at the new line so later edits do not reach this one.
            TextLine newLine = new TextLine(_paragraph, null);
			if (this._chunks != null)
			{
				for (i = 0;  i < _chunks.Count; i++)
				{
                    ContentChunk newChunk = _chunks[i].DeepCopyOf();
                    newChunk.OwningLine = newLine;
                    newLine.Chunks.Add(newChunk);
				}
			}
			return newLine;
		}

        // Inserts text at the indicated position.  Returns the position
        // just after the end of the inserted text.  ipos == null means at
        // the end of the line.
        // The text can contain embedded markup, in which case things get
        // more complicated...
        public TextPosition InsertText(string text, TextPosition ipos)
        {
            if (text == null || text.Length == 0)
            {
                // A new TextPosition is returned rather than ipos itself, so callers never share
                // the caller's position object.
                return ipos == null ? null : new TextPosition(ipos);
            }

            TextPosition newEnd = new TextPosition(ipos);
            TextFormatting format = null;
            SpeechStyle style = null;
            do
            {
                // This consumes plain text up to the next tag from text. When nothing remains,
                // text is left null, which ends the loop.
                string plainText = TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.AnyTag, true, ref text);
                if (plainText != null && plainText.Length > 0)
                {
                    // insert this text
                    newEnd = InsertPlainText(newEnd, plainText, format, style);
                }

                if (text != null)
                {
                    // parse the tag and set the insertion format/attributes
                    TextMarkupTag tag = TextMarkupTag.ParseOne(ref text);
                    // Tags do not insert text. They change the format and style that the following
                    // plain text will use, or they insert a chunk and move the position past it.
                    newEnd = ProcessMarkup(tag, newEnd, ref format, ref style);
                    // Markup that ends exactly at the line's end also sets the paragraph's
                    // end-of-paragraph format and style. Text typed there later then inherits
                    // them.
                    if (text == null && newEnd == EndPositionOf())
                    {
                        _paragraph.SetEndParaFormat(format, style);
                    }
                }
            } while (text != null);

            // This is checked again after the loop, because a final plain run may also leave the
            // position at the line's end.
            if (_paragraph != null && format != null && newEnd == EndPositionOf())
            {
                _paragraph.SetEndParaFormat(format, style);
            }

            return newEnd;
        }

        private TextPosition InsertPlainText(TextPosition pos,
            string plainText, TextFormatting format, SpeechStyle style)
        {
            // Two main issues:
            // 1. If the position is inside an existing chunk and
            //    the text has the same format, just insert text within the chunk.
            // 2. If the insert point is between two text chunks and
            //    the text has the same format as one of them, just add
            //    the text to that chunk.  Arrange to do so in a way that
            //    preserves undo.

            ContentChunk	chunk = ChunkAtPosition(pos);
            TextChunk		txtChunk = chunk as TextChunk;

            TextChunk	prevTxtChunk = PrecedingTextChunk(pos);
            // When the preceding chunk is a symbol button, word and non-word text must not be
            // merged into it. HandleForSymbolate may insert a separate chunk and end the insert
            // here. It may also turn a lone "_" into a space and let the normal path continue.
            if (HandleForSymbolate(ref pos, ref plainText, format, style,
                    txtChunk, prevTxtChunk))
            {
                return pos;
            }

            // Text is appended to the preceding chunk only when the insert point is at index 0 of
            // a chunk, its format matches or none was given, and its style matches by reference.
            // Whitespace-only text is never merged, so spaces get chunks of their own.
            if (prevTxtChunk != null && !IsAllWhite(plainText) &&
                (format == null || format == prevTxtChunk.TextFormat) &&
                style == prevTxtChunk.TheSpeechStyle)
            {
                prevTxtChunk.AppendText(plainText);
                return pos;
            }

            // Inserting inside an existing chunk keeps one chunk when format and style match or
            // are unspecified. Whitespace-only text still gets a new chunk.
            if (txtChunk != null && !IsAllWhite(plainText) &&
                (format == null || format == chunk.TextFormat) &&
                (style == null || style == chunk.TheSpeechStyle))
            {
                pos = txtChunk.InsertText(plainText, pos);
                return pos;
            }

            // Create a new text chunk and insert it.
            EndOfParaChunk existingEOPChunk = null;
            if (format == null)
            {
                // With no explicit format, the new chunk copies the format of the chunk at the
                // insert point rather than sharing that object.
                format = new TextFormatting(TextFormatAt(pos));
            }
            else
            {
                // Not inserting into an existing chunk, but we are
                // supplying a format for the new chunk.
                // If we are inserting before the EndOfParaChunk, and
                // applying the same formatting as for the line, then
                // set the ParagraphFormatting for the paragraph to the
                // new format, because this is an obvious intentional
                // change to that formatting.
                existingEOPChunk = ChunkAtPosition(pos) as EndOfParaChunk;
                // Inserting explicitly formatted text right before the end-of-paragraph marker
                // also gives the marker that format. The paragraph's trailing format then follows
                // the intentional change.
                if (existingEOPChunk != null)
                {
                    existingEOPChunk.TextFormat = new TextFormatting(format);
                }
            }

            if (style == null)
            {
                style = SpeechStyle.Copy(SpeechStyleAt(pos));
            }

            ContentChunk	newChunk;
            // When the content always symbolates, new text becomes a symbol button chunk instead
            // of plain text.
            if (OwningParagraph != null && OwningParagraph.OwningContent != null &&
                OwningParagraph.OwningContent.AlwaysSymbolate)
            {
                newChunk = new SymButtonChunk(this, format, style, plainText, null, -1);
            }
            else
            {
                newChunk = new TextChunk(this, format, style, plainText);
            }

            // When inserting inside a splittable chunk, the tail moves to the next slot. The new
            // chunk then goes between the two halves, and the position ends at index 0 of the
            // chunk after it.
            if (chunk.CanSplit() && pos.InChunkIdx != 0)
            {
                // split chunk at inChunkIdx
                ContentChunk	chunk2 = chunk.SplitAt(pos);
                pos.ChunkIdx++;

                // Insert chunk2 at index chunkIdx + 1
                _chunks.Insert(pos.ChunkIdx, chunk2);
            }
            // Insert newChunk at chunkIdx
            _chunks.Insert(pos.ChunkIdx, newChunk);
            pos.ChunkIdx++;
            pos.InChunkIdx = 0;

            return pos;
        }

        private bool IsAllWhite(string plainText)
        {
            if (String.IsNullOrEmpty(plainText))
                return false;

            for (int i = 0; i < plainText.Length; i++)
            {
                if (!Char.IsWhiteSpace(plainText[i]))
                    return false;
            }

            return true;
        }

        private bool HandleForSymbolate(ref TextPosition pos, ref string plainText, TextFormatting format, SpeechStyle style, TextChunk textChunk, TextChunk prevTextChunk)
        {            
            if (prevTextChunk != null && prevTextChunk is SymButtonChunk)
            {
                // A lone underscore after a symbol button is the space markup. It is treated as a
                // plain space, and the normal insert path handles it.
                if (plainText.Length == 1 && plainText[0] == '_')
                {
                    // Treat the space markup as a plain space.
                    plainText = " ";
                    return false;
                }
                else
                {
                    bool script = IsWord(prevTextChunk.Text);
                    bool typing = IsWord(plainText);
                    // A new chunk is made only when the word-ness of the preceding symbol text and
                    // of the new text differ. When they agree, false lets the caller merge or
                    // insert as usual.
                    if (script != typing)
                    {
                        // Only attempt branch merging for word continuation.
                        // Or, coalesce if the new chunk doesn't match the format of the previous.
                        EndOfParaChunk existingEOPChunk = null;
                        if (format == null)
                        {
                            format = new TextFormatting(TextFormatAt(pos));
                        }
                        else
                        {
                            // Not inserting into an existing chunk, but we are
                            // supplying a format for the new chunk.
                            // If we are inserting before the EndOfParaChunk, and
                            // applying the same formatting as for the line, then
                            // set the ParagraphFormatting for the paragraph to the
                            // new format, because this is an obvious intentional
                            // change to that formatting.
                            existingEOPChunk = ChunkAtPosition(pos) as EndOfParaChunk;
                            if (existingEOPChunk != null)
                            {
                                existingEOPChunk.TextFormat = new TextFormatting(format);
                            }
                        }

                        if (style == null)
                        {
                            style = SpeechStyle.Copy(SpeechStyleAt(pos));
                        }
                        SymButtonChunk newChunk = new SymButtonChunk(this, format, style, plainText, null, -1);

                        // Insert newChunk at chunkIdx
                        _chunks.Insert(pos.ChunkIdx, newChunk);
                        pos.ChunkIdx++;
                        pos.InChunkIdx = 0;

                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsWord(string s)
        {
            if (s == null) return false;

            for (int i = 0; i < s.Length; i++)
            {
                if (LWData.LWDataManager.IsWordCharacter(s[i]))
                    return true;
            }

            return false;
        }

        private TextChunk PrecedingTextChunk(TextPosition pos)
        {
            // Only an insert point at index 0 of a chunk has a preceding chunk to merge into.
            if (pos.InChunkIdx > 0)
            {
                return null;
            }

            if (pos.LineIdx == 0 && pos.ChunkIdx == 0)
            {
                return null;
            }

            ContentChunk	chunk;
            if (pos.ChunkIdx > 0)
            {
                chunk = NthChunk(pos.ChunkIdx - 1);
            }
            else
            {
                // At chunk 0 the preceding chunk is the last one of the previous line in the same
                // paragraph. This assumes pos.LineIdx indexes this paragraph's lines.
                TextLine	prevLine = _paragraph.Lines[pos.LineIdx - 1];
                if (prevLine.Chunks.Count == 0)
                {
                    return null;
                }

                chunk = prevLine.Chunks[prevLine.Chunks.Count - 1];
            }

            return chunk as TextChunk;
        }

        internal TextPosition InsertChunk (ContentChunk newChunk, TextPosition ipos)
        {
            TextPosition pos = new TextPosition (ipos);

            ContentChunk chunk = ChunkAtPosition (pos);
            // A split is made only when pos is strictly inside the chunk, so the new chunk can sit
            // between the halves.
            SplitIfNeeded (pos, chunk);

            // The inserted chunk's format is copied onto the end-of-paragraph marker, which keeps
            // the marker from being merged into the next paragraph.
            if (chunk is EndOfParaChunk)
            {
                // Prevent it being assimilated into next paragraph
                chunk.TextFormat = newChunk.TextFormat;
            }

            // After a split the insert slot is the one after the head piece.
            if (pos.InChunkIdx > 0)
            {
                pos.ChunkIdx++;
            }
            _chunks.Insert (pos.ChunkIdx, newChunk);
            newChunk.OwningLine = this;
            pos.InChunkIdx = newChunk.LastIndex ();

            // The returned position is the one after the inserted chunk's last index, as reported
            // by the owning content.
            return _paragraph.OwningContent.NextPosition (pos);
        }

        private TextPosition ProcessMarkup(TextMarkupTag tag, TextPosition pos,
            ref TextFormatting format, ref SpeechStyle style)
        {
            if (tag.IsChunkMaker())
            {
                // When the content strips speech, speech-style chunk tags are dropped entirely.
                if (!SuppressChunkType(tag))
                {
                    // A chunk-making tag with no format in effect takes the format of the chunk at
                    // the insert point. The chunk receives copies, so the running format and style
                    // stay unshared.
                    if (format == null)
                    {
                        // This chunk may need the format of the preceding
                        // text chunk or the closest plain text chunk.
                        format = TextFormatAt(pos);
                    }
                    ContentChunk	newChunk;
                    TextContent	content = FindContent();
                    bool showCodes = content != null && content.ShowCode;
                    newChunk = tag.MakeChunk(this, new TextFormatting(format),
                        SpeechStyle.Copy(style), showCodes);
                    if (newChunk != null)
                    {
                        return InsertChunk(newChunk, pos);
                    }
                }
            }
            else if (tag.IsTextFormatting())
            {
                if (format == null)
                {
                    format = TextFormatAt(pos);
                }
                format = CombineTagWithFormat(tag, format);
            }
            else if (tag.IsSpeechStyle())
            {
                if (style == null)
                {
                    // The style at the position is only the starting point.
                    // CombineTagWithSpeechStyle returns a new object, so the chunk's own style is
                    // not modified.
                    style = SpeechStyleAt(pos);
                }
                style = CombineTagWithSpeechStyle(tag, style);
            }
            else if (tag.IsContentScope())
            {
                tag.ApplyToContent(_paragraph.OwningContent);
            }

            return new TextPosition(pos);
        }

        private bool SuppressChunkType (TextMarkupTag tag)
        {
            return tag.TagType == TextMarkupTagType.SpeechStyle &&
                OwningParagraph != null && OwningParagraph.OwningContent != null &&
                OwningParagraph.OwningContent.StripSpeech;
        }

        private TextContent FindContent ()
        {
            if (_paragraph == null) return null;
            return _paragraph.OwningContent;
        }

        private static TextFormatting CombineTagWithFormat(TextMarkupTag tag,
            TextFormatting inFormat)
        {
            TextFormatting	tagFormat = new TextFormatting (inFormat);
            switch (tag.TagType)
            {
                case TextMarkupTagType.Face:
                    tagFormat.FontDescr.Name = tag.StringValue;
                    break;
                case TextMarkupTagType.PointSize:
                    tagFormat.FontDescr.PtSize = tag.FloatValue;
                    break;
                case TextMarkupTagType.Bold:
                    tagFormat.FontDescr.SetStyleAttribute(FontStyle.Bold,
                        tag.BoolValue);
                    break;
                case TextMarkupTagType.Italic:
                    tagFormat.FontDescr.SetStyleAttribute(FontStyle.Italic,
                        tag.BoolValue);
                    break;
                case TextMarkupTagType.Strike:
                    tagFormat.FontDescr.SetStyleAttribute(FontStyle.Strikeout,
                        tag.BoolValue);
                    break;
                case TextMarkupTagType.Underline:
                    tagFormat.FontDescr.SetStyleAttribute(FontStyle.Underline,
                        tag.BoolValue);
                    break;
                case TextMarkupTagType.Color:
                    tagFormat.TheColor = tag.ColorValue;
                    break;
                case TextMarkupTagType.BkgColor:
                    tagFormat.BackgroundColor = tag.ColorValue;
                    break;
            }

            return tagFormat;
        }

        private SpeechStyle CombineTagWithSpeechStyle(TextMarkupTag tag,
            SpeechStyle inStyle)
        {
            // A null incoming style starts from a default style, so the first speech tag in a run
            // still works.
            SpeechStyle	tagStyle = inStyle == null ? new SpeechStyle() :
                new SpeechStyle(inStyle);
            switch (tag.TagType)
            {
                case TextMarkupTagType.Voice:
                    tagStyle.HasVoice = true;
                    tagStyle.Voice = tag.StringValue;
                    break;

                case TextMarkupTagType.Volume:
                    tagStyle.HasVolume = true;
                    tagStyle.Volume = tag.IntValue;
                    break;

                case TextMarkupTagType.Speed:
                    tagStyle.HasSpeed = true;
                    tagStyle.Speed = tag.IntValue;
                    break;

                case TextMarkupTagType.Pitch:
                    tagStyle.HasPitch = true;
                    tagStyle.Pitch = tag.IntValue;
                    break;

                case TextMarkupTagType.Emph:
                    tagStyle.HasEmphasis = tag.BoolValue;
                    break;

                case TextMarkupTagType.Spell:
                    tagStyle.HasSpell = tag.BoolValue;
                    break;
                case TextMarkupTagType.Context:
                    tagStyle.HasContextType = true;
                    tagStyle.ContextType = tag.MPIContextValue;
                    break;
                // End tags only clear the Has flag. The old value stays in the style but is
                // ignored.
                case TextMarkupTagType.EndContext:
                    tagStyle.HasContextType = false;
                    break;
                case TextMarkupTagType.EndPitch:
                    tagStyle.HasPitch = false;
                    break;
                case TextMarkupTagType.EndSpeed:
                    tagStyle.HasSpeed = false;
                    break;
                case TextMarkupTagType.EndVoice:
                    tagStyle.HasVoice= false;
                    break;
                case TextMarkupTagType.EndVolume:
                    tagStyle.HasVolume = false;
                    break;
            }

            return tagStyle;
        }

        private static bool TagDoesntChangeFormat(TextMarkupTag tag, TextFormatting format)
        {
            switch (tag.TagType)
            {
                case TextMarkupTagType.Face:
                    return format.FontDescr.Name == tag.StringValue;

                case TextMarkupTagType.PointSize:
                    return format.FontDescr.PtSize == tag.FloatValue;

                case TextMarkupTagType.Bold:
                    return format.FontDescr.GetStyleAttribute(FontStyle.Bold) == tag.BoolValue;

                case TextMarkupTagType.Italic:
                    return format.FontDescr.GetStyleAttribute(FontStyle.Italic) == tag.BoolValue;

                case TextMarkupTagType.Strike:
                    return format.FontDescr.GetStyleAttribute(FontStyle.Strikeout) == tag.BoolValue;

                case TextMarkupTagType.Underline:
                    return format.FontDescr.GetStyleAttribute(FontStyle.Underline) == tag.BoolValue;

                case TextMarkupTagType.Color:
                    return format.TheColor == tag.ColorValue;

                case TextMarkupTagType.BkgColor:
                    return format.BackgroundColor == tag.ColorValue;
            }

            return true;
        }

        // At the specified position, if the position is at a valid split point
        // in a splittable chunk, then split the chunk.
        private void SplitIfNeeded(TextPosition pos, ContentChunk chunk)
        {
            if (chunk.CanSplit() &&
                pos.InChunkIdx != 0 && pos.InChunkIdx <= chunk.LastIndex())
            {
                // split chunk at inChunkIdx
                ContentChunk	chunk2 = chunk.SplitAt(pos);
                // Insert chunk2 at index chunkIdx + 1
                _chunks.Insert(pos.ChunkIdx + 1, chunk2);
            }
        }

        private ContentChunk ChunkAtPosition(TextPosition pos)
        {
            return NthChunk(pos.ChunkIdx);
        }

        public void DeleteText(TextPosition pos1, TextPosition pos2)
        {
            if (pos1 == null)
            {
                pos1 = StartPositionOf();
            }

            if (pos2 == null)
            {
                pos2 = EndPositionOf();
            }

            ContentChunk	firstChunk = ChunkAtPosition(pos1);
            if (firstChunk == null)
            {
                throw new ArgumentException("Bad position in TextLine.DeleteText");
            }

            bool	bDeleted;
            // When both ends are in one chunk, only that chunk is touched, and it is removed if
            // the range spans it entirely.
            if (pos1.ChunkIdx == pos2.ChunkIdx)
            {
                DeleteFromChunk(firstChunk, pos1, pos2, out bDeleted);
                EnsureOneChunk();
                return;
            }

            ContentChunk	lastChunk = ChunkAtPosition(pos2);
            if (lastChunk == null)
            {
                throw new ArgumentException("Bad position in TextLine.DeleteText");
            }

            // remove chunks between firstChunk and lastChunk
            if (pos2.ChunkIdx - pos1.ChunkIdx > 1)
            {
                _chunks.RemoveRange(pos1.ChunkIdx + 1,
                    pos2.ChunkIdx - (pos1.ChunkIdx + 1));
            }

            // The first chunk loses everything from pos1 to its end. If that empties it out, the
            // whole chunk is removed.
            DeleteFromChunk(firstChunk, pos1, null, out bDeleted);
            // pos2's chunk index is rebased to where the last chunk now sits. That is pos1's index
            // if the first chunk vanished, and the slot after it otherwise.
            if (bDeleted)
            {
                pos2.ChunkIdx = pos1.ChunkIdx;
            }
            else
            {
                pos2.ChunkIdx = pos1.ChunkIdx + 1;
            }
            DeleteFromChunk(lastChunk, null, pos2, out bDeleted);
            EnsureOneChunk();
        }

        public void EnsureOneChunk()
        {
        }

        private void DeleteFromChunk(ContentChunk chunk, TextPosition pos1,
            TextPosition pos2, out bool bDeleted)
        {
            if (pos1 == null && pos2 == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.DeleteFromChunk");
            }

            // When pos1 is null the range starts at the chunk's beginning, so pos2 gives the
            // chunk's index.
            int chunkIdx = (pos1 == null) ? pos2.ChunkIdx : pos1.ChunkIdx;
            if (SpansWholeChunk(chunk, pos1, pos2))
            {
                _chunks.RemoveAt(chunkIdx);
                bDeleted = true;
                return;
            }

            bDeleted = false;
            if (pos1 == null)
            {
                chunk.DeleteText(0, pos2.InChunkIdx);
                return;
            }

            if (pos2 == null)
            {
                chunk.DeleteText(pos1.InChunkIdx, chunk.LastIndex());
                return;
            }

            chunk.DeleteText(pos1.InChunkIdx, pos2.InChunkIdx);
        }

        private static bool SpansWholeChunk (ContentChunk chunk,
            TextPosition pos1, TextPosition pos2)
        {
            // An end at or before 0, or at or past LastIndex, counts as the chunk's boundary.
            // Out-of-range positions therefore delete the whole chunk rather than part of it.
            return (pos1 == null || pos1.InChunkIdx <= 0) &&
                (pos2 == null || pos2.InChunkIdx >= chunk.LastIndex ());
        }

        // Return the total width of the line.
        public float GetWidth()
        {
            float		wd = 0;
            int			i;
            for (i = 0; i < _chunks.Count; i++)
            {
                // The running width is passed in because a tab chunk's width depends on where it
                // starts. The same chunks give different totals if this accumulation order
                // changes.
                wd += GetChunkWidth(_chunks[i], wd);
            }
            return wd;
        }

        private float GetChunkWidth(ContentChunk chunk, float xOfChunk)
        {
            if (chunk is TabChunk)
            {
                // A tab has no width of its own. It stretches from xOfChunk to the next tab stop
                // of the owning content, so every caller must pass the x at which the chunk begins
                // on this line.
                return _paragraph.OwningContent.WidthToNextTabStop(xOfChunk);
            }
            else
            {
                return chunk.GetWidth();
            }
        }

        // Return the height of the line (in pixels).
        public float GetHeightAndDescent(out float descent)
        {
            float		totalHgt = 0;
            int			i;
            descent = 0;
            for (i = 0; i < _chunks.Count; i++)
            {
                float d;
                float h	= _chunks[i].GetHeight(out d);
                // The line's height is built from the tallest ascent plus the deepest descent.
                // Chunks of mixed sizes then share one baseline without the line growing to the
                // sum of their boxes.
                h -= d;		// Measure ascent, not height of the font bbox.
                if (h > totalHgt)
                {
                    totalHgt = h;
                }
                if (d > descent)
                {
                    descent = d;
                }
            }

            // For example, a chunk with height 20 and descent 4 (ascent 16), next to one with
            // height 14 and descent 6 (ascent 8), gives 16 + 6 = 22, not 20.
            return totalHgt + descent;
        }

        // Return the height of the line (in pixels).
        public float GetHeight()
        {
            float		descent;
            return GetHeightAndDescent(out descent);
        }

        // Splits the line at the given position.  This line consists of
        // chunks from 0 - chunkIdx, minus any leading portion of that
        // chunk.  The return line contains the rest.
        public TextLine SplitAt(TextPosition pos)
        {
            ContentChunk	chunk = ChunkAtPosition(pos);
            if (chunk == null)
            {
                throw new ArgumentException("Bad position in TextLine.SplitAt");
            }

            TextLine	newLine = new TextLine(_paragraph, null); // empty line
            int startIdx;
            if (pos.InChunkIdx == 0)
            {
                // Starts at the beginning of the chunk
                startIdx = pos.ChunkIdx;
            }
            else if (pos.InChunkIdx > chunk.LastIndex())
            {
                // Starts at the end of this chunk
                startIdx = pos.ChunkIdx + 1;
            }
            else
            {
                ContentChunk	chunk2 = chunk.SplitAt(pos);
                // Insert chunk2 at index chunkIdx + 1
                _chunks.Insert(pos.ChunkIdx + 1, chunk2);

                startIdx = pos.ChunkIdx + 1;
            }
            // Chunks from startIdx on move to the new line and are re-owned by it, then removed
            // here.
            for (int i = startIdx; i < _chunks.Count; ++i)
            {
                ContentChunk	chunk3 = _chunks[i];
                chunk3.OwningLine = newLine;
                newLine._chunks.Add(chunk3);
            }

            // Shorten this new line
            if (_chunks.Count > startIdx)
            {
                _chunks.RemoveRange(startIdx, _chunks.Count - startIdx);
            }

            newLine.EnsureOneChunk();
            this.EnsureOneChunk();
            return newLine;
        }

        // Splits the line at the given maximum width.  This line consists of
        // chunks from 0 - chunkIdx minus any leading portion of that
        // chunk.  The return line contains the rest.

        public TextLine SplitAt(float maxWd)
        {
            // A zero or negative width cannot hold anything, so no split is attempted.
            if (maxWd <= 0)
            {
                return null;
            }

            float	wd = 0;
            int		chunkIdx;
            // Whole chunks are taken while they fit. chunkIdx stops at the first chunk that
            // overflows maxWd, and wd is the width before it.
            for (chunkIdx = 0; chunkIdx < _chunks.Count; chunkIdx++)
            {
                ContentChunk	chunk = _chunks[chunkIdx];
                float			chunkWd = GetChunkWidth(chunk, wd);
                if (wd + chunkWd > maxWd)
                {
                    break;
                }
                wd += chunkWd;
            }

            // When everything fits, the line is split at its end, which returns an empty line
            // holding nothing.
            if (chunkIdx == _chunks.Count)
            {
                // whole thing fits
                TextPosition pos = EndPositionOf();
                return SplitAt(pos);
            }

            // Decide where to split the chunk
            ContentChunk	bustedChunk = _chunks[chunkIdx];
            if (!bustedChunk.CanSplit())
            {
                // split before the busted chunk if possible

                TextPosition pos = StartPositionOf();
                // An unsplittable first chunk stays on this line even if it overflows. Splitting
                // before it would leave this line empty. With only that one chunk, the line cannot
                // be split and null is returned.
                if (chunkIdx == 0)
                {
                    if (_chunks.Count > 1)
                    {
                        pos.ChunkIdx = 1;
                    }
                    else
                    {
                        // give up on splitting
                        return null;
                    }
                }
                else
                {
                    pos.ChunkIdx = chunkIdx;
                }
                pos.InChunkIdx = 0;
                return SplitAt(pos);
            }

            ContentChunk	newChunk;
            // The overflowing chunk is asked to split within the remaining width, maxWd - wd. A
            // null result means it has no break point there.
            newChunk = bustedChunk.SplitAt(maxWd - wd);
            if (newChunk != null)
            {
                _chunks.Insert(chunkIdx + 1, newChunk);
                TextPosition pos = StartPositionOf();
                pos.ChunkIdx = chunkIdx + 1;
                pos.InChunkIdx = 0;
                return SplitAt(pos);
            }

            // split the line at an earlier compatible chunk
            int	prev;
            // This scans back for an earlier break. A chunk that cannot be split for formatting
            // ends the scan at its right edge. An end-of-sentence chunk is never left at the start
            // of the new line, so the scan steps past it.
            for (prev = chunkIdx; prev > 0; )
            {
                if (!_chunks[prev - 1].CanSplitForFormat())
                {
                    if (_chunks[prev].IsEndSentenceChunk())
                    {
                        prev--;
                    }
                    else
                    {
                        TextPosition pos = StartPositionOf();
                        pos.ChunkIdx = prev;
                        pos.InChunkIdx = 0;
                        return SplitAt(pos);
                    }
                }
                else
                {
                    prev--;
                    bustedChunk = _chunks[prev];
                    TextChunk	prevChunk = TextContent.ToRealTextChunk(bustedChunk);
                    if (prevChunk != null)
                    {
                        // A text chunk ending in a space is a natural word break, so the new line
                        // starts right after it.
                        if (prevChunk.EndsWithSpace())
                        {
                            TextPosition pos = StartPositionOf();
                            pos.ChunkIdx = prev + 1;
                            pos.InChunkIdx = 0;
                            return SplitAt(pos);
                        }
                        else
                        {
                            // No space at which to split, so try to split the line right here.
                            newChunk = bustedChunk.SplitAt(-1);    // split at end of chunk's width
                            if (newChunk != null)
                            {
                                _chunks.Insert(prev + 1, newChunk);
                                TextPosition pos = StartPositionOf();
                                pos.ChunkIdx = prev + 1;
                                pos.InChunkIdx = 0;
                                return SplitAt(pos);
                            }
                        }
                    }
                }
            }

            bustedChunk = _chunks[chunkIdx];
            TextChunk	realChunk = TextContent.ToRealTextChunk(bustedChunk);
            if (realChunk != null)
            {
                // As a last resort, the text is broken at the exact width, even inside a word.
                newChunk = realChunk.SplitAtExact(maxWd - wd);
                if (newChunk != null)
                {
                    _chunks.Insert(chunkIdx + 1, newChunk);
                    TextPosition pos = StartPositionOf();
                    pos.ChunkIdx = chunkIdx + 1;
                    pos.InChunkIdx = 0;
                    return SplitAt(pos);
                }
            }

            // can't split
            return null;
        }

        // Sets the text format for the specified position range.
        // pos can be outside the normal range, and treated as if they were
        // clamped to it, for conveniece in typical usage.
        public void SetTextFormat(TextPosition pos1, TextPosition pos2,
            TextFormatting format)
        {
            if (pos1 == null)
            {
                pos1 = StartPositionOf();
            }

            if (pos2 == null)
            {
                pos2 = EndPositionOf();
            }

            ContentChunk	chunk = ChunkAtPosition(pos1);
            if (chunk == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.SetTextFormat");
            }

            int	inx, nNew;
            if (pos1.ChunkIdx == pos2.ChunkIdx)
            {
                SetChunkTextFormat(chunk, pos1.ChunkIdx, pos1, pos2, format,
                                   out inx);
                return;
            }

            ContentChunk	chunk2 = ChunkAtPosition(pos2);
            if (chunk2 == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.SetTextFormat");
            }

            int	pos1Related = pos1.ChunkIdx;
            int	pos2Related = pos2.ChunkIdx;

            // set in the first chunk
            SetChunkTextFormat(chunk, pos1.ChunkIdx, pos1, null, format, out nNew);

            // After splits in the first chunk, every later index has moved by nNew. For example,
            // if pos1 is in chunk 2 and the split adds 1, the formatted piece is chunk 3 and
            // pos2's chunk moves from 5 to 6. The middle loop then covers chunks 4 and 5.
            int valid = pos1Related + nNew;
            pos2Related += nNew;

            // set in middle chunks
            for (inx = valid + 1; inx < pos2Related; inx++)
            {
                _chunks[inx].TextFormat = new TextFormatting(format);
            }

            // set in final chunk
            SetChunkTextFormat(chunk2, pos2Related, null, pos2, format, out nNew);
        }

        // In this chunk, set the formatting for the specified part
        // of the chunk.
        private void SetChunkTextFormat(ContentChunk chunk, int idx,
            TextPosition pos1, TextPosition pos2, TextFormatting format,
            out int nNew)
        {
            nNew = 0;
            // Three cases need no split: a chunk that cannot be split for formatting, a range that
            // starts at or before 0 and ends at or past LastIndex, or null ends. In these cases
            // the whole chunk takes the format.
            if (!chunk.CanSplitForFormat() ||
                (pos1 == null || pos1.InChunkIdx <= 0) &&
                (pos2 == null || pos2.InChunkIdx >= chunk.LastIndex()))
            {
                // No need to split
                chunk.TextFormat = new TextFormatting(format);
                return;
            }

            ContentChunk	chunk2;
            if (pos1 != null && pos1.InChunkIdx > 0)
            {
                // Split at pos1.InChunki
                chunk2 = chunk.SplitAt(pos1);
                // The tail from pos1 becomes chunk2, inserted right after the original. The
                // original keeps the text before pos1 and its old format.
                _chunks.Insert(pos1.ChunkIdx + 1, chunk2);

                // Now make the formatting change
                if (pos2 == null || pos2.InChunkIdx - pos1.InChunkIdx >= chunk2.LastIndex())
                {
                        // Change the whole chunk2
                    nNew = 1;
                    chunk2.TextFormat = new TextFormatting(format);
                    return;
                }

                // need to split the first one again
                TextPosition	pos = new TextPosition(pos2);
                // pos2 is re-expressed relative to chunk2, which begins at pos1. The increment
                // makes pos2 inclusive, so the second split falls one past it. For example, pos1 =
                // 2 and pos2 = 5 give a split at 4 in chunk2, and chunk2 keeps the 4 characters at
                // original indices 2 to 5.
                pos.InChunkIdx -= pos1.InChunkIdx;
                pos.InChunkIdx++;
                ContentChunk	chunk3 = chunk2.SplitAt(pos);
                // chunk3 is the part after pos2. It keeps the old format and sits two places after
                // the original chunk.
                _chunks.Insert(pos1.ChunkIdx + 2, chunk3);

                nNew = 2;
                chunk2.TextFormat = new TextFormatting(format);
                return;
            }

            // Only the end is limited here, so the start of the chunk takes the new format. The
            // part after the inclusive pos2 is split off into a new chunk at idx + 1.
            TextPosition	p = new TextPosition(pos2);
            p.InChunkIdx++;
            chunk2 = chunk.SplitAt(p);
            chunk.TextFormat = new TextFormatting(format);
            _chunks.Insert(idx + 1, chunk2);

            nNew = 1;
        }

        public void SetSpeechStyle(TextPosition pos1, TextPosition pos2, SpeechStyle style)
        {
            if (pos1 == null)
            {
                pos1 = StartPositionOf();
            }

            if (pos2 == null)
            {
                pos2 = EndPositionOf();
            }

            ContentChunk	chunk = ChunkAtPosition(pos1);
            if (chunk == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.SetSpeechStyle");
            }

            int	inx, nNew;
            if (pos1.ChunkIdx == pos2.ChunkIdx)
            {
                SetChunkSpeechStyle(chunk, pos1.ChunkIdx, pos1, pos2, style, out inx);
                return;
            }

            ContentChunk	chunk2 = ChunkAtPosition(pos2);
            if (chunk2 == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.SetSpeechStyle");
            }

            int	pos1Related = pos1.ChunkIdx;
            int	pos2Related = pos2.ChunkIdx;

            // set in the first chunk
            SetChunkSpeechStyle(chunk, pos1.ChunkIdx, pos1, null, style, out nNew);

            // The same index shift applies as in SetTextFormat: chunks added while splitting the
            // first chunk push the middle range and pos2's chunk right by nNew.
            int valid = pos1Related + nNew;
            pos2Related += nNew;

            // set in middle chunks
            for (inx = valid + 1; inx < pos2Related; inx++)
            {
                _chunks[inx].TheSpeechStyle = SpeechStyle.Copy(style);
            }

            // set in final chunk
            SetChunkSpeechStyle(chunk2, pos2Related, null, pos2, style, out nNew);
        }

        // Like the above functions this changes the formatting over a segment
        // of a line, but now it changes the formatting relative to what exists
        // there rather than replacing the formatting with a specific format.
        public void ChangeTextFormatting(TextPosition pos1, TextPosition pos2,
            TextFormatChange changeType, String face, float sz, FontStyle style,
            Color clr)
        {
            if (pos1 == null)
            {
                pos1 = StartPositionOf();
            }

            if (pos2 == null)
            {
                pos2 = EndPositionOf();
            }

            ContentChunk	chunk = ChunkAtPosition(pos1);
            if (chunk == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.SetTextFormat");
            }

            int	inx, nNew;
            if (pos1.ChunkIdx == pos2.ChunkIdx)
            {
                ChangeChunkTextFormat(chunk, pos1.ChunkIdx, pos1, pos2,
                    changeType, face, sz, style, clr, out inx);
                return;
            }

            ContentChunk	chunk2 = ChunkAtPosition(pos2);
            if (chunk2 == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.SetTextFormat");
            }

            int	pos1Related = pos1.ChunkIdx;
            int	pos2Related = pos2.ChunkIdx;

            // set in the first chunk
            ChangeChunkTextFormat(chunk, pos1.ChunkIdx, pos1, null,
                changeType, face, sz, style, clr, out nNew);

            // The middle and final chunk indices are shifted by the number of chunks the
            // first-chunk split inserted.
            int valid = pos1Related + nNew;
            pos2Related += nNew;

            // set in middle chunks
            for (inx = valid + 1; inx < pos2Related; inx++)
            {
                ContentChunk	c = _chunks[inx];
                ChangeChunkTextFormat(c, pos1.ChunkIdx, null, null,
                    changeType, face, sz, style, clr, out nNew);
            }

            // set in final chunk
            ChangeChunkTextFormat(chunk2, pos2Related, null, pos2,
                changeType, face, sz, style, clr, out nNew);
        }

        private void ChangeChunkTextFormat(ContentChunk chunk, int idx,
            TextPosition pos1, TextPosition pos2,
            TextFormatChange changeType, String face, float sz,
            FontStyle style, Color clr, out int nNew)
        {
            nNew = 0;
            if (!chunk.CanSplitForFormat() ||
                (pos1 == null || pos1.InChunkIdx <= 0) &&
                (pos2 == null || pos2.InChunkIdx >= chunk.LastIndex()))
            {
                // No need to split
                chunk.TextFormat =
                    DoTextFormatChange(chunk.TextFormat, changeType, face, sz,
                        style, clr);
                return;
            }

            ContentChunk	chunk2;
            if (pos1 != null && pos1.InChunkIdx > 0)
            {
                // Split at pos1.InChunki
                chunk2 = chunk.SplitAt(pos1);
                _chunks.Insert(pos1.ChunkIdx + 1, chunk2);

                // Now make the formatting change
                if (pos2 == null ||
                    pos2.InChunkIdx - pos1.InChunkIdx >= chunk2.LastIndex())
                {
                        // Change the whole chunk2
                    nNew = 1;
                    chunk2.TextFormat =
                        DoTextFormatChange(chunk2.TextFormat, changeType, face, sz,
                            style, clr);
                        return;
                }

                // need to split the first one again
                TextPosition	pos = new TextPosition(pos2);
                pos.InChunkIdx -= pos1.InChunkIdx;
                pos.InChunkIdx++;
                ContentChunk	chunk3 = chunk2.SplitAt(pos);
                _chunks.Insert(pos1.ChunkIdx + 2, chunk3);

                nNew = 2;
                chunk2.TextFormat =
                    DoTextFormatChange(chunk2.TextFormat, changeType, face, sz,
                        style, clr);
                    return;
            }

            TextPosition	p = new TextPosition(pos2);
            p.InChunkIdx++;
            chunk2 = chunk.SplitAt(p);
            chunk.TextFormat = DoTextFormatChange(chunk2.TextFormat, changeType,
                face, sz, style, clr);
            _chunks.Insert(idx + 1, chunk2);

            nNew = 1;
        }

        private TextFormatting DoTextFormatChange(TextFormatting oldFormat,
            TextFormatChange changeType, String face, float sz,
            FontStyle style, Color clr)
        {
            // The old format is copied and never modified, because the same TextFormatting may be
            // shared by other chunks.
            TextFormatting	newFormat = new TextFormatting(oldFormat);
            // The change flags are applied in a fixed order. When both ChangeSize and SetSize are
            // given, SetSize comes last and wins. With both AddStyle and RemoveStyle, the style
            // ends up removed.
            if ((changeType & TextFormatChange.AddStyle) != 0)
            {
                newFormat.FontDescr.SetStyleAttribute(style, true);
            }
            if ((changeType & TextFormatChange.ChangeSize) != 0)
            {
                // ChangeSize is relative. A 12-point font with sz = -2 becomes 10.
                newFormat.FontDescr.PtSize += sz;
            }
            if ((changeType & TextFormatChange.RemoveStyle) != 0)
            {
                newFormat.FontDescr.SetStyleAttribute(style, false);
            }
            if ((changeType & TextFormatChange.SetColor) != 0)
            {
                newFormat.TheColor = clr;
            }
            if ((changeType & TextFormatChange.SetBackgroundColor) != 0)
            {
                newFormat.BackgroundColor = clr;
            }
            if ((changeType & TextFormatChange.SetFace) != 0)
            {
                newFormat.FontDescr.Name = face;
            }
            if ((changeType & TextFormatChange.SetSize) != 0)
            {
                newFormat.FontDescr.PtSize = sz;
            }
            return newFormat;
        }

        // In this chunk, set the formatting for the specified part
        // of the chunk.
        private void SetChunkSpeechStyle(ContentChunk chunk, int idx,
            TextPosition pos1, TextPosition pos2, SpeechStyle style, out int nNew)
        {
            nNew = 0;
            // The split rules are the same as in SetChunkTextFormat, with pos2 treated as
            // inclusive; only the speech style is assigned.
            if (!chunk.CanSplitForFormat() ||
                (pos1 == null || pos1.InChunkIdx <= 0) &&
                (pos2 == null || pos2.InChunkIdx >= chunk.LastIndex()))
            {
                // No need to split
                chunk.TheSpeechStyle = SpeechStyle.Copy(style);
                return;
            }

            ContentChunk	chunk2;
            if (pos1 != null && pos1.InChunkIdx > 0)
            {
                // Split at pos1.InChunki
                chunk2 = chunk.SplitAt(pos1);
                _chunks.Insert(pos1.ChunkIdx + 1, chunk2);

                // Now make the formatting change
                if (pos2 == null || pos2.InChunkIdx - pos1.InChunkIdx >= chunk2.LastIndex())
                {
                        // Change the whole chunk2
                    nNew = 1;
                    chunk2.TheSpeechStyle = SpeechStyle.Copy(style);
                    return;
                }

                // need to split the first one again
                TextPosition	pos = new TextPosition(pos2);
                pos.InChunkIdx -= pos1.InChunkIdx;
                pos.InChunkIdx++;
                ContentChunk	chunk3 = chunk2.SplitAt(pos);
                _chunks.Insert(pos1.ChunkIdx + 2, chunk3);

                nNew = 2;
                chunk2.TheSpeechStyle = SpeechStyle.Copy(style);
                return;
            }

            TextPosition	p = new TextPosition(pos2);
            p.InChunkIdx++;
            chunk2 = chunk.SplitAt(p);
            chunk.TheSpeechStyle = SpeechStyle.Copy(style);
            _chunks.Insert(idx + 1, chunk2);

            nNew = 1;
        }

        public Char CharacterAt(TextPosition pos)
        {
            ContentChunk	chunk = ChunkAtPosition(pos);
            if (chunk == null)
            {
                // error case
                return (Char)0;
            }

            // A missing chunk gives the character 0 rather than throwing.
            return chunk.CharacterAt(pos.InChunkIdx);
        }

        public TextFormatting TextFormatAt(TextPosition pos)
        {
            ContentChunk	chunk = ChunkAtPosition(pos);
            if (chunk == null)
            {
                return null;
            }

            return chunk.TextFormat;
        }

        public SpeechStyle SpeechStyleAt(TextPosition pos)
        {
            ContentChunk	chunk = ChunkAtPosition(pos);
            if (chunk == null)
            {
                return null;
            }

            return chunk.TheSpeechStyle;
        }

        // Query with a null position is interpreted to mean the beginning
        // of the line for pos1 and the end of the line for
        // pos2.
        public string GetText(
            TextFormatting prevFormat, SpeechStyle prevStyle,
            TextPosition pos1, TextPosition pos2,
            GetTextType gtType, bool includeFormatting, bool includeCode,
            bool includeSpeech,
            out TextFormatting outFormat, out SpeechStyle outStyle)
        {
            if (pos1 == null)
            {
                pos1 = StartPositionOf();
            }

            if (pos2 == null)
            {
                pos2 = EndPositionOf();
            }

            ContentChunk	chunk = ChunkAtPosition(pos1);
            if (chunk == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.GetMarkedUpText");
            }

            string	markedUpText;
            if (pos1.ChunkIdx == pos2.ChunkIdx)
            {
                markedUpText = GetChunkText(chunk, prevFormat, prevStyle,
                    pos1.InChunkIdx, pos2.InChunkIdx, gtType,
                    includeFormatting, includeCode, includeSpeech);
                outFormat = chunk.TextFormat;
                outStyle = chunk.TheSpeechStyle;
                return markedUpText;
            }

            ContentChunk	chunk2 = ChunkAtPosition(pos2);
            if (chunk2 == null)
            {
                throw new ArgumentException
                    ("Bad position in TextLine.GetMarkedUpText");
            }

            int	lastInx = chunk.LastIndex();
            markedUpText = GetChunkText(chunk, prevFormat, prevStyle,
                pos1.InChunkIdx, lastInx, gtType, includeFormatting,
                includeCode, includeSpeech);

            // Each chunk is encoded relative to the format and style of the chunk before it, so
            // only the changes produce markup.
            prevFormat = chunk.TextFormat;
            prevStyle = chunk.TheSpeechStyle;
            // get text from middle chunks
            for (int inx = pos1.ChunkIdx + 1; inx < pos2.ChunkIdx; inx++)
            {
                ContentChunk	c = _chunks[inx];
                markedUpText += GetChunkText(c, prevFormat, prevStyle,
                    0, c.LastIndex(), gtType, includeFormatting,
                    includeCode, includeSpeech);
                prevFormat = c.TextFormat;
                prevStyle = c.TheSpeechStyle;
            }

            // Now get text from final chunk
            markedUpText += GetChunkText(chunk2, prevFormat, prevStyle,
                0, pos2.InChunkIdx, gtType, includeFormatting,
                includeCode, includeSpeech);
            outFormat = chunk2.TextFormat;
            outStyle = chunk2.TheSpeechStyle;
            return markedUpText;
        }

        // Query w/out formatting or speech style, because presumably
        // just trying to get content in passing.
        public string GetText(TextPosition pos1, TextPosition pos2)
        {
            TextFormatting formatting;
            SpeechStyle style;
            return GetText(null, null, pos1, pos2,
                GetTextType.Plain, false, false, false, out formatting, out style);
        }

        // Query w/out formatting or speech style, because presumably
        // just trying to get content in passing.
        public string GetSpeakingText(TextPosition pos1, TextPosition pos2, 
            SpeechStyle prevStyle, out SpeechStyle style)
        {
            TextFormatting formatting;
            return GetText(null, prevStyle, pos1, pos2,
                GetTextType.Speaking, false, false, false, out formatting, out style);
        }

        private string GetChunkText(ContentChunk chunk, TextFormatting format,
            SpeechStyle style, int p1, int p2, GetTextType gtType, bool includeFormatting,
            bool includeCode, bool includeSpeech)
        {
            // if the type is speaking, or user includes speech style, then
            // disable that style and use the current style
            string speechStyleCode = "";
            if (gtType == GetTextType.Speaking ||
                ((gtType == GetTextType.TextMarkup || gtType == GetTextType.DocumentMarkup) && includeSpeech))
            {
                if (style != chunk.TheSpeechStyle)
                {
                    speechStyleCode += SpeechStyleChunk.EncodeDisableStyle(style);
                    if (!(chunk is SpeechStyleChunk))
                    {
                        speechStyleCode += SpeechStyleChunk.EncodeMarkup(chunk.TheSpeechStyle);
                    }
                }
            }

            if (gtType == GetTextType.Speaking)
            {
                return speechStyleCode + chunk.GetSpeakingText(p1, p2);
            }

            // only want the markedup version if markedup was asked for.  Use
            // the way that jumped from the old chunk to the new chunk if
            // markedup was asked for.
            if (gtType == GetTextType.Plain ||
                (!includeCode && chunk is CodeChunk))
            {
                return chunk.GetText(p1, p2);
            }

            // handle nonspacific chunks sort of specially
            string markedUpText;
            if (chunk is SpeechStyleChunk)
            {
                SpeechStyleChunk	c = (SpeechStyleChunk)chunk;
                markedUpText = speechStyleCode + c.GetMarkup(format, includeFormatting,
                    includeSpeech);
            }
            else
            {
                markedUpText = speechStyleCode + chunk.GetMarkedUpText(format,
                    includeFormatting, p1, p2);
            }

            return markedUpText;
        }

        // The following are drawing functions called from within TextContent,
        // and ordinarily should not be called directly by application code.
        private static void ChunkIntersectSelection(int idx, ContentChunk chunk,
            TextPosition startSel, TextPosition endSel,
            out int chunkStartSel, out int chunkEndSel)
        {
            // -1 for both ends means the chunk is outside the selection. This is also the case
            // when there is no selection at all.
            if (startSel == null || startSel.ChunkIdx > idx || endSel.ChunkIdx < idx)
            {
                // No intersection.
                chunkStartSel = -1;
                chunkEndSel = -1;
            }
            else if (startSel.ChunkIdx < idx && endSel.ChunkIdx > idx)
            {
                // This is inside the range.
                chunkStartSel = 0;
                chunkEndSel = chunk.LastIndex();
            }
            else if (startSel.ChunkIdx < idx)
            {
                // Intersection limits the start
                chunkStartSel = 0;
                chunkEndSel = endSel.InChunkIdx;
            }
            else if (endSel.ChunkIdx > idx)
            {
                // Intersection limits the end
                chunkStartSel = startSel.InChunkIdx;
                chunkEndSel = chunk.LastIndex();
            }
            else
            {
                // Both limited
                chunkStartSel = startSel.InChunkIdx;
                chunkEndSel = endSel.InChunkIdx;
            }
        }

        public void Draw(AtomDC dc, RectangleF bounds, List<TextHighlightRange> highlights)
        {
            float x = bounds.X;
            float y = bounds.Y;

            float descent;
            float hgt	= GetHeightAndDescent(out descent);
            // hgt becomes the line's maximum ascent, so each chunk can be pushed down by the
            // amount its own ascent falls short of it.
            hgt -= descent;

            ContentChunk prevChunk = null;
            for (int inx = 0; inx < _chunks.Count; inx++)
            {
                ContentChunk chunk = _chunks[inx];
                float d;
                float h = chunk.GetHeight(out d);
                h -= d;
                // With a maximum ascent of 16 and a chunk ascent of 8, the chunk is drawn 8 units
                // lower, so both baselines meet.
                float dy = y + (hgt - h);		// align on baseline
                float wd = GetChunkWidth(chunk, x - bounds.X);
                chunk.Draw(dc, x, dy, wd, highlights);
                ContentChunk nextChunk = inx == _chunks.Count - 1 ? null : _chunks[inx + 1];
                // The outline is drawn over the full line height, ascent plus descent, from the
                // line top y rather than from the chunk's own dy. Adjacent chunks' outlines
                // therefore join.
                DrawSpeechStyle(dc, prevChunk, chunk, nextChunk, x, y, wd, hgt + descent);
                prevChunk = chunk;
                x += wd;
            }
        }

        internal void DrawFrom(AtomDC dc, TextPosition pos, float x, float y, float baseX)
        {
            float descent;
            float hgt	= GetHeightAndDescent(out descent);
            hgt -= descent;

            ContentChunk prevChunk = null;
            for (int inx = pos.ChunkIdx; inx < _chunks.Count; inx++)
            {
                ContentChunk chunk = _chunks[inx];
                float d;
                float h = chunk.GetHeight(out d);
                h -= d;
                float dy = y + (hgt - h);		// align on baseline
                // Only the first chunk drawn can start part way in. Every later chunk is drawn
                // from its index 0.
                int	startX = inx == pos.ChunkIdx ? pos.InChunkIdx : 0;
                float chunkStart;
                if (startX > 0)
                {
                    chunkStart = chunk.XFromIndex(startX);
                }
                else
                {
                    chunkStart = 0f;
                }
                // The tab width is measured from baseX, the line's left edge, not from the drawing
                // x. A partially drawn line therefore still lands on the same tab stops.
                float wd = GetChunkWidth(chunk, x - baseX);
                chunk.DrawFrom(dc, x, dy, wd, startX);
                ContentChunk nextChunk = inx == _chunks.Count - 1 ? null : _chunks[inx + 1];
                DrawSpeechStyle(dc, prevChunk, chunk, nextChunk, x + chunkStart, y, wd, hgt + descent);
                prevChunk = chunk;
                // The pen advances only by the part of the chunk that was actually drawn. For a
                // 40-wide chunk drawn from an offset of 15, x moves by 25.
                x += (wd - chunkStart);
            }
        }

        private void DrawSpeechStyle(AtomDC dc, ContentChunk prevChunk,
            ContentChunk chunk, ContentChunk nextChunk, float x, float y, float wd, float hgt)
        {
            // SpeechStyleChunks and chunks whose style sets nothing are left unoutlined.
            if (chunk == null || chunk.TheSpeechStyle == null ||
                chunk is SpeechStyleChunk || !chunk.TheSpeechStyle.AnyStyles())
            {
                return;
            }

            Pen pen = new Pen(chunk.GetAdjustedColor(chunk.TheSpeechStyle.DisplayColor()));
            dc.Graphics.DrawLine(pen, x, y, x + wd, y);
            dc.Graphics.DrawLine(pen, x, y + hgt, x + wd, y + hgt);

            // A vertical edge is drawn at the left only where a run of one speech style begins. A
            // neighbouring SpeechStyleChunk also counts as a boundary, because those chunks never
            // get an outline of their own.
            if (prevChunk == null || prevChunk.TheSpeechStyle != chunk.TheSpeechStyle ||
                prevChunk is SpeechStyleChunk)
            {
                dc.Graphics.DrawLine(pen, x, y, x, y + hgt);
            }

            // The right edge is drawn only where the style changes or the line ends, so a run of
            // chunks sharing a style reads as one box. Styles are compared by reference.
            if (nextChunk == null || nextChunk.TheSpeechStyle != chunk.TheSpeechStyle)
            {
                dc.Graphics.DrawLine(pen, x + wd, y, x + wd, y + hgt);
            }
        }

        // Merge the contents of this paragraph with the next.  This is the result
        // of a Backspace or Delete typed at the beginning or end of a line, so we
        // want to merge the first chunk of the next paragraph with the last chunk
        // of this line in the same way as we would have normally appended new text
        // to this last chunk - we don't want formats to be gratuitously split, etc.
        public void AppendLine(TextLine newFragment)
        {
            // If we have a last text chunk, append the text of the first
            // text chunk to it.
            if (_chunks.Count > 0 && newFragment.Chunks.Count > 0 &&
                TextContent.IsReallyTextChunk(_chunks[_chunks.Count - 1]) &&
                TextContent.IsReallyTextChunk(newFragment.Chunks[0]))
            {
                TextChunk last = _chunks[_chunks.Count - 1] as TextChunk;
                TextChunk first = newFragment.Chunks[0] as TextChunk;
                // The chunks merge only when format and style are the same objects. Otherwise both
                // are kept, so formats are not split or changed by the join.
                if (last.TextFormat == first.TextFormat &&
                    last.TheSpeechStyle == first.TheSpeechStyle)
                {
                    if (first.MarkerName != null)
                    {
                        last.MarkerName = first.MarkerName;
                        // The marker offset is shifted by the length of the existing text and must
                        // be read before appending. For example, with "hello" and a marker at 2,
                        // the marker ends up at 7.
                        last.MarkerIndex = last.Text.Length + first.MarkerIndex;
                    }
                    last.AppendText(first.Text);
                    newFragment.Chunks.RemoveAt(0);
                }
            }

            // Append the rest of the chunks
            for (int i = 0; i < newFragment.Chunks.Count; i++)
            {
                ContentChunk	chunk = newFragment.Chunks[i];
                chunk.OwningLine = this;
                _chunks.Add(chunk);
            }
        }

        public TextLine TryWrappingUp(float needWd)
        {
            TextLine newLine = null;
            while (_chunks.Count > 0)
            {
                ContentChunk chunk = _chunks[0];
                // Tab widths are measured as if the chunk starts needWd from the paragraph's right
                // edge.
                float wd = GetChunkWidth(chunk, _paragraph.MaxWidth - needWd);
                bool bHaveEnd = false;
                ContentChunk endChunk = null;

                if (_chunks.Count > 1)
                {
                    endChunk = _chunks[1];  // check for EOS chunk
                    // A chunk followed by an end-of-sentence chunk moves up only if both fit. The
                    // pair is moved together so the sentence end is never stranded.
                    if (endChunk.IsEndSentenceChunk())
                    {
                        float wd2 = GetChunkWidth(_chunks[1], _paragraph.MaxWidth - needWd);
                        wd += wd2;
                        bHaveEnd = true;
                    }
                }

                if (wd <= needWd)
                {
                    if (newLine == null)
                    {
                        newLine = new TextLine(_paragraph, null);   // empty line
                    }
                    newLine._chunks.Add(chunk);
                    _chunks.RemoveAt(0);

                    if (bHaveEnd && endChunk != null)
                    {
                        newLine._chunks.Add(endChunk);
                        _chunks.RemoveAt(0);
                    }
                    needWd -= wd;
                    continue;
                }

                // might be able to split chunk
                if (!chunk.CanSplit())
                {
                    break;
                }

                // A chunk too wide to move whole is split at the width still available. Its head
                // moves up and its tail stays at the front of this line.
                ContentChunk chunk2 = chunk.SplitAt(needWd);
                if (chunk2 == null)
                {
                    break;
                }

                if (newLine == null)
                {
                    newLine = new TextLine(_paragraph, null);
                }
                newLine._chunks.Add(chunk);
                chunk.OwningLine = newLine;
                _chunks.RemoveAt(0);
                _chunks.Insert(0, chunk2);
                break;
            }

            return newLine;
        }

        public ContentChunk NthChunk(int nth)
        {
            if (nth < 0 || nth >= _chunks.Count)
            {
                return null;
            }

            return _chunks[nth];
        }

        // Often, we have to resymbolate the whole line because of a symbolate boundary chunk thing.
        public bool Resymbolate (bool refetchSymbol)
        {
            bool bChanged = false;
            for (int i = 0; i < _chunks.Count; i++)
            {
                if (_chunks[i].Resymbolate (refetchSymbol)) {
                    bChanged = true;
                }
            }

            return bChanged;
        }

		/**
			following methods handle positioning in a line
		**/

		public void GetLastChunkPos(out int chunkIdx, out int inChunkIdx)
		{
			chunkIdx = _chunks.Count - 1;
			// This assumes the line has at least one chunk.
			inChunkIdx = _chunks[chunkIdx].LastIndex();
		}

		public TextPosition StartPositionOf()
		{
            return new TextPosition(_paragraph.OwningContent,
                _paragraph.OwningContent.Paragraphs.IndexOf(_paragraph),
				_paragraph.Lines.IndexOf(this), 
				0, 
				0);
		}

		public TextPosition EndPositionOf()
		{
			// An empty line has no end position, so callers comparing against it or passing it on
			// must allow for null.
			if (_chunks.Count == 0)
			{
				return null;
			}

			ContentChunk	chunk = _chunks[_chunks.Count - 1];
			return new TextPosition(_paragraph.OwningContent,
				_paragraph.OwningContent.Paragraphs.IndexOf(_paragraph),
				_paragraph.Lines.IndexOf(this),
				_chunks.Count - 1,
				chunk.LastIndex());
		}

		// Compute the text position in this contents corresponding to the point
		// at the specified location (x), in points.  x is relative to the left
		// margin of the text clip area.  It is assumed that the context has an
		// identity transform in it.  There are two cases of interest:
		// 1. x is exactly even with a chunk boundary, meaning given the choice
		//    between the two chunks it is ambiguous.  For example, if the user
		//    clicks on the boundary between two words, should the insertion point
		//    be at the end of the first word or at the beginning of the second?
		//
		// We rule that positions are non-overlap, left-closed and right-open.  In other
		// words, a click between two chunks means the insertion point in the second chunk.
		// 2. x is < 0 or or >= maximum x for this line.  If this happens and bClosest
		//    is true, then something intelligent is returned which can arise for those
		//    two cases.
		//
		// The parameter bClosest, if true, means that if x does not lie over any part
		//    of the line, then what is returned is the closest position of the line
		//    to the given point.  Otherwise null is returned.
		//
		// chunkX returns the chunk that was hit, and offX returns the X offset
		// from the start of that chunk at which the hit occurred.
		// If no chunk was hit, chunkX is null and offX is 0.
		internal TextPosition PosFromX(float x, bool bClosest,
			out ContentChunk chunkX, out float offX)
		{
			// A negative x lies left of the line. With bClosest it maps to the line start; without
			// it, no chunk was hit, so chunkX is null and offX is 0.
			if (x < 0)
			{
				chunkX = null;
				offX = 0;
				return bClosest ? StartPositionOf() : null;
			}

			float wd = 0;
			for (int inx = 0; inx < Chunks.Count; inx++)
			{
				ContentChunk chunk = Chunks[inx];
				float chunkWd = GetChunkWidth(chunk, wd);
				if (wd + chunkWd > x)
				{
					// hit this chunk
					if (!chunk.CanSplit() && !chunk.IsSelectable() &&
						inx < Chunks.Count - 1 && x - wd > chunkWd)
					{
						// Hit the right half of the chunk
						chunkX = Chunks[inx + 1];
						offX = x - wd;
						TextPosition p = new TextPosition(chunkX, 0);
						chunkX = chunk;
						return p;
					}

					chunkX = chunk;
					offX = x - wd;
					// offX is measured from the left edge of the hit chunk. The chunk turns it
					// into a character index, and that index may come back past LastIndex when x
					// falls on the trailing part of the chunk.
					int	idx = chunk.IndexFromX(offX);
					if (idx > chunk.LastIndex())
					{
						// Positions are left-closed, so an index past this chunk's end becomes
						// index 0 of the next chunk. The last chunk has no next chunk, so its own
						// LastIndex is used. chunkX still names the chunk that was actually hit.
						if (inx < Chunks.Count - 1)
						{
							// As long as it's not the last chunk, specify the start of the
							// next chunk for position left-closedness (chunkX doesn't depend
							//  on left-closedness - it's the actual chunk which was hit).
							chunk = Chunks[inx + 1];
							idx = 0;
						}
						else
						{
							// For the last chunk, just specify the end of it.
							idx = chunk.LastIndex();
						}
					}
					return new TextPosition(chunk, idx);
				}
				wd += chunkWd;
			}

			// It wasn't any of our chunks.
			chunkX = null;
			offX = 0;
			// x lies at or beyond the total width of the line. With bClosest it maps to the line
			// end; otherwise null is returned.
			return bClosest ? EndPositionOf() : null;
		}

		// Compute an X offset into the context given a text position.
		// The X offset is measured in points relative to the left margin
		// of the content.
		// A position before the first chunk gives 0, and one past the last
		// chunk gives the width of the line.
		internal float XFromPos(TextPosition pos)
		{
			if (pos.ChunkIdx < 0)
			{
				return 0f;
			}

			if (pos.ChunkIdx >= Chunks.Count)
			{
				return this.GetWidth();
			}

			float wd = 0f;
			for (int i = 0; i < pos.ChunkIdx; i++)
			{
                wd += GetChunkWidth(Chunks[i], wd);
			}

			// Only the chunks before pos.ChunkIdx are summed, and each width is measured at its
			// running x so that tab chunks resolve correctly. The offset inside the target chunk
			// is then added. For example, chunks 30 and 20 wide plus XFromIndex 7 in the third
			// chunk give 57.
			return wd + Chunks[pos.ChunkIdx].XFromIndex(pos.InChunkIdx);
		}

        internal void AppendEndOfPara(TextFormatting format, SpeechStyle style)
        {
            // A line holds at most one trailing end-of-paragraph marker; calling this again
            // changes nothing.
            if (_chunks.Count > 0 && _chunks[_chunks.Count - 1] is EndOfParaChunk)
            {
                return;
            }

            _chunks.Add(new EndOfParaChunk(this, format, style));
        }


        #region IDisposable Members

        ~TextLine()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // free managed resources held by free variables
                    for (int i = 0; i < _chunks.Count; i++)
                    {
                        // The chunks are disposed only on an explicit Dispose. The finalizer path
                        // leaves them alone because they may already have been finalized.
                        _chunks[i].Dispose();
                    }
                    _chunks.Clear();
                    _chunks.Capacity = 0;
                }
                _disposed = true;
            }
        }
        #endregion

        // True if there is more than one chunk on the line, not counting
        // a trailing EndOfParaChunk, or if the only remaining chunk can itself
        // be split.
        internal bool CanSplit ()
        {
            int kids = _chunks.Count;
            // This assumes the line has at least one chunk. A trailing end-of-paragraph marker is
            // not counted as content.
            if (_chunks [kids - 1] is EndOfParaChunk)
                --kids;
            if (kids > 1)
                return true;
            return _chunks [0].CanSplit ();
        }

    }
}
