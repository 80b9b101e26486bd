/*
 * Shows a modal page setup form where the user picks a named page size or types a custom width and
 * height, chooses one unit shared by both values, and sets portrait or landscape. The spin boxes
 * hold values in the current unit. Choosing a page size refills them, editing them switches the
 * selection to the single custom entry, and orientation follows whichever side is longer. Setting
 * controls in code raises the same change events as user input, so three suppress flags are raised
 * around such writes to keep handlers from recursing or overwriting state. On OK the custom size
 * is saved to the settings cache, and callers read the result through GetPageSize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// UI for letting user set the page size.
    /// </summary>
    public class PageSetupDlg : Form
    {
        /// <summary>
        /// Unit that both spin values are expressed in; the size handlers convert to it and
        /// GetPageSize converts from it, so it must change together with the spin contents.
        /// </summary>
        private UnitType _curUnit;    // Current user unit type
        private Unit _minPageSize;    // Mininum page size (in current units)
        private Unit _maxPageSize;    // Maximum page size (in current units)
        private bool _suppressCheckEvent;    // True to suppress compount orientation events
        private bool _suppressSpinEvent;     // True to suppress spin event
        private bool _suppressUnitEvent;     // True to suppress combo box unit events
        private PageSize _customSize;         // Page size template that holds the custom page size info.
        private AppMngr _appMngr;             // Application

        private System.ComponentModel.IContainer components;
        private ComboBox _pageSizeCombo;
        private Label label1;
        private Label label2;
        private Label label3;
        private GroupBox groupBox1;
        private RadioButton _landscapeBtn;
        private RadioButton _portraitBtn;
        private Button _okBtn;
        private Button _cancelBtn;
        private PictureBox _orientationPic;
        private ImmediateNumericUpDown _heightSpin;
        private ImmediateNumericUpDown _widthSpin;
        private ComboBox _widthUnitCombo;
        private ComboBox _heightUnitCombo;

        private PageSetupDlg()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PageSetupDlg(AppMngr appMngr)
        {
            InitializeComponent();

            InitializeInterface(appMngr, null, false);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PageSetupDlg(AppMngr appMngr, PageSize init, bool orientationFlipped)
        {
            InitializeComponent();

            InitializeInterface(appMngr, init, orientationFlipped);
        }

        /// <summary>
        /// Get the current page size.
        /// </summary>
        public SizeF GetPageSize(UnitType unit)
        {
            // Both spin values are taken as _curUnit and each side is converted separately to the
            // requested unit, so the caller never needs to know which unit the user picked.
            Unit width = new Unit((double) _widthSpin.Value, _curUnit);
            Unit height = new Unit((double) _heightSpin.Value, _curUnit);

            return new SizeF((float) width.To(unit).Value, (float) height.To(unit).Value);
        }

        /// <summary>
        /// Initialize the interface.
        /// </summary>
        private void InitializeInterface(AppMngr appMngr, PageSize init, bool orientationFlipped)
        {
            _appMngr = appMngr;
            if (appMngr != null)
                _curUnit = appMngr.SettingsCache.UnitType;

            // Limits are kept in inches and converted by SetExtents whenever the unit changes, so
            // the allowed range covers the same physical size in every unit.
            _minPageSize = new Unit(0.1, UnitType.Inches);
            _maxPageSize = new Unit(60, UnitType.Inches);

            // Loads the saved custom size, passing a 10 by 7.5 inch page as the default; the next
            // line renames it to the custom entry while keeping its dimensions and unit.
            _customSize = (PageSize) appMngr.SettingsCache.GetSetting("CustomPageSize", new PageSize("", "", 10.0, 7.5, true, UnitType.Inches));
            _customSize.Set("Custom", "Custom page size", _customSize.Width, _customSize.Height, _customSize.HasMargin, _customSize.UnitType);

            foreach ( PageSize size in PageSize.DefaultPageSizes )
                _pageSizeCombo.Items.Add(size);

            // The custom entry is added last, after every predefined size, and is the one object
            // that spin edits write into.
            _pageSizeCombo.Items.Add(_customSize);

            // Ranges are set before any page size is selected, so the spins can accept values in
            // the current unit.
            SetExtents(_curUnit);

            foreach ( UnitType unit in Enum.GetValues(typeof(UnitType)) )
            {
                int index = _widthUnitCombo.Items.Add(unit);
                _heightUnitCombo.Items.Add(unit);

                if ( _curUnit == unit )
                {
                    // Suppressed so the initial selection does not run HandleUnitChange while the
                    // unit combos are still being filled.
                    _suppressUnitEvent = true;

                    _widthUnitCombo.SelectedIndex = index;
                    _heightUnitCombo.SelectedIndex = index;

                    _suppressUnitEvent = false;
                }
            }

            if ( init == null )
            {
                // Without a starting size the first predefined entry is selected, which raises the
                // page size handler that fills the spins.
                _pageSizeCombo.SelectedIndex = 0;
                return;
            }

            bool match = false;
            foreach ( PageSize size in _pageSizeCombo.Items )
            {
                // Names are compared case-sensitively; an init with the custom entry's name
                // selects that entry with its saved dimensions.
                if ( string.Compare(size.Name, init.Name) != 0 )
                    continue;

                // Selecting raises _pageSizeCombo_SelectedIndexChanged, which fills the spins with
                // the stored size in its own orientation.
                _pageSizeCombo.SelectedItem = size;

                match = true;

                // ignore init orientation if matched a named page size
                if ( !orientationFlipped )
                    break;

                // if we're dealing with a pre-defined page size but got flipped orientation, 
                // manually swap the width/height value entries and the check boxes appropriately
                SizeF wh = init.GetSize(_curUnit);

                // Spin events are held off so the swapped values do not switch the selection to
                // the custom entry; e.g. an 8.5 by 11 size that is flipped shows width 11 and
                // height 8.5.
                _suppressSpinEvent = true;
                _widthSpin.Value = (decimal) wh.Height;
                _heightSpin.Value = (decimal) wh.Width;
                _suppressSpinEvent = false;

                // The radio buttons then follow the swapped values without their handlers swapping
                // them back.
                _suppressCheckEvent = true;
                TrySwapPortraitLandscape();
                _suppressCheckEvent = false;

                break;
            }

            // if name didn't match above we assume the size is custom sized in which we need to explicitly
            // set the width and height values in the current units
            if ( !match )
            {
                // An unmatched name is treated as custom: init's size is stored in its own unit
                // and shown converted to the current one by the page size handler.
                _customSize.Set(init.Width, init.Height, init.UnitType);

                _pageSizeCombo.SelectedItem = _customSize;
            }
        }

        /// <summary>
        /// Swap width and height
        /// </summary>
        private void SwapWidthHeight()
        {
            // Raised so the two writes do not each store a half-swapped custom size through
            // spin_ValueChanged.
            _suppressSpinEvent = true;

            decimal width = _widthSpin.Value;
            decimal height= _heightSpin.Value;

            _widthSpin.Value  = height;
            _heightSpin.Value = width;

            _suppressSpinEvent = false;
        }

        /// <summary>
        /// Check width and height values for compount checkbox validation.
        /// I.e., try to legitimately swap orientation flag.
        /// </summary>
        private void TrySwapPortraitLandscape()
        {
            // Checking a button in code would otherwise run its handler and swap the values back.
            _suppressCheckEvent = true;

            // Equal sides count as landscape; e.g. 10 by 10 checks landscape and 8.5 by 11 checks
            // portrait. Nothing changes when the matching button is already checked.
            if ( (_widthSpin.Value >= _heightSpin.Value) && !_landscapeBtn.Checked )
            {
                _orientationPic.Image = PelteMex.DesignerCore.Dialogs.AtlasSettings.Resource.landscape;

                _landscapeBtn.Checked = true;
            }
            else if ( (_widthSpin.Value < _heightSpin.Value) && !_portraitBtn.Checked )
            {
                _orientationPic.Image = PelteMex.DesignerCore.Dialogs.AtlasSettings.Resource.portrait;

                _portraitBtn.Checked = true;
            }

            _suppressCheckEvent = false;
        }

        private void _portraitBtn_CheckedChanged(object sender, EventArgs e)
        {
            // Only the button that becomes checked acts, because unchecking its partner raises the
            // same event; a user switch swaps the spin values so the longer side follows the
            // chosen orientation.
            if ( _suppressCheckEvent || !_portraitBtn.Checked )
                return;

            _orientationPic.Image = PelteMex.DesignerCore.Dialogs.AtlasSettings.Resource.portrait;

            // SwapWidthHeight writes the spins with spin events suppressed, so an orientation
            // change alone does not select the custom entry.
            SwapWidthHeight();
        }

        private void _landscapeBtn_CheckedChanged(object sender, EventArgs e)
        {
            // Same rule as the portrait handler, mirrored for landscape.
            if ( _suppressCheckEvent || !_landscapeBtn.Checked )
                return;

            _orientationPic.Image = PelteMex.DesignerCore.Dialogs.AtlasSettings.Resource.landscape;

            SwapWidthHeight();
        }

        private void spin_ValueChanged(object sender, EventArgs e)
        {
            if ( _suppressSpinEvent )
                return;

            // custom or predefined?  set up custom size item if user changed spin
            _customSize.Set((double) _widthSpin.Value, (double) _heightSpin.Value, _curUnit);

            _pageSizeCombo.SelectedItem = _customSize;

            // Orientation is recomputed because an edit can make the other side the longer one.
            TrySwapPortraitLandscape();
        }

        private void _pageSizeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            PageSize size = _pageSizeCombo.SelectedItem as PageSize;
            if ( size == null )
                return;

            // The stored size is converted to _curUnit here, which is why HandleUnitChange must
            // update _curUnit before calling this handler.
            SizeF wh = size.GetSize(_curUnit);

            // Suppressed so filling the spins from a predefined size does not reselect the custom
            // entry.
            _suppressSpinEvent = true;
            _widthSpin.Value = (decimal) wh.Width;
            _heightSpin.Value = (decimal) wh.Height;
            _suppressSpinEvent = false;

            TrySwapPortraitLandscape();
        }

        private void _widthUnitCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( _suppressUnitEvent )
                return;

            // true marks the width combo as the source, so the height combo is the one synced.
            HandleUnitChange((UnitType) _widthUnitCombo.SelectedItem, true);
        }

        private void _heightUnitCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( _suppressUnitEvent )
                return;

            HandleUnitChange((UnitType) _heightUnitCombo.SelectedItem, false);
        }

        private void HandleUnitChange(UnitType newUnit, bool width)
        {
            // No conversion happens until a page size is selected.
            if ( !(_pageSizeCombo.SelectedItem is PageSize) )
                return;

            // Ranges move to the new unit first; SetExtents holds off spin events while the spins
            // clamp their values into the new range.
            SetExtents(newUnit);

            _curUnit = newUnit;

            // make sure all combo boxes always have the same unit option
            _suppressUnitEvent = true;

            if ( width )
                _heightUnitCombo.SelectedItem = newUnit;
            else
                _widthUnitCombo.SelectedItem = newUnit;

            _suppressUnitEvent = false;

            // Reapplying the selected page size refills both spins from its stored size, converted
            // to the new unit, so values are never converted from the old spin text. The shown
            // orientation is then restored if the stored size has the other one.
            bool landscape = _landscapeBtn.Checked;
            _pageSizeCombo_SelectedIndexChanged(this, new EventArgs());
            if ( _landscapeBtn.Checked != landscape )
            {
                SwapWidthHeight();
                TrySwapPortraitLandscape();
            }
        }

        /// <summary>
        /// Applies the 0.1 to 60 inch limits, converted to the given unit, to both spins, and picks
        /// their step size.
        /// </summary>
        private void SetExtents(UnitType unit)
        {
            _suppressSpinEvent = true;

            Unit min = _minPageSize.To(unit);
            Unit max = _maxPageSize.To(unit);

            _widthSpin.Maximum = (decimal) max.Value;
            _widthSpin.Minimum = (decimal) min.Value;

            _heightSpin.Maximum = (decimal) max.Value;
            _heightSpin.Minimum = (decimal) min.Value;

            // These units get whole-number values and steps of 1; every other unit gets one
            // decimal place and steps of 0.1.
            if ( (unit == UnitType.Picas) || (unit == UnitType.Points) || (unit == UnitType.Pixels) )
            {
                _widthSpin.DecimalPlaces = 0;
                _widthSpin.Increment = 1.0m;
                _heightSpin.DecimalPlaces = 0;
                _heightSpin.Increment = 1.0m;
            }
            else
            {
                _widthSpin.DecimalPlaces = 1;
                _widthSpin.Increment = 0.1m;
                _heightSpin.DecimalPlaces = 1;
                _heightSpin.Increment = 0.1m;
            }

            _suppressSpinEvent = false;
        }

        /// <summary>
        /// Saves the custom entry under the key InitializeInterface reads, so the next dialog
        /// starts with it; Cancel skips this, and the button's DialogResult closes the form.
        /// </summary>
        private void _okBtn_Click(object sender, EventArgs e)
        {
            // store off custom size
            _appMngr.SettingsCache.SetSetting("CustomPageSize", _customSize);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not from a finalizer.
            if ( disposing )
            {
                if ( components != null )
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the change events; the spin ranges and steps set here are
        /// replaced by SetExtents during InitializeInterface.
        /// </summary>
        private void InitializeComponent()
        {
            this._pageSizeCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._orientationPic = new System.Windows.Forms.PictureBox();
            this._landscapeBtn = new System.Windows.Forms.RadioButton();
            this._portraitBtn = new System.Windows.Forms.RadioButton();
            this._okBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._widthUnitCombo = new System.Windows.Forms.ComboBox();
            this._heightUnitCombo = new System.Windows.Forms.ComboBox();
            this._widthSpin = new PelteMex.WinControls.ImmediateNumericUpDown();
            this._heightSpin = new PelteMex.WinControls.ImmediateNumericUpDown();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._orientationPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._widthSpin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._heightSpin)).BeginInit();
            this.SuspendLayout();
            // 
            // _pageSizeCombo
            // 
            this._pageSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._pageSizeCombo.FormattingEnabled = true;
            this._pageSizeCombo.Location = new System.Drawing.Point(12, 22);
            this._pageSizeCombo.Name = "_pageSizeCombo";
            this._pageSizeCombo.Size = new System.Drawing.Size(168, 21);
            this._pageSizeCombo.TabIndex = 0;
            this._pageSizeCombo.SelectedIndexChanged += new System.EventHandler(this._pageSizeCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Pages sized for:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Width:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Height:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._orientationPic);
            this.groupBox1.Controls.Add(this._landscapeBtn);
            this.groupBox1.Controls.Add(this._portraitBtn);
            this.groupBox1.Location = new System.Drawing.Point(188, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(179, 128);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Orientation";
            // 
            // _orientationPic
            // 
            this._orientationPic.Location = new System.Drawing.Point(13, 41);
            this._orientationPic.Name = "_orientationPic";
            this._orientationPic.Size = new System.Drawing.Size(72, 62);
            this._orientationPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this._orientationPic.TabIndex = 2;
            this._orientationPic.TabStop = false;
            // 
            // _landscapeBtn
            // 
            this._landscapeBtn.AutoSize = true;
            this._landscapeBtn.Location = new System.Drawing.Point(91, 75);
            this._landscapeBtn.Name = "_landscapeBtn";
            this._landscapeBtn.Size = new System.Drawing.Size(78, 17);
            this._landscapeBtn.TabIndex = 1;
            this._landscapeBtn.TabStop = true;
            this._landscapeBtn.Text = "Landscape";
            this._landscapeBtn.UseVisualStyleBackColor = true;
            this._landscapeBtn.CheckedChanged += new System.EventHandler(this._landscapeBtn_CheckedChanged);
            // 
            // _portraitBtn
            // 
            this._portraitBtn.AutoSize = true;
            this._portraitBtn.Location = new System.Drawing.Point(91, 52);
            this._portraitBtn.Name = "_portraitBtn";
            this._portraitBtn.Size = new System.Drawing.Size(58, 17);
            this._portraitBtn.TabIndex = 0;
            this._portraitBtn.TabStop = true;
            this._portraitBtn.Text = "Portrait";
            this._portraitBtn.UseVisualStyleBackColor = true;
            this._portraitBtn.CheckedChanged += new System.EventHandler(this._portraitBtn_CheckedChanged);
            // 
            // _okBtn
            // 
            this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okBtn.Location = new System.Drawing.Point(211, 140);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(75, 23);
            this._okBtn.TabIndex = 6;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(292, 140);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 7;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _widthUnitCombo
            // 
            this._widthUnitCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._widthUnitCombo.FormattingEnabled = true;
            this._widthUnitCombo.Location = new System.Drawing.Point(76, 67);
            this._widthUnitCombo.Name = "_widthUnitCombo";
            this._widthUnitCombo.Size = new System.Drawing.Size(104, 21);
            this._widthUnitCombo.TabIndex = 2;
            this._widthUnitCombo.SelectedIndexChanged += new System.EventHandler(this._widthUnitCombo_SelectedIndexChanged);
            // 
            // _heightUnitCombo
            // 
            this._heightUnitCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._heightUnitCombo.FormattingEnabled = true;
            this._heightUnitCombo.Location = new System.Drawing.Point(76, 114);
            this._heightUnitCombo.Name = "_heightUnitCombo";
            this._heightUnitCombo.Size = new System.Drawing.Size(104, 21);
            this._heightUnitCombo.TabIndex = 4;
            this._heightUnitCombo.SelectedIndexChanged += new System.EventHandler(this._heightUnitCombo_SelectedIndexChanged);
            // 
            // _widthSpin
            // 
            this._widthSpin.DecimalPlaces = 1;
            this._widthSpin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._widthSpin.Location = new System.Drawing.Point(12, 67);
            this._widthSpin.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this._widthSpin.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._widthSpin.Name = "_widthSpin";
            this._widthSpin.Size = new System.Drawing.Size(58, 20);
            this._widthSpin.TabIndex = 1;
            this._widthSpin.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._widthSpin.ValueChanged += new System.EventHandler(this.spin_ValueChanged);
            // 
            // _heightSpin
            // 
            this._heightSpin.DecimalPlaces = 1;
            this._heightSpin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._heightSpin.Location = new System.Drawing.Point(12, 114);
            this._heightSpin.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this._heightSpin.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._heightSpin.Name = "_heightSpin";
            this._heightSpin.Size = new System.Drawing.Size(58, 20);
            this._heightSpin.TabIndex = 3;
            this._heightSpin.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._heightSpin.ValueChanged += new System.EventHandler(this.spin_ValueChanged);
            // 
            // PageSetupDlg
            // 
            this.AcceptButton = this._okBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(376, 168);
            this.Controls.Add(this._heightUnitCombo);
            this.Controls.Add(this._widthUnitCombo);
            this.Controls.Add(this._widthSpin);
            this.Controls.Add(this._heightSpin);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okBtn);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._pageSizeCombo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PageSetupDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Page Setup";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._orientationPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._widthSpin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._heightSpin)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
