namespace PelteMex.Core
{
	/// <summary>
	/// Units a length is shown or stored in; Unit converts between them through pixels. The
	/// settings lists offer every value, in this order.
	/// </summary>
	public enum UnitType
	{
		Pixels,
		Inches,
		Centimeters,
		Millimeters,
		Points,
		Picas,
		Twips,
		Printer,
		Thousandth
	}
}
