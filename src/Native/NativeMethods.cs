/*
 * Declares, for platform invoke, the Win32 constants, structures and entry points the program
 * calls, grouped by use. Their values and field layouts must match the Windows headers exactly, or
 * calls read the wrong bytes. DoExitWin is the one method with a body. It opens this process's
 * token and enables the shutdown privilege, and only then asks Windows to end the session, because
 * ExitWindowsEx needs that privilege to shut down or reboot.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PelteMex.Native
{
	/// <summary>
	/// The Windows calls the program makes itself: window messages, window placement, sounds,
	/// process tokens and shutdown, folders and the command line.
	/// </summary>
	public static partial class NativeMethods
	{
		#region Window messages
		public const int WM_SETREDRAW		= 0x000B;
		public const int WM_SETCURSOR		= 0x0020;
		public const int WM_MOUSEACTIVATE	= 0x0021;
		public const int WM_NCMOUSEMOVE		= 0x00A0;
		public const int WM_KEYDOWN			= 0x0100;
		public const int WM_MOUSEMOVE		= 0x0200;
		public const int WM_LBUTTONDOWN		= 0x0201;
		public const int WM_LBUTTONUP		= 0x0202;
		public const int WM_LBUTTONDBLCLK	= 0x0203;
		/// <summary>
		/// Trackbar message that fills a RECT with the thumb's bounds; it is sent through the
		/// SendMessage overload that takes a ref RECT.
		/// </summary>
		public const int TBM_GETTHUMBRECT	= 0x0419;

		/// <summary>
		/// Field order matches the Win32 RECT; Right and Bottom are edge coordinates, not a width
		/// and height.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		/// <summary>
		/// Mirrors the Win32 MSG with its POINT flattened into ptX and ptY, so the sequential
		/// layout keeps the same field offsets.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MSG
		{
			public IntPtr hwnd;
			public uint message;
			public IntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public int ptX;
			public int ptY;
		}

		public enum PeekMessageOption : uint
		{
			PM_NOREMOVE = 0,
			PM_REMOVE = 1
		}

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref RECT lParam);

		// PeekMessage, TranslateMessage and DispatchMessage: stubs/User32/NativeMethods.Messages.cs
		#endregion

		#region Window placement
		public const int SW_SHOWNOACTIVATE	= 4;
		/// <summary>
		/// Combined in SetWindowPos, NOSIZE and NOMOVE make the call change only the z-order, and
		/// NOACTIVATE leaves the focus where it is.
		/// </summary>
		public const uint SWP_NOSIZE		= 0x0001;
		public const uint SWP_NOMOVE		= 0x0002;
		public const uint SWP_NOACTIVATE	= 0x0010;
		public static readonly IntPtr HWND_TOP = IntPtr.Zero;

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
		#endregion

		#region Sound
		[Flags]
		public enum SoundFlags : uint
		{
			SND_SYNC	= 0x0000,
			SND_ASYNC	= 0x0001,
			SND_MEMORY	= 0x0004,
			SND_NOSTOP	= 0x0010,
			SND_PURGE	= 0x0040
		}

		// PlaySound, winmm's, stands in stubs/WinMM.
		#endregion

		#region Process tokens
		public const uint TOKEN_QUERY				= 0x0008;
		public const uint TOKEN_ADJUST_PRIVILEGES	= 0x0020;
		public const int SE_PRIVILEGE_ENABLED		= 0x0002;
		public const string SE_SHUTDOWN_NAME		= "SeShutdownPrivilege";

		public enum AccessTokens : uint
		{
			TOKEN_QUERY = 0x0008
		}

		public enum TOKEN_INFORMATION_CLASS
		{
			TokenUser = 1,
			TokenElevationType = 18,
			TokenElevation = 20
		}

		/// <summary>
		/// Sid points into the buffer that GetTokenInformation filled, so it is valid only while
		/// that buffer lives.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SID_AND_ATTRIBUTES
		{
			public IntPtr Sid;
			public uint Attributes;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct TOKEN_USER
		{
			public SID_AND_ATTRIBUTES User;
		}

		/// <summary>
		/// A token privilege list of one entry.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct TokPriv1Luid
		{
			/// <summary>
			/// Pack = 1 places the fields at offsets 0, 4 and 12, for 16 bytes, matching a
			/// TOKEN_PRIVILEGES of one entry; default packing would pad Luid to offset 8 and shift
			/// Attr.
			/// </summary>
			public int Count;
			public long Luid;
			public int Attr;
		}

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, ref IntPtr tokenHandle);

		/// <summary>
		/// The caller supplies the buffer; returnLength reports the bytes written or, when the
		/// buffer is too small, the size needed.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetTokenInformation(IntPtr tokenHandle, TOKEN_INFORMATION_CLASS infoClass,
			IntPtr info, uint infoLength, ref uint returnLength);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ConvertSidToStringSid(IntPtr sid, [MarshalAs(UnmanagedType.LPTStr)] ref string stringSid);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool LookupPrivilegeValue(string host, string name, ref long luid);

		/// <summary>
		/// With a buffer length of zero and null previousState and returnLength, the old privilege
		/// state is not handed back.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, [MarshalAs(UnmanagedType.Bool)] bool disableAll,
			ref TokPriv1Luid newState, int bufferLength, IntPtr previousState, IntPtr returnLength);
		#endregion

		#region Shutdown
		[Flags]
		public enum ExitWindows : uint
		{
			Reboot		= 0x02,
			Force		= 0x04
		}

		[Flags]
		public enum ShutdownReason : uint
		{
			SHTDN_REASON_MINOR_INSTALLATION	= 0x00000002,
			SHTDN_REASON_MAJOR_APPLICATION	= 0x00040000
		}

		/// <summary>
		/// Starts a shutdown that waits timeout seconds while showing message, and it can be
		/// cancelled during that time.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool InitiateSystemShutdownEx(string machineName, string message, uint timeout,
			[MarshalAs(UnmanagedType.Bool)] bool forceAppsClosed, [MarshalAs(UnmanagedType.Bool)] bool rebootAfterShutdown,
			ShutdownReason reason);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ExitWindowsEx(ExitWindows flags, ShutdownReason reason);

		/// <summary>
		/// Ends the Windows session as the ExitWindows flags ask (9 shuts down and powers off),
		/// first giving this process the right to shut down.
		/// </summary>
		public static bool DoExitWin(int flags)
		{
			IntPtr token = IntPtr.Zero;
			// The token needs ADJUST_PRIVILEGES to enable the shutdown right, and QUERY alongside
			// it.
			OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref token);
			TokPriv1Luid privilege;
			privilege.Count = 1;
			privilege.Luid = 0;
			privilege.Attr = SE_PRIVILEGE_ENABLED;
			// A privilege is named by a string but enabled by its locally unique identifier, so
			// the name is first looked up into privilege.Luid.
			LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref privilege.Luid);
			AdjustTokenPrivileges(token, false, ref privilege, 0, IntPtr.Zero, IntPtr.Zero);
			// Reason 0 gives no shutdown reason code; flags are cast straight to ExitWindows, so
			// for example 6 means Reboot with Force, restarting without waiting for programs to
			// close.
			return ExitWindowsEx((ExitWindows)flags, 0);
		}
		#endregion

		#region Modules, folders and the command line
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern IntPtr LoadLibrary(string fileName);

		/// <summary>
		/// Uses Ansi because export names are single-byte strings and GetProcAddress has no
		/// wide-character form.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr GetProcAddress(IntPtr module, string procName);

		// SHGetSpecialFolderPath: stubs/Shell32/NativeMethods.Folders.cs

		/// <summary>
		/// Splits a command line as Windows does; the result is freed with LocalFree.
		/// </summary>
		[DllImport("shell32.dll", SetLastError = true)]
		public static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string commandLine, out int argc);
		#endregion
	}
}
