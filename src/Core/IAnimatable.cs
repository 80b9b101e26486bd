using System.Drawing;

namespace PelteMex.Core
{
	/// <summary>
	/// Something an Animator or Dragimator can move: one 2D value kept between a minimum and a
	/// maximum, told when the animation ends.
	/// </summary>
	public interface IAnimatable
	{
		Point AnimatableValue { get; set; }
		Point AnimatableMinValue { get; }
		Point AnimatableMaxValue { get; }
		void AnimatableDone(AnimResult result, object tag);
	}
}
