namespace PelteMex.AseAtom
{
	/// <summary>
	/// Which form of an object's text an action gives: the plain text, the text with its markup
	/// (formatting, symbols and speech codes), or the text as it is spoken.
	/// </summary>
	public enum ActionTextType
	{
		TextOnly	= 0,
		Markup		= 1,
		Speaking	= 2
	}
}
