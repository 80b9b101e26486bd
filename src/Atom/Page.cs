/*
 * Represents a page: a top-level container atom that is stored either as a record in a project
 * (MpsPage) or as a standalone file, loads and saves itself as XML, keeps a theme that can
 * override the project's, and can show itself as a popup or a blocking modal dialog. The fields
 * _pageRec, _pageLocation and _fileName decide where Save and Reload go, so every creation path
 * sets them before anything else. OpenPage and LoadFile attach a record and a location and then
 * call FinalizeLoad. NewPage clones or builds a page, and AddPage inserts its record into a
 * project, switches it to ProjectManager and saves it. ShowDialog runs its own message loop until
 * the popup stops being modal.
 */
using DataManager;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Native;
using PelteMex.Themes;
using PelteMex.WinControls;
using ProjectSys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using AseContext = PelteMex.AseCore.Engine.AseContext;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PelteMex.Atom
{
    public class Page : AtomOpen
    {
        //====[ Constants ]==========================================

        #region Constants
        public static System.Drawing.Color DefaultPopupOverlayColor = Color.FromArgb(192, Color.White);
        /// <summary>
        /// Element name that Save writes for a page. Load searches for it when it is handed a
        /// "popup" or dynamic-wrapper node, and XmlNode_ObjectProp returns it.
        /// </summary>
        public static string XmlNode_Object = "page";
        #endregion

        #region Instance Methods

        //====[ Constructor ]========================================
        public Page(MainWindow mainWindow)
            : base(mainWindow)
        {
            // Every page starts with an empty in-memory record, so Name, Rename, Properties and
            // PageId work before the page is attached to a project or file.
            _pageRec = new MpsPage();

            Init();
        }

        /// <summary>
        /// Load runs right after Init, while the location is still Unknown, so Load skips any
        /// "properties" element here because it only reads that element for File pages.
        /// </summary>
        public Page(MainWindow mainWindow, XPathNavigator node, bool bDisplay)
            : base(mainWindow)
        {
            _pageRec = new MpsPage();

            Init();

            Load(node, bDisplay);
        }

        //====[ Init ]===============================================
        private void Init()
        {
            // Unknown makes Save and Reload return false until a static helper or AddPage sets a
            // real location.
            _pageLocation = PageLocation.Unknown;
            _targetScanType = AtomTargetScanType.Disable;
            Capabilities = Capability.Editable | Capability.Modifiable |
                           Capability.AcceptChildren | Capability.Saveable;
        }

        //====[ GetFullPath ]========================================
        //
        //  If this is a managed page, we need to go to the project.
        //
        //===========================================================
        public string GetFullPath()
        {
            // The record is dropped by Dispose, so a closed page reports null here rather than a
            // stale path.
            if (_pageRec == null)
            {
                return null;
            }

            return _pageRec.GetFullPathName();
        }

        //====[ Rename ]=============================================
        //
        //  This makes sure that _name is in sync the name in the 
        //  record manager.
        //
        //===========================================================
        public bool Rename(string newName)
        {
            // _name changes only when the record accepts the new name. The Name getter prefers the
            // record's name and uses _name only as a fallback when the record has none.
            if (_pageRec != null
                && _pageRec.Rename(newName))
            {
                _name = newName;
                return true;
            }
            return false;
        }

        public Bitmap GetThumbnail()
        {
            // Renders a new bitmap on every call, so the cost of CreateThumbnail, including its
            // global lock, is paid each time.
            return CreateThumbnail();
        }

        //====[ GetRefPath ]=========================================
        public override string GetRefPath()
        {
            // Save uses this path as the key for removing and re-adding media references, so a
            // page with no record yields an empty key.
            if (PageRecord == null)
            {
                return "";
            }
            return PageRecord.GetRefPath();
        }

        //====[ CopyOrClone ]========================================
        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            // A source that is not a Page is ignored entirely; even base.CopyOrClone is not called
            // for it.
            Page sourcePage = sourceAtom as Page;
            if (sourcePage == null)
            {
                return;
            }
            base.CopyOrClone(sourceAtom, isCopy, fullCopy);

            // With isCopy both pages hold the same MpsPage instance, so a rename or property
            // change through one page shows on the other. The else branch asks the record for a
            // separate object instead.
            if (isCopy)
            {
                _pageRec = sourcePage._pageRec;
            }
            else
            {
                _pageRec = (MpsPage)sourcePage._pageRec.NewCopyOrClone(isCopy);
            }
            // The theme override travels with both copies and clones, so the new page keeps an
            // explicitly chosen theme instead of the project's.
            _overrideThemeId = sourcePage._overrideThemeId;

            // A full copy also carries the storage location, file name and dirty flags, so Save or
            // Reload on the copy targets the same place as the source.
            if (fullCopy)
            {
                _pageLocation = sourcePage._pageLocation;
                _fileName = sourcePage._fileName;
                IsDirty = sourcePage.IsDirty;
                AlwaysSave = sourcePage.AlwaysSave;
            }
        }

        //====[ Name ]===============================================
        public override string Name
        {
            get
            {
                // The record's name wins whenever it exists. After Dispose clears the record, the
                // last name stored in _name is returned.
                if ((_pageRec != null) && (_pageRec.Name != null))
                {
                    return _pageRec.Name;
                }
                return _name;
            }
            // Assigning goes through Rename, so if the record refuses the name the assignment is
            // silently ignored and the old name remains.
            set { Rename(value); }
        }

        #region Properties

        //====[ Occlusion Rect ]==========================================
        public override Rectangle OcclusionRect
        {
            get
            {
                // Converts the client area into the page's outer coordinates. For example,
                // Position (100, 50) with client rect (5, 10, 300, 200) gives (105, 60, 300, 200).
                Rectangle clientRect = ClientRect;
                return new Rectangle(Position.X + clientRect.X,
                                     Position.Y + clientRect.Y,
                                     clientRect.Width, clientRect.Height);
            }
        }

        //====[ Get Theme ]==========================================
        private Theme GetTheme()
        {
            // Resolves the theme by priority: an explicit override id first, then the application
            // default when there is no record, otherwise the theme guid stored on the record.
            // Returns null without an application manager.
            if (AppMngr == null)
            {
                return null;
            }

            if (_overrideThemeId != Guid.Empty)
            {
                return AppMngr.GetTheme(_overrideThemeId);
            }

            if (_pageRec == null)
            {
                return AppMngr.DefaultTheme;
            }

            return AppMngr.GetTheme(_pageRec.GetThemeGuid());
        }
        //====[ Theme ]===============================================
        public override Theme Theme
        {
            get
            {
                // Reads through LiveTheme, which prefers the theme already applied to the property
                // helper over recomputing it.
                return LiveTheme;
            }
            set
            {
                // Null clears the override and falls back to the record or default theme. A real
                // theme stores its UniqueID, so Save writes it as "themeID" and
                // OnProjectThemeChanged stops replacing it.
                Theme theme = null;

                if (value == null)
                {
                    _overrideThemeId = Guid.Empty;
                    theme = GetTheme();
                }
                else
                {
                    theme = value;
                    _overrideThemeId = theme.UniqueID;
                }
                LiveTheme = theme;
            }
        }

        /// <summary>
        /// Guid.Empty means no override. GetTheme, OnProjectThemeChanged and Load all test against
        /// it.
        /// </summary>
        private Guid _overrideThemeId = System.Guid.Empty;

        public virtual string DefaultName
        {
            get { return "New Page"; }
        }

        //====[ PageId ]==============================================

        public int PageId
        {
            get
            {
                // -1 is returned when there is no record, which includes every page that has been
                // disposed.
                if (_pageRec == null)
                {
                    return -1;
                }
                return _pageRec.RecordID;
            }
        }

        public MpsPage PageRecord
        {
            get { return _pageRec; }
        }

        /// <summary>
        /// Selects the branch taken by Save and Reload, and whether Load and Save(XmlWriter) handle
        /// the "properties" element.
        /// </summary>
        public PageLocation Location
        {
            get { return _pageLocation; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public bool OpenAsPopup
        {
            // Set by ShowPopup. Close reads it to decide whether to set a Cancel result and remove
            // the page from the main window's popup list.
            get { return _openAsPopup; }
        }

        /// <summary>
        /// The edited value of the page as a dialog
        /// </summary>
        public DialogReturn DialogReturn
        {
            // Read by ShowDialog after its loop ends. Close sets Cancel, and the
            // Close(DialogReturn) and SystemClose overloads overwrite that afterwards.
            get { return _dialogReturn; }
            protected set { _dialogReturn = value; }
        }
        #endregion

        #region Find extensions

        //====[ FindMessageWindow ]==================================
        //
        //  This page has a child of that class.
        //
        //===========================================================
        public MessageWindow FindMessageWindow()
        {
            // The as-cast yields null when ChildFind finds nothing or finds an object that is not
            // a MessageWindow.
            return (ChildFind(null, typeof(MessageWindow),
                              false,null,
                              true, false) as MessageWindow);
        }

        //====[ SortButtonsByCoord ]=====================================
        //
        //====[ FindEmptyButtons ]===================================
        //  
        // Find all the buttons that have no text and no symbol.  
        // Currently this only finds top level child buttons.
        //
        // Sort top to bottom, left to right.
        //===========================================================

        private int SortButtonsByCoord(Button btn1, Button btn2)
        {
            // Comparison for List.Sort: rows first, then columns. Buttons at (10, 20) and (5, 40)
            // give 20 - 40 = -20, so the first sorts earlier. Equal Y falls through to X - X.
            if (btn1 == btn2)
            {
                return 0;
            }
            int x1 = btn1.BoundingBox.X;
            int y1 = btn1.BoundingBox.Y;
            int x2 = btn2.BoundingBox.X;
            int y2 = btn2.BoundingBox.Y;

            int result = y1 - y2;
            if (result != 0)
            {
                return result;
            }
            return x1 - x2;

        }
        public List<Button> FindEmptyButtons()
        {
            List<Button> retList = new List<Button>();

            // Only direct children are scanned. The exact-type test means subclasses of Button
            // other than FreeformButton are not matched.
            foreach (Atom atom in Children)
            {
                Type type = atom.GetType();

                if (type == typeof(Button) || type == typeof(FreeformButton))
                {
                    Button btn = (Button)atom;
                    // A button counts as empty only when its text is null or zero length and it
                    // also has no symbol reference.
                    if (btn.Text == null || (btn.Text.Length == 0))
                    {
                        if (btn.SymbolRef == null)
                        {
                            retList.Add(btn);
                        }
                    }
                }
            }
            // List.Sort is not stable, so buttons with identical X and Y can come back in either
            // order.
            retList.Sort(SortButtonsByCoord);

            return retList;
        }
        #endregion

        #region Draw

        //====[ OnDraw ]=============================================
        //
        //  Draw the fill and the background image.
        //
        //===========================================================
        protected override void OnDraw(AtomDC dc)
        {
            // Without a property helper there is no themed fill, so the page paints plain white
            // and also skips the background image.
            if (_propHelper == null)
            {
                dc.Graphics.FillRectangle(Brushes.White, LocalRect);
                return;
            }

            // Draw the fill.
            _propHelper.DrawPart(dc, 0, LocalRect,
                ( Enabled ? ControlState.Normal : ControlState.Disabled));

            // The background image is drawn only when it has a Normal-state image, and always in
            // the Normal state, even when the fill above used the Disabled state.
            if ((_bkgImage != null)
                && (_bkgImage.HasStateImage(ControlState.Normal)))
            {
                DrawBkgImage(dc, ControlState.Normal);
            }
        }
        #endregion

        #region Drag & Drop

        //====[ OnDragEnter ]========================================

        public override void OnDragEnter(DragEventArgs e)
        {
            // Only drags that carry an image are accepted, and always as a copy. Anything else is
            // refused before OnDragDrop can run.
            DataObjectHelper dataObj = new DataObjectHelper(e.Data);

            if (dataObj.HasImage())
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        //====[ OnDragDrop ]=========================================

        public override void OnDragDrop(DragEventArgs e)
        {
            // Pre- and post-edit notifications bracket the change so the host can treat the drop
            // as one edit.
            MainWindowHost.OnPrePageEdit(this, "Drag & Drop");
            DataObjectHelper dataObj = new DataObjectHelper(e.Data);

            // The dropped data is turned into a media symbol reference. When that fails nothing is
            // added to the page.
            SymbolReference symRef = dataObj.ToSymbolRef(MainWindow.MediaManager);
            if (symRef == null)
            {
                return;
            }

            // The SmartSym is built against the whole client rect. Its bounding box is replaced
            // just below with a rect sized from the symbol and centered on the drop point.
            SmartSym smartSym = new SmartSym(_mainWindow, ClientRect, symRef,
                null,
                SmartSymLayout.SymbolOnly,
                null);

            Rectangle rect = NewSymbolRect(e.X, e.Y, symRef);
            smartSym.BoundingBox = rect;
            // The fixed name is set before ValidateName runs and before the object is added as a
            // child.
            smartSym.Name = "symbol";
            smartSym.ValidateName();

            AddChild(smartSym);

            Invalidate();

            MainWindowHost.OnPostPageEdit(this, "Drag & Drop");
        }
        //
        //  Create a new rect around the symbol and make it somewhat
        // smaller.
        //
        //====[ NewSymbolRect ]==========================================
        private Rectangle NewSymbolRect(int x, int y, SymbolReference symbolRef)
        {
            // Fits the symbol's native size into three quarters of the client area, keeping the
            // aspect ratio, then centers it on the drop point. A client width of 801 gives a
            // maximum width of 801 * 3 / 4 = 600 in integer math. A 200 x 100 result dropped at
            // (400, 300) lands at X 300, Y 250. Nothing clamps the rect to the client area.
            Rectangle rect = ClientRect;

            int maxWidth = (rect.Width * 3) / 4;
            int maxHeight = (rect.Height * 3) / 4;
            int width = symbolRef.NativeWidth;
            int height = symbolRef.NativeHeight;
            Rectangle myRect = Common.AspectRect(width, height,
                  maxWidth, maxHeight, HorizontalJust.Left,
                  VerticalJust.Top, false);

            myRect.X = x - (myRect.Width / 2);
            myRect.Y = y - (myRect.Height / 2);

            return myRect;
        }

        #endregion

        #region Operations

        //====[ Save ]===============================================
        //
        //  Save the page as it is currently stored.
        //
        //===========================================================
        public bool Save()
        {
            // When you call Save, it means you want your dirty
            // indicator to be turned off.
            IsDirty = false;

            // IsDirty is cleared before the location is checked, so it is false afterwards even
            // when the method returns false for an Unknown location.
            switch (_pageLocation)
            {
                case PageLocation.Unknown:
                default:
                    return false;
                // For a project page the record stores the page first, then its thumbnail, and
                // finally the media references are rebuilt.
                case PageLocation.ProjectManager:
                    if (_pageRec == null)
                    {
                        return false;
                    }
                    _pageRec.SavePage(this);
                    _pageRec.SaveThumbnail(CreateThumbnail(), true);
                    // When any link in the context chain is missing, the reference rebuild is
                    // skipped but the save still reports success.
                    if ((_mainWindow != null)
                        && (_mainWindow.ProjectContext != null)
                        && (_mainWindow.ProjectContext.MediaManager != null))
                    {
                        MpsMediaCacheManager mediaMngr = _mainWindow.ProjectContext.MediaManager;

                        // In this case, we are re-saving the page. So all of
                        // the references are invalid.
                        mediaMngr.RemoveReferenceBranch(this.GetRefPath());
                        // The page's current references are re-added after its old branch was
                        // removed. Only a commit whose result includes Added notifies the UI that
                        // the page changed.
                        IncrementReferences(_mainWindow.ProjectContext);
                        MpsMediaCacheManager.CommitResult whatKindOfChange;
                        if (mediaMngr.CommitReferences(out whatKindOfChange))
                        {
                            if ((whatKindOfChange & MpsMediaCacheManager.CommitResult.Added) != 0)
                            {
                                // Something was added.
                                _mainWindow.AppMngr.AppUI.PageUpdated(_pageRec.RecordID, true);
                            }
                        }
                    }
                    return true;
                case PageLocation.File:
                    // File pages are written through the file-name overload using the stored
                    // _fileName.
                    return Save(FileName, false);
            }
        }
        public bool Revert()
        {
            // Reverting discards edits by reloading from the page's current location, with all of
            // Reload's side effects.
            return Reload();
        }

        //====[ Reset ]==============================================

        public bool Reset(bool resetSavedVars)
        {
            //
            //  First
            //  "Set State" events fire (if this page is a target) in order to set button states,
            //  visibility, etc.
            //
            if (_pageRec != null && _pageRec.HasVariables)
            {
                // Record variables are reset only when the record has any. resetSavedVars is
                // passed through unchanged.
                _pageRec.ResetVariables(resetSavedVars);
            }
            // The result of Reload is ignored, so Reset returns true even when the reload failed.
            Reload();

            // pre-fireup might be a better term, but we don't want to change
            // the name of the script calls.
            if (MainWindowHost.Mode == ApplicationMode.Use)
            {
                // In Use mode the page is reactivated and its PageOpen script event fires with the
                // page itself as ThisObject, as if it had just been opened.
                OnActivate(true);
                HandleEvent(ScriptEventType.PageOpen, new EventObjectSetting[] { new EventObjectSetting(EventObjectType.ThisObject,this) });
            }
            return true;
        }

        //====[ Reload ]=============================================

        public bool Reload()
        {
            // The before-reload notification and StopAll on the project context happen for every
            // location. An Unknown location or a failed load then returns false without the
            // after-reload notification and without clearing IsDirty.
            _mainWindow.OnBeforePageReload(this);

            _mainWindow.ProjectContext.StopAll();

            switch (_pageLocation)
            {
                case PageLocation.Unknown:
                default:
                    return false;
                case PageLocation.ProjectManager:
                    // Children are removed before loading so the loaded children replace the
                    // current ones instead of being appended to them.
                    RemoveChildren(true);
                    if (_pageRec.LoadPage(this) == false)
                    {
                        return false;
                    }
                    break;
                case PageLocation.File:
                    RemoveChildren(true);
                    if (!Load(FileName))
                    {
                        return false;
                    }
                    break;
            }
            // Runs only after a successful load: clears the dirty flag, tells the main window the
            // reload finished, and re-runs parent setup.
            IsDirty = false;
            _mainWindow.OnAfterPageReload(this);
            OnSetParent();
            return true;
        }


        //====[ CreateThumbnail ]====================================

        private static object myCreateThumbnailLock = new object();

        /// <summary>
        /// Renders the page detached from its parent and restores the parent afterwards. A static
        /// lock allows only one thumbnail render at a time across all pages.
        /// </summary>
        private Bitmap CreateThumbnail()
        {
            AtomOpen lastParent = Parent;
            Parent = null;
            Bitmap thumbNail;

            // These starting values are always overwritten below. The size depends only on the
            // root project's SmallPageThumbnails property.
            int thumbWidth = 200;
            int thumbHeight = 200;
            bool smallThumbnail = false;
            if (_pageRec != null)
            {
                MpsManager mgr = (MpsManager)_pageRec.DataManager;
                if (mgr != null)
                {
                    MpsProject root = mgr.RootProject;
                    if (root != null)
                    {
                        string prop = root.Properties[ContentPropertyList.Type.SmallPageThumbnails];

                        // bool.TryParse accepts "true" or "false" in any case. Any other text
                        // leaves smallThumbnail false, so the thumbnail is 500 x 500. "True" gives
                        // 200 x 200.
                        if (!string.IsNullOrEmpty(prop))
                        {
                            bool.TryParse(prop, out smallThumbnail);
                        }
                    }
                }
            }

            if (smallThumbnail)
            {
                thumbHeight = thumbWidth = 200;
            }
            else
            {
                thumbHeight = thumbWidth = 500;
            }
            lock (myCreateThumbnailLock)
            {
                thumbNail = CreateBitmap(thumbWidth, thumbHeight,
                                          ImgSizeFlags.OverrideNativeSize |
                                          ImgSizeFlags.MaintainAspectRatio |
                                          ImgSizeFlags.UsePreferredWidthHeight);
            }
            // The saved parent is put back so the page ends up attached as it was before the
            // render.
            Parent = lastParent;
            return thumbNail;
        }

        #endregion

        #region Popup

        //====[ FinalizeLoad ]======================================
        //
        //  Once the page's children are know, we are in position
        //  to finalize our values.  This needs to be called from
        //  all of the constructors.
        //
        //==========================================================
        private void FinalizeLoad()
        {
            // When RecursiveValidateUniqueId returns true the page is saved at once, to wherever
            // _pageLocation points. Callers therefore set the location first: OpenPage sets
            // ProjectManager and LoadFile sets File, while an Unknown location makes Save return
            // false.
            if (RecursiveValidateUniqueId())
            {
                Save();
            }
        }

        //====[ ShowPopup ]==========================================
        public bool ShowPopup()
        {
            // Modal popup with the default overlay color, zero offset and no justification.
            return ShowPopup(true, DefaultPopupOverlayColor, new Point(0, 0),
                             HorizontalJust.None, VerticalJust.None);
        }

        //====[ ShowPopup ]==========================================
        public virtual bool ShowPopup(bool bModal, Color overlayColor,
                              Point offset, HorizontalJust hJust,
                              VerticalJust vJust)
        {
            // The flag is set before positioning and registration, so Close treats the page as a
            // popup from now on.
            _openAsPopup = true;

            PositionPageInMainWindow(offset, hJust, vJust);

            // The result comes from the main window's popup registration.
            return _mainWindow.InternalPopupAdd(this, bModal, overlayColor, offset,
                                                hJust, vJust);
        }

        /// <summary>
        /// Requires the main window to have a current page, whose scale is copied and whose screen
        /// rect is used for justification.
        /// </summary>
        public virtual void PositionPageInMainWindow(Point offset, HorizontalJust hJust,
                                                     VerticalJust vJust)
        {
            // Whenever an object is a popup, make sure that its scale is that of the 
            // Main Window rather than the page so that it looks right.
            this.Scale = _mainWindow.CurrentPage.Scale;

            Position = JustifyInCurrentPage(offset, hJust, vJust);
        }

        protected Point JustifyInCurrentPage(Point offset, HorizontalJust hJust,
                                             VerticalJust vJust)
        {
            // The page size and the offset are both converted to screen units by the current page.
            // Each converted dimension is then multiplied by the sign of the original offset
            // component, so a zero component stays zero whatever the conversion gives.
            Rectangle myRect = new Rectangle(0, 0, Size.Width, Size.Height);

            _mainWindow.CurrentPage.ClientToScreen(ref myRect);
            Rectangle offsetRect = new Rectangle(0, 0, offset.X, offset.Y);
            _mainWindow.CurrentPage.ClientToScreen(ref offsetRect);
            offset = new Point(
                offsetRect.Width * Math.Sign(offset.X),
                offsetRect.Height * Math.Sign(offset.Y));

            // The page rect is justified inside the current page's screen rect, and its resulting
            // top-left corner becomes the page's Position.
            Rectangle rect = _mainWindow.CurrentPage.ScreenRect;
            Common.JustifyRect(offset, hJust, vJust, rect, ref myRect);

            return myRect.Location;
        }

        //====[ Close ]==============================================
        public virtual void Close()
        {
            // A popup gets a Cancel result and is removed from the main window's popups. Every
            // page is then disposed, which also clears its record.
            if (_openAsPopup)
            {
                _dialogReturn = DialogReturn.Cancel;
                _mainWindow.PopupRemove(this);
            }
            Dispose(true);
        }

        public void Close(DialogReturn rtrn)
        {
            // Close sets Cancel first, and this line then overwrites it. Because Close runs during
            // message dispatch inside ShowDialog's loop, the loop sees Modal end and returns rtrn
            // rather than Cancel.
            Close();
            _dialogReturn = rtrn;
        }

        public void SystemClose()
        {
            Close();
            // Sets the result through the property after Close has set Cancel, so ShowDialog
            // returns SystemClose.
            DialogReturn = DialogReturn.SystemClose;
        }
        //====[ ShowDialog ]======================================
        //
        //  Called when a system dialog interface is needed.
        //
        //========================================================
        public virtual DialogReturn ShowDialog()
        {
            // Uses the default overlay color, centered with no offset.
            return ShowDialog(DefaultPopupOverlayColor);
        }
        public virtual DialogReturn ShowDialog(Color overlayColor)
        {
            // Centered in both directions with a zero offset.
            return ShowDialog(overlayColor, new Point(), HorizontalJust.Center,
                              VerticalJust.Center);
        }
        public virtual DialogReturn ShowDialog(Point point,
                                               HorizontalJust horizontalJust,
                                               VerticalJust verticalJust)
        {
            // Uses the default overlay color with the caller's position and justification.
            return ShowDialog(DefaultPopupOverlayColor, point, horizontalJust,
                              verticalJust);
        }
        //====[ ShowDialog ]======================================
        //
        //  Shows a popup as a dialog. Stops execution of the program.
        //  Use _dialogReturn to get the reulst of the popup's status.
        //
        //========================================================
        public virtual DialogReturn ShowDialog(Color overlayColor,
                                               Point point,
                                               HorizontalJust horizontalJust,
                                               VerticalJust verticalJust)
        {
            // The running script context is put into a wait state for the whole dialog, and
            // afterwards it is restored as CurExecContext because scripts run while the dialog is
            // open can replace it.
            AseContext prevExecContext = _mainWindow.ProjectContext.CurExecContext;
            if (prevExecContext != null)
            {
                prevExecContext.StartWait();
            }
            ShowPopup(true, overlayColor, point, horizontalJust, verticalJust);

            // We don't track the number of times PauseDrawing is called.
            // But since WinForms will let us re-enter this function, we
            // may have nested popups. To handle this, we use a variable
            // to track pauses/resumes so that if the drawing is paused
            // more than once, we will unpause it the correct number of
            // times when we're done.
            bool wasInputMethodSuspended = MainWindowHost.IsInputMethodSuspended();
            // Counts how many ResumeDrawing calls were needed. If drawing was suspended twice, the
            // count reaches 2 and SuspendDrawing is called twice after the dialog closes.
            int resumeCount = 0;
            if (wasInputMethodSuspended)
            {
                // Input is resumed while the dialog is up, and SuspendInputMethod puts it back
                // only if it was suspended on entry.
                MainWindowHost.ResumeInputMethod(true);
            }
            while (_mainWindow.IsDrawingSuspended())
            {
                _mainWindow.ResumeDrawing();
                ++resumeCount;
            }
            // The loop lasts while the popup stays modal. PeekMessage with PM_REMOVE drains every
            // pending message on this thread through TranslateMessage and DispatchMessage. Once
            // the queue is empty, the host's idle work runs and the thread sleeps 1 ms so the loop
            // does not spin at full CPU.
            while (Modal)
            {
                NativeMethods.MSG msg = new NativeMethods.MSG();
                while (NativeMethods.PeekMessage(ref msg, 0, 0, 0,
                    NativeMethods.PeekMessageOption.PM_REMOVE))
                {
                    NativeMethods.TranslateMessage(ref msg);
                    NativeMethods.DispatchMessage(ref msg);

                    // When the waiting script context is top-level (it has no parent), input is
                    // resumed again after every dispatched message, because handlers may have
                    // suspended it.
                    if (prevExecContext != null && prevExecContext.ParentContext == null)
                    {
                        if (MainWindowHost != null)
                        {
                            MainWindowHost.ResumeInputMethod(false);
                        }
                    }
                    // Leaves the batch as soon as a handler ends modality, leaving the remaining
                    // queued messages to the normal message loop.
                    if (!Modal)
                    {
                        break;
                    }
                }
                if (MainWindowHost != null)
                {
                    MainWindowHost.OnIdle();
                }
                System.Threading.Thread.Sleep(1);
            }
            if (wasInputMethodSuspended)
            {
                MainWindowHost.SuspendInputMethod();
            }
            while (resumeCount > 0)
            {
                _mainWindow.SuspendDrawing();
                --resumeCount;
            }
            if (prevExecContext != null)
            {
                _mainWindow.ProjectContext.CurExecContext = prevExecContext;
                prevExecContext.EndWait();
            }
            // Whatever Close, Close(DialogReturn) or SystemClose stored while the loop ran.
            return _dialogReturn;
        }
        #endregion

        #region Cleanup
        //====[ Destructor ]
        //
        //  Call the master dispose function and clean up our
        //  properties.
        //
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first. The record is released on every call, so
            // afterwards PageId is -1 and GetFullPath and Properties return null.
            base.Dispose(disposing);

            if (!_disposed)
            {
                _disposed = true;
            }
            _pageRec = null;
        }
        #endregion Destructor

        #region Static Operations

        /// <summary>
        /// Opens a temporary page for the record, parents it to the main window while counting
        /// references and optionally regenerating the thumbnail, then detaches and disposes it.
        /// Because OpenPage runs FinalizeLoad, the record may also be saved.
        /// </summary>
        public static void IncrementReferences(MainWindow mainWnd, MpsPage pageRec, bool regenThumbnail)
        {
            if ((mainWnd == null) || (pageRec == null))
            {
                return;
            }
            Page page = OpenPage(mainWnd, pageRec);
            if (page == null)
            {
                return;
            }
            page.Parent = mainWnd;
            page.IncrementReferences(mainWnd.ProjectContext);
            if (regenThumbnail)
            {
                pageRec.SaveThumbnail(page.CreateThumbnail(), true);
            }
            page.Parent = null;
            page.Dispose();
        }

        //====[ NewPage ]============================================
        //
        //  Create a new page, and optionally add it to a project.
        //  Works with an existing page.
        //
        //===========================================================
        public static Page NewPage(MainWindow mainWindow,
                                   NewPageProps props,
                                   string copyFrom)
        {
            // The location starts as Unknown. The private overload switches it to ProjectManager
            // when props names a project.
            return NewPage(mainWindow, props, PageLocation.Unknown, null, copyFrom);
        }

        public static Page NewPage(MainWindow mainWindow,
                                   NewPageProps props,
                                   Page pageToCopy)
        {
            // The page passed in is disposed by the private overload after it has been cloned.
            return NewPage(mainWindow, props, PageLocation.Unknown, null, pageToCopy);
        }

        //====[ OpenPage ]====
        //
        //  This assumes that your page is will be in the database already.
        //  If you are trying to create one that is in memory, Just use 
        //  _mainWindow.Open(). 
        //
        //====================================================
        public static Page OpenPage(MainWindow mainWindow, int pageId)
        {
            // By id. The main window's ProjectContext must be non-null. An id that matches nothing
            // gives a null record, and the last overload turns that into null.
            if (mainWindow == null)
            {
                return null;
            }
            return OpenPage(mainWindow, mainWindow.ProjectContext.GetPage(pageId));
        }
        public static Page OpenPage(MainWindow mainWindow, string pagePath)
        {
            if (mainWindow == null)
            {
                return null;
            }
            // Same as the id form, but the record is looked up by path.
            return OpenPage(mainWindow, mainWindow.ProjectContext.GetPage(pagePath));
        }
        public static Page OpenPage(MainWindow mainWindow, MpsPage pageRec)
        {
            if (pageRec == null || mainWindow == null)
            {
                return null;
            }

            // The record and the ProjectManager location are set before LoadPage, so the load, and
            // any save made by FinalizeLoad, go to that record.
            Page page = Factory(mainWindow);
            if (page == null)
            {
                return null;
            }

            page._pageRec = pageRec;
            page._pageLocation = PageLocation.ProjectManager;

            if (pageRec.LoadPage(page) == false)
            {
                return null;
            }
            page.FinalizeLoad();
            return page;
        }

        public static bool SaveAsFile(Page page, string fileName, bool createNew)
        {
            // The single-argument Save writes the file; the page's own location is changed only
            // after that succeeds.
            if ((page == null) ||
                (!page.Save(fileName)))
            {
                return false;
            }

            // With createNew the page stays bound to where it was, so a copy is written. Otherwise
            // the page becomes a File page, and a page that was not already a file gets a fresh
            // record named after it, detached from any project record.
            if (!createNew)
            {
                if (page.Location != PageLocation.File)
                {
                    page._pageRec = new MpsPage(page.Name);
                }
                page._fileName = fileName;
                page._pageLocation = PageLocation.File;
            }
            return true;
        }

        public static Page SaveAsPage(MainWindow mainWindow, Page page, string newName,
                                      string project, bool overwrite)
        {
            if (mainWindow == null || page == null)
            {
                return null;
            }
            MpsContext context = mainWindow.ProjectContext;
            // The project is resolved by name. A null context gives a null project, and the final
            // overload then returns null.
            return SaveAsPage(mainWindow, page, newName, (context == null) ? null : context.GetProject(project),
                              overwrite);
        }

        public static Page SaveAsPage(MainWindow mainWindow, Page page, string newName,
                                      int projectID, bool overwrite)
        {
            if (mainWindow == null || page == null)
            {
                return null;
            }

            MpsContext context = mainWindow.ProjectContext;
            // As above, with the project resolved by id.
            return SaveAsPage(mainWindow, page, newName, (context == null) ? null : context.GetProject(projectID),
                              overwrite);
        }

        public static Page SaveAsPage(MainWindow mainWindow, Page page, string newName,
                                      MpsProject project, bool overwrite)
        {
            if (mainWindow == null || page == null)
            {
                return null;
            }
            Page newPage = null;

            // An empty name falls back to DefaultName, which is "New Page" unless a subclass
            // overrides it.
            if (string.IsNullOrEmpty(newName))
            {
                newName = page.DefaultName;
            }

            // If this hasn't been saved yet, just rename it.
            if (page._pageRec.FirstParent == null)
            {
                // A record that is in no folder yet has never been added to a project, so the page
                // itself is renamed and added.
                page.Rename(newName);
                newPage = page;
            }
            else
            {
                // Otherwise a copy is made at ProjectManager location. The private NewPage
                // disposes the page passed in, so the caller's page must not be used after this
                // branch. props has no project, so the copy is added only by AddPage below.
                NewPageProps createProps = new NewPageProps(newName, page.Size);
                newPage = NewPage(mainWindow, createProps, PageLocation.ProjectManager, null, page);
                if (newPage == null)
                {
                    return null;
                }
            }

            // The above functions call save. So we definately are done by the time we get here.
            if (!AddPage(mainWindow.ProjectContext, newPage, project, null, overwrite))
            {
                return null;
            }
            return newPage;
        }

        public static bool AddPage(MpsContext context, Page page, string project, DataRecord afterRecord)
        {
            // Resolves the project by name. When that finds nothing and a context exists, the
            // five-argument AddPage falls back to the root project.
            return AddPage(context, page, (context == null) ? null : context.GetProject(project), afterRecord, false);
        }

        public static bool AddPage(MpsContext context, Page page, MpsProject project, DataRecord afterRecord)
        {
            // Unlike the five-argument form, this overload refuses a null project instead of using
            // the root.
            if (page == null || project == null)
            {
                return false;
            }
            return AddPage(context, page, project, afterRecord, false);
        }

        #endregion Static Operations

        #region Import Export Operations

        public static bool ExportPage(MainWindow mainWindow, int pageId, string fileName)
        {
            // Opens the project page by id and writes it to fileName. Returns false when the id
            // does not resolve.
            Page page = OpenPage(mainWindow, pageId);
            if (page == null)
            {
                return false;
            }
            return page.Save(fileName);
        }

        public static bool ExportPage(MainWindow mainWindow, string pagePath, string fileName)
        {
            // As above, looking the page up by path.
            Page page = OpenPage(mainWindow, pagePath);
            if (page == null)
            {
                return false;
            }
            return page.Save(fileName);
        }

        /// <summary>
        /// Creates a new page file based on the data passed in with the property sheet,
        /// and will only save the page if it has a file name.
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <param name="props"></param>
        /// <param name="fileName"></param>
        /// <param name="copyFrom">Either the page ID or a physical page file to copy
        /// layout from</param>
        /// <returns></returns>
        public static Page NewFile(MainWindow mainWindow, NewPageProps props,
                                   string fileName, string copyFrom)
        {
            // Creates a File-location page bound to fileName. copyFrom is read as a page id or a
            // page file path by the private NewPage.
            return NewPage(mainWindow, props, PageLocation.File, fileName, copyFrom);
        }

        /// <summary>
        /// Returns a page based on the filename given.
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Page LoadFile(MainWindow mainWindow, string fileName)
        {
            // The loaded object must be a Page. It then gets a fresh empty record, File location
            // and the file name, in that order, before FinalizeLoad, so any save FinalizeLoad
            // makes goes back to this file.
            Page page = Atom.LoadDynamic(mainWindow, fileName) as Page;
            if (page == null)
            {
                return null;
            }

            page._pageRec = new MpsPage();
            page._pageLocation = PageLocation.File;
            page._fileName = fileName;
            page.FinalizeLoad();
            // Stamps new creation properties onto the fresh record, replacing any creation data
            // for this load.
            SetPageCreateProps(page);

            return page;
        }
        /// <summary>
        /// Tells the page to prepare itself for export if you already have the atom loaded.
        /// </summary>
        /// <param name="fileName"></param>
        public void PreparePageForEvneliaImport(string fileName)
        {
            // A fresh record with an Unknown location means that, if FinalizeLoad decides to save,
            // Save returns false and only clears IsDirty. Creation properties are then stamped on
            // the new record.
            _pageRec = new MpsPage();
            this._pageLocation = PageLocation.Unknown;
            FinalizeLoad();
            SetPageCreateProps(this);
        }

        public static Page ImportFile(MainWindow mainWindow, string fileName,
                                      string name, string project)
        {
            if (mainWindow == null)
            {
                return null;
            }
            MpsContext context = mainWindow.ProjectContext;
            // Resolves the project by name. A null result lets the next overload fall back to the
            // root project.
            return ImportFile(mainWindow, fileName, name,
                (context == null) ? null : context.GetProject(project));
        }

        //====[ ImportFile ]=====================================
        //
        //  Loads a file from disk and adds it to the project,
        //  or to the root project if none is given.
        //
        //=======================================================
        public static Page ImportFile(MainWindow mainWindow, string fileName,
                                      string overrideName, MpsProject project)
        {
            // The file is loaded first. Without a project the context's root project is used.
            Page page = LoadFile(mainWindow, fileName);
            if (page == null)
            {
                return null;
            }
            if (project == null)
            {
                project = mainWindow.ProjectContext.RootProject;
            }
            // The name comes from overrideName, then the page's own name, then "Imported Page".
            // GenerateUniqueName then adapts it to the target project.
            string name = ((!string.IsNullOrEmpty(overrideName)) ? overrideName : page.Name);
            if (string.IsNullOrEmpty(name))
            {
                name = "Imported Page";
            }
            name = project.GenerateUniqueName(name);
            page.Name = name;
            // Added without overwrite. Adding switches the page from File to ProjectManager and
            // saves it into the project.
            if (!AddPage(mainWindow.ProjectContext, page, project, null, false))
            {
                return null;
            }
            return page;
        }

        //====[ AddPage ]============================================
        //
        //  Once a page has been created, you can add it to a 
        //  project if you want to.
        //
        //===========================================================
        public static bool AddPage(MpsContext context, Page page,
                                   MpsProject project, DataRecord afterRecord,
                                   bool overwrite)
        {
            // A page is added only once. A record that already has a parent folder is refused, and
            // a null project falls back to the context's root.
            if (page == null)
            {
                return false;
            }
            if (project == null && context != null)
            {
                project = context.RootProject;
            }
            if (project == null)
            {
                return false;
            }
            // Make sure the thing doesn't have a parent yet.
            if (page._pageRec.FirstParent != null)
            {
                return false;
            }
            // An empty name is replaced with DefaultName before the duplicate lookup.
            if (string.IsNullOrEmpty(page.Name))
            {
                page.Rename(page.DefaultName);
            }
            DataRecord rec = project.GetRecord(page.Name);
            if (rec != null)
            {
                // An existing record with the same name is removed only when overwrite is set and
                // its ObjectTypeID is 1030. Otherwise it stays in place and the new record is
                // added next to it.
                if (overwrite && rec.ObjectTypeID == 1030)
                {
                    project.Remove(rec);
                }
            }

            // Change location to Project Manager.
            page._pageLocation = PageLocation.ProjectManager;
            // The location is switched before insertion so the Save below writes into the project
            // record. A null afterRecord appends the record.
            if (afterRecord != null)
            {
                project.Insert(page._pageRec, afterRecord);
            }
            else
            {
                project.Add(page._pageRec);
            }
            bool tempOwner = false;

            // If the page does not yet belong to the MainWindow, then
            // assume that the owner is the Context's MainWindow.
            if (page.Parent == null && context != null)
            {
                // A page without a parent is attached to the context's main window only for the
                // duration of Save, then detached again.
                page.Parent = context.MainWindow;
                tempOwner = true;
            }

            page.Save();

            if (tempOwner)
            {
                page.Parent = null;
            }
            // Returns true whether or not Save succeeded.
            return true;
        }

        //====[ NewPage ]============================================
        //
        //  The guts of creating a new page.
        //
        //===========================================================
        private static Page NewPage(MainWindow mainWindow,
                                    NewPageProps props,
                                    PageLocation location,
                                    string fileName,
                                    string copyFrom)
        {
            // copyFrom that parses as an integer is treated as a project page id. Anything else is
            // treated as a page file, which must exist, have the expected file type, open, and
            // pass the version check. For example, "42" opens page 42, while a path loads the
            // file's first page.
            Page copyFromPage = null;
            MpsManager mngr = null;

        // Start of copy  Load it.
            if (!string.IsNullOrEmpty(copyFrom))
            {
                int pageId = -1;
                try
                {
                    pageId = int.Parse(copyFrom);
                }
                catch
                {
                    // A parse failure leaves -1. The text "-1" also parses to -1, so it is handled
                    // as a file path.
                    pageId = -1;}
                // It's either a project page or a file.
                if (pageId != -1)
                {
                    copyFromPage = OpenPage(mainWindow, pageId);
                    if (copyFromPage == null)
                    {
                        return null;
                    }
                }
                else
                {
                    if (!File.Exists(copyFrom))
                    {
                        return null;
                    }
                    if (!FileExtensionManager.IsFileType(FileType.Evnelia7_Overlay, copyFrom))
                    {
                        return null;
                    }

                    mngr = new MpsManager();
                    if (mngr.Open(copyFrom) == false)
                    {
                        return null;
                    }
                    if (mainWindow.AppMngr.AppUI.CheckFileVersion(mngr) == false)
                    {
                        mngr.Close();
                        return null;
                    }
                    // The first page of the opened file supplies the layout to copy. If there is
                    // none, the manager is closed and null is returned.
                    MpsPage mpsPage = mngr.FindFirstPage(true);
                    if (mpsPage != null)
                    {
                        copyFromPage = OpenPage(mainWindow, mpsPage);
                    }

                    if (copyFromPage == null)
                    {
                        mngr.Close();
                        return null;
                    }
                }
            }
        // end of copy  Load it.

            Page newPage = NewPage(mainWindow, props, location,
                                   fileName, copyFromPage);
            // The file's manager stays open until the new page has been built from its page, then
            // it is closed.
            if (mngr != null)
            {
                mngr.Close();
            }

            return newPage;
        }

        /// <summary>
        /// Without a source page a fresh page of props.Size is made. With one, the source is cloned
        /// and disposed. The location is set from props.Project, and the page is renamed, stamped
        /// and optionally added to the project.
        /// </summary>
        private static Page NewPage(MainWindow mainWindow,
                                    NewPageProps props,
                                    PageLocation location,
                                    string fileName,
                                    Page pageToCopy)
        {
            if (props == null)
            {
                return null;
            }
            Page page = null;

        // Start of copy  Use it.
            // If we have a page we are copying, then create a new one, and overwrite
            // the pertenant values.
            if (pageToCopy != null)
            {
                // The clone's record is replaced below with a copy made through a temporary
                // DataFolder. Afterwards the copy is removed from that folder, so it sits in no
                // folder, which is the state AddPage requires.
                page = (Page)pageToCopy.Clone();
                if (pageToCopy.PageRecord != null)
                {
                    DataFolder folder = new DataFolder();

                    page._pageRec = (MpsPage)pageToCopy.PageRecord.CopyTo(folder);
                    page._pageRec.RemoveFrom(folder, false);
                }
                // The source page is always disposed here, including pages opened by the copyFrom
                // overload.
                pageToCopy.Dispose();
            }
        // end of copy  Use it.

            if (page == null)
            {
                page = Factory(mainWindow);
                // Only a freshly made page takes props.Size. A cloned page keeps the size of the
                // page it was copied from.
                page.Size = props.Size;
            }

            if (page == null)
            {
                return null;
            }

            // Change location to proper type.
            page._pageLocation = props.Project != null ? PageLocation.ProjectManager : location;
            // A named project always wins and makes this a ProjectManager page. The file name is
            // kept only for File pages.
            if (location == PageLocation.File)
            {
                page._fileName = fileName;
            }
            // If the record refuses props.Name, a cloned page keeps the name it was copied with.
            page.Rename(props.Name);
            SetPageCreateProps(page);

            // With a project, the page is inserted after props.AfterRecord (or appended) and
            // saved. A failed add returns null.
            if (props.Project != null)
            {
                if (!AddPage((mainWindow == null) ? null : mainWindow.ProjectContext, page, props.Project, props.AfterRecord,
                    false))
                {
                    return null;
                }
            }

            return page;
        }
        /// <summary>
        /// Writes creation metadata into the page's record: the host product as both Target and
        /// CreatedWith, the current local time as culture-formatted text, and the current Windows
        /// account name.
        /// </summary>
        public static void SetPageCreateProps(Page page)
        {
            if (page == null)
            {
                return;
            }
            if (page.AppMngr != null)
            {
                page.Properties[ContentPropertyList.Type.Target] = page.AppMngr.HostProduct.ToString();
                page.Properties[ContentPropertyList.Type.CreatedWith] = page.AppMngr.HostProduct.ToString();
            }
            page.Properties[ContentPropertyList.Type.CreatedAt] = DateTime.Now.ToString();
            page.Properties[ContentPropertyList.Type.CreatedBy] = WindowsIdentity.GetCurrent().Name;
        }
        #endregion

        #region Factory

        /// <summary>
        /// Every creation path goes through this to make a blank page bound to the main window.
        /// </summary>
        public static Page Factory(MainWindow mainWindow)
        {
            return new Page(mainWindow);
        }

        #endregion
        #endregion Instance Methods

        #region Private Constants
        protected const int _pageLabelMargin = 5;
        #endregion

        #region Private Members

        //====[ Private Members ]====
        private bool _openAsPopup;
        /// <summary>
        /// Result reported by ShowDialog. It stays at its default until the page is closed.
        /// </summary>
        private DialogReturn _dialogReturn;
        /// <summary>
        /// The backing record for name, properties, theme guid and storage. It is null after
        /// Dispose, and every reader checks for that.
        /// </summary>
        private MpsPage _pageRec;
        /// <summary>
        /// Where Save and Reload go. It is set by OpenPage, LoadFile, SaveAsFile, NewPage and
        /// AddPage.
        /// </summary>
        private PageLocation _pageLocation;
        /// <summary>
        /// Used only while the location is File.
        /// </summary>
        private string _fileName;
        private bool _disposed;
        /// <summary>
        /// Written as the "version" attribute of every saved page element.
        /// </summary>
        private readonly string _currentVersion = "1.0";

        #endregion Private Members

        #region Page Properties & Replace Functions

        /// <summary>
        /// The getter reports the Normal-state symbol id of the background image. The setter
        /// replaces the whole AtomImage, so wrap settings and other state images from the previous
        /// one are not kept.
        /// </summary>
        public override string PropertySymbol
        {
            get
            {
                if (_bkgImage == null)
                {
                    return null;
                }

                return _bkgImage.GetSymbolId(AtomImageType.Normal);
            }
            set
            {
                _bkgImage = new AtomImage(value, MainWindow.MediaManager);
            }
        }

        public ContentPropertyList Properties
        {
            // Properties live on the record, so they are null once the page is disposed.
            get
            {
                if (_pageRec == null)
                {
                    return null;
                }
                return _pageRec.Properties;
            }
        }
        #endregion Page Properties

        #region IsDirty

        //====[IsDirty ]===========================================================
        //
        //  Returns true if this specific class' edit operations have been called
        //  (for example, its position, theme, name,... changed)
        //  Use this function when determining whether to save a page or not.
        //========================================================================
        public bool IsDirty { get; set; }
        public bool AlwaysSave { get; set; }
        /// <summary>
        /// Always true here; subclasses may override it.
        /// </summary>
        public virtual bool UseCaching
        {
            get { return true; }
        }
        #endregion

        #region Video

        //==========[ VideoBox ]==========================================================
        public Video VideoBox
        {
            get
            {
                // Returns the Video child found by ChildFind, or null when there is none.
                return (Video)ChildFind(null, typeof(Video), true , false);
            }
        }

        #endregion

        #region PropertyPane

        //====[ GetPropertyEnumerator ]==============================

        public override IEnumerator GetPropertyEnumerator()
        {
            // Entries appear in the property pane in the order they are yielded. Power-user
            // entries and group properties are inserted at fixed points in that order.
            yield return new PelteMex.WinControls.PropertyPaneProperty("BkgImage", 52);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BkgImageWrap", 55);
            yield return new PelteMex.WinControls.PropertyPaneProperty("Events", 17);
            yield return new PelteMex.WinControls.PropertyPaneProperty("Theme", 47);
            yield return new PelteMex.WinControls.PropertyPaneProperty("SubClassId", 5);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BgColor", 7);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BgGradient", 8);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BgGradientColor", 9);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BorderColor", 10);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BorderWidth", 11);
            yield return new PelteMex.WinControls.PropertyPaneProperty("BorderStyle", 12);

            // Data binding appears only for power users, just before the group properties.
            if (LWDataManager.IsPowerUser)
            {
                yield return new PelteMex.WinControls.PropertyPaneProperty(XmlNode_DataBinding, 1000);
            }

            foreach (PropertyPaneProperty prop in GetGroupProps())
            {
                yield return prop;
            }

            yield return new PelteMex.WinControls.PropertyPaneProperty(XmlNode_ClientMargin, 63);

            // Scrolling and swipe settings are shown only to power users.
            if (LWDataManager.IsPowerUser)
            {
                yield return new PelteMex.WinControls.PropertyPaneProperty("HostOverrideSwipeStyle", 1000);
                yield return new PelteMex.WinControls.PropertyPaneProperty("HostOverrideScrollVisibility", 1000);
                yield return new PelteMex.WinControls.PropertyPaneProperty("HostOverrideScrollSize", 1000);
                yield return new PelteMex.WinControls.PropertyPaneProperty("Scrollable", 1000);
                yield return new PelteMex.WinControls.PropertyPaneProperty("SwipeStyle", 1000);
                yield return new PelteMex.WinControls.PropertyPaneProperty("ScrollVisibility", 1000);
            }
        }

        public override Theme.Class ClassType
        {
            // Pages take the Window class of their theme.
            get { return Theme.Class.Window; }
        }

        #endregion

        #region Save/Load
        public override string XmlNode_ObjectProp
        {
            // Uses the same element name as XmlNode_Object.
            get { return XmlNode_Object; }
        }

        //====[ Load ]============================================

        //===========================================================
        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            // A "popup" or dynamic-wrapper element is unwrapped to its inner page element first.
            // Then each direct child element is matched by name, ignoring case.
            string themeId = null;
            if (string.Equals(node.Name, "popup", StringComparison.OrdinalIgnoreCase)
                || string.Equals(node.Name, keyDynamicWrapper, StringComparison.OrdinalIgnoreCase))
            {
                node = node.SelectSingleNode(XmlNode_Object);
            }
            
            SymbolReference bkgSymbol = null;
            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext())
            {
                if (string.Equals(iter.Current.Name, "stretchbackgroundimg", StringComparison.OrdinalIgnoreCase))
                {
                    bool stretchBkgImg = XmlConvert.ToBoolean(iter.Current.GetAttribute(Atom.XmlAttr_Value,
                                                      string.Empty));
                }
                else if (string.Equals(iter.Current.Name, "symRef", StringComparison.OrdinalIgnoreCase))
                {
                    // This is deprecated  It uses a vaguely guid.
                    bkgSymbol = new SymbolReference(iter.Current, MainWindow.MediaManager);
                }
                else if (Location == PageLocation.File &&
                    string.Equals(iter.Current.Name, "properties", StringComparison.OrdinalIgnoreCase))
                {
                    Properties.Load(iter.Current);
                }
                else if (string.Equals(iter.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    base.Load(iter.Current, bDisplay);
                }
                else if (string.Equals(iter.Current.Name, "themeID", StringComparison.OrdinalIgnoreCase))
                {
                    // The raw theme id is kept and parsed only after all children have been read.
                    themeId = iter.Current.GetAttribute(Atom.XmlAttr_Value, string.Empty);
                }
                else if (string.Equals(iter.Current.Name, "backgroundSymbol", 
                    StringComparison.OrdinalIgnoreCase))
                {
                    bkgSymbol = new SymbolReference(iter.Current.GetAttribute(Atom.XmlAttr_Value, string.Empty),
                        0, MainWindow.MediaManager);
                }

            }
            // Any background symbol found becomes a new stretched AtomImage that replaces
            // _bkgImage.
            if (bkgSymbol != null)
            {
                 this._bkgImage = new AtomImage();
                 this._bkgImage.SetSymbolRef(AtomImageType.Normal, bkgSymbol);
                 this._bkgImage.ImageWrap = AtomImageWrap.Stretch;
            }
            
            // The override is reset before parsing, so a file without a usable themeID falls back
            // to the project theme. A malformed guid is ignored and leaves no override.
            _overrideThemeId = System.Guid.Empty;
            if (!string.IsNullOrEmpty(themeId))
            {
                try
                {
                    _overrideThemeId = new Guid(themeId);
                }
                catch 
                {
                    // eat it. don't worry about bad file.
                }
            }

            // The resolved theme is applied through the base setter, and subclass-id dependents
            // are refreshed. The method always returns true.
            LiveTheme = this.GetTheme();   
            ParentSubClassIdChanged();
            return (true);
        }

        //====[ Save ]===============================================

        //===========================================================
        public override void Save(XmlWriter writer)
        {
            // Writes the page element with its version and name. Modification metadata is stamped
            // on the record for every location, but the properties are written into the XML only
            // for File pages.
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString("version", _currentVersion);
            writer.WriteAttributeString(XmlNode_Name, Name);
            if (Properties != null)
            {
                Properties[ContentPropertyList.Type.ModifiedAt] = DateTime.Now.ToString();

                Properties[ContentPropertyList.Type.ModifiedBy] = WindowsIdentity.GetCurrent().Name;

                if (AppMngr != null)
                {
                    Properties[ContentPropertyList.Type.ModifiedWith] = AppMngr.HostProduct.ToString();
                }
            }
            if (Properties != null && Location == PageLocation.File)
            {
                Properties.Save(writer);
            }
            // themeID is always written. An Empty guid reads back as no override.
            Atom.WriteXmlValue(writer, "themeID", _overrideThemeId.ToString());

            // Make sure that the export hardcodes always enabled.
            bool isEnabled = _enabled;
            // The page is saved as enabled whatever its runtime state, and the real flag is
            // restored right after the base class has written its part.
            _enabled = true;
            base.Save(writer);
            _enabled = isEnabled;

            writer.WriteEndElement();
        }
        /// <summary>
        /// Reads the theme applied to the property helper when there is one, otherwise resolves it
        /// through GetTheme. The setter goes straight to the base class and leaves _overrideThemeId
        /// untouched.
        /// </summary>
        public  Theme LiveTheme
        {
            get
            {
                if (_propHelper != null)
                {
                    return _propHelper.Theme;
                }
                return GetTheme();
            }
            set
            {
                base.Theme = value;
            }
        }

        //====[ OnProjectThemeChanged ]==============================

        public void OnProjectThemeChanged(Guid themeId)
        {
            // A page with an explicit theme ignores project theme changes. Otherwise the project's
            // new theme is applied directly.
            if (_overrideThemeId != Guid.Empty)
            {
                return;
            }
            LiveTheme = AppMngr.GetTheme(themeId);
        }


        //====[ OnUpdateLayout ]======================================
        //
        //  If  we have a resize, we need to re-evaluate our sizing
        // on the way down.
        //
        //===========================================================
        protected override void OnUpdateLayout()
        {
            // The page redraws itself after the base layout pass.
            base.OnUpdateLayout();
            Invalidate();
        }
        #endregion

        #region Supported Events
        public override ScriptEventType SupportedEventTypes
        {
            get
            {
                // PageOpen and PageClose are always supported. Power users add Design, Reconfigure
                // and Localize, and a page that is a target adds the six target events. For
                // example, a power user's target page supports 2 + 3 + 6 = 11 event types.
                ScriptEventType bitMask = (ScriptEventType.PageOpen | ScriptEventType.PageClose);

                bool supportsDesign = false;
                bool supportsReconfig = false;
                bool supportsLocalize = false;
                if (LWDataManager.IsPowerUser)
                {
                    supportsDesign = true;
                    supportsReconfig = true;
                    supportsLocalize = true;
                }
     
                if (supportsDesign)
                {
                    bitMask |= ScriptEventType.Design;
                }
                if (supportsReconfig)
                {
                    bitMask |= (ScriptEventType.Reconfigure);
                }
                if (supportsLocalize)
                {
                    bitMask |= (ScriptEventType.Localize);
                }
                if (_isTarget)
                {
                    bitMask |=  (ScriptEventType.TargetStart | ScriptEventType.TargetEnter | ScriptEventType.TargetLeave |
                       ScriptEventType.TargetAdd | ScriptEventType.TargetRemove | ScriptEventType.TargetCancel);
                }
                return bitMask;
            }
        }

        public override string FriendlyObjectName
        {
            // Fixed display name for this object type.
            get { return "Page"; }
        }
        #endregion

        #region PageLocation
        public enum PageLocation
        {
            /// <summary>
            /// Unknown is the default and makes Save and Reload return false.
            /// </summary>
            Unknown = 0,
            ProjectManager = 1,
            File = 2,
        }
        #endregion
    }
}
