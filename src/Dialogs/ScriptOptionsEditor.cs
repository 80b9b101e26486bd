/*
 * Lets the user change a code editor's simple select mode, parameter editing on insert, line
 * numbers and font. The parameterless constructor fills the face list from the cached font names
 * and the size list with fixed sizes. The editor constructor chains to it, then copies the
 * editor's settings into the controls and into _fontFace and _fontSize. The OK handler reads the
 * controls back and assigns them to the editor, while Cancel closes without writing anything.
 */
using System;
using System.Windows.Forms;

using PelteMex.AseCodeEditor;
using PelteMex.Core;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Dialog that edits script editor options; settings are copied from the editor on open and
    /// written back only when OK is clicked.
    /// </summary>
    public class ScriptOptionsEditor : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private CheckBox _showLineNumbers;
        private Button _okBtn;
        private Button _cancelBtn;
        private ComboBox _fontFaceList;
        private ComboBox _fontSizeList;
        private GroupBox _fontGroupBox;
        private CheckBox _simpleMode;
        private CheckBox _autoEditParam;
        private ICodeEditor _codeWin;
        private string _fontFace;
        /// <summary>
        /// Hold the editor's font between opening and OK; the OK handler overwrites them with the
        /// chosen face and size before building the new font.
        /// </summary>
        private float _fontSize;
        
        public ScriptOptionsEditor()
        {
            InitializeComponent();
            foreach (string fontName in LWDataManager.FontListCache.FontNames)
                _fontFaceList.Items.Add(fontName);
            // Fixed size choices; items are boxed floats, so SelectedItem matches only a float
            // value, not an int or string.
            float[] fontSizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20 };
            foreach(float size in fontSizes)
                _fontSizeList.Items.Add(size);
        }

        /// <summary>
        /// Chaining to this() fills both lists before any item is selected below.
        /// </summary>
        public ScriptOptionsEditor(ICodeEditor codeWin) : this()
        {
            _codeWin = codeWin;
            if (_codeWin != null)
            {
                _simpleMode.Checked = _codeWin.SimpleMode; 
                _autoEditParam.Checked = _codeWin.AutoEditParam;
                _showLineNumbers.Checked = _codeWin.HasLineNumbers;
                _fontFace = _codeWin.Font.FontFamily.Name;
                _fontSize = _codeWin.Font.Size;
            }
            // With a null editor _fontFace is null and _fontSize is 0, so neither list may end up
            // with a selection.
            _fontFaceList.SelectedItem = SystemFontManager.GetFriendlyName(_fontFace);
            // A 10 point font boxes to 10f and matches a list entry; a 10.5 point font matches
            // none, so the list shows no selection.
            _fontSizeList.SelectedItem = _fontSize;
        }
        
        /// <summary>
        /// Does nothing without an editor, yet the OK button's DialogResult still closes the dialog
        /// as OK.
        /// </summary>
        private void _okBtn_Click(object sender, EventArgs e)
        {
            if (_codeWin == null)
                return;
            // The size comes from the selected item, else from the typed text; if neither gives a
            // usable size, the current size is kept.
            _fontFace = (string)_fontFaceList.SelectedItem;
            // The size list keeps the default editable style: typing 13 leaves no selected item
            // and parses to 13, while 0 or text that is not a number keeps the old size.
            float typedSize;
            if (_fontSizeList.SelectedItem != null)
                _fontSize = (float)_fontSizeList.SelectedItem;
            else if (float.TryParse(_fontSizeList.Text, out typedSize) && typedSize > 0)
                _fontSize = typedSize;
            _codeWin.SimpleMode = _simpleMode.Checked;
            _codeWin.AutoEditParam = _autoEditParam.Checked;
            _codeWin.HasLineNumbers = _showLineNumbers.Checked;
            _codeWin.Font = SystemFontManager.GetFont(_fontFace, _fontSize);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._showLineNumbers = new System.Windows.Forms.CheckBox();
            this._okBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._fontFaceList = new System.Windows.Forms.ComboBox();
            this._fontSizeList = new System.Windows.Forms.ComboBox();
            this._fontGroupBox = new System.Windows.Forms.GroupBox();
            this._simpleMode = new System.Windows.Forms.CheckBox();
            this._autoEditParam = new System.Windows.Forms.CheckBox();
            this._fontGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _showLineNumbers
            // 
            this._showLineNumbers.AutoSize = true;
            this._showLineNumbers.Location = new System.Drawing.Point(10, 60);
            this._showLineNumbers.Name = "_showLineNumbers";
            this._showLineNumbers.Size = new System.Drawing.Size(121, 17);
            this._showLineNumbers.TabIndex = 2;
            this._showLineNumbers.Text = "Show Line Numbers";
            this._showLineNumbers.UseVisualStyleBackColor = true;
            // 
            // _okBtn
            // 
            this._okBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okBtn.Location = new System.Drawing.Point(145, 171);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(80, 23);
            this._okBtn.TabIndex = 4;
            this._okBtn.TabStop = false;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(230, 171);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(80, 23);
            this._cancelBtn.TabIndex = 5;
            this._cancelBtn.TabStop = false;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _fontFaceList
            // 
            this._fontFaceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._fontFaceList.FormattingEnabled = true;
            this._fontFaceList.Location = new System.Drawing.Point(10, 25);
            this._fontFaceList.Name = "_fontFaceList";
            this._fontFaceList.Size = new System.Drawing.Size(215, 21);
            this._fontFaceList.TabIndex = 0;
            // 
            // _fontSizeList
            // 
            this._fontSizeList.FormattingEnabled = true;
            this._fontSizeList.Location = new System.Drawing.Point(235, 25);
            this._fontSizeList.Name = "_fontSizeList";
            this._fontSizeList.Size = new System.Drawing.Size(61, 21);
            this._fontSizeList.TabIndex = 1;
            // 
            // _fontGroupBox
            // 
            this._fontGroupBox.Controls.Add(this._fontSizeList);
            this._fontGroupBox.Controls.Add(this._fontFaceList);
            this._fontGroupBox.Location = new System.Drawing.Point(5, 95);
            this._fontGroupBox.Name = "_fontGroupBox";
            this._fontGroupBox.Size = new System.Drawing.Size(305, 55);
            this._fontGroupBox.TabIndex = 3;
            this._fontGroupBox.TabStop = false;
            this._fontGroupBox.Text = "Font";
            // 
            // _simpleMode
            // 
            this._simpleMode.AutoSize = true;
            this._simpleMode.Location = new System.Drawing.Point(10, 10);
            this._simpleMode.Name = "_simpleMode";
            this._simpleMode.Size = new System.Drawing.Size(120, 17);
            this._simpleMode.TabIndex = 0;
            this._simpleMode.Text = "Simple Select Mode";
            this._simpleMode.UseVisualStyleBackColor = true;
            // 
            // _autoEditParam
            // 
            this._autoEditParam.AutoSize = true;
            this._autoEditParam.Location = new System.Drawing.Point(10, 35);
            this._autoEditParam.Name = "_autoEditParam";
            this._autoEditParam.Size = new System.Drawing.Size(144, 17);
            this._autoEditParam.TabIndex = 1;
            this._autoEditParam.Text = "Edit Parameters on Insert";
            this._autoEditParam.UseVisualStyleBackColor = true;
            // 
            // ScriptOptionsEditor
            // 
            this.AcceptButton = this._okBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(319, 202);
            this.Controls.Add(this._fontGroupBox);
            this.Controls.Add(this._okBtn);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._autoEditParam);
            this.Controls.Add(this._simpleMode);
            this.Controls.Add(this._showLineNumbers);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScriptOptionsEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Action Script Options";
            this._fontGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
