using System.Drawing;
using PelteMex.Core;

namespace PelteMex.Atom
{
	/// <summary>
	/// A little class to store a wraparound chunk AND the x & y position that it should be drawn at.
	/// That way, we can compute all of the wraparound stuff off-line and then later just
	/// spit it out on the screen
	/// </summary>
	public class WraparoundChunk
	{
		private float _x;
		private float _y;
		private ContentChunk _chunk;

		public float X { get { return _x; } }
		public float Y { get { return _y; } }
		/// <summary>
		/// Size is read from the chunk on every call, so only the position is fixed at
		/// construction.
		/// </summary>
		public float Width { get { return _chunk.GetWidth(); } }
		public float Height { get { return _chunk.GetHeight(); } }
		public float Bottom { get { return Y + Height; } }
		public float Right { get { return X + Width; } }
		public RectangleF Rect { get { return new RectangleF(_x, _y, Width, Height); } }

		public ContentChunk Chunk { get { return _chunk; } }

		/// <summary>
		/// x and y are the computed wrap position; the chunk is kept by reference.
		/// </summary>
		public WraparoundChunk(ContentChunk chunk, float x, float y)
		{
			_chunk = chunk;
			_x = x;
			_y = y;
		}
	}
}
