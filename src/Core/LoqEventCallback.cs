using System;
using System.Runtime.InteropServices;

namespace PelteMex.Core
{
	/// <summary>
	/// The function the Loquendo library calls back with a speech event: the prompt, the reason
	/// (1 is the end of speech), the event's data and the user pointer given with ttsSetCallback.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void LoqEventCallback(UInt32 promptId, int nReason, IntPtr lData, IntPtr pUser);
}
