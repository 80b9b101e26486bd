/*
 * A Windows Forms dialog for editing a symbol image. It hosts one image edit window and keeps the
 * zoom slider, zoom menu, coordinates label, tool buttons, cut/copy/paste and undo/redo controls
 * in step with that window's events. The constructors run in a fixed order: InitializeComponent
 * builds the designer controls, InitScreen creates the edit window, wires its events and builds
 * the toolbars, and SetupScreen resets zoom to 100%. The image and filename constructors then load
 * a picture, mark the base undo point and fit it. Every edit acts on the window's current layer,
 * then sets a named undo point and repaints. The caller reads the DialogResult (OK, Yes or Cancel)
 * and can take the finished image from GetCompositeBitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PelteMex;
using PelteMex.WinControls;
using static SymbolEditor.Util;
using PelteMex.Core;

namespace SymbolEditor
{
	/// <summary>
	///  Symbol Editor
	/// </summary>
	public class SymbolEditor : Form
	{
		/// <summary>
		/// InitScreen sets both fields to the same instance. Events are subscribed on _editWin,
		/// while every handler reads _currentWindow.
		/// </summary>
		private ImageEditWin _editWin;
		/// <summary>
		/// This is null only until InitScreen assigns it. The null checks in the handlers guard
		/// that window of time.
		/// </summary>
		private ImageEditWin _currentWindow;
		private TrackBar _zoomTrackBar;
		private System.Windows.Forms.StatusStrip _statusStrip;
		private System.Windows.Forms.ToolStripButton _fitScreenToolStripButton;
		private System.Windows.Forms.ToolStripButton _scaleIncToolStripButton;
		private System.Windows.Forms.ToolStripButton _scaleDecToolStripButton;
		private System.Windows.Forms.ToolStripDropDownButton _scaleToolStripDropDownButton;
		private System.Windows.Forms.ToolStripButton _actualSizeToolStripButton;
		private System.Windows.Forms.SplitContainer _splitMain;
		private DvToolbarGroup _fileToolbarGroup;
		private DvToolbarGroup _paintToolbarGroup;
		/// <summary>
		/// These start disabled. OnToolStatusChanged enables them from the marquee tool's CanCut
		/// and CanPaste.
		/// </summary>
		private DvToolbarButton _cutBtn;
		private DvToolbarButton _copyBtn;
		private DvToolbarButton _pasteBtn;
		private ToolStripStatusLabel _toolStripStatusCoords;
		/// <summary>
		/// These are shown under the tool strip split buttons. Their items are rebuilt each time
		/// they open, from the undo history.
		/// </summary>
		private UndoRedoMenu _undoMenu;
		private UndoRedoMenu _redoMenu;
		private CheckBox _showBkgColor;
		/// <summary>
		/// Shows the properties of the selected Tool object, which SelectTool sets as the pane's
		/// only selected object.
		/// </summary>
		private DvPropertyPane _propPane;
		private WinDvToolbar _mainToolbar;
		private MenuStrip _mainMenuStrip;
		private ToolStripContainer _mainToolStripContainer;
		private ToolStrip _mainToolStrip;
		private ToolStripMenuItem _fileToolStripMenuItem;
		private ToolStripMenuItem _saveToolStripMenuItem;
		private ToolStripMenuItem _saveAsNewToolStripMenuItem;
		private ToolStripMenuItem _cancelToolStripMenuItem;
		private ToolStripMenuItem _editToolStripMenuItem;
		private ToolStripMenuItem _undoToolStripMenuItem;
		private ToolStripMenuItem _redoToolStripMenuItem;
		private ToolStripMenuItem _cutToolStripMenuItem;
		private ToolStripMenuItem _copyToolStripMenuItem;
		private ToolStripMenuItem _pasteToolStripMenuItem;
		private ToolStripSplitButton _undoToolStripButton;
		private ToolStripSplitButton _redoToolStripButton;
        private ToolStripSeparator toolStripSeparator1;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// Delegates to the sized constructor, so the same setup runs with a width and height of 0.
		/// </summary>
		public SymbolEditor()
			: this(0, 0)
		{
		}

		/// <summary>
		/// InitializeComponent must run first. InitScreen adds the edit window to _splitMain.Panel1
		/// and inserts the slider into _statusStrip, and both exist only after it runs.
		/// </summary>
		public SymbolEditor(int width, int height)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitScreen(width, height);
			// This resets the zoom controls to 100%. The image and filename constructors replace
			// that after FitPage.
			SetupScreen();
		}

		public SymbolEditor(System.Drawing.Image image, int width, int height)
			: this(width, height)
		{
			// The undo point is set after the image is loaded, so "start" is the oldest state and
			// undo cannot go back past the loaded picture.
			_currentWindow.SetImage(image);
			_currentWindow.SetUndoPoint("start");
			// FitPage changes the scale. The zoom controls are then synced to the window's actual
			// scale.
			_currentWindow.FitPage();
			UpdateScaleControls(_currentWindow.Scale);
		}

		public SymbolEditor(string filename, int width, int height)
			: this(width, height)
		{
			// Same order as the image constructor: load, mark "start" as the base undo point, fit,
			// then sync the zoom controls.
			_currentWindow.SetImage(filename);
			_currentWindow.SetUndoPoint("start");
			_currentWindow.FitPage();
			UpdateScaleControls(_currentWindow.Scale);
		}

		public Bitmap GetCompositeBitmap()
		{
			// The image is built from the current window's layers when asked. Callers read it
			// after the dialog closes.
			return _currentWindow.GetCompositeBitmap();
		}

		/// <summary>
		/// The edit window has to exist before the toolbars are built, because each tool button is
		/// given a Tool taken from _currentWindow.GetTool.
		/// </summary>
		private void InitScreen(int width, int height)
		{
			// Lets the form see key presses before the focused control does.
			KeyPreview = true;

			// The width and height go straight to the edit window. The parameterless constructor
			// passes 0, 0.
			_editWin = new ImageEditWin(width, height);
			// Handlers are wired before the window is docked and added, so no event from it goes
			// unhandled.
			_editWin.CoordsChanged += new ImageEditWin.CoordsChangeEvent(OnCoordsChanged);
			_editWin.ScaleChanged += new ImageEditWin.ScaleChangeEvent(OnScaleChanged);
			_editWin.ToolChanged += new ImageEditWin.ToolChangeEvent(OnToolChanged);
			// ToolStatusChanged is the only source of cut, copy and paste enablement. Without it
			// those controls would stay disabled.
			_editWin.ToolStatusChanged += new ImageEditWin.ToolStatusChangedEvent(OnToolStatusChanged);

			// _currentWindow is the only edit window. Every handler below works through it.
			_currentWindow = _editWin;
			_currentWindow.Dock = DockStyle.Fill;

			// Keeps the undo and redo buttons and menu items in step with the history, and
			// repaints after each step through it.
			_currentWindow.UndoStack.StackChanged += new HistoryStack.StackChangedEvent(UndoStack_StackChanged);
			_currentWindow.UndoStack.PostNavigate += new HistoryStack.PostNavigateEvent(UndoStack_PostNavigate);

			// Panel1 holds the image. Panel2 is the fixed-width side with the property pane and
			// the background checkbox, so only the image area grows or shrinks with the form.
			_splitMain.Panel1.Controls.Add(_currentWindow);

			CreateControls();
			// SetupControls hosts the track bar that CreateControls makes, so CreateControls runs
			// first.
			SetupControls();
		}

		/// <summary>
		/// The base handler runs first so layout is done, then the toolbar gap is recomputed from
		/// the new client width.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateMainToolbarSplit();
		}
		/// <summary>
		/// Shows pixel coordinates from the edit window as "X: 12 Y: 40". When valid is false the
		/// label is emptied, so an old position is never left showing.
		/// </summary>
		private void OnCoordsChanged(Point p, Color color, bool valid)
		{
			if (valid)
				_toolStripStatusCoords.Text = "X: " + p.X + " Y: " + p.Y;
			else
				_toolStripStatusCoords.Text = "";
		}

		private void OnScaleChanged(float scale)
		{
			UpdateScaleControls(scale);
		}

		/// <summary>
		/// Finds the Tool for the type and checks its toolbar button. setTool false avoids setting
		/// CurrentTool back on the window that raised the event.
		/// </summary>
		private void OnToolChanged(ToolType type)
		{
			Tool tool = _currentWindow.GetTool(type);
			SetToolButton(tool.Type, false);
		}

		private void OnToolStatusChanged(ToolType type)
		{
			// The cast holds only while the marquee is the current tool. Status changes from other
			// tools are ignored, and the cut, copy and paste states stay as they were.
			if (type == ToolType.Marquee)
			{
				// The cast relies on GetCurTool returning a MarqueeTool whenever the status comes
				// from the marquee.
				MarqueeTool tool = (MarqueeTool)_currentWindow.GetCurTool();
				if (_cutBtn != null)
					_cutBtn.Enabled = tool.CanCut();
				if (_copyBtn != null)
					_copyBtn.Enabled = tool.CanCopy();
				// Unlike cut and copy, the paste button is used without a null check.
				_pasteBtn.Enabled = tool.CanPaste();

				// The Edit menu items get the same values as the toolbar buttons, so the menu and
				// toolbar agree.
				_cutToolStripMenuItem.Enabled = tool.CanCut();
				_copyToolStripMenuItem.Enabled = tool.CanCopy();
				_pasteToolStripMenuItem.Enabled = tool.CanPaste();
			}
		}

		private void SetupScreen()
		{
			// ToolStripManager.RenderMode is a static setting. It applies to every ToolStrip in
			// the process that uses the manager render mode, not only to this form.
			ToolStripManager.RenderMode = ToolStripManagerRenderMode.System;
			UpdateScaleControls(1.0f);
		}

		private void CreateControls()
		{
			//  Scale Controls
			_zoomTrackBar = new TrackBar();
			// The slider spans 0.1x to 10x, which is 1000 to 3000 in slider units. The +/- buttons
			// also clamp to these limits.
			_zoomTrackBar.Minimum = ScaleToTrack(0.1f);
			_zoomTrackBar.Maximum = ScaleToTrack(10.0f);
			// Each slider unit is a thousandth of a decade. One arrow-key step multiplies the
			// scale by 10^(1/1000), about 1.0023, or roughly 0.23%.
			_zoomTrackBar.SmallChange = 1;
			_zoomTrackBar.AutoSize = false;
			_zoomTrackBar.Dock = DockStyle.Fill;
			_zoomTrackBar.TickStyle = TickStyle.None;
			_zoomTrackBar.Margin = new Padding(0);
			// Scroll fires for user movement, not when code sets Value. SetScaleTrackBarVal can
			// therefore move the slider without re-entering this handler.
			_zoomTrackBar.Scroll += new System.EventHandler(_scaleTrackBar_Scroll);

			//  Undo/Redo Menus
			_undoMenu = new UndoRedoMenu();
			// Highlighting an item previews a history state, and clicking an item ends the preview
			// and keeps that state.
			_undoMenu.ItemHighlighted += new UndoRedoMenu.ItemHighlightedEvent(_undoMenu_ItemHighlighted);
            _undoMenu.ItemClicked += _undoMenu_ItemClicked;

			_redoMenu = new UndoRedoMenu();
			_redoMenu.ItemHighlighted += new UndoRedoMenu.ItemHighlightedEvent(_redoMenu_ItemHighlighted);
            _redoMenu.ItemClicked += _redoButton_ItemClicked;
			_redoMenu.IsRedo = true;
		}

        private void SetupControls()
		{
            var trackBarControlHost = new ToolStripControlHost(_zoomTrackBar);
			// AutoSize is false, so the host keeps this fixed 100 by 18 size instead of the track
			// bar's own preferred size.
			trackBarControlHost.Size = new Size(100, 18);
			trackBarControlHost.Margin = new Padding(0);
			trackBarControlHost.Padding = new Padding(0);
			trackBarControlHost.AutoSize = false;
			trackBarControlHost.Alignment = ToolStripItemAlignment.Right;

			// The slider is inserted right after the increase button in the right-aligned status
			// items, so it sits between the zoom-in and zoom-out buttons.
			_statusStrip.Items.Insert(_statusStrip.Items.IndexOf(_scaleIncToolStripButton) + 1, trackBarControlHost);

			// The first call adds 10%..190% in steps of 10 (19 items). The second adds 200%..1000%
			// in steps of 100 (9 items).
			AddZoomValuesToMenu(10, 190, 10, _scaleToolStripDropDownButton.DropDown);
			AddZoomValuesToMenu(200, 1000, 100, _scaleToolStripDropDownButton.DropDown);
			_scaleToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
			// These two items reuse the status strip buttons' click handlers, so the menu and the
			// buttons behave the same.
			_scaleToolStripDropDownButton.DropDownItems.Add(new ToolStripMenuItem("Actual Size", null, _actualSizeToolStripButton_Click));
			_scaleToolStripDropDownButton.DropDownItems.Add(new ToolStripMenuItem("Fit to Screen", null, _fitScreenToolStripButton_Click));

			// The property pane is set up first because SetupMainToolbarsAndMenus ends with
			// SetToolButton(Draw, true). That call assigns the pane's SelectedObjects, so the
			// groups and descriptors must already be registered.
			SetupPropertyPane();
			SetupMainToolbarsAndMenus();

			// Sets the undo and redo buttons from the history as it stands now. Later changes
			// reach them through StackChanged.
			SetUndoButtons();
		}

		private void SetupMainToolbarsAndMenus()
		{
			var toolbar = _mainToolbar.Toolbar;
			toolbar.DoubleBuffer = true;
			toolbar.MinDragSize = 10;

			// Both groups start with a 10-pixel right margin. UpdateMainToolbarSplit later
			// replaces the paint group's margin with the free width.
			var groupSpace = 10;
			var margin = new Padding(0, 0, groupSpace, 0);
			_fileToolbarGroup = new DvToolbarGroup();
			_fileToolbarGroup.Margin = margin;
			_paintToolbarGroup = new DvToolbarGroup();
			_paintToolbarGroup.Margin = margin;
			DvToolbarButton btn;
			SymEdToolbarSplitButton split;

			//  Sizes:
            var yPos = 64;
            // Every paint button gets xSize = 76 in the same argument position where Save gets
            // xSize + 30 = 106 and Cancel gets xSize - 15 = 61.
            var xSize = 76;
			var ySize = 32;
			var yDefaultSize = 32;

			//  File Group (left)
			btn = new DvToolbarButton(DvToolbarButtonType.Text, "Save as New Symbol", null, xSize + 30, yPos, ySize, ySize, false);
			btn.Click += new EventHandler(_saveBtn_Click);
			btn.Gradient1 = Color.FromArgb(255, 136, 198, 26);
			btn.Gradient2 = Color.FromArgb(255, 93, 133, 22);
			DvToolbarButton cancelButton = new DvToolbarButton(DvToolbarButtonType.Text, "Cancel", null, xSize - 15, yPos, ySize, ySize, false);
			cancelButton.Click += new EventHandler(_cancelBtn_Click);
			cancelButton.Gradient1 = Color.FromArgb(255, 188, 203, 208);
			cancelButton.Gradient2 = Color.FromArgb(255, 149, 160, 164);

			_fileToolbarGroup.Add(btn);
			_fileToolbarGroup.Add(cancelButton);

			//  Paint Group (right)
			//  stage 1
			btn = new SymEdToolbarButton("Select", global::SymbolEditor.Properties.Resources.symedit_select, xSize, yPos, ySize, yDefaultSize,
				_currentWindow.GetTool(ToolType.Marquee), new EventHandler(toolbarBtn_Click));
			btn.CheckType = DvToolbarItem.CheckStateType.Radio;
			_paintToolbarGroup.Add(btn);

			//  stage 2
			split = new SymEdToolbarSplitButton("Cut", global::SymbolEditor.Properties.Resources.symedit_cut, xSize, yPos, ySize, yDefaultSize, null, new EventHandler(_cutBtn_Click));
			split.CheckType = DvToolbarItem.CheckStateType.Radio;
			split.Enabled = false;
			split.SetDropdownItems(new SymEdDropdownItem[]
				{        
				    new SymEdDropdownItem(split.Text, split.Image, split.Tag, false),
				    new SymEdDropdownItem("Copy", global::SymbolEditor.Properties.Resources.symedit_copy, null, new EventHandler(_copyBtn_Click))
				});
			// The split is stored as _cutBtn, the control that OnToolStatusChanged enables from
			// CanCut.
			_cutBtn = split;
			_paintToolbarGroup.Add(split);


			btn = new SymEdToolbarButton("Paste", global::SymbolEditor.Properties.Resources.symedit_paste, xSize, yPos, ySize, yDefaultSize,
				null, new EventHandler(_pasteBtn_Click));
			// Paste has no Tool either. It starts disabled until the marquee reports that a paste
			// is possible.
			_pasteBtn = btn;
			btn.Enabled = false;
			_paintToolbarGroup.Add(btn);

			btn = new SymEdToolbarButton("Draw", global::SymbolEditor.Properties.Resources.symedit_draw, xSize, yPos, ySize, yDefaultSize,
				_currentWindow.GetTool(ToolType.Draw), new EventHandler(toolbarBtn_Click));
			btn.CheckType = DvToolbarItem.CheckStateType.Radio;
			_paintToolbarGroup.Add(btn);

			btn = new SymEdToolbarButton("Fill", global::SymbolEditor.Properties.Resources.symedit_fill, xSize, yPos, ySize, yDefaultSize,
				_currentWindow.GetTool(ToolType.Fill), new EventHandler(toolbarBtn_Click));
			btn.CheckType = DvToolbarItem.CheckStateType.Radio;
			_paintToolbarGroup.Add(btn);

			btn = new SymEdToolbarButton("Shape", global::SymbolEditor.Properties.Resources.symedit_shape, xSize, yPos, ySize, yDefaultSize,
				_currentWindow.GetTool(ToolType.Shape), new EventHandler(toolbarBtn_Click));
			btn.CheckType = DvToolbarItem.CheckStateType.Radio;
			_paintToolbarGroup.Add(btn);

			split = new SymEdToolbarSplitButton("Erase", global::SymbolEditor.Properties.Resources.symedit_erase, xSize, yPos, ySize, yDefaultSize,
				_currentWindow.GetTool(ToolType.Erase), new EventHandler(toolbarBtn_Click));
			split.CheckType = DvToolbarItem.CheckStateType.Radio;
			split.SetDropdownItems(new SymEdDropdownItem[]
				{        
				    new SymEdDropdownItem(split.Text, split.Image, split.Tag, false),
				    new SymEdDropdownItem("Erase Fill", global::SymbolEditor.Properties.Resources.symedit_erase_fill, 
						_currentWindow.GetTool(ToolType.FillErase), false),
				    new SymEdDropdownItem("Erase Shape", global::SymbolEditor.Properties.Resources.symedit_erase_shape, 
						_currentWindow.GetTool(ToolType.ShapeErase), false)
				});
			_paintToolbarGroup.Add(split);

			// The Rotate button itself has no Tool and no click handler. The work is done by its
			// dropdown items, each of which changes the current layer and sets its own undo point.
			SymEdToolbarDropDownButton dropdown = new SymEdToolbarDropDownButton("Rotate", global::SymbolEditor.Properties.Resources.symedit_rotate_left,
				xSize, yPos, ySize, yDefaultSize, null, null);
			dropdown.CheckType = DvToolbarItem.CheckStateType.Radio;
			dropdown.SetDropdownItems(new SymEdDropdownItem[]
				{        
				    new SymEdDropdownItem("Flip Horizontal", global::SymbolEditor.Properties.Resources.symedit_flip_horizontal, null, new EventHandler(_flipLRBtn_Click)),
				    new SymEdDropdownItem("Flip Vertical", global::SymbolEditor.Properties.Resources.symedit_flip_vertical, null, new EventHandler(_flipUDBtn_Click)),
				    new SymEdDropdownItem("Rotate Left", global::SymbolEditor.Properties.Resources.symedit_rotate_left, null, new EventHandler(_rotateCcwBtn_Click)),
				    new SymEdDropdownItem("Rotate Right", global::SymbolEditor.Properties.Resources.symedit_rotate_right, null, new EventHandler(_rotateCwBtn_Click)),
				});
			_paintToolbarGroup.Add(dropdown);

			// Each filter item passes a ColorFilter where the tool buttons pass a Tool.
			// filterBtn_Click casts the sender's Tag back to ColorFilter, so the two must match.
			dropdown = new SymEdToolbarDropDownButton("Filters", global::SymbolEditor.Properties.Resources.symedit_filter_inverse,
				xSize, yPos, ySize, yDefaultSize, null, null);
			dropdown.SetDropdownItems(new SymEdDropdownItem[]
				{        
				    new SymEdDropdownItem("Inverse", global::SymbolEditor.Properties.Resources.symedit_filter_inverse, 
						ColorFilter.Inverse, new EventHandler(filterBtn_Click)),
				    new SymEdDropdownItem("Gray", global::SymbolEditor.Properties.Resources.symedit_filter_gray, 
						ColorFilter.Gray, new EventHandler(filterBtn_Click)),
				    new SymEdDropdownItem("Sepia", global::SymbolEditor.Properties.Resources.symedit_filter_sepia, 
						ColorFilter.Sepia, new EventHandler(filterBtn_Click)),
				    new SymEdDropdownItem("Black & White", global::SymbolEditor.Properties.Resources.symedit_filter_bw, 
						ColorFilter.BlackAndWhite, new EventHandler(filterBtn_Click)),
				    new SymEdDropdownItem("Polaroid", global::SymbolEditor.Properties.Resources.symedit_filter_polaroid, 
						ColorFilter.Polaroid, new EventHandler(filterBtn_Click))
				});
			_paintToolbarGroup.Add(dropdown);

            // ButtonClick fires for the main part of a split button, which undoes one step.
            // DropDownOpening fires for the arrow, which opens the history list.
            _undoToolStripButton.ButtonClick += _undoBtn_Click;
            _undoToolStripButton.DropDownOpening += _undoBtn_DropDownOpening;

            _redoToolStripButton.ButtonClick += _redoBtn_Click;
            _redoToolStripButton.DropDownOpening += _redoBtn_DropDownOpening;

            // The menu items share their handlers with the toolbar, so both paths run the same
            // code.
            _undoToolStripMenuItem.Click += _undoBtn_Click;
            _redoToolStripMenuItem.Click += _redoBtn_Click;

            _cutToolStripMenuItem.Click += _cutBtn_Click;
            _copyToolStripMenuItem.Click += _copyBtn_Click;
            _pasteToolStripMenuItem.Click += _pasteBtn_Click;

            // The item with the text "Save as New Symbol" returns OK. The item with the text "Save
            // and Edit Properties" returns Yes.
            _saveToolStripMenuItem.Click += _saveBtn_Click;
            _saveAsNewToolStripMenuItem.Click += _saveAsNewBtn_Click;
            _cancelToolStripMenuItem.Click += _cancelBtn_Click;
            // Inserted at index 0, so "Load Image..." comes first in the File menu, above the
            // items the designer adds.
            _fileToolStripMenuItem.DropDownItems.Insert(0, new ToolStripMenuItem("&Load Image...", global::SymbolEditor.Properties.Resources.openHS, _loadBtn_Click));

            // The paint group is added first so it sits on the left. UpdateMainToolbarSplit then
            // sizes the gap before the file group.
            _mainToolbar.Toolbar.Add(_paintToolbarGroup);
            _mainToolbar.Toolbar.Add(_fileToolbarGroup);
			UpdateMainToolbarSplit();

			// Draw is the starting tool. Passing true also makes it the window's current tool and
			// shows its properties.
			SetToolButton(ToolType.Draw, true);
		}

	    /// <summary>
	    /// Registers seven descriptors across the four groups. Descriptors 3 and 4 share the Shape
	    /// group and label but use different editor types.
	    /// </summary>
	    private void SetupPropertyPane()
		{
			// Group ids 0..3 are the first argument of each PropertyDescriptor below: 0 Brush, 1
			// Shape, 2 Color, 3 Settings.
			_propPane.AddGroup(new PropertyGroupDescriptor(0, "Brush"));
			_propPane.AddGroup(new PropertyGroupDescriptor(1, "Shape"));
			_propPane.AddGroup(new PropertyGroupDescriptor(2, "Color"));
			_propPane.AddGroup(new PropertyGroupDescriptor(3, "Settings"));

			_propPane.AddDescripter(2, new PropertyDescriptor(0, 0, 0, "Brush", typeof(BrushPropertyEditor), -1, 0, PropertyConstraint.None));

			_propPane.AddDescripter(3, new PropertyDescriptor(1, 0, 0,
				"Shape", typeof(InvalidatingShapePropertyEditor), -1, 0, PropertyConstraint.None));
			_propPane.AddDescripter(4, new PropertyDescriptor(1, 0, 0,
				"Shape", typeof(InvalidatingFreeformShapePropertyEditor), -1, 0, PropertyConstraint.None));
			_propPane.AddDescripter(5, new PropertyDescriptor(1, 0, 1,
				"Radius", typeof(GenericIntPropertyEditor), -1, 0, PropertyConstraint.None));

			_propPane.AddDescripter(0, new PropertyDescriptor(2, 0, 0, "Color", typeof(ColorPropertyEditor), -1, 0, PropertyConstraint.None));

			_propPane.AddDescripter(6, new PropertyDescriptor(3, 0, 0,
				"Continuous", typeof(BoolPropertyEditor), -1, 0, PropertyConstraint.None));
			_propPane.AddDescripter(1, new PropertyDescriptor(3, 0, 0,
				"Strength", typeof(GenericIntPropertyEditor), -1, 0, PropertyConstraint.None));

			_propPane.PropertyValueChanged += new PropertyValueChangedEvent(propPane_PropertyValueChanged);
		}

		/// <summary>
		/// setTool is false when the window has already changed tool itself (OnToolChanged). Then
		/// only the toolbar and property pane follow.
		/// </summary>
		private void SelectTool(Tool tool, bool setTool)
		{
			if (setTool)
				_currentWindow.CurrentTool = tool.Type;

			_propPane.SelectedObjects = new object[] { tool };
		}

		private DvToolbarItem FindToolButton(ToolType toolType)
		{
			return _mainToolbar.Toolbar.FindItem(delegate(DvToolbarItem findItem)
				{
					SymEdToolbarButton btn = findItem as SymEdToolbarButton;
					if (btn != null && btn.Tag != null && ((Tool)btn.Tag).Type == toolType)
						return true;

					return false;
				}, true);
		}

		/// <summary>
		/// Only buttons whose Tag is a Tool can match. The Cut and Paste buttons have no Tool in
		/// their Tag and are never selected here.
		/// </summary>
		private void SetToolButton(ToolType toolType, bool setTool)
		{
			// The predicate does the selection as a side effect when it finds a match. SelectTool
			// runs before the button is checked, so with setTool true the window's tool changes
			// first.
			_mainToolbar.Toolbar.FindItem(delegate(DvToolbarItem findItem)
				{
					SymEdToolbarButton btn = findItem as SymEdToolbarButton;
					if (btn != null && btn.Tag != null && ((Tool)btn.Tag).Type == toolType)
					{
						SelectTool((Tool)btn.Tag, setTool);
						btn.Checked = true;
						return true;
					}

					return false;
				}, true);
		}

		private void UpdateScaleControls(float scale)
		{
			// Rounds to the nearest whole percent. For example, 1.234 becomes 123.4 + 0.5 = 123.9,
			// truncated to 123. The menu item and label then match that percentage.
			int scalenum = (int)((scale * 100) + .5f);	//  round up
			CheckZoomValueMenuItem(_scaleToolStripDropDownButton.DropDown, scalenum);
			_scaleToolStripDropDownButton.Text = scalenum.ToString() + "%";
			SetScaleTrackBarVal(scale);
		}

		/// <summary>
		/// TrackBar.Value throws if it is set outside Minimum..Maximum. A scale set by FitPage can
		/// fall outside 0.1..10, so the value is clamped first.
		/// </summary>
		private void SetScaleTrackBarVal(float scale)
		{
			// Worked example: FitPage gives 0.05, which maps to ScaleToTrack(0.05) =
			// round(log10(5) * 1000) = 699. That is clamped up to 1000, so the slider shows the
			// 0.1x end.
			int barval = ScaleToTrack(scale);
			if (barval < _zoomTrackBar.Minimum)
				barval = _zoomTrackBar.Minimum;
			else if (barval > _zoomTrackBar.Maximum)
				barval = _zoomTrackBar.Maximum;

			_zoomTrackBar.Value = barval;
		}

		/// <summary>
		/// Maps a scale to the zoom slider on a log scale, so each step zooms in or out by the same
		/// ratio. Value = round(log10(scale * 100) * 1000). For example, 0.1 gives 1000, 1.0 gives
		/// 2000 and 10.0 gives 3000.
		/// </summary>
		private int ScaleToTrack(float value)
		{
			return (int)Math.Round((Math.Log10(value * 100.0) * 1000));
		}

		/// <summary>
		/// Inverse of ScaleToTrack: scale = 10^(value / 1000) / 100. For example, 2000 gives 1.0
		/// and 2500 gives about 3.16.
		/// </summary>
		private float TrackToScale(int value)
		{
			return (float)(Math.Pow(10, (double)value / 1000) / 100);
		}

		/// <summary>
		/// Only the zoom percentage items carry an int Tag. The separator, "Actual Size" and "Fit
		/// to Screen" have no Tag, so they are skipped and never checked. A scale with no matching
		/// item leaves every item unchecked.
		/// </summary>
		private void CheckZoomValueMenuItem(ToolStripDropDown menu, int scale)
		{
			// Menu.Items holds every entry, including the separator. The "as" cast skips anything
			// that is not a menu item.
			foreach (object ii in menu.Items)
			{
				ToolStripMenuItem menuitem = ii as ToolStripMenuItem;
				if (menuitem != null && menuitem.Tag != null)
				{
					// The Tag is unboxed as an int, so only int Tags can be compared here.
					if (scale == (int)menuitem.Tag)
						menuitem.Checked = true;
					else
						menuitem.Checked = false;
				}
			}
		}

		/// <summary>
		/// The Tag holds the percentage as an int. CheckZoomValueMenuItem and zoomMenuItemClick
		/// both cast it back to int.
		/// </summary>
		private void AddZoomValuesToMenu(int initialVal, int maxVal, int inc, ToolStripDropDown menu)
		{
			// Item text is the bare number, for example "150", with no percent sign. inc must be
			// positive or the loop never reaches maxVal.
			for (int ii = initialVal; ii <= maxVal; ii += inc)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(ii.ToString(), null, new EventHandler(zoomMenuItemClick));
				// CheckOnClick toggles the clicked item. zoomMenuItemClick then calls
				// UpdateScaleControls, which resets every check by matching Tags to the new scale.
				item.CheckOnClick = true;
				item.Tag = ii;
				menu.Items.Add(item);
			}
		}

		private void UpdateMainToolbarSplit()
		{
			// OnResize can run before SetupMainToolbarsAndMenus has created the groups, so nothing
			// is laid out until both exist.
			if (_paintToolbarGroup == null || _fileToolbarGroup == null)
				return;

			// Worked example: a client width of 1008, paint group at X 0 and 600 wide, file group
			// 200 wide, right padding 4 gives space = 1008 - 600 - 204 = 204.
			var splitloc = _paintToolbarGroup.GetPos(true);
			// The paint group's right margin takes up the free width so the file group is pushed
			// to the right edge. The margin never drops below 14 pixels, so the two groups keep a
			// gap when the form is narrow.
			var space = this.ClientRectangle.Width - (splitloc.X + _paintToolbarGroup.Width) - (_fileToolbarGroup.Width + _mainToolbar.Padding.Right);
			if (space < 14)
				space = 14;
			_paintToolbarGroup.Margin = new Padding(0, 0, space, 0);
			// The margin change alone is not redrawn, so the toolbar is invalidated to repaint
			// with the new gap.
			_mainToolbar.Invalidate();
		}

		/// <summary>
		/// The toolbar buttons and Edit menu items are set from the same two history queries, so
		/// they always agree.
		/// </summary>
		private void SetUndoButtons()
		{
			var win = _currentWindow;
			if (win != null)
			{
				_undoToolStripButton.Enabled = win.UndoStack.CanGoBack();
				_redoToolStripButton.Enabled = win.UndoStack.CanGoForward();
				_undoToolStripMenuItem.Enabled = win.UndoStack.CanGoBack();
				_redoToolStripMenuItem.Enabled = win.UndoStack.CanGoForward();
			}
		}

		private void FillUndoMenu(ToolStripDropDown menu)
		{
			if (menu == null || _currentWindow == null)
				return;

			// PreviewStart runs before the list is read, so highlighting items can preview states
			// from this point. A null list returns early and leaves the earlier items in the menu.
			_currentWindow.UndoStack.PreviewStart();
			string[] names = _currentWindow.UndoStack.BackList();
			if (names == null)
				return;

			// The menu is rebuilt on each opening, so it matches the current history.
			menu.Items.Clear();
			// Item order follows the array. Menu index idx therefore matches the idx + 1 steps
			// that _undoMenu_ItemHighlighted previews.
			for (int ii = 0; ii < names.Length; ii++)
				menu.Items.Add(names[ii]);
		}

		private void FillRedoMenu(ToolStripDropDown menu)
		{
			if (menu == null || _currentWindow == null)
				return;

			// Same as FillUndoMenu, but with the forward list, which feeds ForwardPreview in
			// _redoMenu_ItemHighlighted.
			_currentWindow.UndoStack.PreviewStart();
			string[] names = _currentWindow.UndoStack.ForwardList();
			if (names == null)
				return;

			menu.Items.Clear();
			for (int ii = 0; ii < names.Length; ii++)
				menu.Items.Add(names[ii]);
		}

		private void ShowToolbarBtnMenu(SymEdToolbarButton btn, ToolStripDropDown menu)
		{
			if (btn == null || menu == null || menu.Items.Count <= 0)
				return;

			menu.Show(btn.GetDropMenuScreenPos());
		}

		/// <summary>
		/// The menu is placed under the button's bottom-left corner. Bounds are in the tool strip's
		/// coordinates, so they are converted from _mainToolStrip to screen coordinates. An empty
		/// menu is not shown.
		/// </summary>
		protected void ShowToolStripBtnMenu(ToolStripSplitButton btn, ToolStripDropDown menu)
		{
			if (btn == null || menu == null || menu.Items.Count <= 0)
				return;

			var toolbarbounds = btn.Bounds;
			var pos = _mainToolStrip.PointToScreen(new Point(toolbarbounds.X, toolbarbounds.Bottom));
			menu.Show(pos);
		}

		#region Events
		private void propPane_PropertyValueChanged(PropertyCollection propertyCollection, PropertyUndoType undoType)
		{
		}

		/// <summary>
		/// A toolbar click sets the window's tool (setTool true), unlike OnToolChanged, which only
		/// follows a change the window made itself.
		/// </summary>
		private void toolbarBtn_Click(object sender, EventArgs e)
		{
			SymEdToolbarButton btn = sender as SymEdToolbarButton;
			if (btn == null)
				return;

			Tool tool = btn.Tag as Tool;
			SelectTool(tool, true);
		}

		private void _loadBtn_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// RestoreDirectory puts the process current directory back after the dialog, so
			// browsing does not change it. The filter allows only EMF and WMF files.
			dialog.RestoreDirectory = true;
			dialog.Filter = "Vector Image (*.emf;*.wmf)|*.emf;*.wmf";
			dialog.CheckFileExists = true;
			// On cancel the picture is untouched and no undo point is added.
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			_currentWindow.SetImage(dialog.FileName);
			// The load becomes its own undo step, so it can be undone back to the previous
			// picture.
			_currentWindow.SetUndoPoint("Load Image");
			_currentWindow.Invalidate();
		}

		private void _saveBtn_Click(object sender, EventArgs e)
		{
			// The caller tells the three exits apart by DialogResult: OK, Yes or Cancel.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _saveAsNewBtn_Click(object sender, EventArgs e)
		{
			// Yes is the second save result, distinct from OK.
			DialogResult = DialogResult.Yes;
			Close();
		}

		private void _cancelBtn_Click(object sender, EventArgs e)
		{
			// Cancel, the third result. The caller can tell it apart from the two save results.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void _cutBtn_Click(object sender, EventArgs e)
		{
			// Cut and copy act only while the marquee is the current tool. Otherwise the click
			// does nothing.
			if (_currentWindow.CurrentTool == ToolType.Marquee)
				((MarqueeTool)_currentWindow.GetCurTool()).Cut(_currentWindow.CurLayer);
		}

		private void _copyBtn_Click(object sender, EventArgs e)
		{
			if (_currentWindow.CurrentTool == ToolType.Marquee)
				((MarqueeTool)_currentWindow.GetCurTool()).Copy(_currentWindow.CurLayer);
		}

		private void _pasteBtn_Click(object sender, EventArgs e)
		{
			// Paste is not limited to the marquee tool, unlike cut and copy. It goes through the
			// window, not a tool.
			_currentWindow.Paste();
		}

		private void filterBtn_Click(object sender, EventArgs e)
		{
			ColorFilter type;
			// The sender may be a split button or a dropdown menu item. Either way, its Tag holds
			// the ColorFilter.
			SymEdToolbarSplitButton disp_btn = sender as SymEdToolbarSplitButton;
			if (disp_btn != null)
				type = (ColorFilter)disp_btn.Tag;
			else
			{
				SymEdMenuItem menu_btn = sender as SymEdMenuItem;
				if (menu_btn == null)
					return;
				type = (ColorFilter)menu_btn.Tag;
			}

			// The filter changes only the current layer. Other layers keep their colors.
			_currentWindow.CurLayer.Filter(type);
			// Every edit is followed by an undo point whose name is the text shown in the undo and
			// redo lists, and then a repaint.
			_currentWindow.SetUndoPoint(type.ToString());

			_currentWindow.Invalidate();
		}

		/// <summary>
		/// Flips and rotations also act on the current layer only, with a fixed undo name for each
		/// action.
		/// </summary>
		private void _flipLRBtn_Click(object sender, EventArgs e)
		{
			_currentWindow.CurLayer.Flip(FlipType.LeftRight);
			_currentWindow.SetUndoPoint("Flip L/R");
			_currentWindow.Invalidate();
		}

		private void _flipUDBtn_Click(object sender, EventArgs e)
		{
			_currentWindow.CurLayer.Flip(FlipType.UpDown);
			_currentWindow.SetUndoPoint("Flip U/D");
			_currentWindow.Invalidate();
		}

		private void _rotateCcwBtn_Click(object sender, EventArgs e)
		{
			_currentWindow.CurLayer.Rotate(RotateType.CCW);
			_currentWindow.SetUndoPoint("Rotate CCW");
			_currentWindow.Invalidate();
		}

		private void _rotateCwBtn_Click(object sender, EventArgs e)
		{
			_currentWindow.CurLayer.Rotate(RotateType.CW);
			_currentWindow.SetUndoPoint("Rotate CW");
			_currentWindow.Invalidate();
		}

		/// <summary>
		/// Any change to the history, whether a new point or a step back or forward, updates the
		/// undo and redo enabled states.
		/// </summary>
		private void UndoStack_StackChanged()
		{
			SetUndoButtons();
		}

		/// <summary>
		/// After each step back, step forward or preview, the window is repainted so the shown
		/// image matches the restored state.
		/// </summary>
		private void UndoStack_PostNavigate()
		{
			_currentWindow.Invalidate();
		}

		/// <summary>
		/// This steps back one point. The enabled states are updated through StackChanged, not
		/// here.
		/// </summary>
		private void _undoBtn_Click(object sender, EventArgs e)
		{
			if (_currentWindow == null)
				return;

			_currentWindow.UndoStack.Back();
		}

		/// <summary>
		/// The history list is rebuilt before the menu is shown under the split button. An empty
		/// list keeps the menu hidden.
		/// </summary>
		private void _undoBtn_DropDownOpening(object sender, EventArgs e)
		{
			FillUndoMenu(_undoMenu);
			ShowToolStripBtnMenu(sender as ToolStripSplitButton, _undoMenu);
		}

		/// <summary>
		/// This steps forward one point, the mirror of _undoBtn_Click.
		/// </summary>
		private void _redoBtn_Click(object sender, EventArgs e)
		{
			if (_currentWindow == null)
				return;

			_currentWindow.UndoStack.Forward();
		}

		private void _redoBtn_DropDownOpening(object sender, EventArgs e)
		{
			FillRedoMenu(_redoMenu);
			ShowToolStripBtnMenu(sender as ToolStripSplitButton, _redoMenu);
		}

		private void _undoMenu_ItemHighlighted(int idx)
		{
			if (_currentWindow == null)
				return;

			// A negative index means nothing is highlighted, so the preview goes back to the state
			// it started from. Index 0 is the nearest step, so idx + 1 steps are previewed. For
			// example, the third item undoes 3 steps.
			if (idx < 0)
				_currentWindow.UndoStack.PreviewRestart();
			else
				_currentWindow.UndoStack.BackPreview(idx + 1);
		}

        private void _undoMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicking an item ends the preview while keeping the highlighted state.
            if (_currentWindow != null)
                _currentWindow.UndoStack.PreviewEnd(false);
        }

		private void _redoMenu_ItemHighlighted(int idx)
		{
			if (_currentWindow == null)
				return;

			// Mirrors the undo menu: idx + 1 steps forward, and a negative index restarts the
			// preview.
			if (idx < 0)
				_currentWindow.UndoStack.PreviewRestart();
			else
				_currentWindow.UndoStack.ForwardPreview(idx + 1);
		}

        private void _redoButton_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (_currentWindow != null)
                _currentWindow.UndoStack.PreviewEnd(false);
        }

		/// <summary>
		/// The window picks the fit scale. The controls are then synced from its Scale property.
		/// </summary>
		private void _fitScreenToolStripButton_Click(object sender, EventArgs e)
		{
			if (_currentWindow != null)
			{
				_currentWindow.FitPage();
				UpdateScaleControls(_currentWindow.Scale);
			}
		}

		private void _actualSizeToolStripButton_Click(object sender, EventArgs e)
		{
			if (_currentWindow != null)
			{
				// 1.0 shows as "100%", checks the 100 menu item and puts the slider at 2000.
				_currentWindow.ScalePage(1.0f);
				UpdateScaleControls(_currentWindow.Scale);
			}
		}
 
		private void _scaleTrackBar_Scroll(object sender, EventArgs e)
		{
			if (_currentWindow == null)
				return;

			// Worked example: a slider value of 2301 gives 10^2.301 / 100, about 2.0, so the zoom
			// becomes about 200%.
			float newscale = TrackToScale(_zoomTrackBar.Value);
			_currentWindow.ScalePage(newscale);
			// The controls are synced from _currentWindow.Scale, not from newscale, so they show
			// the scale the window actually uses.
			UpdateScaleControls(_currentWindow.Scale);
			// Focus goes back to the image so keys reach the editor rather than the slider.
			_currentWindow.Focus();
		}

		private void _scaleDecToolStripButton_Click(object sender, EventArgs e)
		{
			if(_currentWindow == null)
				return;

			float scale = _currentWindow.Scale;
			// The scale is snapped to one decimal before stepping, so odd scales from fit or the
			// slider land on tenths. For example, 0.87 becomes 0.9, then 0.8. The result is
			// clamped to the slider minimum of 0.1.
			scale = (float)Math.Round(scale, 1, MidpointRounding.AwayFromZero);
			scale -= 0.1f;
			float min = TrackToScale(_zoomTrackBar.Minimum);
			if (scale < min)
				scale = min;

			_currentWindow.ScalePage(scale);
			UpdateScaleControls(_currentWindow.Scale);
		}

		private void _scaleIncToolStripButton_Click(object sender, EventArgs e)
		{
			if (_currentWindow == null)
				return;

			float scale = _currentWindow.Scale;
			// Same snapping as decrease. For example, 1.26 becomes 1.3, then 1.4. The result is
			// clamped to the slider maximum of 10.
			scale = (float)Math.Round(scale, 1, MidpointRounding.AwayFromZero);
			scale += 0.1f;
			// Worked example at the upper end: 10.0 stays 10.0, stepping gives 10.1, and that is
			// clamped to TrackToScale(3000) = 10.
			float max = TrackToScale(_zoomTrackBar.Maximum);
			if (scale > max)
				scale = max;

			_currentWindow.ScalePage(scale);
			UpdateScaleControls(_currentWindow.Scale);
		}

		private void zoomMenuItemClick(object sender, EventArgs e)
		{
			if (_currentWindow == null)
				return;

			ToolStripItem item = sender as ToolStripItem;
			if (item == null || item.Tag == null)
				return;

			// The Tag percentage becomes a scale. For example, 150 becomes 1.5.
			float scale = (int)item.Tag / 100f;
			_currentWindow.ScalePage(scale);
			UpdateScaleControls(_currentWindow.Scale);
		}

		/// <summary>
		/// When checked, the background is opaque pure green (alpha 255, red 0, green 255, blue 0).
		/// </summary>
		private void _showBkgColor_Click(object sender, EventArgs e)
		{
			// When unchecked, Color.FromArgb(0) is fully transparent black, so no background color
			// shows.
			if (_showBkgColor.Checked)
				_currentWindow.BkgColor = Color.FromArgb(255, 0, 255, 0);
			else
				_currentWindow.BkgColor = Color.FromArgb(0);

			_currentWindow.Invalidate();
			// Focus returns to the image so that keys reach the editor rather than the checkbox.
			_currentWindow.Focus();
		}
		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the components container is disposed here, and only when it is non-null.
			// Controls in the form's Controls collection are disposed by base.Dispose.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolEditor));
            this._statusStrip = new System.Windows.Forms.StatusStrip();
            this._scaleIncToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._scaleDecToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._scaleToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this._actualSizeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._fitScreenToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._toolStripStatusCoords = new System.Windows.Forms.ToolStripStatusLabel();
            this._splitMain = new System.Windows.Forms.SplitContainer();
            this._showBkgColor = new System.Windows.Forms.CheckBox();
            this._propPane = new PelteMex.WinControls.DvPropertyPane();
            this._mainToolbar = new PelteMex.WinControls.WinDvToolbar(PelteMex.WinControls.DvToolbarType.Fixed);
            this._mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this._mainToolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this._fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._saveAsNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._cancelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._mainToolStrip = new System.Windows.Forms.ToolStrip();
            this._undoToolStripButton = new System.Windows.Forms.ToolStripSplitButton();
            this._redoToolStripButton = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._statusStrip.SuspendLayout();
            this._splitMain.Panel2.SuspendLayout();
            this._splitMain.SuspendLayout();
            this._mainMenuStrip.SuspendLayout();
            this._mainToolStripContainer.TopToolStripPanel.SuspendLayout();
            this._mainToolStripContainer.SuspendLayout();
            this._mainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _statusStrip
            // 
            this._statusStrip.AllowMerge = false;
            this._statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._scaleIncToolStripButton,
            this._scaleDecToolStripButton,
            this._scaleToolStripDropDownButton,
            this._actualSizeToolStripButton,
            this._fitScreenToolStripButton,
            this._toolStripStatusCoords});
            this._statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this._statusStrip.Location = new System.Drawing.Point(0, 700);
            this._statusStrip.Name = "_statusStrip";
            this._statusStrip.ShowItemToolTips = true;
            this._statusStrip.Size = new System.Drawing.Size(1008, 22);
            this._statusStrip.TabIndex = 0;
            this._statusStrip.Text = "statusStrip";
            // 
            // _scaleIncToolStripButton
            // 
            this._scaleIncToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._scaleIncToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._scaleIncToolStripButton.Image = global::SymbolEditor.Properties.Resources.magnifying_glass_inc16;
            this._scaleIncToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._scaleIncToolStripButton.Margin = new System.Windows.Forms.Padding(0);
            this._scaleIncToolStripButton.Name = "_scaleIncToolStripButton";
            this._scaleIncToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._scaleIncToolStripButton.Text = "Increase Zoom";
            this._scaleIncToolStripButton.Click += new System.EventHandler(this._scaleIncToolStripButton_Click);
            // 
            // _scaleDecToolStripButton
            // 
            this._scaleDecToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._scaleDecToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._scaleDecToolStripButton.Image = global::SymbolEditor.Properties.Resources.magnifying_glass_dec16;
            this._scaleDecToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._scaleDecToolStripButton.Margin = new System.Windows.Forms.Padding(0);
            this._scaleDecToolStripButton.Name = "_scaleDecToolStripButton";
            this._scaleDecToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._scaleDecToolStripButton.Text = "Decrease Zoom";
            this._scaleDecToolStripButton.Click += new System.EventHandler(this._scaleDecToolStripButton_Click);
            // 
            // _scaleToolStripDropDownButton
            // 
            this._scaleToolStripDropDownButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._scaleToolStripDropDownButton.AutoSize = false;
            this._scaleToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._scaleToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("_scaleToolStripDropDownButton.Image")));
            this._scaleToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._scaleToolStripDropDownButton.Margin = new System.Windows.Forms.Padding(0);
            this._scaleToolStripDropDownButton.Name = "_scaleToolStripDropDownButton";
            this._scaleToolStripDropDownButton.Size = new System.Drawing.Size(49, 20);
            this._scaleToolStripDropDownButton.Text = "100%";
            // 
            // _actualSizeToolStripButton
            // 
            this._actualSizeToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._actualSizeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._actualSizeToolStripButton.Image = global::SymbolEditor.Properties.Resources.fit_size16;
            this._actualSizeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._actualSizeToolStripButton.Margin = new System.Windows.Forms.Padding(0);
            this._actualSizeToolStripButton.Name = "_actualSizeToolStripButton";
            this._actualSizeToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._actualSizeToolStripButton.Text = "Actual Size";
            this._actualSizeToolStripButton.ToolTipText = "Actual Size";
            this._actualSizeToolStripButton.Click += new System.EventHandler(this._actualSizeToolStripButton_Click);
            // 
            // _fitScreenToolStripButton
            // 
            this._fitScreenToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._fitScreenToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._fitScreenToolStripButton.Image = global::SymbolEditor.Properties.Resources.fit_screen16;
            this._fitScreenToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._fitScreenToolStripButton.Margin = new System.Windows.Forms.Padding(0);
            this._fitScreenToolStripButton.Name = "_fitScreenToolStripButton";
            this._fitScreenToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._fitScreenToolStripButton.Text = "Fit to window";
            this._fitScreenToolStripButton.ToolTipText = "Fit to Screen";
            this._fitScreenToolStripButton.Click += new System.EventHandler(this._fitScreenToolStripButton_Click);
            // 
            // _toolStripStatusCoords
            // 
            this._toolStripStatusCoords.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._toolStripStatusCoords.AutoSize = false;
            this._toolStripStatusCoords.Name = "_toolStripStatusCoords";
            this._toolStripStatusCoords.Size = new System.Drawing.Size(140, 17);
            this._toolStripStatusCoords.Spring = true;
            this._toolStripStatusCoords.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _splitMain
            // 
            this._splitMain.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._splitMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._splitMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this._splitMain.IsSplitterFixed = true;
            this._splitMain.Location = new System.Drawing.Point(0, 88);
            this._splitMain.Name = "_splitMain";
            // 
            // _splitMain.Panel2
            // 
            this._splitMain.Panel2.Controls.Add(this._showBkgColor);
            this._splitMain.Panel2.Controls.Add(this._propPane);
            this._splitMain.Size = new System.Drawing.Size(1012, 614);
            this._splitMain.SplitterDistance = 817;
            this._splitMain.SplitterWidth = 3;
            this._splitMain.TabIndex = 1;
            // 
            // _showBkgColor
            // 
            this._showBkgColor.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._showBkgColor.AutoSize = true;
            this._showBkgColor.Location = new System.Drawing.Point(7, 590);
            this._showBkgColor.Name = "_showBkgColor";
            this._showBkgColor.Size = new System.Drawing.Size(102, 17);
            this._showBkgColor.TabIndex = 1;
            this._showBkgColor.Text = "Show Bkg Color";
            this._showBkgColor.UseVisualStyleBackColor = true;
            this._showBkgColor.Click += new System.EventHandler(this._showBkgColor_Click);
            // 
            // _propPane
            // 
            this._propPane.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._propPane.BackColor = System.Drawing.Color.Transparent;
            this._propPane.CanUnDock = false;
            this._propPane.Location = new System.Drawing.Point(0, 0);
            this._propPane.Name = "_propPane";
            this._propPane.SelectedObjects = null;
            this._propPane.Size = new System.Drawing.Size(191, 585);
            this._propPane.TabIndex = 4;
            // 
            // _mainToolbar
            // 
            this._mainToolbar.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._mainToolbar.BackColor = System.Drawing.SystemColors.MenuHighlight;
            this._mainToolbar.Location = new System.Drawing.Point(0, 22);
            this._mainToolbar.Margin = new System.Windows.Forms.Padding(2);
            this._mainToolbar.Name = "_mainToolbar";
            this._mainToolbar.ScrollPosition = new System.Drawing.Point(0, 0);
            this._mainToolbar.ScrollSize = new System.Drawing.Size(17, 17);
            this._mainToolbar.Size = new System.Drawing.Size(1011, 64);
            this._mainToolbar.TabIndex = 2;
            // 
            // _mainMenuStrip
            // 
            this._mainMenuStrip.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._mainMenuStrip.AutoSize = false;
            this._mainMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this._mainMenuStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this._mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._fileToolStripMenuItem,
            this._editToolStripMenuItem});
            this._mainMenuStrip.Location = new System.Drawing.Point(3, 0);
            this._mainMenuStrip.Name = "menuStrip1";
            this._mainMenuStrip.Padding = new System.Windows.Forms.Padding(0);
            this._mainMenuStrip.Size = new System.Drawing.Size(85, 24);
            this._mainMenuStrip.Stretch = false;
            this._mainMenuStrip.TabIndex = 3;
            this._mainMenuStrip.Text = "menuStrip1";
            // 
            // _mainToolStripContainer
            // 
            this._mainToolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer1.ContentPanel
            // 
            this._mainToolStripContainer.ContentPanel.Size = new System.Drawing.Size(1008, 0);
            this._mainToolStripContainer.LeftToolStripPanelVisible = false;
            this._mainToolStripContainer.Location = new System.Drawing.Point(0, 0);
            this._mainToolStripContainer.Margin = new System.Windows.Forms.Padding(0);
            this._mainToolStripContainer.Name = "toolStripContainer1";
            this._mainToolStripContainer.RightToolStripPanelVisible = false;
            this._mainToolStripContainer.Size = new System.Drawing.Size(1008, 22);
            this._mainToolStripContainer.TabIndex = 4;
            this._mainToolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this._mainToolStripContainer.TopToolStripPanel.Controls.Add(this._mainMenuStrip);
            this._mainToolStripContainer.TopToolStripPanel.Controls.Add(this._mainToolStrip);
            // 
            // _fileToolStripMenuItem
            // 
            this._fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._saveToolStripMenuItem,
            this._saveAsNewToolStripMenuItem,
            this._cancelToolStripMenuItem});
            this._fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this._fileToolStripMenuItem.Size = new System.Drawing.Size(37, 24);
            this._fileToolStripMenuItem.Text = "&File";
            // 
            // _editToolStripMenuItem
            // 
            this._editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._undoToolStripMenuItem,
            this._redoToolStripMenuItem,
            this.toolStripSeparator1,
            this._cutToolStripMenuItem,
            this._copyToolStripMenuItem,
            this._pasteToolStripMenuItem});
            this._editToolStripMenuItem.Name = "editToolStripMenuItem";
            this._editToolStripMenuItem.Size = new System.Drawing.Size(39, 24);
            this._editToolStripMenuItem.Text = "&Edit";
            // 
            // _saveToolStripMenuItem
            // 
            this._saveToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.saveHS;
            this._saveToolStripMenuItem.Name = "saveAndCloseToolStripMenuItem";
            this._saveToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+S";
            this._saveToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this._saveToolStripMenuItem.Text = "&Save as New Symbol";
            // 
            // _saveAsNewToolStripMenuItem
            // 
            this._saveAsNewToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.saveHS;
            this._saveAsNewToolStripMenuItem.Name = "saveAndCloseToolStripMenuItem";
            this._saveAsNewToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this._saveAsNewToolStripMenuItem.Text = "Save and Edit Properties";
            // 
            // _cancelToolStripMenuItem
            // 
            this._cancelToolStripMenuItem.Name = "closeWithoutSaveToolStripMenuItem";
            this._cancelToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this._cancelToolStripMenuItem.Text = "&Cancel";
            // 
            // _undoToolStripMenuItem
            // 
            this._undoToolStripMenuItem.Enabled = false;
            this._undoToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.Edit_UndoHS;
            this._undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this._undoToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Z";
            this._undoToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this._undoToolStripMenuItem.Text = "Undo";
            // 
            // _redoToolStripMenuItem
            // 
            this._redoToolStripMenuItem.Enabled = false;
            this._redoToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.Edit_RedoHS;
            this._redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this._redoToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Y";
            this._redoToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this._redoToolStripMenuItem.Text = "Redo";
            // 
            // _cutToolStripMenuItem
            // 
            this._cutToolStripMenuItem.Enabled = false;
            this._cutToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.CutHS;
            this._cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this._cutToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
            this._cutToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this._cutToolStripMenuItem.Text = "Cut";
            // 
            // _copyToolStripMenuItem
            // 
            this._copyToolStripMenuItem.Enabled = false;
            this._copyToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.CopyHS;
            this._copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this._copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
            this._copyToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this._copyToolStripMenuItem.Text = "Copy";
            // 
            // _pasteToolStripMenuItem
            // 
            this._pasteToolStripMenuItem.Enabled = false;
            this._pasteToolStripMenuItem.Image = global::SymbolEditor.Properties.Resources.PasteHS;
            this._pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this._pasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
            this._pasteToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this._pasteToolStripMenuItem.Text = "Paste";
            // 
            // _mainToolStrip
            // 
            this._mainToolStrip.AutoSize = false;
            this._mainToolStrip.CanOverflow = false;
            this._mainToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this._mainToolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this._mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._undoToolStripButton,
            this._redoToolStripButton});
            this._mainToolStrip.Location = new System.Drawing.Point(89, 0);
            this._mainToolStrip.Name = "toolStrip1";
            this._mainToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this._mainToolStrip.Size = new System.Drawing.Size(66, 25);
            this._mainToolStrip.TabIndex = 4;
            // 
            // _undoToolStripButton
            // 
            this._undoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._undoToolStripButton.Enabled = false;
            this._undoToolStripButton.Image = global::SymbolEditor.Properties.Resources.toolstrip_undo;
            this._undoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._undoToolStripButton.Name = "undoToolStripButton";
            this._undoToolStripButton.Size = new System.Drawing.Size(32, 22);
            this._undoToolStripButton.Text = "Undo";
            // 
            // _redoToolStripButton
            // 
            this._redoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._redoToolStripButton.Enabled = false;
            this._redoToolStripButton.Image = global::SymbolEditor.Properties.Resources.toolstrip_redo;
            this._redoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._redoToolStripButton.Name = "redoToolStripButton";
            this._redoToolStripButton.Size = new System.Drawing.Size(32, 22);
            this._redoToolStripButton.Text = "Redo";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(168, 6);
            // 
            // SymbolEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 722);
            this.Controls.Add(this._mainToolStripContainer);
            this.Controls.Add(this._mainToolbar);
            this.Controls.Add(this._splitMain);
            this.Controls.Add(this._statusStrip);
            this.MainMenuStrip = this._mainMenuStrip;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SymbolEditor";
            this.Text = "Symbol Editor";
            this._statusStrip.ResumeLayout(false);
            this._statusStrip.PerformLayout();
            this._splitMain.Panel2.ResumeLayout(false);
            this._splitMain.Panel2.PerformLayout();
            this._splitMain.ResumeLayout(false);
            this._mainMenuStrip.ResumeLayout(false);
            this._mainMenuStrip.PerformLayout();
            this._mainToolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this._mainToolStripContainer.TopToolStripPanel.PerformLayout();
            this._mainToolStripContainer.ResumeLayout(false);
            this._mainToolStripContainer.PerformLayout();
            this._mainToolStrip.ResumeLayout(false);
            this._mainToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
    }
}
