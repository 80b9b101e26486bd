// Stand-in for the native media player class (CMediaPlayer) that src/CLI's CMFPlayerCLI wraps.
// The native player renders video into a window and plays sound on a device; neither can be had
// here. Only a handle to the stand-in player in NativeMethods is kept.
using System.Runtime.InteropServices;

namespace CLI
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CMediaPlayer
    {
        public int Id;
    }
}
