/*
 * Playback strip that polls the shared player every 50 ms to move a 0 to 10000 seek bar, seeks the
 * player when the user drags that bar, and pauses, resumes or restarts playback from a picture
 * button. The button's image shows the action its next click will take. Every playback call goes
 * through the static EvneliaVideos.pvDialog, and restarting goes through EvneliaVideos.videoMenu.
 * Pressing on the bar stops the polling timer so its ticks do not pull the thumb back while
 * dragging, and releasing the bar starts it again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Peltemex.Evnelia.Licensing.ClassLibrary.VideoTrackBar ;
using Peltemex.Evnelia.Licensing.Dialog ;
using Peltemex.Evnelia.Licensing.Properties;


namespace Peltemex.Evnelia.Licensing.ControlLibrary.Video
{
    /// <summary>
    /// Strip under the player holding the play/pause picture button and the seek bar. It reads and
    /// drives playback only through EvneliaVideos.pvDialog.
    /// </summary>
    public class VideoControls : UserControl
    {
        /// <summary>
        /// Its range of 0 to 10000 is set in InitializeComponent, so one step is one ten-thousandth
        /// of the clip's duration.
        /// </summary>
        private VideoTrackBar videoPlayerTrackBar;
        private IContainer components;
        private PictureBox pauseVideo;
        /// <summary>
        /// Created enabled with a 50 ms interval and owned by components, so it ticks from
        /// construction until disposal unless a press on the bar disables it.
        /// </summary>
        private Timer UpdateScroller;
        #region Constructor
        public VideoControls()
        {
            InitializeComponent();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// true shows the Pause image because playback is running, and false shows the Play image;
        /// VideoMenuItem passes true just before it starts a clip.
        /// </summary>
        public void ResetPauseButtonImage( bool pauseON )
        {
            if( pauseON )
            {
                this.pauseVideo.Image = Resources.Pause_OFF;
            }
            else
            {
                this.pauseVideo.Image = Resources.Play_OFF;
            }

        }
        #endregion

        private void UpdateScroller_Tick(object sender, EventArgs e)
        {
            int updatedTick = 0;
            try  
            {
                // Position divided by duration gives a fraction, which is scaled to the bar range:
                // 30 s of 120 s gives 0.25 × 10000 = 2500. A stopped or uninitialised player
                // reports 0 and 1, so the result is 0.
                updatedTick = Convert.ToInt32( (EvneliaVideos.pvDialog.GetVideoPosition() / EvneliaVideos.pvDialog.GetVideoDuration() ) * 10000) ;
            }catch
            {
                // Any exception from the player or the conversion puts the thumb back at the start
                // of the bar.
                updatedTick =0;
            }
            finally
            {
                this.videoPlayerTrackBar.Value = updatedTick;
                
            }
        }

        #region Control Event Handlers

        private void macTrackBar1_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateScroller.Enabled = true;
        }

        /// <summary>
        /// Disabling the timer keeps its ticks from overwriting Value while the thumb is dragged;
        /// MouseUp turns it back on.
        /// </summary>
        private void macTrackBar1_MouseDown(object sender, MouseEventArgs e)
        {
            UpdateScroller.Enabled = false;
 
        }
        private void macTrackBar1_Scroll(object sender, EventArgs e)
        {
            // Turns the bar value back into a fraction, for example 2500 × 0.0001 = 0.25, which
            // MoveVideoForward then multiplies by the duration.
            EvneliaVideos.pvDialog.MoveVideoForward((float)(this.videoPlayerTrackBar.Value * 0.0001));
        }

        private void pauseVideo_Click(object sender, EventArgs e)
        {
            // After pausing the button shows Play, and after resuming or restarting it shows
            // Pause.
            if( EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Playing )
            {
                EvneliaVideos.pvDialog.PauseVideo();
                pauseVideo.Image = Resources.Play_OFF;

            }
            else if( EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Paused )
            {
                EvneliaVideos.pvDialog.ResumeVideo();
                pauseVideo.Image = Resources.Pause_OFF;
           }
            else if( (EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Stopped) || 
                (EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Uninit) )
            {
                // A Stopped or Uninit player has no clip to resume, so the menu restarts the
                // current one.
                EvneliaVideos.videoMenu.RestartCurrentVideo();
                pauseVideo.Image = Resources.Pause_OFF;
            }
            
        }

        /// <summary>
        /// The pressed image matches the action the button offers, which depends on whether the
        /// player is Playing.
        /// </summary>
        private void pauseVideo_MouseDown(object sender, MouseEventArgs e)
        {
           if( EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Playing )
            {
                pauseVideo.Image = Resources.Pause_DOWN;
            }
            else
            {
                pauseVideo.Image = Resources.Play_DOWN;
            }

        }

        private void pauseVideo_MouseUp(object sender, MouseEventArgs e)
        {
            if( EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Playing )
            {
                pauseVideo.Image = Resources.Pause_OFF;
            }
            else
            {
                pauseVideo.Image = Resources.Play_OFF;
            }
        }

        /// <summary>
        /// Return on the button runs the same three-way switch as pauseVideo_Click, so a change to
        /// one must be made in the other too.
        /// </summary>
        private void pauseVideo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if( e.KeyCode == Keys.Return )
            {
                if( EvneliaVideos.pvDialog.PlayerState== VideoPlayer.State.Playing )
                {
                    EvneliaVideos.pvDialog.PauseVideo();
                    pauseVideo.Image = Resources.Play_OFF;

                }
                else if( EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Paused )
                {
                    EvneliaVideos.pvDialog.ResumeVideo();
                    pauseVideo.Image = Resources.Pause_OFF;
                }
                else if( (EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Stopped) ||
                    (EvneliaVideos.pvDialog.PlayerState == VideoPlayer.State.Uninit ) )
                {
                    EvneliaVideos.videoMenu.RestartCurrentVideo();
                    pauseVideo.Image = Resources.Pause_OFF;
                }
            
            }

        }


        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    // Disposing the container also disposes UpdateScroller, which stops its ticks.
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        ///  
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.UpdateScroller = new System.Windows.Forms.Timer(this.components);
            this.videoPlayerTrackBar = new VideoTrackBar();
            this.pauseVideo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pauseVideo)).BeginInit();
            this.SuspendLayout();
            this.UpdateScroller.Enabled = true;
            this.UpdateScroller.Interval = 50;
            this.UpdateScroller.Tick += new System.EventHandler(this.UpdateScroller_Tick);
            this.videoPlayerTrackBar.BackColor = System.Drawing.Color.Transparent;
            this.videoPlayerTrackBar.BorderColor = System.Drawing.Color.Transparent;
            this.videoPlayerTrackBar.Cursor = System.Windows.Forms.Cursors.Hand;
            this.videoPlayerTrackBar.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.videoPlayerTrackBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(125)))), ((int)(((byte)(123)))));
            this.videoPlayerTrackBar.IndentHeight = 6;
            this.videoPlayerTrackBar.Location = new System.Drawing.Point(88, 10);
            this.videoPlayerTrackBar.Margin = new System.Windows.Forms.Padding(4);
            this.videoPlayerTrackBar.Maximum = 10000;
            this.videoPlayerTrackBar.Minimum = 0;
            this.videoPlayerTrackBar.Name = "videoPlayerTrackBar";
            this.videoPlayerTrackBar.Size = new System.Drawing.Size(476, 28);
            this.videoPlayerTrackBar.TabIndex = 4;
            this.videoPlayerTrackBar.TextTickStyle = System.Windows.Forms.TickStyle.None;
            this.videoPlayerTrackBar.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(146)))), ((int)(((byte)(148)))));
            this.videoPlayerTrackBar.TickHeight = 4;
            this.videoPlayerTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.videoPlayerTrackBar.TrackerColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(36)))), ((int)(((byte)(87)))));
            this.videoPlayerTrackBar.TrackerSize = new System.Drawing.Size(16, 16);
            this.videoPlayerTrackBar.TrackLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(124)))), ((int)(((byte)(149)))), ((int)(((byte)(184)))));
            this.videoPlayerTrackBar.TrackLineHeight = 1;
            this.videoPlayerTrackBar.Value = 0;
            this.videoPlayerTrackBar.Scroll += new System.EventHandler(this.macTrackBar1_Scroll);
            this.videoPlayerTrackBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.macTrackBar1_MouseDown);
            this.videoPlayerTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.macTrackBar1_MouseUp);
            this.pauseVideo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pauseVideo.Image = global::Peltemex.Evnelia.Licensing.Properties.Resources.Pause_OFF;
            this.pauseVideo.Location = new System.Drawing.Point(31, 1);
            this.pauseVideo.Margin = new System.Windows.Forms.Padding(4);
            this.pauseVideo.Name = "pauseVideo";
            this.pauseVideo.Size = new System.Drawing.Size(49, 45);
            this.pauseVideo.TabIndex = 5;
            this.pauseVideo.TabStop = false;
            this.pauseVideo.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.pauseVideo_PreviewKeyDown);
            this.pauseVideo.Click += new System.EventHandler(this.pauseVideo_Click);
            this.pauseVideo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pauseVideo_MouseDown);
            this.pauseVideo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pauseVideo_MouseUp);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pauseVideo);
            this.Controls.Add(this.videoPlayerTrackBar);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "VideoControls";
            this.Size = new System.Drawing.Size(905, 87);
            ((System.ComponentModel.ISupportInitialize)(this.pauseVideo)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
