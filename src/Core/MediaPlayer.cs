using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using CLI;

namespace PelteMex.Core
{
    /// <summary>
    /// Wraps DirectX Media functionality for handling image overlays, rendering video and playing audio
    /// </summary>
    public class MediaPlayer : IDisposable
    {
        private const Int32 BI_BITFIELDS = 3;

        /// <summary>
        /// Bitmap image representing the last frame viewed while the player was in the paused mode.
        /// </summary>
        private Bitmap _pauseFrame;
        private IntPtr _hWndClip;
        private Rectangle _boundingBox;

        public static Color TRANSPARENT_COLOR_KEY = Color.FromArgb(255, 0, 255); //pure magenta

        private CMFPlayerCLI _mediaPlayer = null;
        private PlaybackCompleteDelegate videoPlaybackCompleteDelegate;

        private const int VolumeFull = 50;
        private const int VolumeSilence = 0;
        private int _volume = VolumeFull;
        private bool _muted;
        
        /// <summary>
        /// Delegate event when an item is [L]oaded, [U]nloaded, or [C]ompleted.
        /// </summary>
        public event MediaPlayerEventHandler ItemLoaded;
        public event MediaPlayerEventHandler ItemUnloaded;
        public event MediaPlayerEventHandler ItemCompleted;
        
        public delegate void MediaPlayerEventHandler(MediaPlayer player, PlayListItem item);

        public enum PlayerState
        {
            None = 0, // Uninitialized or error
            Running = 1, // Executing
            Paused = 2, // Paused playback.
            Stopped = 3, // Stopped

            // other names the callers use: nothing loaded, playing, loaded and ready to play
            Unknown = None,
            Uninitialized = None,
            Playing = Running,
            Loaded = Stopped,
        }

        /// <summary>
        /// Message ID to receive from the various DirectX events
        /// </summary>
        private const int WMGraphNotify = 1037; //0x040D

        /// <summary>
        /// Creates the native player and points it at the given window and rectangle. VideoVisible
        /// must be true before SetVideoPosition runs, or the first rectangle sent to the native
        /// player would be all zeros.
        /// </summary>
        public MediaPlayer(IntPtr hWndClip, Rectangle boundingBox)
        {
            _items = new PlayListItemCollection(this);
            _hWndClip = hWndClip;
            _boundingBox = boundingBox;
            _mediaPlayer = new CMFPlayerCLI();
            VideoVisible = true;
            _mediaPlayer.set_video_window(_hWndClip);
            SetVideoPosition(boundingBox);
            // The delegate is kept in a field so it stays referenced for as long as the player
            // exists, while the native player holds it as its completion callback.
            videoPlaybackCompleteDelegate = new PlaybackCompleteDelegate(PlaybackComplete);
            _mediaPlayer.playback_complete_delegate = videoPlaybackCompleteDelegate;
        }

        /// <summary>
        /// Defines a playlist of DirectShow/DirectX media conent (video+audio)
        /// </summary>
        public class PlayListItemCollection
        {
            private MediaPlayer _owner;
            private List<PlayListItem> _playList;

            /// <summary>
            /// Represents the user's selected video playback item order
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public PlayListItem this[int index]
            {
                get { return _playList[index]; }
            }
            public bool Shuffle { get; set; }
            public bool Repeat { get; set; }

            public PlayListItemCollection(MediaPlayer owner)
            {
                this._owner = owner;
                _playList = new List<PlayListItem>();
            }
            public System.Collections.IEnumerator GetEnumerator()
            {
                return _playList.GetEnumerator();
            }
            public int IndexOf(PlayListItem value)
            {
                if (value == null)
                    return -1;
                return _playList.IndexOf(value);
            }
            public int Count
            {
                get { return _playList.Count; }
            }
            public bool Contains(PlayListItem item)
            {
                if (item == null)
                    return false;
                return _playList.Contains(item);
            }
            public void Clear()
            {
                // Unloads first so ItemUnloaded fires for the current item while it is still in
                // the list.
                _owner.Unload();
                _playList.Clear();
            }
            public PlayListItem Add(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                    return null;
                var tnew = new PlayListItem(_owner, fileName);
                Add(tnew);
                return tnew;
            }
            private void Add(PlayListItem item)
            {
                if (item == null)
                    return;
                _playList.Add(item);
            }
            public PlayListItem Insert(string fileName, int idx)
            {
                if (string.IsNullOrEmpty(fileName))
                    return null;
                if (idx < 0)
                    return null;
                var tnew = new PlayListItem(_owner, fileName);
                Insert(tnew, idx);
                return tnew;
            }
            public void Insert(PlayListItem item, int idx)
            {
                if (item == null)
                    return;
                _playList.Insert(idx, item);
            }
            /// <summary>
            /// Only the loaded item triggers an unload. Removing any other item leaves playback
            /// alone.
            /// </summary>
            public void Remove(PlayListItem item)
            {
                if (item == null)
                    return;
                var old = _owner.Current;
                if (item == old)
                {
                    _owner.Unload();
                }
                _playList.Remove(item);
            }
            public void RemoveAt(int idx)
            {
                if (idx < 0 || idx >= _playList.Count)
                    return;
                var toBeRemoved = _playList[idx];
                Remove(toBeRemoved);
            }

            /// <summary>
            /// Advance the player to play the next video
            /// </summary>
            /// <returns>item that began playing next</returns>
            public PlayListItem PlayNext()
            {
                // With an empty list nothing plays and null is returned.
                if (_playList.Count <= 0)
                    return null;
                int idx = 0;
                if (Shuffle)
                {
                    // A new Random is created on each call, and the pick may be the item that is
                    // already playing.
                    idx = new Random().Next(_playList.Count);
                }
                else
                {
                    var item = _owner.Current;
                    if (item != null)
                    {
                        // If the current item is not in this list, IndexOf gives -1, the index
                        // becomes 0, and playback restarts at the first item.
                        idx = IndexOf(item);
                        idx++;
                        // Without shuffle, advancing past the last item returns null instead of
                        // wrapping. PlaybackComplete treats that null as the end of the list.
                        if (idx >= _playList.Count)
                            return null;
                        if (idx <= 0)
                            idx = 0;
                    }
                    else
                    {
                        idx = 0;
                    }
                }
                var toBePlayed = _playList[idx];
                if(toBePlayed != null)
                    toBePlayed.Play();
                return toBePlayed;
            }
            /// <summary>
            /// Rewind the player to play the prior video. Note, this function will not rewind past the first item.
            /// </summary>
            /// <returns>item that began playing next</returns>
            public PlayListItem PlayPrev()
            {
                if (_playList.Count <= 0)
                    return null;
                int idx = 0;
                if (Shuffle)
                {
                    idx = new Random().Next(_playList.Count);
                }
                else
                {
                    var item = _owner.Current;
                    if (item != null)
                    {
                        // For the first item, or one not in the list (-1 becomes -2), this returns
                        // null without playing anything.
                        idx = IndexOf(item);
                        idx--;
                        if (idx < 0)
                            return null;
                    }
                    else
                    {
                        idx = 0;
                    }
                }
                var toBePlayed = _playList[idx];
                if(toBePlayed != null)
                    toBePlayed.Play();
                return toBePlayed;
            }
        }

        /// <summary>
        /// Handle to one file or bracketed embedded name. Every control call is ignored, or gives a
        /// default value, unless this item is the player's Current item.
        /// </summary>
        public class PlayListItem
        {
            private string _fileName;
            /// <summary>
            /// Filename or Moniker to Interact with
            /// </summary>
            public string FileName
            {
                get { return _fileName; }
            }

            private MediaPlayer _owner;

            public PlayListItem(MediaPlayer owner, string fileName)
            {
                _owner = owner;
                _fileName = fileName;
            }
            public bool Preload()
            {
                // When already loaded, the item is stopped and paused before Preload unloads it
                // and opens the file again.
                if (_owner.Current == this)
                {
                    _owner.Stop();
                    _owner.Pause();
                }
                return _owner.Preload(this);
            }
            public bool Play()
            {
                if (_owner.Current == this)
                {
                    return _owner.Play();
                }
                // An item that is not yet loaded is preloaded first. If the open fails, Play is
                // never reached.
                return _owner.Preload(this) && _owner.Play();
            }
            public bool Pause()
            {
                if (_owner.Current != this)
                    return false;
                return _owner.Pause();
            }
            public bool Stop()
            {
                if (_owner.Current != this)
                    return false;
                return _owner.Stop();
            }
            public bool Restart()
            {
                if (_owner.Current != this)
                    return false;
                return _owner.Restart();
            }
            public long GetDuration()
            {
                // Items that are not loaded report 0 rather than the duration of whatever is
                // loaded.
                if (_owner.Current != this)
                    return 0;
                return _owner.GetDuration();
            }
            public long GetPosition()
            {
                if (_owner.Current != this)
                    return 0;
                return _owner.GetPosition();
            }
            public bool SetPosition(long pos)
            {
                if (_owner.Current != this)
                    return false;
                return _owner.SetPosition(pos);
            }
            public PlayerState GetState()
            {
                if (_owner.Current != this)
                    return PlayerState.None;
                return _owner.GetState();
            }
        }

        #region playlist management

        /// <summary>
        /// Collection of media items that this player controls.
        /// </summary>
        private PlayListItemCollection _items;
        public PlayListItemCollection Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Current item loaded on the player
        /// </summary>
        private PlayListItem _current;
        public PlayListItem Current
        {
            get { return _current; }
            // Setting null unloads. Items from outside this player's list are ignored, and a valid
            // item is loaded but not started.
            set
            {
                if (value == null)
                {
                    this.Unload();
                    return;
                }
                if (!_items.Contains(value))
                    return;
                Preload(value);
            }
        }
        #endregion
        #region dx interop

        private bool _audioOnly;
        /// <summary>
        /// If true, the DX instance ignores video output
        /// </summary>
        public bool AudioOnly
        {
            get { return _audioOnly; }
        }

        #region audio/video overlay

        public bool Muted
        {
            get { return _muted; }
        }

        #region audio volume control

        /// <summary>
        /// Mute the audio stream of the container. This method is maintained in the public interface for 
        /// backward compatibility with how the DirectShow?NET library interoperated.
        /// </summary>
        /// <param name="bMute"></param>
        /// <returns></returns>
        public bool AudioMute(bool bMute)
        {
            _muted = bMute;
            return _mediaPlayer.set_mute(bMute);
        }

        /// <summary>
        /// Helper to just set the volume of the media player. Assumes Vol in range (0-VolumeFull)
        /// </summary>
        /// <param name="vol"></param>
        /// <returns></returns>
        public bool AudioVol(int vol)
        {
            // Clamps to 0..VolumeFull. For example, 80 becomes 50 and -5 becomes 0. The stored
            // value survives muting so it can be restored.
            if (vol > VolumeFull)
                vol = VolumeFull;
            else if (vol < 0)
                vol = 0;

            _volume = vol;

            return SetVol(_volume);
        }

        /// <summary>
        /// Return the current volume of the playing media
        /// </summary>
        /// <returns>Volume of this container. 0 - silent, VolumeFull - max volume.</returns>
        public int GetVolume()
        {
            // While muted this reports 0, even though _volume still holds the level to restore.
            if (_muted)
                return 0;
            // The native scale is twice this one, because SetVol multiplies by 2. A native 100
            // reads back as 50.
            var r = (int)(_mediaPlayer.get_volume()/2f);
            if (r > VolumeFull)
                r = VolumeFull;
            else if (r < 0)
                r = 0;
            return r;
        }

        #endregion

        /// <summary>
        /// Will set the _videoVisible flag to specify whether we should render the image or be in audio-only mode.
        /// </summary>
        public bool VideoVisible { get; set; }

        /// <summary>
        /// Same as VideoVisible, but for the legacy way of doing things
        /// Will set the _videoVisible flag to specify whether we should render the image or be in audio-only mode.
        /// </summary>
        /// <param name="bVisible"></param>
        public void SetVideoVisible(bool bVisible)
        {
            VideoVisible = bVisible;
        }

        /// <summary>
        /// The rectangle is stored even while video is hidden, but a zero rectangle is sent to the
        /// native player in that case. Arguments go in the order top, left, height, width.
        /// </summary>
        public void SetVideoPosition(Rectangle boundingBox)
        {
            _boundingBox = boundingBox;
            if (VideoVisible)
                _mediaPlayer.set_video_rect(_boundingBox.Top, _boundingBox.Left, _boundingBox.Height, _boundingBox.Width);
            else
                _mediaPlayer.set_video_rect(0, 0, 0, 0);
        }

        public Rectangle GetVideoPosition()
        {
            int Top = 0;
            int Left = 0;
            int width = 0;
            int height = 0;
            _mediaPlayer.get_video_rect(ref Top, ref Left, ref width, ref height);
            return new Rectangle(Left, Top, width, height);
        }

        /// <summary>
        /// Retrieves the native width and height of the currently loaded video.
        /// </summary>
        /// <param name="lpWidth"></param>
        /// <param name="lpHeight"></param>
        public void GetNativeVideoSize(out int lpWidth, out int lpHeight)
        {
            // The outputs start at 0, so they stay 0 if the native call does not fill them. The
            // aspect ratio values are discarded.
            lpWidth = lpHeight = 0;
            var tlpArW = 0;
            var tlpArH = 0;
            _mediaPlayer.get_native_video_size(ref lpWidth, ref lpHeight, ref tlpArW, ref tlpArH);
        }

        /// <summary>
        /// Retrieves the native width and height and picture aspect ratio of the
        /// currently loaded video.
        /// </summary>
        /// <param name="lpWidth"></param>
        /// <param name="lpHeight"></param>
        /// <param name="lpARWidth"></param>
        /// <param name="lpARHeight"></param>
        public void GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight)
        {
            lpWidth = 0; lpHeight = 0; lpARWidth = 0; lpARHeight = 0;
            _mediaPlayer.get_native_video_size(ref lpWidth, ref lpHeight, ref lpARWidth, ref lpARHeight);
        }

        /// <summary>
        /// Repaint the container's video surface.  Needed on WindowBlinds systems.  Odd reasons...
        /// </summary>
        /// <returns></returns>
        public int RepaintVideo()
        {
            return _mediaPlayer.repaint();
        }

        public Bitmap GetCurrentImage()
        {
            var b = new byte[0];
            _mediaPlayer.get_current_frame(ref b);
            if (b == null) return null;
            var tmp = new MemoryStream(b);
            using (var img = Common.SafeOpenImageStream(tmp))
            {
                return img == null ? null : new Bitmap(tmp);
            }
        }

        /// <summary>
        /// Bitmap image representing the last frame viewed while the player was in the paused mode.
        /// </summary>
        /// <returns></returns>
        public Bitmap GetPauseFrame()
        {
            return _pauseFrame;
        }

        /// <summary>
        /// Returns an empty rectangle; normalizing rectangles is not supported by this player.
        /// </summary>
        /// <param name="destRect"></param>
        /// <returns></returns>
        public RectangleF GetNormalizedRect(Rectangle destRect)
        {
            return new RectangleF();
        }

        /// <summary>
        /// Does nothing; overlays are not supported by this player.
        /// </summary>
        public void RemoveOverlayBitmap()
        {
        }

        /// <summary>
        /// Does nothing; overlays are not supported by this player.
        /// </summary>
        /// <param name="fAlpha"></param>
        /// <param name="useColorKey"></param>
        /// <param name="overlay"></param>
        /// <param name="srcRect"></param>
        /// <param name="dstRect"></param>
        public void SetOverlayBitmap(float fAlpha, bool useColorKey, Bitmap overlay, Rectangle srcRect, RectangleF dstRect)
        {
        }

        #endregion
        #endregion

        #region private dx interop functions

        /// <summary>
        /// The private members below forward straight to the native player. The public entry points
        /// are the PlayListItem methods.
        /// </summary>
        private bool Play()
        {
            return _mediaPlayer.play();
        }

        private bool Pause()
        {
            return _mediaPlayer.pause();
        }

        private bool Stop()
        {
            return _mediaPlayer.stop();
        }

        private long GetPosition()
        {
            return _mediaPlayer.get_position();
        }

        private long GetDuration()
        {
            return _mediaPlayer.get_duration();
        }

        /// <summary>
        /// Always reports success. The native setter gives no result.
        /// </summary>
        private bool SetPosition(long pos)
        {
            _mediaPlayer.set_position(pos);
            return true;
        }

        private bool Restart()
        {
            return SetPosition(0);
        }

        private PlayerState GetState()
        {
            // Any native state not listed maps to None.
            switch (_mediaPlayer.get_state())
            {
                case CLI.PlayerState.Paused:
                    return PlayerState.Paused;
                case CLI.PlayerState.Started:
                    return PlayerState.Running;
                case CLI.PlayerState.Stopped:
                    return PlayerState.Stopped;
            }
            return PlayerState.None;
        }

        /// <summary>
        /// We will Unload whatever item is currently loaded and then Load the specified item.  Once loaded,
        /// the owner of this item will need to use Play, Pause, Stop to control the playback state.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool Preload(PlayListItem item)
        {
            // The error fields are cleared first, so after a successful load LastErrorMsg is null
            // and LastErrorCode is 0.
            _lastErrorMsg = null;
            _lastErrorCode = 0;

            try
            {
                if (item == null || string.IsNullOrEmpty(item.FileName))
                    return false;

                // The previous item is unloaded, with its ItemUnloaded event, before _current
                // changes. On any later failure _current still points at this item.
                Unload();
                _current = item;

                // Make sure we take file name of embedded file into consideration
                //
                string fileName = item.FileName;
                string fileExt = string.Empty;
                // -1 marks a plain file, meaning no embedded offset or length.
                int offset = -1;
                int length = -1;
                // A leading '[' marks an embedded stream, as in "[0,435336,.wav]path".
                if (item.FileName.StartsWith("["))
                {
                    fileName = ParseEmbeddedFileName(item.FileName, out offset, out length, out fileExt);
                }
                else
                {
                    fileExt = Path.GetExtension(fileName);
                }

                // Make sure file exists; otherwise return false as gracefully as possible
                //
                if (!File.Exists(fileName))
                {
                    // Error code -1 means the file is missing. A code of 100 means an exception
                    // was caught, and any other value is the native open result.
                    _lastErrorMsg = "Error opening media File, media file or record is missing.";
                    _lastErrorCode = -1;
                    return false;
                }

                // We need to negotiate if the file type is embedded mp4 or wmv file
                //
                if (IsStreamMp4(fileName, offset, length)) fileExt = ".mp4";
                if (IsStreamWMV(fileName, offset, length)) fileExt = ".wmv";

                // Open the file for playback
                //
                var tHr = _mediaPlayer.open_file(fileName, fileExt, offset, length);
                // If a direct open fails, the byte range is copied to a temporary file and opened
                // from there.
                if (tHr != 0)
                {
                    // Extract the recorded video and play that as a temporary file; then clean the temp file up
                    //
                    string extractedFile = ExtractEmbeddedFile(fileName, offset, length, fileExt);
                    if (string.IsNullOrEmpty(extractedFile) || (tHr = _mediaPlayer.open_file(extractedFile, fileExt)) != 0)
                    {
                        _lastErrorMsg = "Error opening media File";
                        _lastErrorCode = tHr;
                        return false;
                    }
                }

                //Setup initial audio by setting volume
                if (_muted)
                {
                    AudioMute(true);
                }
                else
                {
                    SetVol(_volume);  //If not muted, set the proper volume.
                }

                // ItemLoaded fires only after the media has opened successfully.
                if (ItemLoaded != null)
                {
                    ItemLoaded(this, _current);
                }


            }
            catch (Exception exc)
            {
                _lastErrorMsg = "Error opening media File: " + exc.Message;
                _lastErrorCode = 100;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns true if the specified file is an asf/wmv stream file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private bool IsStreamWMV(string fileName, int offset, int length)
        {
            try
            {
                // FileShare.ReadWrite lets the file be probed while another handle holds it open.
                // Any I/O error, including a failed seek, is treated as "not WMV".
                using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (fs == null)
                        return false;

                    // These are the first bytes of the ASF header GUID, checked at the start of
                    // the embedded range.
                    var wmvSig = new byte[] { 0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11 };
                    var fSig = new byte[wmvSig.Length];
                    fs.Seek(offset, SeekOrigin.Begin);
                    fs.Read(fSig, 0, wmvSig.Length);
                    if (wmvSig.SequenceEqual(fSig))
                            return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }




        /// <summary>
        /// Returns true if the specified file is an embedded mp4 file with an ftyp4 header at the beginning
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private bool IsStreamMp4(string fileName, int offset, int length)
        {
            try
            {
                using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (fs == null)
                        return false;

                    var mp4Sig = new byte[] { 0x66, 0x74, 0x79, 0x70, 0x4D, 0x53, 0x4E, 0x56 }; // 'ftypMSNV'
                    var m4aSig = new byte[] { 0x66, 0x74, 0x79, 0x70, 0x4D, 0x34, 0x41, 0x20 }; // 'ftypM4A '
                    var m4vSig = new byte[] { 0x66, 0x74, 0x79, 0x70, 0x4D, 0x34, 0x56, 0x20 }; // 'ftypM4V '
                    var mp42Sig = new byte[] { 0x66, 0x74, 0x79, 0x70, 0x69, 0x73, 0x6F, 0x6D }; // 'ftypisom'
                    var mp4pSig = new byte[] { 0x66, 0x74, 0x79, 0x70, 0x6D, 0x70, 0x34, 0x32 }; // 'ftypmp42'

                    var fSig = new byte[mp4Sig.Length];
                    // The box type of an MP4 file follows a 4-byte size field, so the 8-byte tag
                    // is read at offset + 4.
                    fs.Seek(offset + 4, SeekOrigin.Begin);  // Arbitrary start to be safe
                    fs.Read(fSig, 0, mp4Sig.Length);
                    if (mp4Sig.SequenceEqual(fSig) || 
                        m4aSig.SequenceEqual(fSig) || 
                        m4vSig.SequenceEqual(fSig) || 
                        mp42Sig.SequenceEqual(fSig) || 
                        mp4pSig.SequenceEqual(fSig))
                            return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extract embedded file in speme file and save it to the temp directory
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        private string ExtractEmbeddedFile(string fileName, int offset, int length, string extension)
        {
            // The temporary name combines the file name, offset, length and extension, for example
            // "a.dat_0_435336.mp4". An existing file with that name is reused instead of being
            // copied again.
            var newFileName = Path.GetFileName(fileName) + "_" + offset + "_" + length + extension;
            newFileName = Path.Combine(Path.GetTempPath(), newFileName);

            try
            {
                if (File.Exists(newFileName))
                    return newFileName;

                using (var sourceStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var outStream = File.Open(newFileName, FileMode.CreateNew, FileAccess.Write))
                {

                // Extract the video data without the video header
                sourceStream.Seek(offset, SeekOrigin.Begin);
                var copyLimit = offset + length;
                // Bytes are copied until offset + length or the end of the source, whichever comes
                // first. A short source gives a short output.
                while (sourceStream.Position < copyLimit)
                {
                    var value = sourceStream.ReadByte();
                    if (value < 0)
                        break;
                    outStream.WriteByte((byte)value);
                }
                
                outStream.Flush();
                outStream.Close();
                sourceStream.Close();
                }

                return newFileName;
            }
            catch (Exception)
            {
                // On failure any partial output is deleted and an empty string is returned, which
                // Preload treats as a failed open.
                if (File.Exists(newFileName))
                    File.Delete(newFileName);

                return String.Empty;
            }
        }

        /// <summary>
        /// Parse a filename that has custom embedded file metadata in it.  This is a work around the Directx Filtergraph.
        /// </summary>
        /// <remarks>
        /// We need to be able to embed information in the filename that we can strip out later and pass the actual file
        /// to the filtergraph which can understand.  This way, we can play encapsulated files (in other words we can hide embedded file into
        /// non-directx files or cover them up.  The '[' and ']' characters are used to delimit the playback meta-data.
        /// 
        /// Example: "[0,435336]<actualFilenameAndPath>" 
        /// This filename represents a filetype that has encapsulated reocrdings.  The first value "0" represents the start of the encapsulated file
        /// in bytes.  In this case the embedded file starts from the beginning of the file.  The second value represents the length of the embedded file.  In
        /// this case the file is simply a wav wrapped up as an mp3.  After the delimeters are defined, the actual filename and path is designated.
        /// </remarks>
        /// <param name="fileName"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        private string ParseEmbeddedFileName(string fileName, out int offset, out int length, out string extension)
        {
            try
            {
                int start = fileName.IndexOf("[") + 1;
                int end = fileName.IndexOf("]") - 1;

                if (start > fileName.Length || end > fileName.Length || start < 0 || end < 0)
                    throw new IndexOutOfRangeException("ParseEmbeddedFileName metadata section not found");

                // The fields inside the brackets are offset, length and an optional extension, in
                // that order.
                var metaData = fileName.Substring(start, end).Split(',');

                if (metaData.Length < 2)
                    throw new Exception("Metadata is incomplete.");

                offset = int.Parse(metaData[0]);
                length = int.Parse(metaData[1]);

                if (metaData.Length > 2)
                    extension = metaData[2];
                else
                    extension = ".mp4"; // If the metadata does not contain extension, default to the mp4 format

                // end + 2 skips past the ']' to the actual path.
                return fileName.Substring(end + 2);
            }
            catch (Exception)
            {
                // Any parse error falls back to the unchanged name with offset and length -1.
                // Preload then fails on File.Exists because the brackets are still in the name.
                offset = -1;
                length = -1;
                extension = string.Empty;

                return fileName;
            }
        }

        /// <summary>
        /// Stops playback. Clean up internal resources.
        /// </summary>
        private void Unload()
        {
            // ItemUnloaded fires before _current is cleared, so handlers see the outgoing item. It
            // also fires when nothing was loaded, with a null item.
            _mediaPlayer.stop();
            _pauseFrame = null;
            if (ItemUnloaded != null)
            {
                ItemUnloaded(this, _current);
            }
            _current = null;
        }

        /// <summary>
        /// Called by the native player at the end of media. ItemCompleted fires first, then repeat,
        /// advance or reset follows.
        /// </summary>
        public void PlaybackComplete()
        {
            if (ItemCompleted != null)
            {
                ItemCompleted(this, _current);
            }
            // With repeat on, the same item is rewound and played again, and the playlist never
            // advances.
            if (_items.Repeat)
            {
                //Video is done and requires repeat so restart
                this.Restart();
                this.Play();
                return;
            }
            // At the end of the list, or for an item that is not found, playback is rewound and
            // the video area is hidden. VideoVisible stays false until a caller sets it again.
            if (_items.PlayNext() == null)
            {
                //Video has reached the end so reset to the beginning frame.
                this.Stop();
                this.Restart();
                this.SetVideoVisible(false);
                this.SetVideoPosition(Rectangle.Empty);
            }
        }

        /// <summary>
        /// Converts the 0..VolumeFull scale to the native scale, so 50 becomes 100.
        /// </summary>
        private bool SetVol(int volume)
        {
            return _mediaPlayer.set_volume(volume*2);
        }
        #endregion

        #region disposal
        
        /// <summary>
        /// Unload and Clear run only from Dispose, because they raise events and touch managed
        /// objects. The callback is detached before the native player is disposed, so no completion
        /// can arrive afterward.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // free other state (managed objects)
                    Unload();
                    _items.Clear();
                }

                // free your own state (unmanaged objects)
                if (_mediaPlayer != null)
                {
                    _mediaPlayer.stop();
                    _mediaPlayer.playback_complete_delegate = null;
                    _mediaPlayer.Dispose();
                    _mediaPlayer = null;
                }

                _disposed = true;
            }
        }
        ~MediaPlayer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region error managing
        private bool _disposed;

        /// <summary>
        /// Contains the last managed error thrown from DirectX.
        /// </summary>
        private string _lastErrorMsg;
        public string LastErrorMsg
        {
            get { return _lastErrorMsg; }
        }

        private int _lastErrorCode;
        public int LastErrorCode
        {
            get { return _lastErrorCode; }
        }

        /// <summary>
        /// Carries a native HRESULT together with a message. Message returns only the text passed
        /// in.
        /// </summary>
        protected class MediaPlayerException : Exception
        {
            public MediaPlayerException(int hr, string message)
            {
                base.HResult = hr;
                _message = message;
            }
            public new int HResult
            {
                get { return base.HResult; }
            }
            private string _message;
            public override string Message
            {
                get { return _message; }
            }
        }
        #endregion
    }
}
