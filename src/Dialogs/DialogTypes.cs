/*
 * Defines the cancel behaviors and a callback that turns slider values into text.
 */
namespace PelteMex.Dialogs
{
	public enum CancelBehavior
	{
		Cancel = 0,
		Close = 1,
		Hide = 2,
	}

	public delegate string NumberSliderValueFn(int value);
}
