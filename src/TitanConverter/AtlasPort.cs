/*
 * Converts Evnelia board files (.bm2) and packages (.zbp or .zip) into pages of an MpsProject. It
 * also holds the helpers that rewrite Titan text, variables and system variables into Atlas
 * expressions and markup. A caller picks files through GetBoardPathList or the recent-file
 * setting; Import then records them as recent and ExportPlus runs worker_DoWork, either on a
 * BackgroundWorker behind a modal ProgressForm or directly on the calling thread. worker_DoWork
 * unpacks any package to a temporary folder, sorts the boards, maps each to a page path, collects
 * popups, exports global macros for every board, and only then exports each page. The block list
 * and the current board, page, atom and button properties are shared state for the conversion
 * steps, and warnings gathered along the way are shown once the import ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using ProjectSys;
using PelteMex.Atom;
using PelteMex.AppManager;
using PelteMex.LWData;
using System.Xml.Serialization;
using System.Xml.Schema;
using PelteMex.AseCore.Engine;

namespace PelteMex.TitanConverter
{
    public partial class AtlasPort
    {
        //If the simple algorithm finds text, it asumes it's fixed length.
        //So we need to calculate the width and height.
        //(Actually, Titan seems to have an arbitrary length limit.)
        public const double TextWidthFactor = 0.15;
        public const double TextHeightFactor = 0.15;
        public const UInt16 UnknownID = 0;  //unknown id gets replaced later with unique id
        public const int ExplosionLimit = 15; //limit the number of buttons we create in a column
        /// <summary>
        /// Passed unchanged alongside every message raised through ProgressHandler; nothing here
        /// assigns it, so it stays null unless a caller sets it.
        /// </summary>
        public string correlationID;

        /// <summary>
        /// Set by ResetScale before each board is analysed or exported, and passed to
        /// RecalculateViewCoordinates, so every board is converted with the same fixed factor.
        /// </summary>
        public double Scale { get; set; }
        public int FidelityLevel { get; set; }
        public int SymbolateFidelityLevel { get; set; }
        public int WarningThreshold { get; set; }
        /// <summary>
        /// Filled by AddWarning during conversion and filtered by level in ShowWarnings when
        /// ExportPlus finishes, unless running as a console app.
        /// </summary>
        public List<AtlasWarning> WarningList { get; set; }
        public List<string> BoardPathList { get; set; }
        /// <summary>
        /// When true, progress goes to the console instead of a BackgroundWorker, ExportPlus never
        /// shows the progress form, and the warning dialog is skipped.
        /// </summary>
        public bool IsConsoleApp = false;

        /// <summary>
        /// Updated as each board is mapped, scanned and exported, so the error handler in
        /// worker_DoWork can name the board that was in progress when an exception escaped.
        /// </summary>
        public string CurrentBoardPath { get; set; }
        /// <summary>
        /// Used as a stack of the Titan blocks currently open: the last entry is the innermost
        /// block, read by BlockTail and the properties below. It starts empty in the constructor.
        /// </summary>
        public List<TitanBlockEnum> TitanBlockList { get; set; }
        public MpsProject ParentProject { get; set; }
        public MpsProject TitanProject { get; set; }
        public MainWindow LocalMainWindow { get; set; }
        public MpsMediaCacheManager LocalMediaManager { get; set; }
        public Page CurrentAtlasPage { get; set; }
        public PelteMex.Atom.Atom CurrentAtlasAtom { get; set; }
        public AtomOpen CurrentAtlasParent { get; set; }
        public PelteMex.Atom.Button CurrentAtlasButton { get; set; }
        public bool AllowLayoutCoercion { get; set; }
        /// <summary>
        /// Maps each board file path to the page path built for it by EstablishPath; keys are the
        /// paths exactly as they appear in the board list, and adding the same path twice throws.
        /// </summary>
        public Dictionary<string, string> PageDictionary { get; set; }
        public Dictionary<string, string> SymbolDictionary { get; set; }
        public Dictionary<string, string> AudioDictionary { get; set; }
        public Dictionary<string, string> VideoDictionary { get; set; }
        public Dictionary<string, string> TextDictionary { get; set; }
        public Dictionary<string, bool> EmbeddedVariableDictionary { get; set; }
        public bool NeedsVariableRefresh { get; set; }
        public TitanSnapbackEnum SnapbackMethod { get; set; }
        /// <summary>
        /// Folder that board paths are made relative to in EstablishPath: the temporary expansion
        /// folder for a package, otherwise the directory of the first board in the list as passed
        /// in.
        /// </summary>
        public string TitanHomeFolderPath { get; set; }
        /// <summary>
        /// Page-path prefix for imported boards: the full path name of the new relative project, or
        /// an empty string when importing into an existing project or when that path is the root
        /// "\".
        /// </summary>
        public string AtlasHomeFolder { get; set; }
        public bool UseGlobalMacros { get; set; }
        public bool UseProjectVariables { get; set; }
        public bool ExportingBitmaps { get; set; }
        public bool ExportingMetafiles { get; set; }

        /// <summary>
        /// Raised by OnProgress for every progress message, with correlationID as the second
        /// argument.
        /// </summary>
        public event ProgressEventHandler ProgressHandler;
        protected virtual void OnProgress(string message)
        {
            // Needed because no handler has to be attached, and invoking a null delegate would
            // throw NullReferenceException on the first progress message.
            if (ProgressHandler != null)
            {
                ProgressHandler(message, correlationID);
            }
        }
        /// <summary>
        /// True while at least one Titan block is open in TitanBlockList.
        /// </summary>
        public bool InAnyBlock { get { return TitanBlockList.Count > 0; } }

        public TitanBlockEnum BlockTail
        {
            get
            {
                // Returns the innermost open block, or TitanBlockEnum.Null when the stack is
                // empty, so callers never index an empty list.
                if (TitanBlockList.Count > 0)
                    return TitanBlockList[TitanBlockList.Count - 1];
                else
                    return TitanBlockEnum.Null;
            }
        }

        public bool InDangerousBlock
        {
            get
            {
                // Only the two random-block kinds count, and only when one of them is innermost:
                // if another block is open inside a random block, the result is false.
                if (BlockTail == TitanBlockEnum.RandomWithoutOption ||
                    BlockTail == TitanBlockEnum.RandomWithOption)
                    return true;
                else
                    return false;
            }
        }

        public bool InOptionBlock
        {
            get
            {
                // Narrower than InDangerousBlock: true only when the innermost block is
                // RandomWithOption.
                if (BlockTail == TitanBlockEnum.RandomWithOption)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Builds an importer with empty dictionaries, an empty block stack and an empty warning
        /// list, then creates the host window for parentProject before storing it.
        /// </summary>
        public AtlasPort(MpsProject parentProject, AppMngr appManager)
        {
            TitanBlockList = new List<TitanBlockEnum>();
            ExportingBitmaps = true;
            ExportingMetafiles = true;
            AllowLayoutCoercion = true;
            WarningThreshold = 5;
            FidelityLevel = 99;
            SymbolateFidelityLevel = 25;
            UseGlobalMacros = false;
            UseProjectVariables = false;
            WarningList = new List<AtlasWarning>();
            PageDictionary = new Dictionary<string, string>();
            SymbolDictionary = new Dictionary<string, string>();
            AudioDictionary = new Dictionary<string, string>();
            VideoDictionary = new Dictionary<string, string>();
            TextDictionary = new Dictionary<string, string>();
            EmbeddedVariableDictionary = new Dictionary<string, bool>();

            CreateMainWindow(appManager, parentProject);
            ParentProject = parentProject;
            WarningThreshold = LWDataManager.Settings.GetInteger("ConverterWarningThreshold", 5);
            FidelityLevel = LWDataManager.Settings.GetInteger("ConverterFidelityLevel", 0);
            SymbolateFidelityLevel = LWDataManager.Settings.GetInteger("ConverterSymbolateFidelityLevel", 50);
            // These fixed values replace the ones just read from settings, so every new importer
            // starts with threshold 5, fidelity 0 and symbolate fidelity 50.
            WarningThreshold = 5;
            FidelityLevel = 0;
            SymbolateFidelityLevel = 50;
        }

        /// <summary>
        /// With either argument null, LocalMainWindow and LocalMediaManager both stay null, so the
        /// importer can be built without an application. Otherwise a MainWindow is made over the
        /// project's data manager and the app's script engine, hosted by a NullMainWndHost around
        /// the app's main form, and its media manager is kept.
        /// </summary>
        public void CreateMainWindow(AppMngr appManager, MpsProject parentProject)
        {
            if (appManager == null || parentProject == null)
            {
                LocalMainWindow = null;
                LocalMediaManager = null;
                return;
            }

            LocalMainWindow =
                new MainWindow(appManager,
                    new MpsContext((MpsManager)parentProject.DataManager, appManager.ScriptEngine, null),
                    new NullMainWndHost(appManager.AppUI.GetWindowsForm()));
            LocalMediaManager = LocalMainWindow.MediaManager;
        }

        /// <summary>
        /// Get the selection of Evnelia boards.
        /// </summary>
        /// <param name="validateSelections"></param>
        /// <returns></returns>
        public static List<string> GetBoardPathList(bool validateSelections)
        {
            // An empty list is returned when the dialog is cancelled, which callers treat as
            // nothing to import.
            List<string> boardPathList = new List<string>();
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select Evnelia Package, Zip File, or Boards";
            openFileDialog.Filter = "All Evnelia Software Family Files (*.bm2; *.zbp; *.zip)|*.bm2;*.zbp;*.zip|Evnelia Software Family Boards (*.bm2)|*.bm2|Evnelia Software Family Packages (*.zbp)|*.zbp|Zip Files (*.zip)|*.zip";
            // The starting folder comes from GetTitanFolderFromRegistry; if that folder does not
            // exist, the user's Personal (Documents) folder is used instead.
            openFileDialog.InitialDirectory = GetTitanFolderFromRegistry(TitanFolderEnum.MyBoards);
            if (!Directory.Exists(openFileDialog.InitialDirectory))
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return boardPathList;
            boardPathList = new List<string>(openFileDialog.FileNames);
            // Without validation, any mix of the chosen files is returned as is.
            if (!validateSelections)
                return boardPathList;
            int bm2Count = 0;
            int zbpCount = 0;
            int zipCount = 0;
            // Extensions are compared lower-cased. Files with any other extension count toward
            // none of the three totals but still count in boardPathList.Count.
            foreach (string path in boardPathList)
            {
                string extension = Path.GetExtension(path).ToLower();
                if (extension == ".bm2")
                    bm2Count++;
                else if (extension == ".zbp")
                    zbpCount++;
                else if (extension == ".zip")
                    zipCount++;
            }
            // More than one package in total is rejected. After the warning, the dialog opens
            // again through a recursive call, so the method returns only once the selection passes
            // or the user cancels.
            if (zbpCount > 1 || zipCount > 1 || (zbpCount + zipCount > 1))
            {
                MessageBox.Show("You cannot import multiple packages (zbp or zip files) at once.  Please import the packages one at a time.", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (GetBoardPathList(validateSelections));
            }
            else if (boardPathList.Count > 1)
            {
                // With several files selected, a single package among them is also rejected, e.g.
                // one .zbp with two .bm2 files; a lone package, or any number of .bm2 files,
                // passes.
                if (zbpCount > 0 || zipCount > 0)
                {
                    MessageBox.Show("You cannot import packages (zbp or zip files) and Evnelia boards (bm2 files) in the same step.  Please import the Evnelia boards and then import the package(s).", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (GetBoardPathList(validateSelections));
                }
            }
            return boardPathList;
        }

        //-------------------------------------------------------------------------
        // Perform the importation conversion in the most
        // straightforward way.  Called back in the client's name.
        //-------------------------------------------------------------------------
        public static MpsProject ImportEvneliaFiles(List<string> boardPathList, MpsProject parentProject, MpsProject importProject, AppMngr appManager)
        {
            // The importer, and with it the host window, is created before any dialog is shown.
            AtlasPort atlasPort = new AtlasPort(parentProject, appManager);
            // A null or empty list prompts the user with validation on, and a cancelled dialog
            // returns null without importing. The empty project name later falls back to "Imported
            // Pages" when importProject is null.
            if ((boardPathList == null) || boardPathList.Count ==  0)
            {
                boardPathList = AtlasPort.GetBoardPathList(true);
                if (boardPathList.Count == 0)
                    return null;
            }
            return (atlasPort.Import(boardPathList, importProject, ""));
        }

        /// <summary>
        /// Import the most recent Evnelia file
        /// </summary>
        public MpsProject ImportMostRecentEvneliaFile(MpsProject parentProject, MpsProject importProject, AppMngr appManager)
        {
            // Only the first remembered path is checked for existence; if it is missing, or no
            // history is stored, the user is asked to choose files instead.
            List<string> boardPathList = AtlasPort.GetRecentBoardPathList();
            if ((boardPathList.Count == 0) || !File.Exists(boardPathList[0]))
                return (AtlasPort.ImportEvneliaFiles(null, parentProject, importProject, appManager));
            AtlasPort atlasPort = new AtlasPort(parentProject, appManager);
            return (atlasPort.Import(boardPathList, importProject, ""));
        }

        /// <summary>
        /// Get a list of recently imported Evnelia files
        /// </summary>
        /// <returns></returns>
        public static List<string> GetRecentBoardPathList()
        {
            List<string> boardPathList = new List<string>();
            // The setting holds one path or several joined by "@@@"; an unset value gives an empty
            // list.
            string recentPaths = LWDataManager.Settings.GetString("MostRecentImportedEvneliaFile");
            if (recentPaths != null)
            {
                // Forward slashes written by RememberRecentBoards are turned back into backslashes
                // before splitting, e.g. "C:/b/a.bm2@@@C:/b/c.bm2" becomes C:\b\a.bm2 and
                // C:\b\c.bm2.
                recentPaths = recentPaths.Replace("/", "\\");
                if (recentPaths.Contains("@@@"))
                {
                    // Empty pieces, such as those left by a trailing "@@@", are dropped.
                    string[] paths = recentPaths.Split(new string[]{"@@@"}, StringSplitOptions.RemoveEmptyEntries);
                    boardPathList.AddRange(paths);
                }
                else
                    boardPathList.Add(recentPaths);
            }
            return boardPathList;
        }

        /// <summary>
        /// Add a list of imported Evnelia paths to the recent board history
        /// </summary>
        public static void RememberRecentBoards(List<string> boardPathList, int saveCount)
        {
            // Stored as GetRecentBoardPathList reads them back: forward slashes, "@@@" between entries.
            string[] paths = boardPathList.Take(saveCount).Select(path => path.Replace("\\", "/")).ToArray();
            LWDataManager.Settings.SetString("MostRecentImportedEvneliaFile", string.Join("@@@", paths));
        }

        /// <summary>
        /// Arguments of ExportPlus are kept in fields because worker_DoWork receives only the
        /// BackgroundWorker event arguments; for a package, _boardPathList is later replaced by the
        /// expanded list.
        /// </summary>
        private List<string> _boardPathList;
        private MpsProject _importProject;
        private string _folderName;

        public MpsProject Import(List<string> boardPathList, MpsProject importProject, string projectName)
        {
            // Up to three paths are stored as recent before the import starts, so even a failed
            // import updates the history.
            RememberRecentBoards(boardPathList, 3);
            return ExportPlus(boardPathList, importProject, projectName);
        }

        /// <summary>
        /// Paths of nested archives already expanded by ExpandFile. The list is cleared before each
        /// package is unpacked, so repeated scans of the target folder expand each archive once.
        /// </summary>
        List<string> extractedFolders = new List<string>();

        private ProgressForm _progressForm;
        private BackgroundWorker _worker;

        /// <summary>
        /// Runs the import and returns the project the pages went into when it differs from
        /// ParentProject, otherwise null. With the progress bar, the work runs on a
        /// BackgroundWorker while ShowDialog blocks this thread until worker_RunWorkerCompleted
        /// dismisses the form; otherwise worker_DoWork runs directly with null arguments. In both
        /// cases warnings are shown afterwards, unless running as a console app.
        /// </summary>
        public ProjectSys.MpsProject ExportPlus(List<string> boardPathList,
            ProjectSys.MpsProject importProject, string folderName)
        {
            _boardPathList = boardPathList;
            _importProject = importProject;
            _folderName = folderName;
            if (UseProgressBar && !IsConsoleApp)
            {
                _worker = new BackgroundWorker();
                _worker.WorkerReportsProgress = true;
                _worker.WorkerSupportsCancellation = true;

                _progressForm = new ProgressForm(_worker);

                // The maximum matches the steps worker_DoWork reports. A package gets three setup
                // steps (preparing, unpacking, analysing), one per board inside it and one for
                // removing temporary files, so 4 boards give 3 + 4 + 1 = 8. Plain boards have no
                // unpacking or clean-up step, so 5 boards give 2 + 5 = 7. Only the first path is
                // checked, because a package must be the only selection.
                string extension = Path.GetExtension(_boardPathList[0]).ToLower();
                if ((extension == ".zbp") || (extension == ".zip"))
                {
                    List<string> list = TitanPackager.GetBoardList(_boardPathList[0]);
                    _progressForm.SetMaximum(3 + list.Count + 1);
                }
                else
                    _progressForm.SetMaximum(2 + _boardPathList.Count);
                // Handlers are attached before RunWorkerAsync starts the work; ProgressChanged is
                // routed straight to the form's UpdateProgress.
                _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                _worker.ProgressChanged += new ProgressChangedEventHandler(_progressForm.UpdateProgress);

                _worker.RunWorkerAsync();
                _progressForm.ShowDialog();
            }
            else
            {
                worker_DoWork(null, null);
            }
            if (!IsConsoleApp)
            {
                ShowWarnings(WarningThreshold);
            }
            // A newly created relative project is returned to the caller; when TitanProject is
            // ParentProject itself, null is returned.
            if (TitanProject != ParentProject)
                return TitanProject;
            return null;
        }

        /// <summary>
        /// Sends a message to the console when running as a console app, otherwise to the
        /// BackgroundWorker if one exists; the ProgressHandler event is raised in every case, so
        /// without a worker only the event carries the message.
        /// </summary>
        void ReportProgress(int counter, string message)
        {
            if (IsConsoleApp)
            {
                Console.WriteLine(message);
            }
            else if (_worker != null)
            {
                _worker.ReportProgress(counter, message);
            }
            OnProgress(message);
        }

        /// <summary>
        /// Runs the import pipeline. Exceptions inside the try are caught here: the temporary
        /// folder is deleted and the board path and stack trace are shown in a message box. The
        /// several-packages check sits before the try, so that exception leaves this method, and on
        /// a BackgroundWorker it is reported through the completed event's Error.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            int progressCounter = 0;
            string expandFolderPath = null;

            string targetFolderName = "";
            // A package must be the only path in the list; anything alongside it throws before any
            // project is created.
            bool hasPackage = AtlasPort.HasPackage(_boardPathList);
            if (hasPackage && _boardPathList.Count > 1)
                throw new Exception("Multiple packages or mixed boards and packages");

            ReportProgress(progressCounter++, "Preparing for import...");
            Thread.Sleep(100);

            try
            {
                if (hasPackage)
                {
                    targetFolderName = TitanPackager.GetFolderName(_boardPathList[0]);
                    if (targetFolderName == null)
                        targetFolderName = "";
                }
                // With no target project, a new relative project is created under ParentProject
                // with the given folder name or "Imported Pages". It is renamed by
                // GenerateUniqueName if ParentProject already contains that name, and its full
                // path name becomes the page-path prefix.
                if (_importProject == null)
                {
                    if (string.IsNullOrEmpty(_folderName))
                    {
                        _folderName = "Imported Pages";
                    }
                    AtlasHomeFolder = _folderName;
                    if (ParentProject != null)
                    {
                        if (ParentProject.Contains(_folderName))
                            AtlasHomeFolder = ParentProject.GenerateUniqueName(_folderName);
                    }
                    TitanProject = ParentProject.AddRelativeProject(AtlasHomeFolder);
                    AtlasHomeFolder = TitanProject.GetFullPathName();
                    // A root path "\" becomes an empty prefix; otherwise EstablishPath would build
                    // paths such as "\\p1" with a doubled separator.
                    if (AtlasHomeFolder == "\\")
                        AtlasHomeFolder = "";
                }
                else
                {
                    // Importing into an existing project puts pages at paths with no prefix.
                    TitanProject = _importProject;
                    AtlasHomeFolder = "";
                }

                if (hasPackage)
                {
                    ReportProgress(progressCounter++, "Unpacking boards...");
                    // Each package is unpacked into its own new GUID-named subfolder of "Evnelia
                    // Studio" in the temp folder, so separate imports get separate folders. This
                    // folder becomes the home folder that board paths are made relative to.
                    expandFolderPath = Path.Combine(Path.GetTempPath(), "Evnelia Studio");
                    expandFolderPath = Path.Combine(expandFolderPath, Guid.NewGuid().ToString());
                    extractedFolders.Clear();
                    // The package path is replaced by the list of files it expands to, including
                    // those of nested archives.
                    _boardPathList = ExpandFile(_boardPathList[0], expandFolderPath, targetFolderName);
                    TitanHomeFolderPath = expandFolderPath;
                }
                else
                {
                    TitanHomeFolderPath = System.IO.Path.GetDirectoryName(_boardPathList[0]);
                }
                // Sorting before the passes fixes the order in which pages are mapped, scanned and
                // exported; BoardPathSorter orders numbered names by number.
                _boardPathList.Sort(BoardPathSorter);
                string lowerTitanHomeFolder = TitanHomeFolderPath.ToLower();
                ReportProgress(progressCounter++, "Analyzing boards...");
                Thread.Sleep(100);
                // Every board gets its page path before any board is loaded, so PageDictionary is
                // complete before the first page is exported.
                foreach (string boardPath in _boardPathList)
                {
                    EstablishPath(boardPath, lowerTitanHomeFolder);
                }

                // Each board is loaded once to collect the boards it opens as popups; boards that
                // fail to load are skipped here and reported in the export pass.
                List<string> popupPathList = new List<string>();
                foreach (string boardPath in _boardPathList)
                {
                    TitanBoard popupSearchingBoard = TitanHelper.LoadBoard(boardPath);
                    if (popupSearchingBoard == null)
                        continue;
                    AddPopups(popupSearchingBoard, popupPathList);
                }

                // A second full pass sets each board's popup and feature flags, resets its scale
                // and exports its global macros, so every board's macros are exported before the
                // first page.
                foreach (string boardPath in _boardPathList)
                {
                    CurrentBoardPath = boardPath;
                    TitanBoard titanBoard = TitanHelper.LoadBoard(boardPath);
                    if (titanBoard == null)
                        continue;
                    titanBoard.IsPopup = IsBoardPathInList(boardPath, popupPathList);
                    titanBoard.HasQuickMode = HasSpecificAction(titanBoard, TitanActionEnum.AnyQuickMode);
                    titanBoard.HasQuickPicture = HasSpecificAction(titanBoard, TitanActionEnum.QuickPicture);
                    titanBoard.HasPreviewDisplay = HasPreviewDisplay(titanBoard);
                    ResetScale(titanBoard);
                    ExportGlobalMacros(titanBoard);
                }

                // A 1-based board number, used only in the progress title.
                int progressTotal = 1;
                foreach (string boardPath in _boardPathList)
                {
                    // Cancellation is checked only between boards, so the board being exported
                    // finishes first; the expanded package folder is deleted before leaving.
                    if (_worker != null && _worker.CancellationPending)
                    {
                        if (hasPackage)
                            Directory.Delete(expandFolderPath, true);
                        e.Cancel = true;
                        return;
                    }
                    // Example: the third of five boards, Home.bm2, reports Importing board 3 of 5
                    // ("Home").
                    string title = string.Format("Importing board {0} of {1} (\"{2}\")", progressTotal++, _boardPathList.Count, System.IO.Path.GetFileNameWithoutExtension(boardPath));
                    ReportProgress(progressCounter++, title);
                    CurrentBoardPath = boardPath;
                    TitanBoard titanBoard = TitanHelper.LoadBoard(boardPath);
                    // Boards that fail to load are recorded as InvalidBoard warnings and skipped,
                    // so one bad file does not stop the rest.
                    if (titanBoard == null)
                    {
                        AddWarning(WarningTypeEnum.InvalidBoard, boardPath);
                        continue;
                    }
                    // The flags and scale are set again because this board object is a fresh load,
                    // not the one prepared in the earlier pass.
                    titanBoard.IsPopup = IsBoardPathInList(boardPath, popupPathList);
                    titanBoard.HasQuickMode = HasSpecificAction(titanBoard, TitanActionEnum.AnyQuickMode);
                    titanBoard.HasQuickPicture = HasSpecificAction(titanBoard, TitanActionEnum.QuickPicture);
                    titanBoard.HasPreviewDisplay = HasPreviewDisplay(titanBoard);
                    ResetScale(titanBoard);
                    ExportPage(titanBoard);
                }
                // Clean-up after a successful run; the catch block below does the same on failure,
                // and the cancel path above does it on cancellation.
                if (hasPackage)
                {
                    if (expandFolderPath != null)
                    {
                        ReportProgress(progressCounter++, "Removing temporary files...");
                        Directory.Delete(expandFolderPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining boards. CurrentBoardPath, when set, names the
                // board in progress and is shown above the stack trace.
                if (expandFolderPath != null && Directory.Exists(expandFolderPath))
                    Directory.Delete(expandFolderPath, true);
                string extraInfo = null;
                if (string.IsNullOrEmpty(CurrentBoardPath))
                    extraInfo = ex.StackTrace.ToString();
                else
                    extraInfo = string.Format("{0}\r\n\r\n{1}", CurrentBoardPath, ex.StackTrace.ToString());
                MessageBox.Show(extraInfo, "Evnelia Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This method expands the asset files in the given source path to the target folder.  If the asset files have any contained zip
        /// or zbp files, those get extracted also.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetFolderPath"></param>
        /// <param name="baseFolderName"></param>
        /// <returns>A list of file paths.</returns>
        public List<string> ExpandFile(string sourcePath, string targetFolderPath, string baseFolderName)
        {
            // Passes 0 as the counter instead of advancing the shared step count used by
            // worker_DoWork.
            ReportProgress(0, "Expanding File: " + Path.GetFileName(sourcePath));
            List<string> results = TitanPackager.ExpandFile(sourcePath, targetFolderPath, baseFolderName);
            // After the archive is expanded, the top level of the target folder is scanned for
            // .zip and .zbp files. Each one not yet in extractedFolders is recorded and expanded
            // recursively into the same folder. Example: a package holding inner.zip expands,
            // inner.zip is found and expanded, and later scans skip it because it is recorded.
            // Distinct removes paths returned more than once.
            if (Directory.Exists(targetFolderPath))
            {
                IEnumerable<string> results2 = AtlasPort.GetFiles(targetFolderPath, "*.zip|*.zbp", SearchOption.TopDirectoryOnly);
                foreach (string result in results2)
                {
                    if (extractedFolders.Contains(result))
                        continue;
                    extractedFolders.Add(result);
                    results.AddRange(ExpandFile(result, targetFolderPath, baseFolderName));
                }
            }
            return (results.Distinct().ToList());
        }

        /// <summary>
        /// Splits the pattern list on '|' and runs Directory.GetFiles once per pattern, e.g.
        /// "*.zip|*.zbp" gives two searches whose results are merged and de-duplicated.
        /// </summary>
        private static IEnumerable<string> GetFiles(string sourceFolder, string filters, SearchOption searchOption)
        {
            return filters.Split('|').SelectMany(filter => System.IO.Directory.GetFiles(sourceFolder, filter, searchOption)).Distinct().ToArray();
        }

        /// <summary>
        /// Case-insensitive extension test: true as soon as one .zbp or .zip path is found, false
        /// for an empty list.
        /// </summary>
        public static bool HasPackage(List<string> boardPathList)
        {
            foreach (string boardPath in boardPathList)
            {
                string extension = Path.GetExtension(boardPath).ToLower();
                if ((extension == ".zbp") || (extension == ".zip"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the modal progress form, which lets ExportPlus continue past ShowDialog.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _progressForm.Dismiss();
        }

        /// <summary>
        /// This method is used to sort paths of the boards.  It puts popup boards before other boards when
        /// they are contained in the same Titan folder, but the numbering is preserved if they use a common
        /// board name root.  This ensures the popups (including their nested popups) happen before the main
        /// boards which reference them.
        /// </summary>
        public static int BoardPathSorter(string path1, string path2)
        {
            // Paths are compared lower-cased. Boards in different folders, or with names that do
            // not share a numbered root, keep the culture-aware string order of the whole
            // lower-cased path.
            string lower1 = path1.ToLower();
            string lower2 = path2.ToLower();
            string folder1 = Path.GetDirectoryName(lower1);
            string folder2 = Path.GetDirectoryName(lower2);
            if (string.CompareOrdinal(folder1, folder2) != 0)
                return (string.Compare(lower1, lower2));
            string root1 = Path.GetFileNameWithoutExtension(lower1);
            string root2 = Path.GetFileNameWithoutExtension(lower2);
            int value1;
            string core1 = AtlasPort.GetCoreName(root1, out value1);
            int value2;
            string core2 = AtlasPort.GetCoreName(root2, out value2);
            // A shared core name with trailing numbers on both sides sorts by number, not text.
            // Example: "pop2" and "pop10" in one folder both give core "pop" with values 2 and 10,
            // so pop2 comes first, where plain string order would put pop10 first. Equal numbers,
            // as in "pop02" and "pop2", fall through to the string comparison.
            if (string.CompareOrdinal(core1, core2) == 0 &&
                value1 >= 0 && value2 >= 0)
            {
                if (value1 < value2)
                    return -1;
                else if (value1 > value2)
                    return 1;
            }
            return (string.Compare(lower1, lower2));
        }

        /// <summary>
        /// Splits a name into its non-numeric head and the number formed by its trailing digits.
        /// Examples: "board12" returns "board" with 12; "board" returns itself with -1; "42"
        /// returns "" with 42; null or "" comes back as given with -1. A trailing digit run too
        /// large for an int makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        public static string GetCoreName(string text, out int value)
        {
            value = -1;
            if (string.IsNullOrEmpty(text))
                return text;
            // Scans backwards to the last non-digit character; if the final character is already a
            // non-digit, there is no number.
            for (int i = text.Length - 1; i >= 0; i--)
            {
                if (!Char.IsDigit(text[i]))
                {
                    if (i == text.Length - 1)
                        return text;
                    value = Convert.ToInt32(text.Substring(i + 1));
                    return (text.Substring(0, i + 1));
                }
            }
            value = Convert.ToInt32(text);
            return ("");
        }

        /// <summary>
        /// Records the page path for one board in PageDictionary, mirroring its location under
        /// TitanHomeFolderPath beneath AtlasHomeFolder. The board must lie inside
        /// TitanHomeFolderPath, since the relative part is cut at that folder's length plus one
        /// separator.
        /// </summary>
        private void EstablishPath(string boardPath, string lowerTitanHomeFolder)
        {
            CurrentBoardPath = boardPath;
            string path;
            string localPath = boardPath.Substring(TitanHomeFolderPath.Length + 1);
            // Example with home folder C:\b and AtlasHomeFolder "\Imported Pages": C:\b\p1.bm2
            // maps to "\Imported Pages\p1" and C:\b\sub\p2.bm2 to "\Imported Pages\sub\p2". With
            // an empty AtlasHomeFolder they map to "p1" and "\sub\p2".
            if (Path.GetDirectoryName(localPath) == "")
            {
                if (this.AtlasHomeFolder.Length > 0)
                    path = string.Format(@"{0}\{1}", this.AtlasHomeFolder, Path.GetFileNameWithoutExtension(boardPath));
                else
                    path = Path.GetFileNameWithoutExtension(boardPath);
            }
            else
            {
                if (this.AtlasHomeFolder.Length > 0)
                    path = string.Format(@"{0}\{1}\{2}", this.AtlasHomeFolder, Path.GetDirectoryName(localPath).Replace("/", "\\"), Path.GetFileNameWithoutExtension(localPath));
                else
                    path = string.Format(@"\{0}\{1}", Path.GetDirectoryName(localPath).Replace("/", "\\"), Path.GetFileNameWithoutExtension(localPath));
            }
            PageDictionary.Add(boardPath, path);
        }

        //----------------------------------------------------------------------
        // Show warnings at the level specified by the WarningThreshold
        // if there are any.
        //----------------------------------------------------------------------
        public void ShowWarnings(int warningThreshold)
        {
            List<AtlasWarning> qualifiedWarningList = new List<AtlasWarning>();
            foreach (AtlasWarning atlasWarning in this.WarningList)
            {
                if (atlasWarning.GetLevel() >= warningThreshold)
                    qualifiedWarningList.Add(atlasWarning);
            }
            if (qualifiedWarningList.Count != 0)
            {
                WarningForm frm = new WarningForm();
                StringBuilder sb = new StringBuilder();
                sb.Append(qualifiedWarningList[0].GetDescription());
                for (int i = 1; i < qualifiedWarningList.Count; i++)
                {
                    sb.AppendFormat("\r\n\r\n{0}", qualifiedWarningList[i].GetDescription());
                }
                frm.SetText(sb.ToString());
                frm.ShowDialog();
            }

        }

        /// <summary>
        /// Enumerating a board yields its buttons; the first Preview button ends the search.
        /// </summary>
        private bool HasPreviewDisplay(TitanBoard titanBoard)
        {
            foreach (TitanButton titanButton in titanBoard)
            {
                if (titanButton.ButtonType == TitanButtonType.Preview)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Every board is reset to the same fixed scale, and its view coordinates are recomputed
        /// from it, before it is analysed or exported.
        /// </summary>
        public void ResetScale(TitanBoard titanBoard)
        {
            this.Scale = 0.00096;
            titanBoard.RecalculateViewCoordinates(this.Scale);
        }

        //----------------------------------------------------------------------
        // Words are like:
        // {image url}{foreground color}{background color}{options}{singlebutton}{hide auto}{fontScheme}{lineFeed}
        //----------------------------------------------------------------------

        public bool ContainsVariable(string text)
        {
            // Needs a "{" followed later by a "}" with at least one character between them: "{x}"
            // is true, while "{}" and "text}" are false.
            int pos = text.IndexOf("{");
            if (pos < 0)
                return false;
            if (text.IndexOf("}", pos + "{".Length + 1) < 0)
                return false;
            return true;
        }

        public bool ContainsLiveVariable(string text)
        {
            // The same test for doubled braces with at least one character inside: "{{x}}" is
            // true, while "{{}}" is false because the search for "}}" starts just past where a
            // name would begin.
            int pos = text.IndexOf("{{");
            if (pos < 0)
                return false;
            if (text.IndexOf("}}", pos + 3) < 0)
                return false;
            return true;
        }

        // Titan originally prefixed their system variables with "XX"
        // but since people might already have "XX" variables in titan,
        // they decided to prefix with SV, APPARENTLY starting with 3.9.
        public bool IsSystemVariable(string variable)
        {
            // Only the first two characters are tested, ignoring case: "svTime" and "SVx" are
            // system variables, "s" and "xxTime" are not.
            if (variable.Length < 2)
                return false;
            if (variable.Substring(0, 2).ToLower().StartsWith("sv"))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the names of non-system variables inside single braces, in order and with
        /// duplicates kept, each passed through CleanVariableName. A "::" suffix is cut off first.
        /// Example: "Hi {name::embed} at {svTime}" gives only the cleaned "name", since svTime is a
        /// system variable. An unclosed "{" ends the scan with the names found so far.
        /// </summary>
        public List<string> GetVariableListFromEmbedded(string embeddedText)
        {
            List<string> variableList = new List<string>();
            int pos = embeddedText.IndexOf("{");
            if (pos < 0)
                return variableList;   // no embedded text

            int start = 0;
            while (pos >= 0)
            {
                int end = embeddedText.IndexOf("}", pos + "{".Length);
                if (end < 0)
                    return variableList;
                string variable = embeddedText.Substring(pos + "{".Length, end - pos - "{".Length);
                int colonPos = variable.IndexOf("::");
                if (colonPos >= 0)
                    variable = variable.Substring(0, colonPos);
                // A "{" inside the first brace pair means nesting. The matching close brace is
                // found by counting levels, and the whole nested span is skipped without adding
                // names. Example: in "{a{b}c} {d}" the span "a{b}c" is skipped and the scan
                // resumes after its closing brace, so only "d" is collected. If the braces never
                // balance, the scan resumes after the first "}".
                if (variable.Contains("{"))
                {
                    // If no nesting, variable should have a trailing "::embed",
                    // which would have been removed by now.
                    // Find end in a nested world.
                    int braceLevel = 1;
                    for (int i = pos + 1; i < embeddedText.Length; i++)
                    {
                        if (embeddedText[i] == '{')
                            braceLevel++;
                        else if (embeddedText[i] == '}')
                            braceLevel--;
                        if (braceLevel == 0)
                        {
                            end = i;
                            variable = embeddedText.Substring(pos + "{".Length, end - pos - "{".Length);
                            break;
                        }
                    }
                }
                else if (!IsSystemVariable(variable))
                {
                    variable = CleanVariableName(variable);
                    variableList.Add(variable);
                }
                // Resumes after the closing brace, so the next search starts outside the span just
                // handled.
                start = end + "}".Length;
                pos = embeddedText.IndexOf("{", start);
            }
            return variableList;
        }

        /// <summary>
        /// Accepts an optional leading '-' followed by one or more digits: "42" and "-42" pass,
        /// while "-", "4.2" and "+4" fail.
        /// </summary>
        public bool IsNumber(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            if (text[0] == '-')
                text = text.Substring(1);
            return (IsPositiveNumber(text));
        }

        /// <summary>
        /// Digits only, with no sign or decimal point; null or empty is false. Char.IsDigit also
        /// accepts decimal digits from other scripts.
        /// </summary>
        public bool IsPositiveNumber(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (char ch in text)
            {
                if (!Char.IsDigit(ch))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Requires a leading '-' and at least one digit after it, so "0" and "-" are false and
        /// "-7" is true.
        /// </summary>
        public bool IsNegativeNumber(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            if (text.Length < 2)
                return false;
            if (text[0] != '-')
                return false;
            return (IsPositiveNumber(text.Substring(1)));
        }

        public string ConvertSystemVariableToExpression(string variable, TitanBoard titanBoard)
        {
            string objectExpression = "thisObject";  // important: lowercase 't'
            int atPos = variable.IndexOf('@');
            string lowerCaseVariable;

            // A '@' at index 0 is not treated as a remote suffix.
            if (atPos > 0)
            {
                objectExpression = string.Format("\"{0}\"", variable.Substring(atPos + 1));
                variable = variable.Substring(0, atPos);

                // We don't currently support nested remotes
                // so we should log a warning if it happens.
                int atPos2 = objectExpression.IndexOf('@');
                // A second '@' marks a nested remote: a RemoterVariable warning is recorded and
                // the object expression is cut at that '@'.
                if (atPos2 > 0)
                {
                    AddWarning(WarningTypeEnum.RemoterVariable, titanBoard);
                    objectExpression = objectExpression.Substring(0, atPos2);
                }
            }

            lowerCaseVariable = variable.ToLower();
            // The text after "svrandom" becomes the limit, so "svRandom10" gives RandomNumber(10).
            // It is taken from the lower-cased name and copied without any check that it is a
            // number.
            if (lowerCaseVariable.StartsWith("svrandom"))
            {
                string maxText = lowerCaseVariable.Substring("svrandom".Length);
                return (string.Format("RandomNumber({0})", maxText));
            }
            switch (lowerCaseVariable)
            {
                case "svbuttontext":
                    return (string.Format("GetText({0})", objectExpression));
                case "svbuttonname":
                    return (string.Format("GetName({0})", objectExpression));
                case "svbuttonsymbol":
                    return (string.Format("GetSymbol({0})", objectExpression));
                case "svbuttonposition":
                    return (string.Format("GetPosition({0})", objectExpression));
                case "svbuttonpositionx":
                    return (string.Format("GetXpos({0})", objectExpression));
                case "svbuttonpositiony":
                    return (string.Format("GetYpos({0})", objectExpression));
                case "svbuttoncenter":
                    return (string.Format("NewPosition(GetXpos({0}) + GetWidth({0})/2, GetYpos({0}) + GetHeight({0})/2)", objectExpression));
                case "svbuttoncenterx":
                    return (string.Format("GetXpos({0}) + GetWidth({0})/2", objectExpression));
                case "svbuttoncentery":
                    return (string.Format("GetYpos({0}) + GetHeight({0})/2", objectExpression));
                case "svbuttonwidth":
                    return (string.Format("GetWidth({0})", objectExpression));
                case "svbuttonheight":
                    return (string.Format("GetHeight({0})", objectExpression));
                case "svboardname":
                    return ("GetName(GetCurrentPage())");
                case "svsecond":
                    return ("GetSecond(Now())");
                case "svminute":
                    return ("GetMinute(Now())");
                case "svhour":
                case "svhour12":
                    return ("GetHour(Now())");
                case "svhour24":
                    return ("GetHour(Now())");
                case "svday":
                    return ("CurrentDay()");
                case "svdaynumber":
                    return ("GetDayOfWeek(Now())");
                case "svdayofmonth":
                    return ("GetDay(Now())");
                case "svmonth":
                    return ("CurrentMonth()");
                case "svmonthnumber":
                    return ("GetMonth(Now())");
                case "svyear":
                    return ("CurrentYear()");
                case "svtime":
                    return ("CurrentTime12()");
                case "svdate":
                    return ("CurrentMonth() + \" \" + GetDay(Now()) + \", \" + CurrentYear()");
                case "svtimer":
                    return ("SystemTic() * 1000");
                case "svmovable":
                    return ("GetName(dragObject)");
                case "svmovableexists":
                    return ("(dragObject != NULL)");
                case "svdestination":
                    return ("GetName(targetObject)");
                case "svdestinationexists":
                    return ("(targetObject != NULL)");
                case "svsource":
                    return ("GetName(targetObject)");
                case "svsourceexists":
                    return ("(dragObject != NULL)");
                case "svlostmovable":
                    return ("GetName(dragObject)");
                case "svlostmovableexists":
                    return ("(dragObject != NULL)");
                case "svplatformname":
                    return ("Windows");
                case "svdisplaytext":
                    return ("GetMessageWindowText()");
                case "svselectedtext":
                    return ("GetSelectedText()");
                case "svclipboardtext":
                    return ("GetClipboardText()");
                case "svboardpath":
                    return ("GetCurrentPagePath()");
                case "svmessagefile":
                    return ("GetMessageFileName()");
                case "svformattexttop":
                    return ("<@T>");
                case "svformattextcenter":
                    return ("<@C>");
                case "svformattextbottom":
                    return ("<@B>");
                case "svformattextsmart":
                    return ("<@X>");
                case "svexplodeword":
                    return ("<#>");
                default:
                    AddWarning(WarningTypeEnum.SystemVariable, titanBoard);
                    return (variable);
            }
        }

        /// <summary>
        /// Prefixes every double quote with '~': He said "hi" becomes He said ~"hi~".
        /// </summary>
        public string AddAtlasEscapes(string text)
        {
            return (text.Replace("\"", "~\""));
        }

        public string ConvertReturnsToMarkup(string text)
        {
            return ConvertReturnsToMarkup(text, false);
        }
        /// <summary>
        /// Line breaks are first normalised to single CR characters, CRLF before LF, so a CRLF
        /// yields one paragraph mark, not two. Each break then becomes a left-justified paragraph
        /// markup tag, preceded by a space when addSpace is true, so "a\r\nb" gives "a{:p ...}b".
        /// </summary>
        public string ConvertReturnsToMarkup(string text, bool addSpace)
        {
            text = text.Replace("\r\n", "\r").Replace("\n", "\r");
            if (addSpace)
                text = text.Replace("\r", " {:p just=left indent=0 linelead=1 paralead=10}");
            else
                text = text.Replace("\r", "{:p just=left indent=0 linelead=1 paralead=10}");
            return text;
        }
        /// <summary>
        /// Normalises breaks the same way, then replaces each with one space, so "a\r\nb\nc" gives
        /// "a b c".
        /// </summary>
        public string ConvertReturnsToSpaces(string text)
        {
            text = text.Replace("\r\n", "\r").Replace("\n", "\r");
            text = text.Replace("\r", " ");
            return text;
        }

        //What is the purpose of this?
        //There are no "\\r" in Titan board text.
        //We assume this was a typo, and that they always meant to do "\r\n".
        public string ConvertTitanTextToAtlasText(string titanText, TitanButton titanButton, TitanBoard titanBoard)
        {
            // The two-character sequence backslash-r becomes a real CRLF before trailing spaces
            // are trimmed.
            titanText = titanText.Replace("\\r", "\r\n");
            // Replace removes one space before each break per pass, so the loop repeats until none
            // remain: "a  \r\n" becomes "a \r\n" and then "a\r\n".
            while (titanText.Contains(" \r\n"))
                titanText = titanText.Replace(" \r\n", "\r\n");
            return ConvertEmbeddedToEmbedded(titanText, titanButton, titanBoard);
        }

        //possible output:
        //"Text"
        //"Text" + SystemVariable + "More Text"
        //http://i.imgur.com/qpzAU.jpg
        //"http://i.imgur.com/qpzAU.jpg"
        //Note: Expressions are *supposed* to have a trailing " ".
        public string ConvertEmbeddedToExpression(string embeddedText, TitanButton titanButton, TitanBoard titanBoard)
        {
            // Quotes are escaped with AddAtlasEscapes first, then the text is converted with both
            // flags false, which gives the expression form.
            return (ConvertEmbeddedToX(AddAtlasEscapes(embeddedText), titanButton, titanBoard, false, false));
        }

        //possible output:
        //Text
        //Text{{SystemVariable}}More Text{{variable , scope="global", type=string, create}}
        //{a000000064::background}{{SystemVariable}}More Text
        public string ConvertEmbeddedToEmbedded(string embeddedText, TitanButton titanButton, TitanBoard titanBoard)
        {
            return (ConvertEmbeddedToX(embeddedText, titanButton, titanBoard, true, false));
        }

        //text that is a "Say" action is the parameter to a "print" function.
        //It does not need an ending "and" if the action gets trimmed.
        public string ConvertEmbeddedToAction(string embeddedText, TitanButton titanButton, TitanBoard titanBoard)
        {
            // Quotes are escaped first. UseEmbeddedTextForActions decides both the form
            // ConvertEmbeddedToX produces and whether the result is wrapped in double quotes here;
            // with the flag set, a result Hello is returned as "Hello".
            string action = ConvertEmbeddedToX(AddAtlasEscapes(embeddedText), titanButton, titanBoard, UseEmbeddedTextForActions, false);
            if (UseEmbeddedTextForActions)
                return (string.Format("\"{0}\"", action));
            else
                return (action);
        }
    }
}
