using System.Runtime.InteropServices;

namespace CLI
{
    /// <summary>
    /// The rest of the player wrapper: making the native player, opening a byte range of a file,
    /// the video rectangle and frame, and the end-of-media callback.
    /// </summary>
    public partial class CMFPlayerCLI
    {
        private PlaybackCompleteDelegate m_PlaybackComplete;

        public unsafe CMFPlayerCLI()
            : base(NativeMethods.create())
        {
            NativeMethods.init(m_Instance);
        }

        // <summary>
        // Open length bytes from offset of the file; -1 for both opens the whole file. Returns 0
        // when the file opened, or an error code.
        // </summary>
        public unsafe int open_file(string pURI, string pSrcExtension, int offset, int length)
        {
            if (m_Instance == null)
                return -1;

            return NativeMethods.open_file(m_Instance, pURI, pSrcExtension, offset, length);
        }

        /// <summary>
        /// Called when the media has played to its end.
        /// </summary>
        public unsafe PlaybackCompleteDelegate playback_complete_delegate
        {
            get { return m_PlaybackComplete; }
            set
            {
                m_PlaybackComplete = value;
                if (m_Instance != null)
                    NativeMethods.set_playback_complete(m_Instance, value);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool set_video_rect(int top, int left, int height, int width)
        {
            if (m_Instance == null)
                return true;

            return NativeMethods.set_video_rect(m_Instance, top, left, height, width);
        }

        public unsafe void get_video_rect(ref int top, ref int left, ref int width, ref int height)
        {
            if (m_Instance != null)
                NativeMethods.get_video_rect(m_Instance, ref top, ref left, ref width, ref height);
        }

        public unsafe void get_native_video_size(ref int width, ref int height, ref int arWidth, ref int arHeight)
        {
            if (m_Instance != null)
                NativeMethods.get_native_video_size(m_Instance, ref width, ref height, ref arWidth, ref arHeight);
        }

        /// <summary>
        /// The frame shown now as a bitmap file's bytes, or null when there is none.
        /// </summary>
        public unsafe void get_current_frame(ref byte[] frame)
        {
            if (m_Instance == null)
            {
                frame = null;
                return;
            }

            NativeMethods.get_current_frame(m_Instance, ref frame);
        }
    }
}
