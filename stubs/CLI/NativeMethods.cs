// Stand-in for the native media player's calls that src/CLI's CMFPlayerCLI makes (open, play,
// pause, stop, volume, mute, repeat, duration, position, state, video window and rectangle,
// frame, end-of-media callback). The real player renders video and plays sound through devices
// that are not here, so this one renders nothing: it keeps each player's state and settings and
// plays by the clock. A wave file's length is read from its header; other media count as empty
// and end at once. At the end it stops, or starts again when repeat is on, and calls back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CLI
{
    /// <summary>
    /// When a player is created it gets the next number, which is written into the unmanaged
    /// CMediaPlayer block, and its state is kept in a static dictionary under that number. delete
    /// removes the entry and frees the block, and from then on Get answers with a fresh closed
    /// player. Position is StartPosition plus the player's Stopwatch time, capped at Duration. So
    /// pause folds the elapsed time into StartPosition and resets the clock, and set_position
    /// starts the clock again from the new start. A Ready or Closed player refuses to play, so
    /// open_file, which leaves it Stopped, has to come first. While playing, a one-shot Timer is
    /// set for the time left: after 4 seconds of a 10-second file it is set to 6000 ms. When it
    /// fires, OnEnd restarts the clock if Repeat is on; otherwise it stops at the end and calls the
    /// callback outside the lock. A wave's length is its data bytes times ten million over the fmt
    /// chunk's bytes per second.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        private class Player
        {
            public PlayerState State = PlayerState.Ready;
            public long Duration;
            public long StartPosition;
            public Stopwatch Clock = new Stopwatch();
            public int Volume = 100;
            public bool Mute;
            public bool Repeat;
            public IntPtr VideoWindow;
            public int Top, Left, Height, Width;
            public PlaybackCompleteDelegate Complete;
            public Timer EndTimer;

            public long Position
            {
                get { return Math.Min(Duration, StartPosition + Clock.Elapsed.Ticks); }
            }
        }

        private static readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();
        private static int _lastId;

        private static Player Get(CMediaPlayer* p)
        {
            lock (_players)
            {
                // A player already deleted, which a late end-of-media callback may still reach,
                // answers as a closed one.
                Player player;
                return _players.TryGetValue(p->Id, out player) ? player : new Player { State = PlayerState.Closed };
            }
        }

        public static CMediaPlayer* create()
        {
            CMediaPlayer* p = (CMediaPlayer*)Marshal.AllocHGlobal(sizeof(CMediaPlayer));
            lock (_players)
            {
                p->Id = ++_lastId;
                _players[p->Id] = new Player();
            }
            return p;
        }

        public static void init(CMediaPlayer* p)
        {
            Get(p).State = PlayerState.Ready;
        }

        public static void uninit(CMediaPlayer* p)
        {
            Player player = Get(p);
            lock (player)
            {
                StopTimer(player);
                player.State = PlayerState.Closed;
            }
        }

        public static void delete(CMediaPlayer* p)
        {
            lock (_players)
                _players.Remove(p->Id);
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>
        /// Opens length bytes from offset (-1 for the whole file). Returns 0, or an HRESULT for a
        /// file that can't be read.
        /// </summary>
        public static int open_file(CMediaPlayer* p, string uri, string extension, int offset, int length)
        {
            Player player = Get(p);
            long duration;
            try
            {
                using (FileStream fs = File.Open(uri, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    duration = WaveDuration(fs, Math.Max(offset, 0));
            }
            catch (IOException)
            {
                return unchecked((int)0x80070002);
            }
            catch (UnauthorizedAccessException)
            {
                return unchecked((int)0x80070005);
            }
            lock (player)
            {
                StopTimer(player);
                player.Duration = duration;
                player.StartPosition = 0;
                player.Clock.Reset();
                player.State = PlayerState.Stopped;
            }
            return 0;
        }

        public static bool control_play(CMediaPlayer* p)
        {
            Player player = Get(p);
            lock (player)
            {
                if (player.State == PlayerState.Closed || player.State == PlayerState.Ready)
                    return false;
                if (player.State != PlayerState.Started)
                {
                    player.State = PlayerState.Started;
                    player.Clock.Start();
                    ScheduleEnd(player);
                }
            }
            return true;
        }

        public static bool control_pause(CMediaPlayer* p)
        {
            Player player = Get(p);
            lock (player)
            {
                if (player.State != PlayerState.Started)
                    return false;
                StopTimer(player);
                player.StartPosition = player.Position;
                player.Clock.Reset();
                player.State = PlayerState.Paused;
            }
            return true;
        }

        public static bool control_stop(CMediaPlayer* p)
        {
            Player player = Get(p);
            lock (player)
            {
                if (player.State == PlayerState.Closed || player.State == PlayerState.Ready)
                    return false;
                StopTimer(player);
                player.StartPosition = 0;
                player.Clock.Reset();
                player.State = PlayerState.Stopped;
            }
            return true;
        }

        public static long get_duration(CMediaPlayer* p)
        {
            return Get(p).Duration;
        }

        public static long get_position(CMediaPlayer* p)
        {
            Player player = Get(p);
            lock (player)
                return player.Position;
        }

        public static void set_position(CMediaPlayer* p, long position)
        {
            Player player = Get(p);
            lock (player)
            {
                player.StartPosition = Math.Max(0, Math.Min(position, player.Duration));
                if (player.Clock.IsRunning)
                    player.Clock.Restart();
                else
                    player.Clock.Reset();
                if (player.State == PlayerState.Started)
                    ScheduleEnd(player);
            }
        }

        public static int get_state(CMediaPlayer* p)
        {
            return (int)Get(p).State;
        }

        public static bool set_volume(CMediaPlayer* p, int volume)
        {
            Get(p).Volume = volume;
            return true;
        }

        public static int get_volume(CMediaPlayer* p)
        {
            return Get(p).Volume;
        }

        public static bool set_mute(CMediaPlayer* p, bool mute)
        {
            Get(p).Mute = mute;
            return true;
        }

        public static bool get_mute(CMediaPlayer* p)
        {
            return Get(p).Mute;
        }

        public static bool set_repeat(CMediaPlayer* p, bool repeat)
        {
            Get(p).Repeat = repeat;
            return true;
        }

        public static bool get_repeat(CMediaPlayer* p)
        {
            return Get(p).Repeat;
        }

        public static bool set_video_window(CMediaPlayer* p, void* hWnd)
        {
            Get(p).VideoWindow = (IntPtr)hWnd;
            return true;
        }

        public static bool set_video_rect(CMediaPlayer* p, int top, int left, int height, int width)
        {
            Player player = Get(p);
            player.Top = top;
            player.Left = left;
            player.Height = height;
            player.Width = width;
            return true;
        }

        public static void get_video_rect(CMediaPlayer* p, ref int top, ref int left, ref int width, ref int height)
        {
            Player player = Get(p);
            top = player.Top;
            left = player.Left;
            width = player.Width;
            height = player.Height;
        }

        /// <summary>
        /// Nothing is decoded here, so there is no video size.
        /// </summary>
        public static void get_native_video_size(CMediaPlayer* p, ref int width, ref int height, ref int arWidth, ref int arHeight)
        {
            width = height = arWidth = arHeight = 0;
        }

        /// <summary>
        /// Nothing is rendered here, so there is no frame.
        /// </summary>
        public static void get_current_frame(CMediaPlayer* p, ref byte[] frame)
        {
            frame = null;
        }

        public static int repaint(CMediaPlayer* p)
        {
            return 0;
        }

        public static void set_playback_complete(CMediaPlayer* p, PlaybackCompleteDelegate complete)
        {
            Get(p).Complete = complete;
        }

        private static void ScheduleEnd(Player player)
        {
            StopTimer(player);
            long remaining = Math.Max(0, player.Duration - player.Position);
            player.EndTimer = new Timer(OnEnd, player, remaining / TimeSpan.TicksPerMillisecond, Timeout.Infinite);
        }

        private static void StopTimer(Player player)
        {
            if (player.EndTimer != null)
                player.EndTimer.Dispose();
            player.EndTimer = null;
        }

        private static void OnEnd(object state)
        {
            Player player = (Player)state;
            PlaybackCompleteDelegate complete;
            lock (player)
            {
                if (player.State != PlayerState.Started)
                    return;
                player.StartPosition = 0;
                player.Clock.Reset();
                if (player.Repeat)
                {
                    player.Clock.Start();
                    ScheduleEnd(player);
                    return;
                }
                StopTimer(player);
                player.StartPosition = player.Duration;
                player.State = PlayerState.Stopped;
                complete = player.Complete;
            }
            if (complete != null)
                complete();
        }

        /// <summary>
        /// The length of a RIFF wave file at the offset, in 100 ns units; 0 for anything else.
        /// </summary>
        internal static long WaveDuration(Stream stream, long offset)
        {
            BinaryReader reader = new BinaryReader(stream, Encoding.ASCII);
            stream.Seek(offset, SeekOrigin.Begin);
            if (stream.Length - offset < 12 || new string(reader.ReadChars(4)) != "RIFF")
                return 0;
            reader.ReadInt32();
            if (new string(reader.ReadChars(4)) != "WAVE")
                return 0;
            int bytesPerSecond = 0;
            while (stream.Position + 8 <= stream.Length)
            {
                string id = new string(reader.ReadChars(4));
                long size = reader.ReadUInt32();
                if (id == "fmt ")
                {
                    reader.ReadInt32();
                    reader.ReadInt32();
                    bytesPerSecond = reader.ReadInt32();
                    stream.Seek(size - 12, SeekOrigin.Current);
                }
                else if (id == "data")
                {
                    if (bytesPerSecond <= 0)
                        return 0;
                    size = Math.Min(size, stream.Length - stream.Position);
                    return size * TimeSpan.TicksPerSecond / bytesPerSecond;
                }
                else
                {
                    stream.Seek(size + (size & 1), SeekOrigin.Current);
                }
            }
            return 0;
        }
    }
}
