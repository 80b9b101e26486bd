namespace PelteMex.Atlas
{
	partial class SymbolToolPanel
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this._lessBtn = new System.Windows.Forms.Button();
			this._lessLbl = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._lessBtn);
			this.panel1.Controls.Add(this._lessLbl);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 352);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(410, 20);
			this.panel1.TabIndex = 0;
			// 
			// _lessBtn
			// 
			this._lessBtn.Image = global::PelteMex.CoreDialogs.Resources.browser_nav_back;
			this._lessBtn.Location = new System.Drawing.Point(198, 0);
			this._lessBtn.Name = "_lessBtn";
			this._lessBtn.Size = new System.Drawing.Size(20, 20);
			this._lessBtn.TabIndex = 0;
			this._lessBtn.UseVisualStyleBackColor = true;
			this._lessBtn.Click += new System.EventHandler(this._lessBtn_Click);
			// 
			// _lessLbl
			// 
			this._lessLbl.AutoSize = true;
			this._lessLbl.Location = new System.Drawing.Point(167, 3);
			this._lessLbl.Name = "_lessLbl";
			this._lessLbl.Size = new System.Drawing.Size(29, 13);
			this._lessLbl.TabIndex = 0;
			this._lessLbl.Text = "Less";
			// 
			// SymbolToolPanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.panel1);
			this.Name = "SymbolToolPanel";
			this.Size = new System.Drawing.Size(410, 372);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		protected System.Windows.Forms.Panel panel1;
		protected System.Windows.Forms.Button _lessBtn;
		protected System.Windows.Forms.Label _lessLbl;
	}
}
