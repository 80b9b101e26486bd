/*
 * Wraps a RichTextEditor control in a modal OK/Cancel form. The constructors pass the app manager,
 * the starting marked-up text, the formatting flag, the action manager and an optional owner
 * object to the editor's init. OnClosing copies the editor's three text forms into fields, so
 * callers can read them after ShowDialog returns, even once the form is disposed. The OK and
 * Cancel buttons each set DialogResult and then close the form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;

using PelteMex.AppManager;
using PelteMex.AseActions;

namespace PelteMex.Dialogs {
	/// <summary>
	/// Modal editor around RichTextEditor. The caller reads the three text properties after
	/// ShowDialog returns, and they are filled on every close, Cancel included.
	/// </summary>
	public class RichTextEditorDialog : Form {
		private System.ComponentModel.IContainer components;
		private Button _okBtn;
		private Button _cancelBtn;
		private RichTextEditor _richTextEditor;
		private AseActionManager _actionMgr;
		
		/// <summary>
		/// These stay null until the form first closes, when OnClosing fills them from the editor.
		/// </summary>
		private string _markedUpText;
		private string _contentText;
		private string _readableText;

		/// <summary>
		/// Returns null once Dispose has run.
		/// </summary>
		public RichTextEditor Editor { get { return _richTextEditor; }}
		public string MarkedUpText { get { return _markedUpText; }}
		public string ContentText { get { return _contentText; }}
		public string ReadableText { get { return _readableText; }}

		public RichTextEditorDialog() {
			InitializeComponent();
		}

		public RichTextEditorDialog(AppMngr appMngr, string markedUpText, bool doTextFormatting, AseActionManager actionMgr, string prompt) : 
			this(appMngr, markedUpText, doTextFormatting, actionMgr, prompt, null) {
		}

		public RichTextEditorDialog(AppMngr appMngr, string markedUpText, bool doTextFormatting, AseActionManager actionMgr, string prompt, object ownerObj) : this() {
			_actionMgr = actionMgr;
			// This must follow this(), because the _richTextEditor it calls is created in
			// InitializeComponent.
			_richTextEditor.init(appMngr, markedUpText, doTextFormatting, actionMgr, ownerObj);
			// A prompt is appended to the title, e.g. "Rich Text Editor - Label".
			if (prompt != null)
				Text = Text + " - " + prompt;
		}

		/// <summary>
		/// Copy the editor's text before closing, because Dispose releases and nulls the editor and
		/// these values must stay readable afterwards.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			_markedUpText = _richTextEditor.MarkedUpText;
			_contentText = _richTextEditor.ContentText;
			_readableText = _richTextEditor.ReadableText;
			base.OnClosing(e);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			// Because the field is nulled after disposal, a repeated Dispose call skips the
			// editor.
			if (_richTextEditor != null) {
				_richTextEditor.Dispose();
				_richTextEditor = null;
			}
			base.Dispose(disposing);
		}

		private void _okBtn_Click(object sender, EventArgs e) {
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void _cancelBtn_Click(object sender, EventArgs e) {
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Reapplied on each activation so focus returns to the message window and its speech and
		/// auto-typing behaviours stay off while editing.
		/// </summary>
		protected override void OnActivated(EventArgs e) {
			base.OnActivated(e);
			_richTextEditor.MsgWnd.Focus = true;
			_richTextEditor.MsgWnd.SpeakOnEntry = false;
			_richTextEditor.MsgWnd.Autocapitalize = false;
			_richTextEditor.MsgWnd.Autospace = false;
			_richTextEditor.MsgWnd.ClearAfterSpeech = false;
		}

		#region WinForms Designer Helper Code
		/// <summary>
		/// AcceptButton and CancelButton map Enter to OK and Escape to Cancel. The editor is
		/// anchored on all four sides, so it resizes with the form.
		/// </summary>
		private void InitializeComponent() {
			this._okBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._richTextEditor = new PelteMex.Dialogs.RichTextEditor();
            this.SuspendLayout();
            // 
            // _okBtn
            // 
            this._okBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._okBtn.Location = new System.Drawing.Point(428, 258);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(75, 23);
            this._okBtn.TabIndex = 1;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(509, 258);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 2;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
            // 
            // _richTextEditor
            // 
            this._richTextEditor.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._richTextEditor.Location = new System.Drawing.Point(0, 0);
            this._richTextEditor.Name = "_richTextEditor";
            this._richTextEditor.Size = new System.Drawing.Size(597, 252);
            this._richTextEditor.TabIndex = 0;
            // 
            // RichTextEditorDialog
            // 
            this.AcceptButton = this._okBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(596, 293);
            this.Controls.Add(this._richTextEditor);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okBtn);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "RichTextEditorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rich Text Editor";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
