/*
 * Builds the tile for one folder: a folder picture above the folder name and its activity count.
 * When the picture is clicked, it raises folderClicked with the folder's name and ID. Render
 * stores that name and ID, so it must run before any click. Only the picture is wired to the click
 * handler; the labels are not.
 */
using System.Drawing;
using System.Windows.Forms;
using System;
using PelteMex.Services;
using PelteMex.DesignerCore.Dashboard;

namespace PelteMex.Atlas
{
    /// <summary>
    /// Creates a picturebox and table layout for a Folder entry in the Folder List
    /// </summary>
    internal class FolderControl
    {
        /// <summary>
        /// Must have a subscriber before the picture is clicked, because OnFolderClick invokes it
        /// without a null check and would throw NullReferenceException.
        /// </summary>
        public event FolderSelectedEvent folderClicked;

        public string FolderName { get; set; }
        public long FolderID { get; set; }

        /// <summary>
        /// Create a Picture Box with label overlay for the folder control
        /// </summary>
        public TableLayoutPanel Render(Folder folder, int activityCount)
        {
            // Stored on the instance, so rendering a different folder with the same instance
            // changes what earlier tiles report when clicked.
            FolderName = folder.Name;
            FolderID = folder.ID;
            // A 150×190 panel with one column and two rows: the picture first, then the label
            // panel.
            TableLayoutPanel mainLayout = new TableLayoutPanel()
            {
                Width = 150,
                Height = 190,
                ColumnCount = 1,
                RowCount = 2,
                Margin = new Padding(30, 0, 30, 0),
                Padding = new Padding(5)
            };

            PictureBox photo = new PictureBox();
            photo.Width = 150;
            photo.Height = 100;
            photo.BackgroundImage = Resources.BMO_Folder_3x;
            photo.BackgroundImageLayout = ImageLayout.Stretch;
            photo.Click += new System.EventHandler(OnFolderClick);

            mainLayout.Controls.Add(photo);

            // Add text label to the control
            TableLayoutPanel labelPanel = new TableLayoutPanel();
            labelPanel.Width = 150;
            labelPanel.Height = 40;
            labelPanel.ColumnCount = 1;
            labelPanel.RowCount = 2;
            Label lbl = new Label();
            // The folder name is passed through DashboardHelper.AdjustLongText with a limit of 18.
            lbl.Text = DashboardHelper.AdjustLongText(folder.Name, 18);
            lbl.Font = new Font("", 10, FontStyle.Regular);
            lbl.Width = 150;
            lbl.BackColor = Color.WhiteSmoke;
            lbl.ForeColor = Color.Black;
            lbl.BorderStyle = BorderStyle.None;
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            labelPanel.Controls.Add(lbl);

            Label childCountLabel = new Label();
            // For example, an activityCount of 3 displays "Activities (3)".
            childCountLabel.Text = String.Format("Activities ({0})", activityCount.ToString());
            childCountLabel.Font = new Font("", 10, FontStyle.Regular);
            childCountLabel.Width = 150;
            childCountLabel.BackColor = Color.WhiteSmoke;
            childCountLabel.ForeColor = Color.Black;
            childCountLabel.BorderStyle = BorderStyle.None;
            childCountLabel.TextAlign = ContentAlignment.MiddleCenter;
            labelPanel.Controls.Add(childCountLabel);

            mainLayout.Controls.Add(labelPanel);

            return mainLayout;
        }

        /// <summary>
        /// On a FolderControl click returns the folder name and id for a method in FolderPanel to call.
        /// </summary>
        protected virtual void OnFolderClick(object sender, EventArgs e)
        {
            folderClicked(this.FolderName, this.FolderID);
        }
    }
}
