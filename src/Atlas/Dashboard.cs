/*
 * Shows the user's activities and folders, either from this computer or from the online service,
 * with search, sort, a Recent/All switch, folder navigation and paging. Load runs Init, which
 * wires token, login, health-check and file-sync events, sets up tokens and file syncing, and then
 * calls LoadDisplay. LoadDisplay runs in a fixed order: reset the search hint, restyle the tab
 * buttons, reload the lists through LoadData and SortData, and redraw through UpdateDisplay. Most
 * handlers change shared state (isLocal, the static recent flags, currentFolder/currentFolderID,
 * page, isWaterMarkActive) and then call LoadDisplay. Their flags choose between a full reload and
 * a redraw of the lists already in memory.
 */
using PelteMex.Services.Extensions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Task = System.Threading.Tasks.Task;

using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.DesignerCore.Dashboard;
using PelteMex.Services;

namespace PelteMex.Atlas
{
  public partial class Dashboard : BaseForm
  {
    /// <summary>
    /// Hex colour used for the selected tab, the labels, the Refresh and Back text and the
    /// highlighted Recent/All button; each use converts it with ColorTranslator.FromHtml.
    /// </summary>
    public const string studioGreenColor = "#00AF66";
    /// <summary>
    /// Starts at the root folder name. UpdateDisplay compares it with that name to decide whether
    /// to show the Back row, and refresh, Recent and the tab switches set it back to the root.
    /// </summary>
    private string currentFolder = ServiceSettings.BmoRootFolderServiceValue;
    /// <summary>
    /// Stays 0 for the local root. When currentFolder is the root, online LoadData replaces it with
    /// the ID of the root folder in the downloaded list, so ParentFolderID filters match online
    /// data.
    /// </summary>
    private long currentFolderID = 0;
    /// <summary>
    /// True orders activities by LastModifiedDate newest first and folders by name A to Z; false
    /// reverses both. It also picks the sort button icon.
    /// </summary>
    private bool isAscending = true;
    /// <summary>
    /// True while the search box shows the gray hint text; folder and activity filters then ignore
    /// the box text, so the hint is never matched as a search term.
    /// </summary>
    private bool isWaterMarkActive = true;
    /// <summary>
    /// Replaced, not cleared in place, by LoadData; SortData also swaps in new sorted lists.
    /// Handlers look activities up here by ID.
    /// </summary>
    private List<Activity> activities = new List<Activity>();
    private List<Folder> folders = new List<Folder>();
    /// <summary>
    /// Controls currently placed in activityFlowPanel; each redraw disposes them and builds new
    /// ones, so references held elsewhere go stale after a redraw.
    /// </summary>
    private List<ActivityControl> activityControls = new List<ActivityControl>();

    private AppMngr appMngr;
    private RecentFileList recentProjects;

    /// <summary>
    /// Read from the ActivityListPageSize app setting in Init. Convert.ToInt32 gives 0 for a
    /// missing key, and 0 or less turns paging off.
    /// </summary>
    private int pageSize;
    /// <summary>
    /// Number of activities left after tab, recent, folder and search filters, counted before
    /// paging; the pager and the Activities label use it.
    /// </summary>
    private int totalCount;
    /// <summary>
    /// One-based page number used by the Skip/Take in DisplayActivityControls.
    /// </summary>
    private int page = 1;

    private FileMonitorService fileMonitorService;
    private BmoServiceHealthCheck bmoServiceHealthCheck;

    /// <summary>
    /// Hint texts for the search box; the one shown depends on the tab (isLocal) and on that tab's
    /// recent flag.
    /// </summary>
    private const string searchLocalRecent = "Search My Recent Activities on this Computer";
    private const string searchLocalAll = "Search My Projects Folder on this Computer";
    private const string searchOnlineRecent = "Search My Recent Activities on Evnelia Online";
    private const string searchOnlineAll = "Search My Activities on Evnelia Online";

    // we want the images to behave like static variables
    private static Bitmap backArrowImage = new Bitmap(Resources.leftArrow_green , new Size(10, 10));
    /// <summary>
    /// Static, so the scaled bitmaps are built once per process and shared by every Dashboard; the
    /// Refresh icon is 15x15 and the Back arrow 10x10.
    /// </summary>
    private static Bitmap refreshImage = new Bitmap(Resources.refresh_green , new Size(15, 15));

    /// <summary>
    /// Static and true until Init finishes. While true, the tab buttons ignore clicks and
    /// ExternalHandleInitialOnlineActivity returns early, so two mode changes can't overlap.
    /// </summary>
    public static bool isModeChanging = true;

    /// <summary>
    /// Static tab state. Each tab keeps its own Recent/All flag, so switching tabs brings back the
    /// view last chosen on that tab.
    /// </summary>
    public static bool isLocal = true;
    public static bool isLocalRecent = true;
    public static bool isOnlineRecent = true;
    /// <summary>
    /// Chains to the public constructor with no manager and no recent list.
    /// </summary>
    private Dashboard() : this(null, null)
    {}

    public enum OfflineDialogModes
    {
      Login,
      Move
    }

    /// <summary>
    /// Raised straight from the edit, play, open and new handlers; the host subscribes to them to
    /// open the editor or player.
    /// </summary>
    public event EditProjectEvent OnProjectEdit;
    public event PlayProjectEvent OnProjectPlay;
    public event OpenProjectEvent OnOpenProject;
    public event NewProjectEvent OnNewProject;

    /// <summary>
    /// Builds the controls and hooks scroll, wheel and Disposed. Loading waits for the Load event,
    /// so the manager must be set before the form is shown.
    /// </summary>
    public Dashboard(AppMngr appMngr, RecentFileList recentProjects)
    {
      // Must run first: every field touched below is created here.
      InitializeComponent();

      offlineStatusMessagePanel.Visible = false;
      this.appMngr = appMngr;
      this.recentProjects = recentProjects;
      // Scroll and wheel hooks re-run lazy initialisation so activity controls scrolled into view
      // get their inner controls.
      this.activityFlowPanel.Scroll += ActivityFlowPanel_Scroll;
      this.activityFlowPanel.MouseWheel += ActivityFlowPanel_MouseWheel;
      this.Disposed += new EventHandler(Dashboard_Disposed);
    }

    /// <summary>
    /// Async void event handler; an exception from Init is raised on the UI context rather than
    /// returned to a caller.
    /// </summary>
    private async void Dashboard_Load(object sender, EventArgs e)
    {
      await Init();
    }

    /// <summary>
    /// Startup order matters: the health status must be known before the offline banner and
    /// isLocalOnly are worked out, tokens must exist before file syncing starts, and the tab must
    /// be chosen before the first LoadDisplay.
    /// </summary>
    private async Task Init()
    {
      // Collapses the fixed-height rows so only the percent-sized activity row takes space until
      // UpdateDisplay sizes them again.
      displayPanel.RowStyles[0].Height = 0; // recentsMessage
      displayPanel.RowStyles[1].Height = 0; // goBackButton
      displayPanel.RowStyles[2].Height = 0; // folders
      displayPanel.RowStyles[3].Height = 0; // folderFlowPanel
      displayPanel.RowStyles[4].Height = 0; // activities
      sortButton.Visible = false;

      // No key or "0" leaves pageSize at 0, which keeps the pager hidden in
      // ResetPaginationControls and DisplayActivityControls.
      pageSize = Convert.ToInt32(ConfigurationManager.AppSettings["ActivityListPageSize"]);

      // Both handlers go onto shared objects; Dashboard_Disposed removes them so the shared
      // objects stop calling into a disposed form.
      RefreshToken.accessTokenRefreshed += new AccessTokenRefreshedEvent(TokenRefreshed);
      HttpService.Instance.loginRequired += LoginRequired;

      // Starts the health checker, subscribes to status changes, then awaits one manual check so
      // ServicesAreAvailable has a current answer for the steps below.
      bmoServiceHealthCheck = BmoServiceHealthCheck.Instance;
      bmoServiceHealthCheck.Start();
      bmoServiceHealthCheck.ServicesStatusChanged += ServicesStatusChanged;
      await bmoServiceHealthCheck.ManualServiceCheck();

      // Places the banner and shifts the panels based on the status just checked.
      UpdateOfflineMessage();

      try 
      {
        // The login spinner is shown only while the endpoint and tokens are set up; finally hides
        // it even when token setup throws.
        appMngr.AppUI.ToggleLoginSpinner(true);

        // this must be called at least once before attempting any Token operations
        ServiceSettings.BmoServiceEndpointUrl = appMngr.GetServiceEndpointUrl();
        // Loads the stored access, identity and refresh tokens through StoredToken; later token
        // work depends on this having run.
        await StoredToken.InitializeTokens(appMngr, appMngr.GetAccessToken(), appMngr.GetIdentityToken(), appMngr.GetRefreshToken());
      }
      finally
      {
        appMngr.AppUI.ToggleLoginSpinner(false);
      }

      // Any status other than Online counts as local-only, so a partial or unknown status is
      // treated like no connection.
      bool isLocalOnly = (BmoServiceHealthCheck.Instance.ServicesAreAvailable() == ServicesStatus.Online) ? false : true;

      // With services online but no online account for the stored user, the browser logout runs.
      // With services offline, the stored user ID from the manager is used so online activities
      // already on disk can still be listed.
      if (!ServiceSettings.IsLoggedInUserOnline && !isLocalOnly)
      {
        BrowserLogout logout = new BrowserLogout(appMngr);

        await logout.Logout();
      } else if (isLocalOnly) {
        ServiceHelpers.SetBmoUserID(appMngr.GetBmoUserID());
      }

      // WARNING - FileSyncCoordinator cannot be initialized until login tokens are setup
      FileSyncCoordinator.AddAppMngr(appMngr);
      // Started without awaiting; LoadData passes !FileSyncCoordinator.Initialized to LoadOnline,
      // so a load that runs before this finishes still works.
      FileSyncCoordinator.Initialize().DoNotWait();

      // initialize spinner
      this.spinnerPictureBox.Image = Resources.spinner;
      // The spinner sits over the online tab button; LoadData swaps their visibility while online
      // data loads.
      this.spinnerPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
      
      // Hooked on the inner TextBox of the search control, so each key release refilters the list
      // (see searchTextBox_KeyUp).
      this.search.TextBox.KeyUp += searchTextBox_KeyUp;

      this.fileMonitorService = FileMonitorService.Instance;
      this.fileMonitorService.AddAppMngr(this.appMngr);
      this.fileMonitorService.Start();

      // A launch request for an online activity switches to the online tab before the first load,
      // so that load fetches online data.
      if (InitialOnlineActivityIDExists())
      {
        isLocal = false;
      }

      // totalCount is still 0 here, so this hides the pager before the first draw.
      this.ResetPaginationControls();

      await this.LoadDisplay(true, true, true, true);
      if (InitialOnlineActivityIDExists())
      {
        // Runs only after the online list is on screen; it may log in, edit or download the
        // requested activity.
        await HandleInitialOnlineActivity();
      }
      // Cleared last, so tab clicks made while Init was running are ignored.
      isModeChanging = false;

      FileMonitorService.FileSyncStartedEvent += FileMonitorService_FileSyncStartedEvent; 
    }

    /// <summary>
    /// Reads the recent flag of the current tab only: for example isLocal true with isLocalRecent
    /// false gives false whatever isOnlineRecent holds.
    /// </summary>
    public bool IsRecent()
    {
      return (isLocal && isLocalRecent) || (!isLocal && isOnlineRecent);
    }

    /// <summary>
    /// True while a loading cancellation source is held; refresh and sort do nothing when it is
    /// true.
    /// </summary>
    public bool IsLoading => _loadingCancellationTokenSource != null;

    private CancellationTokenSource _loadingCancellationTokenSource;
    /// <summary>
    /// The flags let callers choose how much to redo: a tab switch passes all four true, the sort
    /// button only updateDisplay, and Recent/All clear the search and redraw without reloading.
    /// </summary>
    public async Task LoadDisplay(bool loadData, bool setDisplayMode, bool clearSearch, bool updateDisplay)
    {
      try
      {
        // On the online tab, with no known user and no reload requested, there is nothing to
        // redraw, so the method returns early.
        if (!isLocal && !ServiceSettings.BmoUserId.HasValue && !loadData)
        {
          return;
        }

        // Disabled so a second refresh or a search keystroke can't start while lists are being
        // replaced; finally turns them back on even when LoadData throws.
        refreshButton.Enabled = false;
        SetSearchEnabled(false);


        if (clearSearch)
        {
          // Puts back the hint for the current tab and recent mode and marks it active, so the
          // redraw below ignores any old search text.
          ClearSearch();
        }

        if (setDisplayMode)
        {
          SetDisplayMode();
        }

        if (loadData)
        {
          // Passes CancellationToken.None, so this load can't be cancelled from here.
          await LoadData(CancellationToken.None);
        }

        // it is possible that the load was canceled and a new load initiated by the time the previous load returns
        // if that's the case, updating the display here could result in bad values or cause an exception to be thrown
        if (updateDisplay)
        {
          UpdateDisplay();
        }
      }
      finally
      {
        refreshButton.Enabled = true;

        SetSearchEnabled(true);
      }
    }

    /// <summary>
    /// Show the offline message, and try reloading. If the loaded succeeds, it serves, as the offlineDialog being
    /// the current displayed Form.
    /// </summary>
    /// <returns>True if the dialog was aborted or no mode change is in progress; otherwise false</returns>
    private async Task<bool> ShowOfflineMessageAndReload()
    {
      // Tells onlineActivitiesButton_Click whether it should still load online data: false after
      // Try Again has reloaded or after falling back to the local tab, true on Abort or when no
      // mode change is running.
      bool returnFalse = false;
      if (isModeChanging)
      {
        // ShowOfflineDialog turns Cancel into Abort only in its no-internet SSO branch; in the
        // never-signed-in branch Cancel comes back as Cancel and reaches the else below.
        var dialogResult = ShowOfflineDialog();

        if (dialogResult == DialogResult.OK)
        {
          // Try Again checks the services again first, so the reload sees the new status.
          await BmoServiceHealthCheck.Instance.ManualServiceCheck();
          await LoadDisplay(true, true, true, true);
        }
        else if (dialogResult == DialogResult.Abort)
        {
          returnFalse = true;
        }
        else
        {
          // return local
          isModeChanging = false;
          // isModeChanging false and isLocal false are the exact state that
          // localActivitiesButton_Click's guard requires, so the PerformClick below really
          // switches to the local tab.
          isLocal = false;
          localActivitiesButton.Focus();
          localActivitiesButton.PerformClick(); 
        }
      } else
      {
        returnFalse = true;
      }

      return returnFalse;
    }

    public DialogResult ShowOfflineDialog()
    {
      // Picks one of four dialogs by online status and sign-in state; each branch disposes its
      // dialog through using and returns its result.
      var isOnline = BmoServiceHealthCheck.Instance.ServicesAreAvailable() == ServicesStatus.Online;

      string title;
      string message;
      DialogResult returnResult;

      // Online, but the signed-in user has no online account
      if (isOnline && ServiceSettings.IsUserLoggedIn && !ServiceSettings.IsLoggedInUserOnline)
      {
        title = "Evnelia Online Account Not Found";
        message = "You do not have a Evnelia Online account. Go to accounts-portal.example and create an account.";

        using (var dialog = new BaseMessageDialog(title, message, string.Empty, "OK", 800, 275))
        { 
          dialog.ShowModal(this);
          returnResult = dialog.DialogResult;
        }
      }
      // no internet in SSO scenario
      else if (!isOnline && appMngr.IsUserLoggedInToSSO())
      {
        title = "Unable to Access My Evnelia";
        message = "No Internet connection. You can only view and edit your Evnelia Online activities that have been previously downloaded. Connect to the Internet to view all of your online activities.";

        using (var dialog = new BaseMessageDialog(title, message, "Try Again", "Cancel", 800, 275))
        { 
          dialog.ShowModal(this);
          // Cancel is returned as Abort so ShowOfflineMessageAndReload keeps the online tab
          // instead of falling back to local.
          returnResult = dialog.DialogResult == DialogResult.Cancel ? DialogResult.Abort : dialog.DialogResult;
        }
      // Never signed in
      } else if (!ServiceSettings.IsUserLoggedIn)
      {
        title = "Unable to Access My Evnelia";
        message = "You have not previously signed into your My Evnelia account. Connect to the Internet and try again.";

        using (var dialog = new BaseMessageDialog(title, message, "Try Again", "Cancel", 800, 275))
        { 
          dialog.ShowModal(this);
          // Cancel is returned unchanged here, so ShowOfflineMessageAndReload falls back to the
          // local tab.
          returnResult = dialog.DialogResult;
        }
      // Unknown error
      } else
      {
        title = "An unexpected error occurred.";
        message = "An unexpected error occurred in Evnelia Studio. Please try again later.";

        using (var dialog = new BaseMessageDialog(title, message, string.Empty, "OK", 800, 275))
        { 
          dialog.ShowModal(this);
          returnResult = dialog.DialogResult;
        }
      }

      return returnResult;
    }

    private void UpdateOfflineMessage()
    {
      // Master status covers the connection as a whole; instance status covers the service the
      // signed-in user works with.
      ServicesStatus masterStatus = BmoServiceHealthCheck.Instance.MasterServicesStatus();
      ServicesStatus serverStatus = BmoServiceHealthCheck.Instance.InstanceServicesStatus();

      // With no connection the banner appears whatever tab is open, and the search, mode and
      // display panels move down to 75, 110 and 180 so the 64-pixel banner doesn't cover them.
      if (masterStatus == ServicesStatus.Offline)
      {
        offlineStatusMessagePanel.Visible = true;
        offlineMessage.Text = "No Internet connection. You can only view and edit your Evnelia Online activities that have been previously downloaded.\nConnect to the Internet to view all of your online activities.";
        searchTablePanel.Location = new System.Drawing.Point(searchTablePanel.Location.X, 75);
        activityModeTablePanel.Location = new System.Drawing.Point(activityModeTablePanel.Location.X, 110);
        displayPanel.Location = new System.Drawing.Point(displayPanel.Location.X, 180);
      }
      else if (ServiceSettings.BmoUserId != null && (isLocal == false) && serverStatus == ServicesStatus.Offline)
      {
        offlineStatusMessagePanel.Visible = true;
        offlineMessage.Text = "Connection Error. You can only view and edit your Evnelia Online activities that have been previously downloaded.\nTry again later to view all of your online activities.";
        searchTablePanel.Location = new System.Drawing.Point(searchTablePanel.Location.X, 75);
        activityModeTablePanel.Location = new System.Drawing.Point(activityModeTablePanel.Location.X, 110);
        displayPanel.Location = new System.Drawing.Point(displayPanel.Location.X, 180);
      }
      else
      {
        // Without a banner the three panels move up by 73 pixels (75 to 2, 110 to 37, 180 to 107),
        // taking the space the banner used.
        offlineStatusMessagePanel.Visible = false;
        searchTablePanel.Location = new System.Drawing.Point(searchTablePanel.Location.X, 2);
        activityModeTablePanel.Location = new System.Drawing.Point(activityModeTablePanel.Location.X, 37);
        displayPanel.Location = new System.Drawing.Point(displayPanel.Location.X, 107);
      }
    }

    /// <summary>
    /// Empties both panels and disposes the old thumbnails before replacing the lists, so no
    /// control keeps showing a disposed image.
    /// </summary>
    private async Task LoadData(CancellationToken ct)
    {
      activityFlowPanel.Controls.Clear();
      folderFlowPanel.Controls.Clear();

      DisposeOfActivityThumbnails();

      folders = new List<Folder>();
      activities = new List<Activity>();

      ActivityList activityList = new ActivityList(appMngr, recentProjects);
      FolderList folderList = new FolderList();

      if (isLocal)
      {
        // LoadLocal fills the two fresh lists in place from disk and the recent list, using the
        // root folder name as the top folder.
        activityList.LoadLocal(folders, activities, appMngr.AppUI.AppStrings[17], ServiceSettings.BmoRootFolderServiceValue);
      }
      else
      {
        try
        {
          // The spinner and the online button share one spot in the menu; finally shows the button
          // again even if the load throws or is cancelled.
          onlineActivitiesButton.Visible = false;
          spinnerPictureBox.Visible = true;
          
          var isOnline = BmoServiceHealthCheck.Instance.ServicesAreAvailable();
          // Folders load first because the activity load needs them to place activities in
          // folders.
          var localFolders = await folderList.LoadOnline(appMngr, ct, isOnline); 

          ct.ThrowIfCancellationRequested();
          // The flag passed after the token is true while file syncing has not finished starting.
          var onlineResult = await activityList.LoadOnline(appMngr.AppUI.AppStrings[17], localFolders, ct, !FileSyncCoordinator.Initialized, isOnline);
          ct.ThrowIfCancellationRequested();

          if (onlineResult.FilesDeletedOnline.Count > 0)
          {
            // Shows a modal list of activities deleted online before the new lists are stored.
            DisplayDeletedActivities(onlineResult.FilesDeletedOnline);
          }

          ct.ThrowIfCancellationRequested();

          folders = localFolders;
          activities = onlineResult.Activities;

          if (currentFolder == ServiceSettings.BmoRootFolderServiceValue)
          {
            // When viewing the root, its ID comes from the downloaded folder list, so the
            // ParentFolderID filter matches the server's IDs instead of the local 0.
            currentFolderID = (localFolders.Find(f => f.Name == ServiceSettings.BmoRootFolderServiceValue)).ID;
          }
        } finally
        {
          spinnerPictureBox.Visible = false;
          onlineActivitiesButton.Visible = true;
        }
      }

      // Runs for both tabs so every redraw starts from the order chosen by isAscending.
      SortData();
    }

    private void SortData()
    {
      if (isAscending)
      {
        // Ties on LastModifiedDate are broken by ascending ID in both orders, so equal dates keep
        // a fixed order between redraws.
        activities = activities.OrderByDescending(a => a.LastModifiedDate).ThenBy(a => a.ID).ToList();

        folders = folders.OrderBy(f => f.Name).ToList();
      }
      else
      {
        activities = activities.OrderBy(a => a.LastModifiedDate).ThenBy(a => a.ID).ToList();

        folders = folders.OrderByDescending(f => f.Name).ToList();
      }
    }

    /// <summary>
    /// Only the selected tab gets green text and a green icon; each icon goes through an ImageList,
    /// which scales it to 50x40 or 50x45 before it is put on the button.
    /// </summary>
    private void SetDisplayMode()
    {
      Bitmap computerImg, bmoImg;

      if (isLocal)
      {
        computerImg = Resources.computer_green;
        bmoImg = Resources.BMO_blue2;

        localActivitiesButton.ForeColor = ColorTranslator.FromHtml(studioGreenColor);
        onlineActivitiesButton.ForeColor = Color.Black;
      }
      else
      {
        computerImg = Resources.computer_blue;
        bmoImg = Resources.BMO_green2;

        localActivitiesButton.ForeColor = Color.Black;
        onlineActivitiesButton.ForeColor = ColorTranslator.FromHtml(studioGreenColor);
      }

      localActivitiesButton.Text = "On This Computer";
      ImageList imgListComputer = new ImageList();
      imgListComputer.Images.Add(computerImg);
      imgListComputer.ImageSize = new Size(50, 40);
      localActivitiesButton.Image = imgListComputer.Images[0];
      localActivitiesButton.ImageAlign = ContentAlignment.TopCenter;
      localActivitiesButton.TextAlign = ContentAlignment.BottomCenter;

      onlineActivitiesButton.Text = "My Evnelia";
      ImageList imgListBmo = new ImageList();
      imgListBmo.Images.Add(bmoImg);
      imgListBmo.ImageSize = new Size(50, 45);
      onlineActivitiesButton.Image = imgListBmo.Images[0];
      onlineActivitiesButton.ImageAlign = ContentAlignment.TopCenter;
      onlineActivitiesButton.TextAlign = ContentAlignment.BottomCenter;
    }

    private void SetSearchEnabled(bool enabled)
    {
      search.Enabled = enabled;
    }

    /// <summary>
    /// Resets to the hint text in gray; isWaterMarkActive true makes the filters treat the box as
    /// empty.
    /// </summary>
    private void ClearSearch()//search textbox 
    {
      isWaterMarkActive = true;

      if (isLocal)
      {
        search.TextBox.Text = isLocalRecent ? searchLocalRecent : searchLocalAll;
      }
      else
      {
        search.TextBox.Text = isOnlineRecent ? searchOnlineRecent : searchOnlineAll;
      }

      search.TextBox.ForeColor = Color.Gray;
    }

    /// <summary>
    /// Rebuilds the visible layout from state: collapses the fixed rows, opens only the ones the
    /// current view needs, then redraws folder tiles and activity controls.
    /// </summary>
    private void UpdateDisplay()
    {
      UpdateRecentDisplay();

      folderLabel.ForeColor = ColorTranslator.FromHtml(studioGreenColor);
      activitiesLabel.ForeColor = ColorTranslator.FromHtml(studioGreenColor);

      // display folder path and folder created info
      backButton.Visible = false;
      // The leading spaces keep the right-aligned text clear of the left-aligned icon within the
      // 100-pixel width.
      refreshButton.Text = "    Refresh";
      refreshButton.Image = refreshImage;
      refreshButton.Width = 100;
      refreshButton.ImageAlign = ContentAlignment.MiddleLeft;
      refreshButton.TextAlign = ContentAlignment.MiddleRight;
      refreshButton.ForeColor = ColorTranslator.FromHtml(studioGreenColor);

      // Every fixed row is collapsed first, so a row opened for the previous view doesn't stay
      // open.
      displayPanel.RowStyles[0].Height = 0;
      displayPanel.RowStyles[1].Height = 0;
      displayPanel.RowStyles[2].Height = 0;
      displayPanel.RowStyles[3].Height = 0;
      displayPanel.RowStyles[4].Height = 0;

      // In All mode inside a subfolder, rows 1 to 4 open as 35, 30, 200 and 30; at the root the
      // Back row stays closed. In Recent mode with no recent activity, only row 0 (40) opens to
      // show the empty message.
      if (IsRecent() == false)
      {
        if (currentFolder != ServiceSettings.BmoRootFolderServiceValue)
        {
          displayPanel.RowStyles[1].Height = 35;
          backButton.Visible = true;
          backButton.Text = "Go Back   |";
          backButton.Image = backArrowImage;
          backButton.ImageAlign = ContentAlignment.MiddleLeft;
          backButton.TextAlign = ContentAlignment.MiddleRight;
          backButton.ForeColor = ColorTranslator.FromHtml(studioGreenColor);
          // The count comes from GetActivityCount, so it includes activities in nested subfolders;
          // for example "Maths (5)".
          folderInfoLabel.Text = string.Format("{0} ({1})", currentFolder, GetActivityCount(currentFolderID).ToString());
        }

        LoadFolderDisplay(folderFlowPanel);
        // The folder heading and tile rows open only when at least one tile passed the filters.
        if (folderFlowPanel.Controls.Count > 0)
        {
          displayPanel.RowStyles[2].Height = 30;
          displayPanel.RowStyles[3].Height = 200;
        }
        displayPanel.RowStyles[4].Height = 30;
      } else if (activities.FindAll(a => a.IsRecent == true).Count == 0)
      {
        displayPanel.RowStyles[0].Height = 40;
      }

      Bitmap sortImg;
      if (isAscending)
      {
        sortImg = Resources.sorting_az;
      }
      else
      {
        sortImg = Resources.sorting_za;
      }

      sortImg.MakeTransparent();
      sortButton.BackgroundImage = sortImg;
      sortButton.Padding = new Padding(5);

      // Redraws the current page of activities and rewrites the count and range labels.
      DisplayActivityControls(activityFlowPanel);

      SetAllContolsFont();
      // Called on every redraw, so newly created controls also get the overlay-hiding mouse
      // handler.
      AssignMouseEvents(this);
    }

    private void UpdateRecentDisplay()
    {
      // The active mode button gets white text on green and the other gets green text on the light
      // background.
      if (IsRecent())
      {
        recentButton.ForeColor = Color.WhiteSmoke;
        recentButton.BackColor = ColorTranslator.FromHtml(studioGreenColor);

        allActivitiesButton.ForeColor = ColorTranslator.FromHtml(studioGreenColor);
        allActivitiesButton.BackColor = Color.WhiteSmoke;
      }
      else
      {
        allActivitiesButton.ForeColor = Color.WhiteSmoke;
        allActivitiesButton.BackColor = ColorTranslator.FromHtml(studioGreenColor);

        recentButton.ForeColor = ColorTranslator.FromHtml(studioGreenColor);
        recentButton.BackColor = Color.WhiteSmoke;
      }
    }

    /// <summary>
    /// Counts activities in the folder and, by recursion, in every folder below it. For example,
    /// folder 5 holds 2 activities and its child folder 8 holds 3, so folder 5 counts 5.
    /// </summary>
    private int GetActivityCount(long folderID)
    {
      int count;

      count = activities.FindAll(a => a.ParentFolderID == folderID).Count();

      foreach (Folder folder in this.folders.FindAll(f => f.ParentFolderID == folderID))
      {
        count += GetActivityCount(folder.ID);
      }

      return count;
    }

    /// <summary>
    /// Adds one tile per direct child of currentFolderID, skipping the folder named like the root;
    /// when a search is active, the name must contain the search text, ignoring case.
    /// </summary>
    private void LoadFolderDisplay(FlowLayoutPanel panel)
    {
      int count = 0;

      panel.Controls.Clear();

      foreach (Folder f in this.folders)
      {
        int activityCount = GetActivityCount(f.ID);

        if (f.Name != ServiceSettings.BmoRootFolderServiceValue)
        {
          if (f.ParentFolderID == currentFolderID)
          {
            if (isWaterMarkActive || f.Name.ToLower().Contains(search.TextBox.Text.ToLower()))
            {
              FolderControl folder = new FolderControl();
              // Each tile's click goes to folderSelected, which navigates into that folder without
              // reloading data.
              folder.folderClicked += new FolderSelectedEvent(folderSelected);
              panel.Controls.Add(folder.Render(f, activityCount));
              count++;
            }
          }
        }
      }

      // Counts only tiles actually added, so a search narrows the number shown.
      folderLabel.Text = string.Format("Folders ({0})", count);
    }

    /// <summary>
    /// Filters activities by tab, recent mode, folder and search text, then pages them and builds
    /// one control per activity left.
    /// </summary>
    private void DisplayActivityControls(FlowLayoutPanel panel)
    {
      // A disposed panel is swapped for a new one so the clear and add calls below don't run on a
      // disposed control.
      if (panel.IsDisposed) panel = new FlowLayoutPanel();
      panel.Controls.Clear();

      // Disposing the old controls releases their handles and event hooks before this render's
      // controls replace them.
      foreach (ActivityControl ctrl in activityControls)
      {
        ctrl.Dispose();
      }
      activityControls.Clear();

      string rootFolder = ServiceSettings.BmoRootFolderServiceValue;
      bool isRootFolder = currentFolder == rootFolder;

      var filteredActivities = activities.AsEnumerable();
      if (isLocal)
      {
        // On the local tab, activities staged for upload (being moved online) are hidden.
        filteredActivities = filteredActivities.Where(x => x.State != ActivityState.UploadStaged);
      }

      if (IsRecent())
      {
        // if this is in Recent, it doesn't need to go through the parent folder checks
        filteredActivities = filteredActivities.Where(x => x.IsRecent);
      }
      else
      {
        // this covers the root folder edge scenarios
        filteredActivities = filteredActivities.Where(x => (isRootFolder && x.ParentFolderName == rootFolder) || (x.ParentFolderID == currentFolderID));
      }

      if (!isWaterMarkActive)
      {
        // Case-insensitive substring match on the activity name; with the hint active, no text
        // filter applies.
        filteredActivities = filteredActivities.Where(x => x.Name.ToLower().Contains(search.TextBox.Text.ToLower()));
      }

      // Example: with pageSize 20 and 45 activities, page 3 skips 40 and takes 20, so 5 controls
      // show and the range reads 41-45.
      totalCount = filteredActivities.Count();
      if (pageSize > 0 && totalCount > pageSize)
      {
        filteredActivities = filteredActivities.Skip((page - 1) * pageSize).Take(pageSize);
        ShowPaginationControls();
      } 
      else
      {
        HidePaginationControls();
      }

      foreach (Activity a in filteredActivities)
      {
        ActivityControl activity = new ActivityControl(a);

        activity.resyncCheckEvent += HandleActivityResyncEvent;
        activity.downloadClicked += HandleDownloadActivityClick;
        activity.editClicked += EditActivity;
        activity.playClicked += PlayActivity;
        activity.moveClicked += MoveActivity;

        activityControls.Add(activity);
      }

      // All controls are added in one AddRange before lazy init, so IsChildVisible can see where
      // each one is placed.
      panel.Controls.AddRange(activityControls.ToArray());

      // Only controls visible in the panel build their inner content now; the rest wait for
      // scroll, wheel or resize.
      LazyInitActivityControls();

      activitiesLabel.Text = string.Format("Activities ({0})", totalCount);
      // Both ends are capped at totalCount; with no matches the range reads 0-0.
      var pageRangeStart = Math.Min((page - 1) * pageSize + 1, totalCount);
      var pageRangeEnd = Math.Min((page - 1) * pageSize + pageSize, totalCount);
      lblPageRange.Text = string.Format("{0}-{1}", pageRangeStart, pageRangeEnd);
      lblPageTotal.Text = totalCount.ToString();
    }

    /// <summary>
    /// Hooks MouseEnter on the control and all its descendants, but doesn't go inside
    /// activityFlowPanel, so the activity controls themselves get no handler while the panel does.
    /// </summary>
    private void AssignMouseEvents(Control control)
    {
      control.MouseEnter += OnMouseEnter;

      if (control.Name != "activityFlowPanel")
      {
        foreach (Control childControl in control.Controls)
        {
          AssignMouseEvents(childControl);
        }
      }
    }

    /// <summary>
    /// Builds an RTF message listing the affected names in bold, comma separated, and shows it
    /// modally.
    /// </summary>
    private void DisplayDeletedActivities(List<string> moveList)
    {
      string title = "Activities deleted from your online account";
      var message = new RtfBuilder();
      message.AppendLine("Downloaded activities were deleted from your Evnelia Online account.We've made the listed backup copies available under On This Computer. You can go to your Evnelia Studio Projects folder to rename or delete them.");
      message.AppendLine(string.Empty);
      message.AppendBold(string.Join(", ", moveList));

      var deleteDialog = new BaseMessageDialog(title, message.ToRtf(), "Ok", string.Empty, 800, 300);
      deleteDialog.ShowModal(this);
    }

    /// <summary>
    /// Async void bridge so the activity control's download event can await DownloadActivity.
    /// </summary>
    private async void HandleDownloadActivityClick(long activityId)
    {
      await DownloadActivity(activityId);
    }

    /// <summary>
    /// After the modal closes, its flags choose one of three steps: reload everything, open the
    /// fresh online copy in the editor, or mark only the matching control as current.
    /// </summary>
    private async Task DownloadActivity(long activityId)
    {
      var currentActivity = activities.Find(a => a.ID == activityId);
      using (var downloadModal = new DownloadModal(appMngr, currentActivity, folders))
      { 
        downloadModal.ShowModal(this);
        if (downloadModal.RefreshActivities)
        {
          // The launch request is cleared before the reload so it isn't handled again.
          appMngr.ClearBmoEditActivityRequest();
          await LoadDisplay(true, true, false, true);
        }
        else if (downloadModal.EditActivity)
        {
          var activityList = new ActivityList(appMngr, recentProjects);
          // Online data is loaded again so the editor gets the activity's latest state and path.
          var defaultActivity = (await activityList.LoadOnline(appMngr.AppUI.AppStrings[17], folders, CancellationToken.None, true, null)).Activities.FirstOrDefault(x => x.ID == activityId);
          if (defaultActivity != null)
          {
            EditActivity(defaultActivity);
          }
        }
        else if (downloadModal.ActivityDownloaded)
        {
          // Matched by FullName and updated in place, which avoids a full reload after a simple
          // download.
          var control = activityControls.Find(a => a.FullName == currentActivity.FullName);
          if (control != null)
          {
            control.State = ActivityState.OnlineCurrent;
            control.AddControls(true);
          }
        }
      }
    }

    /// <summary>
    /// Moves a local activity file into the online folder and queues its upload; offline, it shows
    /// the offline dialog and calls itself again on OK.
    /// </summary>
    private async void MoveActivity(long activityId)
    {
      var activity = activities.Find(a => a.ID == activityId);

      if (BmoServiceHealthCheck.Instance.ServicesAreAvailable() != ServicesStatus.Online)
      {
        UpdateOfflineMessage();
        if (ShowOfflineDialog() == DialogResult.OK)
        {
          // Try again
          MoveActivity(activityId);
        }
        return;
      } else
      {
        string title = "Move activity to Evnelia Online";
        // Moving to My Evnelia turns the activity into an online file
        string message = "Do you want to move your activity to Evnelia Online? Doing so will move your activity under My Evnelia and turn your activity into an online file. Once your activity has successfully uploaded you will be notified in the notifications panel.";

        using (var confirmMoveDialog = new BaseMessageDialog(title, message, "Move Activity", "Cancel", 700, 272))
        { 
          confirmMoveDialog.ShowModal(this);

          if (confirmMoveDialog.DialogResult == DialogResult.OK)
          {
            if (!ServiceSettings.IsUserLoggedIn)
            {
              var browserLogin = new BrowserLogin(appMngr);
              // A sign-in that falls back to local shows the offline dialog; OK there starts the
              // move again from the start.
              if (await browserLogin.Login() == LoginRequiredResult.SwitchToLocal)
              {
                // The sign-in switched to local: the offline dialog says so, and OK there starts the move again
                if (ShowOfflineDialog() == DialogResult.OK)
                {
                  MoveActivity(activityId);
                }
                return;
              }

            }

            // The move goes on for a signed-in user only
            if (ServiceSettings.IsUserLoggedIn)
            { 
              var fileInfo = new FileInfo(activity.FullName);

              if (fileInfo.Exists)
              {
                // A unique name in the online directory keeps the move from overwriting a file
                // already there.
                var moveFilename = DashboardHelper.GenerateUniqueFileName(ServiceSettings.BmoRootOnlineDirectory, activity.Name, fileInfo.Extension);

                // The file is moved before the upload is registered; the catch below moves it back
                // if registering fails.
                File.Move(activity.FullName, moveFilename);

                // The form may have been disposed during the awaited dialog or login, so the panel
                // is touched only while its handle still exists.
                if (this.IsHandleCreated)
                {
                  // Looked up by the old path, which the activity and its control still carry.
                  var control = activityControls.Find(x => x.FullName == activity.FullName);

                  if (control != null)
                  {
                    activityFlowPanel.Controls.Remove(control);
                  }
                }

                try
                { 
                  // UploadStaged hides the activity on the local tab at the next redraw.
                  activity.State = ActivityState.UploadStaged;

                  FileSyncCoordinator.AddAppMngr(appMngr);
                  var uploadManager = await FileSyncCoordinator.AddUploadManager(Path.GetFileName(moveFilename), ServiceSettings.BmoRootOnlineDirectory);
                  uploadManager.UserTriggered = true;
                  // The upload starts here only when its manager is still Pending.
                  if (uploadManager.Status == UploadFileProcessStatus.Pending)
                  {
                    await FileSyncCoordinator.StartUpload(uploadManager);
                  }
                }
                catch
                { 
                  // exception in adding upload manager
                  File.Move(moveFilename, activity.FullName);

                  if (this.IsHandleCreated)
                  {
                    await LoadDisplay(true, false, false, true);
                  }
                }
              }
            }
          }
        }
      } 
    }

    /// <summary>
    /// For an activity whose online copy is newer, a download manager is created before the choice
    /// dialog; Cancel and Edit remove it, while Download keeps it for DownloadActivity. Every other
    /// state opens the editor directly.
    /// </summary>
    private void EditActivity(Activity activity)
    {
      if (activity.State == ActivityState.OnlineNewer)
      {
        // make sure a new download isn't already in progress
        if (FileSyncCoordinator.GetDownloadManagerForActivity(activity.ID) == null)
        {
          using (var onlineNewer = new OnlineNewerMessageDialog(800, 275))
          { 
            var manager = FileSyncCoordinator.AddDownloadManager(activity.ID, activity.Name, activity.FullName, activity.LastModifiedDate);

            onlineNewer.ShowModal(this);
            if (onlineNewer.DialogResult == DialogResult.Cancel)
            {
              FileSyncCoordinator.RemoveDownloadManager(manager); // may or may not be started.
              return;
            }
            else if (onlineNewer.DownloadEditResponse == DownloadEditResponse.Download)
            {
              // intentionally not killing manager... It was setup as determined by view model
              DownloadActivity(activity.ID).DoNotWait();
              return;
            }
            else if (onlineNewer.DownloadEditResponse == DownloadEditResponse.Edit)
            {
              FileSyncCoordinator.RemoveDownloadManager(manager); // may or may not be started.
              //hacked in...never do OnlineNewer state in edit     
              OnProjectEdit(activity.FullName, activity.Name);

              return;
            }
          }
        }
      }

      //normal edit activity
      OnProjectEdit(activity.FullName, activity.Name);
    }

    /// <summary>
    /// Looks the activity up in the current list and edits it only when it has a path.
    /// </summary>
    private void EditActivity(long activityId)
    {
      var activity = activities.Find(a => a.ID == activityId);
      if (activity.FullName != null)
      {
        EditActivity(activity);
      }
    }

    private void PlayActivity(Activity activity)
    {
      OnProjectPlay(activity.FullName, activity.Name);
    }

    /// <summary>
    /// Same lookup as the edit overload, then raises OnProjectPlay with the path and name.
    /// </summary>
    private void PlayActivity(long activityId)
    {
      var activity = activities.Find(a => a.ID == activityId);
      if (activity.FullName != null)
      {
        PlayActivity(activity);
      }
    }

    /// <summary>
    /// Reloads the online list to get this activity's current state. A matching control is updated
    /// in place; otherwise, including ID 0, the whole display reloads.
    /// </summary>
    private async void HandleActivityResyncEvent(long activityId)
    {
      var activityList = new ActivityList(appMngr, recentProjects);

      var onlineResult = await activityList.LoadOnline(appMngr.AppUI.AppStrings[17], folders, CancellationToken.None, true, null);
      var syncCheckActivity = onlineResult.Activities.FirstOrDefault(x => x.ID == activityId);

      if (syncCheckActivity != null && activityId != 0)
      {
        var control = activityControls.Find(a => a.FullName == syncCheckActivity.FullName);

        if (control != null)
        {
          control.State = syncCheckActivity.State;
          control.AddControls(true);

          return;
        }
      }

      await LoadDisplay(true, true, false, true);
    }

    // determines if switch to online with InitialOnlineActivityIDExists() because of an argument in the form of:
    // 'Studio.exe BmoEditActivityRequest-[studio version #]-[user id]-[activity id]'
    private bool InitialOnlineActivityIDExists()
    {
      // True when the pending activity ID converts to a non-empty string.
      var bmoRequest = appMngr.DownloadActivityID;
      return (string.IsNullOrEmpty(Convert.ToString(bmoRequest)) ? false : true);
    }

    // attempt to handle an initial online activity request if not in editor
    public async Task ExternalHandleInitialOnlineActivity(bool isInEditor)
    {
      // don't open dashboard if opening editor
      if (isInEditor || isModeChanging) 
      {
        return;
      }
      isModeChanging = true;

      isLocal = false; // force online tab
      currentFolder = ServiceSettings.BmoRootFolderServiceValue;
      currentFolderID = 0;

      await LoadDisplay(true, true, true, true);
      await HandleInitialOnlineActivity();
      isModeChanging = false;      
    }

    // attempt to handle an initial online activity request
    private async Task HandleInitialOnlineActivity()
    {
      string messageTitle = string.Empty;
      string messageText = string.Empty;

      // No stored user ID means sign-in is needed; any result but SwitchToOnline reports the error
      // and falls back to the local tab.
      if (appMngr.GetBmoUserID() == null)
      {
        BrowserLogin browserLogin = new BrowserLogin(appMngr);
        LoginRequiredResult loginResult = await browserLogin.Login();
        if (loginResult != LoginRequiredResult.SwitchToOnline)
        {
          messageTitle = "You Must Be Online";
          messageText = "To download and modify an online activity you must first be online and logged in.";
          appMngr.NotificationMngr.AddNotification(NotificationType.Error, messageTitle, messageText);

          BaseMessageDialog dialog = new BaseMessageDialog(messageTitle, messageText, string.Empty, "Cancel", 828, 290);
          dialog.ShowDialog();

          appMngr.ClearBmoEditActivityRequest();
          // Cleared before the click call so localActivitiesButton_Click's guard lets the switch
          // to local through.
          isModeChanging = false;
          localActivitiesButton_Click(null, null);
          return;
        }
      }

      // load online activities to check 
      await LoadData(CancellationToken.None);
      var targeActivity = activities.Find(activities => activities.ID == appMngr.DownloadActivityID);
      // A user mismatch is checked first, so its message wins even when the activity is also
      // missing.
      if (appMngr.DownloadActivityUserID != appMngr.GetBmoUserID())
      {
        messageTitle = "User ID does not match";
        messageText = $"The Evnelia Online User ID does not match the Evnelia Studio User ID that is currently signed in. Activity ID: {appMngr.DownloadActivityID} cannot be downloaded.";
      }
      else if (targeActivity == null)      
      {
        messageTitle = "Activity does not exist";
        messageText = $"Activity ID: {appMngr.DownloadActivityID} does not exist in your list of online activities. The Activity cannot be downloaded.";
      } 

      if (messageTitle != string.Empty)
      {
        appMngr.ClearBmoEditActivityRequest();
        appMngr.NotificationMngr.AddNotification(NotificationType.Error, messageTitle, messageText);

        BaseMessageDialog dialog = new BaseMessageDialog(string.Empty, messageText, string.Empty, "Cancel", 828, 290);
        dialog.ShowDialog();
        // Redraws from the lists already loaded, with no new fetch.
        await LoadDisplay(false, false, false, true);
      }
      else
      { 
        // passed user and activity id test

        // open the activity if it exists
        if (File.Exists(targeActivity.FullName))
        { 
          EditActivity(targeActivity.ID);
        }
        else
        {
          await DownloadActivity(targeActivity.ID);
        }
        appMngr.ClearBmoEditActivityRequest();
      }
    }

    /// <summary>
    /// Builds inner content only for controls IsChildVisible reports as visible; scroll, wheel,
    /// resize and each redraw call it again.
    /// </summary>
    private void LazyInitActivityControls()
    {
      foreach (ActivityControl ctl in this.activityFlowPanel.Controls)
      {
        if (IsChildVisible(ctl))
        {
          ctl.InitControls();
        }
      }
    }

    /// <summary>
    /// Tests the four corners of the child in its parent's client coordinates; if the parent
    /// reports the child under any corner, it counts as visible. For example, a 200x150 control
    /// whose top is at y 400 in a 293-pixel-high panel hits on no corner.
    /// </summary>
    public bool IsChildVisible(Control child)
    {
      Control p = child.Parent;
      var loc = p.PointToClient(child.PointToScreen(Point.Empty));
      if (p.GetChildAtPoint(loc) == child) return true;
      if (p.GetChildAtPoint(new Point(loc.X + child.Width - 1, loc.Y)) == child) return true;
      if (p.GetChildAtPoint(new Point(loc.X, loc.Y + child.Height - 1)) == child) return true;
      if (p.GetChildAtPoint(new Point(loc.X + child.Width - 1, loc.Y + child.Height - 1)) == child) return true;
      return false;
    }

    /// <summary>
    /// The sync-started event is handled through SafeInvoke; only the first control with a matching
    /// ID is updated before returning.
    /// </summary>
    private void FileMonitorService_FileSyncStartedEvent(long activityId, FileSyncType syncType)
    {
      this.SafeInvoke(() =>
        {
          foreach (ActivityControl control in activityControls)
          {
            // An upload start sets the control to UploadInProgress; a download start sets
            // UploadStaged. Either way the control rebuilds its inner controls.
            if (control.ActivityID == activityId && syncType == FileSyncType.Upload) // sync-up
            {
              control.Activity.State = ActivityState.UploadInProgress;
              control.AddControls(true);

              return;
            }
            else if (control.ActivityID == activityId && syncType == FileSyncType.Download) // sync-down
            {
              control.Activity.State = ActivityState.UploadStaged;
              control.AddControls(true);

              return;
            }
          }
        });
    }

    /// <summary>
    /// Acts only when the online tab is showing and no mode change is running. It then resets the
    /// folder and pager and reloads local data.
    /// </summary>
    private async void localActivitiesButton_Click(object sender, EventArgs e)
    {
      // ignore clicks when already loading.
      if (isLocal == false && !isModeChanging)
      {
        isModeChanging = true;
        isLocal = true;
        currentFolder = ServiceSettings.BmoRootFolderServiceValue;
        currentFolderID = 0;
        ResetPaginationControls();

        await this.LoadDisplay(true, true, true, true);
        isModeChanging = false;
      }
    }

    /// <summary>
    /// Switches to the online tab, signing in through the browser first unless SSO already holds a
    /// session; a failed or throwing sign-in goes through the offline dialog, whose result decides
    /// whether to load online.
    /// </summary>
    private async void onlineActivitiesButton_Click(object sender, EventArgs e)
    {
      // ignore clicks when already loading.
      if (isLocal && !isModeChanging)
      {
        // The mode flips to online and the mode change starts before login, so a failed login that
        // falls back through ShowOfflineMessageAndReload sees the online state and shows its dialog.
        isLocal = false;
        isModeChanging = true;
        // False once the dialog has reloaded (Try Again) or gone back to the local tab.
        bool loadOnline = true;

        if (!appMngr.IsUserLoggedInToSSO())
        {
          try
          {
            BrowserLogin browserLogin = new BrowserLogin(appMngr);
            var loginResult = await browserLogin.Login();
            if (loginResult != LoginRequiredResult.SwitchToOnline)
            {
              loadOnline = await ShowOfflineMessageAndReload();
            }
          } catch(Exception)
          {
            // An exception during sign-in is handled the same way as a sign-in that didn't switch
            // online.
            loadOnline = await ShowOfflineMessageAndReload();
          }
        }

        if (loadOnline)
        {
          // might need to start the load process over because the user logged into a different BMO account
          currentFolder = ServiceSettings.BmoRootFolderServiceValue;
          ResetPaginationControls();

          await LoadDisplay(true, true, true, true);
        }
        // Cleared on every path through this handler once the switch is done.
        isModeChanging = false;
      }
    }

    /// <summary>
    /// Reloads the current tab from the root folder, with the search cleared.
    /// </summary>
    private async void refreshButton_Click(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        currentFolder = ServiceSettings.BmoRootFolderServiceValue;
        ResetPaginationControls();

        await LoadDisplay(true, true, true, true);
      }
    }

    /// <summary>
    /// Recent mode filters the lists already loaded by IsRecent, so it redraws without a fetch; on
    /// the local tab the folder ID also goes back to the local root 0.
    /// </summary>
    private async void recentButton_Click(object sender, EventArgs e)
    {
      if (isLocal == true)
      {
        currentFolderID = 0;
        isLocalRecent = true;
      }
      else
      {
        isOnlineRecent = true;
      }

      currentFolder = ServiceSettings.BmoRootFolderServiceValue;
      ResetPaginationControls();

      UpdateRecentDisplay();
      await LoadDisplay(false, false, true, true);
    }

    /// <summary>
    /// All mode redraws without a fetch; on the online tab it starts at the downloaded root
    /// folder's ID when that folder is in the list.
    /// </summary>
    private async void allActivitiesButton_Click(object sender, EventArgs e)
    {
      if (isLocal == true)
      {
        isLocalRecent = false;
      }
      else
      {
        isOnlineRecent = false;
        // new call removed fullpath
        var rootFolder = folders.Find(f => f.Name == ServiceSettings.BmoRootFolderServiceValue);
        if (rootFolder != null)
        {
          currentFolderID = rootFolder.ID;
        }
      }

      ResetPaginationControls();

      UpdateRecentDisplay();
      await LoadDisplay(false, false, true, true);
    }

    /// <summary>
    /// Reverses the order of the lists in memory and redraws without reloading or clearing the
    /// search.
    /// </summary>
    private async void sortButton_Click(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        isAscending = !isAscending;
        ResetPaginationControls();

        SortData();
        await LoadDisplay(false, false, false, true);
      }
    }

    /// <summary>
    /// On focus the hint is removed and black text begins, so the filters start using the box
    /// content.
    /// </summary>
    private void searchTextBox_Enter(object sender, EventArgs e)
    {
      if (isWaterMarkActive == true)
      {
        isWaterMarkActive = false;
        search.TextBox.Text = "";
        search.TextBox.ForeColor = Color.Black;
      }
    }

    /// <summary>
    /// On leaving an empty box the hint for the current tab and mode comes back and filtering
    /// stops.
    /// </summary>
    private void searchTextBox_Leave(object sender, EventArgs e)
    {
      if ((isWaterMarkActive == false) && String.IsNullOrEmpty(search.TextBox.Text))
      {
        isWaterMarkActive = true;
        if (isLocal)
        {
          search.TextBox.Text = isLocalRecent ? searchLocalRecent : searchLocalAll;
        }
        else
        {
          search.TextBox.Text = isOnlineRecent ? searchOnlineRecent : searchOnlineAll;
        }
        search.TextBox.ForeColor = Color.Gray;
      }
    }

    /// <summary>
    /// Each key release goes back to page one and redraws, filtering the lists already loaded;
    /// nothing is fetched.
    /// </summary>
    private async void searchTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      ResetPaginationControls();
      await LoadDisplay(false, false, false, true);
    }
    /// <summary>
    /// Tile clicks only change the folder state and redraw, with the search cleared; the data stays
    /// as loaded.
    /// </summary>
    private async void folderSelected(string folderName, long folderID)
    {
      currentFolder = folderName;
      currentFolderID = folderID;

      ResetPaginationControls();
      await LoadDisplay(false, false, true, true);
    }

    /// <summary>
    /// Goes up to the parent of the current folder; when the current ID isn't in the folder list,
    /// such as the local root 0, nothing happens.
    /// </summary>
    private async void backButton_Click(object sender, EventArgs e)
    {
      Folder folder;

      folder = folders.Find(f => f.ID == currentFolderID);

      if (folder != null)
      {
        currentFolderID = folder.ParentFolderID.Value;
        currentFolder = folder.ParentFolderName;
        ResetPaginationControls();
        await LoadDisplay(false, false, true, true);
      }
    }

    private void newButton_Click(object sender, EventArgs e)
    {
      // CeateNew
      OnNewProject();
    }

    private void openButton_Click(object sender, EventArgs e)
    {
      OnOpenProject(); // BrowseForProject
    }

    #region Pagination
    /// <summary>
    /// Moves one page back and redraws that page from the lists in memory, then refreshes the pager
    /// buttons.
    /// </summary>
    private void prevPage_Click(object sender, EventArgs e)
    {
      if (page > 0)
      {
        page--;
        DisplayActivityControls(activityFlowPanel);
      }
      UpdatePagerControlsEnabled();
    }

    /// <summary>
    /// Moves forward only when pages remain: with page 2, pageSize 20 and 45 items, 40 &lt; 45, so
    /// page 3 is shown.
    /// </summary>
    private void nextPage_Click(object sender, EventArgs e)
    {
      if (page * pageSize < totalCount)
      {
        page++;
        DisplayActivityControls(activityFlowPanel);
      }
      UpdatePagerControlsEnabled();
    }

    /// <summary>
    /// Example: on page 3 of 45 items with pageSize 20, 60 &lt; 45 is false, so Next is disabled
    /// and Previous is enabled.
    /// </summary>
    private void UpdatePagerControlsEnabled()
    {
      btnPrevPage.Enabled = page > 1;
      btnNextPage.Enabled = page * pageSize < totalCount;
    }

    /// <summary>
    /// Shows the pager and goes back to page one only when paging is on and the last totalCount is
    /// over one page; otherwise it hides the pager.
    /// </summary>
    private void ResetPaginationControls()
    {
      if (pageSize <= 0 || totalCount <= pageSize)
      {
        HidePaginationControls();
      } 
      else
      {
        page = 1;
        ShowPaginationControls();
      }
    }

    private void HidePaginationControls()
    {
      btnNextPage.Visible = false;
      btnPrevPage.Visible = false;
      lblPageShowing.Visible = false;
      lblPageRange.Visible = false;
      lblPageOf.Visible = false;
      lblPageTotal.Visible = false;
    }

    /// <summary>
    /// Sets the enabled state first, so the buttons never appear briefly with stale enablement.
    /// </summary>
    private void ShowPaginationControls()
    {
      UpdatePagerControlsEnabled();
      btnNextPage.Visible = true;
      btnPrevPage.Visible = true;
      lblPageShowing.Visible = true;
      lblPageRange.Visible = true;
      lblPageOf.Visible = true;
      lblPageTotal.Visible = true;
    }
    #endregion

    /// <summary>
    /// If the user is Sed Card 106 capable and logged into Evnelia Online then a new token has been provided prior
    /// to the token expiring.
    /// </summary>
    /// <param name="e"></param>
    private void TokenRefreshed(AccessTokenRefreshedEventArgs e)
    {
      appMngr.SetAccessToken(e.AccessToken);
      appMngr.SetIdentityToken(e.IdentityToken);
      appMngr.SetRefreshToken(e.RefreshToken);
      appMngr.SetBmoUserID(ServiceSettings.BmoUserId);
    }

    /// <summary>
    /// A request refused even after a token refresh: the user is asked to sign in again, and the
    /// request goes on after it.
    /// </summary>
    private Task<LoginRequiredResult> LoginRequired()
    {
      return new BrowserLogin(appMngr).Login();
    }

    /// <summary>
    /// Turns scrolling off while minimized; on restore it turns scrolling back on and re-runs lazy
    /// init, since the set of visible controls may have changed.
    /// </summary>
    private void Dashboard_Resize(object sender, EventArgs e)
    {
      if (this.WindowState == FormWindowState.Minimized)
      {
        folderFlowPanel.AutoScroll = false;
        activityFlowPanel.AutoScroll = false;
      } else
      {
        folderFlowPanel.AutoScroll = true;
        activityFlowPanel.AutoScroll = true;
        LazyInitActivityControls();
      }
    }

    #region Mouse Events
    /// <summary>
    /// Any hooked control the pointer enters hides every open activity overlay and clears its flag.
    /// </summary>
    protected virtual void OnMouseEnter(object sender, EventArgs e)
    {
      List<ActivityControl> overlays = activityControls.FindAll(a => a.overlayVisible == true);

      foreach (ActivityControl control in overlays)
      {
        control.overlayVisible = false;
        control.HideOverlay();
      }
    }

    private void ActivityFlowPanel_MouseWheel(object sender, MouseEventArgs e)
    {
      LazyInitActivityControls();
    }

    private void ActivityFlowPanel_Scroll(object sender, ScrollEventArgs e)
    {
      LazyInitActivityControls();
    }
    #endregion

    /// <summary>
    /// Health status changes only move the banner and panels; no data is reloaded.
    /// </summary>
    private void ServicesStatusChanged(ServicesStatusChangedEventArgs args)
    {
      UpdateOfflineMessage();
    }

    /// <summary>
    /// Removes every handler hooked onto shared objects and events so they stop calling this form
    /// once it is disposed, and frees the thumbnails.
    /// </summary>
    private void Dashboard_Disposed(object sender, EventArgs e)
    {
      DisposeOfActivityThumbnails();

      bmoServiceHealthCheck.ServicesStatusChanged -= ServicesStatusChanged;

      RefreshToken.accessTokenRefreshed -= new AccessTokenRefreshedEvent(TokenRefreshed);
      HttpService.Instance.loginRequired -= LoginRequired;

      FileMonitorService.FileSyncStartedEvent -= FileMonitorService_FileSyncStartedEvent;
      _loadingCancellationTokenSource?.Cancel();
    }

    /// <summary>
    /// Disposes each thumbnail and nulls the reference, so nothing tries to draw an
    /// already-disposed image.
    /// </summary>
    private void DisposeOfActivityThumbnails()
    {
      if (activities != null)
      {
        foreach (var activity in activities)
        {
          activity.Thumbnail?.Dispose();
          activity.Thumbnail = null;
        }
      }
    }
  }
}
