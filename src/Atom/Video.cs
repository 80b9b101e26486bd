/*
 * Plays a single video clip inside a page atom, using a native media player created against the
 * main window's host handle and positioned in screen coordinates. The clip is identified by
 * FileId, which is resolved to Filename, and Play or Preload route through MaybeLoadFile, which
 * reuses the player's current item when the filename matches and otherwise replaces the playlist.
 * CalcVideoPosition keeps the native video rectangle in step with the atom (less a 50-pixel strip
 * when controls are shown), and it is called on load, on transform changes, on activation and when
 * the windowless area is shown. In Use mode, ShowVideoControls builds child buttons and scroll
 * bars and hands them to a VideoPlayerControls object, which UpdateVideoPlayerControls refreshes
 * after each playback call. OnDraw paints the design icon, a black area, error text, the preview
 * image or the pause frame, while the windowless overrides show or hide the native video and
 * compose overlay bitmaps for atoms that cover it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Xml.XPath;

using Microsoft.Win32;
using System.Runtime.InteropServices;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.WinControls;
using static PelteMex.Core.MediaPlayer;

namespace PelteMex.Atom
{
	public class Video : WindowlessAtom
	{
		// Various members.
		public static string XmlNode_Object = "video";

		/// <summary>
		/// Created in the constructor and used by every playback call through its Current item; it
		/// is set to null only in Dispose.
		/// </summary>
		private PelteMex.Core.AltasMediaPlayer _mediaPlayer;

		private string _fileId;                    // Unique video clip filename
		private string _previewFrameId;          // id of a filename or image id for the preview that's shown when the atom is disabled.
        private string _filename;                       // Clip's filename.
        private bool _touchControl;          // so, do you want your video to be hide and seek enabled or not?
		/// <summary>
		/// Written by OnEnabled(false) when the clip was running, and read by OnEnabled(true) to
		/// decide whether to resume.
		/// </summary>
		private bool _wasPlaying;
		/// <summary>
		/// Local rectangle of the video area: LocalRect, shortened by 50 pixels when controls are
		/// shown. It is also returned as WindowlessBounds, and only CalcVideoPosition updates it,
		/// and only when an item is loaded without error.
		/// </summary>
		private Rectangle _videoRect;
		/// <summary>
		/// Screen-coordinate copy of _videoRect that is handed to the player by CalcVideoPosition,
		/// OnDraw and OnShowWindowless.
		/// </summary>
		private Rectangle _videoScreenRect;
		/// <summary>
		/// Cached preview bitmap, loaded lazily in OnDraw; _previewImageDirty forces a reload after
		/// PreviewFrameId changes.
		/// </summary>
		private Image _previewImage;
		private bool _previewImageDirty;
		/// <summary>
		/// True while the child controls exist, so a second ShowVideoControls(true) does not add
		/// duplicates. _bShowControls is the persisted user setting, kept separately.
		/// </summary>
		private bool _controlsShown = false;
        private bool _bShowControls = false;
        private bool _disposed = false;
        /// <summary>
        /// Created on the first ShowVideoControls call and kept until Dispose; its references to
        /// the child controls are rewritten on every call.
        /// </summary>
        private VideoPlayerControls _controls = null;
        private Button _stopBtn = null;
        private Button _playBtn = null;
        private DvScrollBar _timeLine = null;
 		private Button _repeatBtn = null;
        private DvScrollBar _volSlider = null;
        private Button _muteBtn = null;

        /// <summary>
        /// Control bar layout in pixels. For example, the three buttons end at offset 5 + 3 * (40 +
        /// 5) = 140.
        /// </summary>
        private const int _ctrlMargin = 5;
        private const int _ctrlW = 40;
        private const int _ctrlH = 40;

        /// <summary>
        /// Written as the version attribute by Save; Load does not read it back.
        /// </summary>
        private readonly string _currentVersion = "1.0";

        /// <summary>
        /// Re-raised from the player's events by the private handlers below.
        /// </summary>
        public event PelteMex.Core.MediaPlayer.MediaPlayerEventHandler ItemLoaded;
        public event PelteMex.Core.MediaPlayer.MediaPlayerEventHandler ItemUnloaded;
        public event PelteMex.Core.MediaPlayer.MediaPlayerEventHandler ItemCompleted;
        
        private static Color LetterBoxColor = Color.Black;


        public string FileId
		{
			get { return _fileId; }
			// Setting the id also resolves the clip's filename through the media manager, so
			// Filename always follows the last FileId assigned here. Drag and drop sets both
			// fields directly instead. A window with no project (the designer's tool window) has
			// no media manager and so no embedded clips: the id is the filename there.
			set { _fileId = value; _filename = _mainWindow.MediaManager == null ? _fileId : _mainWindow.MediaManager.GetEmbeddedFileName(_fileId); }
		}

        /// <summary>
        /// Id of a image or file of the preview to show when this atom is disabled.
        /// </summary>
        public string PreviewFrameId
        {
            get { return _previewFrameId; }
            // Marks the cached preview as stale and repaints; OnDraw reloads the image on the next
            // paint.
            set { _previewFrameId = value; _previewImageDirty = true;  Invalidate(); }
        }

		// Filename Property
		public string Filename
		{ 
			get { return _filename; }
		}

        public bool TouchVideo
        {
            get { return _touchControl; }
            set { _touchControl = value; }
		}

        /// <summary>
        /// Reads and writes the player's playlist Repeat flag, the same flag as Repeat. This is the
        /// name listed in the property pane and written by Save, and setting it refreshes the
        /// control bar.
        /// </summary>
        public bool RepeatVideo
        {
            get { return _mediaPlayer.Items.Repeat; }
            set 
            { 
                _mediaPlayer.Items.Repeat = value;
                UpdateVideoPlayerControls();
            }
        }

        public bool Repeat
        {
            get { return _mediaPlayer.Items.Repeat; }
            set 
            { 
                _mediaPlayer.Items.Repeat = value;
                UpdateVideoPlayerControls();
            }
        }

        public bool Muted
        {
            get { return _mediaPlayer.Muted;  }
        }

        public PelteMex.Core.MediaPlayer.PlayListItem Current
        {
            get { return _mediaPlayer.Current; }
        }

        /// <summary>
        /// In Use mode, setting true builds the control bar, and setting false makes
        /// ShowVideoControls take its removal branch. CalcVideoPosition then recomputes the video
        /// area with or without the 50-pixel strip.
        /// </summary>
        public bool ShowControls
        {
            set 
            {
                _bShowControls = value;
                if (MainWindow.Mode == ApplicationMode.Use)
                {
                    ShowVideoControls(true);
                }
                CalcVideoPosition();
                UpdateVideoPlayerControls();
            }
            get { return _bShowControls; }

        }

        /// <summary>
        /// Scannable and PreviewFrameId are offered only to power users; the remaining entries are
        /// yielded in this fixed order every time.
        /// </summary>
        public override IEnumerator GetPropertyEnumerator()
		{
			yield return new PropertyPaneProperty("Hidden", PropertyType.Hidden);
			yield return new PropertyPaneProperty("Disabled", PropertyType.Disabled);
            yield return new PropertyPaneProperty("Selectable", PropertyType.Selectable);
            if (LWDataManager.IsPowerUser)
            {
                yield return new PropertyPaneProperty(XmlNode_Scannable, PropertyType.Scannable);
            }

            yield return new PropertyPaneProperty(XmlNode_Locked, PropertyType.Locked);
			yield return new PropertyPaneProperty("Name", PropertyType.Name);
			yield return new PropertyPaneProperty("Events", PropertyType.AtomEvents);
			
            yield return new PropertyPaneProperty("FileId", PropertyType.FileId);
            if (LWDataManager.IsPowerUser)
            {
                yield return new PropertyPaneProperty("PreviewFrameId", PropertyType.ImageFileId);
            }
            yield return new PropertyPaneProperty("TouchVideo", PropertyType.Custom);
            yield return new PropertyPaneProperty("RepeatVideo", PropertyType.Custom);
            yield return new PropertyPaneProperty("AudioCue", PropertyType.Custom);
            yield return new PropertyPaneProperty("ShowControls", PropertyType.Custom);

			yield return new PropertyPaneProperty("HorizontalAlignment", PropertyType.PositionHorizontalAlignment);
			yield return new PropertyPaneProperty("VerticalAlignment", PropertyType.PositionVerticalAlignment);
		}

        /// <summary>
        /// The player is bound to the host window handle and to the atom's ScreenRect at
        /// construction time; it is moved later through SetVideoPosition.
        /// </summary>
        public Video(MainWindow mainWindow)
            : base(mainWindow)
        {
            _mediaPlayer = new PelteMex.Core.AltasMediaPlayer(MainWindowHost.Handle, ScreenRect);

            _mediaPlayer.ItemCompleted += _mediaPlayer_ItemCompleted;
            _mediaPlayer.ItemLoaded += _mediaPlayer_ItemLoaded;
            _mediaPlayer.ItemUnloaded += _mediaPlayer_ItemUnloaded;
            
			Capabilities = Capability.Selectable | Capability.Editable | Capability.Modifiable |
				Capability.Movable | Capability.Saveable | Capability.Sizable;

			_previewImageDirty = false;
        }

		/// <summary>
		/// Calls Load only after the base constructor and this(mainWindow) have run, so the player
		/// exists and the FileId setter can reach the main window.
		/// </summary>
		public Video(MainWindow mainWindow, XPathNavigator node, bool bDisplay)
			: this(mainWindow)
		{
			Load(node, bDisplay);
		}

		/// <summary>
		/// On success the windowless area is made visible so the native video can appear. With an
		/// empty filename MaybeLoadFile returns true, so Play also returns true with nothing
		/// loaded.
		/// </summary>
		public bool Play()
		{
			// NOTE : If the media item list does not contain our filename, then we insert 
			// the new item, clear all the old ones
			if (MaybeLoadFile(_filename, true))
			{
				SetWindowlessVisibility(true);
                UpdateVideoPlayerControls();
                return true;
			}

            UpdateVideoPlayerControls();
            return false;
        }

		/// <summary>
		/// Uses the same loading path as Play, but leaves visibility unchanged and does not start
		/// playback.
		/// </summary>
		public bool Preload()
		{
			return MaybeLoadFile(_filename, false/*Don't Play*/);
		}

		/// <summary>
		/// After a successful stop the clip is rewound to 0 and the native video is hidden, so
		/// OnDraw paints the background or preview instead. With no current item it returns false
		/// without touching the controls.
		/// </summary>
		public bool Stop()
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return false;

			if (item.Stop())
			{
				item.SetPosition(0);
				SetWindowlessVisibility(false);
				Invalidate();
                UpdateVideoPlayerControls();
				return true;
			}

            UpdateVideoPlayerControls();
            return false;
        }

		
		/// <summary>
		/// The native video stays visible, and Invalidate lets OnDraw paint the player's pause
		/// frame.
		/// </summary>
		public bool Pause()
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return false;

			if (item.Pause())
			{
				Invalidate();
                UpdateVideoPlayerControls();
                return true;
			}

            UpdateVideoPlayerControls();
            return false;
        }

		/// <summary>
		/// Returns 0 when nothing is loaded; otherwise it returns the item's value in whatever
		/// units the item reports.
		/// </summary>
		public long GetPosition()
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return 0;

			return item.GetPosition();
		}

		public long GetDuration()
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return 0;

			return item.GetDuration();
		}

		public bool SetPosition(long pos)
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return false;

			return item.SetPosition(pos);
		}

		/// <summary>
		/// The control bar is refreshed before the item restarts, so it shows the state from before
		/// the restart call.
		/// </summary>
		public bool Restart()
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return false;

            UpdateVideoPlayerControls();

            return item.Restart();
		}

		/// <summary>
		/// Returns None when nothing is loaded. OnEnabled, OnMouseUp, OnDraw and OnShowWindowless
		/// all branch on this value.
		/// </summary>
		public PlayerState GetState()
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
                return PlayerState.None;

			return item.GetState();
		}

		/// <summary>
		/// Forwards to the player, then refreshes the control bar so the mute control matches.
		/// </summary>
		public bool AudioMute(bool bMute)
		{
			bool ret = _mediaPlayer.AudioMute(bMute);
            UpdateVideoPlayerControls();
            return ret;
		}

		public bool GetAudioMute()
		{
			return _mediaPlayer.Muted;
		}

		public bool AudioVol(int vol)
		{
            bool ret = _mediaPlayer.AudioVol(vol);
            UpdateVideoPlayerControls();
            return ret;
		}

		public int GetVolume()
		{
			return _mediaPlayer.GetVolume();
		}

		/// <summary>
		/// All four outputs are zeroed first, so they stay 0 when no item is loaded.
		/// </summary>
		public void GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight)
		{
			lpWidth = 0;
			lpHeight = 0;
			lpARWidth = 0;
			lpARHeight = 0;

			PlayListItem item = _mediaPlayer.Current;
			if (item == null)
				return;

			_mediaPlayer.GetNativeVideoSize(out lpWidth, out lpHeight, out lpARWidth, out lpARHeight);
		}

		// If the best match for the current playing file is not the file we passed is, then load our new file.
		private bool MaybeLoadFile(string file, bool play)
		{
			PlayListItem item = _mediaPlayer.Current;
			if (item != null)
			{
				// NOTE : If the media item list does not contain our new file, clear
				if (string.Compare(item.FileName, file) == 0)
				{
					// Match, so just start that file.
					if (play)
						return item.Play();
					else
						return item.Preload();
				}

				_mediaPlayer.Items.Clear();
			}

            if (String.IsNullOrEmpty(file))
                return true;

			item = _mediaPlayer.Items.Add(file);
			if (item == null)
				return false;

			CalcVideoPosition();

			if (play)
				return item.Play();
			else
				return item.Preload();
		}

        void ShowVideoWindow(bool show)
        {
            SetWindowlessVisibility(show);
        }

		// Determines where the media player's video will be placed.
		void CalcVideoPosition()
		{
			if (_mediaPlayer == null)
				return;

			PlayListItem item = _mediaPlayer.Current;

            // If there is a file and there are no errors, calculate where the video should be
			if (item != null && _mediaPlayer.LastErrorCode == 0)
			{
				_videoRect = LocalRect;
                if (ShowControls)
                {
                    _videoRect.Height -= 50;
                }

                Rectangle rc = _videoRect;
                ClientToScreen(ref rc);
                _videoScreenRect = rc;

				_mediaPlayer.SetVideoPosition(_videoScreenRect);
			}
		}

		private void _mediaPlayer_ItemUnloaded(MediaPlayer player, PlayListItem item)
		{
			if (ItemUnloaded != null)
				ItemUnloaded(player, item);
		}

		private void _mediaPlayer_ItemLoaded(MediaPlayer player, PlayListItem item)
		{
			if (ItemLoaded != null)
				ItemLoaded(player, item);
		}

		/// <summary>
		/// Repaints first, so the finished clip is replaced by the stopped-state drawing, and then
		/// raises ItemCompleted.
		/// </summary>
		void _mediaPlayer_ItemCompleted(MediaPlayer player, PlayListItem item)
		{
			Invalidate();

			if (ItemCompleted != null)
				ItemCompleted(player, item);
		}
			
		
        public override string FriendlyObjectName
        {
            get { return "Video"; }
        }

        public override string XmlNode_ObjectProp
        {
            get { return XmlNode_Object; }
        }
        public override ScriptEventType SupportedEventTypes
        {
            get { return base.SupportedEventTypes | ScriptEventType.Selected; }
        }
		public override ScriptEventType DefaultEventType
		{
			get { return ScriptEventType.Selected; }
        }

        protected override bool CanAddChild(Atom child, Type type)
        {
            return false;
        }

        /// <summary>
        /// NotifyScanChange is called after the capability changes so scanning sees the new value.
        /// </summary>
        public override bool Selectable
        {
            get
            {
                return HasCapability(Capability.Selectable);
            }

            set
            {
                if (value)
                    AddCapabilities(Capability.Selectable);
				else
                    RemoveCapabilities(Capability.Selectable);

				NotifyScanChange();
			}
        }

		/// <summary>
		/// Recomputes the video rectangle before the base handling, so the native video follows
		/// moves and resizes.
		/// </summary>
		public override void OnTransformChanged(AtomTransformType type)
		{
 			CalcVideoPosition();

			base.OnTransformChanged(type);
		}


		/// <summary>
		/// Activation positions the video and, in Use mode, builds the control bar; deactivation
		/// stops playback, which rewinds and hides the video.
		/// </summary>
		public override void OnActivate(bool bActivate)
		{
            if (bActivate)
            {
				CalcVideoPosition();
                if (MainWindow.Mode == ApplicationMode.Use)
                {
                    ShowVideoControls(true);
                }
            }
            else
            {
                Stop();
            }
        }

		/// <summary>
		/// Acts only in Use mode. Example: a running clip that gets disabled is paused and
		/// _wasPlaying becomes true; when it is enabled again, Play finds the same filename and
		/// resumes that item. A stopped clip is neither paused nor resumed.
		/// </summary>
		protected override void OnEnabled(bool enabled)
		{
            if ((MainWindow.Mode != ApplicationMode.Use))
            {
                return;
            }
            if (enabled)
			{
				if (_wasPlaying)
					Play();
			}
			else
			{
				_wasPlaying = (GetState() == PlayerState.Running);
				if (GetState() != PlayerState.Stopped)
					Pause();
			}
		}

		/// <summary>
		/// Every mode change stops playback. The control bar exists only in Use mode and is torn
		/// down in any other mode.
		/// </summary>
		public override void OnModeChanged(ApplicationMode oldMode, ApplicationMode newMode)
		{
			Stop();
            ShowVideoControls((newMode == ApplicationMode.Use));
        }

        /// <summary>
        /// Example layout for a width of 400: the buttons end at offset 140 and volumesW = 40 + 90
        /// + 10 = 140. haveRoom is 140 + 100 + 5 + 140 = 385 &lt; 400, so it is true, and the
        /// timeline is 400 - 140 - 5 - 140 = 115 wide. Mute then sits at 260 and the slider at 305,
        /// ending at 395. At a width of 300 there is no room, and the timeline takes 155.
        /// </summary>
        private void ShowVideoControls(bool bShow)
        {
            if (_controls == null)
            {
                _controls = new VideoPlayerControls();
            }
            if (bShow && ShowControls)
            {
                // Returning here also skips the rewiring at the end, which already happened when
                // the controls were built.
                if (_controlsShown) return;   // my work here is done
                int offset = 0;
                int width = BoundingBox.Width;
                // Controls are 40 high and start 45 above the bottom, so they fit inside the
                // 50-pixel strip that OnDraw and CalcVideoPosition reserve.
                int top = BoundingBox.Height - 45;
                int trackbarSz = 100;
                int volSz = 250;
                int muteSz = 90;

                // we want our control bar to really have controls on them, lets try some controls
                Theme theme = AppMngr.Themes[new Guid("4117ceaa-81c0-4638-9640-1a5f2ea24770")];
                offset = _ctrlMargin;
                _playBtn = new Button(MainWindow, new Rectangle(offset, top, _ctrlW, _ctrlH));
                _playBtn.Theme = theme;
                // Each control is made a selectable system button and stripped of Saveable,
                // because ShowVideoControls rebuilds them at run time.
                _playBtn.AddCapabilities(Capability.Selectable | Capability.SystemButton);
                _playBtn.RemoveCapabilities(Capability.Saveable);
                AddChild(_playBtn);
                offset += _ctrlW + _ctrlMargin;

                _stopBtn = new Button(MainWindow, new Rectangle(offset, top, _ctrlW, _ctrlH));
                _stopBtn.Theme = theme;
                _stopBtn.AddCapabilities(Capability.Selectable | Capability.SystemButton);
                _stopBtn.RemoveCapabilities(Capability.Saveable);
                AddChild(_stopBtn);
                offset += _ctrlW + _ctrlMargin;

                _repeatBtn = new Button(MainWindow, new Rectangle(offset, top, _ctrlW, _ctrlH));
                _repeatBtn.Theme = theme;
                _repeatBtn.AddCapabilities(Capability.Selectable | Capability.SystemButton);
                _repeatBtn.RemoveCapabilities(Capability.Saveable);
                AddChild(_repeatBtn);
                offset += _ctrlW + _ctrlMargin;

                // Figure out our sizes
                int volumesW = _ctrlW + muteSz + (_ctrlMargin * 2);      // mute button with slider and its margins
                // volSz here holds the timeline width. The mute button and volume slider are added
                // only if the minimum 100-pixel timeline still fits beside them.
                bool haveRoom = (offset + trackbarSz + _ctrlMargin + volumesW) < width;
                volSz = width - offset - _ctrlMargin;  // timeline space
                if (haveRoom)
                    volSz -= volumesW;                      // adjust for those old volume controls.

                // Put in our video slider
                _timeLine = new DvScrollBar(MainWindow);
                _timeLine.BoundingBox = new Rectangle(offset, top, volSz, _ctrlH);
                _timeLine.Theme = theme;
                _timeLine.AddCapabilities(Capability.Selectable | Capability.SystemButton);
                _timeLine.RemoveCapabilities(Capability.Saveable);
                AddChild(_timeLine);
                offset += volSz + _ctrlMargin;

                // Add the old mute button and volume control, if there is enough space.
                if (haveRoom)
                {
                    _muteBtn = new Button(MainWindow, new Rectangle(offset, top, _ctrlW, _ctrlH));
                    _muteBtn.Theme = theme;
                    _muteBtn.AddCapabilities(Capability.Selectable | Capability.SystemButton);
                    _muteBtn.RemoveCapabilities(Capability.Saveable);
                    AddChild(_muteBtn);
                    offset += _ctrlW + _ctrlMargin;

                    _volSlider = new DvScrollBar(MainWindow);
                    _volSlider.BoundingBox = new Rectangle(offset, top, muteSz, _ctrlH);
                    _volSlider.Theme = theme;
                    _volSlider.AddCapabilities(Capability.Selectable | Capability.SystemButton);
                    _volSlider.RemoveCapabilities(Capability.Saveable);
                    AddChild(_volSlider);
                    offset += muteSz + _ctrlMargin;
                }
                _controlsShown = true;
            }
            else
            {
                // we don't use the standard atom tree stuff to clean these controls up,
                // we brute force it
                RemoveChild(_playBtn);
                _playBtn = null;
                RemoveChild(_stopBtn);
                _stopBtn = null;
                RemoveChild(_repeatBtn);
                _repeatBtn = null;
                RemoveChild(_timeLine);
                _timeLine = null;
                RemoveChild(_muteBtn);
                _muteBtn = null;
                RemoveChild(_volSlider);
                _volSlider = null;
                _controlsShown = false;
            }
            // Always make sure we know the details of our controls
            _controls.PlayBtn = _playBtn;
            _controls.StopBtn = _stopBtn;
            _controls.RepeatBtn = _repeatBtn;
            _controls.TimeLine = _timeLine;
            _controls.MuteBtn = _muteBtn;
            _controls.VolSlider = _volSlider;
            _controls.VideoBox = this;
            _controls.OnActivate(true);
        }

        /// <summary>
        /// Does nothing until ShowVideoControls has created _controls.
        /// </summary>
        private void UpdateVideoPlayerControls()
        {
            if (_controls != null)
                _controls.UpdateUiStatus();
        }

        #region State Management

        /// <summary>
        /// Outside design mode, touch-enabled videos show a hand cursor because a click toggles
        /// play and pause in OnMouseUp.
        /// </summary>
        public override void ClientCursor(Point p, bool bInDesignMode, ref System.Windows.Forms.Cursor cursor, ref bool bInEditableArea)
        {
            if (bInDesignMode)
                return;

            if (_touchControl)
                cursor = Cursors.Hand;
        }

		/// <summary>
		/// Registers both the clip and the preview with the media manager under this atom's
		/// reference path, skipping whichever is empty.
		/// </summary>
		public override void IncrementReferences(ProjectSys.MpsContext context)
		{
			base.IncrementReferences(context);

			if (!string.IsNullOrEmpty(_fileId))
				context.MediaManager.AddReference(_fileId, GetRefPath());

			if (!string.IsNullOrEmpty(_previewFrameId))
				context.MediaManager.AddReference(_previewFrameId, GetRefPath());
		}
        #endregion

        #region Xml Load/Save code

        /// <summary>
        /// Child element names are matched case-insensitively, and unknown elements are ignored.
        /// FileId goes through its setter to resolve Filename, and RepeatVideo goes to the player.
        /// touchControl and ShowControls are set directly without touching the UI.
        /// XmlConvert.ToBoolean throws on text that is not a valid boolean.
        /// </summary>
        public override bool Load(XPathNavigator node, bool bDisplay)
		{
			XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
			while (iter.MoveNext())
			{
				if (string.Equals(iter.Current.Name, "fileName", StringComparison.OrdinalIgnoreCase))
                {
					FileId = iter.Current.GetAttribute(XmlAttr_Value, string.Empty);
                }
				else if (string.Equals(iter.Current.Name, "previewId", StringComparison.OrdinalIgnoreCase))
				{
					PreviewFrameId = iter.Current.GetAttribute(XmlAttr_Value, string.Empty);
				}
                else if (string.Equals(iter.Current.Name, "touchControl", StringComparison.OrdinalIgnoreCase))
                {                    
                    _touchControl = XmlConvert.ToBoolean(iter.Current.GetAttribute(XmlAttr_Value, string.Empty));
                }
                else if (string.Equals(iter.Current.Name, "repeatVideo", StringComparison.OrdinalIgnoreCase))
                {
                    RepeatVideo = XmlConvert.ToBoolean(iter.Current.GetAttribute(XmlAttr_Value, string.Empty));
                }
                else if (string.Equals(iter.Current.Name, "selectable", StringComparison.OrdinalIgnoreCase))
                {
					Selectable = XmlConvert.ToBoolean(iter.Current.GetAttribute(XmlAttr_Value, string.Empty));
                }
                else if (string.Equals(iter.Current.Name, "ShowControls", StringComparison.OrdinalIgnoreCase))
                {
                    _bShowControls = XmlConvert.ToBoolean(iter.Current.GetAttribute(XmlAttr_Value, string.Empty));
                }
                else if (string.Equals(iter.Current.Name, AtomClosed.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                { // Load the common settings.  
                    LoadAtomClosedToAtomOpen(iter.Current, bDisplay);
                }
                // backwards compatible
                else if (string.Equals(iter.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    base.Load(iter.Current, bDisplay);
                }
			}
			return true;
		}

        /// <summary>
        /// Writes the same element names that Load reads. The base settings are nested last inside
        /// this element, where Load reaches them through its base-node branch.
        /// </summary>
        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString("version", _currentVersion);
            writer.WriteAttributeString(XmlNode_Name, this.Name);
            WriteXmlValue(writer, "fileName", _fileId);
            WriteXmlValue(writer, "previewId", _previewFrameId);
            WriteXmlValue(writer, "touchControl", XmlConvert.ToString(_touchControl));
            WriteXmlValue(writer, "repeatVideo", XmlConvert.ToString(RepeatVideo));
            WriteXmlValue(writer, "selectable", XmlConvert.ToString(Selectable));
            WriteXmlValue(writer, "ShowControls", XmlConvert.ToString(ShowControls));
            base.Save(writer);
            writer.WriteEndElement();
        }
        #endregion
        #region Atom overrides

        /// <summary>
        /// The whole body sits in a try block whose catch swallows every exception, so a failure
        /// part-way leaves the paint incomplete without any error being reported.
        /// </summary>
        protected override void OnDraw(AtomDC dc)
        {
            try 
            {            
                // If we are in design mode draw the player icon
                if (Mode == ApplicationMode.Design)
                {
                    Image img = AtlasCore.Atom.Res.film_strip;
                    dc.Graphics.DrawImage(img, this.LocalRect, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                }
                else
                {
                    PlayerState state = GetState();
                    bool playerEnabled = this.Enabled;
                    // A disabled player paints with an adjusted black instead of plain black.
                    Brush brush = new SolidBrush(playerEnabled ? Color.Black : GetAdjustedColor(Color.Black));
                    Rectangle videoRect = this.LocalRect;

                    if (this.ShowControls)
                    {
                        // This height must match the 50 pixels subtracted in CalcVideoPosition, or
                        // the native video would overlap the control bar.
                        int controlAreaHeight = 50;

                        ThemeHelper.DrawShape(dc.Graphics,
                                              new Rectangle(0,
                                                            videoRect.Height - controlAreaHeight,
                                                            videoRect.Width,
                                                            controlAreaHeight),
                                              SystemColors.Window,
                                              Color.Black, 2, ThemeLineStyle.Solid);
                        videoRect.Height -= controlAreaHeight;
                    }

                    // If we are not playing something or the media player has an error, draw a black rectangle
                    if (_mediaPlayer.AudioOnly ||
                        (state == PlayerState.Stopped) || (state == PlayerState.None))
                    {
                        dc.Graphics.FillRectangle(brush, videoRect);
                        // if there was an error, tell the designer to fix it 
                        if (_mediaPlayer.LastErrorCode != 0)
                        {
                            StringFormat sf = new StringFormat();
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                            sf.Trimming = StringTrimming.EllipsisCharacter;

                            Font normalFont = SystemFontManager.GetFont(SystemFonts.DefaultFont.FontFamily.Name, SystemFonts.DefaultFont.Size);

                            string s = string.Format("Error Code = {0} \n {1} \n Please see the Video section of the help for information on this error.",
                                _mediaPlayer.LastErrorCode, _mediaPlayer.LastErrorMsg);

                            dc.Graphics.DrawString(s, normalFont, Brushes.White, (RectangleF)videoRect, sf);
                        }
                        // The video did not error load so draw the preview one
                        else if (!string.IsNullOrEmpty(_previewFrameId))
                        {
                            // Reloads only on first use or after PreviewFrameId changed, so
                            // ordinary repaints reuse the cached image.
                            if (_previewImage == null || _previewImageDirty)
                            {
                                _previewImage = _mainWindow.MediaManager.LoadImage(_previewFrameId);
                                _previewImageDirty = false;
                            }

                            if (_previewImage != null)
                            {
                                // If the video is disabled, we don't draw it the normal way, and instead gray it all out
                                Rectangle imageRect = Common.AspectRect(_previewImage.Width, _previewImage.Height, videoRect.Width, videoRect.Height);
                                if (playerEnabled)
                                    dc.Graphics.DrawImage(_previewImage, imageRect);
                                else
                                    Atom.DrawDisabledImage(dc, _previewImage, imageRect);
                            }
                        }
                    }
                    // If the player is enabled and is paused, draw the National Geographic magazine cover idea
                    else if (state == PlayerState.Paused)
                    {
                        // When no pause frame is available, this returns early and also skips the
                        // SetVideoPosition and RepaintVideo calls at the end.
                        Bitmap pauseFrame = _mediaPlayer.GetPauseFrame();
                        if (pauseFrame == null) return;

                        // Figure out how our picture should fit in the video, maintaining the aspect ratio
                        Rectangle imageRect = Common.AspectRect(pauseFrame.Width, pauseFrame.Height, videoRect.Width, videoRect.Height);

                        // If the video is enabled, we can just draw the Paused image provided by the media player
                        // otherwise the image has to be grayified to show it is disabled.
                        dc.Graphics.FillRectangle(brush, videoRect);
                        if (playerEnabled)
                            dc.Graphics.DrawImage(pauseFrame, imageRect);
                        else
                            Atom.DrawDisabledImage(dc, pauseFrame, imageRect);
                    }
                    // For no good reason in particular, we were asked to draw the video, but the video player says its not visible to draw it.
                    // This will most likely happen when the video atom on a page is not visible for some reason (perhaps an occlusion or any
                    // reason why the parent page wouldn't be visible).
                    // In the meantime, for no good reason, draw our image with the graphics engine
                    else if (!IsWindowlessVisible)
                    {
                        Image img = AtlasCore.Atom.Res.film_strip;
                        dc.Graphics.DrawImage(img, videoRect, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    }
                    // If we get here, the play should be visible and we draw normally
                    _mediaPlayer.SetVideoPosition(_videoScreenRect);
                    _mediaPlayer.RepaintVideo();
                }            
            }
            catch { }
        }
        #endregion
        #region Mouse Handling

        /// <summary>
        /// Only touch-enabled videos react. Any state other than Running (paused, stopped or none)
        /// calls Play, and Running calls Pause.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
		{
			if (!_touchControl)
				return;

			if (GetState() != PlayerState.Running)
				Play();
			else
				Pause();
		}
        #endregion
		#region Drag & Drop
		/// <summary>
		/// Accepts only data that DataObjectHelper reports as video, and shows the copy effect for
		/// it.
		/// </summary>
		public override void OnDragEnter(DragEventArgs e)
		{
			DataObjectHelper helper = new DataObjectHelper(e.Data);
			if (helper.HasVideo())
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Sets _filename and _fileId directly instead of going through the FileId setter, and the
		/// player is not reloaded here. The change is bracketed by the pre- and post-page-edit
		/// calls on the page.
		/// </summary>
		public override void OnDragDrop(DragEventArgs e)
		{
			Page page = PageOf();
			if (page == null) return;

            MainWindowHost.OnPrePageEdit(page, "Drag & Drop");

			DataObjectHelper helper = new DataObjectHelper(e.Data);
			if (helper.HasVideo())
			{
				string file = helper.GetVideo();
				if (!string.IsNullOrEmpty(file))
				{
					_filename = file;
					_fileId = MainWindow.MediaManager.CreateEmbeddedLink(file);
				}
			}

			MainWindowHost.OnPostPageEdit(page, "Drag & Drop");
		}

        #endregion
        #region Windowless Atom overrides

		/// <summary>
		/// Null removes any overlay. With one occluder, its source rectangle is cropped into its
		/// own bitmap and placed at the occlusion's normalized rectangle. With several, a bitmap
		/// the size of the video area is filled with the player's transparent color key, each
		/// occluder is drawn at its own rectangle, and the result is stretched over the whole video
		/// (0,0,1,1).
		/// </summary>
		protected override void OnSetOverlay(List<WAOcclusion> occludes)
		{
			if (occludes == null)
			{
				_mediaPlayer.RemoveOverlayBitmap();
				return;
			}

			Brush colorKey = new SolidBrush(MediaPlayer.TRANSPARENT_COLOR_KEY);
			Bitmap overlayBitmap = null;
			Graphics g = null;

			if (occludes.Count == 1)
			{
				WAOcclusion occl = occludes[0];
				WAOverlay ovRec = occl.Overlay;
				overlayBitmap = new Bitmap(ovRec.SrcRect.Width, ovRec.SrcRect.Height);
				g = Graphics.FromImage(overlayBitmap);
				g.DrawImage(ovRec.OverlayBmp, new Rectangle(0, 0, ovRec.SrcRect.Width, ovRec.SrcRect.Height), ovRec.SrcRect, GraphicsUnit.Pixel);
				_mediaPlayer.SetOverlayBitmap(1, false, overlayBitmap, new Rectangle(0, 0, ovRec.SrcRect.Width, ovRec.SrcRect.Height), _mediaPlayer.GetNormalizedRect(occl.OccludeRect));
			}
			else
			{
				Rectangle localRect = new Rectangle(0, 0, WindowlessBounds.Width, WindowlessBounds.Height);
				MapRect(this, false, null, false, ref localRect);

				overlayBitmap = new Bitmap(localRect.Width, localRect.Height);
				g = Graphics.FromImage(overlayBitmap);
				g.FillRectangle(colorKey, new Rectangle(0, 0, overlayBitmap.Width, overlayBitmap.Height));

				foreach (WAOcclusion occl in occludes)
				{
					g.DrawImage(occl.Overlay.OverlayBmp, occl.OccludeRect, occl.Overlay.SrcRect, GraphicsUnit.Pixel);
				}

				_mediaPlayer.SetOverlayBitmap(1, true, overlayBitmap, new Rectangle(0, 0, overlayBitmap.Width, overlayBitmap.Height), new RectangleF(0, 0, 1, 1));
			}

			if (colorKey != null)
			{
				colorKey.Dispose();
				colorKey = null;
			}

			if (overlayBitmap != null)
			{
				overlayBitmap.Dispose();
				overlayBitmap = null;
			}

			if (g != null)
			{
				g.Dispose();
				g = null;
			}
		}

		/// <summary>
		/// Only a running clip brings the native video back; paused and stopped clips stay drawn by
		/// OnDraw.
		/// </summary>
		protected override void OnShowWindowless()
		{
			if (GetState() == PlayerState.Running)
			{
				CalcVideoPosition();
				_mediaPlayer.SetVideoVisible(true);
				_mediaPlayer.SetVideoPosition(_videoScreenRect);
			}
		}

		/// <summary>
		/// An empty video position is what IsWindowlessVisible treats as not visible.
		/// </summary>
		protected override void OnHideWindowless()
		{
			_mediaPlayer.SetVideoVisible(false);
			_mediaPlayer.SetVideoPosition(Rectangle.Empty);
		}

		/// <summary>
		/// Only full occlusion hides the native video; partial occlusion is handled through the
		/// overlays from OnSetOverlay.
		/// </summary>
		protected override void OnUpdateOcclusion(OcclusionType type)
		{
            SetWindowlessVisibility(type != OcclusionType.Full);
		}

		/// <summary>
		/// Visible only when the player has a non-empty video position and reports no error.
		/// </summary>
		public override bool IsWindowlessVisible
		{
			get
			{
				if (_mediaPlayer.GetVideoPosition().IsEmpty || _mediaPlayer.LastErrorCode != 0) // 0 = no error
					return false;

				return true;
			}
		}

		/// <summary>
		/// The video area without the control strip; OnSetOverlay uses its size for the combined
		/// overlay bitmap.
		/// </summary>
		public override Rectangle WindowlessBounds
		{
			get { return _videoRect; }
		}

		protected override void OnDrawWindowless(Graphics screenG)
		{
			try
            {
				int e = _mediaPlayer.LastErrorCode;
            }
			catch (Exception e)
            {
				Console.WriteLine(e);   
            }
		}
        #endregion
        #region Object Model, etc...

		/// <summary>
		/// Ignored when the source is not a Video. The base part is copied first. PreviewFrameId
		/// goes through its setter so the preview reloads, and RepeatVideo sets the flag on this
		/// atom's own player.
		/// </summary>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			Video video = sourceAtom as Video;
			if (video == null) return;

			// NOTE : should get these user set, and the file reference added by the time
			// any call to IncrementReference occurs
			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
			_fileId = video._fileId;
			_filename = video._filename;
			PreviewFrameId = video._previewFrameId;
			_bShowControls = video._bShowControls;

			_touchControl = video._touchControl;
			RepeatVideo = video.RepeatVideo;
        }

        /// <summary>
        /// The base runs first. The _disposed guard is set only on the disposing path. Event
        /// handlers are unhooked before the player is disposed, and any exception from that step is
        /// swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!_disposed) {
                if (disposing)
                {
                    // In Addition to Releasing unmanaged Resources,
                    // also relase the managed resources by
                    // calling Dispose () on all the contained Objects.

                    if (_controls != null)
                    {
                        _controls.Dispose(disposing);
                        _controls = null;
                    }
                    try
                    {
                        if (_mediaPlayer != null)
                        {
                            _mediaPlayer.ItemCompleted -= _mediaPlayer_ItemCompleted;
                            _mediaPlayer.ItemLoaded -= _mediaPlayer_ItemLoaded;
                            _mediaPlayer.ItemUnloaded -= _mediaPlayer_ItemUnloaded;
                            _mediaPlayer.Dispose();
                            _mediaPlayer = null;
                        }
                    }
                    catch
                    {}
                     
                     _disposed = true;
                }
            }
        }

        #endregion
    } // end class Video

}
