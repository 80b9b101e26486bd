/*
 * Plays a media file through a DirectShow filter graph built with DirectShowLib and rendered into
 * a window handle passed in by the caller. PlayVideo first tears down any earlier graph through
 * StopVideo, CloseClip and CloseInterfaces. PlayMovieInWindow then renders the file, casts the
 * graph to its control, event, seeking and window interfaces, has graph events posted as
 * WMGraphNotify, and runs it. WndProc passes that message to HandleGraphEvent, which drains the
 * event queue and asks the video menu for the next clip when one completes. Playback state lives
 * in the static m_State, which pause, resume and position calls check and update.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using DirectShowLib ;
using Peltemex.Evnelia.Licensing.Dialog;
using Peltemex.Evnelia.Licensing.Properties;

namespace Peltemex.Evnelia.Licensing.ControlLibrary.Video
{
    public class VideoPlayer : UserControl
    {
        #region Constants
            /// <summary>
            /// Private window message that the filter graph posts through SetNotifyWindow; WndProc
            /// matches on this value.
            /// </summary>
            private const int WMGraphNotify	= 0x040D;		// WM_USER+13
            private const int VolumeFull	= 0;
            private const int VolumeSilence	= -10000;
        #endregion
	
        #region Enums
        public enum  State
        {
		    Uninit =0,
            Stopped,
            Paused,
            Playing
        }
        enum  GraphState
        {
            Stopped = 0,
            Paused,
            Running,
            Exiting
        }
        enum MouseMessages
        {
            WM_LBUTTONUP = 0x0202,
            WM_LBUTTONDOWN = 0x0201,
            WM_MOUSEMOVE = 0x0200,
            WM_MOUSEWHEEL = 0x020A,
            WM_RBUTTONDOWN = 0x0204,
            WM_RBUTTONUP = 0x0205
        }
        #endregion

        #region Class Data
        #region States
            const int VFW_S_STATE_INTERMEDIATE = 0x00040237;
            /// <summary>
            /// Static, so every VideoPlayer instance shares one playback state, which VideoControls
            /// reads through PlayerState.
            /// </summary>
            static private State m_State ;
        #endregion
        #region DirectShowLib related...
        
        #region filter graph related...
        /// <summary>
        /// PlayMovieInWindow casts each of these from the same FilterGraph object, so
        /// CloseInterfaces releases only graphBuilder and just nulls the rest.
        /// </summary>
        private IGraphBuilder	graphBuilder		= null;
		private IMediaControl	mediaControl	= null;
		private IMediaEventEx	mediaEventEx	= null;
		private IVideoWindow	videoWindow		= null;
		private IBasicAudio		basicAudio		= null;
		private IBasicVideo		basicVideo		= null;
		private IMediaSeeking	mediaSeeking	= null;
		private IMediaPosition	mediaPosition	= null;

		private IVideoFrameStep	frameStep		= null;
        #endregion

        #region Others...
            /// <summary>
            /// When true, PlayMovieInWindow skips attaching the video window and CloseInterfaces
            /// skips hiding and detaching it.
            /// </summary>
            bool isAudioOnly = false ;
            /// <summary>
            /// A 640 by 480 panel at (1,1) inside the 642 by 482 control; it matches the area
            /// InitVideoWindow gives the video and leaves a one-pixel border in the control's
            /// BackColor.
            /// </summary>
            private System.Windows.Forms.Panel playerBackground;
            private IContainer components;
            /// <summary>
            /// Last width and height that InitVideoWindow recorded.
            /// </summary>
            int xCurrent = 0;
            int yCurrent = 0;
        #endregion
        #endregion
        #endregion	

        #region Properties
        public State PlayerState
        {
            get
            {
                return m_State ;
            }
        }
        #endregion

        #region Constructor
        public VideoPlayer()
        {
            InitializeComponent();

        }
        #endregion Constructor
        #region Public Methods
        public void PlayVideo( string filelocation, IntPtr playVideoWindowHandle)
        {
            // A missing file only shows a message, and whatever is playing keeps running.
            if( File.Exists(filelocation ) == true)
            {
                // The old graph is stopped and released, and its notify window cleared, before a
                // new graph is built for the window.
                StopVideo() ;
                PlayMovieInWindow( filelocation, playVideoWindowHandle ) ;
                m_State = State.Playing;
            }
            else
            {
                MessageBox.Show( "Unable To Locate Video!!" ) ;
            }

        }
        public void SetBackground ( Image newBackgroundImage)
        {
            playerBackground.BackgroundImage = newBackgroundImage ;
        }
        #endregion
        #region DirectShowCode!

        protected override void WndProc(ref Message m)
        {
            // Listen for operating system messages.
            switch ( m.Msg ) 
            {
                // The WM_GRAPHNOTIFY message is sent when an event of significance occurs.
                case WMGraphNotify :
                {
                    // This message arrives here only when the handle passed to PlayVideo is this
                    // control's own, since the graph posts to that handle.
                    HandleGraphEvent () ;
                
                    // If the video window exists and has had a place to report 
                    // this message to, pass it along.
                    if ( videoWindow != null )
                        this.videoWindow.NotifyOwnerMessage( m.HWnd, m.Msg, m.WParam, m.LParam );
                    // The notification is handled here and is not passed on to base.WndProc.
                    break ;
                }
                default :
                    base.WndProc (ref m) ;
                    break ;
            }
        }

        private void HandleGraphEvent () 
        {
            // If there is no object, there is no event to handle. 
            if (mediaEventEx == null)
                return ;
		
            EventCode evCode;
            IntPtr evParam1, evParam2 ;
            // With a zero timeout GetEvent returns at once, and it returns 0 while events are
            // queued, so the loop drains the queue and stops when it is empty. mediaEventEx is
            // checked on each pass so the loop stops if the field has been nulled, as
            // CloseInterfaces does.
            while ( mediaEventEx != null && mediaEventEx.GetEvent ( out evCode, out evParam1, out evParam2, 0 ) == 0 )
            {
                switch(evCode)
                {
                    case EventCode.Complete :
                    {
                        // The player is marked Stopped before the menu is asked for the next clip.
                        m_State = State.Stopped ;
                        EvneliaVideos.videoMenu.StartNextVideo() ;
                        break ;
                    }
                    case EventCode.ErrorAbort :
                    {
                        // Uninit after an abort makes the pause button restart the clip on its
                        // next click.
                        m_State = State.Uninit;
                        break ;
                    }
                    default :
                    {
                        break ;
                    }
                }
                // Free event parameters to prevent memory leaks.
				if ( mediaEventEx != null )
					mediaEventEx.FreeEventParams ( evCode, evParam1, evParam2 );
            }
        }
       
        /// <summary>
        /// Returns the current position in seconds from IMediaPosition, or 0 when the player is
        /// Stopped or Uninit.
        /// </summary>
        public double GetVideoPosition()
        {
            double position = 0.0 ;

            if (( m_State != State.Stopped ) && ( m_State != State.Uninit ))
            {
                if ( mediaControl!= null)
                {
                    mediaPosition.get_CurrentPosition(out position);
                }
            }
            else
            {
                position = 0 ;
            }
            return position ;
        }

        public double GetVideoDuration()
        {
            double duration = 0.0 ;

            if ((m_State != State.Stopped ) && ( m_State != State.Uninit ) && 
                (mediaControl != null) && (mediaPosition != null))
            {
                mediaPosition.get_Duration(out duration );
            }
            else
            {
                // 1 rather than 0, so callers that divide position by duration get 0 instead of
                // dividing by zero; VideoControls relies on this.
                duration = 1 ;
            }
            return duration ;
        }
        
        #region Video Controls Code!
        /// <summary>
        /// Docks a new VideoControls strip along the bottom of this control.
        /// </summary>
        protected void AddVideoControls ()
		{
			VideoControls videoControls = new VideoControls ();
			videoControls.Dock = DockStyle.Bottom;
			this.Controls.Add (videoControls);

		}
        #endregion

        /// <summary>
        /// Sets isAudioOnly to true when there is no video window or basic video interface, or when
        /// get_Visible reports E_NOINTERFACE; any other failing HRESULT throws.
        /// </summary>
        private void CheckVisibility() 
		{
			int hr = 0;

			if ((videoWindow == null) || (basicVideo == null))
			{
                //
				// There is no video window for an audio-only clip so these members will be nulled. 
                //
				isAudioOnly = true;
				return;
			}
			isAudioOnly = false;
			OABool visibility;
			hr = videoWindow.get_Visible(out visibility);
			if (hr < 0)
			{
				if (hr == unchecked((int)0x80004002))
				{
                    //
					// Windowless modes return E_NOINTERFACE
					// 
                    isAudioOnly = true;
				}
				else
				{
					DsError.ThrowExceptionForHR(hr);
				}
			}

		}

        private void PlayMovieInWindow(string filename, IntPtr windowHandle)
        {
            if (filename == String.Empty)
                return;
		
            // RenderFile builds the full decoding chain for the file, and DsError turns a failing
            // HRESULT into an exception.
            graphBuilder = (IGraphBuilder) new FilterGraph();
            DsError.ThrowExceptionForHR(graphBuilder.RenderFile(filename, null));

            // The hard casts throw if the graph lacks the interface, while the three as casts give
            // null instead, which CheckVisibility then tests.
            mediaControl = (IMediaControl) graphBuilder ;
            mediaEventEx = (IMediaEventEx) graphBuilder ;
            mediaSeeking = (IMediaSeeking) graphBuilder ;
            mediaPosition = (IMediaPosition) graphBuilder ;
            videoWindow = graphBuilder as IVideoWindow ;
            basicVideo = graphBuilder as IBasicVideo ;
            basicAudio = graphBuilder as IBasicAudio ;

            CheckVisibility () ;

		    // Have the graph signal event via window callbacks.
            int hr = mediaEventEx.SetNotifyWindow( windowHandle, VideoPlayer.WMGraphNotify, IntPtr.Zero );
            // Graph events now go to windowHandle as WMGraphNotify, and this call also forwards
            // the video window's mouse and keyboard messages to it.
            videoWindow.put_MessageDrain(windowHandle);
            DsError.ThrowExceptionForHR(hr);
		    if (!isAudioOnly)
            {
                // The video window becomes a clipped child of windowHandle.
                DsError.ThrowExceptionForHR(videoWindow.put_Owner(windowHandle));
                DsError.ThrowExceptionForHR(videoWindow.put_WindowStyle(
                    WindowStyle.Child | WindowStyle.ClipSiblings | WindowStyle.ClipChildren));
                // A 640 by 480 window at offset (1,1) covers exactly the playerBackground panel.
                DsError.ThrowExceptionForHR(InitVideoWindow(640,480,1,1));            
                // frameStep is kept only when the graph can step frames, and is null otherwise.
                GetFrameStepInterface();
            }

            try
            {
                // Exceptions from Run are swallowed, and the state is set to Playing either way.
                mediaControl.Run();
            }
            catch
            {
            }
            m_State = State.Playing ;
        }

		/// <summary>
		/// Moves the video window to the given offset and size and returns the HRESULT from
		/// SetWindowPosition. If the window's height already equals lHeight, nothing moves and 0 is
		/// returned; for example, a second call with 480 after a first one succeeded does nothing.
		/// If get_Height throws, the height read stays 0, so the window is moved.
		/// </summary>
		public int InitVideoWindow(int lWidth, int lHeight, int PadLeft, int PadTop)
		{
			int hr = 0;
            int lIlockVal = 0;
			try
			{
				videoWindow.get_Height(out lIlockVal);
			}
			catch
			{
			}
			if(lIlockVal != lHeight)
			{
				xCurrent = lWidth;
				yCurrent = lHeight;
				if(basicVideo == null)
				{
					return 0;
				}
				hr = 0 ;
				if(basicVideo != null)
					
				{
				
					if(hr == unchecked((int) 0x8004022B))
					{
                //
						// this error is thrown if we are in a windowless mode, but some calls fail
                        //
						return 0;
					}

					// Pending window messages are processed before the window is moved.
					System.Windows.Forms.Application.DoEvents();
					hr=videoWindow.SetWindowPosition(PadLeft, PadTop, lWidth, lHeight);
		
				}
			}

			return hr;
		}

        private bool GetFrameStepInterface()
		{
			IVideoFrameStep frameStepTest = null;

			frameStepTest = (IVideoFrameStep) graphBuilder;

			// CanStep(0, null) returning 0 (S_OK) means the graph can step single frames, and only
			// then is the interface kept.
			if (frameStepTest.CanStep( 0, null ) == 0)
			{
				frameStep = frameStepTest;
				return true;
			}
            
            frameStep = null;
			return false;
		}

        /// <summary>
        /// Any exception is swallowed, and the steps after the one that threw do not run, so those
        /// fields keep their values.
        /// </summary>
        private void CloseInterfaces()
        {
            // Stop and release DirectShowLib interfaces
            try
            {
                // Set first, so the state reads Uninit even if a later step throws.
                if( m_State != State.Uninit)
                {
                    m_State = State.Uninit ;
                }

                if (!isAudioOnly)
                {
                    // Hides the video window and detaches it from its owner before the graph goes
                    // away.
                    DsError.ThrowExceptionForHR( videoWindow.put_Visible(OABool.False));
                    DsError.ThrowExceptionForHR( videoWindow.put_Owner(IntPtr.Zero));
                }

                if( mediaEventEx != null)
                {
                    // Clears the notify window so that no more WMGraphNotify messages arrive for
                    // this graph.
                    DsError.ThrowExceptionForHR( mediaEventEx.SetNotifyWindow(IntPtr.Zero, 0,IntPtr.Zero));
                }

                if( mediaEventEx != null )
                {
                    mediaEventEx = null;
                }

                if( mediaSeeking != null )
                {
                    mediaSeeking = null;
                }

                if( mediaPosition != null )
                {
                    mediaPosition = null;
                }

                if( mediaControl != null )
                {
                    mediaControl = null;
                }

                if( basicAudio != null)
                {
                    basicAudio = null;
                }

                if( basicVideo != null)
                {
                    basicVideo = null;
                }

                if( videoWindow != null)
                {
                    videoWindow = null;
                }

                if( frameStep != null )
                {
                    frameStep = null;
                }

                if( graphBuilder != null)
                {
                    // One release covers all the interface fields, because each was cast from this
                    // object.
                    Marshal.ReleaseComObject(graphBuilder);
                }

                
                graphBuilder = null;
                GC.Collect ();
            }
            catch{
            }
        }
        /// <summary>
        /// Stops the graph and then tears it down. Setting isAudioOnly to true makes
        /// CloseInterfaces skip hiding and detaching the video window. The state ends as Uninit.
        /// </summary>
        private void CloseClip()
		{

			// Stop media playback
			if(mediaControl != null)
				mediaControl.Stop();

            m_State = State.Stopped;
			isAudioOnly = true;
			CloseInterfaces();
            m_State = State.Uninit;
		}

        public void StopVideo()
        {    
            // Uninit is set even when no graph exists, and CloseClip runs only when mediaControl
            // is present.
            m_State = State.Uninit;

            if ( mediaControl != null )
            {
                CloseClip();
            }
        }

        public void PauseVideo()
        {
           // Only Playing moves to Paused, and other states are left as they are. The state
           // changes even when there is no graph.
           if( m_State == State.Playing )
            {
                if( mediaControl != null )
                {
                    mediaControl.Pause() ;
                }
                m_State = State.Paused;
            }
        }
        
        

        public void ResumeVideo()
        {
            // Only Paused moves to Playing, and exceptions from Run are swallowed.
            if( m_State == State.Paused )
            {
                if( mediaControl != null )
                {
                    try{
                mediaControl.Run () ;
            }catch
            {
            }
                }
                m_State = State.Playing;
            }
        }
    
       

        /// <summary>
        /// Turns on cross-thread call checking for all controls, marks the player Stopped and
        /// rewinds it to 0 seconds.
        /// </summary>
        private void m_play_StopPlay(object sender)
        {
            VideoPlayer.CheckForIllegalCrossThreadCalls = true;
            m_State = VideoPlayer.State.Stopped ;

            if( mediaPosition != null )
            {
                mediaPosition.put_CurrentPosition(0);
            }
        }
    
        /// <summary>
        /// percentThru is a fraction of the duration, not a percent: 0.25 of a 120 s clip seeks to
        /// 30 s. The new position is absolute, so it can also move backwards. Nothing happens when
        /// there is no graph.
        /// </summary>
        public void MoveVideoForward ( float percentThru) 
        {
            if( mediaPosition != null )
            {
                double duration ;
                double desiredPosition ;

                mediaPosition.get_Duration ( out duration) ;			
                desiredPosition = duration * percentThru ;	
				mediaPosition.put_CurrentPosition(desiredPosition);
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
                if (components != null) 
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
            this.playerBackground = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // playerBackground
            // 
            this.playerBackground.BackColor = System.Drawing.Color.White;
            this.playerBackground.Location = new System.Drawing.Point(1, 1);
            this.playerBackground.Margin = new System.Windows.Forms.Padding(0);
            this.playerBackground.Name = "playerBackground";
            this.playerBackground.Size = new System.Drawing.Size(640, 480);
            this.playerBackground.TabIndex = 4;
            // 
            // VideoPlayer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(126)))), ((int)(((byte)(150)))), ((int)(((byte)(183)))));
            this.Controls.Add(this.playerBackground);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "VideoPlayer";
            this.Size = new System.Drawing.Size(642, 482);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
