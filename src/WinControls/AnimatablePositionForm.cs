/*
 * Lets a form be driven through IAnimatable by exposing its Location as the animated point, with
 * minimum and maximum set to the full int range.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
	public class AnimatablePositionForm : Form, IAnimatable
	{
		#region IAnimatable Members

		public Point AnimatableValue
		{
			get { return this.Location; }
			set { this.Location = value; }
		}

		public Point AnimatableMinValue
		{
			get { return new Point(int.MinValue, int.MinValue); }
		}

		public Point AnimatableMaxValue
		{
			get { return new Point(int.MaxValue, int.MaxValue); }
		}

		/// <summary>
		/// Nothing happens on completion; the form stays where the last value put it.
		/// </summary>
		public void AnimatableDone( AnimResult result, object tag )
		{
		}
		#endregion
	}
}
