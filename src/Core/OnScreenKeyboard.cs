/*
 * Locates the Windows on-screen keyboard program under the directory named by the WINDIR
 * environment variable and launches it when found. Both public methods go through the private
 * HasKeyboard, which returns whether the program exists and where it is.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace PelteMex.Core
{
    public class OnScreenKeyboard
    {
        public static bool HasKeyboard()
        {
            string oskExe;
            return HasKeyboard(out oskExe);
        }
        /// <summary>
        /// Does nothing when no keyboard program is found.
        /// </summary>
        public static void Start()
        {
            string oskExe;
            if (HasKeyboard(out oskExe))
                Process.Start(oskExe);
        }

        private static bool HasKeyboard(out string oskExe)
        {
            string sysDir;
            string oskInSys32;
            // When WINDIR is unset, the empty base makes the candidate paths relative to the
            // current directory.
            sysDir = Environment.GetEnvironmentVariable("WINDIR") ?? string.Empty;	// unset off Windows, where there is no osk.exe
            oskInSys32 =null;
            if (oskInSys32 == null)
            {
                // The sysnative folder is tried before system32. On 64-bit Windows, sysnative lets
                // a 32-bit process reach the real system folder.
                oskInSys32 = Path.Combine(Path.Combine(sysDir, "sysnative"), "osk.exe");
                if (!File.Exists(oskInSys32))
                    oskInSys32 = null;
            }
            if (oskInSys32 == null)
            {
                oskInSys32 = Path.Combine(Path.Combine(sysDir, "system32"), "osk.exe");
                if (!File.Exists(oskInSys32))
                    oskInSys32 = null;
            }

            ProcessStartInfo psi = new ProcessStartInfo(oskInSys32);

            // When neither candidate exists, the start info carries no file name. The method then
            // reports false with an empty path.
            if (psi == null || string.IsNullOrEmpty(psi.FileName))
            {
                oskExe = "";
                return false;
            }
            else
            {
                oskExe = oskInSys32;
                return true;
            }
        }
    }
}
