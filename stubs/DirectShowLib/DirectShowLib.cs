// Stand-in for DirectShowLib, the managed wrapper of Windows' DirectShow (no package serves it here,
// and there is no DirectShow off Windows). A plain video renderer: FilterGraph takes an existing file,
// keeps the play/pause/stop state and the seek position, and draws nothing. It knows no clip length
// (duration 0) and queues no graph events. Called members only.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    /// <summary>
    /// Checks only that the file exists and keeps its path; DirectShow's RenderFile also builds the
    /// decoding chain and fails on a file it cannot render, which this stub accepts.
    /// </summary>
    public enum EventCode { Complete = 0x01, ErrorAbort = 0x03 }

    public enum OABool { False = 0, True = -1 }

    [Flags]
    public enum WindowStyle { ClipChildren = 0x02000000, ClipSiblings = 0x04000000, Child = 0x40000000 }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }
    }

    public interface IGraphBuilder { int RenderFile(string file, string playList); }

    public interface IMediaControl { int Run(); int Pause(); int Stop(); }

    public interface IMediaEventEx
    {
        int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int timeout);
        int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2);
        int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData);
    }

    public interface IMediaSeeking { }

    public interface IMediaPosition
    {
        int get_Duration(out double duration);
        int get_CurrentPosition(out double position);
        int put_CurrentPosition(double position);
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr owner);
        int put_WindowStyle(WindowStyle style);
        int put_MessageDrain(IntPtr drain);
        int get_Visible(out OABool visible);
        int put_Visible(OABool visible);
        int get_Height(out int height);
        int SetWindowPosition(int left, int top, int width, int height);
        int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
    }

    public interface IBasicVideo { }

    public interface IBasicAudio { }

    public interface IVideoFrameStep { int CanStep(int multiple, object filter); }

    public class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaSeeking, IMediaPosition,
        IVideoWindow, IBasicVideo, IBasicAudio, IVideoFrameStep
    {
        private const int E_ABORT = unchecked((int)0x80004004);
        private const int FileNotFound = unchecked((int)0x80070002);

        private string _file;
        private double _position;
        private OABool _visible = OABool.True;
        private int _height;

        public int RenderFile(string file, string playList)
        {
            if (!File.Exists(file))
                return FileNotFound;
            _file = file;
            return 0;
        }

        public int Run() { return _file == null ? E_ABORT : 0; }
        public int Pause() { return 0; }
        public int Stop() { _position = 0; return 0; }

        public int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int timeout)
        {
            eventCode = 0;
            param1 = param2 = IntPtr.Zero;
            return E_ABORT;
        }

        public int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2) { return 0; }
        public int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData) { return 0; }

        public int get_Duration(out double duration) { duration = 0; return 0; }
        public int get_CurrentPosition(out double position) { position = _position; return 0; }
        public int put_CurrentPosition(double position) { _position = position; return 0; }

        public int put_Owner(IntPtr owner) { return 0; }
        public int put_WindowStyle(WindowStyle style) { return 0; }
        public int put_MessageDrain(IntPtr drain) { return 0; }
        public int get_Visible(out OABool visible) { visible = _visible; return 0; }
        public int put_Visible(OABool visible) { _visible = visible; return 0; }
        public int get_Height(out int height) { height = _height; return 0; }
        /// <summary>
        /// Keeps only the height, so get_Height reports the last height passed here rather than the
        /// size of a real video window.
        /// </summary>
        public int SetWindowPosition(int left, int top, int width, int height) { _height = height; return 0; }
        public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) { return 0; }

        /// <summary>
        /// Always gives 1 (S_FALSE), which DirectShow returns when the graph cannot step frame by
        /// frame.
        /// </summary>
        public int CanStep(int multiple, object filter) { return 1; }
    }
}
