// Stand-in for user32's PeekMessage, TranslateMessage and DispatchMessage, which Mono's user32 lacks.
// It hands on to Mono's own message queue for this thread (System.Windows.Forms.XplatUI, the one that
// Application.DoEvents pumps). A thread that made no window has no queue there, and that queue
// cannot look at a message without taking it: a peek on such a thread, or with PM_NOREMOVE, finds
// nothing waiting.
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PelteMex.Native
{
	public static partial class NativeMethods
	{
		private static readonly Type XplatUI = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
		private static readonly Type XplatMSG = typeof(Form).Assembly.GetType("System.Windows.Forms.MSG");
		private static readonly FieldInfo XplatQueues = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11")
			.GetField("MessageQueues", BindingFlags.Static | BindingFlags.NonPublic);

		/// <summary>The message last taken from Mono's queue on this thread, as that queue hands it out:
		/// the one that TranslateMessage and DispatchMessage pass on.</summary>
		[ThreadStatic]
		private static object _taken;

		private static object CallXplat(string name, Type[] types, object[] args)
		{
			try
			{
				return XplatUI.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic, null, types, null).Invoke(null, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>
		/// A window handle of 0 peeks at every window of this thread.
		/// </summary>
		public static bool PeekMessage(ref MSG msg, int hWnd, uint filterMin, uint filterMax, PeekMessageOption remove)
		{
			Hashtable queues = (Hashtable)XplatQueues.GetValue(null);
			object queue = queues == null ? null : queues[Thread.CurrentThread];
			if (remove != PeekMessageOption.PM_REMOVE || queue == null)
				return false;
			object[] args = { queue, Activator.CreateInstance(XplatMSG), new IntPtr(hWnd), (int)filterMin, (int)filterMax, (uint)remove };
			if (!(bool)CallXplat("PeekMessage", new[] { typeof(object), XplatMSG.MakeByRefType(), typeof(IntPtr), typeof(int), typeof(int), typeof(uint) }, args))
				return false;
			_taken = args[1];
			msg.hwnd = (IntPtr)Field("hwnd");
			msg.message = (uint)Convert.ToInt32(Field("message"));
			msg.wParam = (IntPtr)Field("wParam");
			msg.lParam = (IntPtr)Field("lParam");
			msg.time = (uint)Field("time");
			return true;
		}

		private static object Field(string name)
		{
			return XplatMSG.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(_taken);
		}

		public static bool TranslateMessage(ref MSG msg)
		{
			return (bool)CallXplat("TranslateMessage", new[] { XplatMSG.MakeByRefType() }, new[] { _taken });
		}

		public static IntPtr DispatchMessage(ref MSG msg)
		{
			return (IntPtr)CallXplat("DispatchMessage", new[] { XplatMSG.MakeByRefType() }, new[] { _taken });
		}
	}
}
