namespace PelteMex.Core
{
	/// <summary>
	/// Vertical placement of text or an image in its box. None means not set, so the caller's own
	/// default applies.
	/// </summary>
	public enum VerticalJust
	{
		Top,
		Center,
		Bottom,
		None
	}
}
