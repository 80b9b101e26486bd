/*
 * Shows a dialog header: a banner image on top and, below it, a bar on which either the
 * registration wizard's three steps or a single line of text is drawn. All drawing happens in the
 * bar's Paint handler. It first picks the banner and marker images by
 * ProductRegistration.ProductSkuid, then reads the header type, wizard step and text fields. The
 * property setters only store values and do not invalidate the control, so a change appears only
 * when the bar next repaints.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.Properties;

namespace Peltemex.Evnelia.Licensing.ControlLibrary.Common
{
    public partial class GeneralDialogHeader : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// A value outside 1 to 3 matches no case in the paint handler, so neither step labels nor
        /// the marker are drawn.
        /// </summary>
        public enum RegistrationWizardStep { Welcome = 1, Register, Finished };
        private RegistrationWizardStep _currentWizardStep = RegistrationWizardStep.Welcome;
        public RegistrationWizardStep CurrentRegistrationWizardStep
        {
            get { return _currentWizardStep; }
            set { _currentWizardStep = value; }
        }
        /// <summary>
        /// Chooses what the bar shows: the three-step wizard strip, or BasicHeaderText alone.
        /// </summary>
        public enum HeaderType { RegistrationWizard = 1, BasicText };
        private HeaderType _currentHeaderType = HeaderType.RegistrationWizard;
        public HeaderType CurrentHeaderType
        {
            get { return _currentHeaderType; }
            set { _currentHeaderType = value; }
        }

        private string _basicHeaderText = string.Empty;
        public string BasicHeaderText
        {
            get { return _basicHeaderText; }
            set { _basicHeaderText = value; }
        }

        public GeneralDialogHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overwrites the defaults after InitializeComponent. The parameterless constructor keeps
        /// Welcome, RegistrationWizard and an empty text.
        /// </summary>
        public GeneralDialogHeader(RegistrationWizardStep rws, HeaderType ht,
                string bht)
        {
            InitializeComponent();
            _currentHeaderType = ht;
            _currentWizardStep = rws;
            _basicHeaderText = bht;
         }

        private void registerStatusBar_Paint(object sender, PaintEventArgs e) 
      {
          // SKUs "10", "14" and "16" get the BMSP banner, "9" gets the plain banner, and any other
          // value, including null, gets the AC banner. The banner is a separate PictureBox, so
          // this assignment repeats on every repaint of the bar.
          if (ProductRegistration.ProductSkuid == "10" || 
              ProductRegistration.ProductSkuid == "14" ||
              ProductRegistration.ProductSkuid == "16")
         { HeaderImage.Image = Resources.BMSP_banner_top; }
         else if (ProductRegistration.ProductSkuid == "9")
         { HeaderImage.Image = Resources.banner_top; }
         else
         { HeaderImage.Image = Resources.AC_banner_top; }

            switch (_currentHeaderType)
            {
                case HeaderType.RegistrationWizard:
                    // Uses a fixed pixel layout: dividers at x 134 and 260 separate labels at x
                    // 27, 160 and 285. The marker is drawn at x 63, 195 or 317, under the current
                    // step.
                    Point pt1 = new Point(134, 0);
                    Point pt2 = new Point(260, 0);
                    Point pt3 = new Point(63, 0);

                    e.Graphics.DrawImage(Resources.rule, pt1);
                    e.Graphics.DrawImage(Resources.rule, pt2);

                    Image tri;
                    // The marker image follows the same SKU rule as the banner above.
                    if (ProductRegistration.ProductSkuid == "10" || 
                        ProductRegistration.ProductSkuid == "14" ||
                        ProductRegistration.ProductSkuid == "16")
                    { tri = Resources.BMSP_tri; }
                    else if (ProductRegistration.ProductSkuid == "9")
                    { tri = Resources.tri; }
                    else
                    { tri = Resources.AC_tri; }

                    SolidBrush grayBrush = new SolidBrush(Color.FromArgb(102, 102, 102));
                    Brush blackBrush = Brushes.Black;
                    // The current step's label is drawn in black and the other two in gray
                    // 102,102,102. Each case creates and disposes its own Arial 9 font.
                    switch (_currentWizardStep)
                    {
                        case RegistrationWizardStep.Welcome:
                            e.Graphics.DrawImage(tri, pt3);
                            using (Font font = new Font("Arial", 9))
                            {
                                e.Graphics.DrawString("1. Welcome ", font, blackBrush, new Point(27, 16));
                                e.Graphics.DrawString("2. Register ", font, grayBrush, new Point(160, 16));
                                e.Graphics.DrawString("3. Finished! ", font, grayBrush, new Point(285, 16));
                            }
                            break;
                        case RegistrationWizardStep.Register:
                            pt3 = new Point(195, 0);
                            e.Graphics.DrawImage(tri, pt3);
                            using (Font font = new Font("Arial", 9))
                            {
                                e.Graphics.DrawString("1. Welcome ", font, grayBrush, new Point(27, 16));
                                e.Graphics.DrawString("2. Register ", font, blackBrush, new Point(160, 16));
                                e.Graphics.DrawString("3. Finished! ", font, grayBrush, new Point(285, 16));
                            }
                            break;
                        case RegistrationWizardStep.Finished:
                            pt3 = new Point(317, 0);
                            e.Graphics.DrawImage(tri, pt3);
                            using (Font font = new Font("Arial", 9))
                            {
                                e.Graphics.DrawString("1. Welcome ", font, grayBrush, new Point(27, 16));
                                e.Graphics.DrawString("2. Register ", font, grayBrush, new Point(160, 16));
                                e.Graphics.DrawString("3. Finished! ", font, blackBrush, new Point(285, 16));
                            }
                            break;
                        default:
                            break;

                    }
                    break;
                case HeaderType.BasicText:
                    // Basic text mode draws BasicHeaderText in gray.
                    SolidBrush fontBrush = new SolidBrush(Color.FromArgb(102, 102, 102));
                    using (Font font = new Font("Arial", 9))
                    {
                        // The text starts at the same point as the first wizard label, so both
                        // header types line up.
                        e.Graphics.DrawString(_basicHeaderText, font, fontBrush, new Point(27, 16));
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
