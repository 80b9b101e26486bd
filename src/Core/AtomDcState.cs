/*
 * Snapshots a parent clip, clip region and transform matrix, cloning each at construction so later
 * changes to the sources leave it intact.
 */
using System.Drawing;

namespace PelteMex.Core
{
	public class AtomDcState
	{
		// How shape gets clipped by parent.
		// Shape's final clipping region.
		private Region _clipRegion;
		private Region _parentClip;
		private System.Drawing.Drawing2D.Matrix _mtx;

		public AtomDcState(Region parentClip, Region clipRegion, System.Drawing.Drawing2D.Matrix mtx)
		{
			_parentClip = parentClip.Clone();
			_clipRegion = clipRegion.Clone();
			_mtx = mtx.Clone();
		}

		/// <summary>
		/// Returns the stored clone itself, not a copy.
		/// </summary>
		public Region ParentClip
		{
			get { return _parentClip; }
		}

		public Region ClipRegion
		{
			get { return _clipRegion; }
		}

		public System.Drawing.Drawing2D.Matrix Matrix
		{
			get { return _mtx; }
		}
	}
} // namespace PelteMex.Core
