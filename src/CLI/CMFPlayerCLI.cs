using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CLI
{
    public partial class CMFPlayerCLI : NativePlayerHandle
    {
        /// <summary>
        /// Releases the native player once: it is uninitialized before it is deleted, and the field
        /// is cleared so a second call does nothing and later calls take their null branches.
        /// </summary>
        private unsafe void DestroyPlayer()
        {
            if (m_Instance != null)
            {
                CMediaPlayer* p = m_Instance;
                NativeMethods.uninit(p);
                NativeMethods.delete(p);
                // Clearing the field after deletion keeps the other methods from passing a freed
                // pointer to native code.
                m_Instance = null;
            }
        }

        // <summary>
        // Open the specified URI or file path.
        // </summary>
        public int open_file(string pURI, string pSrcExtension)
        {
            // The two -1 arguments are passed to the longer overload whenever no further values
            // are given.
            return open_file(pURI, pSrcExtension, -1, -1);
        }

        /// <summary>
        /// Set the video playback window.
        /// </summary>
        /// <param name="hVideoWnd">HWND of window to play video.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool set_video_window(IntPtr hVideoWnd)
        {
            System.Console.WriteLine("set_video_window: ");
            // With no native player this reports success without doing anything, so callers cannot
            // tell a closed player from a successful call.
            if (m_Instance == null)
                return true;

            // The window handle is passed on as a raw pointer; a zero handle is forwarded
            // unchanged.
            return NativeMethods.set_video_window(m_Instance, hVideoWnd.ToPointer());
            
		}

        /// <summary>
        /// Start playback from the current position.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool play()
        {
            System.Console.Write("play: ");
            if (m_Instance == null)
                return true;

            return NativeMethods.control_play(m_Instance);
        }

        // <summary>
        // Pause the playback.
        // </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool pause()
        {
            System.Console.WriteLine("pause: ");
            if (m_Instance == null)
                return true;

            return NativeMethods.control_pause(m_Instance);
            
		}

        // <summary>
        // Stop the playback.
        // </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool stop()
        {
            System.Console.WriteLine("stop: ");
            if (m_Instance == null)
                return true;

            return NativeMethods.control_stop(m_Instance);
            
		}

        // <summary>
        // Sets the audio amplitude.
        // </summary>
        // <param name="nVolume"> the volume range is from 0 (silence) to 100 (full volume).</param> 
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool set_volume(int nVolume)
        {
            System.Console.WriteLine("set_volume: ");
            if (m_Instance == null)
                return true;

            // The value is forwarded unchecked, so keeping it within 0 to 100 is up to the caller.
            return NativeMethods.set_volume(m_Instance, nVolume);
            
		}

		//<summary>
        // Gets the audio amplitude.
    	//</summary>
    	// <returns>
		// the volume range is from 0 (silence) to 100 (full volume).
        // </returns>
        public unsafe int get_volume()
        {
            System.Console.WriteLine("get_volume: ");
            // With no native player this returns 1 rather than 0, which is a valid volume value.
            if (m_Instance == null)
                return 1;

            return NativeMethods.get_volume(m_Instance);
            
		}
        // <summary>
        // Mutes or unmutes the audio.
        // </summary>
        // <param name="bMute">Mutes the audio by setting it to TRUE and unmutes it by setting it to FALSE.</param> 
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool set_mute([MarshalAs(UnmanagedType.U1)] bool bMute)
        {
            System.Console.WriteLine("set_mute: ");
            if (m_Instance == null)
                return true;

            return NativeMethods.set_mute(m_Instance, bMute);
            
		}

        // <summary>
        // Gets the audio mute state.
        // </summary>
        // <returns>
        // returns true if the audio is muted. Otherwise, returns false.
        // </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool get_mute()
        {
            System.Console.WriteLine("get_mute: ");
            // With no native player this reports muted.
            if (m_Instance == null)
                return true;

            return NativeMethods.get_mute(m_Instance);
        }

        /// <summary>
        /// Returns whether a song will repeat after finishing or not
        /// </summary>
        /// <returns>True if a song repeats after finishing, false if it does not</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool get_repeat()
        {
            System.Console.WriteLine("get_repeat: ");
            // With no native player this reports that repeat is on.
            if (m_Instance == null)
                return true;

            return NativeMethods.get_repeat(m_Instance);
        }

        /// <summary>
        /// Sets the value of whether a song will repeat after finishing or not
        /// </summary>
        /// <param name="bRepeat">True if the song should will repeat, false otherwise</param>
        /// <returns>True if it was set correctly, false otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool set_repeat([MarshalAs(UnmanagedType.U1)] bool bRepeat)
        {
            System.Console.Write("set_repeat: ");
            System.Console.Write(bRepeat);
            if (m_Instance == null)
                return true;

            return NativeMethods.set_repeat(m_Instance, bRepeat);
        }

        /// <summary>
        /// Returns the native duration unchanged, or 0 when there is no native player.
        /// </summary>
        public unsafe long get_duration()
        {
            System.Console.WriteLine("get_duration: ");
            if (m_Instance == null)
                return 0;

            return NativeMethods.get_duration(m_Instance);
            
		}

        /// <summary>
        /// Returns the native position unchanged, or 0 when there is no native player, the same as
        /// a position at the start.
        /// </summary>
        public unsafe long get_position()
        {
            System.Console.WriteLine("get_position: ");
            if (m_Instance == null)
                return 0;

            return NativeMethods.get_position(m_Instance);
            
		}

        /// <summary>
        /// The position is forwarded unchecked; with no native player the call does nothing and
        /// reports nothing.
        /// </summary>
        public unsafe void set_position(long hnsPosition)
        {
            System.Console.Write("set_position: ");
            System.Console.WriteLine(hnsPosition);
            if (m_Instance != null)
                NativeMethods.set_position(m_Instance, hnsPosition);
            
		}

        public unsafe PlayerState get_state()
        {
            System.Console.WriteLine("get_state: ");
            if (m_Instance == null)
                return PlayerState.Closed;

            // The native state number is cast directly, so it only makes sense while both sides
            // number their states the same way.
            return (PlayerState)NativeMethods.get_state(m_Instance);
        
		}

        // <summary>
        // Repaint the video window. Call this method on receipt of WM_PAINT.
        // </summary>
        public unsafe int repaint()
        {
            System.Console.WriteLine("repaint: ");
            if (m_Instance == null)
                return 0;

            return NativeMethods.repaint(m_Instance);

        }

        /// <summary>
        /// With this attribute, corrupted-state exceptions raised during native cleanup can reach
        /// this method's handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block makes sure the base class still runs its own cleanup even
                    // if destroying the player throws.
                    DestroyPlayer();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // During finalization only the base class releases the native player.
                base.Dispose(false);
            }
        }
    }
}
