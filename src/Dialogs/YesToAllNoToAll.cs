/*
 * Shows a modal-style question form with a prompt label and four answer buttons. Each button's
 * click handler stores its answer in one field and closes the form, so callers read DlgReturn
 * after the form has closed. The four-caption constructor runs the two-argument one first, then
 * replaces the default button captions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Shows a YesToAllNoToAll dialog.
	/// </summary>
	public class YesToAllNoToAll : Form 
	{
		/// <summary>
		/// Set only by the four click handlers, so it keeps its default value if the form is closed
		/// some other way.
		/// </summary>
		PelteMex.Interfaces.DialogReturn _dlgReturn;

		private System.ComponentModel.IContainer components;
		private Label labelPrompt;
		private Button buttonYes;
		private Button buttonYesToAll;
		private Button buttonNo;
		private Button buttonNoToAll;

		#region Get/Set Properties
		
		/// <summary>
		/// Gets the DialogReturn.
		/// </summary>
		public PelteMex.Interfaces.DialogReturn DlgReturn 
		{
			get 
			{
				return _dlgReturn;
			}
		}
		#endregion

		/// <summary>
		/// Creates an instance of a YesToAllNoToAll dialog.
		/// </summary>
		/// <param name="title">The dialog title.</param>
		/// <param name="prompt">The question asked by the dialog.</param>
		public YesToAllNoToAll(string title, string prompt) 
		{
			InitializeComponent();
			this.Text = title;
			labelPrompt.Text = prompt;
		}

		/// <summary>
		/// Chaining to the two-argument constructor runs InitializeComponent first, so the buttons
		/// exist before their captions are overwritten here.
		/// </summary>
		public YesToAllNoToAll(string title, string prompt, string btnYes, string btnYesToAll, string btnNo, string btnNoToAll) : this(title, prompt)
		{
			// Set captions for buttons
			buttonYes.Text = btnYes;
			buttonYesToAll.Text = btnYesToAll;
			buttonNo.Text = btnNo;
			buttonNoToAll.Text = btnNoToAll;
		}

		private void buttonYes_Click(object sender, EventArgs e)
		{
			// The answer is stored before Close so it is still readable from DlgReturn after the
			// form closes.
			_dlgReturn = PelteMex.Interfaces.DialogReturn.Yes;
			this.Close();
		}

		private void buttonYesToAll_Click(object sender, EventArgs e)
		{
			_dlgReturn = PelteMex.Interfaces.DialogReturn.YesToAll;
			this.Close();
		}

		private void buttonNo_Click(object sender, EventArgs e)
		{
			_dlgReturn = PelteMex.Interfaces.DialogReturn.No;
			this.Close();
		}

		private void buttonNoToAll_Click(object sender, EventArgs e)
		{
			_dlgReturn = PelteMex.Interfaces.DialogReturn.NoToAll;
			this.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.labelPrompt = new System.Windows.Forms.Label();
			this.buttonYes = new System.Windows.Forms.Button();
			this.buttonYesToAll = new System.Windows.Forms.Button();
			this.buttonNo = new System.Windows.Forms.Button();
			this.buttonNoToAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPrompt
			// 
			this.labelPrompt.Location = new System.Drawing.Point(12, 9);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size(397, 106);
			this.labelPrompt.TabIndex = 0;
			this.labelPrompt.Text = "label1";
			// 
			// buttonYes
			// 
			this.buttonYes.Location = new System.Drawing.Point(12, 132);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Size = new System.Drawing.Size(88, 23);
			this.buttonYes.TabIndex = 1;
			this.buttonYes.Text = "Yes";
			this.buttonYes.UseVisualStyleBackColor = true;
			this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
			// 
			// buttonYesToAll
			// 
			this.buttonYesToAll.Location = new System.Drawing.Point(115, 132);
			this.buttonYesToAll.Name = "buttonYesToAll";
			this.buttonYesToAll.Size = new System.Drawing.Size(88, 23);
			this.buttonYesToAll.TabIndex = 2;
			this.buttonYesToAll.Text = "Yes to all";
			this.buttonYesToAll.UseVisualStyleBackColor = true;
			this.buttonYesToAll.Click += new System.EventHandler(this.buttonYesToAll_Click);
			// 
			// buttonNo
			// 
			this.buttonNo.Location = new System.Drawing.Point(218, 132);
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.Size = new System.Drawing.Size(88, 23);
			this.buttonNo.TabIndex = 3;
			this.buttonNo.Text = "No";
			this.buttonNo.UseVisualStyleBackColor = true;
			this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click);
			// 
			// buttonNoToAll
			// 
			this.buttonNoToAll.Location = new System.Drawing.Point(321, 132);
			this.buttonNoToAll.Name = "buttonNoToAll";
			this.buttonNoToAll.Size = new System.Drawing.Size(88, 23);
			this.buttonNoToAll.TabIndex = 4;
			this.buttonNoToAll.Text = "No to all";
			this.buttonNoToAll.UseVisualStyleBackColor = true;
			this.buttonNoToAll.Click += new System.EventHandler(this.buttonNoToAll_Click);
			// 
			// YesToAllNoToAll
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(423, 167);
			this.Controls.Add(this.buttonNoToAll);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.buttonYesToAll);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.labelPrompt);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YesToAllNoToAll";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Question";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
