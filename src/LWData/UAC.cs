/*
 * Reports whether the process runs elevated and which elevation type its token has. IsElevated and
 * GetElevationType first check IsReallyVista, which probes kernel32 for an export. Where it is
 * missing they fall back to Administrator role membership. Where present they open the current
 * process token for query and read one fixed-size value through GetTokenInformation into unmanaged
 * memory, freeing the memory and closing the handle in finally blocks. Native call failures
 * surface as plain Exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using PelteMex.Native;

namespace PelteMex.LWData
{
	public static class UAC
	{
		#region Properties
		public static bool IsVistaOrHigher
		{
			get
			{
				// Version-number check only; the token code relies on IsReallyVista instead.
				return Environment.OSVersion.Version.Major >= 6;
			}
		}

		public static bool IsReallyVista
		{
			get
			{
				IntPtr haveFunc;
				IntPtr ptrModule;
				ptrModule = NativeMethods.LoadLibrary("kernel32");
				// A missing module and a missing export both yield false.
				if ( ptrModule != IntPtr.Zero )
					{
					haveFunc = NativeMethods.GetProcAddress(ptrModule, "CreateThreadpoolWait");
					if (haveFunc != IntPtr.Zero)
						return true;
					}
				return false;
			}
		}

		public static bool IsElevated
		{
			get
			{
				if (!IsReallyVista)
				{
					WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
					return pricipal.IsInRole(WindowsBuiltInRole.Administrator);
				}
				else
				{
					IntPtr tokenHandle = IntPtr.Zero;
					IntPtr curProcHandle = NativeMethods.GetCurrentProcess();
					if (curProcHandle == IntPtr.Zero)
						throw new Exception("Error getting current process handle");
					if (!NativeMethods.OpenProcessToken(curProcHandle,
						(uint)NativeMethods.AccessTokens.TOKEN_QUERY, ref tokenHandle))
						throw new Exception("Error opening process token");
					try
					{
						TOKEN_ELEVATION elev;
						elev.TokenIsElevated = 0;
						uint dwReturnLength = 0;
						int dwTokenIfoSize = Marshal.SizeOf(elev);
						IntPtr elevationTypePtr = Marshal.AllocHGlobal(dwTokenIfoSize);
						try
						{
							// Marshal the TOKEN_ELEVATION to native memory
							Marshal.StructureToPtr(elev, elevationTypePtr, true);

							// Retrieve the token information in a TOKEN_ELEVATION structure
							Boolean success = NativeMethods.GetTokenInformation(tokenHandle,
								NativeMethods.TOKEN_INFORMATION_CLASS.TokenElevation,
								elevationTypePtr, (uint)dwTokenIfoSize, ref dwReturnLength);
							// The call must report exactly the struct's size; any other length
							// counts as failure.
							if (((uint)dwTokenIfoSize != dwReturnLength) || (!success))
								throw new Exception("Error getting token information");

							elev = (TOKEN_ELEVATION)Marshal.PtrToStructure(elevationTypePtr, typeof(TOKEN_ELEVATION));
						}
						finally
						{
							Marshal.FreeHGlobal(elevationTypePtr);
						}
						// Any non-zero TokenIsElevated counts as elevated.
						return (elev.TokenIsElevated != 0);
					}
					finally
					{
						NativeMethods.CloseHandle(tokenHandle);
					}
				}
			}
		}

		#endregion Properties

		#region Methods

		private struct TOKEN_ELEVATION
		{
			public uint TokenIsElevated;
		}

		/// <summary>
		/// Numbered 1 to 3 so the raw Int32 read from the token casts directly to a member.
		/// </summary>
		public enum TOKEN_ELEVATION_TYPE : int
		{
			TokenElevationTypeDefault = 1,
			TokenElevationTypeFull,
			TokenElevationTypeLimited
		}

		public static TOKEN_ELEVATION_TYPE GetElevationType()
		{
			if (!IsReallyVista)
			{
				// Without the token query an administrator maps to Full and anyone else to
				// Default; Limited never comes from this path.
				if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
					return TOKEN_ELEVATION_TYPE.TokenElevationTypeFull;
				else
					return TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
			}
			else
			{
				IntPtr tokenHandle = IntPtr.Zero;
				IntPtr curProcHandle = NativeMethods.GetCurrentProcess();
				if (curProcHandle == IntPtr.Zero)
					throw new Exception("Error getting current process handle");
				if (!NativeMethods.OpenProcessToken(curProcHandle,
					(uint)NativeMethods.AccessTokens.TOKEN_QUERY, ref tokenHandle))
					throw new Exception("Error opening process token");
				try
				{
					TOKEN_ELEVATION_TYPE tet = TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
					uint dwReturnLength = 0;
					// The buffer is the size of an int, 4 bytes, matching the enum's int base
					// type.
					uint dwTokenIfoSize = (uint)Marshal.SizeOf((int)tet);
					IntPtr elevationTypePtr = Marshal.AllocHGlobal((int)dwTokenIfoSize);
					try
					{
						// Retrieve the token information as a TOKEN_ELEVATION_TYPE value
						Boolean success = NativeMethods.GetTokenInformation(tokenHandle,
							NativeMethods.TOKEN_INFORMATION_CLASS.TokenElevationType,
							elevationTypePtr, dwTokenIfoSize, ref dwReturnLength);
						if ((dwTokenIfoSize != dwReturnLength) || (!success))
							throw new Exception("Error getting token information");
						tet = (TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(elevationTypePtr);
					}
					finally
					{
						Marshal.FreeHGlobal(elevationTypePtr);
					}
					return tet;
				}
				finally
				{
					NativeMethods.CloseHandle(tokenHandle);
				}
			}
		}
		#endregion

	}
}
