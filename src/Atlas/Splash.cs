using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Interfaces;
using System.Drawing.Drawing2D;

namespace PelteMex.Atlas
{
    public partial class Splash : Form, ISplashScreen
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Splash(string buildInfo, string copywrite, Image bgImage)
        {
            // Must come first, because the labels assigned below are created here.
            InitializeComponent();

            // A null image keeps the designer's resource background.
            if (bgImage != null)
            {
                base.BackgroundImage = bgImage;
            }

            _buildLbl.Text = buildInfo;
            _copywriteLabel.Text = copywrite;
        }

        public string Version
        {
            set
            {
                _buildLbl.Text = value;
            }
            get
            {
                return _buildLbl.Text;
            }
        }

        public string Copyright
        {
            set
            {
                _copywriteLabel.Text = value;
            }
            get
            {
                return _copywriteLabel.Text;
            }
        }

        #region ISplashScreen Members

        public void UpdateStatus(string status)
        {
            this.StatusText = status;
        }

        public string StatusText
        {
            get
            {
                return _statusLbl.Text;
            }

            set
            {
                _statusLbl.Text = value;
                // Refresh repaints synchronously, so the new text appears even while startup work
                // keeps the message loop busy.
                this.Refresh();
            }
        }

        #endregion

        /// <summary>
        /// These explicit implementations route the interface's Show and Close to the Form's own
        /// methods.
        /// </summary>
        void ISplashScreen.Show()
        {
            base.Show();
        }

        void ISplashScreen.Close()
        {
            base.Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The pen is disposed right after the frame is drawn, and the frame is drawn before
            // base painting runs.
            Pen borderPen = new Pen(Brushes.Black, 2);

            e.Graphics.DrawRectangle(borderPen, this.ClientRectangle);

            borderPen.Dispose();

            base.OnPaint(e);
        }
    }

    public class SmallSplash : Splash
    {
        public SmallSplash(string buildInfo, string copywrite, Image bgImage) : base(buildInfo, copywrite, bgImage)
        {
            // Replaces the designer's 800x480 client size; the label positions below are set for
            // this smaller area.
            base.ClientSize = new Size(640, 480);

            _buildLbl.Location = new Point(539, 9);
            _buildLbl.Size = new Size(89,13);
            _buildLbl.Font = new Font("Microsoft Sans Serif", 7, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);

            _copywriteLabel.Size = new Size(300, 16);
            _copywriteLabel.Location = new Point(328, 440);
            _copywriteLabel.Font = new Font("Microsoft Sans Serif", 7, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);

            _statusLbl.Location = new Point(33,357);
            _statusLbl.Size = new Size(311,23);

            if (bgImage != null)
            {
                base.BackgroundImage = bgImage;
            }

            _buildLbl.Text = buildInfo;
            _copywriteLabel.Text = copywrite;
        }
    }
}
