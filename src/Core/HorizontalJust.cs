namespace PelteMex.Core
{
	/// <summary>
	/// Horizontal placement of text or an image in its box. None means not set, so the caller's
	/// own default applies.
	/// </summary>
	public enum HorizontalJust
	{
		Left,
		Center,
		Right,
		None
	}
}
