/*
 * Debug logging entry whose calls are kept only in builds defining DEBUG.
 */
using System.Diagnostics;

namespace PelteMex.Services.FileMonitorServices
    {
    public static class DebugLog
        {
        [Conditional("DEBUG")]
        public static void WriteLine(string message)
            {
            }
        }

    }
