/*
 * Renders one Activity as a dashboard tile: a sync-state caption, a thumbnail panel with a hover
 * overlay of action buttons, and a black strip with name, date and a cloud icon. AddControls
 * builds every child from the current ActivityState. While uploading or downloading, it subscribes
 * to the matching manager from FileSyncCoordinator, whose callbacks update the progress labels; on
 * completion they change the state and rebuild the tile with AddControls(true). Handlers are
 * detached before each rebuild and on disposal. For online activities the thumbnail is fetched
 * over HTTP with a seven-day cache policy, and a cached hit schedules a second fetch ten seconds
 * later.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelteMex.Services;
using PelteMex.DesignerCore.Dashboard;
using System.IO;
using static PelteMex.DesignerCore.Dashboard.DashboardHelper;
using System.Net;
using System.Net.Cache;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;

namespace PelteMex.Atlas
{
    /// <summary>
    /// One tile per activity; it is a single-column table whose children are recreated wholesale
    /// whenever the state changes, so any field below can point at a control from the latest build
    /// only.
    /// </summary>
    public class ActivityControl : TableLayoutPanel
    {
        #region UI Elements

        private Panel imagePanel;
        private PictureBox activityImage;
        private TableLayoutPanel info;

        private TableLayoutPanel activityInfo;
        private Label activityState;
        private Label activityName;
        private Label activityDate;

        private Button downloadBtn;
        private Button editBtn;
        private Button playBtn;
        private Button moveBtn;

        private PictureBox uploadSpinner;
        private Label uploadState;
        private Label uploadPercent;

        #endregion UI Elements

        #region Fields

        /// <summary>
        /// Set on the first MouseEnter and cleared only when the cursor leaves the tile's client
        /// area, so moving between child controls does not re-run ShowOverlay.
        /// </summary>
        public bool overlayVisible;
        /// <summary>
        /// Assigned on every AddControls call, possibly to null; it is kept after unsubscribing so
        /// a second UnassignSyncEvents call is harmless.
        /// </summary>
        public UploadManager uploadManager;
        /// <summary>
        /// Only assigned in the Downloading branch of AddControls, so it keeps its previous value
        /// across rebuilds in other states.
        /// </summary>
        public DownloadManager downloadManager;

        /// <summary>
        /// Scaled once per type and shared by every tile; buttons reference these bitmaps rather
        /// than copies, so they must not be disposed per tile.
        /// </summary>
        private static readonly Image editImage = new Bitmap(Resources.edit_white, new Size(29, 29));
        private static Image downloadImage = new Bitmap(Resources.download_white, new Size(27, 29));
        private static Image playImage = new Bitmap(Resources.play_white, new Size(27, 29));
        private static Image moveImage = new Bitmap(Resources.move_white, new Size(27, 29));

        /// <summary>
        /// Overwritten by every LoadImage call, so Dispose can abort only the most recent request.
        /// </summary>
        private HttpWebRequest thumbnailWebRequest;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// The activity object is shared with callers; state, ID and FullName changes made here are
        /// written onto it directly.
        /// </summary>
        public Activity Activity { get; private set; }
        public long ActivityID { get => Activity.ID; }
        /// <summary>
        /// Writes straight through to Activity, so a change is visible to anyone else holding the
        /// same activity, but the tile's children only reflect it after AddControls runs again.
        /// </summary>
        public ActivityState State
        {
            get => Activity.State;
            set => Activity.State = value;
        }
        public String ThumbnailUrl { get => Activity.ThumbnailUrl; }
        public Image Thumbnail { get => Activity.Thumbnail; }
        public String FullName { get => Activity.FullName; }
        public String ActivityName { get => Activity.Name; }
        public DateTime LastModifiedDate { get => Activity.LastModifiedDate; }

        #endregion Public Properties

        #region Events

        /// <summary>
        /// Raised with the possibly updated Activity.ID after a failed conversion has been resynced
        /// and the tile rebuilt.
        /// </summary>
        public event ResyncCheckEvent resyncCheckEvent;

        /// <summary>
        /// Download and move pass only ActivityID; edit and play pass the whole Activity.
        /// </summary>
        public event DownloadClickEvent downloadClicked;
        public event EditClickEvent editClicked;
        public event PlayClickEvent playClicked;
        public event MoveClickEvent moveClicked;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Only stores the activity and sets the outer table layout; no children exist until
        /// InitControls or AddControls is called.
        /// </summary>
        public ActivityControl(Activity activity)
        {
            Activity = activity;
            this.overlayVisible = false;
            
            //set tablelayoutpanel properties
            this.Width = 210;
            this.Height = 215;
            this.ColumnCount = 1;
            this.RowCount = 2;
            this.Margin = new Padding(30, 0, 30, 60);
            this.Padding = new Padding(5);
        }

        #endregion Constructor

        #region OnLoad

        /// <summary>
        /// activityImage is null only before the first build, so this builds the tile at most once;
        /// later rebuilds must go through AddControls(true).
        /// </summary>
        public void InitControls()
        {
            if (activityImage == null)
            {
                AddControls();
            }
        }

        /// <summary>
        /// Callers other than the initial build pass true; calling with false on a built tile would
        /// append a second set of children beside the first.
        /// </summary>
        public void AddControls(Boolean doRefresh = false) //doRefresh occurs on ResyncOnConversionFailedEvent
        {
            //update from our current states
            if (doRefresh)
            {
                // Clear removes the children from the tile but does not dispose them.
                Controls.Clear();
            }

            // Must run before uploadManager and downloadManager are reassigned below, because it
            // unsubscribes from whatever managers the previous build used; otherwise a rebuild
            // would leave the old handlers attached and receive callbacks twice.
            UnassignEventHandlers();

            //create picture box for the activity image
            activityImage = new PictureBox();
            activityImage.BackgroundImageLayout = ImageLayout.None;
            activityImage.Width = 200;
            activityImage.Height = 150;
            activityImage.BorderStyle = BorderStyle.FixedSingle;
            // This later layout setting replaces the None set above, so the thumbnail is stretched
            // to 200×150.
            activityImage.BackgroundImageLayout = ImageLayout.Stretch;
            activityImage.Margin = new Padding(0);

            // SetImage is async void and returns immediately, so the thumbnail appears later; for
            // a URL of u the request is "u?w=200&h=150".
            if (State == ActivityState.Online && ThumbnailUrl != null)
            {
                SetImage($"{ThumbnailUrl}?w={activityImage.Width}&h={activityImage.Height}");
            }
            else
            {
                //don't fetch thumbnail from server
                //we have a thumbnail from local cache, so use that
                activityImage.BackgroundImage = Thumbnail;
            }

            //setup syncing status label
            activityState = new Label();
            // Starts empty; the state branches below fill it, and Offline tiles keep it empty.
            activityState.Text = "";
            activityState.TextAlign = ContentAlignment.MiddleRight;
            activityState.ForeColor = ColorTranslator.FromHtml("#00AF66");
            activityState.Size = new Size(200, 15);
            activityState.Location = new Point(0, 0);
            Controls.Add(activityState);

            // Placed under the 15-pixel caption; activityImage fills it completely.
            imagePanel = new Panel();
            imagePanel.Width = 200;
            imagePanel.Height = 150;
            imagePanel.Location = new Point(0, 15);
            imagePanel.Controls.Add(activityImage);
            imagePanel.Margin = new Padding(0);

            // The upload manager is matched by the activity's full path, so FullName must be
            // current for an in-progress upload to be found.
            uploadManager = FileSyncCoordinator.UploadManagers.FirstOrDefault(u => u.FullName == FullName);
            // An Uploading activity with no matching manager is treated as Downloaded, which also
            // guarantees the upload branch below never dereferences a null manager.
            if (State == ActivityState.Uploading && uploadManager == null)
            {
                State = ActivityState.Downloaded;
            }

            //uploading activity to cloud storage
            if (State == ActivityState.Uploading)
            {
                // The overlay is drawn as Image over the BackgroundImage thumbnail, and stays for
                // the whole transfer because ShowOverlay and HideOverlay skip these states.
                activityImage.Image = Resources.overlay;
                activityImage.SendToBack();

                //create spinner    
                uploadSpinner = new PictureBox();
                uploadSpinner.Width = 30;
                uploadSpinner.Height = 30;
                uploadSpinner.Image = Resources.spinner_white;
                uploadSpinner.SizeMode = PictureBoxSizeMode.StretchImage;
                uploadSpinner.BackColor = Color.Transparent;
                uploadSpinner.Location = new Point(85, 45);
                // Adding to the panel and then reparenting to activityImage makes the transparent
                // background show the picture box beneath it rather than the panel.
                this.imagePanel.Controls.Add(uploadSpinner);
                uploadSpinner.Parent = activityImage;
                uploadSpinner.BringToFront();


                //create upload state
                uploadState = new Label();
                uploadState.Text = null;
                uploadState.TextAlign = ContentAlignment.MiddleCenter;
                uploadState.Font = new Font("", 9);
                uploadState.BackColor = Color.Transparent;
                uploadState.ForeColor = Color.White;
                uploadState.Location = new Point(50, 80);
                this.imagePanel.Controls.Add(uploadState);
                uploadState.Parent = activityImage;
                uploadState.BringToFront();

                //create upload percent
                uploadPercent = new Label();
                uploadPercent.Text = null;
                uploadPercent.TextAlign = ContentAlignment.MiddleCenter;
                uploadPercent.Font = new Font("", 9);
                uploadPercent.BackColor = Color.Transparent;
                uploadPercent.ForeColor = Color.White;
                uploadPercent.Location = new Point(50,110);
                this.imagePanel.Controls.Add(uploadPercent);
                uploadPercent.Parent = activityImage;
                uploadPercent.BringToFront();


                // These handlers are removed again by UnassignSyncEvents, which runs at the start
                // of the next AddControls call and on disposal.
                uploadManager.TransferCompleted += Transfer_TransferCompleted;
                uploadManager.ConversionCompleted += Conversion_ConversionProcessCompleted;
                uploadManager.ResyncOnConversionFailedEvent += Conversion_ResyncOnFailure;
                uploadManager.ConversionStatusChecked += Conversion_ConversionStatusChecked;
                uploadManager.TransferProgressChanged += Transfer_TransferProgressChanged;

                activityState.Text = "Syncing";
                // Any other upload status leaves the label empty until the next manager callback
                // sets it.
                if (uploadManager.Status == UploadFileProcessStatus.Transferring)
                    uploadState.Text = "Uploading";
                else if (uploadManager.Status == UploadFileProcessStatus.Converting)
                    uploadState.Text = "Converting";

                
            }

            //downloading file from cloud storage
            else if (State == ActivityState.Downloading)
            {
                // Same spinner and two labels as the upload branch, but fed by the download
                // manager's callbacks.
                activityImage.Image = Resources.overlay;
                activityImage.SendToBack();
                
                uploadSpinner = new PictureBox();
                uploadSpinner.Width = 30;
                uploadSpinner.Height = 30;
                uploadSpinner.Image = Resources.spinner_white;
                uploadSpinner.SizeMode = PictureBoxSizeMode.StretchImage;
                uploadSpinner.BackColor = Color.Transparent;
                uploadSpinner.Location = new Point(85, 45);
                this.imagePanel.Controls.Add(uploadSpinner);
                uploadSpinner.Parent = activityImage;
                uploadSpinner.BringToFront();


                //create upload state
                uploadState = new Label();
                uploadState.Text = null;
                uploadState.TextAlign = ContentAlignment.MiddleCenter;
                uploadState.Font = new Font("", 9);
                uploadState.BackColor = Color.Transparent;
                uploadState.ForeColor = Color.White;
                uploadState.Location = new Point(50, 80);
                this.imagePanel.Controls.Add(uploadState);
                uploadState.Parent = activityImage;
                uploadState.BringToFront();

                //create upload percent
                uploadPercent = new Label();
                uploadPercent.Text = null;
                uploadPercent.TextAlign = ContentAlignment.MiddleCenter;
                uploadPercent.Font = new Font("", 9);
                uploadPercent.BackColor = Color.Transparent;
                uploadPercent.ForeColor = Color.White;
                uploadPercent.Location = new Point(50, 110);
                this.imagePanel.Controls.Add(uploadPercent);
                uploadPercent.Parent = activityImage;
                uploadPercent.BringToFront();

                //assign events to download manager
                downloadManager = FileSyncCoordinator.GetDownloadManagerForActivity(Activity.ID);
                // With no download manager there are no callbacks, so the tile stays at "Syncing"
                // with empty labels until it is rebuilt.
                if (downloadManager != null)
                {
                    downloadManager.ConversionCompleted += Manager_ConversionCompleted;
                    downloadManager.ConversionStatusChecked += Manager_ConversionStatusChecked;
                    downloadManager.TransferCompleted += Manager_TransferCompleted;
                    downloadManager.TransferProgressChanged += Manager_TransferProgressChanged;
                }
                
                activityState.Text = "Syncing";
                
            }

            //online only
            else if (State == ActivityState.Online)
            {
                //create download button
                downloadBtn = CreateOverlayButton(80, 60, "DOWNLOAD", downloadImage);
                downloadBtn.Click += OnDownloadClick;
                downloadBtn.Location = new Point(60, 45);
                imagePanel.Controls.Add(downloadBtn);
                downloadBtn.Parent = activityImage;
            }

            else
            {
                //create edit button
                editBtn = CreateOverlayButton(55, 55, "EDIT", editImage);
                editBtn.Click += OnEditClick;
                editBtn.Location = new Point(35, 50);
                imagePanel.Controls.Add(editBtn);
                editBtn.Parent = activityImage;

                //create play button
                playBtn = CreateOverlayButton(55, 55, "PLAY", playImage);
                playBtn.Click += OnPlayClick;
                playBtn.Location = new Point(110, 50);
                imagePanel.Controls.Add(playBtn);
                playBtn.Parent = activityImage;

                // Offline adds move at y=80 and lifts edit and play from y=50 to y=15 to make
                // room; ShowOverlay repeats the same positions.
                if (State == ActivityState.Offline)
                {
                    //create move button
                    moveBtn = CreateOverlayButton(55, 55, "MOVE", moveImage);
                    moveBtn.Click += OnMoveClick;
                    moveBtn.Location = new Point(73, 80);

                    editBtn.Location = new Point(35, 15);
                    playBtn.Location = new Point(110, 15);

                    imagePanel.Controls.Add(moveBtn);
                    moveBtn.Parent = activityImage;
                }
            }

            imagePanel.Margin = new Padding(0);
            Controls.Add(imagePanel);

            //create info panel
            info = new TableLayoutPanel();
            info.Width = 200;
            info.Height = 50;
            info.ColumnCount = 2;
            info.RowCount = 1;
            info.BackColor = Color.Black;
            info.Margin = new Padding(0);

            //add activity info 
            activityInfo = new TableLayoutPanel();
            activityInfo.Width = 150;
            activityInfo.Height = 50;
            activityInfo.ColumnCount = 1;
            activityInfo.RowCount = 2;
            activityInfo.BackColor = Color.Black;

            activityName = new Label();
            activityName.Text = AdjustLongText(ActivityName, 18);
            activityName.Font = new Font("", 11);
            activityName.Width = 150;
            activityName.BackColor = Color.Black;
            activityName.ForeColor = Color.White;
            activityName.BorderStyle = BorderStyle.None;
            activityInfo.Controls.Add(activityName);

            activityDate = new Label();
            // Joined from the short date and short time of the current culture, with ", " between.
            activityDate.Text = LastModifiedDate.ToShortDateString() + ", " + LastModifiedDate.ToShortTimeString();
            activityDate.Font = new Font("", 8);
            activityDate.Width = 150;
            activityDate.BackColor = Color.Black;
            activityDate.ForeColor = Color.White;
            activityDate.BorderStyle = BorderStyle.None;
            activityInfo.Controls.Add(activityDate);

            info.Controls.Add(activityInfo);

            //checkmark on right bottom
            if (State == ActivityState.Online || State == ActivityState.Downloaded || State == ActivityState.UploadPending || State == ActivityState.Changed)
            {
                PictureBox cloudPicture = new PictureBox();
                Bitmap cloudImage;

                // Downloaded, Changed and UploadPending all use the sync icon with their own
                // caption; only Online uses the plain cloud.
                if (State == ActivityState.Downloaded)
                {
                    activityState.Text = "Synced";
                    cloudImage = Resources.BMO_Sync;
                }
                else if (State == ActivityState.Changed)
                {
                    activityState.Text = "Changes Online";
                    cloudImage = Resources.BMO_Sync;
                }
                else if (State == ActivityState.UploadPending)
                {
                    activityState.Text = "Pending Upload";
                    cloudImage = Resources.BMO_Sync;
                }
                else
                {
                    activityState.Text = "Online";
                    cloudImage = Resources.BMO;
                }
                    
                cloudPicture.Width = 32;
                cloudPicture.Height = 27;

                cloudImage.MakeTransparent();
                cloudPicture.BackgroundImage = cloudImage;
                cloudPicture.BackgroundImageLayout = ImageLayout.None;

                cloudPicture.Padding = new Padding(10);
                // Replaces the None layout set above, so the icon stretches to 32×27.
                cloudPicture.BackgroundImageLayout = ImageLayout.Stretch;

                info.Controls.Add(cloudPicture);
            }

            // Children are added in order caption, image panel, info strip, which is the
            // top-to-bottom order of the single-column table.
            Controls.Add(info);

            //this makes sure controls added dynamically through FileSyncCoordinator callback events get scaled
            SetAllControlsFont(this.Controls);

            //Mouse events have to be assigned after all controls are added
            AssignMouseEventsToChildren(this);
        }

        /// <summary>
        /// This function recursively assigns all event handlers for all controls within the Activity Control.
        /// </summary>
        /// <param name="control"></param>
        private void AssignMouseEventsToChildren(Control control)
        {
            // Only descendants are hooked, not the tile itself; buttons receive these handlers in
            // addition to their black hover handlers from CreateOverlayButton.
            foreach (Control child in control.Controls)
            {
                child.MouseEnter += OnMouseEnter;
                child.MouseLeave += OnMouseLeave;

                AssignMouseEventsToChildren(child);
            }
        }

        /// <summary>
        /// Safe to call repeatedly: removing a delegate that is not attached is a no-op, and
        /// Dispose calls this both directly and through UnassignEventHandlers.
        /// </summary>
        private void UnassignSyncEvents()
        {
            if (uploadManager != null)
            {
                uploadManager.TransferCompleted -= Transfer_TransferCompleted;
                uploadManager.ConversionCompleted -= Conversion_ConversionProcessCompleted;
                uploadManager.ConversionStatusChecked -= Conversion_ConversionStatusChecked;
                uploadManager.ResyncOnConversionFailedEvent -= Conversion_ResyncOnFailure;
                uploadManager.TransferProgressChanged -= Transfer_TransferProgressChanged;
            }
            if (downloadManager != null)
            {
                downloadManager.ConversionCompleted -= Manager_ConversionCompleted;
                downloadManager.ConversionStatusChecked -= Manager_ConversionStatusChecked;
                downloadManager.TransferCompleted -= Manager_TransferCompleted;
                downloadManager.TransferProgressChanged -= Manager_TransferProgressChanged;
            }
        }

        /// <summary>
        /// This function removes all delegates to events registered in this control
        /// </summary>
        public void UnassignEventHandlers()
        {
            if(downloadBtn != null) //this is null is we are rebuilding controls i.e. state, no sense in unassigning, and will cause crash.
                downloadBtn.Click -= OnDownloadClick;
            if(editBtn != null)
                editBtn.Click -= OnEditClick;
            if(playBtn != null)
                playBtn.Click -= OnPlayClick;
            if(moveBtn != null)
                moveBtn.Click -= OnMoveClick;

            // Walks the current child tree; it removes both the tile's enter/leave handlers and
            // the buttons' hover handlers.
            UnassignMouseEventHandlers(this);

            UnassignSyncEvents();
        }

        /// <summary>
        /// Walk all child controls recursively and remove the mouse event handlers assigned to them
        /// </summary>
        public void UnassignMouseEventHandlers(Control control)
        {
            // Removing handlers that were never added does nothing, so this can be run on any
            // subtree.
            foreach (Control child in control.Controls)
            {
                child.MouseEnter -= OnMouseEnter;
                child.MouseLeave -= OnMouseLeave;
     
                child.MouseEnter -= OnMouseEnter_Black;
                child.MouseLeave -= OnMouseLeave_Transparent;

                UnassignMouseEventHandlers(child);
            }
        }

        /// <summary>
        /// Create our instance of an overlay button, with all child controls.
        /// </summary>
        private Button CreateOverlayButton(int width, int height, string text, Image image)
        {
            // Flat, borderless and transparent, with the icon above the caption, so only the image
            // and text show over the thumbnail.
            Button button = new Button
            {
                Width = width,
                Height = height,
                BackColor = Color.Transparent,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0 },
                Text = text,
                Image = image,
                ImageAlign = ContentAlignment.TopCenter,
                TextAlign = ContentAlignment.BottomCenter
            };

            // Hidden until ShowOverlay, so a freshly built tile shows only the thumbnail.
            button.Hide();

            // Gives the hovered button a black background and restores transparency on leave;
            // these casts assume the sender is a Button.
            button.MouseEnter += OnMouseEnter_Black;
            button.MouseLeave += OnMouseLeave_Transparent;

            return button;
        }

        #endregion OnLoad

        #region Functions

        /// <summary>
        /// Set Image from URL - Uses the web cache, and fetches fresh image after a period of time
        /// </summary>
        /// <param name="url">URL of our ActivityThumbnail.png</param>
        /// <param name="fromCache">Should we pull this from the LocalCache?</param>
        private async void SetImage(string url, bool fromCache = true)
        {
            try
            {
                // The refresh pass scheduled by LoadImage waits ten seconds, then abandons the
                // work if the tile was disposed in the meantime.
                if(!fromCache)
                {
                    await Task.Delay(10_000);
                    if (this.IsDisposed)
                        return;
                }

                // LoadImage never throws; on failure it returns the overlay resource, which is
                // then shown as the thumbnail.
                Image thumbnail = await LoadImage(url, fromCache);

                // A disposed tile has no picture box to show the result, so the fetched image is
                // disposed here instead.
                if (this.IsDisposed)
                {
                    thumbnail.Dispose();
                    return;
                }

                // The old background is disposed before replacement; the new image is also stored
                // on Activity.Thumbnail, which non-online builds display from.
                activityImage.BackgroundImage?.Dispose();
                Activity.Thumbnail = thumbnail;
                activityImage.BackgroundImage = thumbnail;
            }
            catch
            {
                //Suppress exceptions - we catch a TaskCanceled when user exits before image has fetched, 
                //Or we update thumbnail with the server version, 
                //but change our mind about using it and let it die
            }
        }

        /// <summary>
        /// Cached image load
        /// </summary>
        /// <param name="url">URL of image we wish to fetch</param>
        /// <param name="useCache">Apply Cache to this request</param>
        /// <returns>Image</returns>
        private async Task<Image> LoadImage(string url, bool useCache)
        {
            // Any exception, including the TaskCanceledException thrown below after disposal or an
            // aborted request, ends in the catch and yields the overlay image.
            try
            {
                // Stored in the field so Dispose can abort it while GetResponseAsync is still
                // pending.
                thumbnailWebRequest = (HttpWebRequest)WebRequest.Create(url);

                // With the policy, a cached copy up to seven days old may be returned; the refresh
                // pass passes false and sends the request with no policy set here.
                if (useCache) //if we can use the cache
                { 
                   //give this image a lifetime of 7 days
                   HttpRequestCachePolicy cachePolicy = new HttpRequestCachePolicy(HttpCacheAgeControl.MaxAge, TimeSpan.FromDays(7));
                   thumbnailWebRequest.CachePolicy = cachePolicy;
                }

                WebResponse response = await thumbnailWebRequest.GetResponseAsync();

                using (HttpWebResponse httpWebReponse = (HttpWebResponse)response)
                using (Stream stream = httpWebReponse.GetResponseStream())
                {
                    // The tile may be disposed while the response was awaited; throwing here
                    // discards the response via the catch.
                    if (this.IsDisposed)
                        throw new TaskCanceledException();

                    // Image.FromStream needs its stream to stay open for the image's lifetime, and
                    // the response stream is closed by the using blocks, so the body is copied
                    // into a memory stream that is left open.
                    MemoryStream ms = new MemoryStream();
                    await stream.CopyToAsync(ms);
                    // CopyToAsync leaves the position at the end; it must be rewound before
                    // decoding.
                    ms.Position = 0;

                    if (this.IsDisposed)
                        throw new TaskCanceledException();

                    //if we are showing the image we will now show the cached version of the
                    //image we just fetched so that it streamlines across all tasks.
                    if (httpWebReponse.IsFromCache)
                        SetImage(url, false); //update the image with a fresh version of the image after a waiting period

                    // When the response came from the cache, the refresh scheduled just above runs
                    // in the background while this cached image is shown first.
                    return Image.FromStream(ms);
                }
            }
            catch
            {
                return Resources.overlay;
            }
        }

        /// <summary>
        /// Display overlay
        /// </summary>
        private void ShowOverlay()
        {
            // Transfer tiles keep their progress overlay and have no action buttons, so hovering
            // does nothing for them.
            if(State != ActivityState.Uploading && State != ActivityState.Downloading)
            { 
                activityImage.Image = Resources.overlay;
                activityImage.SendToBack();

                // Relies on State matching the build that created the buttons; Online built only
                // downloadBtn, other states built edit and play, and only Offline built moveBtn.
                if (State == ActivityState.Online)
                {
                    downloadBtn.Location = new Point(60, 45);
                    downloadBtn.Show();
                    downloadBtn.BringToFront();
                }
                else
                {
                    if (State == ActivityState.Offline)
                    {
                        editBtn.Location = new Point(35, 15);
                        playBtn.Location = new Point(110, 15);
                        moveBtn.Location = new Point(73, 80);
                        moveBtn.Show();
                        moveBtn.BringToFront();
                    }
                    else
                    {
                        editBtn.Location = new Point(35, 50);
                        playBtn.Location = new Point(110, 50);
                    }

                    editBtn.Show();
                    editBtn.BringToFront();
                    playBtn.Show();
                    playBtn.BringToFront();
                }
            }
        }

        /// <summary>
        /// Hide overlay
        /// </summary>
        public void HideOverlay()
        {
            if (State != ActivityState.Uploading && State != ActivityState.Downloading)
            {
                // Removes only the overlay layer; the thumbnail in BackgroundImage stays.
                activityImage.Image = null;

                if (State == ActivityState.Online)
                {
                    downloadBtn.Hide();
                }
                else
                {
                    editBtn.Hide();
                    playBtn.Hide();

                    if (State == ActivityState.Offline)
                        moveBtn.Hide();
                }
            }
        }

        #endregion Functions

        #region Mouse Events


        protected virtual void OnMouseEnter_Black(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = Color.Black;
        }

        protected virtual void OnMouseLeave_Transparent(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = Color.Transparent;
        }

        protected virtual void OnMouseEnter(object sender, EventArgs e)
        {
            // Entering another child control fires MouseEnter again; the flag keeps the overlay
            // from being re-shown each time.
            if (!overlayVisible)
            {
                overlayVisible = true;
                ShowOverlay();
            }
        }

        protected virtual void OnMouseLeave(object sender, EventArgs e)
        {
            // While uploading, leaving never hides anything; Downloading reaches HideOverlay,
            // which itself skips that state.
            if (State != ActivityState.Uploading)
            {
                // MouseLeave also fires when moving from one child to another; for example, going
                // from activityImage onto downloadBtn keeps the cursor inside, so the overlay
                // stays until the cursor leaves the tile.
                if (!(this.ClientRectangle.Contains(this.PointToClient(Cursor.Position))))
                {
                    overlayVisible = false;
                    HideOverlay();
                }
            }
        }

        #endregion Mouse Events

        #region Button Events

        protected virtual void OnDownloadClick(object sender, EventArgs e)
        {
            // With no subscriber, the click does nothing and the overlay stays visible.
            if (downloadClicked != null)
            {
                downloadClicked(ActivityID);
                HideOverlay();
            }
        }

        protected virtual void OnEditClick(object sender, EventArgs e)
        {
            if (editClicked != null)
            {
                editClicked(Activity);
                HideOverlay();
            }
        }

        protected virtual void OnPlayClick(object sender, EventArgs e)
        {
            if (playClicked != null)
            {
                playClicked(Activity);
                HideOverlay();
            }
        }

        protected virtual void OnMoveClick(object sender, EventArgs e)
        {
            if (moveClicked != null)
            {
                moveClicked(ActivityID);
                HideOverlay();
            }
        }

        #endregion Button Events

        #region Sync/Download Events

        /// <summary>
        /// Occurs on Download Callback from Manager, the manager has status, and percentage, so lets update our
        /// minimal UI percentage and status
        /// </summary>
        private void Manager_ConversionStatusChecked(object sender, ConversionProcessStatusCheckedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // Readings of 99.99 or more leave the previous text; Convert.ToInt16 rounds, so
                // 42.6 shows "43%" and 99.5 shows "100%".
                if (e.Percent < 99.99M)
                {
                    uploadState.Text = "Converting";
                    uploadPercent.Text = $"{Convert.ToInt16(e.Percent)}%";
                }
            });
        }

        /// <summary>
        /// Occurs once the activity has passed validation - or failed - for our purposes since this is a download
        /// we can just continue on our merry way.
        /// </summary>
        private void Manager_ConversionCompleted(object sender, ConversionProcessCompletedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // A conversion error is shown as "Conversion" / "Error"; otherwise the labels
                // reset for the transfer that follows, showing "Downloading" and "0%".
                if (e.Error)
                {
                    uploadState.Text = "Conversion";
                    uploadPercent.Text = "Error";
                }
                else
                {
                    uploadState.Text = "Downloading";
                    uploadPercent.Text = $"{(Int16)0}%";
                }
            });
        }

        /// <summary>
        /// Occurs while the activity downloads - show the current download percentage.
        /// </summary>
        private void Manager_TransferProgressChanged(object sender, BlobTransferProgressChangedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // The state label is rewritten on every tick, so it also replaces any earlier
                // "Converting" text.
                uploadState.Text = "Downloading";
                uploadPercent.Text = $"{(Int16)e.ProgressPercentage}%";
            });
        }
        private void Manager_TransferCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // On error the tile stays in Downloading with the error text and keeps its
                // subscriptions.
                if (e.Error != null)
                {
                    uploadState.Text = "Download";
                    uploadPercent.Text = "Error";
                }
                else
                {
                    //Activity is Complete - we are getting downloaded activities passed back to us, so update our state and call add controls to 
                    //refresh to downloaded state.
                    Activity.State = ActivityState.Downloaded;
                    // The rebuild unsubscribes from downloadManager first and, because the state
                    // is no longer Downloading, does not subscribe again.
                    AddControls(true);
                }
            });
        }

        /// <summary>
        /// This event allows us to handle changes in state during upload process.
        /// </summary>
        private void Transfer_TransferCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // Cleared first so that a successful transfer shows only "Converting" while the
                // conversion begins; errors are reported before cancellation if both are set.
                uploadPercent.Text = null;
                if (e.Error != null)
                {
                    uploadState.Text = "Upload";
                    uploadPercent.Text = "Error";
                }
                else if (e.Cancelled)
                {
                    uploadState.Text = "Upload";
                    uploadPercent.Text = "Canceled";
                }
                else
                    uploadState.Text = "Converting";
                
            });
        }

        private void Transfer_TransferProgressChanged(object sender, ActivityUploadTransferProgressChangedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // From 99.99 upward the numeric percentage is replaced by the two-word "Completing
                // Upload" message.
                if (e.Progress < 99.99M)
                {
                    uploadPercent.Text = $"{Convert.ToInt16(e.Progress)}%";
                }
                else
                {
                    uploadState.Text = "Completing";
                    uploadPercent.Text = "Upload";
                }
            });
        }

        /// <summary>
        /// Occurs once the validate has failed - in this case for upload.  The manager allows us to re-synchronize
        /// the files that have been successfully uploaded so that we can then try the process again once the user
        /// has "Fixed" the validation issues via the Symbol Editor.  This function happens via an "event" chain
        /// setup in the FileSyncCoordinator class.  Basically its an event we pass along for this activity.
        /// </summary>
        private void Conversion_ResyncOnFailure(object sender, ConversionProcessCompletedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // Starts from Downloading and switches to Uploading only if the local file exists
                // at the possibly updated path.
                State = ActivityState.Downloading;

                if (e.UploadNewActivityID.HasValue)
                { 
                    // The server may assign a new ID and path; they are adopted before the file
                    // check and before the rebuild looks up managers by FullName and ID.
                    Activity.ID = e.UploadNewActivityID.Value;
                    Activity.FullName = Path.Combine(e.UploadFilePath, e.UploadFileName);
                }

                //if the remote files were successfully synced - lets get back to the uploading state.
                if (File.Exists(Activity.FullName))
                {
                    State = ActivityState.Uploading;
                }

                uploadState.Text = "Recovering";
                uploadPercent.Text = "Activity";

                // In the Uploading case the rebuild searches for an upload manager by the new
                // FullName and falls back to Downloaded if none is found; in the Downloading case
                // it looks up a download manager by the new ID.
                AddControls(true);

                // Raised after the rebuild, so a listener sees the final ID and state.
                resyncCheckEvent?.Invoke(Activity.ID);
            });
        }

        /// <summary>
        /// Once the uploaded activity has passed validation we switch to the synced state,
        /// otherwise we show the conversion error.
        /// </summary>
        private void Conversion_ConversionProcessCompleted(object sender, ConversionProcessCompletedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // Only success changes state; on error the tile stays Uploading with the error
                // text and remains subscribed to the upload manager.
                if (!e.Error)
                {
                    // The rebuild below detaches from the upload manager and, because the state is
                    // now Downloaded, shows edit and play with the sync icon.
                    State = ActivityState.Downloaded;

                    if (e.UploadNewActivityID.HasValue)
                    {
                        Activity.ID = e.UploadNewActivityID.Value;
                        Activity.FullName = Path.Combine(e.UploadFilePath, e.UploadFileName);
                    }

                    AddControls(true);
                }
                else
                {
                    uploadState.Text = "Conversion";
                    uploadPercent.Text = "Error";
                }

            });
        }

        /// <summary>
        /// Occurs on Upload Callback from Manager, the manager has status, and percentage, so lets update our
        /// minimal UI percentage and status
        /// </summary>
        private void Conversion_ConversionStatusChecked(object sender, ConversionProcessStatusCheckedEventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // ID and path can change mid-conversion; keeping FullName current matters because
                // AddControls finds the upload manager by FullName.
                if (e.UploadNewActivityID.HasValue)
                { 
                    Activity.ID = e.UploadNewActivityID.Value;
                    Activity.FullName = Path.Combine(e.UploadFilePath, e.UploadFileName);
                }

                // The manager's status text is shown as given, and the percentage is rounded by
                // Convert.ToInt16 as in the download handler.
                uploadState.Text = e.Status;
                uploadPercent.Text = $"{Convert.ToInt16(e.Percent)}%";
            });
        }
        #endregion



        protected override void Dispose(bool bDisposing)
        {
            // Managed cleanup only happens on an explicit dispose; afterwards the shared managers
            // hold no delegates pointing at this tile.
            if (bDisposing)
            {
                UnassignSyncEvents();
                UnassignEventHandlers();

                // Aborting makes a pending GetResponseAsync fail, which LoadImage turns into its
                // fallback image and SetImage then discards once the tile is disposed.
                if(thumbnailWebRequest != null)
                    thumbnailWebRequest.Abort();

                if(this.BackgroundImage != null)
                { 
                    activityImage.BackgroundImage.Dispose();
                    activityImage.BackgroundImage = null;
                }
            }

            // The base call disposes the child controls that are still in the tile.
            base.Dispose(bDisposing);
        }
    }
}
