/*
 * Represents a location inside a TextContent as four indices: the paragraph, the line within it,
 * the chunk within that line, and the offset within the chunk. A position can be built directly,
 * copied, or derived from a chunk by walking up its owning line, paragraph and content. Equality,
 * hashing and ordering look only at the four indices, compared in that order, and never at
 * Content. Every property is settable, so a position is mutable.
 */
using System;

namespace PelteMex.Atom
{
    public class TextPosition
    {
		private TextContent _content;
        /// <summary>
        /// The indices start at 0, so a position made from just a content is 0:0:0:0, its very
        /// start.
        /// </summary>
        private int _paraIdx = 0;
        private int _lineIdx = 0;
        private int _chunkIdx = 0;
        private int _inChunkIdx = 0;

        public TextContent Content
        {
            get
            {
                return this._content;
            }
            set
            {
                this._content = value;
            }
        }

        public int ParaIdx
        {
            get
            {
                return this._paraIdx;
            }
            set
            {
                this._paraIdx = value;
            }
        }

        public int LineIdx
        {
            get
            {
                return this._lineIdx;
            }
            set
            {
                this._lineIdx = value;
            }
        }

        public int ChunkIdx
        {
            get
            {
                return this._chunkIdx;
            }
            set
            {
                this._chunkIdx = value;
            }
        }

        public int InChunkIdx
        {
            get
            {
                return this._inChunkIdx;
            }
            set
            {
                this._inChunkIdx = value;
            }
        }

        public TextPosition(TextContent cntnt)
        {
            _content = cntnt;
        }

		/// <summary>
		/// Copies the Content reference and the four index values, so changing the copy's indices
		/// afterwards leaves the source untouched.
		/// </summary>
		public TextPosition(TextPosition pos)
		{
			this._content = pos.Content;
			this._paraIdx = pos.ParaIdx;
			this._lineIdx = pos.LineIdx;
			this._chunkIdx = pos.ChunkIdx;
			this._inChunkIdx = pos.InChunkIdx;
		}

        /// <summary>
        /// Delegates to the == operator, so only the indices matter, and a null argument yields
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (this == (TextPosition)obj);
        }

        /// <summary>
        /// Hash built from the same indices that Equals compares, so equal positions hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // The unchecked block lets the multiply-add wrap on overflow. For example, 1:2:0:3
            // gives ((1*31+2)*31+0)*31+3 = 31716.
            unchecked
            {
                int h = this._paraIdx;
                h = h * 31 + this._lineIdx;
                h = h * 31 + this._chunkIdx;
                h = h * 31 + this._inChunkIdx;
                return h;
            }
        }

        public TextPosition(TextContent cntnt, int paraIdx, int lineIdx, int chunkIdx, int inChunkIdx)
        {
            this._content = cntnt;
            this._paraIdx = paraIdx;
            this._lineIdx = lineIdx;
            this._chunkIdx = chunkIdx;
            this._inChunkIdx = inChunkIdx;
        }

        public TextPosition(ContentChunk chunk, int idx)
        {
            this._inChunkIdx = idx;
            // Without an owning line, only InChunkIdx is set, leaving Content null and the other
            // indices at 0. Otherwise each index is found with IndexOf while walking up through
            // the line, the paragraph and the content.
            TextLine tl = chunk.OwningLine;
            if (tl != null)
            {
                this._chunkIdx = tl.Chunks.IndexOf(chunk);
                Paragraph p = tl.OwningParagraph;
                this._lineIdx = p.Lines.IndexOf(tl);
                this._paraIdx = p.OwningContent.Paragraphs.IndexOf(p);
                this._content = p.OwningContent;
            }
        }

		/// <summary>
		/// Lexicographic compare, where the first differing index decides. For example, 0:1:5:0
		/// &lt; 0:2:0:0 is true because the line index decides before the chunks are looked at.
		/// Equal positions, or a null on either side, give false.
		/// </summary>
		public static bool operator <(TextPosition pos1, TextPosition pos2)
		{
			if (pos1 == null || pos2 == null) return false;
			if (pos1.ParaIdx > pos2.ParaIdx) return false;
			if (pos1.ParaIdx < pos2.ParaIdx) return true;
			if (pos1.LineIdx > pos2.LineIdx) return false;
			if (pos1.LineIdx < pos2.LineIdx) return true;
			if (pos1.ChunkIdx > pos2.ChunkIdx) return false;
			if (pos1.ChunkIdx < pos2.ChunkIdx) return true;
			if (pos1.InChunkIdx < pos2.InChunkIdx) return true;

			return false;
		}

        public static bool operator >(TextPosition pos1, TextPosition pos2)
        {
			if (pos1 == null || pos2 == null) return false;
			if (pos1.ParaIdx < pos2.ParaIdx) return false;
            if (pos1.ParaIdx > pos2.ParaIdx) return true;
            if (pos1.LineIdx < pos2.LineIdx) return false;
            if (pos1.LineIdx > pos2.LineIdx) return true;
            if (pos1.ChunkIdx < pos2.ChunkIdx) return false;
            if (pos1.ChunkIdx > pos2.ChunkIdx) return true;
            if (pos1.InChunkIdx > pos2.InChunkIdx) return true;
            return false;
        }

		public static bool operator ==(TextPosition pos1, TextPosition pos2)
		{
			// ReferenceEquals is used instead of == null, which would call this operator again.
			// Two nulls are equal.
			if (Object.ReferenceEquals(pos1, null))
			{
				return Object.ReferenceEquals(pos2, null);
			}

			if (Object.ReferenceEquals(pos2, null))
			{
				return false;
			}
	
			if (pos1.ParaIdx != pos2.ParaIdx) return false;
			if (pos1.LineIdx != pos2.LineIdx) return false;
			if (pos1.ChunkIdx != pos2.ChunkIdx) return false;
			if (pos1.InChunkIdx != pos2.InChunkIdx) return false;
			return true;
		}

		public static bool operator <=(TextPosition pos1, TextPosition pos2)
		{
			// Because < is false whenever a null is involved, a null operand makes this true only
			// when both are null.
			return (pos1 < pos2 || pos1 == pos2);
		}

		public static bool operator >=(TextPosition pos1, TextPosition pos2)
		{
			return (pos1 > pos2 || pos1 == pos2);
		}

		public static bool operator != (TextPosition pos1, TextPosition pos2)
		{
			return !(pos1 == pos2);
		}

		/// <summary>
		/// Produces para:line:chunk:inChunk, for example "0:2:1:4".
		/// </summary>
		public override string ToString()
		{
			return this.ParaIdx+":"+this.LineIdx+":"+this.ChunkIdx+":"+this.InChunkIdx;
		}
        
    }
}
