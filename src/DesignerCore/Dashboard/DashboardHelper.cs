using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.DesignerCore.Dashboard
{

    internal class DashboardHelper
    {

        #region Private Members

        /// <summary>
        /// Loaded once, when the class is first used. Only the first family of each collection is
        /// used.
        /// </summary>
        private static PrivateFontCollection gilroyFont_Normal = SystemFontManager.LoadFontIntoCollection(Resources.Font_Gilroy_Regular);
        private static PrivateFontCollection gilroyFont_Bold = SystemFontManager.LoadFontIntoCollection(Resources.Font_Gilroy_Bold);

        #endregion Private Members

        #region Public Methods

        // Given public text file path, activity name, and file extension (e.g. ".obz")
        // generates a unique file name (adds (1), (2), etc to the end of existing file names).
        public static string GenerateUniqueFileName(string path, string activityName, string fileExtension) {
            // The name is made safe before numbering. For example, "My/Board" with ".obz", when
            // "My_Board.obz" exists, gives "My_Board(1).obz".
            return GenerateUniqueFileName(path, MakeSafeFileName(activityName), fileExtension, 0);
        }

        /// <summary>
        /// Index 0 adds no number. Each existing file costs one more recursive call.
        /// </summary>
        static string GenerateUniqueFileName(string path, string activityName, string fileExtension, int fileIndex)
        {
            string fileNumber = "";
            if (fileIndex != 0) {
                fileNumber = "(" + fileIndex.ToString() + ")";
            }

            string fileName = activityName + fileNumber + fileExtension;
            // don't use += as it removes /
            fileName = Path.Combine(path, fileName);
            FileInfo fileInfo = new FileInfo(fileName);

            if (fileInfo.Exists)
            {
                // If one file matched, then try for the next fileIndex in the folder
                return GenerateUniqueFileName(path, activityName, fileExtension, ++fileIndex);
            } 
            else
            {
                return fileName;
            }
        }

        // Replace any invalid filename characters (e.g. forward slashes) a file name that will
        // work locally
        private static string MakeSafeFileName(string fileName)
        {
            // Cut to 100 characters first. Each invalid character becomes one "_", so the length
            // stays at most 100. A null name throws.
            if (fileName.Length > 100) {
                fileName = fileName.Remove(100);
            }
            return string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
        }

        public static string AdjustLongText(string text, int maxLength)
        {
            if (text.Length > maxLength)
            {
                // With maxLength 8, "Activity name" becomes "Activi..." (the first 6 characters
                // plus the ellipsis). A maxLength below 2 throws.
                return string.Format("{0}...", text.Substring(0, maxLength - 2));
            }

            return text;
        }

        public static void SetAllControlsFont(Control.ControlCollection ctrls)
        {

            foreach (Control ctrl in ctrls)
            {
                SetControlFont(ctrl);
                if (ctrl.Controls != null)
                {
                    // Recurses so controls inside panels and other containers are changed too.
                    SetAllControlsFont(ctrl.Controls);
                }
            }

        }

        private static void SetControlFont(Control ctrl)
        {
            // Only the size and boldness carry over into the new font.
            if (ctrl.Font.Bold)
            {
                ctrl.Font = new Font(gilroyFont_Bold.Families[0], ctrl.Font.Size, FontStyle.Bold);
            }
            else
            {
                ctrl.Font = new Font(gilroyFont_Normal.Families[0], ctrl.Font.Size);
            }
        }

        #endregion Public Methods
    }
}
