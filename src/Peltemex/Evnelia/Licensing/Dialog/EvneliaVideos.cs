using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Peltemex.Evnelia.Licensing.ControlLibrary.Video;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    public class EvneliaVideos : Form
    {
        private bool _loadOnStartUp = true;
        
        /// <summary>Indicates if the form is to be loaded on start up.</summary>
        public bool LoadOnStartUp
        {
            get { return _loadOnStartUp; }
            set
            {
                _loadOnStartUp = value;
                if (_loadOnStartUp)
                    loadOnStart.Checked = true;
                else
                    loadOnStart.Checked = false;
            }
        }

        // dtv media player and other element declarations
        public static VideoPlayer pvDialog;
        /// <summary>
        /// The player, menu and controls are static, so every instance shares them; each new
        /// EvneliaVideos replaces them, and only the latest dialog's controls are reachable
        /// here.
        /// </summary>
        VideoMenuHeader videoMenuHeader;
        public static VideoMenu videoMenu;
        public static VideoControls videoControls;
        
        /// <summary>Initializes a new instance of the EvneliaVideos class.</summary>
        public EvneliaVideos()
        {
            // This must run first, because the LoadOnStartUp setter and the later Controls.Add
            // calls rely on the designer-created controls.
            InitializeComponent();

            // instantiating our custom controls
            EvneliaVideos.pvDialog = new VideoPlayer();
            this.videoMenuHeader = new VideoMenuHeader();
            // Reading Handle forces the player's window to be created, so the player must be
            // constructed before the menu.
            EvneliaVideos.videoMenu = new VideoMenu(EvneliaVideos.pvDialog.Handle);
            EvneliaVideos.videoControls = new VideoControls();
            
            EvneliaVideos.videoMenu.SelectedIndex = 0;

            // setting our listbox to always be positioned in the bottom right corner of our dialog window
            EvneliaVideos.videoMenu.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // setting initial position of our player buttons
            EvneliaVideos.videoControls.Location =  new Point(115, 482);

            // adding our player buttons to the form
            
            this.Controls.Add(EvneliaVideos.videoControls);

            // setting initial position of our media player and adding it to the form
            EvneliaVideos.pvDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            EvneliaVideos.pvDialog.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            EvneliaVideos.pvDialog.Location = new System.Drawing.Point(142, 0);
            EvneliaVideos.pvDialog.BringToFront();
            // adding our media player to the form
            this.Controls.Add(EvneliaVideos.pvDialog);

            // docking our banner and player header to the top and adding it to the form
            this.videoMenuHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.videoMenuHeader.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.Controls.Add(this.videoMenuHeader);

            // adding our listbox to the form
            EvneliaVideos.videoMenu.Dock = System.Windows.Forms.DockStyle.Top;
            EvneliaVideos.videoMenu.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            EvneliaVideos.videoMenu.Location = new System.Drawing.Point(0, 42);
            this.Controls.Add(EvneliaVideos.videoMenu);

            // starts playlist

            EvneliaVideos.videoMenu.StartNextVideo();
        }

        private void EvneliaVidoes_FormClosed(object sender, FormClosedEventArgs e)
        {
            // FormClosed fires on every close path, including the title-bar button, not only
            // doClose.
            EvneliaVideos.pvDialog.StopVideo();

        }
        /// <summary>Close the EvneliaVideos form.</summary>
        private void doClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>Check to see if EvneliaVideos should be loaded on start-up.</summary>
        private void loadOnStart_CheckedChanged(object sender, EventArgs e)
        {
            // This also fires when the LoadOnStartUp setter changes Checked; it writes back the
            // same value, so the two never loop.
            _loadOnStartUp = loadOnStart.Checked;
        }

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
            // base.Dispose disposes the child controls in Controls; components covers only
            // container-owned parts and stays null when there are none.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// AutoScaleMode is None, so the fixed pixel positions used here and in the constructor are
        /// not rescaled for system font or DPI.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EvneliaVideos));
            this.doClose = new System.Windows.Forms.Button();
            this.loadOnStart = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // doClose
            // 
            resources.ApplyResources(this.doClose, "doClose");
            this.doClose.Name = "doClose";
            this.doClose.UseVisualStyleBackColor = true;
            this.doClose.Click += new System.EventHandler(this.doClose_Click);
            // 
            // loadOnStart
            // 
            resources.ApplyResources(this.loadOnStart, "loadOnStart");
            this.loadOnStart.Name = "loadOnStart";
            this.loadOnStart.UseVisualStyleBackColor = true;
            this.loadOnStart.CheckedChanged += new System.EventHandler(this.loadOnStart_CheckedChanged);
            // 
            // EvneliaVideos
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.loadOnStart);
            this.Controls.Add(this.doClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EvneliaVideos";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EvneliaVidoes_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button doClose;
        private System.Windows.Forms.CheckBox loadOnStart;
    }
}
