/*
 * Lets the user choose a still image, either from a frame of an embedded video or from an image
 * file on disk, and returns it through FrameImage after Ok. The constructor loads the video named
 * by the file id through the media cache manager, leaves it paused, and sets the track bar to
 * 0–1000, a per-mille scale of the video's duration. Track bar scrolling seeks through a delayed
 * one-shot timer, while a play timer updates the track bar and frame text during playback.
 * SetState switches the controls between video and file mode, and FormClosing disposes the timers
 * and the player.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ProjectSys;
using PelteMex.Core;

namespace PelteMex.DesignerCore.Dialogs
{
    public partial class VideoFrameSelector : Form
    {
        #region IMPLEMENTATION

        /// <summary>
        /// Stays null when no file id is given, which is why the handlers check it before use.
        /// </summary>
        AltasMediaPlayer _mediaPlayer;
        string _fileId;
        bool _playing;
        Timer _scrollTimer;
        Timer _playTimer;
        /// <summary>
        /// Assigned only in the Ok handler, so FrameImage is null after Cancel.
        /// </summary>
        System.Drawing.Image _bitmap;

        public System.Drawing.Image FrameImage
        {
            get { return _bitmap; }
        }

        public VideoFrameSelector(MpsMediaCacheManager mediaManager, string fileId)
        {
            InitializeComponent();
            Cursor = Cursors.WaitCursor;
            _fileId = fileId;

            // With no video, only file mode is possible: both radio buttons are locked, and
            // neither the player nor the timers are created.
            if (string.IsNullOrEmpty(_fileId))
            {
                _fromFile.Checked = true;
                _fromVideoFrame.Enabled = false;
                _fromFile.Enabled = false;
                SetState(false);
            }
            else
            {
                _mediaPlayer = new AltasMediaPlayer(_pictureBox.Handle, _pictureBox.Bounds);
                string filename = mediaManager.GetEmbeddedFileName(_fileId);            
                MediaPlayer.PlayListItem mf = _mediaPlayer.Items.Add(filename);
                if (!mf.Preload())
                {
                    MessageBox.Show("Error loading video file", "Error");
                }
                // Playing and then pausing leaves the item paused, so a later seek from the track
                // bar can show a single frame.
                mf.Play();
                mf.Pause();
                _mediaPlayer.SetVideoPosition(_pictureBox.Bounds);
                UpdateVideoFrame();

                // Both the seek in UpdateVideoFrame and the play timer scale positions by 1000, so
                // this range must stay 0–1000.
                _trackBar.Minimum = 0;
                _trackBar.Maximum = 1000;

                _fromVideoFrame.Checked = true;
                SetState(true);

                _scrollTimer = new Timer();
                _scrollTimer.Interval = 250;
                _scrollTimer.Tick += new EventHandler(_scrollTimer_Tick);

                _playTimer = new Timer();
                _playTimer.Interval = 100;
                _playTimer.Tick += new EventHandler(_playTimer_Tick);
            }
            Cursor = Cursors.Default;
        }

        void _scrollTimer_Tick(object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer one-shot. The seek then reads whatever
            // track bar value is current at tick time, not the value at the time of the scroll
            // event.
            _scrollTimer.Stop();
            UpdateVideoFrame();
        }

        void _playTimer_Tick(object sender, EventArgs e)
        {
            MediaPlayer.PlayListItem mf = _mediaPlayer.Current;
            if (mf == null)
                return;

            long position = mf.GetPosition();
            _frameNumber.Text = position.ToString();
            // A zero duration would divide by zero below. For example, a position of 30 in a
            // duration of 120 gives a track bar value of 30*1000/120 = 250.
            if (mf.GetDuration() == 0)
            {
                _trackBar.Value = 0;
            }
            else
            {
                _trackBar.Value = (int)(position * 1000 / mf.GetDuration());
            }
        }

        private void _playButton_Click(object sender, EventArgs e)
        {
            MediaPlayer.PlayListItem mf = _mediaPlayer.Current;
            if (mf == null)
                return;

            // Toggles playback. The play timer runs only while playing, and the flag also blocks
            // track bar seeks.
            if (mf.GetState() != MediaPlayer.PlayerState.Playing)
            {
                _playButton.Image = DesignerCore.Properties.Resources.PauseHS;

                mf.Play();
                _playing = true;
                _playTimer.Start();
            }
            else
            {
                _playButton.Image = DesignerCore.Properties.Resources.PlayHS;

                _playing = false;
                _playTimer.Stop();
                mf.Pause();
                // After pausing, the video is placed back in the picture box bounds and repainted
                // so the paused frame is shown.
                _mediaPlayer.SetVideoPosition(_pictureBox.Bounds);
                RedrawVideo();
            }
        }


        private void _pictureBox_Resize(object sender, EventArgs e)
        {
            if (_mediaPlayer == null || _mediaPlayer.Current == null)
                return;

            // In file mode the picture box shows the background image, so the video window is not
            // moved.
            if (_fromVideoFrame.Checked)
            {
                _mediaPlayer.SetVideoPosition(_pictureBox.Bounds);
                RedrawVideo();
            }
        }

        private void _trackBar_Scroll(object sender, EventArgs e)
        {
            // During playback the play timer drives the track bar, so user scrolling does not
            // start a seek.
            if (_playing)
                return;

            _scrollTimer.Start();
        }

        /// <summary>
        /// Repaints the current video frame into the picture box.
        /// </summary>
        private void RedrawVideo()
        {
            if (_mediaPlayer == null)
                return;

            Graphics g = _pictureBox.CreateGraphics();
            IntPtr hdc = g.GetHdc();

            // The player draws the frame itself. The picture box skips its own paint while a
            // player is attached.
            _mediaPlayer.RepaintVideo();

            g.ReleaseHdc(hdc);
        }

        void UpdateVideoFrame()
        {
            if (_mediaPlayer == null)
                return;

            MediaPlayer.PlayListItem mf = _mediaPlayer.Current;
            if (mf == null)
                return;

            // Multiplying before dividing keeps precision. For example, a value of 250 with a
            // duration of 120 gives 250*120/1000 = 30.
            long time = _trackBar.Value * mf.GetDuration() / 1000;

            mf.SetPosition(time);
            if (!_playing)
                mf.Pause();

            RedrawVideo();
        }

        void VideoFrameSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Returning here also avoids the timers, which exist only when a player was created.
            if (_mediaPlayer == null)
                return;

            _playTimer.Stop();
            _playTimer.Dispose();
            _scrollTimer.Stop();
            _scrollTimer.Dispose();

            MediaPlayer.PlayListItem mf = _mediaPlayer.Current;
            if (mf != null)
                mf.Stop();

            _mediaPlayer.Dispose();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            if (_fromVideoFrame.Checked)
            {
                // In video mode the image comes from the player. In file mode it is the picture
                // box background, which is null if no file was loaded.
                _bitmap = _mediaPlayer.GetCurrentImage();
            }
            else
            {
                _bitmap = _pictureBox.BackgroundImage;
            }

            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void _fromVideoFrame_Click(object sender, EventArgs e)
        {
            // Clears any loaded picture so the video frame is what the box shows.
            _pictureBox.BackgroundImage = null;
            UpdateVideoFrame();

            SetState(true);
        }

        private void _fromFile_Click(object sender, EventArgs e)
        {
            try
            {
				// Load errors are ignored and the current background stays as it was. In both
				// cases the dialog switches to file mode.
				_pictureBox.BackgroundImage = Common.SafeOpenImageFile(_fileName.Text);
            }
            catch { }

            SetState(false);
        }

        void SetState(bool isVideo)
        {
            _trackBar.Enabled = isVideo;
            _playButton.Enabled = isVideo;
            _frameNumber.Enabled = isVideo;

            _fileName.Enabled = !isVideo;
            _browseButton.Enabled = !isVideo;

            // The player attached here decides whether VideoPictureBox suppresses normal painting.
            if (isVideo)
                _pictureBox.MediaPlayer = _mediaPlayer;
            else
                _pictureBox.MediaPlayer = null;
        }

        private void _browseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.RestoreDirectory = true;
            openFile.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.Picture);
            openFile.Multiselect = false;

            if (openFile.ShowDialog() == DialogResult.OK)
            {
                _fileName.Text = openFile.FileName;

                try
                {
					// Shows the chosen picture at once as a preview. A failed load leaves the
					// earlier background in place.
					_pictureBox.BackgroundImage = Common.SafeOpenImageFile(_fileName.Text);
                }
                catch { }

            }
        }

        #endregion // IMPLEMENTATION
    }

    /// <summary>
    /// A PictureBox that skips its own foreground painting while a media player is attached, so the
    /// player's drawing is not painted over. The background is still painted.
    /// </summary>
    public class VideoPictureBox : PictureBox
    {
        public AltasMediaPlayer MediaPlayer { get; set; }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (MediaPlayer == null)
            {
                base.OnPaint(pe);
            }
        }
    }

}
