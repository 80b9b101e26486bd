using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.Themes;
using PelteMex.ThemesEditors;
using PelteMex.AppManager;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	public class EditorTaskbar : ToolStripDropDown, Atom.IEditorTaskbar, Interfaces.IAtomSystemDialog, Interfaces.IAtom
	{
    private ToolStripEx _editorToolStrip;
    private ToolStripComboBox _fontFace;
    private ToolStripComboBox _fontWeight;
    private ToolStripButton _fontIncr;
    private ToolStripButton _fontDecr;
    private ToolStripSplitButton _textColor;
    private ToolStripSplitButton _textBackColor;
    private ToolStripButton _bold;
    private ToolStripButton _italic;
    private ToolStripButton _underline;
    private ToolStripButton _leftAlign;
    private ToolStripButton _centerAlign;
    private ToolStripButton _rightAlign;
    private ToolStripButton _decrIndent;
    private ToolStripButton _incrIndent;
    private ToolStripSplitButton _bullets;
    private ToolStripDropDownMenu _bulletsMenu;
    private ToolStripMenuItem _bulletsNone;
    private ToolStripMenuItem _bulletsOpenCircle;
    private ToolStripMenuItem _bulletsClosedCircle;
    private ToolStripMenuItem _bulletsOpenSquare;
    private ToolStripMenuItem _bulletsClosedSquare;
    private ToolStripMenuItem _bulletsDash;

    private ThemePropDropDownMenu _colorDropMenu = null;
    private ToolStripControlHost _controlHost = null;
    private MessageWindow _messageWindow = null;
    private AppMngr _appManager = null;
    private DesignMode _designer = null;
    private Point _location;
    private Point _moveStart = Point.Empty;
    private bool _controlUpdate = false;

    private void IntializeComponent()
    {
      this._editorToolStrip = new PelteMex.WinControls.ToolStripEx();
      this._fontFace = new ToolStripComboBox();
      this._fontWeight = new ToolStripComboBox();
      this._fontIncr = new ToolStripButton();
      this._fontDecr = new ToolStripButton();
      this._textColor = new ToolStripSplitButton();
      this._textBackColor = new ToolStripSplitButton();
      this._bold = new ToolStripButton();
      this._italic = new ToolStripButton();
      this._underline = new ToolStripButton();
      this._leftAlign = new ToolStripButton();
      this._centerAlign = new ToolStripButton();
      this._rightAlign = new ToolStripButton();
      this._decrIndent = new ToolStripButton();
      this._incrIndent = new ToolStripButton();
      this._bullets = new ToolStripSplitButton();
      this._bulletsMenu = new ToolStripDropDownMenu();
      this._bulletsNone = new ToolStripMenuItem();
      this._bulletsOpenCircle = new ToolStripMenuItem();
      this._bulletsClosedCircle = new ToolStripMenuItem();
      this._bulletsOpenSquare = new ToolStripMenuItem();
      this._bulletsClosedSquare = new ToolStripMenuItem();
      this._bulletsDash = new ToolStripMenuItem();
 
      // 
      // _editorToolStrip
      // 
      this._editorToolStrip.AutoSize = false;
      this._editorToolStrip.Dock = DockStyle.None;
      this._editorToolStrip.GripStyle = ToolStripGripStyle.Hidden;
      this._editorToolStrip.Items.AddRange(
        new ToolStripItem[] {
          this._fontFace,
          this._fontWeight,
          this._fontIncr,
          this._fontDecr,
          this._textColor,
          this._textBackColor,
          this._bold,
          this._italic,
          this._underline,
          this._leftAlign,
          this._centerAlign,
          this._rightAlign,
          this._decrIndent,
          this._incrIndent,
          this._bullets });
      this._editorToolStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
      this._editorToolStrip.Location = new System.Drawing.Point(150, 178);
      this._editorToolStrip.Name = "_editorTaskbarToolStrip";
      this._editorToolStrip.Size = new System.Drawing.Size(261, 47);
      this._editorToolStrip.TabIndex = 4;
      // 
      // _fontFace
      //
      this._fontFace.AutoSize = false;
      this._fontFace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._fontFace.Name = "_fontFace";
      this._fontFace.Size = new System.Drawing.Size(100, 21);
      this._fontFace.ToolTipText = "Font Face"; 
      //
      // _fontWeight
      // 
      this._fontWeight.AutoSize = false;
      this._fontWeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._fontWeight.Name = "_fontWeight";
      this._fontWeight.Size = new System.Drawing.Size(45, 21);
      this._fontWeight.ToolTipText = "Font Weight";
      // 
      // _fontIncr
      //
      this._fontIncr.AutoSize = false;
      this._fontIncr.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._fontIncr.Image = ((Image)(DesignerCore.Properties.Resources.FontIncrease));
      this._fontIncr.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._fontIncr.Name = "_fontIncr";
      this._fontIncr.Size = new System.Drawing.Size(23, 20);
      this._fontIncr.Text = "toolStripButton1";
      this._fontIncr.ToolTipText = "Increase Font Weight";
      // 
      // _fontDecr
      // 
      this._fontDecr.AutoSize = false;
      this._fontDecr.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._fontDecr.Image = ((Image)(DesignerCore.Properties.Resources.FontDecrease));
      this._fontDecr.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._fontDecr.Name = "_fontDecr";
      this._fontDecr.Size = new System.Drawing.Size(23, 20);
      this._fontDecr.Text = "toolStripButton1";
      this._fontDecr.ToolTipText = "Decrease Font Weight";
      // 
      // _textColor
      //
      this._textColor.AutoSize = false;
      this._textColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._textColor.Image = ((Image)(DesignerCore.Properties.Resources.Color_fontHS));
      this._textColor.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._textColor.Name = "_textColor";
      this._textColor.Size = new System.Drawing.Size(32, 20);
      this._textColor.Text = "toolStripSplitButton1";
      this._textColor.ToolTipText = "Text Color"; 
      //
      // _textBackColor
      // 
      this._textBackColor.AutoSize = false;
      this._textBackColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._textBackColor.Image = ((Image)(DesignerCore.Properties.Resources.ColorBkg_fontHS));
      this._textBackColor.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._textBackColor.Name = "_textBackColor";
      this._textBackColor.Size = new System.Drawing.Size(32, 20);
      this._textBackColor.Text = "toolStripSplitButton1";
      this._textBackColor.ToolTipText = "Text Background Color";
      // 
      // _bold
      //
      this._bold.AutoSize = false;
      this._bold.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._bold.Image = ((Image)(DesignerCore.Properties.Resources.boldhs));
      this._bold.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._bold.CheckOnClick = true;
      this._bold.Name = "_bold";
      this._bold.Size = new System.Drawing.Size(23, 20);
      this._bold.Text = "toolStripButton1";
      this._bold.ToolTipText = "Bold";
      // 
      // _italic
      //
      this._italic.AutoSize = false;
      this._italic.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._italic.Image = ((Image)(DesignerCore.Properties.Resources.ItalicHS));
      this._italic.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._italic.CheckOnClick = true;
      this._italic.Name = "_italic";
      this._italic.Size = new System.Drawing.Size(23, 20);
      this._italic.Text = "toolStripButton1";
      this._italic.ToolTipText = "Italic";
      // 
      // _underline
      //
      this._underline.AutoSize = false;
      this._underline.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._underline.Image = ((Image)(DesignerCore.Properties.Resources.Underline));
      this._underline.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._underline.CheckOnClick = true;
      this._underline.Name = "_underline";
      this._underline.Size = new System.Drawing.Size(23, 20);
      this._underline.Text = "toolStripButton1";
      this._underline.ToolTipText = "Underline";
      // 
      // _leftAlign
      //
      this._leftAlign.AutoSize = false;
      this._leftAlign.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._leftAlign.Image = ((Image)(DesignerCore.Properties.Resources.AlignTableCellMiddleLeftJustHS));
      this._leftAlign.ImageScaling = ToolStripItemImageScaling.None;
      this._leftAlign.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._leftAlign.Name = "_leftAlign";
      this._leftAlign.Size = new System.Drawing.Size(23, 20);
      this._leftAlign.Text = "toolStripButton1";
      this._leftAlign.ToolTipText = "Left Align";
      // 
      // _centerAlign
      //
      this._centerAlign.AutoSize = false;
      this._centerAlign.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._centerAlign.Image = ((Image)(DesignerCore.Properties.Resources.AlignTableCellMiddleCenterHS));
      this._centerAlign.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._centerAlign.Name = "_centerAlign";
      this._centerAlign.Size = new System.Drawing.Size(23, 20);
      this._centerAlign.Text = "toolStripButton1";
      this._centerAlign.ToolTipText = "Middle Align";
      // 
      // _rightAlign
      //
      this._rightAlign.AutoSize = false;
      this._rightAlign.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._rightAlign.Image = ((Image)(DesignerCore.Properties.Resources.AlignTableCellMiddleRightHS));
      this._rightAlign.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._rightAlign.Name = "_rightAlign";
      this._rightAlign.Size = new System.Drawing.Size(23, 20);
      this._rightAlign.Text = "toolStripButton1";
      this._rightAlign.ToolTipText = "Right Align";
      // 
      // _decrIndent
      // 
      this._decrIndent.AutoSize = false;
      this._decrIndent.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._decrIndent.Image = ((Image)(DesignerCore.Properties.Resources.LeftIndent));
      this._decrIndent.ImageTransparentColor = System.Drawing.Color.White;
      this._decrIndent.Name = "_decrIndent";
      this._decrIndent.Size = new System.Drawing.Size(23, 20);
      this._decrIndent.Text = "toolStripButton1";
      this._decrIndent.ToolTipText = "Decrease Indent";
      // 
      // _incrIndent
      //
      this._incrIndent.AutoSize = false;
      this._incrIndent.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._incrIndent.Image = ((Image)(DesignerCore.Properties.Resources.RightIndent));
      this._incrIndent.ImageTransparentColor = System.Drawing.Color.White;
      this._incrIndent.Name = "_incrIndent";
      this._incrIndent.Size = new System.Drawing.Size(23, 20);
      this._incrIndent.Text = "toolStripButton1";
      this._incrIndent.ToolTipText = "Increase Indent";
      // 
      // _bullets
      //
      this._bullets.AutoSize = false;
      this._bullets.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this._bullets.DropDown = this._bulletsMenu;
      this._bullets.Image = ((Image)(DesignerCore.Properties.Resources.Bullets));
      this._bullets.ImageTransparentColor = System.Drawing.Color.White;
      this._bullets.Name = "_bullets";
      this._bullets.Size = new System.Drawing.Size(32, 20);
      this._bullets.Text = "toolStripSplitButton1";
      this._bullets.ToolTipText = "Bullets";
      // 
      // _bulletsMenu
      // 
      this._bulletsMenu.OwnerItem = this._controlHost;
      this._bulletsMenu.Items.AddRange(
        new ToolStripItem[] { 
          this._bulletsNone,
          this._bulletsOpenCircle,
          this._bulletsClosedCircle,
          this._bulletsOpenSquare,
          this._bulletsClosedSquare,
          this._bulletsDash });
      //
      //_bulletsNone
      //
      this._bulletsNone.AutoSize = false;
      this._bulletsNone.Name = "_bulletsNone";
      this._bulletsNone.Size = new System.Drawing.Size(179, 22);
      this._bulletsNone.Text = "None";
      //
      // _bulletsOpenCircle
      //
      this._bulletsOpenCircle.AutoSize = false;
      this._bulletsOpenCircle.Name = "_bulletsOpenCircle";
      this._bulletsOpenCircle.Size = new System.Drawing.Size(179, 22);
      this._bulletsOpenCircle.Font = new System.Drawing.Font("Tahoma", 14.25F);
      this._bulletsOpenCircle.Text = string.Format("{0}",TextContent.OpenCircleBulletCharacter);
      //
      // _bulletsClosedCircle
      //
      this._bulletsClosedCircle.AutoSize = false;
      this._bulletsClosedCircle.Name = "_bulletsClosedCircle";
      this._bulletsClosedCircle.Size = new System.Drawing.Size(179, 22);
      this._bulletsClosedCircle.Font = new System.Drawing.Font("Tahoma", 14.25F);
      this._bulletsClosedCircle.Text = string.Format("{0}",TextContent.FilledCircleBulletCharacter);
      //
      // _bulletsOpenSquare
      //
      this._bulletsOpenSquare.AutoSize = false;
      this._bulletsOpenSquare.Name = "_bulletsOpenSquare";
      this._bulletsOpenSquare.Size = new System.Drawing.Size(179, 22);
      this._bulletsOpenSquare.Font = new System.Drawing.Font("Tahoma", 14.25F);
      this._bulletsOpenSquare.Text = string.Format("{0}",TextContent.OpenSquareBulletCharacter);
      //
      // _bulletsClosedSquare
      //
      this._bulletsClosedSquare.AutoSize = false;
      this._bulletsClosedSquare.Name = "_bulletsClosedSquare";
      this._bulletsClosedSquare.Size = new System.Drawing.Size(179, 22);
      this._bulletsClosedSquare.Font = new System.Drawing.Font("Tahoma", 14.25F);
      this._bulletsClosedSquare.Text = string.Format("{0}",TextContent.FilledSquareBulletCharacter);
      //
      // _bulletsDash
      //
      this._bulletsDash.AutoSize = false;
      this._bulletsDash.Name = "_bulletsDash";
      this._bulletsDash.Size = new System.Drawing.Size(179, 22);
      this._bulletsDash.Font = new System.Drawing.Font("Tahoma", 14.25F);
      this._bulletsDash.Text = string.Format("{0}",TextContent.DashBulletCharacter);
    }

    public EditorTaskbar()
		{
      IntializeComponent();
      SetStyle(ControlStyles.ResizeRedraw | 
               ControlStyles.AllPaintingInWmPaint | 
               ControlStyles.OptimizedDoubleBuffer, true);
      UpdateStyles();	
    }

    public EditorTaskbar(MessageWindow msgWnd, AppMngr appMngr) : this()
    {
      InitializeDialog(msgWnd, appMngr);
    }

    public void InitializeDialog(MessageWindow msgWnd, AppMngr appMngr)
    {
      _controlUpdate = false;
      _messageWindow = msgWnd;
      _appManager = appMngr;
      _designer = _appManager.AppUI.CurrentWindow.CurrentModeHandler as DesignMode;
      _editorToolStrip.ClickThrough = true;
      _editorToolStrip.AllowActivate = false;    
      _controlHost = new ToolStripControlHost(_editorToolStrip);
      _controlHost.AutoSize = false;
      _controlHost.Size = _editorToolStrip.Size;
      this.AllowTransparency = true;
      this.AutoSize = false;
      this.AutoClose = false;
      this.Size = _controlHost.Size;
      this.Items.Add(_controlHost);

      // initial values
      AddComboItems();
      AddEventHandlers();

      // calculate location
      Point loc = Point.Empty;

      int x;
      int y;
      _messageWindow.PositionToXY(_messageWindow.CurrentPosition, out x, out y);
      loc.X = x;
      loc.Y = y;
      Atom.Atom.MapPoint(_messageWindow, false, null, false, ref loc);
      _location.X = loc.X;
      _location.Y = loc.Y;
      _location = _messageWindow.MainWindowHost.PointToScreen(_location);
      _location.Y -= _editorToolStrip.Height + 10;

      // screen contraints
      Screen currentScreen = _messageWindow.MainWindowHost.MainScreen();
      
      if(_location.X + this.Width > currentScreen.Bounds.Right)
      {
        _location.X = currentScreen.Bounds.Right - this.Width;
      }
      if(_location.Y + this.Height > currentScreen.Bounds.Bottom)
      {
        _location.Y = currentScreen.Bounds.Bottom - this.Height;
      }

      // register for message window updates
      _messageWindow.SelectionChanged += new MessageWindow.SelectionChangedHandler(_msgWnd_SelectionChanged);
      _messageWindow.CurrentPosChanged += new MessageWindow.CurrentPosChangedHandler(_msgWnd_CurrentPosChanged);

      // initial state update
      _msgWnd_CurrentPosChanged(null, _messageWindow.CurrentPosition);
    }

    public bool PreventClose
    {
      get {return !_messageWindow.CanEndEditInPlace;}
    }

		public void SetOpacity(float value)
		{
			this.Opacity = value;
		}

    public new void Show()
    {
      base.Show(_location);
      // The editor keeps the keyboard: Mono's shown drop-down takes it even when it doesn't close by
      // itself (typed keys after the first never reached the label), .NET leaves such a one out of menu mode.
      typeof(ToolStrip).GetProperty("KeyboardActive", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(this, false);
    }

		public void DisableHJust()
		{
		  _leftAlign.Enabled   = false;
		  _centerAlign.Enabled = false;
      _rightAlign.Enabled  = false;
		}

    protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
    {
      if(PreventClose || 
         e.CloseReason != ToolStripDropDownCloseReason.CloseCalled)
      {
        e.Cancel = true;
        return;
      }

      // unregister from message window
      _messageWindow.SelectionChanged -= new MessageWindow.SelectionChangedHandler(_msgWnd_SelectionChanged);
      _messageWindow.CurrentPosChanged -= new MessageWindow.CurrentPosChangedHandler(_msgWnd_CurrentPosChanged);
      base.OnClosing(e);
    }

    private void AddComboItems()
    {
      // font face
      int maxWidth = -1;
      _fontFace.BeginUpdate();
      foreach(string name in LWData.LWDataManager.FontListCache.FontNames)
      {
        int width;
        // calculate maximum width to fit longest face names
        width = TextRenderer.MeasureText(name, _fontFace.Font, new System.Drawing.Size(1000,1000), TextFormatFlags.SingleLine).Width;
        if(width > maxWidth) maxWidth = width;

        _fontFace.Items.Add(name);
      }
      _fontFace.DropDownWidth = maxWidth + Padding.All;
      _fontFace.EndUpdate();

      // font size
      _fontWeight.BeginUpdate();
      foreach(float fontSize in LWData.LWDataManager.FontListCache.FontSizes)
        _fontWeight.Items.Add(fontSize);
      _fontWeight.EndUpdate();
    }

    #region Atom Event Handlers

    private void _msgWnd_CurrentPosChanged(object sender, TextPosition pos)
    {
      if(_messageWindow == null) return;
      if(_messageWindow.HasSelection()) return;
      UpdateControls(pos);
    }

    private void _msgWnd_SelectionChanged(object sender, TextPosition selectionStart, TextPosition selectionEnd)
    {
      if(_messageWindow == null) return;
			UpdateControls(null);
    }

    private void UpdateControls(TextPosition pos)
    {
      if(_controlUpdate) return;
      _controlUpdate = true;

      if(pos == null && !_messageWindow.HasSelection())
      {
        pos = _messageWindow.CurrentPosition;
      }

      TextProperties props;
      if(pos == null)
      {
        _messageWindow.GetTextProperties(out props);
      }
      else
      {
        _messageWindow.TextContent.GetTextProperties(pos, out props);
      }

      _fontFace.SelectedItem = Core.SystemFontManager.GetFriendlyName(props._fontName);
      if(_fontFace.SelectedIndex == -1) _fontFace.SelectedIndex = 0;

      _fontWeight.SelectedItem = props._fontSize;
      if(_fontWeight.SelectedIndex == -1) _fontWeight.SelectedIndex = 0;

      _bold.Checked = props._bold;
      _italic.Checked = props._italic;
      _underline.Checked = props._underline;

      _leftAlign.Checked = false;
      _centerAlign.Checked = false;
      _rightAlign.Checked = false;
      if(props._hJust == Core.HorizontalJust.Left)
      {
        _leftAlign.Checked = true;
      }
      else if(props._hJust == Core.HorizontalJust.Center)
      {
        _centerAlign.Checked = true;
      }
      else if(props._hJust == Core.HorizontalJust.Right)
      {
        _rightAlign.Checked = true;
      }

      if(props._bulletChar == TextContent.FilledCircleBulletCharacter)
      {
        SetBulletState(_bulletsClosedCircle);
      }
      else if(props._bulletChar == TextContent.OpenCircleBulletCharacter)
      {
        SetBulletState(_bulletsOpenCircle);
      }
      else if(props._bulletChar == TextContent.FilledSquareBulletCharacter)
      {
        SetBulletState(_bulletsClosedSquare);
      }
      else if(props._bulletChar == TextContent.OpenSquareBulletCharacter)
      {
        SetBulletState(_bulletsOpenSquare);
      }
      else if(props._bulletChar == TextContent.DashBulletCharacter)
      {
        SetBulletState(_bulletsDash);
      }
      else
      {
        SetBulletState(_bulletsNone);
      }
      _controlUpdate = false;
    }

    #endregion

    #region Methods
    
    private void OpenColorPicker(ToolStripSplitButton owner, BasicColorPropMenuBuilder.Options options, ThemePropDropDownMenu.ItemSelectedEvent OnSelected)
    {
      Theme theme = _appManager.DefaultTheme;
      if(_messageWindow != null)
        theme = _messageWindow.Theme;
      
      BasicColorPropMenuBuilder cbuilder = 
        new BasicColorPropMenuBuilder(0, System.Drawing.Color.Transparent, theme, options);
      _colorDropMenu = new ThemePropDropDownMenu(cbuilder);
      _colorDropMenu.AllowActivate = false;
      _colorDropMenu.OwnerItem = _controlHost;
      _colorDropMenu.ItemSelected +=new ThemePropDropDownMenu.ItemSelectedEvent(OnSelected);
      _colorDropMenu.Closed += new ToolStripDropDownClosedEventHandler(_colorMenu_DropDownClosed);
      owner.DropDown = _colorDropMenu;
      if(_messageWindow != null)
        _messageWindow.CanEndEditInPlace = true;
    }

    private void SetBulletState(ToolStripMenuItem active)
    {
      active.Checked = true;
      foreach(ToolStripMenuItem item in _bulletsMenu.Items)
      {
        if(item != active)
        {
          item.Checked = false;
        }
      }
    }

    #endregion

    #region Mouse

    private void _colorMenu_DropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      _toolstrip_DropDownClosed(sender, null);
    }

    private void _toolstrip_DropDownClosed(object sender, System.EventArgs e)
    {
      if(_messageWindow != null)
          _messageWindow.CanEndEditInPlace = true;
      _messageWindow.Focus = true;
    }

    private void _toolstrip_DropDownOpened(object sender, System.EventArgs e)
    {
      if(_messageWindow != null)
        _messageWindow.CanEndEditInPlace = false;
    }

    private void _editorToolStrip_MouseDown(object sender, MouseEventArgs e)
    {
      _editorToolStrip.Capture = true;
      _moveStart = e.Location;
    }

    private void _editorToolStrip_MouseUp(object sender, MouseEventArgs e)
    {
      _editorToolStrip.Capture = false;
    }

    private void _editorToolStrip_MouseMove(object sender, MouseEventArgs e)
    {
      if(_editorToolStrip.Capture == true)
      {
        SuspendLayout();
        Left += e.X - _moveStart.X;
        Top += e.Y - _moveStart.Y;
        ResumeLayout();
      }
    }
  
    private void _editorToolStrip_MouseEnter(object sender, System.EventArgs e)
    {
      this.Cursor = Cursors.SizeAll;
      _editorToolStrip.Cursor = this.Cursor;
    }

    private void _editorToolStrip_MouseLeave(object sender, System.EventArgs e)
    {
      this.Cursor = Cursors.Default;
      _editorToolStrip.Cursor = this.Cursor;
    }
    #endregion

    #region EventHandlers

    private void _fontFace_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if(_messageWindow == null || _controlUpdate) return;
      _messageWindow.SetSelectedFontFace(_fontFace.SelectedItem as string);
      _messageWindow.Focus = true;
    }

    private void _fontWeight_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if(_messageWindow == null || _controlUpdate) return;
      _messageWindow.SetSelectedFontSize((float)_fontWeight.SelectedItem);
      _messageWindow.Focus = true;
    }

    private void _fontIncr_Click(object sender, System.EventArgs e)
    {
      if(_fontWeight.SelectedIndex == _fontWeight.Items.Count - 1) return;
      ++_fontWeight.SelectedIndex;
    }

    private void _fontDecr_Click(object sender, System.EventArgs e)
    {
      if(_fontWeight.SelectedIndex <= 0) return;
      --_fontWeight.SelectedIndex;
    }

    private void _textColor_ButtonClick(object sender, System.EventArgs e)
    {
      _textColor.ShowDropDown();
    }

    private void _textColor_DropDownOpening(object sender, System.EventArgs e)
    {
      OpenColorPicker(_textColor, BasicColorPropMenuBuilder.Options.None, textColorMenu_ItemSelected);
    }

    private void textColorMenu_ItemSelected(int Id, Object value)
    {
      if(_colorDropMenu != null) _colorDropMenu.OwnerItem = null;
      if(_messageWindow == null) return;

      _messageWindow.OpenUndoFrame();
      _messageWindow.SetSelectedTextColor((Color)value);  
      _messageWindow.CloseUndoFrame();
    }

    private void _textBackColor_ButtonClick(object sender, System.EventArgs e)
    {
      _textBackColor.ShowDropDown();
    }

    private void _textBackColor_DropDownOpening(object sender, System.EventArgs e)
    {
      OpenColorPicker(_textBackColor, BasicColorPropMenuBuilder.Options.NoColor, textBackColor_ItemSelected);
    }

    private void textBackColor_ItemSelected(int Id, Object value)
    {
      if(_colorDropMenu != null) _colorDropMenu.OwnerItem = null;
      if(_messageWindow == null) return;
      
      _messageWindow.OpenUndoFrame();
      _messageWindow.SetSelectedTextBkgColor((Color)value);
      _messageWindow.CloseUndoFrame();
    }

    private void _bold_CheckedChanged(object sender, System.EventArgs e)
    {
			if(_messageWindow == null || _controlUpdate) return;
			_messageWindow.ToggleSelectionStyle(System.Drawing.FontStyle.Bold);
		}

		private void _italic_CheckedChanged(object sender, System.EventArgs e)
		{
			if(_messageWindow == null || _controlUpdate) return;
      _messageWindow.ToggleSelectionStyle(System.Drawing.FontStyle.Italic);
    }

    private void _underline_CheckedChanged(object sender, System.EventArgs e)
    {
			if(_messageWindow == null || _controlUpdate) return;
      _messageWindow.ToggleSelectionStyle(System.Drawing.FontStyle.Underline);
    }

    private void _incrIndent_Click(object sender, System.EventArgs e)
    {
      if(_messageWindow != null) _messageWindow.IncreaseIndent();
    }

    private void _decrIndent_Click(object sender, System.EventArgs e)
    {
      if(_messageWindow != null) _messageWindow.DecreaseIndent();
    }

    private void _leftAlign_Click(object sender, System.EventArgs e)
    {
      if(_centerAlign.Checked || _rightAlign.Checked)
      {
        _leftAlign.Checked = true;
        _centerAlign.Checked = false;
        _rightAlign.Checked = false;
      }
      if(_messageWindow != null) _messageWindow.HorzJust = Core.HorizontalJust.Left;
    }

    private void _centerAlign_Click(object sender, System.EventArgs e)
    {
      if(_leftAlign.Checked || _rightAlign.Checked)
      {
        _leftAlign.Checked = false;
        _centerAlign.Checked = true;
        _rightAlign.Checked = false;
      }
      if(_messageWindow != null) _messageWindow.HorzJust = Core.HorizontalJust.Center;
    }

    private void _rightAlign_Click(object sender, System.EventArgs e)
    {
      if(_leftAlign.Checked || _centerAlign.Checked)
      {
        _leftAlign.Checked = false;
        _centerAlign.Checked = false;
        _rightAlign.Checked = true;
      }
      if(_messageWindow != null) _messageWindow.HorzJust = Core.HorizontalJust.Right;
    }

    private void _bullets_ButtonClick(object sender, System.EventArgs e)
    {
      _bullets.ShowDropDown();
    }

    private void _bulletsNone_Click(object sender, System.EventArgs e)
    {
      SetBulletState(_bulletsNone);
      if(_messageWindow != null) 
        _messageWindow.SetBullet(false, TextContent.NoBulletChar);
    }

    private void _bulletsOpenCircle_Click(object sender, System.EventArgs e)
    {
      SetBulletState(_bulletsOpenCircle);
      if(_messageWindow != null) 
        _messageWindow.SetBullet(true, TextContent.OpenCircleBulletCharacter);
    }

    private void _bulletsClosedCircle_Click(object sender, System.EventArgs e)
    {
      SetBulletState(_bulletsClosedCircle);
      if(_messageWindow != null) 
        _messageWindow.SetBullet(true, TextContent.FilledCircleBulletCharacter);
    }

    private void _bulletsOpenSquare_Click(object sender, System.EventArgs e)
    {
      SetBulletState(_bulletsOpenSquare);
      if(_messageWindow != null) 
        _messageWindow.SetBullet(true, TextContent.OpenSquareBulletCharacter);
    }

    private void _bulletsClosedSquare_Click(object sender, System.EventArgs e)
    {
      SetBulletState(_bulletsClosedSquare);
      if(_messageWindow != null) 
        _messageWindow.SetBullet(true, TextContent.FilledSquareBulletCharacter);
    }

    private void _bulletsDash_Click(object sender, EventArgs e)
    {
      SetBulletState(_bulletsDash);
      if(_messageWindow != null) 
        _messageWindow.SetBullet(true, TextContent.DashBulletCharacter);
    }

    #endregion

    #region event handlers

    private void AddEventHandlers()
    {
      // toolstrip events
      _editorToolStrip.ChildActivate +=new System.EventHandler(_toolstrip_DropDownOpened);
      _editorToolStrip.MouseDown += new MouseEventHandler(_editorToolStrip_MouseDown);
      _editorToolStrip.MouseUp += new MouseEventHandler(_editorToolStrip_MouseUp);
      _editorToolStrip.MouseMove += new MouseEventHandler(_editorToolStrip_MouseMove);
      _editorToolStrip.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseEnter);
      _editorToolStrip.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseLeave);
      
			// fontface combo
      _fontFace.SelectedIndexChanged += new System.EventHandler(_fontFace_SelectedIndexChanged);
			_fontFace.DropDown += new System.EventHandler(_toolstrip_DropDownOpened);
			_fontFace.DropDownClosed += new System.EventHandler(_toolstrip_DropDownClosed);

      // fontweight combo
      _fontWeight.SelectedIndexChanged += new System.EventHandler(_fontWeight_SelectedIndexChanged);
			_fontWeight.DropDown += new System.EventHandler(_toolstrip_DropDownOpened);
			_fontWeight.DropDownClosed += new System.EventHandler(_toolstrip_DropDownClosed);

      // incr
      _fontIncr.Click += new System.EventHandler(_fontIncr_Click);
      _fontIncr.MouseEnter += new System.EventHandler(_editorToolStrip_MouseLeave);
      _fontIncr.MouseLeave += new System.EventHandler(_editorToolStrip_MouseEnter);

      // decr
      _fontDecr.Click += new System.EventHandler(_fontDecr_Click);
      _fontDecr.MouseEnter += new System.EventHandler(_editorToolStrip_MouseLeave);
      _fontDecr.MouseLeave += new System.EventHandler(_editorToolStrip_MouseEnter);


      // text color
      _textColor.DropDownOpening += new System.EventHandler(_textColor_DropDownOpening);
      _textColor.ButtonClick += new System.EventHandler(_textColor_ButtonClick);
      _textColor.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _textColor.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // text back color
			_textBackColor.DropDownOpening +=new System.EventHandler(_textBackColor_DropDownOpening);
			_textBackColor.ButtonClick +=new System.EventHandler(_textBackColor_ButtonClick);
      _textBackColor.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _textBackColor.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);
      
      // bold
      this._bold.CheckedChanged += new System.EventHandler(this._bold_CheckedChanged);
      _bold.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _bold.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // italic
		  this._italic.CheckedChanged += new System.EventHandler(this._italic_CheckedChanged);
      _italic.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _italic.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

		  // underline
		  this._underline.CheckedChanged += new System.EventHandler(this._underline_CheckedChanged);
      _underline.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _underline.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // left align
      _leftAlign.Click += new System.EventHandler(this._leftAlign_Click);
      _leftAlign.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _leftAlign.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // center align
      _centerAlign.Click += new System.EventHandler(this._centerAlign_Click);
      _centerAlign.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _centerAlign.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // right align
      _rightAlign.Click += new System.EventHandler(this._rightAlign_Click);
      _rightAlign.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _rightAlign.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // incr indent
      _incrIndent.Click += new System.EventHandler(this._incrIndent_Click);
      _incrIndent.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _incrIndent.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // decr indent
		  _decrIndent.Click += new System.EventHandler(this._decrIndent_Click);
      _decrIndent.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _decrIndent.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // bullets
      _bullets.ButtonClick +=new System.EventHandler(_bullets_ButtonClick);
      _bullets.DropDownOpened +=new System.EventHandler(_toolstrip_DropDownOpened);
      _bullets.DropDownClosed +=new System.EventHandler(_toolstrip_DropDownClosed);
      _bullets.MouseEnter +=new System.EventHandler(_editorToolStrip_MouseLeave);
      _bullets.MouseLeave +=new System.EventHandler(_editorToolStrip_MouseEnter);

      // bullet menu items
      this._bulletsNone.Click += new System.EventHandler(_bulletsNone_Click);
      this._bulletsOpenCircle.Click +=new System.EventHandler(_bulletsOpenCircle_Click);
      this._bulletsClosedCircle.Click +=new System.EventHandler(_bulletsClosedCircle_Click);
      this._bulletsOpenSquare.Click +=new System.EventHandler(_bulletsOpenSquare_Click);
      this._bulletsClosedSquare.Click +=new System.EventHandler(_bulletsClosedSquare_Click);
      this._bulletsDash.Click +=new System.EventHandler(_bulletsDash_Click);
    }

    #endregion

    #region IAtomSystemDialog Members

    public Interfaces.ProductType AppliesToProductType
    {
      get { return Interfaces.ProductType.Designer; }
    }

    public Interfaces.DialogReturn ShowDlg()
    {
      return Interfaces.DialogReturn.None;
    }

    #endregion

    #region IEditorTaskbar Members

    double Atom.IEditorTaskbar.Opacity
    {
      get { return this.Opacity; }
      set { this.Opacity = value; }
    }

    void Atom.IEditorTaskbar.Close(ToolStripDropDownCloseReason reason)
    {
      this.Close(reason);
    }

    #endregion
	}
}
