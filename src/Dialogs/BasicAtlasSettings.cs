/*
 * Settings form that shows a tree of AtlasSettingsControl panels beside the selected panel and
 * coordinates their loading and saving. The public constructor builds the designer controls,
 * stores the AppMngr, fills the tree through the virtual AddPanels, then selects the requested
 * panel. When the form loads, every panel gets this form as Owner and loads its settings. OK saves
 * them from last to first, while Cancel saves nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    public class BasicAtlasSettings : Form
    {
        public AppMngr AppManager = null;

        /// <summary>
        /// Keys for the tree's panels. AddPanels registers each group type and its General type
        /// with one shared panel instance.
        /// </summary>
        public enum AtlasSettingsControlType
        {
            All = 0,
            Interface = 1,
            InterfaceGeneral = 2,
            MessageWindow = 3,
            Sound = 4,
            Button = 5,
            AccessMethod = 6,
            AccessGeneral = 7,
            TouchEnter = 8,
            TouchExit = 9,
            Scanning = 10,
            MousePause = 11,
            TTS = 12,
            TTSGeneral = 13,
            TTSHighlighting = 14,
            DataManagement = 15,
            DataManagementGeneral = 16,
            Prediction = 17,
        }

        private IContainer components;
        private Button _cancelBtn;
        private Button _okBtn;
        protected DvControlTree _atlasSettingsTree;

        private BasicAtlasSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// AppManager is set before InitControlTree because AddPanels runs from here. An override
        /// runs before the derived constructor body, so it can only use state set at this point.
        /// </summary>
        public BasicAtlasSettings(AppMngr appMgr, AtlasSettingsControlType type) : this()
        {
            AppManager = appMgr;

            InitControlTree();

            // Select the panel for the passed control type.
            if (type == AtlasSettingsControlType.All)
                type = AtlasSettingsControlType.Interface;

            _atlasSettingsTree.ActivePanel = type;
        }

        /*-----------------------------------------------------------------------------*/
        private void AtlasSettings_Load(object sender, EventArgs e)
        {
            InitControls();
        }

        protected virtual void InitControlTree()
        {
            _atlasSettingsTree.Tree.AllowCollapse = false;
            _atlasSettingsTree.Tree.ShowLines = true;
            _atlasSettingsTree.Tree.ShowRootLines = true;
            _atlasSettingsTree.Tree.ShowPlusMinus = false;
            _atlasSettingsTree.Tree.HideSelection = false;
            _atlasSettingsTree.TabStop = false;

            // AddPanels(null) puts the groups at the top level. ExpandAll follows it so the nodes
            // just added are shown, and with collapsing and plus/minus boxes turned off the tree
            // stays fully open.
            AddPanels(null);

            _atlasSettingsTree.Tree.ExpandAll();
        }

        protected virtual void AddPanels(DvControlTree.DvControlTreeNode parentNode)
        {
            AccessMethodSettings   accessSettings = new AccessMethodSettings();
            DvControlTree.DvControlTreeNode access1 = _atlasSettingsTree.AddPanel(parentNode, "Access Method", AtlasSettingsControlType.AccessMethod, accessSettings);
            _atlasSettingsTree.AddPanel(access1, "General", AtlasSettingsControlType.AccessGeneral, accessSettings);
            _atlasSettingsTree.AddPanel(access1, "Touch Enter", AtlasSettingsControlType.TouchEnter, new TouchEnterSettings());
            _atlasSettingsTree.AddPanel(access1, "Touch Exit", AtlasSettingsControlType.TouchExit, new TouchExitSettings());
            _atlasSettingsTree.AddPanel(access1, "Scanning", AtlasSettingsControlType.Scanning, new ScanningSettings());
            _atlasSettingsTree.AddPanel(access1, "Mouse Pause", AtlasSettingsControlType.MousePause, new MousePauseSettings());

            VoiceSettings          voiceSettings = new VoiceSettings();
            DvControlTree.DvControlTreeNode voice1 = _atlasSettingsTree.AddPanel(parentNode, "Text To Speech", AtlasSettingsControlType.TTS, voiceSettings);
            _atlasSettingsTree.AddPanel(voice1, "General", AtlasSettingsControlType.TTSGeneral, voiceSettings);
            _atlasSettingsTree.AddPanel(voice1, "Highlighting", AtlasSettingsControlType.TTSHighlighting, new HighlightSettings());
        }

        private void InitControls()
        {
            foreach (Control contr in _atlasSettingsTree.ControlPanels)
            {
                // Every panel must derive from AtlasSettingsControl, or this cast throws.
                AtlasSettingsControl atlasContr = (AtlasSettingsControl)contr;

                atlasContr.Owner = this;
                atlasContr.LoadSettings();
            }
        }

        private void _okBtn_Click(object sender, EventArgs e)
        {
            Control[] setControls = _atlasSettingsTree.ControlPanels;

            // Save settings from the end to the front. This is done in case saving
            // settings requires that another control's settings be updated.
            for (int i = setControls.Length - 1; i >= 0; i--)
            {
                AtlasSettingsControl control = (AtlasSettingsControl)setControls[i];
                control.SaveSettings();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._cancelBtn = new System.Windows.Forms.Button();
            this._okBtn = new System.Windows.Forms.Button();
            this._atlasSettingsTree = new PelteMex.WinControls.DvControlTree();
            this._atlasSettingsTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(627, 480);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 2;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _okBtn
            // 
            this._okBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okBtn.Location = new System.Drawing.Point(546, 480);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(75, 23);
            this._okBtn.TabIndex = 1;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // _atlasSettingsTree
            // 
            this._atlasSettingsTree.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._atlasSettingsTree.Location = new System.Drawing.Point(6, 6);
            this._atlasSettingsTree.Name = "_atlasSettingsTree";
            // 
            // _atlasSettingsTree.Panel1
            // 
            this._atlasSettingsTree.Panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            // 
            // _atlasSettingsTree.Panel2
            // 
            this._atlasSettingsTree.Panel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._atlasSettingsTree.Size = new System.Drawing.Size(703, 450);
            this._atlasSettingsTree.SplitterDistance = 206;
            this._atlasSettingsTree.TabIndex = 0;
            // 
            // AtlasSettings
            // 
            this.AcceptButton = this._okBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(714, 515);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okBtn);
            this.Controls.Add(this._atlasSettingsTree);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AtlasSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup and Options";
            this.Load += new System.EventHandler(this.AtlasSettings_Load);
            this._atlasSettingsTree.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }
}
