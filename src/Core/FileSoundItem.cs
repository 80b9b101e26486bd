/*
 * Plays a sound either from a media file, through a player object bound to a window handle, or
 * from an in-memory byte buffer, through the Win32 PlaySound call. Each class's DoPlayNow plays on
 * the caller's thread. When async is requested, it plays on a new thread that calls DonePlayNow
 * when playback ends. In the file item, DoPlay, Halt, Pause, Resume and Dispose share the _player
 * reference and the _haltSeen, _itemCompleted and _playingAsyc flags. Those flags are updated
 * under lock(this) in DoPlay's cleanup, in the completion handler and in Dispose.
 */
using System;

using System.Threading;
using System.Drawing;

using PelteMex.Native;

using Microsoft.Win32.SafeHandles;

namespace PelteMex.Core
{
    public class SoundFileSoundItem : SoundItem
    {
        private string _fileName;

        /// <summary>
        /// _player exists only between its creation and disposal in DoPlay, so Halt, Pause and
        /// Resume do nothing outside a play.
        /// </summary>
        private IntPtr _hWnd;
        private MediaPlayer _player;

        /// <summary>
        /// _haltSeen ends DoPlay's wait loop; it is set by Halt, or by Dispose during an async
        /// play. _itemCompleted is set by the player's completion event.
        /// </summary>
        private bool _haltSeen = false;
        private bool _itemCompleted = false;

        public SoundFileSoundItem(string fileName, IntPtr hWnd) : this(fileName, hWnd, null) { }

        public SoundFileSoundItem(string fileName, IntPtr hWnd, SoundFinishedCallback finishedCallback) : base(false, null, finishedCallback)
        {
            _fileName = fileName; _hWnd = hWnd; _player = null; _haltSeen = false;
        }

        protected override void DoPlayNow(bool isAsync)
        {
            if (isAsync)
            {
                lock (this)
                {
                    _playingAsyc = true;

                    // DoPlay's cleanup clears _playingAsyc before DonePlayNow runs, so a later
                    // Dispose releases directly instead of deferring to this thread.
                    Thread newThread = new Thread(() =>
                    {
                        this.DoPlay();
                        this.DonePlayNow();
                    });

                    newThread.Start();
                }
            }
            else
                DoPlay();
        }
        protected override void DoPlay()
        {
            // A fresh player is made for every play, and the completion flag is reset so an
            // earlier completion cannot end this one at once.
            _player = new AltasMediaPlayer(_hWnd, new Rectangle(0, 0, 0, 0));
            _itemCompleted = false;

            _player.ItemCompleted += new MediaPlayer.MediaPlayerEventHandler(_player_ItemCompleted);

            // If Play reports failure, the wait loop is skipped and the player is disposed
            // straight away.
            if (_player.Items.Add(_fileName).Play())
            {
                // Polls until completion or halt, dispatching at most one pending window message
                // on this thread per pass, with a 10 ms sleep between passes.
                while (!_itemCompleted && !_haltSeen)
                {
                    NativeMethods.MSG msg = new NativeMethods.MSG();
                    if (NativeMethods.PeekMessage(ref msg, 0, 0, 0, NativeMethods.PeekMessageOption.PM_REMOVE))
                    {
                        NativeMethods.TranslateMessage(ref msg);
                        NativeMethods.DispatchMessage(ref msg);
                    }

                    Thread.Sleep(10);
                }

                // Removing a new delegate for the same target and method detaches the handler
                // added above, because delegates compare by target and method.
                _player.ItemCompleted -= new MediaPlayer.MediaPlayerEventHandler(_player_ItemCompleted);
            }

            lock (this)
            {
                _player.Dispose();
                _player = null;

                // Clearing _haltSeen here keeps a halt seen during this play from ending the next
                // play immediately.
                _haltSeen = false;
                _playingAsyc = false;
            }
        }

        void _player_ItemCompleted(MediaPlayer player, MediaPlayer.PlayListItem item)
        {
            lock(this)
            {
                _itemCompleted = true;
            }
        }
        public override void Halt()
        {
            if (_player != null && _player.Current != null)
            {
                _player.Current.Stop();
                _haltSeen = true;
            }
        }
        public override void Pause()
        {
            if (_player != null && _player.Current != null)
                _player.Current.Pause();
        }
        public override void Resume()
        {
            if (_player != null && _player.Current != null)
                _player.Current.Play();
        }

        public override void Dispose()
        {
            lock (this)
            {
                // An async play in progress ends its wait loop and releases the player itself.
                if (_playingAsyc)
                {
                    _haltSeen = true;
                    return;
                }

                if (_player != null)
                    _player.Dispose();

                _player = null;
            }
        }
    }

    public class SoundBufferSoundItem : SoundItem
    {
        private byte[] _buffer;

        public SoundBufferSoundItem(byte[] buffer) : this(buffer, null) { }

        public SoundBufferSoundItem(byte[] buffer, SoundFinishedCallback finishedCallback) : base(false, null, finishedCallback)
        {
            _buffer = buffer; 
        }

        protected override void DoPlayNow(bool isAsync)
        {
            if (isAsync)
            {
                lock (this)
                {
                    _playingAsyc = true;

                    Thread newThread = new Thread(() =>
                    {
                        // PlaySound gets no async flag here, so it blocks this thread until the
                        // buffer finishes. SND_NOSTOP keeps it from cutting off a sound already
                        // playing.
                        NativeMethods.PlaySound(_buffer, IntPtr.Zero, NativeMethods.SoundFlags.SND_MEMORY | NativeMethods.SoundFlags.SND_NOSTOP);
                        this.DonePlayNow();

                        _playingAsyc = false;
                    });

                    newThread.Start();
                }
            }
            else
                NativeMethods.PlaySound(_buffer, IntPtr.Zero, NativeMethods.SoundFlags.SND_MEMORY | NativeMethods.SoundFlags.SND_NOSTOP);
        }
        protected override void DoPlay()
        {
            // Without SND_NOSTOP, this call may replace a sound that is already playing.
            NativeMethods.PlaySound(_buffer, IntPtr.Zero, NativeMethods.SoundFlags.SND_MEMORY);
        }
        public override void Halt()
        {
            // A null sound with SND_PURGE stops playback. Pause, Resume and Dispose below do
            // nothing for buffer sounds.
            NativeMethods.PlaySound(null, IntPtr.Zero, NativeMethods.SoundFlags.SND_PURGE);
        }
        public override void Pause()
        {
        }
        public override void Resume()
        {
        }
        public override void Dispose()
        {
        }
    }
}
