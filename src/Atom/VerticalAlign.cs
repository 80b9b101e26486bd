namespace PelteMex.Atom
{
	/// <summary>
	/// Where a free-form layout keeps a child down its parent; Top, the default, leaves the child
	/// where it was put.
	/// </summary>
	public enum VerticalAlign
	{
		Top,
		Center,
		Bottom,
		Stretch
	}
}
