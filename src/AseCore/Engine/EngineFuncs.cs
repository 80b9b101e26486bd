using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Helpers the actions share: printing to the script debugger, time unit changes, and the
	/// pages design scripts ask to be made from templates (the page generator takes them off).
	/// </summary>
	public static class EngineFuncs
	{
		private static Stack<NewPageFromTemplateData> _newPageFromTemplateStack = new Stack<NewPageFromTemplateData>();

		/// <summary>
		/// Prints to the debugger of the context's engine, or to the trace when there is none.
		/// </summary>
		public static void DbPrint(AseContext context, string message)
		{
			if (context != null && context.Engine != null && context.Engine.Debugger != null)
				context.Engine.Debugger.DebugPrint(message);
			else
				Trace.WriteLine("DbPrint: " + message);
		}

		/// <summary>
		/// Seconds to whole milliseconds.
		/// </summary>
		public static int DoubleToMsec(double seconds)
		{
			return (int)Math.Round(seconds * 1000.0);
		}

		/// <summary>
		/// Seconds to media time units of 100 nanoseconds.
		/// </summary>
		public static long DoubleToNsec(double seconds)
		{
			return (long)Math.Round(seconds * 10000000.0);
		}

		/// <summary>
		/// Media time units of 100 nanoseconds to seconds.
		/// </summary>
		public static double NsecToDouble(long units)
		{
			return units / 10000000.0;
		}

		public static void NewPageFromTemplateStackPush(NewPageFromTemplateData data)
		{
			lock (_newPageFromTemplateStack)
				_newPageFromTemplateStack.Push(data);
		}

		public static NewPageFromTemplateData NewPageFromTemplateStackPop()
		{
			lock (_newPageFromTemplateStack)
				return _newPageFromTemplateStack.Pop();
		}

		public static int NewPageFromTemplateStackCount
		{
			get { lock (_newPageFromTemplateStack) return _newPageFromTemplateStack.Count; }
		}

		public static void NewPageFromTemplateStackClear()
		{
			lock (_newPageFromTemplateStack)
				_newPageFromTemplateStack.Clear();
		}
	}
}
