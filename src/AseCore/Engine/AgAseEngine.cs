using System;

using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Metadata;

namespace PelteMex.AseCore.Engine
{
	#region instance

	public enum AseContextEventType
	{
		Paused,
		Ended
	}

	public enum AseContextState
	{
		Idle = 0,
		Running = 1,
		Finished = 2
	}

	/// <summary>
	/// Controls how a new script context relates to ones already running.
	/// </summary>
	public enum AseInterruptType
	{
		Exclusive = 0,
		Interrupt = 1,
		Concurrent = 2,
		/// <summary>
		/// Uses the interrupt level chosen by the user.
		/// </summary>
		Default = 3,			// the interrupt level they chose
		/// <summary>
		/// The event joins the queue of the events raised with it and runs after them.
		/// </summary>
		None = 4,
		/// <summary>
		/// The names the script editor offers: others wait (Exclusive), others go on (Concurrent),
		/// others stop (Interrupt).
		/// </summary>
		SuspendAll = Exclusive,
		LeaveAsIs = Concurrent,
		InterruptAll = Interrupt
	}

	/// <summary>
	/// Continue means the context needs more updates; Done means it finished.
	/// </summary>
	public enum AseUpdateResult
	{
		Error = 0,
		Ok = 1,
		Done = 2,
		Continue = 3,
		/// <summary>
		/// Nothing was running, so nothing was updated.
		/// </summary>
		NoUpdate = 4,
		/// <summary>
		/// Some context ran but is not finished (it waits or sleeps).
		/// </summary>
		Updated = 5,
		/// <summary>
		/// A child context finished and its parent is told so.
		/// </summary>
		NotifyChildrenDone = 6
	}

	#endregion

	#region interfaces

	/// <summary>
	/// Script type wrapper that can report and perform conversion to a .NET type.
	/// </summary>
	public interface IAseType
	{
		string			Name						{ get; }
		bool			IsValueType					{ get; }

		bool			CanConvertToType(Type destType);
		object			ConvertToType(Type destType);
	}

	#endregion
}
