using System;
using System.Windows.Forms;
using PelteMex.Core;
using static PelteMex.Core.MediaPlayer;

namespace PelteMex.Atom
{
	/// <summary>
	/// Video player controls.
	/// </summary>
	public class VideoPlayerControls
	{
		/// <remarks>
		/// Has this been disposed?
		/// </remarks>
		private bool _disposed = false;
		#region Members
		/// <summary>
		/// Progress timer..
		/// </summary>
		private System.Windows.Forms.Timer _progressTimer;

		/// <summary>
		/// Video box in use..
		/// </summary>
		private Video _videoBox;

		/// <summary>
		/// Stops the current file.
		/// </summary>
		private Button _stopBtn;

		/// <summary>
		/// Play/Pauses the current file.
		/// </summary>
		private Button _playBtn;

		/// <summary>
		/// Current time line.
		/// </summary>
		private DvScrollBar _timeLine;

		/// <summary>
		/// Repeat button.
		/// </summary>
		private Button _repeatBtn;

		/// <summary>
		/// Volume slider.
		/// </summary>
		private DvScrollBar _volSlider;

		/// <summary>
		/// Mute button.
		/// </summary>
		private Button _muteBtn;
		#endregion

		#region Accessors
		#region VideoBox
		/// <summary>
		/// Gets or sets the video box.
		/// </summary>
		/// <value>The video box.</value>
		public Video VideoBox
		{
			get{return _videoBox;}
			set
			{
				if(_videoBox != null)
				{
					// Unhooking the previous player before swapping keeps it from driving this
					// panel's UI after it has been replaced.
					_videoBox.ItemCompleted -= new MediaPlayerEventHandler(_curPlayer_ItemCompleted);
				}

				_videoBox = value;

				if(_videoBox != null)
				{
					_videoBox.ItemCompleted += new MediaPlayerEventHandler(_curPlayer_ItemCompleted);
				}

				// Refreshes enabled states and images for the new player; with a null player only
				// the file-dependent buttons are disabled.
				UpdateUiStatus();
			}

		}
		#endregion

		#region StopBtn
		/// <summary>
		/// Gets or sets the stop btn.
		/// </summary>
		/// <value>The stop btn.</value>
		public Button StopBtn
		{
			get{return _stopBtn;}
			set
			{
				if(_stopBtn != null)
				{
					_stopBtn.OnButtonSelect -= new Button.OnButtonSelectHandler(_stopBtn_OnButtonSelect);
				}

				_stopBtn = value;

				if(_stopBtn != null)
				{
					// Each button gets its resting image when attached, so a freshly wired panel
					// shows stop, play, repeat-off and unmute.
					_stopBtn.Image = AtlasCore.Atom.Res.Stop;
					_stopBtn.OnButtonSelect += new Button.OnButtonSelectHandler(_stopBtn_OnButtonSelect);
				}

				UpdateUiStatus();
			}
		}
		#endregion

		#region PlayBtn
		/// <summary>
		/// Gets or sets the play btn.
		/// </summary>
		/// <value>The play btn.</value>
		public Button PlayBtn
		{
			get{return _playBtn;}
			set
			{
				if(_playBtn != null)
				{
					_playBtn.OnButtonSelect -= new Button.OnButtonSelectHandler(_playBtn_OnButtonSelect);
				}

				_playBtn = value;

				if(_playBtn != null)
				{
					_playBtn.Image = AtlasCore.Atom.Res.Play;
					_playBtn.OnButtonSelect += new Button.OnButtonSelectHandler(_playBtn_OnButtonSelect);
				}

				UpdateUiStatus();
			}
		}
		#endregion

		#region TimeLine
		/// <summary>
		/// Gets or sets the time line.
		/// </summary>
		/// <value>The time line.</value>
		public DvScrollBar TimeLine
		{
			get{return _timeLine;}
			set
			{
				if(_timeLine != null)
				{
					_timeLine.ValueChanged -= new EventHandler(_timeLine_ValueChanged);
				}

				_timeLine = value;

				if(_timeLine != null)
				{
					_timeLine.Style = DvScrollBar.ScrollStyle.Horizontal | DvScrollBar.ScrollStyle.NoPageScroll | DvScrollBar.ScrollStyle.TrackBar;
					// The timeline works in percent: range 0 to 100, starting at 0, so a value of
					// 25 means a quarter of the clip's duration.
					_timeLine.Set(0, 0, 100, 1, 1);
					_timeLine.ValueChanged +=new EventHandler(_timeLine_ValueChanged);
				}

				UpdateUiStatus();
			}
		}
		#endregion

		#region RepeatBtn
		/// <summary>
		/// Gets or sets the repeat btn.
		/// </summary>
		/// <value>The repeat btn.</value>
		public Button RepeatBtn
		{
			get{return _repeatBtn;}
			set
			{
				if(_repeatBtn != null)
				{
					_repeatBtn.OnButtonSelect -= new Button.OnButtonSelectHandler(_repeatBtn_OnButtonSelect);
				}

				_repeatBtn = value;

				if(_repeatBtn != null)
				{
					_repeatBtn.Image = AtlasCore.Atom.Res.Repeat;
					_repeatBtn.OnButtonSelect += new Button.OnButtonSelectHandler(_repeatBtn_OnButtonSelect);
				}

				UpdateUiStatus();
			}
		}
		#endregion

		#region VolSlider
		/// <summary>
		/// Gets or sets the vol slider.
		/// </summary>
		/// <value>The vol slider.</value>
		public DvScrollBar VolSlider
		{
			get{return _volSlider;}
			set
			{
				if(_volSlider != null)
				{
					_volSlider.ValueChanged -= new EventHandler(_volSlider_ValueChanged);
				}

				_volSlider = value;

				if(_volSlider != null)
				{
					_volSlider.Style = DvScrollBar.ScrollStyle.Horizontal | DvScrollBar.ScrollStyle.NoPageScroll | DvScrollBar.ScrollStyle.TrackBar;
					// The volume range is 0 to 50; values are passed straight to AudioVol, so the
					// player must accept that scale.
					_volSlider.Set(0, 0, 50, 1, 1);
					_volSlider.ValueChanged +=new EventHandler(_volSlider_ValueChanged);
				}

				UpdateUiStatus();
			}
		}
		#endregion

		#region MuteBtn
		/// <summary>
		/// Gets or sets the mute btn.
		/// </summary>
		/// <value>The mute btn.</value>
		public Button MuteBtn
		{
			get{return _muteBtn;}
			set
			{
				if(_muteBtn != null)
				{
					_muteBtn.OnButtonSelect -= new Button.OnButtonSelectHandler(_muteBtn_OnButtonSelect);
				}

				_muteBtn = value;

				if(_muteBtn != null)
				{
					_muteBtn.Image = AtlasCore.Atom.Res.UnMute;
					_muteBtn.OnButtonSelect += new Button.OnButtonSelectHandler(_muteBtn_OnButtonSelect);
				}

				UpdateUiStatus();
			}
		}
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="VideoPlayerControls"/> class.
		/// </summary>
		public VideoPlayerControls()
		{
			_progressTimer = new System.Windows.Forms.Timer();
			// Ticks every 100 ms, so the timeline can move up to ten times a second, and only
			// while activated.
			_progressTimer.Interval = 100;
			_progressTimer.Tick += new EventHandler(_progressTimer_Tick);
		}
		#endregion

		#region Playing
		/// <summary>
		/// Returns false without a player, otherwise loads the file, starts playback and refreshes
		/// the buttons.
		/// </summary>
		public bool PlayFile(string file)
		{
			if(_videoBox == null)
			{
				return false;
			}

			_videoBox.FileId = file;
			_videoBox.Play();

			UpdateUiStatus();

			return true;
		}
		#endregion

		#region OnActivate
		/// <summary>
		/// Progress polling runs only while the panel is active, so a hidden panel does not query
		/// the player.
		/// </summary>
		public void OnActivate(bool bActivate)
		{
			_progressTimer.Enabled = bActivate;
		}
		#endregion

		#region Event Handlers
		#region _curPlayer_ItemCompleted
		/// <summary>
		/// Called when an item (file) has finished playing. This allows us to update the ui
		/// with the correct information.
		/// </summary>
		/// <param name="player">The player.</param>
		/// <param name="item">The item.</param>
		private void _curPlayer_ItemCompleted(MediaPlayer player, MediaPlayer.PlayListItem item)
		{
			// With repeat on the player keeps going, so the UI is reset to stopped only when
			// playback really ends.
			if( !player.Items.Repeat )
			{
				UpdateUiStatus(MediaPlayer.PlayerState.Stopped);
			}
		}
		#endregion

		#region _playBtn_OnButtonSelect
		/// <summary>
		/// Handles a button select event on the play button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The mouse event arguments.</param>
		private void _playBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			if(_videoBox == null)
			{
				return;
			}

			// Anything other than Playing, including Paused and Stopped, is treated as a request
			// to play.
			if(_videoBox.GetState() != MediaPlayer.PlayerState.Running)
			{
				_videoBox.Play();

				if(_volSlider != null)
				{
					// The slider is refreshed from the player after Play so it shows the volume
					// the player actually uses.
					_volSlider.Value = _videoBox.GetVolume();
				}

				// Change to pause
				_playBtn.Image = AtlasCore.Atom.Res.Pause;
				// Restarting the timer here resumes progress updates even if OnActivate had
				// disabled it.
				_progressTimer.Start();
			}
			else
			{
				_videoBox.Pause();

				// Change to play
				_playBtn.Image = AtlasCore.Atom.Res.Play;
			}
		}
		#endregion

		#region _stopBtn_OnButtonSelect
		/// <summary>
		/// Handles a button select event on the STOP button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The mouse event arguments.</param>
		private void _stopBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			if(_videoBox == null)
			{
				return;
			}

			// Restart comes before Stop so the stopped clip sits at its start and the next play
			// begins there.
			_videoBox.Restart();
			_videoBox.Stop();

			if(_playBtn != null)
			{
				_playBtn.Image = AtlasCore.Atom.Res.Play;
			}

			if(_timeLine != null)
			{
				// Setting the timeline raises ValueChanged, which seeks the now-stopped player to
				// 0.
				_timeLine.Set(0, true);
			}
		}
		#endregion

		#region _timeLine_ValueChanged
		/// <summary>
		/// Handles the value changed event of the timeline.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void _timeLine_ValueChanged(object sender, EventArgs e)
		{
			if(_videoBox == null)
			{
				return;
			}

			long curDuration = _videoBox.GetDuration();

			// A zero or unknown duration cannot be mapped to a position, so seeking is skipped to
			// avoid a meaningless target.
			if(curDuration <= 0)
			{
				return;
			}
			// Percent to player time: 40 on a duration of 2000 gives position 800.
			double newPos = ((_timeLine.Value / 100.0) * curDuration);

			_videoBox.SetPosition((long)newPos);

			if(_volSlider != null)
			{
				_volSlider.Value = _videoBox.GetVolume();
			}
		}
		#endregion

		#region _progressTimer_Tick
		/// <summary>
		/// Processes the current ticking of the progress timer.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void _progressTimer_Tick(object sender, EventArgs e)
		{
			if(_videoBox == null)
			{
				return;
			}

			if( _videoBox.GetState() != MediaPlayer.PlayerState.Running )
			{
				// We're waiting for the video player to finish rendering the video. DO NOT DO
				// ANYTHING ELSE. If we do we'll contribute to a crash.
				return;
			}

			// Player time to percent, the inverse of the seek: position 800 of 2000 gives 40.
			double pct = (_videoBox.GetPosition() / (double)_videoBox.GetDuration()) * 100.0;

			if(_timeLine != null)
			{
				// _timeLine_ValueChanged is detached around this write so updating the display
				// does not seek the player.
				_timeLine.ValueChanged -= new EventHandler(_timeLine_ValueChanged);
				_timeLine.Set((int)pct, true);
				_timeLine.ValueChanged += new EventHandler(_timeLine_ValueChanged);
			}
		}
		#endregion

		#region _repeatBtn_OnButtonSelect
		/// <summary>
		/// Handles a button select event on the REPEAT button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The mouse event arguments.</param>
		private void _repeatBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			if(_videoBox == null)
			{
				return;
			}

			// The image is swapped before the flag so the button always shows the state being
			// switched to.
			if(_videoBox.Repeat)
			{
				// Change to repeat (off)
				if(_repeatBtn != null)
				{
					_repeatBtn.Image = AtlasCore.Atom.Res.Repeat;
				}
				_videoBox.Repeat = false;
			}
			else
			{
				// Change to repeating (on)
				if(_repeatBtn != null)
				{
					_repeatBtn.Image = AtlasCore.Atom.Res.RepeatOn;
				}
				_videoBox.Repeat = true;
			}
		}
		#endregion

		#region _muteBtn_OnButtonSelect
		/// <summary>
		/// Handles a button select event on the MUTE button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The mouse event arguments.</param>
		private void _muteBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			if(_videoBox == null)
			{
				return;
			}

			// The image and slider follow Muted as read back after the toggle, not the value that
			// was requested.
			_videoBox.AudioMute(!_videoBox.Muted);

			if(_videoBox.Muted)
			{
				_muteBtn.Image = AtlasCore.Atom.Res.Mute;
			}
			else
			{
				_muteBtn.Image = AtlasCore.Atom.Res.UnMute;
			}

			if(_volSlider != null)
			{
				// The slider is disabled while muted, matching _volSlider_ValueChanged, which
				// ignores changes then.
				_volSlider.Enabled = !_videoBox.Muted;
			}
		}
		#endregion

		#region _volSlider_ValueChanged
		/// <summary>
		/// Handles the value changed event of the volume slider.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void _volSlider_ValueChanged(object sender, EventArgs e)
		{
			if(_videoBox == null)
			{
				return;
			}

			// While muted, moving the slider leaves the player's volume unchanged.
			if(!_videoBox.Muted)
			{
				_videoBox.AudioVol(_volSlider.Value);
			}
		}
		#endregion
		#endregion

		#region UpdateUiStatus
		/// <summary>
		/// Updates the UI status.
		/// </summary>
		public void UpdateUiStatus()
		{
			if(_videoBox != null)
			{
				UpdateUiStatus(_videoBox.GetState());
			}
		}

		/// <summary>
		/// Updates the UI status.
		/// </summary>
		/// <param name="state">The state.</param>
		private void UpdateUiStatus(MediaPlayer.PlayerState state)
		{
			// Play, stop and timeline need a loaded file; with no player or no filename all three
			// are disabled.
			if( String.IsNullOrEmpty(_videoBox?.Filename) )
			{
				if(_playBtn != null)
				{
					_playBtn.Enabled = false;
				}
				if(_stopBtn != null)
				{
					_stopBtn.Enabled = false;
				}
				if(_timeLine != null)
				{
					_timeLine.Enabled = false;
				}
			}
			else
			{
				if(_playBtn != null)
				{
					_playBtn.Enabled = true;
				}
				if(_stopBtn != null)
				{
					_stopBtn.Enabled = true;
				}
				if(_timeLine != null)
				{
					_timeLine.Enabled = true;
				}
			}

			// The rest reads player state, so it is skipped once the enable flags are set.
			if(_videoBox == null)
			{
				return;
			}

			if(_playBtn != null)
			{
				if(state == MediaPlayer.PlayerState.Running)
				{
					// Change to pause
					_playBtn.Image = AtlasCore.Atom.Res.Pause;
				}
				else
				{
					// Change to play
					_playBtn.Image = AtlasCore.Atom.Res.Play;
				}
			}

			if(_repeatBtn != null)
			{
				if(_videoBox.Repeat)
				{
					// Change to repeating (on)
					_repeatBtn.Image = AtlasCore.Atom.Res.RepeatOn;
				}
				else
				{
					// Change to repeat (off)
					_repeatBtn.Image = AtlasCore.Atom.Res.Repeat;
				}
			}

			if(_muteBtn != null)
			{
				if(_videoBox.Muted)
				{
					_muteBtn.Image = AtlasCore.Atom.Res.Mute;
				}
				else
				{
					_muteBtn.Image = AtlasCore.Atom.Res.UnMute;
				}
			}

			if(_timeLine != null)
			{
				// Only Stopped rewinds the timeline; a paused clip keeps its position.
				if(state == MediaPlayer.PlayerState.Stopped)
				{
					_timeLine.Set(0, true);
				}
			}

			if(_volSlider != null)
			{
				_volSlider.Value = _videoBox.GetVolume();
				_volSlider.Enabled = !_videoBox.Muted;
			}
		}
		#endregion

		#region DisposeJazz
		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"></param>
		public void Dispose(bool disposing)
		{
			// Repeated calls do nothing after the first.
			if(!_disposed)
			{
				if(disposing)
				{
					if(_progressTimer != null)
					{
						// The tick handler is removed before disposing so no late tick reaches a
						// released player.
						_progressTimer.Tick -= new EventHandler(_progressTimer_Tick);
						_progressTimer.Stop();
						_progressTimer.Dispose();
						_progressTimer = null;
					}

					if(_videoBox != null)
					{
						// Stops playback and detaches; the player is not disposed here, since this
						// class does not create it.
						_videoBox.Stop();
						_videoBox.ItemCompleted -= new MediaPlayerEventHandler(_curPlayer_ItemCompleted);
					}
				}

				_disposed = true;
			}
		}
		#endregion
	}
}
