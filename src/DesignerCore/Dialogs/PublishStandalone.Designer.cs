namespace PelteMex.DesignerCore.Dialogs
{
    partial class PublishStandalone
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
            this.ProductId_TextBox = new System.Windows.Forms.TextBox();
            this.ProdIdLabel = new System.Windows.Forms.Label();
            this._okBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this.ProductUrl_TextBox = new System.Windows.Forms.TextBox();
            this.ProdUrlLabel = new System.Windows.Forms.Label();
            this.SKUlabel = new System.Windows.Forms.Label();
            this.SKU_textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // ProductId_TextBox
            // 
            this.ProductId_TextBox.AcceptsReturn = true;
            this.ProductId_TextBox.Location = new System.Drawing.Point(12, 22);
            this.ProductId_TextBox.Name = "ProductId_TextBox";
            this.ProductId_TextBox.Size = new System.Drawing.Size(411, 20);
            this.ProductId_TextBox.TabIndex = 0;
            // 
            // ProdIdLabel
            // 
            this.ProdIdLabel.AutoSize = true;
            this.ProdIdLabel.Location = new System.Drawing.Point(12, 6);
            this.ProdIdLabel.Name = "ProdIdLabel";
            this.ProdIdLabel.Size = new System.Drawing.Size(56, 13);
            this.ProdIdLabel.TabIndex = 1;
            this.ProdIdLabel.Text = "Product Id";
            // 
            // _okBtn
            // 
            this._okBtn.Location = new System.Drawing.Point(267, 151);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(75, 23);
            this._okBtn.TabIndex = 5;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(348, 151);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 6;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
            // 
            // ProductUrl_TextBox
            // 
            this.ProductUrl_TextBox.AcceptsReturn = true;
            this.ProductUrl_TextBox.Location = new System.Drawing.Point(12, 66);
            this.ProductUrl_TextBox.Name = "ProductUrl_TextBox";
            this.ProductUrl_TextBox.Size = new System.Drawing.Size(411, 20);
            this.ProductUrl_TextBox.TabIndex = 0;
            // 
            // ProdUrlLabel
            // 
            this.ProdUrlLabel.AutoSize = true;
            this.ProdUrlLabel.Location = new System.Drawing.Point(12, 50);
            this.ProdUrlLabel.Name = "ProdUrlLabel";
            this.ProdUrlLabel.Size = new System.Drawing.Size(60, 13);
            this.ProdUrlLabel.TabIndex = 1;
            this.ProdUrlLabel.Text = "Product Url";
            // 
            // SKUlabel
            // 
            this.SKUlabel.AutoSize = true;
            this.SKUlabel.Location = new System.Drawing.Point(15, 97);
            this.SKUlabel.Name = "SKUlabel";
            this.SKUlabel.Size = new System.Drawing.Size(65, 13);
            this.SKUlabel.TabIndex = 8;
            this.SKUlabel.Text = "Project SKU";
            // 
            // SKU_textBox
            // 
            this.SKU_textBox.AcceptsReturn = true;
            this.SKU_textBox.Location = new System.Drawing.Point(15, 113);
            this.SKU_textBox.Name = "SKU_textBox";
            this.SKU_textBox.Size = new System.Drawing.Size(408, 20);
            this.SKU_textBox.TabIndex = 7;
            // 
            // PublishStandalone
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(441, 186);
            this.Controls.Add(this.SKUlabel);
            this.Controls.Add(this.SKU_textBox);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okBtn);
            this.Controls.Add(this.ProdUrlLabel);
            this.Controls.Add(this.ProdIdLabel);
            this.Controls.Add(this.ProductUrl_TextBox);
            this.Controls.Add(this.ProductId_TextBox);
            this.Name = "PublishStandalone";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Publish Standalone Title";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox ProductId_TextBox;
        private System.Windows.Forms.Label ProdIdLabel;
        private System.Windows.Forms.Button _okBtn;
        private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.TextBox ProductUrl_TextBox;
        private System.Windows.Forms.Label ProdUrlLabel;
        private System.Windows.Forms.Label SKUlabel;
        private System.Windows.Forms.TextBox SKU_textBox;
    }
}
