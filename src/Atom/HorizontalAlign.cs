namespace PelteMex.Atom
{
	/// <summary>
	/// Where a free-form layout keeps a child across its parent; Left, the default, leaves the
	/// child where it was put.
	/// </summary>
	public enum HorizontalAlign
	{
		Left,
		Center,
		Right,
		Stretch
	}
}
