using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Native;

namespace PelteMex.Atom
{
    /// <summary>
    /// Small preview form showing a symbol bitmap, placed above a horizontal span and shown without
    /// taking focus from the current window.
    /// </summary>
    public class SymbolWindow : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picture;

        public SymbolWindow(int lx, int rx, int y, LWData.SymbolReference symbolRef, AppManager.AppMngr appMngr)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            picture.Image = symbolRef.GetLibraryBitmap(picture.Width, picture.Height, Brushes.White);
            // Centres the window between lx and rx; with lx 100, rx 300 and a 140-pixel-wide
            // window, x is 130.
            int x = lx + (rx - lx - this.Width)/2;
            // The bottom edge sits at y, so the window appears above that point.
            this.Location = new Point(x, y - this.Height);

            //owner window must be set AFTER positioning the symbol window AND it must remain before
            //calling ShowWindow or weird things will happen with the owner window
            this.Owner = appMngr.AppUI.CurrentWindow;

            //show and position the window but do not activate it
            NativeMethods.ShowWindow(this.Handle, NativeMethods.SW_SHOWNOACTIVATE);
            // Raises the window to the top of the z-order while keeping its size, its position and
            // the active window unchanged.
            NativeMethods.SetWindowPos(this.Handle, NativeMethods.HWND_TOP, 0, 0, 0, 0,
                NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOACTIVATE);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picture = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
            this.SuspendLayout();
            // 
            // picture
            // 
            this.picture.Location = new System.Drawing.Point(1, 1);
            this.picture.Name = "picture";
            this.picture.Size = new System.Drawing.Size(131, 131);
            this.picture.TabIndex = 0;
            this.picture.TabStop = false;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(128, 128);
            this.ControlBox = false;
            this.Controls.Add(this.picture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymbolWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
