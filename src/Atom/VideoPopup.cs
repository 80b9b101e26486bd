using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using static PelteMex.Core.MediaPlayer;
using PelteMex.Interfaces;

namespace PelteMex.Atom
{
	/// <summary>
	/// Video Popup. As the system's video player dialog it plays the clip given to PlayFile.
	/// </summary>
	public class VideoPopup : Page, IVideoPlayerDialog
	{
		#region Members
		/// <summary>
		/// Video object.
		/// </summary>
		private Video _videoObj;

		/// <summary>
		/// Video id.
		/// </summary>
		private string _videoId;

		/// <summary>
		/// Timer to allow the video player to release the video file it holds.
		/// </summary>
		private System.Windows.Forms.Timer _closePopupTimer;

		/// <summary>
		/// Has the state changed so the popup should be closed?
		/// </summary>
		private bool closePopup = false;
		#endregion

		#region Accessors
		#region PlayerCloseRequested
		/// <summary>
		/// Signature of the internal close request raised once a clip finishes.
		/// </summary>
		public delegate void VideoPopupCloseHandler();

		/// <summary>
		/// Raised when the player has completed and the popup should close.
		/// This allows DirectX to release its lock on the file.
		/// </summary>
		private event VideoPopupCloseHandler _playerCloseRequestedEvent;
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="VideoPopup"/> class.
		/// </summary>
		/// <param name="mainWindow">The main window.</param>
		/// <param name="videoId">The default video id.</param>
		public VideoPopup(MainWindow mainWindow, string videoId) : base(mainWindow)
		{
			// The popup must be selectable and focusable so it gets key input, Escape included.
			Capabilities = Capability.Selectable | Capability.Focusable;
			_videoId = videoId;

			_videoObj = new Video(mainWindow);
			_videoObj.FileId = videoId;
			_videoObj.ItemCompleted += new MediaPlayerEventHandler(_videoObj_ItemCompleted);

			// Completion is routed through this event so the close happens after the player
			// releases the file rather than inside its callback.
			_playerCloseRequestedEvent += new VideoPopupCloseHandler(_videoPopup_CloseRequested);
			_closePopupTimer = new System.Windows.Forms.Timer();
			_closePopupTimer.Interval = 100;
			_closePopupTimer.Tick += new EventHandler(_closePopupTimer_Tick);
			// The timer starts at once and polls closePopup every 100 ms until a close is
			// requested.
			_closePopupTimer.Start();

			AddChild(_videoObj);
		}


		/// <summary>
		/// The video player dialog as the system dialog factory makes it, with no clip yet.
		/// </summary>
		public VideoPopup(MainWindow mainWindow, bool display) : this(mainWindow, null)
		{
		}
		#endregion

		#region IVideoPlayerDialog
		/// <summary>
		/// Takes the clip's media id; false when it can't be loaded.
		/// </summary>
		public bool PlayFile(string file)
		{
			_videoObj.FileId = file;
			return _videoObj.Preload();
		}

		/// <summary>
		/// Plays the clip over the whole page until it ends or Escape is pressed.
		/// </summary>
		public DialogReturn ShowDlg()
		{
			return ShowDialog(DefaultPopupOverlayColor, -1);
		}

		public ProductType AppliesToProductType
		{
			get { return ProductType.Atlas; }
		}
		#endregion

		#region _closePopupTimer_Tick
		/// <summary>
		/// Runs on the UI thread, so removing the child and closing happen there rather than on the
		/// thread that raised completion.
		/// </summary>
		private void _closePopupTimer_Tick(object sender, EventArgs e)
		{
			if(closePopup)
			{
				RemoveChild(_videoObj);
				_closePopupTimer.Stop();
				// The flag is cleared and the timer stopped first so the close runs only once.
				closePopup = false;
				Close(DialogReturn.Ok);
			}
		}
		#endregion

		#region _videoPopup_CloseRequested
		/// <summary>
		/// Runs asynchronously from BeginInvoke; it only stops playback and sets the flag, leaving
		/// UI work to the timer.
		/// </summary>
		private void _videoPopup_CloseRequested()
		{
			_videoObj.Stop();
			closePopup = true;
		}
		#endregion

		#region ShowDialog
		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="overlayColor">Color of the overlay.</param>
		/// <param name="margin">The margin.</param>
		/// <returns></returns>
		public new DialogReturn ShowDialog(Color overlayColor, int margin)
		{
			// Without a file there is nothing to show, so the dialog aborts without opening.
			if(String.IsNullOrEmpty(_videoObj.FileId))
			{
				return DialogReturn.Abort;
			}

			System.Drawing.Rectangle workingRect = _mainWindow.BoundingBox;

			Page curPage = _mainWindow.CurrentPage;
			if( curPage != null )
			{
				workingRect = curPage.ClientRect;
			}

			// A negative margin skips sizing and uses the whole page or window area as it is.
			if(margin >= 0)
			{
				if(_videoObj.Current == null)
				{
					// Native size is only known once the clip is loaded; a failed preload aborts
					// the dialog.
					if( !_videoObj.Preload() )
					{
						return DialogReturn.Abort;
					}
				}
				int width = 0;
				int height = 0;
				// These starting values are overwritten by the out call.
				int xScale = 4;
				int yScale = 3;
				_videoObj.GetNativeVideoSize(out width, out height, out xScale, out yScale);
				workingRect.Inflate(-margin, -margin);
				// The rect is shrunk by the margin on every side, then fitted to the clip's aspect
				// ratio.
				workingRect = PelteMex.Core.Common.AspectRect(width, height, workingRect);
			}

			BoundingBox = workingRect;

			return base.ShowDialog(overlayColor, workingRect.Location, HorizontalJust.Center, VerticalJust.Center);
		}

		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="overlayColor">Color of the overlay.</param>
		/// <param name="rect">The rect.</param>
		/// <returns></returns>
		public DialogReturn ShowDialog(Color overlayColor, Rectangle rect)
		{
			BoundingBox = rect;

			return base.ShowDialog(overlayColor, rect.Location, HorizontalJust.Center, VerticalJust.Center);
		}
		#endregion

		#region _videoObj_ItemCompleted
		/// <summary>
		/// Handles when an item has completed and closes the window.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="item"></param>
		private void _videoObj_ItemCompleted(MediaPlayer player, MediaPlayer.PlayListItem item)
		{
			// The player has completed the file, tell the popup it is time to go...
			_playerCloseRequestedEvent.BeginInvoke(null, null);
		}
		#endregion

		#region OnTransformChanged
		/// <summary>
		/// Called when the transform has changed, which includes when you have changed the boundingbox.
		/// </summary>
		/// <param name="type"></param>
		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);

			// The video always fills the popup, so it follows every bounding box change.
			_videoObj.BoundingBox = LocalRect;
		}
		#endregion

		#region OnActivate
		/// <summary>
		/// Called when this is shown or hid.
		/// </summary>
		/// <param name="bActivate"></param>
		public override void OnActivate(bool bActivate)
		{
			// Playback starts when shown; hiding does not stop it.
			if(bActivate)
			{
				_videoObj.Play();
			}
		}
		#endregion

		#region OnDraw
		/// <summary>
		/// Called when this object should draw itself.
		/// </summary>
		/// <param name="dc">The display context.</param>
		protected override void OnDraw(AtomDC dc)
		{
		}
		#endregion

		#region OnKeyDown
		public override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Escape closes at once with Ok, the same result as a clip that ends.
				Close(DialogReturn.Ok);
				e.Handled = true;
			}
			else
				base.OnKeyDown(e);
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The timer and handler are only set up alongside the video, so they are released
			// under the same check.
			if(_videoObj != null)
			{
				_closePopupTimer.Stop();
				_closePopupTimer.Dispose();
				_videoObj.ItemCompleted -= new MediaPlayerEventHandler(_videoObj_ItemCompleted);
				_videoObj.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}
