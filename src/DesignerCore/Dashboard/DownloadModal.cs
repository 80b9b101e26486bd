/*
 * Shows a borderless modal that takes one online activity through server-side conversion and then
 * download to a local .bpf file. It works through a DownloadManager that FileSyncCoordinator
 * shares per activity. The form subscribes to the manager's conversion and transfer events, and
 * every handler passes its outcome to one of three Progress<T> reporters, so labels, buttons and
 * bars change only in the reporters' callbacks. StartProcess runs on load and on Try Again;
 * cancellation and errors both end in DeleteFile, and the opener reads ActivityDownloaded,
 * EditActivity and RefreshActivities once the form has closed. ModifyProgressBar sets bar values
 * and native bar states, and ModalTransparency dims an owner window while another dialog is shown
 * on top.
 */
using PelteMex.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelteMex.DesignerCore.Dashboard
{
    public class DownloadModal : ModalFormBase
    {
        /// <summary>
        /// Set once in the constructor and used by DeleteFile to find the local file of a cancelled
        /// or failed download.
        /// </summary>
        private string downloadFileName;
        private string downloadPath;

        /// <summary>
        /// Outcome flags for the opener to read after the dialog closes; the constructor sets all
        /// three to false.
        /// </summary>
        public bool ActivityDownloaded { get; private set; }
        public bool EditActivity { get; private set; }
        public bool RefreshActivities { get; private set; }

        /// <summary>
        /// Progress&lt;T&gt; posts each Report to the synchronization context captured when it is
        /// created. Because these are field initializers, building the form on the UI thread lets
        /// manager events raised on other threads reach the controls through these callbacks, which
        /// run later rather than inside Report.
        /// </summary>
        private readonly IProgress<DownloadModalProgress> progressReproter = new Progress<DownloadModalProgress>();
        private readonly IProgress<ErrorProgressArgs> errorProgress = new Progress<ErrorProgressArgs>();
        /// <summary>
        /// Payload for errorProgress; ErrorCode stays null for failures that carry no HTTP status,
        /// and DetermineErrorDialogMessage treats null as the timeout case.
        /// </summary>
        private class ErrorProgressArgs
        {
            public string ErrorMessage { get; set; }
            public System.Net.HttpStatusCode? ErrorCode { get; set; }
        }
        /// <summary>
        /// The reported string is ignored; the callback alone triggers cleanup and closing.
        /// </summary>
        private readonly IProgress<string> cancelProgress = new Progress<string>();

        private Activity CurrentActivity;

        /// <summary>
        /// The manager can already be running for this activity when the form opens, so the form
        /// only attaches to it.
        /// </summary>
        private DownloadManager downloadManager;
        /// <summary>
        /// Cancelled by the Cancel button or by an empty conversion status, and replaced on Try
        /// Again.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public DownloadModal(AppManager.AppMngr appMngr, Activity currentActivity, List<Folder> folders)
        {
            this.ActivityDownloaded = false;
            this.EditActivity = false;
            this.RefreshActivities = false;
            this.CurrentActivity = currentActivity;
            this.InitializeComponent();

            //Set the starting point and anchor this window is within the window of the parent which gives it the appearance of being a modal windows
            this.CenterToParent();
            this.FormBorderStyle = FormBorderStyle.None;

            // For example, an ID of 42 gives "42.bpf".
            this.downloadFileName = string.Format("{0}.{1}", this.CurrentActivity.ID.ToString(), "bpf");
            this.downloadPath = ServiceHelpers.GetOnlineActivityFullPath(currentActivity.ParentFolderID, folders);

            if (!Directory.Exists(this.downloadPath))
            {
                Directory.CreateDirectory(this.downloadPath);
            }

            this.conversionProgressBar.Enabled = true;
            this.downloadProgressBar.Enabled = false;

            this.cancellationTokenSource = new CancellationTokenSource();

            //Check to see if a download manager already exists for this activity and resume it if so
            this.downloadManager = FileSyncCoordinator.GetDownloadManagerForActivity(this.CurrentActivity.ID);

            //None currently exists for this activity so create a new one and start the process
            if (this.downloadManager == null)
            {
                // Registers the new manager under the activity ID, so a later modal for the same
                // activity finds it through GetDownloadManagerForActivity.
                this.downloadManager = FileSyncCoordinator.AddDownloadManager(this.CurrentActivity.ID, this.CurrentActivity.Name, currentActivity.FullName, currentActivity.LastModifiedDate);
            }

            //Hook up to the download manager events
            this.downloadManager.ConversionStatusChecked += Conversion_ConversionStatusChecked;
            this.downloadManager.ConversionCompleted += Conversion_ConversionProcessCompleted;
            this.downloadManager.TransferProgressChanged += Transfer_TransferProgressChanged;
            this.downloadManager.TransferCompleted += Transfer_TransferCompleted;
            // Every subscription above is removed again in DownloadModal_FormClosed.
            this.FormClosed += DownloadModal_FormClosed;

            ((Progress<DownloadModalProgress>)this.progressReproter).ProgressChanged += this.ProgressReproter_ProgressChanged;
            ((Progress<ErrorProgressArgs>)this.errorProgress).ProgressChanged += ErrorProgressReproter_ProgressChanged;
            ((Progress<string>)this.cancelProgress).ProgressChanged += CancelProgressReproter_ProgressChanged;

            this.SetAllContolsFont();
        }

        /// <summary>
        /// Each status poll moves the conversion bar to the reported percent, truncated by the int
        /// cast, so 57.9 shows 57. An empty status on an incomplete conversion counts as a failure:
        /// the shared token is cancelled first, then the error view is shown with the generic
        /// message.
        /// </summary>
        private void Conversion_ConversionStatusChecked(object sender, ConversionProcessStatusCheckedEventArgs e)
        {
            string status = e.Status;
            bool complete = e.Complete;

            this.UpdateProgress(this.conversionProgressBar, this.conversionInfoLabel, (int)e.Percent, this.conversionProgressBar.Maximum, ModifyProgressBar.PBS_NORMAL);

            if (status == string.Empty && complete == false)
            {
                //Stop the process log the error
                this.cancellationTokenSource.Cancel();
                this.ProcessError(string.Empty);
            }
        }

        /// <summary>
        /// Error is checked before Cancelled, so an event with both set shows the error view.
        /// Success only fills the conversion bar; the finished view waits for the transfer.
        /// </summary>
        private void Conversion_ConversionProcessCompleted(object sender, ConversionProcessCompletedEventArgs e)
        {
            //Error
            if (e.Error)
            {
                this.ProcessError(e.ErrorMessage, e.ErrorCode);
            }
            //Cancel
            else if (e.Cancelled)
            {
                this.ProcessCancelled();
            }
            else
            {
                this.UpdateProgress(this.conversionProgressBar, this.conversionInfoLabel, 100, 100, ModifyProgressBar.PBS_NORMAL);
            }
        }

        /// <summary>
        /// ProgressPercentage must stay within the bar's range, because SetProgressNoAnimation
        /// assigns it to ProgressBar.Value.
        /// </summary>
        private void Transfer_TransferProgressChanged(object sender, BlobTransferProgressChangedEventArgs e)
        {
            this.UpdateProgress(this.downloadProgressBar, this.downloadInfoLabel, e.ProgressPercentage, this.downloadProgressBar.Maximum, ModifyProgressBar.PBS_NORMAL);
        }

        /// <summary>
        /// The exception's details are dropped and the generic timeout text is shown; only a clean
        /// finish passes completed as true.
        /// </summary>
        private void Transfer_TransferCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.ProcessError(string.Empty);
            }
            else if (e.Cancelled)
            {
                this.ProcessCancelled();
            }
            else
            {
                this.UpdateProgress(this.downloadProgressBar, this.downloadInfoLabel, 100, 100, ModifyProgressBar.PBS_NORMAL, true);
            }
        }

        /// <summary>
        /// Resets the buttons to the in-progress layout, then either attaches to work the manager
        /// is already doing or starts a fresh request. A fresh request either returns a ready SAS
        /// URI, which is downloaded at once, or leaves a conversion whose progress arrives through
        /// ConversionStatusChecked and ConversionCompleted.
        /// </summary>
        private async Task StartProcess()
        {
            this.cancelButton.Visible = true;
            this.editButton.Visible = false;
            this.tryAgainButton.Visible = false;
            this.closeButton.Visible = false;

            this.titleLabel.Text = "Conversion and download in progress";
            this.messageLabel.Text = "Your activity is being converted and downloaded to your computer. Once it is downloaded you will be able to access your activity from the Evnelia Online folder on your computer.";

            //Check if this activity is currently being downloaded or if the conversion process for this activity is currently in process
            if (this.downloadManager.DownloadingFile || this.downloadManager.InProcess)
            {
                // While a file is downloading, conversion must already be done, so the conversion
                // bar is filled. The finished state follows from the transfer completion event.
                if (this.downloadManager.DownloadingFile)
                {
                    this.UpdateProgress(this.conversionProgressBar, this.conversionInfoLabel, 100, 100, ModifyProgressBar.PBS_NORMAL);
                }

                // Nothing more is started here; the running work reports through the subscribed
                // events.
                return;
            }
            
            // Both bars go back to 0 so a retry does not keep the previous attempt's values or
            // error state.
            this.UpdateProgress(this.conversionProgressBar, this.conversionInfoLabel, 0, 100, ModifyProgressBar.PBS_NORMAL);
            this.UpdateProgress(this.downloadProgressBar, this.downloadInfoLabel, 0, 100, ModifyProgressBar.PBS_NORMAL);

            //Request check for a SAS URI to download or create a process to convert and get a SAS URI for download later
            ActivityDownloadResponse activityDownloadResponse = await this.downloadManager.RequestActivityDownload(this.cancellationTokenSource.Token);

            //Check for canceling of token before performing more actions
            if (this.cancellationTokenSource.IsCancellationRequested)
            {
                // Cancellation is checked before Error, so a request cancelled while in flight
                // closes the form instead of showing the error view.
                this.ProcessCancelled();

                return;
            }

            //Error requesting the activity for download display error
            if (activityDownloadResponse.Error)
            {
                this.ProcessError(string.Empty);

                return;
            }

            //Activity is complete start download process
            if (activityDownloadResponse.ReadyForDownload)
            {
                // The conversion bar is filled first because a ready response means nothing is
                // left to convert. Exceptions thrown by DownloadActivity itself go to the error
                // view; the finished view comes from TransferCompleted.
                try
                {
                    this.UpdateProgress(this.conversionProgressBar, this.conversionInfoLabel, 100, 100, ModifyProgressBar.PBS_NORMAL);

                    await this.downloadManager.DownloadActivity(activityDownloadResponse.SasUri);
                }
                catch
                {
                    this.ProcessError(string.Empty);
                }

                return;
            }

            // Not ready yet, so status checking starts with the same token that Cancel and an
            // empty status cancel.
            await this.downloadManager.CheckConversionStatus(this.cancellationTokenSource.Token);
        }

        /// <summary>
        /// Removes the local .bpf for this activity, then removes the activity's parent folder
        /// under BmoRootOnlineDirectory if it is now empty. A null ParentFolderName, or one equal
        /// to BmoRootFolderServiceValue, skips the folder step, so the root folder itself is never
        /// removed here.
        /// </summary>
        private void DeleteFile()
        {
            FileInfo downloadFileInfo = new FileInfo(Path.Combine(this.downloadPath, this.downloadFileName));

            if(downloadFileInfo.Exists)
            {
                downloadFileInfo.Delete();
            }

            if (this.CurrentActivity.ParentFolderName != null && this.CurrentActivity.ParentFolderName != ServiceSettings.BmoRootFolderServiceValue)
            {
                DirectoryInfo bmRootFolderInfo = new DirectoryInfo(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, this.CurrentActivity.ParentFolderName));

                // GetFileSystemInfos counts both files and subfolders, so a folder holding
                // anything is kept; the non-recursive Directory.Delete would throw on a non-empty
                // folder.
                if (bmRootFolderInfo.Exists && bmRootFolderInfo.GetFileSystemInfos().Count() == 0)
                {
                    Directory.Delete(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, this.CurrentActivity.ParentFolderName));
                }
            }
        }

        #region Outcome Events
        /// <summary>
        /// Called from the cancel branches of both completion events and of StartProcess; the
        /// cleanup itself runs in the callback on the form's context.
        /// </summary>
        private void ProcessCancelled()
        {
            this.cancelProgress.Report(string.Empty);
        }

        private void CancelProgressReproter_ProgressChanged(object sender, string errorMessage)
        {
            this.DeleteFile();

            // Reuses the Close button's handler, so a cancel also sets RefreshActivities and
            // closes the form.
            this.closeButton_Click(this, null);
        }

        /// <summary>
        /// errorCode defaults to null, which yields the generic timeout message.
        /// </summary>
        private void ProcessError(string errorMessage, System.Net.HttpStatusCode? errorCode = null)
        {
            this.errorProgress.Report(new ErrorProgressArgs { ErrorMessage = errorMessage, ErrorCode = errorCode });
        }

        /// <summary>
        /// Shows the failure: both bars become full in the PBS_ERROR state with "Failed" text, the
        /// local file is deleted, and Try Again plus Close replace Cancel. A NotFound code means
        /// the activity no longer exists online, so the bars are hidden, the form shrinks by 200
        /// pixels and only Refresh is offered.
        /// </summary>
        private void ErrorProgressReproter_ProgressChanged(object sender, ErrorProgressArgs errorArgs)
        {
            string errorTitle;
            string errorMessage;

            this.DetermineErrorDialogMessage(errorArgs.ErrorMessage, errorArgs.ErrorCode, out errorTitle, out errorMessage);

            this.titleLabel.Text = errorTitle;
            this.messageLabel.Text = errorMessage;

            this.UpdateProgress(this.conversionProgressBar, this.conversionInfoLabel, 100, 100, ModifyProgressBar.PBS_ERROR);
            this.UpdateProgress(this.downloadProgressBar, this.downloadInfoLabel, 100, 100, ModifyProgressBar.PBS_ERROR);

            this.conversionInfoLabel.Text = string.Format("Failed");
            this.downloadInfoLabel.Text = string.Format("Failed");

            this.DeleteFile();

            this.conversionProgressBar.Enabled = false;
            this.downloadProgressBar.Enabled = false;
            this.cancelButton.Visible = false;
            this.editButton.Visible = false;
            this.tryAgainButton.Visible = true;
            this.closeButton.Visible = true;
           

            if (errorArgs.ErrorCode == System.Net.HttpStatusCode.NotFound)
            {
                this.conversionProgessPanel.Visible = false;

                this.Height = this.Height - 200;

                this.tryAgainButton.Visible = false;
                this.closeButton.Visible = false;
                this.refreshButton.Visible = true;
            }
        }

        /// <summary>
        /// Packs one bar update into a DownloadModalProgress and reports it, so callers on any
        /// thread never touch the controls directly.
        /// </summary>
        private void UpdateProgress(ProgressBar meter, Label meterInfo, int value, int max, int state, bool completed = false)
        {
            DownloadModalProgress progress = new DownloadModalProgress()
            {
                meter = meter,
                meterInfo = meterInfo,
                value = value,
                max = max,
                state = state,
                completed = completed
            };
            
            this.progressReproter.Report(progress);
        }

        /// <summary>
        /// Draws the value without the bar's animation, applies the native state, and repaints the
        /// bar and its label at once; value 37 shows "37%".
        /// </summary>
        private void ProgressReproter_ProgressChanged(object sender, DownloadModalProgress e)
        {
            ModifyProgressBar.SetProgressNoAnimation(e.meter, e.value, e.state);
            ModifyProgressBar.SetState(e.meter, e.state);
            e.meter.Invalidate();
            e.meter.Update();

            e.meterInfo.Text = string.Format("{0}{1}", e.value, "%");
            e.meterInfo.Invalidate();
            e.meterInfo.Update();

            // completed is passed as true only by a finished transfer. That is the only place that
            // sets ActivityDownloaded.
            if (e.completed)
            {
                this.titleLabel.Text = "Conversion and download complete";
                this.messageLabel.Text = "Your activity has been downloaded to your computer. You can start making changes to this activity in Studio. Any changes you make will be synced to Evnelia Online.";

                this.cancelButton.Visible = false;
                this.editButton.Visible = true;
                this.tryAgainButton.Visible = false;
                this.closeButton.Visible = true;

                this.ActivityDownloaded = true;
            }
        }
        #endregion
        #region UI Controls Events
        /// <summary>
        /// Close, cancel and every other path through here set RefreshActivities, so the opener
        /// reloads its list after an error or cancel.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            this.RefreshActivities = true;
            this.EditActivity = false;
            this.Close();
        }

        /// <summary>
        /// A fresh token source is needed because the previous one may have been cancelled by
        /// Cancel or by an empty conversion status; StartProcess then resets both bars.
        /// </summary>
        private async void tryAgainButton_Click(object sender, EventArgs e)
        {
            this.cancellationTokenSource = new CancellationTokenSource();
            await this.StartProcess();
        }

        /// <summary>
        /// While the file is transferring, the manager's own cancel is used; before that,
        /// cancelling the token is what StartProcess and status checking see.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (this.downloadManager.DownloadingFile)
            {
                this.downloadManager.CancelAsyncDownload();
            }
            else
            {
                // Try Again creates a new token source, so it never starts with a cancelled token.
                this.cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Leaves RefreshActivities as it was; the opener acts on EditActivity.
        /// </summary>
        private void editButton_Click(object sender, EventArgs e)
        {
            this.EditActivity = true;
            this.Close();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.RefreshActivities = true;
            this.Close();
        }

        /// <summary>
        /// async void because it is an event handler; exceptions not caught inside StartProcess are
        /// raised on the UI thread.
        /// </summary>
        private async void DownloadModal_Load(object sender, EventArgs e)
        {
            await this.StartProcess();
        }

        /// <summary>
        /// Detaches from the manager, which FileSyncCoordinator still holds, so its later events no
        /// longer reach this closed form.
        /// </summary>
        private void DownloadModal_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.downloadManager.ConversionStatusChecked -= Conversion_ConversionStatusChecked;
            this.downloadManager.ConversionCompleted -= Conversion_ConversionProcessCompleted;
            this.downloadManager.TransferProgressChanged -= Transfer_TransferProgressChanged;
            this.downloadManager.TransferCompleted -= Transfer_TransferCompleted;
        }
        #endregion

        #region Error Message Handling
        /// <summary>
        /// Only HTTP 404 gets its own text; every other code, and a null code, gets the timeout
        /// text.
        /// </summary>
        private void DetermineErrorDialogMessage(string errorMessage, System.Net.HttpStatusCode? errorCode, out string title, out string message)
        {
            title = string.Empty;
            message = string.Empty;

            if(errorCode == System.Net.HttpStatusCode.NotFound)
            {
                title = "Unable to download activity";
                message = "The activity has recently been deleted from your Evnelia Online account.  Refresh your screen to see the latest changes.";
            }
            else
            {
                title = "Session timed out";
                message = "Your activity could not be converted and downloaded to your computer. Check your Internet connection and try again. Please make sure you wait until your file is fully downloaded before you close out of the program or close your computer.";
            }
        }
        #endregion

        #region Designer Generated Code
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private Button cancelButton;
        private Button editButton;
        private Button closeButton;
        private ProgressBar downloadProgressBar;
        private ProgressBar conversionProgressBar;
        private Label downloadLabel;
        private Label conversionLabel;
        private Label titleLabel;
        private Label conversionInfoLabel;
        private Label downloadInfoLabel;
        private Label messageLabel;
        private Button tryAgainButton;
        private Panel conversionProgessPanel;
        private Button refreshButton;

        private void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.downloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.conversionProgressBar = new System.Windows.Forms.ProgressBar();
            this.downloadLabel = new System.Windows.Forms.Label();
            this.conversionLabel = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.conversionInfoLabel = new System.Windows.Forms.Label();
            this.downloadInfoLabel = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.tryAgainButton = new System.Windows.Forms.Button();
            this.conversionProgessPanel = new System.Windows.Forms.Panel();
            this.refreshButton = new System.Windows.Forms.Button();
            this.conversionProgessPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.White;
            this.cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.cancelButton.Location = new System.Drawing.Point(726, 423);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(96, 42);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // editButton
            // 
            this.editButton.BackColor = System.Drawing.Color.Black;
            this.editButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.editButton.ForeColor = System.Drawing.Color.White;
            this.editButton.Location = new System.Drawing.Point(613, 423);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(107, 42);
            this.editButton.TabIndex = 1;
            this.editButton.Text = "Edit Activity";
            this.editButton.UseVisualStyleBackColor = false;
            this.editButton.Visible = false;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.closeButton.BackColor = System.Drawing.Color.White;
            this.closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.closeButton.Location = new System.Drawing.Point(726, 423);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(96, 42);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Visible = false;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // downloadProgressBar
            // 
            this.downloadProgressBar.Location = new System.Drawing.Point(29, 119);
            this.downloadProgressBar.Name = "downloadProgressBar";
            this.downloadProgressBar.Size = new System.Drawing.Size(598, 19);
            this.downloadProgressBar.TabIndex = 3;
            // 
            // conversionProgressBar
            // 
            this.conversionProgressBar.Location = new System.Drawing.Point(29, 44);
            this.conversionProgressBar.Name = "conversionProgressBar";
            this.conversionProgressBar.Size = new System.Drawing.Size(598, 19);
            this.conversionProgressBar.TabIndex = 4;
            // 
            // downloadLabel
            // 
            this.downloadLabel.AutoSize = true;
            this.downloadLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.downloadLabel.Location = new System.Drawing.Point(29, 87);
            this.downloadLabel.Name = "downloadLabel";
            this.downloadLabel.Size = new System.Drawing.Size(80, 20);
            this.downloadLabel.TabIndex = 5;
            this.downloadLabel.Text = "Download";
            // 
            // conversionLabel
            // 
            this.conversionLabel.AutoSize = true;
            this.conversionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.conversionLabel.Location = new System.Drawing.Point(29, 9);
            this.conversionLabel.Name = "conversionLabel";
            this.conversionLabel.Size = new System.Drawing.Size(88, 20);
            this.conversionLabel.TabIndex = 6;
            this.conversionLabel.Text = "Conversion";
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.titleLabel.Location = new System.Drawing.Point(79, 59);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(455, 29);
            this.titleLabel.TabIndex = 7;
            this.titleLabel.Text = "Conversion and download in progress";
            // 
            // conversionInfoLabel
            // 
            this.conversionInfoLabel.AutoSize = true;
            this.conversionInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.conversionInfoLabel.Location = new System.Drawing.Point(633, 43);
            this.conversionInfoLabel.Name = "conversionInfoLabel";
            this.conversionInfoLabel.Size = new System.Drawing.Size(32, 20);
            this.conversionInfoLabel.TabIndex = 9;
            this.conversionInfoLabel.Text = "0%";
            // 
            // downloadInfoLabel
            // 
            this.downloadInfoLabel.AutoSize = true;
            this.downloadInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.downloadInfoLabel.Location = new System.Drawing.Point(633, 118);
            this.downloadInfoLabel.Name = "downloadInfoLabel";
            this.downloadInfoLabel.Size = new System.Drawing.Size(32, 20);
            this.downloadInfoLabel.TabIndex = 10;
            this.downloadInfoLabel.Text = "0%";
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.messageLabel.Location = new System.Drawing.Point(82, 106);
            this.messageLabel.MaximumSize = new System.Drawing.Size(740, 0);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(102, 24);
            this.messageLabel.TabIndex = 11;
            this.messageLabel.Text = "Message...";
            // 
            // tryAgainButton
            // 
            this.tryAgainButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.tryAgainButton.BackColor = System.Drawing.Color.Black;
            this.tryAgainButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tryAgainButton.ForeColor = System.Drawing.Color.White;
            this.tryAgainButton.Location = new System.Drawing.Point(613, 423);
            this.tryAgainButton.Name = "tryAgainButton";
            this.tryAgainButton.Size = new System.Drawing.Size(107, 42);
            this.tryAgainButton.TabIndex = 12;
            this.tryAgainButton.Text = "Try Again";
            this.tryAgainButton.UseVisualStyleBackColor = false;
            this.tryAgainButton.Visible = false;
            this.tryAgainButton.Click += new System.EventHandler(this.tryAgainButton_Click);
            // 
            // conversionProgessPanel
            // 
            this.conversionProgessPanel.Controls.Add(this.downloadInfoLabel);
            this.conversionProgessPanel.Controls.Add(this.conversionInfoLabel);
            this.conversionProgessPanel.Controls.Add(this.conversionLabel);
            this.conversionProgessPanel.Controls.Add(this.downloadLabel);
            this.conversionProgessPanel.Controls.Add(this.conversionProgressBar);
            this.conversionProgessPanel.Controls.Add(this.downloadProgressBar);
            this.conversionProgessPanel.Location = new System.Drawing.Point(51, 199);
            this.conversionProgessPanel.Name = "conversionProgessPanel";
            this.conversionProgessPanel.Size = new System.Drawing.Size(684, 162);
            this.conversionProgessPanel.TabIndex = 13;
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.refreshButton.BackColor = System.Drawing.Color.Black;
            this.refreshButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.refreshButton.ForeColor = System.Drawing.Color.White;
            this.refreshButton.Location = new System.Drawing.Point(688, 423);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(107, 42);
            this.refreshButton.TabIndex = 14;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = false;
            this.refreshButton.Visible = false;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // DownloadModal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(837, 480);
            this.Controls.Add(this.conversionProgessPanel);
            this.Controls.Add(this.tryAgainButton);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.refreshButton);
            this.Name = "DownloadModal";
            this.Load += new System.EventHandler(this.DownloadModal_Load);
            this.conversionProgessPanel.ResumeLayout(false);
            this.conversionProgessPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }

    /// <summary>
    /// Extension helpers that drive the native progress bar through messages WinForms does not
    /// expose.
    /// </summary>
    public static class ModifyProgressBar
    {
        public const int WM_USER = 0x400;
        /// <summary>
        /// 0x400 + 16 gives 0x410, the common-controls message that switches a bar between the
        /// normal, error and paused states defined below.
        /// </summary>
        public const int PBM_SETSTATE = WM_USER + 16;
        public const int PBS_NORMAL = 0x0001;
        public const int PBS_ERROR = 0x0002;
        public const int PBS_PAUSED = 0x0003;

        /// <summary>
        /// P/Invoke into user32; SetState passes the state as wParam and 0 as lParam.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr w, IntPtr l);

        /// <summary>
        /// Reading Handle creates the native window if it does not exist yet.
        /// </summary>
        public static void SetState(this ProgressBar pBar, int state)
        {
            SendMessage(pBar.Handle, PBM_SETSTATE, (IntPtr)state, (IntPtr) 0);
        }

        // 1. Set progress bar's value without animation
        public static void SetProgressNoAnimation(this ProgressBar pb, int value, int state)
        {
               

            // By doing this, the progress bar updates instantly rather than
            // animating over to the current value. Fixes the problem of the
            // progress bar still animating when we set it to zero or when we
            // reset the maximum.
            if (value == pb.Maximum)
            {
                // A bar draws a backward step at once without animating, so the value is first
                // pushed one above the target and then set back. At the maximum there is no room
                // above, so with Maximum 100 and value 100 the maximum becomes 101, Value 101,
                // then Maximum returns to 100, which also pulls Value down to 100.
                pb.Maximum = value + 1; // Temporarily increment maximum so it will allow the value change
                pb.Value = value + 1;
                pb.Maximum = value;
            }
            else
                pb.Value = value + 1; // Temporarily increment value so setting it next line has no effect
            // For value 40 with Maximum 100, Value goes 41 then 40. value must lie between Minimum
            // and Maximum or the assignment throws.
            pb.Value = value;
        }
    }
    /// <summary>
    /// Dimming layer: a borderless black form at 40% opacity that lies over its owner and hosts the
    /// real dialog.
    /// </summary>
    public class ModalTransparency : Form
    {
        Form dialog;
        /// <summary>
        /// The dialog is stored here and only opened once this layer has been shown.
        /// </summary>
        public ModalTransparency(Form dialog)
        {
            this.dialog = dialog;

            InitializeComponent();
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
        }
        /// <summary>
        /// Owner must be set before the layer is shown, or this handler fails on a null Owner. With
        /// the owner at (100,50) sized 1000x700, the layer lands at (240,122) sized 852x620.
        /// </summary>
        private void ModalTransparency_Load(object sender, EventArgs e)
        {
            //position the transparent window in the window of the parent window
            this.Location = new Point(this.Owner.Location.X + 140, this.Owner.Location.Y + 72);
            this.Size = new Size(this.Owner.Width - 148, this.Owner.Height - 80);
        }

        private void ModalTransparency_Shown(object sender, EventArgs e)
        {
            this.dialog.StartPosition = FormStartPosition.CenterParent;
            // ShowDialog blocks until the dialog closes; with this layer as owner, CenterParent
            // centers the dialog on it, and the layer then closes itself so both disappear
            // together. The DialogResult is not used.
            DialogResult result = this.dialog.ShowDialog(this);
            this.Close();
        }

        #region Visual Studio Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ModalTransparency
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(890, 538);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ModalTransparency";
            this.Opacity = 0.4D;
            this.Text = "DownloadModalTransparency";
            this.Load += new System.EventHandler(this.ModalTransparency_Load);
            this.Shown += new System.EventHandler(this.ModalTransparency_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
