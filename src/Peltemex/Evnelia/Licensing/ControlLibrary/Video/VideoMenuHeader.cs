/*
 * Fixed 142 by 42 header that shows only the TopLogo resource, in a picture box of the same size.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Peltemex.Evnelia.Licensing.Properties ;

namespace Peltemex.Evnelia.Licensing.ControlLibrary.Video
{
	public class VideoMenuHeader : System.Windows.Forms.UserControl
	{
	    private System.Windows.Forms.PictureBox pictureBox1;
	    /// <summary>
	    /// InitializeComponent never assigns this, so Dispose finds it null and only the base
	    /// disposal runs.
	    /// </summary>
	    private System.ComponentModel.Container components = null;

		public VideoMenuHeader()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    this.pictureBox1 = new System.Windows.Forms.PictureBox();
		    ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
		    this.SuspendLayout();
		    // 
		    // pictureBox1
		    // 
		    this.pictureBox1.Image = Resources.TopLogo ;
		    this.pictureBox1.Location = new System.Drawing.Point(0, 0);
		    this.pictureBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		    this.pictureBox1.Name = "pictureBox1";
		    this.pictureBox1.Size = new System.Drawing.Size(142, 42);
		    this.pictureBox1.TabIndex =0;
		    this.pictureBox1.TabStop = false;
		    // 
		    // VideoMenuHeader
		    // 
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		    this.Controls.Add(this.pictureBox1);
		    this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
		    this.Name = "VideoMenuHeader";
		    this.Size = new System.Drawing.Size(142, 42);
		    ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
		    this.ResumeLayout(false);
		}
		#endregion
	}
}
