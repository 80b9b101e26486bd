/*
 * A modal dialog for editing a script in one of three modes: the script of one event shared by a
 * list of owners, a macro, or a snippet. Each mode-specific constructor chains to the
 * parameterless one, adds its own header row, and then calls Init. Init picks an ICodeEditor,
 * builds the category panel, the popups and the saved settings, and loads the starting script into
 * the editor. Category clicks, favorites, search results, macros and snippets all insert code
 * through the editor. On save, DoSaveAndExit generates code from the editor and writes it back
 * into the event, macro or snippet. Closing without saving goes through MaybePromptAndSave, and
 * window and editor settings are stored on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Configuration;
using System.Text.RegularExpressions;
using DataManager;

using PelteMex.Core;
using PelteMex.ActionMenu;
using PelteMex.AppManager;
using PelteMex.AseActionCommon;
using PelteMex.AseActions;
using PelteMex.AseCodeEditor;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore.Engine;
using PelteMex.Atlas;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;

using ProjectSys;

namespace PelteMex.Dialogs
{
	using AseAction = PelteMex.AseActions.AseAction;
	public partial class ScriptEditor : Form
    {
        /// <summary>
        /// Minimum length of the search text before results are fetched. With 2, typing "a" closes
        /// the result popup and typing "ab" fills and opens it; this is checked in
        /// _searchText_TextChanged and MaybeOpenSearchMenu.
        /// </summary>
        private const int _mincharsToSearch = 2;
        private const string FAVORITE_TAG = "Favorite";
        /// <summary>
        /// Keys into LWDataManager.DesignSettings used by LoadSettings and SaveSettings.
        /// SaveSettings writes all six, and LoadSettings reads every one except
        /// SETTING_SHOW_CATEGORIES.
        /// </summary>
        public const string SETTING_SIMPLE_MODE = "ScriptEditorSimpleMode";
        public const string SETTING_AUTO_EDIT = "ScriptEditorAutoEdit";
        public const string SETTING_SHOW_CATEGORIES = "ScriptEditorShowCategories";
        public const string SETTING_FONT = "ScriptEditorFont";
        public const string SETTING_SHOW_LINENUMBERS = "ScriptEditorShowLineNums";
        public const string SETTING_WINDOW = "ScriptEditorWindow";

        /// <summary>
        /// Chosen by the constructors. It decides where DoSaveAndExit writes the generated script
        /// and how SetTitle builds the titles. None remains only when the parameterless constructor
        /// is used alone, and then SetTitle returns without touching the title.
        /// </summary>
        protected enum EditMode
        {
            None,
            Action,
            Macro,
            Snippet,
        }

        private AppMngr _appMngr;
        private AseActionManager _actionMngr;
        private SearchHelper _searchHelper;
        /// <summary>
        /// Every editing command, shortcut and insertion goes through this host. It is either a
        /// class loaded from the configured custom assembly or the default CodeWinHost.
        /// </summary>
        private ICodeEditor _codeWinHost;
        private AseCodeGen _codeGen;
        /// <summary>
        /// Code produced by ItemsGenCode at the most recent successful save.
        /// </summary>
        private string _resultScript;
        /// <summary>
        /// The event menu and the interrupt-type combo exist only in Action mode. They stay null
        /// otherwise, which the Ctrl+E handler and AdjustToolStripItems rely on.
        /// </summary>
        private ToolStripDropDownButton _eventMenu;
        private ToolStripComboBox _interruptTypeCombo;
        /// <summary>
        /// The title label and the properties button are created only in macro or snippet mode.
        /// </summary>
        private Label _editTitle;
        private ToolStrip _eventToolstrip;
        private Button _editProperties;
        private Image _favImage;
        private Image _unfavImage;
        /// <summary>
        /// Hidden label with the same bounds as the editor. AdjustToolStripItems keeps it aligned
        /// with the editor.
        /// </summary>
        private Label _blankMsg;
        private EditMode _editMode;
        /// <summary>
        /// Events that every edited owner has in common, built by GetEventList. The event menu and
        /// ScriptEventManager both use this list.
        /// </summary>
        private List<ScriptEvent> _editEventList;
        /// <summary>
        /// The event whose script is in the editor. It is replaced when the user switches events or
        /// deletes the current one.
        /// </summary>
        private ScriptEvent _editEvent;
        private List<IScriptEventOwner> _editEventOwners;
        private MpsMacro _macro;
        private AseSnippet _snippet;
        private ToolTip _toolTip;
        /// <summary>
        /// Set on each successful DoSaveAndExit and never reset after Init, so callers can tell
        /// through DidAnyEdit whether anything was written back.
        /// </summary>
        private bool _didAnyEdit;
        /// <summary>
        /// Folder used for the macro list, new macros and shared variables. When it is null the
        /// Macros button is disabled and those commands do nothing.
        /// </summary>
        private MpsFolder _context;
        /// <summary>
        /// A single popup reused for category lists and favorites. ResetActionMenu closes and
        /// clears it before each refill.
        /// </summary>
        protected ActionPopupMenu _actionMenu;
        protected ActionPopupMenu _searchResultMenu;
        /// <summary>
        /// The category control highlighted while its popup is open. menu_Closed clears the
        /// highlight.
        /// </summary>
        private ScriptEditorCategoryControl _activeCategory;

        public bool DidAnyEdit
        {
            get { return _didAnyEdit; }
        }
        /// <summary>
        /// Every other constructor chains here. Save starts disabled and is enabled when the editor
        /// reports a change through CodeWin_ModifiedChanged, or from the start when the event
        /// constructor receives isDifScripts.
        /// </summary>
        public ScriptEditor()
        {
            InitializeComponent();
            _editMode = EditMode.None;
            // Keeps the code pane at least 200 pixels wide when the splitter is dragged.
            _splitter.Panel2MinSize = 200;
            _saveBtn.Enabled = false;
        }
        
        /// <summary>
        /// The macro and snippet constructors pass null for the other object, so InitMacroOrSnippet
        /// picks the mode from whichever one is non-null.
        /// </summary>
        public ScriptEditor(AppMngr appMngr, MpsMacro macro)
            : this()
        {
            InitMacroOrSnippet(appMngr, macro, null);
        }
        public ScriptEditor(AppMngr appMngr, AseSnippet snippet)
            : this()
        {
            InitMacroOrSnippet(appMngr, null, snippet);
        }
        /// <summary>
        /// Edits one event across several owners at once. editEvent must be non-null because its
        /// Script and InterruptType are read here. isDifScripts enables Save at once, so the shared
        /// script can be written back to every owner without first changing it.
        /// </summary>
        public ScriptEditor(AppMngr appMngr, List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts)
            : this()
        {
            _editMode = EditMode.Action;
            _editEventOwners = eventOwnerList;
            _editEvent = editEvent;
            if (isDifScripts)
            {
                _saveBtn.Enabled = true;
            }

            // The event toolstrip sits directly under the main toolstrip, and the editor starts 25
            // pixels lower, at top + height.
            int top = _toolStrip.Height;
            int height = 25;
            _eventToolstrip = new ToolStrip();
            _eventToolstrip.RenderMode = ToolStripRenderMode.System;
            _eventToolstrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            _eventToolstrip.GripStyle = ToolStripGripStyle.Hidden;
            _eventToolstrip.Bounds = new Rectangle(0, top, _splitter.Panel2.ClientRectangle.Width, height);
            _eventToolstrip.Anchor = AnchorStyles.Left;
            _splitter.Panel2.Controls.Add(_eventToolstrip);

            // Init creates _codeWinHost, so it must run before the watermark below is assigned to
            // it.
            Init(appMngr, _editEvent.Script, top + height);
            SetTitle();
            if (_editEventOwners != null)
            {
                // Builds a watermark from up to three owner bitmaps, each fitted into a 75x75 box
                // and shifted 10 pixels diagonally from the previous one. With five owners
                // numBitmaps becomes 3 and the bitmap is 75 + 2*10 = 95 pixels square. Owner 2 is
                // drawn first at offset 0, then owner 1 at 10, and owner 0 last at 20, so owner 0
                // ends up on top.
                const int maxToShow = 3;
                const int maxSize = 75;
                const int offset = 10;

                // combine bitmaps into a single image
                int numBitmaps = _editEventOwners.Count;
                if (numBitmaps > maxToShow)
                {
                    numBitmaps = maxToShow;
                }

                int watermarkSize = maxSize + (numBitmaps - 1)*offset;
                Bitmap watermarkBmp = new Bitmap(watermarkSize, watermarkSize);

                int startOffset = 0;
                for (int i = numBitmaps - 1; i >= 0; i--)
                {
                    Bitmap actionBmp = _editEventOwners[i].CreateBitmap();
                    // Common.AspectRect is given the source size and the 75x75 box. The rectangle
                    // it returns is drawn shifted by startOffset inside the square.
                    Rectangle rect = Common.AspectRect(actionBmp.Width, actionBmp.Height, maxSize, maxSize);

                    Graphics.FromImage(watermarkBmp).DrawImage(actionBmp, new Rectangle(rect.X + startOffset, rect.Y + startOffset, rect.Width, rect.Height), new Rectangle(0, 0, actionBmp.Width, actionBmp.Height), GraphicsUnit.Pixel);
                    startOffset += offset;
                }
                _codeWinHost.Watermark = watermarkBmp;
            }

            // The event list is built once here. eventList_ItemClicked may change it afterwards
            // through ScriptEventManager.
            _editEventList = GetEventList(_editEventOwners);

            _eventMenu = new ToolStripDropDownButton(null, PelteMex.DesignerCore.Properties.Resources.Event);
            _eventMenu.DropDownOpening += _eventMenu_DropDownOpening;
            _eventMenu.ToolTipText = "Events (Ctrl+E)";
            _eventToolstrip.Items.Add(_eventMenu);

            _interruptTypeCombo = new ToolStripComboBox();
            _interruptTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            // Only these three interrupt types are offered. If the event's current type is not
            // among them, the index stays -1 and nothing is selected. The change handler is
            // attached after the initial SelectedIndex is set, so filling the combo does not mark
            // the script modified.
            AseInterruptType[] interruptEnums = { AseInterruptType.SuspendAll, AseInterruptType.LeaveAsIs, AseInterruptType.InterruptAll };
            int curInterruptTypeIndex = -1;
            foreach (AseInterruptType interruptType in interruptEnums)
            {
                int i = _interruptTypeCombo.Items.Add(interruptType);
                if (interruptType == _editEvent.InterruptType)
                {
                    curInterruptTypeIndex = i;
                }
            }
            if (curInterruptTypeIndex >= 0)
            {
                _interruptTypeCombo.SelectedIndex = curInterruptTypeIndex;
            }
            _interruptTypeCombo.SelectedIndexChanged += _interruptTypeCombo_SelectedIndexChanged;

            // The Execute label and the combo are appended to the main toolstrip, after a
            // separator, not to the event toolstrip.
            ToolStripLabel executeLbl = new ToolStripLabel("Execute: ");
            executeLbl.TextAlign = ContentAlignment.MiddleCenter;
            executeLbl.Anchor = AnchorStyles.Right;
            _toolStrip.Items.Add(new ToolStripSeparator());
            _toolStrip.Items.Add(executeLbl);
            _interruptTypeCombo.FlatStyle = FlatStyle.Flat;
            _toolStrip.Items.Add(_interruptTypeCombo);

            SetEventTitle();
        }

        /// <summary>
        /// Syncs the combo to _editEvent after a switch of events. The handler is detached
        /// meanwhile, so this programmatic change neither writes back into the event nor marks the
        /// editor modified.
        /// </summary>
        private void SetCurInterruptType()
        {
            _interruptTypeCombo.SelectedIndexChanged -= _interruptTypeCombo_SelectedIndexChanged;
            for (int i = 0; i < _interruptTypeCombo.Items.Count; i++)
            {
                if ((AseInterruptType)_interruptTypeCombo.Items[i] == _editEvent.InterruptType)
                {
                    _interruptTypeCombo.SelectedIndex = i;
                    break;
                }
            }
            _interruptTypeCombo.SelectedIndexChanged += _interruptTypeCombo_SelectedIndexChanged;
        }
        /// <summary>
        /// Writes the chosen type straight into _editEvent and marks the editor modified. This
        /// enables Save and makes closing prompt.
        /// </summary>
        private void _interruptTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            _editEvent.InterruptType = (AseInterruptType)((ToolStripComboBox)sender).SelectedItem;
            _codeWinHost.SetModified();
        }
        /// <summary>
        /// Builds text such as "User Event:   " followed by the event's prototype. Every non-User
        /// type is labelled "System".
        /// </summary>
        private void SetEventTitle()
        {
            string title = (_editEvent.Type == ScriptEventType.User ? "User" : "System");
            title += " Event:   ";
            title += ScriptEvent.EventPrototype(_editEvent.Type, _editEvent.Name);
                
            _eventMenu.Text = title;
            _eventMenu.ToolTipText = _editEvent.Description;
        }

        /// <summary>
        /// If both arguments are null, the mode stays None and a null script is loaded. A square
        /// 25x25 properties button is placed under the toolstrip, with the title label to its right
        /// at the same top. Double-clicking the label does the same as the button.
        /// </summary>
        private void InitMacroOrSnippet(AppMngr appMngr, MpsMacro macro, AseSnippet snippet)
        {
            _macro = macro;
            _snippet = snippet;
            if (_macro != null)
            {
                _editMode = EditMode.Macro;
            }
            else if (_snippet != null)
            {
                _editMode = EditMode.Snippet;
            }

            int top = _toolStrip.Height;
            int height = 25;
            _editProperties = new Button();
            _editProperties.Image = PelteMex.CoreDialogs.Resources.PropertiesHS;
            _editProperties.Bounds = new Rectangle(0, top, height, height);
            _editProperties.Anchor = AnchorStyles.Left;
            _editProperties.Click += _macroProperties_Click;
            _editTitle = new Label();
            _editTitle.Bounds = new Rectangle(height, top, _splitter.Panel2.ClientRectangle.Width, height);
            _editTitle.Anchor = AnchorStyles.Left;
            _editTitle.TextAlign = ContentAlignment.MiddleLeft;
            _editTitle.MouseDoubleClick += new MouseEventHandler(_macroTitle_MouseDoubleClick);
            _splitter.Panel2.Controls.Add(_editProperties);
            _splitter.Panel2.Controls.Add(_editTitle);

            string scriptCode = null;
            if (_editMode == EditMode.Macro)
            {
                scriptCode = _macro.Script;
            }
            else if (_editMode == EditMode.Snippet)
            {
                scriptCode = _snippet.Script;
            }
            Init(appMngr, scriptCode, top + height);
            SetTitle();
        }

        /// <summary>
        /// The order matters. _context is set first because both kinds of editor constructor take
        /// it. LoadSettings runs after the editor exists, since it sets editor properties.
        /// SetEditCode comes last, after the panel and the popups are built.
        /// </summary>
        private void Init(AppMngr appMngr, string scriptCode, int topMargin)
        {
            // In Action mode the context is the first owner's project folder, and in Macro mode
            // the folder that holds the macro. For snippets the context is null, which disables
            // the Macros button and turns the new-macro and shared-variable commands into no-ops.
            if (_editMode == EditMode.Action && _editEventOwners != null && _editEventOwners.Count > 0)
            {
                _context = _editEventOwners[0].ProjectFolder;
            }
            else if (_editMode == EditMode.Macro && _macro != null)
            {
                _context = _macro.GetContainingFolder();
            }
            else
            {
                _context = null;
            }
            // Fills the ToolTip component with the shortcut hints for the Save and Cancel buttons
            // and, if created, the properties button.
            _macrosButton.Enabled = _context != null;

            _appMngr = appMngr;
            _codeGen = appMngr.CodeGen;
            _actionMngr = appMngr.ActionMngr;
            _didAnyEdit = false;

            _favImage = PelteMex.DesignerCore.Properties.Resources.Favorites16;
            _unfavImage = PelteMex.DesignerCore.Properties.Resources.UnFavorites16;
            _toolTip = new ToolTip();
            _toolTip.SetToolTip(_saveBtn, "Save and Exit (Ctrl+S)");
            _toolTip.SetToolTip(_cancelBtn, "Cancel and Exit");
            if (_editProperties != null)
            {
                _toolTip.SetToolTip(_editProperties, "Edit Properties");
            }
            
            _searchHelper = new SearchHelper(SearchType.ActionItems);

            _codeWinHost = null;
            // If the UseCustomEditor app setting converts to true with XmlConvert.ToBoolean and an
            // assembly name is configured, every class in that assembly that implements
            // ICodeEditor is checked for a constructor taking (AppMngr, AseCodeGen, MpsFolder,
            // ToolStrip). The loop does not stop at the first match, so the last class that
            // qualifies wins.
            string useCustomEditor = ConfigurationManager.AppSettings.Get("UseCustomEditor");
            string customEditorAssembly = ConfigurationManager.AppSettings.Get("CustomEditorAssembly");
            if (!string.IsNullOrEmpty(useCustomEditor) && XmlConvert.ToBoolean(useCustomEditor) && !string.IsNullOrEmpty(customEditorAssembly))
            {
                try
                {
                    Assembly customAssembly = Assembly.Load(customEditorAssembly);
                    Type[] types = customAssembly.GetTypes();
                    foreach (Type type in types)
                    {
                        if (type.IsClass && Common.ImplementsInterface(type, typeof(PelteMex.AseCodeEditor.ICodeEditor)))
                        {
                            ConstructorInfo constructor = type.GetConstructor(new Type[] { typeof(AppMngr), typeof(AseCodeGen), typeof(MpsFolder), typeof(ToolStrip) });
                            if (constructor != null)
                            {
                                _codeWinHost = (ICodeEditor)constructor.Invoke(new object[] { _appMngr, _codeGen, _context, _toolStrip });
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            if (_codeWinHost == null)
            {
                _codeWinHost = new CodeWinHost(_appMngr, _codeGen, _context);
            }
            // The editor fills Panel2 below topMargin. AdjustToolStripItems recomputes these
            // bounds when the form or the toolstrip resizes.
            _codeWinHost.WinControl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            _codeWinHost.WinControl.Bounds = new Rectangle(0, topMargin, _splitter.Panel2.ClientRectangle.Width, _splitter.Panel2.ClientRectangle.Height - topMargin);
            _codeWinHost.WinControl.KeyDown += _codeWinHost_KeyDown;
            _codeWinHost.WinControl.KeyPress += _codeWinHost_KeyPress;
            _codeWinHost.ContextMenu += CodeWin_ContextMenu;
            _codeWinHost.ModifiedChanged += CodeWin_ModifiedChanged;
            _splitter.Panel2.Controls.Add(_codeWinHost.WinControl);

            _blankMsg = new Label();
            _blankMsg.Bounds = new Rectangle(0, topMargin, _splitter.Panel2.ClientRectangle.Width, _splitter.Panel2.ClientRectangle.Height - topMargin);
            _blankMsg.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            _blankMsg.TextAlign = ContentAlignment.MiddleLeft;
            _blankMsg.Text = "Select and action from the category list at the left, or just start typing to search for an action.";
            _splitter.Panel2.Controls.Add(_blankMsg);
            _blankMsg.Visible = false;

            // Mouse wheel movement over the search box scrolls the result popup, since focus stays
            // in the box while results show.
            _searchText.MouseWheel += _searchText_MouseWheel;
            // The category and favorites popup shows three description lines per item. As a
            // top-level menu it returns focus to the editor when it closes.
            _actionMenu = CreateActionPopup(null, 3, false, actionMenu_ItemSelected);
            // The search popup is fixed at 400x400. AutoFocus is false so the keyboard stays in
            // the search box while the user types.
            _searchResultMenu = new ActionPopupMenu(null, _favImage, _unfavImage, null, false);
            _searchResultMenu.DescriptionLines = 3;
            _searchResultMenu.AutoFocus = false;
            _searchResultMenu.MinimumSize = new Size(400, 400);
            _searchResultMenu.MaximumSize = new Size(400, 400);
            _searchResultMenu.ItemSelected += searchResultMenu_ItemSelected;
            _searchResultMenu.IconClicked += searchResultMenu_IconClicked;
            _searchResultMenu.Closed += menu_Closed;

            // LoadSettings also restores the window bounds, so it has to run before the form is
            // shown.
            LoadSettings();
            PopulatePanel1();
            // Loads the starting script. Macro and snippet modes pass a null event, and Action
            // mode passes a null macro.
            _codeWinHost.SetEditCode(scriptCode, _editEvent, _macro);
            _splitter.ActiveControl = _codeWinHost.WinControl;
            _codeWinHost.WinControl.Focus();
        }

        /// <summary>
        /// Screen objects start expanded and appearance, programming and audio, video and speech
        /// start collapsed; any other group starts expanded.
        /// </summary>
        private bool DefaultDropStateForGroup(CategoryGroup dropGroup)
        {
            switch (dropGroup)
            {
                case CategoryGroup.ScreenObject:
                    return true;

                case CategoryGroup.Appearance:
                case CategoryGroup.Programming:
                case CategoryGroup.AudioVideoSpeech:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Uses a setting key such as "Appearance_dropped". When nothing is stored, the default
        /// comes from DefaultDropStateForGroup. The stored value is cast straight to bool.
        /// </summary>
        private bool LoadDropState(CategoryGroup dropGroup)
        {
            return (bool)_appMngr.SettingsCache.GetSetting(string.Format("{0}_{1}", Enum.GetName(typeof(CategoryGroup), dropGroup), "dropped"), DefaultDropStateForGroup(dropGroup));
        }
        /// <summary>
        /// Stores the expanded state under the same key that LoadDropState reads.
        /// </summary>
        private void SaveDropState(CategoryGroup dropGroup, bool value)
        {
            _appMngr.SettingsCache.SetSetting(string.Format("{0}_{1}", Enum.GetName(typeof(CategoryGroup), dropGroup), "dropped"), value);
        }
        private void SizePanel1()
        {
            SizePanel1(false);
        }
        /// <summary>
        /// Width is the panel's client width minus its horizontal padding. For a 198-pixel panel
        /// with 5-pixel padding each side, that is 188, reduced further by the system scrollbar
        /// width when adjustForScrollbar is set. Each category control inside a dropper gets the
        /// dropper width minus the dropper panel's own padding.
        /// </summary>
        private void SizePanel1(bool adjustForScrollbar)
        {
            int newWidth = _splitter.Panel1.ClientRectangle.Width - _splitter.Panel1.Padding.Horizontal;
            if (adjustForScrollbar)
            {
                newWidth -= SystemInformation.VerticalScrollBarWidth;
            }
            foreach (Control ctrl in _splitter.Panel1.Controls)
            {
                ScriptEditorControlDropper drop = ctrl as ScriptEditorControlDropper;
                if (drop != null)
                {
                    drop.Width = newWidth;
                    foreach (Control itemCtrl in drop.ControlPanel.Controls)
                    {
                        itemCtrl.Width = drop.Width - drop.ControlPanel.Padding.Horizontal;
                    }
                }
            }
        }
        /// <summary>
        /// Restacks the droppers after one expands or collapses. The first starts at the top
        /// padding, minus the current scroll offset, and each following one sits Margin.All (5)
        /// below the previous. With top padding 5, scroll 0 and a first dropper 100 high, the
        /// second lands at 110.
        /// </summary>
        private void ShiftPanel1()
        {
            int yloc = _splitter.Panel1.Padding.Top;
            yloc -= _splitter.Panel1.VerticalScroll.Value;
            foreach (Control ctrl in _splitter.Panel1.Controls)
            {
                ScriptEditorControlDropper drop = ctrl as ScriptEditorControlDropper;
                if (drop != null)
                {
                    drop.Top = yloc;
                    yloc += drop.Height + _splitter.Panel1.Margin.All;
                }
            }
        }
        /// <summary>
        /// These three handlers cover the cases that change the usable width of Panel1: the
        /// splitter moving and the scrollbar appearing or disappearing. Each one resizes the
        /// droppers and repaints the panel with its children.
        /// </summary>
        private void _splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            SizePanel1();
            _splitter.Panel1.Invalidate(true);
        }
        private void _splitter_VScrollRemoved(object sender, EventArgs e)
        {
            SizePanel1();
            _splitter.Panel1.Invalidate(true);
        }
        private void _splitter_VScrollAdded(object sender, EventArgs e)
        {
            SizePanel1();
            _splitter.Panel1.Invalidate(true);
        }

        /// <summary>
        /// Fills the form's client rectangle in the panel's paint event, so the gradient spans the
        /// form's height and only the panel's own area is drawn. With visual styles, the colours
        /// are the two gradient colours of the Explorer bar header background. Without them, the
        /// window brush is used.
        /// </summary>
        private void Panel1_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r2 = this.ClientRectangle;
            Brush brush;
            if (Application.RenderWithVisualStyles)
            {
                System.Windows.Forms.VisualStyles.VisualStyleRenderer vsrBackground = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.ExplorerBar.HeaderBackground.Normal);
                Color color1 = vsrBackground.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.GradientColor1);
                Color color2 = vsrBackground.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.GradientColor2);
                brush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, color1, color2, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            }
            else
            {
                brush = SystemBrushes.Window;
            }
            e.Graphics.FillRectangle(brush, r2);
        }

		/// <summary>
		/// Builds one collapsible dropper per category group that has at least one category with a
		/// supported action. Each such category becomes a 20-pixel-high clickable control. Droppers
		/// stack from the panel's top padding with a gap of Panel1.Margin.All.
		/// </summary>
		private void PopulatePanel1()
		{
			Dictionary<string, List<string>> categoryGroups = _actionMngr.CategoryGroups;
			Dictionary<string, List<AseActionGroup>> categoryLists = _actionMngr.CategoryLists;
			
			int panelBot = 0;
			int left = _splitter.Panel1.ClientRectangle.X + _splitter.Panel1.Padding.Left;
			int top = _splitter.Panel1.Padding.Top;
			int width = _splitter.Panel1.ClientRectangle.Width - _splitter.Panel1.Padding.Horizontal;

			bool hasScrollbar = _splitter.Panel1.VerticalScroll.Visible;
			Array dropGroupValues = Enum.GetValues(typeof(CategoryGroup));
			int dropGroupIndex = 0;
			foreach (KeyValuePair<string, List<string>> curCategoryGroup in categoryGroups)
			{
				List<string> categoryNames = curCategoryGroup.Value;
				
				// Groups with no category names are skipped without using up a CategoryGroup
				// value.
				if (categoryNames == null || categoryNames.Count == 0)
					continue;

				bool addedAtLeastOneControl = false;

				ScriptEditorControlDropper controlDrop = new ScriptEditorControlDropper();
				controlDrop.Bounds = new Rectangle(left, top, width, controlDrop.HeaderHeight + controlDrop.ControlPanel.Padding.Top);
				controlDrop.Text = curCategoryGroup.Key;

				// The tag gives the CategoryGroup used as the drop-state setting key. The n-th
				// non-empty group in enumeration order gets the n-th enum value, and the index
				// advances even when the group later turns out to have no controls.
				controlDrop.Tag = dropGroupValues.GetValue(dropGroupIndex++);
				controlDrop.ToolTipText = curCategoryGroup.Key;

				int categoryTop = controlDrop.ControlPanel.Padding.Top;

				foreach (string curCategoryName in categoryNames)
				{
					List<AseActionGroup> actionGroupsInCategory = null;
					categoryLists.TryGetValue(curCategoryName, out actionGroupsInCategory);
					
					if (actionGroupsInCategory == null || actionGroupsInCategory.Count == 0)
						continue;

					// A category appears only if at least one action in it has the Support flag.
					// This is the same filter AddActionGroupItem applies, so clicking a listed
					// category always yields at least one menu item.
					bool hasSupportActions = false;

					foreach (AseActionGroup curActionGroup in actionGroupsInCategory)
					{
						AseAction action = curActionGroup.Action;
						if (action != null && (action.Flags & ActionFlags.Support) != 0)
						{
							hasSupportActions = true;
							break;
						}
					}
					if (!hasSupportActions)
						continue;

					addedAtLeastOneControl = true;

					ScriptEditorCategoryControl categoryControl = new ScriptEditorCategoryControl();
					categoryControl.Text = curCategoryName;
					categoryControl.ToolTipText = curCategoryName;
					categoryControl.Bounds = new Rectangle(controlDrop.ControlPanel.Padding.Left, categoryTop, controlDrop.Width - controlDrop.ControlPanel.Padding.Horizontal, 20);
					categoryControl.Click += categoryControl_clicked;
					controlDrop.ControlPanel.Controls.Add(categoryControl);
					categoryTop += categoryControl.Height + controlDrop.ControlPanel.Margin.All;
				}
				if (addedAtLeastOneControl)
				{
					// Removes the margin added after the last control. With panel top padding P
					// and margin M, three categories give P + 3*(20 + M) - M = P + 60 + 2M, and
					// the panel height adds the bottom padding to that.
					categoryTop -= controlDrop.ControlPanel.Margin.All;
					controlDrop.DropChanged += scriptEditorControlDropper_DropChanged;
					controlDrop.ResizeControlPanel(new Size(controlDrop.Width, categoryTop + controlDrop.ControlPanel.Padding.Bottom));
					_splitter.Panel1.Controls.Add(controlDrop);
					top += controlDrop.Height + _splitter.Panel1.Margin.All;
					panelBot += top;
				}
			}
			// Drop states are restored only after every dropper is in the panel. If populating
			// made the vertical scrollbar appear or disappear, the widths are recomputed to leave
			// room for it.
			RestoreDropStates();
			if (hasScrollbar != _splitter.Panel1.VerticalScroll.Visible)
			{
				SizePanel1(true);
			}
		}
		/// <summary>
		/// Applies each group's stored expanded state. The final call passes a null sender, so
		/// nothing is saved, but the droppers are restacked and resized once.
		/// </summary>
		private void RestoreDropStates()
		{
			foreach (Control ctrl in _splitter.Panel1.Controls)
			{
				ScriptEditorControlDropper drop = ctrl as ScriptEditorControlDropper;
				if (drop != null)
				{
					drop.Dropped = LoadDropState((CategoryGroup)drop.Tag);
				}
			}
			scriptEditorControlDropper_DropChanged(null, EventArgs.Empty);
		}

        /// <summary>
        /// Persists the new state for that group under its tag, then restacks everything, since the
        /// dropper's height has changed.
        /// </summary>
        private void scriptEditorControlDropper_DropChanged(object sender, EventArgs e)
        {
            ScriptEditorControlDropper drop = sender as ScriptEditorControlDropper;
            if (drop != null)
            {
                SaveDropState((CategoryGroup)drop.Tag, drop.Dropped);
            }
            ShiftPanel1();
            SizePanel1();
        }
        private void categoryControl_clicked(object sender, EventArgs e)
        {
            ExpandCategory(sender as ScriptEditorCategoryControl);
        }
        /// <summary>
        /// Removes the previous highlight and empties the shared popup, then fills it with the
        /// category's action groups. The popup is shown in screen coordinates at the right edge of
        /// the clicked control, level with its top. If the category name is not in CategoryLists,
        /// no popup opens but the control is still marked active.
        /// </summary>
        private void ExpandCategory(ScriptEditorCategoryControl categoryControl)
        {
            if (categoryControl == null)
            {
                return;
            }
            if (_activeCategory != null)
            {
                _activeCategory.Active = false;
            }
            ResetActionMenu();
            List<AseActionGroup> actions;
            if (_actionMngr.CategoryLists.TryGetValue(categoryControl.Text, out actions))
            {
                _actionMenu.SuspendLayout();
                foreach (AseActionGroup action in actions)
                {
                    AddActionGroupItem(_actionMenu, action);
                }
                _actionMenu.ResumeLayout();
                
                Point p = categoryControl.Location;
                p = categoryControl.Parent.PointToScreen(p);
                p.X += categoryControl.Width;
                _actionMenu.Show(p.X, p.Y);
            }
            _activeCategory = categoryControl;
            _activeCategory.Active = true;
        }

        /// <summary>
        /// The menu is rebuilt on every opening, so the red marks reflect the owners' current
        /// scripts. "Manage Events..." comes first and has no Tag, which is how
        /// eventList_ItemClicked recognises it. System events come next. Because GetEventList sorts
        /// user events last, one separator is inserted before the first user event. Events that any
        /// owner has a script for are shown in red, and the current event gets a check image and
        /// the selection.
        /// </summary>
        private void PopulateEventMenu()
        {
            ToolStripDropDownMenu dropMenu = new ToolStripDropDownMenu();
            dropMenu.ItemClicked += eventList_ItemClicked;

            dropMenu.Items.Add("Manage Events...");
            dropMenu.Items.Add(new ToolStripSeparator());

            ToolStripItem selectedItem = null;
            bool sepAdded = false;
            foreach (ScriptEvent scriptEvent in _editEventList)
            {
                if (scriptEvent.Type == ScriptEventType.User && !sepAdded)
                {
                    sepAdded = true;
                    dropMenu.Items.Add(new ToolStripSeparator());
                }
                string typeName = (scriptEvent.Type == ScriptEventType.User ? "User" : "System");
                ToolStripItem item = dropMenu.Items.Add(typeName + " Event: " + ScriptEvent.EventPrototype(scriptEvent.Type, scriptEvent.Name));
                item.Tag = scriptEvent;
                item.ToolTipText = scriptEvent.Description;
                if (HasEventScript(_editEventOwners, scriptEvent))
                {
                    item.ForeColor = Color.Red;
                }
                if (scriptEvent.IsLike(_editEvent))
                {
                    item.Image = PelteMex.DesignerCore.Properties.Resources.CheckBoxHS;
                    selectedItem = item;
                }
            }

            _eventMenu.DropDown = dropMenu;
            if (selectedItem != null)
            {
                selectedItem.Select();
            }
        }
        /// <summary>
        /// Returns true as soon as one owner has a script for the event. User events are matched by
        /// name and system events by type. An empty owner list gives false.
        /// </summary>
        private bool HasEventScript(List<IScriptEventOwner> eventOwnerList, ScriptEvent theEvent)
        {
            foreach (IScriptEventOwner eventOwner in eventOwnerList)
            {
                if (theEvent.Type == ScriptEventType.User)
                {
                    if (!eventOwner.Events.HasScript(theEvent.Name))
                        continue;
                    return true;
                }
                if (eventOwner.Events.HasScript(theEvent.Type))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Intersects the owners' events. It starts from a copy of the first owner's list and drops
        /// every entry that has no IsLike match in each later owner. For owners A {Click, Load, U1}
        /// and B {Click, U1}, the result is {Click, U1}. The list is new, but it holds the first
        /// owner's ScriptEvent objects, not copies.
        /// </summary>
        private List<ScriptEvent> GetEventList(List<IScriptEventOwner> eventOwnerList)
        {
            List<ScriptEvent> eventList = null;

            foreach (IScriptEventOwner eventOwner in eventOwnerList)
            {
                if (eventList == null)
                {
                    eventList = new List<ScriptEvent>(eventOwner.Events);
                }
                else
                {
                    for (int i = 0; i < eventList.Count; i++)
                    {
                        bool foundEvent = false;
                        foreach (ScriptEvent scriptEvent in eventOwner.Events)
                        {
                            if (eventList[i].IsLike(scriptEvent))
                            {
                                foundEvent = true;
                                break;
                            }
                        }
                        if (!foundEvent)
                        {
                            eventList.RemoveAt(i);
                            // Steps back so the element that just moved into slot i is checked on
                            // the next pass.
                            i--;
                        }
                    }
                }
            }
            // System events sort before user events. Within each kind, names compare
            // case-insensitively, so "click" and "Load" order as click, Load.
            eventList.Sort(delegate(ScriptEvent event1, ScriptEvent event2)
            {
                if (event1.Type == ScriptEventType.User && event2.Type != ScriptEventType.User)
                {
                    return 1;
                }
                else if (event2.Type == ScriptEventType.User && event1.Type != ScriptEventType.User)
                {
                    return -1;
                }
                return string.Compare(event1.Name, event2.Name, true);
            });
            return eventList;
        }
        private void _eventMenu_DropDownOpening(object sender, EventArgs e)
        {
            PopulateEventMenu();
        }
        private void eventList_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Only the "Manage Events..." item carries no ScriptEvent tag.
            ScriptEvent scriptEvent = e.ClickedItem.Tag as ScriptEvent;
            if (scriptEvent == null)
            {
                // The manager receives _editEventList itself, and the check after OK reads that
                // same list. If the current event is no longer like any entry, the editor switches
                // to the first remaining one and loads its script.
                ScriptEventManager manager = new ScriptEventManager(_appMngr, _editEventOwners, _editEventList);
                if (manager.ShowDialog(this) == DialogResult.OK)
                {
                    bool foundIt = false;
                    foreach (ScriptEvent tmpEvent in _editEventList)
                    {
                        if (tmpEvent.IsLike(_editEvent))
                        {
                            foundIt = true;
                            break;
                        }
                    }
                    if (!foundIt)
                    {
                        // go with the first one
                        _editEvent = _editEventList[0];
                        MessageBox.Show("You have deleted the event you are currently editing.  Setting current event to: " + _editEvent.Name, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        SetEventTitle();
                        _codeWinHost.SetEditCode(_editEvent.Script, _editEvent, _macro);
                    }
                }
            }
            else
            {
                // Before switching, the user can save the current event. Choosing Cancel there
                // abandons the switch.
                bool dontSave;
                if (!MaybePromptAndSave(out dontSave))
                {
                    return;
                }
                bool switchEvents = true;
                // Owners after the first are compared against the chosen event, which belongs to
                // the first owner. Each owner that lacks the event, or whose script differs
                // ignoring case, raises a warning. Declining any warning cancels the switch;
                // accepting continues to the next owner.
                for (int i = 1; i < _editEventOwners.Count; i++)
                {
                    IScriptEventOwner eventOwner = _editEventOwners[i];
                    if (eventOwner != null)
                    {
                        ScriptEvent otherScriptEvent = eventOwner.Events.GetEventLike(scriptEvent);
                        if (otherScriptEvent == null || !string.Equals(scriptEvent.Script, otherScriptEvent.Script, StringComparison.OrdinalIgnoreCase))
                        {
                            if (MessageBox.Show("One or more of the Actions of the objects you are editing are not the same.  By selecting OK, you will replace all the Actions with the result of your edits.", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                            {
                                switchEvents = false;
                                break;
                            }
                        }
                    }
                }

                // Loads the new event's script and interrupt type. The check image on the old item
                // is not cleared here, but the menu is rebuilt the next time it opens.
                if (switchEvents)
                {
                    e.ClickedItem.Image = PelteMex.DesignerCore.Properties.Resources.CheckBoxHS;
                    _editEvent = scriptEvent;
                    SetEventTitle();
                    _codeWinHost.SetEditCode(_editEvent.Script, _editEvent, _macro);
                    SetCurInterruptType();
                }
            }
        }

        /// <summary>
        /// Defaults are simple mode on, auto-edit on, line numbers off, and the font string
        /// "12;Times New Roman" parsed by TextConverter. The stored window rectangle defaults to
        /// the current bounds and passes through Common.ValidateScreenRect before it is applied.
        /// </summary>
        private void LoadSettings()
        {
            _codeWinHost.SimpleMode = LWDataManager.DesignSettings.GetBoolean(SETTING_SIMPLE_MODE, true);
            _codeWinHost.AutoEditParam = LWDataManager.DesignSettings.GetBoolean(SETTING_AUTO_EDIT, true);
            _codeWinHost.HasLineNumbers = LWDataManager.DesignSettings.GetBoolean(SETTING_SHOW_LINENUMBERS, false);
            _codeWinHost.Font = TextConverter.Font(LWDataManager.DesignSettings.GetString(SETTING_FONT, "12;Times New Roman"));
            Rectangle r = this.Bounds;
            r = LWDataManager.DesignSettings.GetRectangle(SETTING_WINDOW, r);
            Common.ValidateScreenRect(ref r);
            this.Bounds = r;
        }
        /// <summary>
        /// Also records whether the category pane is shown, as the negation of Panel1Collapsed.
        /// </summary>
        private void SaveSettings()
        {
            LWDataManager.DesignSettings.SetBoolean(SETTING_SIMPLE_MODE, _codeWinHost.SimpleMode);
            LWDataManager.DesignSettings.SetBoolean(SETTING_AUTO_EDIT, _codeWinHost.AutoEditParam);
            LWDataManager.DesignSettings.SetBoolean(SETTING_SHOW_CATEGORIES, !_splitter.Panel1Collapsed);
            LWDataManager.DesignSettings.SetBoolean(SETTING_SHOW_LINENUMBERS, _codeWinHost.HasLineNumbers);
            LWDataManager.DesignSettings.SetString(SETTING_FONT, TextConverter.ToString(_codeWinHost.Font));
            LWDataManager.DesignSettings.SetRectangle(SETTING_WINDOW, this.Bounds);
        }

        /// <summary>
        /// A close that did not come from a save (DialogResult other than OK) goes through the save
        /// prompt first. If the user cancels, the method resets DialogResult to None and returns
        /// before SaveSettings and base.OnFormClosing run. Otherwise the result becomes OK if the
        /// prompt saved and Cancel if it did not, and the settings are saved.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                bool dontSave;
                if (!MaybePromptAndSave(out dontSave))
                {
                    this.DialogResult = DialogResult.None;
                    return;
                }
                this.DialogResult = dontSave ? DialogResult.Cancel : DialogResult.OK;
            }
            SaveSettings();

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Returns false only when the user picks Cancel or the save fails validation. dontSave
        /// stays true except on Yes. An unmodified editor returns true with no prompt. Yes saves
        /// without closing (exit false), and No returns true with nothing written.
        /// </summary>
        protected bool MaybePromptAndSave(out bool dontSave)
        {
            dontSave = true;
            if (!_codeWinHost.Modified)
            {
                return true;
            }
            DialogResult result = MessageBox.Show(this, "Save changes?", "Unsaved changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            switch (result)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.Yes:
                    dontSave = false;
                    return DoSaveAndExit(false);
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Only submenus get an owner. Top-level popups subscribe to menu_Closed so focus goes back
        /// to the editor. Icon clicks from every popup built here, submenus included, go to the
        /// handler that treats the menu as _actionMenu.
        /// </summary>
        private ActionPopupMenu CreateActionPopup(ActionPopupMenu owner, int descriptionLines, bool isSubMenu, ActionMenu.ActionMenu.ItemSelectedEventHandler selectHandler)
        {
            ActionPopupMenu popUp = new ActionPopupMenu(owner, _favImage, _unfavImage, null);
            popUp.DescriptionLines = descriptionLines;
            popUp.MinimumSize = new Size(300, 0);
            popUp.MaximumSize = new Size(500, 400);
            popUp.ItemSelected += selectHandler;
            popUp.IconClicked += actionMenu_IconClicked;
            if (!isSubMenu)
            {
                popUp.Closed += menu_Closed;
            }
            return popUp;
        }
        /// <summary>
        /// An open popup is closed before its items are cleared.
        /// </summary>
        private void ResetActionMenu()
        {
            if (_actionMenu.Visible)
            {
                _actionMenu.Close();
            }
            _actionMenu.Clear();
        }

        /// <summary>
        /// Shared by every popup and drop-down menu. It returns focus to the code editor and
        /// removes any category highlight.
        /// </summary>
        private void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            _codeWinHost.WinControl.Focus();
            if (_activeCategory != null)
            {
                _activeCategory.Active = false;
            }
        }
        /// <summary>
        /// The button's own drop-down is not filled. Instead the shared action popup receives every
        /// favorite action, sorted by name with string.CompareTo, and opens just below the button.
        /// Favorites without the Support flag are skipped by AddActionItem.
        /// </summary>
        private void _favoritesButton_DropDownOpening(object sender, EventArgs e)
        {
            ResetActionMenu();
            List<AseAction> favActions = new List<AseAction>();
            foreach (AseAction action in _actionMngr.ActionList)
            {
                if (action.IsFavorite)
                {
                    favActions.Add(action);
                }
            }
            favActions.Sort(delegate(AseAction a, AseAction b) { return a.Name.CompareTo(b.Name); });

            _actionMenu.SuspendLayout();

            foreach (AseAction curAction in favActions)
            {
                AddActionItem(_actionMenu, curAction);
            }

            _actionMenu.ResumeLayout();

            // The button's bounds are relative to its toolstrip. They are converted to screen
            // coordinates and moved down by the button's height.
            ToolStripDropDownItem curButton = sender as ToolStripDropDownItem;
            Point p = curButton.Owner.PointToScreen(curButton.Bounds.Location);
            p.Y += curButton.Height;
            _actionMenu.Show(p.X, p.Y);
        }
        /// <summary>
        /// Detaches the shared popup from the button and clears the button's drop-down after it
        /// closes.
        /// </summary>
        private void _favoritesButton_DropDownClosed(object sender, EventArgs e)
        {
            _actionMenu.DropMenu.OwnerItem = null;
            _favoritesButton.DropDown = null;
        }
        private void AddSnippetItem(ToolStripDropDown menu, string name, string[] items)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(name);
            item.Tag = items;
            menu.Items.Add(item);
        }
        private ToolStripItem AddSnippetItem(ToolStripDropDown menu, AseSnippet snippet)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(snippet.Name);
            item.Tag = snippet;
            item.ToolTipText = snippet.Description;
            menu.Items.Add(item);
            return item;
        }
        /// <summary>
        /// Rebuilt on every opening. It holds two fixed commands, a separator, and the snippets
        /// sorted by name. The two commands have no AseSnippet tag, so snippetMenu_ItemClicked
        /// ignores them and only their own click handlers run. The first snippet is preselected for
        /// keyboard use.
        /// </summary>
        private void _snippetsButton_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripDropDownMenu dropMenu = new ToolStripDropDownMenu();
            dropMenu.ShowImageMargin = false;
            dropMenu.ItemClicked += snippetMenu_ItemClicked;
            dropMenu.Closed += menu_Closed;

            dropMenu.Items.Add("New Snippet...", null, _createSnippetButton_Click);
            dropMenu.Items.Add("Manage Snippets...", null, _manageSnippetsButton_Click);
            dropMenu.Items.Add(new ToolStripSeparator());

            List<AseSnippet> snippets = new List<AseSnippet>(_actionMngr.Snippets);
            snippets.Sort(delegate(AseSnippet a, AseSnippet b) { return a.Name.CompareTo(b.Name); });

            ToolStripItem firstItem = null;
            foreach (AseSnippet curSnippet in snippets)
            {
                ToolStripItem item = AddSnippetItem(dropMenu,curSnippet);
                if (firstItem == null) firstItem=item;
            }

            _snippetsButton.DropDown = dropMenu;
            if(firstItem!=null)
                firstItem.Select();
        }
        /// <summary>
        /// Inserts the snippet's script as a block. Focus returns to the editor whichever item was
        /// clicked.
        /// </summary>
        private void snippetMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            AseSnippet snippet = e.ClickedItem.Tag as AseSnippet;
            if (snippet != null)
            {
                _codeWinHost.InsertBlock(snippet.Script);
            }
            _codeWinHost.WinControl.Focus();
        }
        /// <summary>
        /// Shows the macro's prototype string, and a right-click on the item opens its edit menu.
        /// </summary>
        private ToolStripItem AddMacroItem(ToolStripDropDown menu, MpsMacro macro)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(macro.GetPrototypeString(false));
            item.Tag = macro;
            item.ToolTipText = macro.Description;
            item.MouseUp += macroItem_MouseUp;
            menu.Items.Add(item);
            return item;
        }
        /// <summary>
        /// Opens a nested editor for the macro. Once that editor closes, the macro is saved with
        /// the script engine and this editor's evaluator whatever the dialog result was, and the
        /// project is marked changed.
        /// </summary>
        private void editMacro_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item != null)
            {
                MpsMacro macro = item.Tag as MpsMacro;
                if (macro != null)
                {
                    using (ScriptEditor editor = new ScriptEditor(_appMngr, macro))
                    {
                        editor.ShowDialog();
                    }
                    macro.Save(_appMngr.ScriptEngine, _codeWinHost.Evaluator);
                    _appMngr.AppUI.OnProjectChanged();
                }
            }
        }
        /// <summary>
        /// Only the right mouse button opens the small Edit/Cancel menu, at the cursor. The Edit
        /// item carries the macro in its Tag for editMacro_Click.
        /// </summary>
        private void macroItem_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ToolStripItem item = sender as ToolStripItem;
                if (item != null)
                {
                    MpsMacro macro = item.Tag as MpsMacro;
                    if (macro != null)
                    {
                        ContextMenuStrip contextMenu = new ContextMenuStrip();
                        ToolStripItem editItem = contextMenu.Items.Add("Edit \"" + macro.Name + "\"...", null, editMacro_Click);
                        editItem.Tag = macro;
                        contextMenu.Items.Add("Cancel");
                        contextMenu.Show(Control.MousePosition);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilt on every opening from the context folder's macros, sorted by name, with "New
        /// Macro..." first. The macro being edited is left out of the list. With no context, only
        /// the New command is shown.
        /// </summary>
        private void _macrosButton_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripDropDownMenu dropMenu = new ToolStripDropDownMenu();
            dropMenu.ShowImageMargin = false;
            dropMenu.ItemClicked += macroMenu_ItemClicked;
            dropMenu.Closed += menu_Closed;
            dropMenu.Items.Add(new ToolStripMenuItem("New Macro...",null,macroMenu_NewMacro_Clicked));

            List<MpsMacro> macros;
            if (_context != null)
            {
                macros = new List<MpsMacro>(_context.GetMacros(true, true));
            }
            else
            {
                macros = new List<MpsMacro>();
            }
            if (macros.Count > 0)
            {
                dropMenu.Items.Add(new ToolStripSeparator());
            }
            macros.Sort(delegate(MpsMacro a, MpsMacro b) { return a.Name.CompareTo(b.Name); });

            ToolStripItem firstItem = null;

            foreach (MpsMacro curMacro in macros)
            {
                if (curMacro != _macro)
                {
                    ToolStripItem item = AddMacroItem(dropMenu, curMacro);
                    if (firstItem == null) firstItem = item;
                }
            }

            _macrosButton.DropDown = dropMenu;
            if (firstItem != null)
                firstItem.Select();
        }

        /// <summary>
        /// The new macro is added to the context's store only after its properties dialog returns
        /// OK. It is then edited in a nested editor and saved.
        /// </summary>
        private void macroMenu_NewMacro_Clicked(object sender, EventArgs e)
        {
            if (_context == null)
                return;

            MpsMacro newMacro = new MpsMacro(null, null, null);
            MacroProperties dialog = new MacroProperties(newMacro);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _context.MacroStore.Add(newMacro);
                using (ScriptEditor editor = new ScriptEditor(_appMngr, newMacro))
                {
                    editor.ShowDialog();
                }
                newMacro.Save(_appMngr.ScriptEngine, _codeWinHost.Evaluator);
                _appMngr.AppUI.OnProjectChanged();
            }
        }
        /// <summary>
        /// Inserts a call to the macro from its FunctionInfo, passing the Returns flag.
        /// </summary>
        private void macroMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            MpsMacro macro = e.ClickedItem.Tag as MpsMacro;
            if (macro == null)
                return;

            _codeWinHost.InsertLine(macro.FunctionInfo, ActionFlags.Returns);
            _codeWinHost.WinControl.Focus();
        }

        private Image GetActionImage(AseAction action)
        {
            if (action == null)
            {
                return null;
            }
            if (action.IsFavorite)
            {
                return _favImage;
            }
            return _unfavImage;
        }
        /// <summary>
        /// Only actions with the Support flag are listed. The item's tag is the action itself, not
        /// its group.
        /// </summary>
        private void AddActionItem(ActionPopupMenu menu, AseAction action)
        {
            if (action == null || (action.Flags & ActionFlags.Support)==0)
            {
                return;
            }
            menu.Add(action.Prototype, action.Description, action, action.IsFavorite, false, false);
        }
        /// <summary>
        /// The tag here is the group. The last two arguments are true and whether the group has
        /// more than one overload; the handlers read item.IsGroup to tell which kind of tag an item
        /// holds.
        /// </summary>
        private void AddActionGroupItem(ActionPopupMenu menu, AseActionGroup group)
        {
            if (group==null)
            {
                return;
            }
            AseAction action=group.Action;
            if (action == null || (action.Flags & ActionFlags.Support) == 0)
            {
                return;
            }
            menu.Add(action.Prototype, action.Description, group, action.IsFavorite, true, group.OverLoads.Count>1);
        }
        /// <summary>
        /// Used for search results. The tag is the action, and the overload count comes from the
        /// action's group when it has one.
        /// </summary>
        private void AddActionGroupItem(ActionPopupMenu menu, AseAction action)
        {
            if (action == null || (action.Flags & ActionFlags.Support) == 0)
            {
                return;
            }
            bool hasOverloads = (action.Group != null && action.Group.OverLoads.Count > 1);
            menu.Add(action.Prototype, action.Description, action, action.IsFavorite, false, hasOverloads);
        }
        /// <summary>
        /// A group item resolves to the group's Action, and a plain item to its tagged action. The
        /// action's DataTag and flags are then inserted as a new line.
        /// </summary>
        private void actionMenu_ItemSelected(ActionMenuItem item, int itemIdx)
        {
            AseAction action=null;
            if (item.IsGroup)
            {
                AseActionGroup group = item.Tag as AseActionGroup;
                if (group == null)
                {
                    return;
                }
                action = group.Action;
            }
            else
            {
                action = item.Tag as AseAction;
            }
            if (action == null)
            {
                return;
            }
            _codeWinHost.InsertLine(action.DataTag, action.Flags);
            _codeWinHost.WinControl.Focus();
        }
        /// <summary>
        /// Icon clicks from _actionMenu and from submenus built by CreateActionPopup arrive here
        /// and are resolved against _actionMenu.
        /// </summary>
        private void actionMenu_IconClicked(ActionMenuItem item, int itemIdx, ActionMenu.ActionMenu.IconType type)
        {
            actionMenu_IconClicked(_actionMenu, item, itemIdx, type);
        }
        /// <summary>
        /// The selection icon sets IsFavorite to match the item's selected state. The More icon
        /// opens a submenu listing every overload of the action's group, placed beside the clicked
        /// item through menu.GetSubMenuLocation. A plain action with no group gets no submenu.
        /// </summary>
        private void actionMenu_IconClicked(ActionPopupMenu menu, ActionMenuItem item, int itemIdx, ActionMenu.ActionMenu.IconType type)
        {
            AseActionGroup group=null;
            AseAction action = null;
            if (item.IsGroup)
            {
                group = item.Tag as AseActionGroup;
                if (group == null)
                {
                    return;
                }
                action = group.Action;
            }
            else
            {
                action = item.Tag as AseAction;
                if (action != null)
                {
                    group = action.Group;
                }
            }
            if (action == null)
            {
                return;
            }
            if (type == ActionMenu.ActionMenu.IconType.Selection)
            {
                if (item.IsSelected)
                {
                    action.IsFavorite = true;
                }
                else
                {
                    action.IsFavorite = false;
                }
            }
            else if (type == ActionMenu.ActionMenu.IconType.More)
            {
                if(group!=null)
                {
                    // The submenu is owned by _actionMenu and flagged as a submenu, so closing it
                    // does not run menu_Closed.
                    ActionPopupMenu submenu=CreateActionPopup(_actionMenu, 3, true, actionMenu_ItemSelected);
                    foreach(AseAction curAction in group.OverLoads)
                    {
                        AddActionItem(submenu, curAction);
                    }
                    Point submenuLocation = menu.GetSubMenuLocation(itemIdx);
                    submenu.Show(submenuLocation.X, submenuLocation.Y);
                }
            }
        }

        /// <summary>
        /// The manager's ActionResultType is set to Action only for this search and restored to All
        /// afterwards. Results are repopulated on every call, but the popup is shown below the
        /// search box only if it is not already open, and focus then goes back to the box.
        /// </summary>
        private void OpenSearchMenu()
        {
            _actionMngr.ActionResultType = AseActionManager.SubSearchType.Action;
            PopulateResultList(_searchHelper.DoSearch(new SearchEntry(_searchText.Text, true, true), SearchHelper.CheckMultiword, SearchHelper.ScoreMultiword, SearchHelper.CompareResults));
            _actionMngr.ActionResultType = AseActionManager.SubSearchType.All;
            if (!_searchResultMenu.Visible)
            {
                Point loc = _toolStrip.PointToScreen(new Point(_searchText.Bounds.X, _searchText.Bounds.Bottom));
                _searchResultMenu.Show(loc.X, loc.Y);
                _searchText.Focus();
            }
        }

        /// <summary>
        /// Returns false, writing nothing, if ValidateParams declines. In Action mode the generated
        /// script is set on _editEvent, and each owner receives its own clone added to its Events.
        /// With exit true, DialogResult becomes OK before Close, so OnFormClosing skips the save
        /// prompt.
        /// </summary>
        private bool DoSaveAndExit(bool exit)
        {
            if (!ValidateParams())
            {
                return false;
            }
            _resultScript = _codeWinHost.ItemsGenCode(_codeGen);
            _didAnyEdit = true;
            if (_editMode == EditMode.Action)
            {
                if (_editEventOwners != null && _editEvent!=null)
                {
                    _editEvent.Script = _resultScript;
                    foreach (IScriptEventOwner eventOwner in _editEventOwners)
                    {
                        eventOwner.Events.Add((ScriptEvent)_editEvent.Clone());
                    }
                }
            }
            else if (_editMode == EditMode.Macro)
            {
                if (_macro != null)
                {
                    _macro.Script = (string)_resultScript.Clone();
                }
            }
            else if (_editMode == EditMode.Snippet)
            {
                if (_snippet != null)
                {
                    _snippet.Script = (string)_resultScript.Clone();
                }
            }
            if (exit)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            return true;
        }

        /// <summary>
        /// Alt+S and Ctrl+F both move to the search box. Alt+S is tested first, so Ctrl+Alt+S
        /// searches rather than saves. Ctrl+S saves and closes. Escape sets Cancel and closes, and
        /// OnFormClosing still prompts if there are unsaved changes.
        /// </summary>
        private void _codeWinHost_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.S && e.Alt) || (e.KeyCode == Keys.F && e.Control))
            {
                _searchText.Focus();
                e.SuppressKeyPress = true;
                MaybeOpenSearchMenu();
            }
            else if (e.KeyCode == Keys.S && e.Control)
            {
                DoSaveAndExit(true);
            }
            else if (e.KeyCode == Keys.E && e.Control)
            {
                // _eventMenu exists only when editing an event, so Ctrl+E does nothing in other
                // modes.
                if (_eventMenu != null)
                {
                    _eventMenu.ShowDropDown();
                }
            }
            else if (e.KeyCode == Keys.M && e.Control)
            {
                _macrosButton.ShowDropDown();
            }
            else if (e.KeyCode == Keys.T && e.Control)
            {
                _snippetsButton.ShowDropDown();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// When the editor allows it, typing an ASCII letter moves focus to the search box and
        /// replaces its text with that letter. One letter is below the two-character minimum, so
        /// the popup opens with the next letter typed, through _searchText_TextChanged. Other
        /// characters stay with the editor.
        /// </summary>
        private void _codeWinHost_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!_codeWinHost.ShouldOpenSearchBoxOnKeyDown)
                return;

            if ((e.KeyChar >= 'a' && e.KeyChar <= 'z') || (e.KeyChar >= 'A' && e.KeyChar <= 'Z'))
            {
                _searchText.Focus();
                _searchText.Text = null;
                _searchText.AppendChar(e.KeyChar);
                MaybeOpenSearchMenu();
            }
        }

        /// <summary>
        /// Keeps the Save button and the title's trailing " *" in step with the editor's modified
        /// state.
        /// </summary>
        private void CodeWin_ModifiedChanged(bool modified)
        {
            SetTitle();
            _saveBtn.Enabled = modified;
        }

        /// <summary>
        /// Paste is offered only when the clipboard holds text. The menu is shown at the given
        /// location relative to the editor control.
        /// </summary>
        private void CodeWin_ContextMenu(int minIndex, int maxIndex, Point location)
        {
            ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
            menu.Closed += menu_Closed;
            menu.Items.Add("Cut", PelteMex.DesignerCore.Properties.Resources.CutHS, _cutButton_Click);
            menu.Items.Add("Copy", PelteMex.DesignerCore.Properties.Resources.CopyHS, _copyButton_Click);
            if (Clipboard.ContainsText())
            {
                menu.Items.Add("Paste", PelteMex.DesignerCore.Properties.Resources.PasteHS, _pasteButton_Click);
            }
            menu.Items.Add("Delete", PelteMex.DesignerCore.Properties.Resources.DeleteHS, _deleteBtn_Click);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Move Up", PelteMex.CoreDialogs.Resources.MoveUp, _upBtn_Click);
            menu.Items.Add("Move Down", PelteMex.CoreDialogs.Resources.MoveDown, _downBtn_Click);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Comment Line(s)", null, _commentLines_Click);
            menu.Items.Add("Uncomment Line(s)", null, _uncommentLines_Click);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("New Snippet", PelteMex.DesignerCore.Properties.Resources.CutHS, _createSnippetButton_Click);
            menu.Show(_codeWinHost.WinControl, location.X, location.Y);
        }

        /// <summary>
        /// The new snippet starts from the editor's current selection. It is added to the manager's
        /// snippets only if the dialog returns OK with a non-empty name.
        /// </summary>
        private void _createSnippetButton_Click(object sender, EventArgs e)
        {
            AseSnippet newSnippet = new AseSnippet(null, null, _codeWinHost.GetSelectionText());
            SnippetProperties dialog = new SnippetProperties(newSnippet);
            if (dialog.ShowDialog() == DialogResult.OK && newSnippet.Name != null && newSnippet.Name.Length>0)
            {
                _actionMngr.Snippets.Add(newSnippet);
            }
        }
        private void _manageSnippetsButton_Click(object sender, EventArgs e)
        {
            SnippetManager manager = new SnippetManager(_appMngr);
            manager.ShowDialog();
        }

        /// <summary>
        /// Fewer than two characters closes any open popup and keeps focus in the box. Otherwise
        /// the results are refreshed on every change.
        /// </summary>
        private void _searchText_TextChanged(object sender, EventArgs e)
        {
            bool isVisible = _searchResultMenu.Visible;
            string text = _searchText.Text;
            if (text == null || text.Length < _mincharsToSearch)
            {
                if (isVisible)
                {
                    _searchResultMenu.Close();
                }
                _searchText.Focus();
                return;
            }

            OpenSearchMenu();
        }

        /// <summary>
        /// Typing an opening parenthesis accepts the highlighted result, the same as Return.
        /// </summary>
        private void _searchText_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '(')
            {
                _searchResultMenu.SelectItem(_searchResultMenu.CurrentItemIdx);
            }
        }

        /// <summary>
        /// While the popup is hidden, only Escape is handled, and it returns to the editor. While
        /// it is shown, Return picks the current item, and Escape closes it, clears the text and
        /// returns to the editor. Navigation keys and Tab go to the popup and are suppressed, so
        /// they neither move the caret nor leave the box.
        /// </summary>
        private void _searchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_searchResultMenu.Visible)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    _codeWinHost.WinControl.Focus();
                }
                return;
            }

            if (e.KeyCode == Keys.Return)
            {
                _searchResultMenu.SelectItem(_searchResultMenu.CurrentItemIdx);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                _searchResultMenu.Close();
                _searchText.Text = null;
                _codeWinHost.WinControl.Focus();
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left ||
                     e.KeyCode == Keys.Right || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Tab)
            {
                _searchResultMenu.DoKeyDown(e);
                e.SuppressKeyPress = true;
            }
        }

        private void _searchText_MouseWheel(object sender, MouseEventArgs e)
        {
            _searchResultMenu.DoMouseWheel(e);
        }

        /// <summary>
        /// Leaving the search box closes its popup.
        /// </summary>
        private void _searchText_Leave(object sender, EventArgs e)
        {
            if (_searchResultMenu.Visible)
            {
                _searchResultMenu.Close();
            }
        }

        /// <summary>
        /// The insertion uses the same path as the category popup. Clearing the text fires
        /// _searchText_TextChanged, which focuses the search box, so the editor is focused again
        /// afterwards.
        /// </summary>
        private void searchResultMenu_ItemSelected(ActionMenuItem item, int itemIdx)
        {
            _searchResultMenu.Close();
            actionMenu_ItemSelected(item, itemIdx);
            _searchText.Text = null;
            _codeWinHost.WinControl.Focus();
        }
        private void searchResultMenu_IconClicked(ActionMenuItem item, int itemIdx, ActionMenu.ActionMenu.IconType type)
        {
            actionMenu_IconClicked(_searchResultMenu, item, itemIdx, type);
        }
        /// <summary>
        /// Only results of type Action are added; every other result type is ignored. The first
        /// item is highlighted so Return or "(" can pick it. BeginUpdate and EndUpdate bracket the
        /// refill.
        /// </summary>
        private void PopulateResultList(List<SearchResult> results)
        {
            _searchResultMenu.BeginUpdate();
            _searchResultMenu.Clear();
            foreach (SearchResult result in results)
            {
                switch (result.ResultType)
                {
                    case SearchResultType.Action:
                        {
                            AseAction action = result.ResultObject as AseAction;
                            if (action != null)
                            {
                                AddActionGroupItem(_searchResultMenu, action);
                            }
                        }
                        break;
                }
            }
            _searchResultMenu.FirstItem();
            _searchResultMenu.EndUpdate();
        }

        /// <summary>
        /// Used by the search button, the search shortcuts and typed letters. It opens the popup
        /// only if it is closed and the text has at least two characters.
        /// </summary>
        private void MaybeOpenSearchMenu()
        {
            string text = _searchText.Text;
            if (!_searchResultMenu.Visible && text != null && text.Length >= _mincharsToSearch)
            {
                OpenSearchMenu();
            }
        }

        private void _searchButton_Click(object sender, EventArgs e)
        {
            MaybeOpenSearchMenu();
        }

        private void _upBtn_Click(object sender, EventArgs e)
        {
            _codeWinHost.MoveUp();
            _codeWinHost.WinControl.Focus();
        }
        private void _downBtn_Click(object sender, EventArgs e)
        {
            _codeWinHost.MoveDown();
            _codeWinHost.WinControl.Focus();
        }

        private void _commentLines_Click(object sender, EventArgs e)
        {
            _codeWinHost.CommentSelection(true);
            _codeWinHost.WinControl.Focus();
        }
        private void _uncommentLines_Click(object sender, EventArgs e)
        {
            _codeWinHost.CommentSelection(false);
            _codeWinHost.WinControl.Focus();
        }

        private void _deleteBtn_Click(object sender, EventArgs e)
        {
            _codeWinHost.DeleteLine();
            _codeWinHost.WinControl.Focus();
        }
        
        /// <summary>
        /// The options dialog works on the editor itself. On OK the editor is repainted, and the
        /// changed values are stored by SaveSettings at close.
        /// </summary>
        private void _optionsBtn_Click(object sender, EventArgs e)
        {
            ScriptOptionsEditor dialog = new ScriptOptionsEditor(_codeWinHost);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                _codeWinHost.WinControl.Invalidate();
            }
        }

        private void _saveBtn_Click(object sender, EventArgs e)
        {
            DoSaveAndExit(true);
        }
        /// <summary>
        /// Cancel only closes the form. OnFormClosing handles the unsaved-changes prompt and sets
        /// the dialog result.
        /// </summary>
        private void _cancelBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void _cutButton_Click(object sender, EventArgs e)
        {
            _codeWinHost.CutToClipboard();
        }
        private void _copyButton_Click(object sender, EventArgs e)
        {
            _codeWinHost.CopyToClipboard();
        }
        private void _pasteButton_Click(object sender, EventArgs e)
        {
            _codeWinHost.PasteFromClipboard();
        }

        private void _viewList_SelectedIndexChanged(object sender, EventArgs e)
        {
            _codeWinHost.WinControl.Focus();
        }

        private void _toggleCategoryButton_Click(object sender, EventArgs e)
        {
            _splitter.Panel1Collapsed = !_splitter.Panel1Collapsed;
        }

        /// <summary>
        /// The properties dialog edits the macro or snippet object directly. On OK the editor is
        /// marked modified, which also refreshes the title through CodeWin_ModifiedChanged.
        /// </summary>
        private void EditMacroProps()
        {
            if (_macro != null)
            {
                MacroProperties dialog = new MacroProperties(_macro);
                if (dialog.ShowDialog() == DialogResult.OK)
                    _codeWinHost.SetModified();
            }
            else if (_snippet != null)
            {
                SnippetProperties dialog = new SnippetProperties(_snippet);
                if (dialog.ShowDialog() == DialogResult.OK)
                    _codeWinHost.SetModified();
            }
        }

        /// <summary>
        /// For two owners the window title is "Action Editor for: 2 objects". A single owner with
        /// an empty Name falls back to FriendlyObjectName. A macro Foo with parameters a and b gets
        /// the header "Macro: Foo(a, b)". " *" is appended while there are unsaved changes.
        /// </summary>
        private void SetTitle()
        {
            string title=null;
            string editTitle=null;
            if (_editMode == EditMode.Action)
            {
                string objNames = "";
                if (_editEventOwners != null)
                {
                    if (_editEventOwners.Count > 1)
                    {
                        objNames = _editEventOwners.Count.ToString() + " objects";
                    }
                    else
                    {
                        objNames = _editEventOwners[0].Name;
                        if (objNames == null || objNames.Length <= 0)
                        {
                            objNames = _editEventOwners[0].FriendlyObjectName;
                        }
                    }
                    title = "Action Editor for: " + objNames;
                }
            }
            else if (_editMode == EditMode.Macro)
            {
                title = "Macro editor for: " + _macro.Name;
                editTitle = "Macro: " + _macro.Name + "(";
                for (int i = 0; i < _macro.Params.Length; i++)
                {
                    editTitle += _macro.Params[i].Name;
                    if (i < _macro.Params.Length - 1)
                    {
                        editTitle += ", ";
                    }
                }
                editTitle += ")";
            }
            else if (_editMode == EditMode.Snippet)
            {
                title = "Snippet editor for: " + _snippet.Name;
                editTitle = "Snippet: " + _snippet.Name;
            }
            else
            {
                return;
            }
            if (_codeWinHost.Modified)
            {
                title += " *";
            }
            this.Text = title;
            if (editTitle!=null)
            {
                _editTitle.Text = editTitle;
            }
        }

        private void _macroTitle_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            EditMacroProps();
        }

        private void _macroProperties_Click(object sender, EventArgs e)
        {
            EditMacroProps();
        }

        /// <summary>
        /// Snippets skip the unfinished-parameter check. For other modes, only an answer of Yes
        /// continues; No and Cancel both stop the save, and No is the default button.
        /// </summary>
        private bool ValidateParams()
        {
            if (_snippet == null && _codeWinHost.HasUnfinishedParams())
            {
                if (MessageBox.Show("Unedited action parameters, save anyway?", "Error", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the variable editor on the context folder's variable store, and does nothing
        /// without a context.
        /// </summary>
        private void _sharedVars_Click(object sender, EventArgs e)
        {
            if(_context!=null)
            {
                VariableEditor Editor = new VariableEditor(_appMngr, _context.VariableStore, new Atlas.Atlas.AtlasEditorSupplier());
                Editor.ShowDialog();
            }
        }

        /// <summary>
        /// The toolstrip uses flow layout, so a narrower form can wrap it onto more rows and change
        /// its height. Both this handler and the toolstrip's SizeChanged handler therefore relayout
        /// the rows below it.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AdjustToolStripItems();
        }

        private void _toolStrip_SizeChanged(object sender, EventArgs e)
        {
            AdjustToolStripItems();
        }
        /// <summary>
        /// Returns early if the toolstrip or the splitter do not exist yet. Otherwise it places the
        /// event toolstrip or the title row under the toolstrip, then fits the editor and the blank
        /// message to the rest of Panel2. With a 48-pixel toolstrip and a 25-pixel event strip, the
        /// editor starts at 73 and its height is the panel height minus 73.
        /// </summary>
        private void AdjustToolStripItems()
        {
            if (_toolStrip == null || _splitter == null || _splitter.Panel2 == null)
                return;

            int top = _toolStrip.Height;
            if (_eventToolstrip != null)
            {
                _eventToolstrip.Top = top;
                _eventToolstrip.Width = _splitter.Panel2.ClientRectangle.Width;
            }
            if (_editTitle != null)
            {
                _editTitle.Top = top;
            }
            // _editProperties and _editTitle are created together in InitMacroOrSnippet, so the
            // title is non-null here.
            if (_editProperties != null)
            {
                _editProperties.Top = _editTitle.Top;
            }

            if (_editTitle != null)
            {
                top = _editTitle.Bottom;
            }
            if (_eventToolstrip != null)
            {
                top = _eventToolstrip.Bottom;
            }
            if (_codeWinHost != null && _codeWinHost.WinControl != null)
            {
                _codeWinHost.WinControl.Bounds = new Rectangle(0, top, _splitter.Panel2.ClientRectangle.Width, _splitter.Panel2.ClientRectangle.Height - top);
            }
            if (_blankMsg != null)
            {
                _blankMsg.Bounds = new Rectangle(0, top, _splitter.Panel2.ClientRectangle.Width, _splitter.Panel2.ClientRectangle.Height - top);
            }
        }

        /// <summary>
        /// Copies the splitter's visibility onto the controls this class added to Panel2, and onto
        /// the main toolstrip.
        /// </summary>
        private void _splitter_VisibleChanged(object sender, EventArgs e)
        {
            bool showControls = _splitter.Visible;

            if (_toolStrip != null)
            {
                _toolStrip.Visible = showControls;
            }
            if (_eventToolstrip != null)
            {
                _eventToolstrip.Visible = showControls;
            }
            if (_editTitle != null)
            {
                _editTitle.Visible = showControls;
            }
            if (_editProperties != null)
            {
                _editProperties.Visible = showControls;
            }
            if (_codeWinHost != null && _codeWinHost.WinControl != null)
            {
                _codeWinHost.WinControl.Visible = showControls;
            }
        }
    }
}
