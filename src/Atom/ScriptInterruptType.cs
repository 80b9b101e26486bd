using PelteMex.AseCore.Engine;

namespace PelteMex.Atom
{
	/// <summary>
	/// How an object's event script runs beside the scripts already running, by the same numbers
	/// as AseInterruptType: Keep lets them keep running.
	/// </summary>
	public enum ScriptInterruptType
	{
		Exclusive	= AseInterruptType.Exclusive,
		Interrupt	= AseInterruptType.Interrupt,
		Keep		= AseInterruptType.Concurrent,
		Default		= AseInterruptType.Default,
		None		= AseInterruptType.None
	}
}
