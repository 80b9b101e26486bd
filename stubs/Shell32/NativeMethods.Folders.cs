// Stand-in for shell32's SHGetSpecialFolderPath, which Mono lacks. It gives this host's answer: the
// folder that Environment.GetFolderPath gives for the special folder of the CSIDL asked (the two share
// their numbers). Where the host has no such folder (Mono has no common documents folder) the path
// stays empty and the call answers false, as shell32 does for a folder it can't find.
using System;
using System.Text;

namespace PelteMex.Native
{
	public static partial class NativeMethods
	{
		/// <summary>
		/// Writes the folder of a CSIDL value into path, which must hold 260 characters.
		/// </summary>
		public static bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder path, int folder, bool create)
		{
			string found = Environment.GetFolderPath((Environment.SpecialFolder)folder,
				create ? Environment.SpecialFolderOption.Create : Environment.SpecialFolderOption.None);
			path.Length = 0;
			path.Append(found);
			return found.Length > 0;
		}
	}
}
