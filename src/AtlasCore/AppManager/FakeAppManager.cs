/*
 * Acts as the application's UI manager without showing anything. Its constructor fills a string
 * table keyed by StringResourceId with fixed values such as the version, titles and folder names.
 * It then adds folder paths built from those values under the user's documents folder and the
 * common documents folder, creating any missing directories on disk. Query methods answer Yes,
 * dialog methods report nothing chosen, notifications do nothing, and status text goes to trace
 * output.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.LWData;
using System.IO;
using System.Collections.Generic;
using PelteMex.Native;
using PelteMex.Core;
using PelteMex.AppManager;
using PelteMex.Interfaces;
using ProjectSys;

namespace PelteMex.AtlasCore.AppManager
{
    [DesignerCategoryAttribute("")]
   public class FakeAppManager : Form, IAppManagerUI
    {
        /// <summary>
        /// Sized by the StringResourceId count entry so that each id indexes one slot; ids that
        /// neither build method assigns stay null.
        /// </summary>
        private string[] _appStrings;

        public FakeAppManager()
        {
            _appStrings = new string[(int)StringResourceId.N_StringResourceIds];

            // Order matters: BuildDynamicStrings reads the short title, the no-space company entry
            // and the folder-name entries from the table, so running it first would pass null
            // entries to Path.Combine.
            BuildStaticStrings();
            BuildDynamicStrings();
        }

        private void BuildStaticStrings()
        {
            try
            {
                Version version = GetType().Assembly.GetName().Version;
                string versionString = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
                _appStrings[(int)StringResourceId.FileVersion] = versionString;
                _appStrings[(int)StringResourceId.FileVersionShort] = string.Format("{0}.{1}", version.Major, version.Minor);
            }
            catch
            {
                // If reading the version throws, both entries get zero versions so that neither
                // slot stays null.
                _appStrings[(int)StringResourceId.FileVersion] = "0.0.0.0";
                _appStrings[(int)StringResourceId.FileVersionShort] = "0.0";
            }

            _appStrings[(int)StringResourceId.AppTitleShort] = "Evnelia Studio";

            // These strings are purposely hardcoded here, and not localized
            _appStrings[(int)StringResourceId.CompanyName] = "Tobii Peltemex";
            _appStrings[(int)StringResourceId.AppDesignTitle] = "Tobii Peltemex Evnelia Studio";
            _appStrings[(int)StringResourceId.AppDesignTitleShort] = "Evnelia Studio";

            _appStrings[(int)StringResourceId.AppInstallerName] = "Evnelia Connect";
            _appStrings[(int)StringResourceId.AppInstallerNameShort] = "Connect";
            _appStrings[(int)StringResourceId.AppInstallerEXE] = "EvneliaStudioConnect";
            _appStrings[(int)StringResourceId.AppInstallerEXEWithExt] = "EvneliaStudioConnect.exe";

            // BuildDynamicStrings turns these folder names into paths, so renaming one changes
            // which directories get created.
            _appStrings[(int)StringResourceId.GadgetsFolderName] = "Gadgets";
            _appStrings[(int)StringResourceId.ProjectsFolderName] = "Projects";
            _appStrings[(int)StringResourceId.TemplatesFolderName] = "Templates";
            _appStrings[(int)StringResourceId.DocumentsFolderName] = "Documentation";
            _appStrings[(int)StringResourceId.RecentProjectTemplatesFolderName] = "RecentProjectTemplates";
            _appStrings[(int)StringResourceId.RecentPageTemplatesFolderName] = "RecentPageTemplates";
            _appStrings[(int)StringResourceId.RecentProjectsFolderName] = "RecentProjects";
            _appStrings[(int)StringResourceId.SoundsFolderName] = "Sounds";
            _appStrings[(int)StringResourceId.TextDocs] = "Text Documents";
            _appStrings[(int)StringResourceId.IconLibrary] = "https://kb.example/blogs/knowledge-base/software-evnelia_studio";
            _appStrings[(int)StringResourceId.MediaFolderName] = "Media";
            _appStrings[(int)StringResourceId.CompanyNameNoSpace] = "Evnelia Studio Shared";
            _appStrings[(int)StringResourceId.CopyrightString] = "Copyright © 2019 Tobii Peltemex.  All rights reserved.";
            // Built from the process's current directory at construction time, so the help
            // location depends on where the process was started.
            _appStrings[(int)StringResourceId.Help] = "file://" + Path.Combine(Environment.CurrentDirectory, "BMS.chm");
            _appStrings[(int)StringResourceId.RecFolderName] = "Recordings";
            _appStrings[(int)StringResourceId.VideosFolderName] = "Videos";
            _appStrings[(int)StringResourceId.PaidContentFolderName] = "PaidContent";
            _appStrings[(int)StringResourceId.SoftwareGuideName] = "EvneliaStudio_SoftwareGuide.pdf";
        }

        /// <summary>
        /// Builds two trees of absolute paths: a per-user root in the personal documents folder,
        /// named by the short design title, and a shared root in the common documents folder, named
        /// by the no-space company entry. Each path goes through VerifyDirectory, so parents are
        /// created before children.
        /// </summary>
        private void BuildDynamicStrings()
        {
            // figure out where "my documents" is
            string myDocuments = GetSpecialFolder(Environment.SpecialFolder.Personal);

            // Construct proper path to BMS Designer root data folder
            string designerRoot = VerifyDirectory(Path.Combine(myDocuments, _appStrings[(int)StringResourceId.AppDesignTitleShort]));

            StringBuilder commonDocsFolder = new StringBuilder(260);

            // Asks the shell for the common documents folder; the final false means the folder is
            // not created if absent.
            NativeMethods.SHGetSpecialFolderPath(IntPtr.Zero, commonDocsFolder, (int)CSIDL.COMMON_DOCUMENTS, false);

            string commonDocs = commonDocsFolder.ToString();

            string playerRoot = VerifyDirectory(Path.Combine(commonDocs, _appStrings[(int)StringResourceId.CompanyNameNoSpace]));

            _appStrings[(int)StringResourceId.UserPath] = designerRoot;
            _appStrings[(int)StringResourceId.PlayerTemplatesLocation] = VerifyDirectory(Path.Combine(designerRoot, _appStrings[(int)StringResourceId.TemplatesFolderName]));
            _appStrings[(int)StringResourceId.PlayerProjectsLocation] = VerifyDirectory(Path.Combine(designerRoot, _appStrings[(int)StringResourceId.ProjectsFolderName]));
            _appStrings[(int)StringResourceId.PlayerGadgetsLocation] = VerifyDirectory(Path.Combine(designerRoot, _appStrings[(int)StringResourceId.GadgetsFolderName]));

            // Media is an intermediate folder: recordings and text documents are nested under it,
            // for example UserRoot\Media\Recordings.
            string designerMediaRoot = VerifyDirectory(Path.Combine(designerRoot, _appStrings[(int)StringResourceId.MediaFolderName]));

            _appStrings[(int)StringResourceId.RecordingsDefaultLocation] = VerifyDirectory(Path.Combine(designerMediaRoot, _appStrings[(int)StringResourceId.RecFolderName]));
            _appStrings[(int)StringResourceId.TextDocsDefaultLocation] = VerifyDirectory(Path.Combine(designerMediaRoot, _appStrings[(int)StringResourceId.TextDocs]));

            // The shared tree mirrors the per-user layout, with sounds and videos under its own
            // Media folder.
            _appStrings[(int)StringResourceId.CommonDocsRoot] = playerRoot;
            _appStrings[(int)StringResourceId.CommonTemplatesDefaultLocation] = VerifyDirectory(Path.Combine(playerRoot, _appStrings[(int)StringResourceId.TemplatesFolderName]));
            _appStrings[(int)StringResourceId.CommonGadgetsDefaultLocation] = VerifyDirectory(Path.Combine(playerRoot, _appStrings[(int)StringResourceId.GadgetsFolderName]));
            _appStrings[(int)StringResourceId.CommonDocsDefaultLocation] = VerifyDirectory(Path.Combine(playerRoot, _appStrings[(int)StringResourceId.DocumentsFolderName]));

            string commonDocsMedia = VerifyDirectory(Path.Combine(playerRoot, _appStrings[(int)StringResourceId.MediaFolderName]));

            _appStrings[(int)StringResourceId.CommonSoundsDefaultLocation] = VerifyDirectory(Path.Combine(commonDocsMedia, _appStrings[(int)StringResourceId.SoundsFolderName]));
            _appStrings[(int)StringResourceId.CommonVideoDefaultLocation] = VerifyDirectory(Path.Combine(commonDocsMedia, _appStrings[(int)StringResourceId.VideosFolderName]));

        }

        /// <summary>
        /// Returns the path unchanged if the directory exists; otherwise it creates the directory
        /// and any missing parents. Exceptions from Directory.CreateDirectory, such as access
        /// denied, are not caught here and propagate out of the constructor.
        /// </summary>
        private string VerifyDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                DirectoryInfo info = Directory.CreateDirectory(path);
                if (info == null)
                {
                    path = GetSpecialFolder(Environment.SpecialFolder.Personal);
                }
            }

            return path;
        }

        /// <summary>
        /// When the system reports no path (null or empty), it falls back to the root of the first
        /// logical drive; with no drives listed, the empty value is returned as is.
        /// </summary>
        private string GetSpecialFolder(Environment.SpecialFolder whichOne)
        {
            string path = Environment.GetFolderPath(whichOne);

            if (path == null || path.Length <= 0)
            {
                string[] allDrives = Environment.GetLogicalDrives();

                if (allDrives.Length > 0)
                    path = allDrives[0];
            }

            return path;
        }


        #region IAppManagerUI Members
        /// <summary>
        /// Hands out the table array itself, so writing to an element changes what every other
        /// caller sees.
        /// </summary>
        public string[] AppStrings
        {
            get { return _appStrings; }
        }

        public Control GetWindowsForm()
        {
            return this;
        }

        /// <summary>
        /// Each query answers Yes whatever its arguments, so callers proceed as if the user
        /// confirmed; allowCancel has no effect.
        /// </summary>
        public QueryResult QuerySavePage(Page page, bool allowCancel)
        {
            return QueryResult.Yes;
        }

        public QueryResult QueryPageName(Page page, bool saveAs, SavePageData data)
        {
            return QueryResult.Yes;
        }

        public QueryResult QueryNewPage(NewPageData data, NewPageQueryType type)
        {
            return QueryResult.Yes;
        }

        public QueryResult QuerySymbol(string symbolText, QuerySymbolData data)
        {
            return QueryResult.Yes;
        }

        public void PageAdded(Page page, int projectID)
        {
        }

        public void PageUpdated(Page page)
        {
        }

        public void PageUpdated(int pageId, bool reloadPage)
        {
        }

        /// <summary>
        /// Ignores null, empty and whitespace-only text, and also ignores the type argument. Other
        /// text is trimmed and traced with a prefix, so "  Saved  " becomes "statusText : Saved".
        /// </summary>
        public void SetStatusText(string statusText, StatusTextType type)
        {
            if (string.IsNullOrEmpty(statusText))
                return;

            statusText = statusText.Trim();
            
            if (statusText.Length == 0)
                return;

            System.Diagnostics.Trace.WriteLine(string.Format("statusText : {0}", statusText));
        }

        public bool EditActionScript(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts)
        {
            return true;
        }

        /// <param name="editInProject">set this to true if a Project symbol is expected to be edited. It could affect whether a cut-off warning pops up, etc</param>
        public SymbolReference EditSymbolImage(SymbolReference symRef, bool editInProject = false)
        {
            // No editing takes place; callers receive null rather than an edited reference.
            return null;
        }

        public void TryCreateGadget(PelteMex.Atom.Atom atom)
        {
        }

        public bool TryExitRun()
        {
            return true;
        }

        public void ExitApp(bool alwaysExit)
        {
        }

        /// <summary>
        /// Behaves like a cancelled dialog: no file name, and false.
        /// </summary>
        public bool OpenProjectDlg(out string filename)
        {
            filename = null;
            return false;
        }

        public void OnEnvironmentChanged(ProductType environment)
        {
        }

        public void OnSelectionListChanged(DesignMode mode, DesignSelectionList selectionList)
        {
        }

        public void OnCurrentToolChanged(DesignMode mode, DesignToolType prevTool, DesignToolType newTool)
        {
        }

        public void OnEditStatusChanged(MainWindow mainWindow, bool bStatus)
        {
        }

        public void OnModeChanged(AppWindow appWindow, ApplicationMode oldMode, ApplicationMode newMode)
        {
        }

        public void OnUndoChanged(AppWindow appWindow)
        {
        }

        public void OnPropChanged()
        {
        }

        public void OnProjectChanged()
        {
        }

        public void OnProjectSetup()
        {
        }

        public void OnOpenProject(string projectName)
        {
        }

        public void ShowPageTabs(bool show)
        {
        }

        public void ShowRulers(bool show)
        {
        }

        public void OnUnitTypeChanged(UnitType newUnitType)
        {
        }

        public void OnChildTransformChanged(AppWindow appWin, PelteMex.Atom.Atom child, AtomTransformType type)
        {
        }

        public void OnAppWinMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Fixed at 96 whatever the actual display scaling.
        /// </summary>
        public float DPI
        {
            get
            {
                return 96.0f;
            }
        }

        /// <summary>
        /// No window is ever current; OpenWindows builds a new empty list on each call, so adding
        /// to it has no lasting effect.
        /// </summary>
        public AppWindow CurrentWindow
        {
            get { return null; }
        }

        public List<AppWindow> OpenWindows
        {
            get { return new List<AppWindow>(); }
        }

        public bool CheckFileVersion(MpsManager mpsProject)
        {
            return true;
        }

        public void ToggleLoginText()
        {

        }

        public void ToggleLoginSpinner(bool bShow)
        {

        }

        /// <summary>
        /// default(T) is null when T is a reference type, so callers get no dialog.
        /// </summary>
        public T GetSystemDialog<T>(MainWindow mainWindow) where T : IAtomSystemDialog
        {
            return default(T);
        }

        /// <summary>
        /// Every project is reported as neither downloadable nor uploadable.
        /// </summary>
        public bool IsProjectDownloadable(string fileName)
        {
            return false;
        }

        public bool IsProjectUploadable(string fileName)
        {
            return false;
        }
        #endregion
    }
}
