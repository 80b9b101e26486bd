/*
 * Menu entry for one clip that paints its own label over a background image showing hover, press
 * and selection. Selection is not stored in the item. It lives in
 * EvneliaVideos.videoMenu.SelectedIndex and is compared with this item's index, so each item's
 * look depends on that shared value. Selecting or playing first resets every item listed in
 * videoMenu.VideoMenuItems to the default image and then marks this one, so the item selected
 * before loses its highlight.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.Dialog ;
using Peltemex.Evnelia.Licensing.Properties;

namespace Peltemex.Evnelia.Licensing.ControlLibrary.Video
{
    public class VideoMenuItem : UserControl
    {
        /// <summary>
        /// Must match this item's position in the menu's list, because it is written to
        /// SelectedIndex and compared with it when the mouse leaves.
        /// </summary>
        int _itemIndex = 0;
        #region Class Data
        private string _fileLocation = string.Empty ;
        private string _itemText = string.Empty ;
        private IntPtr _videoWindowHandle = IntPtr.Zero ;
        private Image _videoPlayerBackgroundImage ;
        private IContainer components;
        #endregion

        #region Properties
        
        public string FileLocation 
        {
            get
            {
                return _fileLocation ;
            }
            set
            {
                _fileLocation = value ;
            }
    
        }
        public Image VideoPlayerBackgroundImage
        {
            get
            {
                return _videoPlayerBackgroundImage ;
            }

            set
            {
                _videoPlayerBackgroundImage = value ;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// SelectedIndex is set before PlaySelectedVideo so that the menu plays this item's clip.
        /// </summary>
        public void PlayItemVideo()
        {
            //cleanup
            foreach ( VideoMenuItem temp in EvneliaVideos.videoMenu.VideoMenuItems)
            {
                temp.SetBackgroundToDefault () ;
            }
            this.BackgroundImage = Resources.Button_SELECTED ;
            EvneliaVideos.videoMenu.SelectedIndex = _itemIndex; 
            EvneliaVideos.videoMenu.PlaySelectedVideo() ;
        }

        /// <summary>
        /// Makes the same highlight and index update as PlayItemVideo but does not start playback.
        /// </summary>
        public void SetSelected ()
        {
            //cleanup
            foreach ( VideoMenuItem temp in EvneliaVideos.videoMenu.VideoMenuItems)
            {
                temp.SetBackgroundToDefault () ;
            }
            this.BackgroundImage = Resources.Button_SELECTED ;
            EvneliaVideos.videoMenu.SelectedIndex = _itemIndex;
        }
        #endregion
        #region Constructors
        public VideoMenuItem(string menuItemText, IntPtr videoWindowHandle , bool selected, int index)
        {
            
            _itemText = menuItemText ;
            _videoWindowHandle = videoWindowHandle ;
            // InitializeComponent assigns Button_OFF, so the selected image must be applied after
            // it or it would be overwritten.
            InitializeComponent();

            //now customize component
            _itemIndex = index;

            if( selected == true )
            {
                this.BackgroundImage = Resources.Button_SELECTED ;
            }

        }

        #endregion Constructor
        #region Private Methods
        public void SetBackgroundToDefault ()
        {
            this.BackgroundImage = Resources.Button_OFF ;
        }
        #endregion
        #region Control Event Handlers
        /// <summary>
        /// Restores the selected image if this item is still the one at SelectedIndex, so hovering
        /// does not erase the highlight.
        /// </summary>
        private void VideoMenuItem_MouseLeave(object sender, EventArgs e)
        {
            if (EvneliaVideos.videoMenu.SelectedIndex != _itemIndex )
            {
                this.BackgroundImage = Resources.Button_OFF ;
            }
            else
            {
                this.BackgroundImage = Resources.Button_SELECTED ;
            }
        }

        private void VideoMenuItem_MouseEnter(object sender, EventArgs e)
        {
            this.BackgroundImage = Resources.Button_OVER ;
        }

        private void VideoMenuItem_MouseClick(object sender, MouseEventArgs e)
        {
            // Sets the control strip's button to Pause before the clip starts, since the clip will
            // then be playing.
            EvneliaVideos.videoControls.ResetPauseButtonImage(true );
            PlayItemVideo() ;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);
            Font itemFont1 = new Font("Arial Bold", 9, FontStyle.Bold);
            Brush myBrush = new SolidBrush(Color.FromArgb(8,58,129)); 	
            // Draws _itemText, set by the constructor, in dark blue at a fixed offset of 40, 13
            // inside the 142 by 40 item.
            e.Graphics.DrawString ( _itemText, itemFont1, myBrush, new PointF( 40, 13));
        }
        private void VideoMenuItem_MouseDown(object sender, MouseEventArgs e)
        {
            this.BackgroundImage = Resources.Button_DOWN ;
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
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VideoMenuItem
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::Peltemex.Evnelia.Licensing.Properties.Resources.Button_OFF;
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Name = "VideoMenuItem";
            this.Size = new System.Drawing.Size(142, 40);
            this.MouseLeave += new System.EventHandler(this.VideoMenuItem_MouseLeave);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.VideoMenuItem_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VideoMenuItem_MouseDown);
            this.MouseEnter += new System.EventHandler(this.VideoMenuItem_MouseEnter);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
