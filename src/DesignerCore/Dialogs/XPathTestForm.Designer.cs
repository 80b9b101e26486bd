namespace PelteMex.DesignerCore.Dialogs
{
    partial class XPathTestForm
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
            PelteMex.WinControls.Xml.XMLViewerSettings xmlViewerSettings1 = new PelteMex.WinControls.Xml.XMLViewerSettings();
            PelteMex.WinControls.Xml.XMLViewerSettings xmlViewerSettings2 = new PelteMex.WinControls.Xml.XMLViewerSettings();
            this.xmlViewerNode = new PelteMex.WinControls.Xml.XMLViewer();
            this.labelQuery = new System.Windows.Forms.Label();
            this.textBoxQuery = new System.Windows.Forms.TextBox();
            this.buttonGo = new System.Windows.Forms.Button();
            this.labelNode = new System.Windows.Forms.Label();
            this.radioButtonValue = new System.Windows.Forms.RadioButton();
            this.radioButtonNode = new System.Windows.Forms.RadioButton();
            this.radioButtonMultiNode = new System.Windows.Forms.RadioButton();
            this.labelSelectType = new System.Windows.Forms.Label();
            this.labelResult = new System.Windows.Forms.Label();
            this.xmlViewerResult = new PelteMex.WinControls.Xml.XMLViewer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.checkBoxWordWrap = new System.Windows.Forms.CheckBox();
            this.textBoxErrors = new System.Windows.Forms.TextBox();
            this.labelErrors = new System.Windows.Forms.Label();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xmlViewerNode
            // 
            this.xmlViewerNode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xmlViewerNode.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xmlViewerNode.Location = new System.Drawing.Point(0, 13);
            this.xmlViewerNode.Name = "xmlViewerNode";
            this.xmlViewerNode.ReadOnly = true;
            xmlViewerSettings1.AttributeKey = System.Drawing.Color.Red;
            xmlViewerSettings1.AttributeValue = System.Drawing.Color.Blue;
            xmlViewerSettings1.Element = System.Drawing.Color.DarkRed;
            xmlViewerSettings1.Tag = System.Drawing.Color.Blue;
            xmlViewerSettings1.Value = System.Drawing.Color.Black;
            this.xmlViewerNode.Settings = xmlViewerSettings1;
            this.xmlViewerNode.Size = new System.Drawing.Size(437, 120);
            this.xmlViewerNode.TabIndex = 0;
            this.xmlViewerNode.Text = "";
            this.xmlViewerNode.WordWrap = false;
            // 
            // labelQuery
            // 
            this.labelQuery.AutoSize = true;
            this.labelQuery.Location = new System.Drawing.Point(13, 13);
            this.labelQuery.Name = "labelQuery";
            this.labelQuery.Size = new System.Drawing.Size(35, 13);
            this.labelQuery.TabIndex = 1;
            this.labelQuery.Text = "Query";
            // 
            // textBoxQuery
            // 
            this.textBoxQuery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxQuery.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxQuery.Location = new System.Drawing.Point(54, 10);
            this.textBoxQuery.Name = "textBoxQuery";
            this.textBoxQuery.Size = new System.Drawing.Size(404, 20);
            this.textBoxQuery.TabIndex = 2;
            // 
            // buttonGo
            // 
            this.buttonGo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGo.Location = new System.Drawing.Point(415, 35);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new System.Drawing.Size(43, 23);
            this.buttonGo.TabIndex = 3;
            this.buttonGo.Text = "Go";
            this.buttonGo.UseVisualStyleBackColor = true;
            this.buttonGo.Click += new System.EventHandler(this.buttonGo_Click);
            // 
            // labelNode
            // 
            this.labelNode.AutoSize = true;
            this.labelNode.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelNode.Location = new System.Drawing.Point(0, 0);
            this.labelNode.Name = "labelNode";
            this.labelNode.Size = new System.Drawing.Size(33, 13);
            this.labelNode.TabIndex = 4;
            this.labelNode.Text = "Node";
            // 
            // radioButtonValue
            // 
            this.radioButtonValue.AutoSize = true;
            this.radioButtonValue.Checked = true;
            this.radioButtonValue.Location = new System.Drawing.Point(103, 38);
            this.radioButtonValue.Name = "radioButtonValue";
            this.radioButtonValue.Size = new System.Drawing.Size(86, 17);
            this.radioButtonValue.TabIndex = 5;
            this.radioButtonValue.TabStop = true;
            this.radioButtonValue.Text = "XmlGetValue";
            this.radioButtonValue.UseVisualStyleBackColor = true;
            // 
            // radioButtonNode
            // 
            this.radioButtonNode.AutoSize = true;
            this.radioButtonNode.Location = new System.Drawing.Point(194, 38);
            this.radioButtonNode.Name = "radioButtonNode";
            this.radioButtonNode.Size = new System.Drawing.Size(85, 17);
            this.radioButtonNode.TabIndex = 5;
            this.radioButtonNode.TabStop = true;
            this.radioButtonNode.Text = "XmlGetNode";
            this.radioButtonNode.UseVisualStyleBackColor = true;
            // 
            // radioButtonMultiNode
            // 
            this.radioButtonMultiNode.AutoSize = true;
            this.radioButtonMultiNode.Location = new System.Drawing.Point(285, 38);
            this.radioButtonMultiNode.Name = "radioButtonMultiNode";
            this.radioButtonMultiNode.Size = new System.Drawing.Size(90, 17);
            this.radioButtonMultiNode.TabIndex = 5;
            this.radioButtonMultiNode.TabStop = true;
            this.radioButtonMultiNode.Text = "XmlGetNodes";
            this.radioButtonMultiNode.UseVisualStyleBackColor = true;
            // 
            // labelSelectType
            // 
            this.labelSelectType.AutoSize = true;
            this.labelSelectType.Location = new System.Drawing.Point(13, 38);
            this.labelSelectType.Name = "labelSelectType";
            this.labelSelectType.Size = new System.Drawing.Size(78, 13);
            this.labelSelectType.TabIndex = 6;
            this.labelSelectType.Text = "Selection Type";
            // 
            // labelResult
            // 
            this.labelResult.AutoSize = true;
            this.labelResult.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelResult.Location = new System.Drawing.Point(0, 0);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(37, 13);
            this.labelResult.TabIndex = 7;
            this.labelResult.Text = "Result";
            // 
            // xmlViewerResult
            // 
            this.xmlViewerResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xmlViewerResult.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xmlViewerResult.Location = new System.Drawing.Point(0, 13);
            this.xmlViewerResult.Name = "xmlViewerResult";
            this.xmlViewerResult.ReadOnly = true;
            xmlViewerSettings2.AttributeKey = System.Drawing.Color.Red;
            xmlViewerSettings2.AttributeValue = System.Drawing.Color.Blue;
            xmlViewerSettings2.Element = System.Drawing.Color.DarkRed;
            xmlViewerSettings2.Tag = System.Drawing.Color.Blue;
            xmlViewerSettings2.Value = System.Drawing.Color.Black;
            this.xmlViewerResult.Settings = xmlViewerSettings2;
            this.xmlViewerResult.Size = new System.Drawing.Size(437, 112);
            this.xmlViewerResult.TabIndex = 8;
            this.xmlViewerResult.Text = "";
            this.xmlViewerResult.WordWrap = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(16, 86);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.xmlViewerNode);
            this.splitContainer1.Panel1.Controls.Add(this.labelNode);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.xmlViewerResult);
            this.splitContainer1.Panel2.Controls.Add(this.labelResult);
            this.splitContainer1.Size = new System.Drawing.Size(437, 268);
            this.splitContainer1.SplitterDistance = 133;
            this.splitContainer1.SplitterWidth = 10;
            this.splitContainer1.TabIndex = 9;
            this.splitContainer1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Paint);
            // 
            // checkBoxWordWrap
            // 
            this.checkBoxWordWrap.AutoSize = true;
            this.checkBoxWordWrap.Location = new System.Drawing.Point(16, 63);
            this.checkBoxWordWrap.Name = "checkBoxWordWrap";
            this.checkBoxWordWrap.Size = new System.Drawing.Size(81, 17);
            this.checkBoxWordWrap.TabIndex = 10;
            this.checkBoxWordWrap.Text = "Word Wrap";
            this.checkBoxWordWrap.UseVisualStyleBackColor = true;
            this.checkBoxWordWrap.CheckedChanged += new System.EventHandler(this.checkBoxWordWrap_CheckedChanged);
            // 
            // textBoxErrors
            // 
            this.textBoxErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxErrors.Location = new System.Drawing.Point(16, 381);
            this.textBoxErrors.Multiline = true;
            this.textBoxErrors.Name = "textBoxErrors";
            this.textBoxErrors.ReadOnly = true;
            this.textBoxErrors.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxErrors.Size = new System.Drawing.Size(437, 78);
            this.textBoxErrors.TabIndex = 11;
            this.textBoxErrors.WordWrap = false;
            // 
            // labelErrors
            // 
            this.labelErrors.AutoSize = true;
            this.labelErrors.Location = new System.Drawing.Point(13, 365);
            this.labelErrors.Name = "labelErrors";
            this.labelErrors.Size = new System.Drawing.Size(34, 13);
            this.labelErrors.TabIndex = 12;
            this.labelErrors.Text = "Errors";
            // 
            // XPathTestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(465, 471);
            this.Controls.Add(this.labelErrors);
            this.Controls.Add(this.textBoxErrors);
            this.Controls.Add(this.checkBoxWordWrap);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.labelSelectType);
            this.Controls.Add(this.radioButtonMultiNode);
            this.Controls.Add(this.radioButtonNode);
            this.Controls.Add(this.radioButtonValue);
            this.Controls.Add(this.buttonGo);
            this.Controls.Add(this.textBoxQuery);
            this.Controls.Add(this.labelQuery);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(481, 446);
            this.Name = "XPathTestForm";
            this.ShowIcon = false;
            this.Text = "XPath Debugger";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.XPathTestForm_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private PelteMex.WinControls.Xml.XMLViewer xmlViewerNode;
        private System.Windows.Forms.Label labelQuery;
        private System.Windows.Forms.TextBox textBoxQuery;
        private System.Windows.Forms.Button buttonGo;
        private System.Windows.Forms.Label labelNode;
        private System.Windows.Forms.RadioButton radioButtonValue;
        private System.Windows.Forms.RadioButton radioButtonNode;
        private System.Windows.Forms.RadioButton radioButtonMultiNode;
        private System.Windows.Forms.Label labelSelectType;
        private System.Windows.Forms.Label labelResult;
        private PelteMex.WinControls.Xml.XMLViewer xmlViewerResult;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.CheckBox checkBoxWordWrap;
        private System.Windows.Forms.TextBox textBoxErrors;
        private System.Windows.Forms.Label labelErrors;
    }
}
