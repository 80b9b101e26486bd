/*
 * Names the horizontal and vertical ruler orientations as 0 and 1.
 */
namespace PelteMex
{
	public enum RulerOrientation
	{
		Horizontal = 0,
		Vertical = 1,
	}
}
