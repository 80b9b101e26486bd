/*
 * Wraps a single Video atom so scripts can create it, point it at a video file and preview image,
 * and drive playback, volume, muting and position. The held Video in _video is assigned once in
 * the constructor, and every property and action forwards to it. Wrappers come from two static
 * entry points: CreateFromAtom for an existing atom, and NewVideoControl for a new one that is
 * also placed on the current page. Most members pass values straight through. Volume and time are
 * converted between script and player units, and the toggle actions read the current player state
 * before writing its opposite.
 */
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.LWData;
using static PelteMex.Core.MediaPlayer;
using Atom = PelteMex.Atom.Atom;
using Rectangle = System.Drawing.Rectangle;
using JetBrains.Annotations;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAtom {
    /// <summary>
    /// Script wrapper around a Video atom; times are exchanged with scripts as doubles and volume
    /// is scaled.
    /// </summary>
    [ActionAttr(ClassC = "this_DescriptionKey",
        Category = ActionCategory.VideoControl)]
    public class AtomVideoRef : AtomRef {
        #region members
        // renaming these class member variables to match their typical names
        // in other classes (Atom/Grid.cs, Atom/Pic.cs etc) seems to mess up
        // the query list
        public Video _video;
        #endregion


        #region constructors

        /// <summary>
        /// The video is handed to the base wrapper and also kept typed in _video. Every member
        /// below dereferences _video without a null check, so the wrapper is only usable with a
        /// non-null Video.
        /// </summary>
        public AtomVideoRef(Video video)
            : base(video) {
            _video = video;
        }
        #endregion
        #region aseatom object interface
        /// <summary>
        /// The as-cast gives null for a null atom or any atom that is not a Video. The caller then
        /// gets null instead of an exception or a wrapper of the wrong kind.
        /// </summary>
        public static AtomVideoRef CreateFromAtom(Atom.Atom atom) {
            var vid = atom as Video;
            if (vid == null) return null;
            return new AtomVideoRef(vid);
        }
        #endregion


        #region object public actions - creation
        /// <summary>
        /// Creates the control on the context's main window, names it, sizes it from the script
        /// rectangle and attaches it to the current page. The script gets a wrapper over that same
        /// Video instance.
        /// </summary>
        [ActionAttr(DescriptionC = "NewVideoControl_DescriptionKey")]
        public static AtomVideoRef NewVideoControl(
            AtomContext context,
            [ActionParam(DescriptionC = "NewVideoControl_name_desc")]
            string name, 
            [ActionParam(DescriptionC = "NewVideoControl_rect_desc")]
            AseRectangle rect
        ) {
            // create a default video control
            var v = new Video(context.MainWindow);

            // The name is set before the atom is added to the page, so it is already in place when
            // AddAtomToCurrentPage runs.
            v.Name = name;
            // Adding 0.5 before the cast rounds positive coordinates to nearest: 10.5 becomes 11,
            // 10.4 stays 10.
            v.BoundingBox = new Rectangle(
                (int) (rect.Xpos + 0.5),
                (int) (rect.Ypos + 0.5),
                (int) (rect.Width + 0.5),
                (int) (rect.Height + 0.5)
            );

            // Added to the current page before the wrapper is returned.
            AddAtomToCurrentPage(context, v);
            // A new wrapper is built around the same Video that was just added to the page.
            return new AtomVideoRef(v);
        }

        #endregion

        #region object public actions - variables
        /// <summary>
        /// Passes the repeat flag straight through to the video; ToggleRepeat flips the same
        /// property.
        /// </summary>
        public bool RepeatVideo {
            [Pure, ActionAttr(DescriptionC = "GetRepeatVideo_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetRepeatVideo_object_desc")]
            get {
                // Reads the video's RepeatVideo flag unchanged.
                return _video.RepeatVideo;
            }
            [ActionAttr(DescriptionC = "SetRepeatVideo_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetRepeatVideo_object_desc")]
            [param: ActionParam(ParamType = ActionParamType.Bool,
                DescriptionC = "SetRepeatVideo_value_desc")]
            set {
                // Writes the script's flag straight to the video.
                _video.RepeatVideo = value;
            }
        }

        #endregion
        #region object public actions - settings, maintenance

        /// <summary>
        /// Returns the file id last stored by either SetVideo overload, unchanged.
        /// </summary>
        [Pure, ActionAttr(DescriptionC = "GetVideo_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetVideo_object_desc")]
        public string GetVideo() {
            return _video.FileId;
        }

        /// <summary>
        /// Two-argument form of SetVideo, kept under its own description keys so scripts see the
        /// two and three argument versions as separate actions.
        /// </summary>
        [ActionAttr(DescriptionC = "SetVideo2_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetVideo2_object_desc")]
        public void SetVideo(
            AtomContext context, 
            [ActionParam(
                ParamType = ActionParamType.VideoFile,
                DescriptionC = "SetVideo2_videoId_desc")] 
            string videoId
            ) {
                // The two-argument form always starts playback after setting the file.
                SetVideo(context, videoId, true);
        }

        /// <summary>
        /// Three-argument form: the file id is always replaced, and playback is started only when
        /// play is true. With play false, the new file is loaded without starting it.
        /// </summary>
        [ActionAttr(DescriptionC = "SetVideo3_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetVideo3_object_desc")]
        public void SetVideo(
            AtomContext context,  
            [ActionParam(
                ParamType = ActionParamType.VideoFile,
                DescriptionC = "SetVideo3_videoId_desc")] 
            string videoId,
            [ActionParam(
                ParamType = ActionParamType.Bool,
                DescriptionC = "SetVideo3_play_desc")] 
            bool play
            ) {
            _video.FileId = videoId;
            // Playback starts only after the file id is set, so the new file is the one played.
            if (play) {
                _video.Play();
            }
        }

        /// <summary>
        /// Power-user getter for the preview frame id, returning whatever SetVideoPreview last
        /// stored.
        /// </summary>
        [Pure, ActionAttr(Flags = ActionFlags.PowerUser,
            DescriptionC = "GetVideoPreview_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetVideoPreview_object_desc")]
        public string GetVideoPreview() {
            return _video.PreviewFrameId;
        }

        /// <summary>
        /// Stores the image id as the video's preview frame without starting or stopping playback.
        /// </summary>
        [ActionAttr(Flags = ActionFlags.PowerUser,
            DescriptionC = "SetVideoPreview2_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetVideoPreview2_object_desc")]
        public void SetVideoPreview(
            AtomContext context, 
            [ActionParam(
                ParamType = ActionParamType.Symbol,
                DescriptionC = "SetVideoPreview2_pictureId_desc")] 
            string imageId
            ) {
                _video.PreviewFrameId = imageId;
        }

        /// <summary>
        /// Touch behaviour is a plain pass-through flag on the video, with no repaint on either
        /// side.
        /// </summary>
        public bool TouchVideo {
            [Pure, ActionAttr(DescriptionC = "GetTouchVideo_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetTouchVideo_object_desc")]
            get {
                return _video.TouchVideo;
            }
            [ActionAttr(DescriptionC = "SetTouchVideo_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetTouchVideo_object_desc")]
            [param: ActionParam(ParamType = ActionParamType.Bool,
                DescriptionC = "SetTouchVideo_value_desc")]
            set {
                _video.TouchVideo = value;
            }
        }

        /// <summary>
        /// Power-user toggle for the on-screen playback controls. The getter reads the flag, and
        /// the setter writes it and then repaints.
        /// </summary>
        public bool ShowVideoControls {
            [Pure, ActionAttr(Flags = ActionFlags.PowerUser,
                DescriptionC = "GetShowVideoControls_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetShowVideoControls_object_desc")]
            get {
                return _video.ShowControls;
            }
            [ActionAttr(Flags = ActionFlags.PowerUser,
                DescriptionC = "SetShowVideoControls_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetShowVideoControls_object_desc")]
            [param: ActionParam(ParamType = ActionParamType.Bool,
                DescriptionC = "SetShowVideoControls_value_desc")]
            set {
                _video.ShowControls = value;
                // Repaint so showing or hiding controls takes effect at once.
                _video.Invalidate();
            }
        }

        /// <summary>
        /// Script volume and player volume differ by a factor of two, so a round trip can lose
        /// precision. Setting 75 stores 37, which then reads back as 74.
        /// </summary>
        public double Volume {
            [Pure, ActionAttr(DescriptionC = "GetVolume_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetVolume_object_desc")]
            get {
                // Script volume is twice the player value: player 50 reads as 100.
                return _video.GetVolume() * 2;
            }
            // The setter casts to int first and then halves, so fractions and odd values are both
            // truncated toward zero.
            [ActionAttr(DescriptionC = "SetVolume_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetVolume_object_desc")]
            [param: ActionParam(DescriptionC = "SetVolume_value_desc")]
            set {
                // Integer division halves the script value, truncating first: 100 sets 50, and
                // 99.9 gives 99 then 49.
                _video.AudioVol((int)value / 2);
            }
        }

        /// <summary>
        /// The getter uses GetAudioMute and the setter uses AudioMute. ToggleMute works through the
        /// same pair.
        /// </summary>
        public bool Mute {
            [Pure, ActionAttr(DescriptionC = "GetMute_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetMute_object_desc")]
            get {
                // Reads the player's current mute state.
                return _video.GetAudioMute();
            }
            [ActionAttr(DescriptionC = "SetMute_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetMute_object_desc")]
            [param: ActionParam(ParamType = ActionParamType.Bool,
                DescriptionC = "SetMute_value_desc")]
            set {
                // Passes the script value straight to AudioMute.
                _video.AudioMute(value);
            }
        }

        /// <summary>
        /// Position moves between script doubles and player nanosecond units through EngineFuncs in
        /// both directions. Reading the value and then writing it back should seek to the same
        /// point, as far as that conversion is exact.
        /// </summary>
        public double VideoPosition {
            [Pure, ActionAttr(DescriptionC = "GetVideoPosition_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetVideoPosition_object_desc")]
            get {
                // The player reports position in nanosecond units; this converts to the script's
                // double form.
                return EngineFuncs.NsecToDouble(_video.GetPosition());
            }
            // Seeking goes through SetPosition with the value converted back by DoubleToNsec.
            [ActionAttr(DescriptionC = "SetVideoPosition_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetVideoPosition_object_desc")]
            [param: ActionParam(DescriptionC = "SetVideoPosition_value_desc")]
            set {
                // Converted back to nanosecond units before seeking.
                _video.SetPosition(EngineFuncs.DoubleToNsec(value));
            }
        }

        /// <summary>
        /// Read-only: there is no setter, so scripts can query the length but cannot assign it. It
        /// uses the same nanosecond conversion as VideoPosition.
        /// </summary>
        public double VideoDuration {
            [Pure, ActionAttr(DescriptionC = "GetVideoDuration_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetVideoDuration_object_desc")]
            get {
                return EngineFuncs.NsecToDouble(_video.GetDuration());
            }
        }
        #endregion
        #region object public actions - video control
        /// <summary>
        /// Starts playback of the current file. The bool that Play returns is dropped here, while
        /// TogglePlayPause passes it on.
        /// </summary>
        [ActionAttr(DescriptionC = "PlayVideo_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "PlayVideo_object_desc")]
        public void PlayVideo() {
            _video.Play();
        }

        /// <summary>
        /// Forwards to the video's Pause; the bool result, if any, is not surfaced to scripts.
        /// </summary>
        [ActionAttr(DescriptionC = "PauseVideo_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "PauseVideo_object_desc")]
        public void PauseVideo() {
            _video.Pause();
        }
        /// <summary>
        /// Forwards to the video's Stop.
        /// </summary>
        [ActionAttr(DescriptionC = "StopVideo_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "StopVideo_object_desc")]
        public void StopVideo() {
            _video.Stop();
        }

        /// <summary>
        /// Forwards to the video's Restart.
        /// </summary>
        [ActionAttr(DescriptionC = "RestartVideo_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "RestartVideo_object_desc")]
        public void RestartVideo() {
            _video.Restart();
        }

        /// <summary>
        /// The current mute state is read once into a local, and its negation is written back.
        /// </summary>
        [ActionAttr(DescriptionC = "ToggleMute_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "ToggleMute_object_desc")]
        public void ToggleMute() {
            bool mute = _video.GetAudioMute();

            // Reads then writes, so the mute state flips relative to its current value.
            _video.AudioMute(!mute);
        }

        /// <summary>
        /// Flips the repeat flag in one read-and-write expression on the video.
        /// </summary>
        [ActionAttr(DescriptionC = "ToggleRepeat_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "ToggleRepeat_object_desc")]
        public void ToggleRepeat() {
            _video.RepeatVideo = !_video.RepeatVideo;
        }


        /// <summary>
        /// Chooses Play or Pause from the player's current state and returns whichever call's
        /// result. A paused video resumes, and a playing one pauses.
        /// </summary>
        [ActionAttr(DescriptionC = "TogglePlayPause_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "TogglePlayPause_object_desc")]
        public bool TogglePlayPause() {
            // The state is read once, so the branch decision rests on a single snapshot.
            var state = _video.GetState();
            // Plays from the uninitialised, loaded (stopped) and paused states; a playing video
            // goes to Pause.
            if (state == PlayerState.Uninitialized || state == PlayerState.Loaded || state == PlayerState.Paused)
                return _video.Play();
            // Every state not named above, including Playing and any other PlayerState value, ends
            // here and pauses.
            return _video.Pause(); 

        }
        #endregion
    }


}
