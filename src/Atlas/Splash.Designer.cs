using System.Resources;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.Atlas
{
	partial class Splash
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
			this._statusLbl = new System.Windows.Forms.Label();
			this._copywriteLabel = new System.Windows.Forms.Label();
			this._buildLbl = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _statusLbl
			// 
			this._statusLbl.BackColor = System.Drawing.Color.Transparent;
			this._statusLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._statusLbl.ForeColor = System.Drawing.Color.White;
			this._statusLbl.Location = new System.Drawing.Point(247, 396);
			this._statusLbl.Name = "_statusLbl";
			this._statusLbl.Size = new System.Drawing.Size(311, 23);
			this._statusLbl.TabIndex = 0;
			this._statusLbl.Text = "....";
			this._statusLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this._statusLbl.UseWaitCursor = true;
			// 
			// _copywriteLabel
			// 
			this._copywriteLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this._copywriteLabel.BackColor = System.Drawing.Color.Transparent;
			this._copywriteLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._copywriteLabel.ForeColor = System.Drawing.Color.White;
			this._copywriteLabel.Location = new System.Drawing.Point(247, 455);
			this._copywriteLabel.Name = "_copywriteLabel";
			this._copywriteLabel.Size = new System.Drawing.Size(541, 16);
			this._copywriteLabel.TabIndex = 1;
			this._copywriteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._copywriteLabel.UseWaitCursor = true;
			// 
			// _buildLbl
			// 
			this._buildLbl.AutoSize = true;
			this._buildLbl.BackColor = System.Drawing.Color.Transparent;
			this._buildLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._buildLbl.ForeColor = System.Drawing.Color.White;
			this._buildLbl.Location = new System.Drawing.Point(12, 457);
			this._buildLbl.Name = "_buildLbl";
			this._buildLbl.Size = new System.Drawing.Size(0, 16);
			this._buildLbl.TabIndex = 2;
			this._buildLbl.UseWaitCursor = true;
			// 
			// Splash
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(173)))), ((int)(((byte)(104)))));
			this.BackgroundImage = global::PelteMex.DesignerCore.Properties.Resources.splash;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ClientSize = new System.Drawing.Size(800, 480);
			this.ControlBox = false;
			this.Controls.Add(this._buildLbl);
			this.Controls.Add(this._copywriteLabel);
			this.Controls.Add(this._statusLbl);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Splash";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.UseWaitCursor = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		protected Label _statusLbl;
		protected Label _copywriteLabel;
		protected Label _buildLbl;
	}
}
