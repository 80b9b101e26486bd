using System;
using System.IO;

namespace PelteMex.AtlasCore.AppManager
{
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    /// <summary>
    /// Initialize activity data with provided activity data id, 
    /// and optionally override XDocument built from BPF file with xml word/phrase data.
    /// </summary>
    public class StuffActivityData : Task
    {
        #region Public Properties 

        /// <summary>
        /// The full (absolute) path to the BPF file. 
        /// Must not be null.
        /// </summary>
        [Required]
        public string BpfFileFullPath
        {
            get { return this._bpfFileFullPath; }
            set { this._bpfFileFullPath = value; }
        }

        /// <summary>
        /// The base URI location of the LCL Data Web Service. 
        /// If null or empty use to the MPS DNS Name.
        /// </summary>
        public string LclDataWebServiceURL
        {
            get { return this._lclDataWebServiceURL; }
            set { this._lclDataWebServiceURL = value; }
        }

        /// <summary>
        /// The base URI location of the Media Web Service. 
        /// Location of the media file proxies.  
        /// If null, stuffs original non-proxied media file asset uri's.
        /// </summary>
        public string MediaWebServiceURL
        {
            get { return this._mediaWebServiceURL; }
            set { this._mediaWebServiceURL = value; }
        }

        /// <summary>
        /// The activity data id to use when downloading xml text from the 
        /// activity_data table of the web service. 
        /// Must be zero if LclDataWebServiceURL is null or empty.
        /// </summary>
        [Required]
        public int ActivityDataId
        {
            get { return this._activityDataId; }
            set { this._activityDataId = value; }
        }

        /// <summary>
        /// The name of the content set.
        /// The name of the content set to use when stuffing activity data.
        /// Optional if using the xml phrase data downloaded with the 
        /// ActivityDataId from the activity_data table of the web service.
        /// </summary>
        public string ContentSetName
        {
            get { return this._contentSetName; }
            set { this._contentSetName = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Stuff xml word/phase data downloaded from activity_data table from server, or override with file.
        /// </summary>
        public override bool Execute()
        {
            bool taskResult = true;

            // Validate Inputs
            if (string.IsNullOrEmpty(this._lclDataWebServiceURL))
                this._lclDataWebServiceURL = null;

            if (string.IsNullOrEmpty(this._mediaWebServiceURL))
                this._mediaWebServiceURL = null;

            if (string.IsNullOrEmpty(this._contentSetName))
                this._contentSetName = null;

            // Troubleshooting
            this.Log.LogMessage(MessageImportance.Low, String.Format("BpfFileFullPath: '{0}'", this._bpfFileFullPath));
            this.Log.LogMessage(MessageImportance.Low, String.Format("LclDataWebServiceURL: '{0}'", this._lclDataWebServiceURL));
            this.Log.LogMessage(MessageImportance.Low, String.Format("MediaWebServiceURL: '{0}'", this._mediaWebServiceURL));
            this.Log.LogMessage(MessageImportance.Low, String.Format("ActivityDataId: '{0}'", this._activityDataId));
            this.Log.LogMessage(MessageImportance.Low, String.Format("ContentSetName: '{0}'", this._contentSetName));

            // A missing BPF file fails the task at once, before any temp file is made.
            if (!File.Exists(this._bpfFileFullPath))
            {
                Log.LogError(String.Format("BPF File '{0}' does not exist.", this._bpfFileFullPath));
                return false;
            }

            // GetTempFileName creates an empty file right away. It is deleted in the final block,
            // even when the helper throws.
            string logFilename = Path.GetTempFileName();
            Log.LogMessage(MessageImportance.Low, String.Format("Temp log file: '{0}'", logFilename));

            try
            {
                // All the work happens inside this constructor, and the object itself isn't kept.
                // The null argument fills a parameter position that this task never supplies.
                new LCL_Helpers(this._bpfFileFullPath,
                    this._activityDataId,
                    this._contentSetName,
                    this._lclDataWebServiceURL,
                    this._mediaWebServiceURL,
                    null,
                    logFilename);
            }
            catch (Exception ex)
            {
                // A helper failure marks the task failed, but the code still goes on to copy the
                // helper's log.
                Log.LogError(String.Format("Exception creating LCL_Helpers(): Message '{0}'", ex));
                taskResult = false;
            }

            // Read the log file and write the contents to our Log file
            try
            {
                if (File.Exists(logFilename))
                {
                    string line;
                    // FileShare.ReadWrite lets the log be read even if the helper still has it
                    // open for writing.
                    using (
                        FileStream stream = new FileStream(logFilename, FileMode.Open, FileAccess.Read,
                            FileShare.ReadWrite, 2048))
                    using (TextReader reader = new StreamReader(stream))
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Lines that are blank after trimming are left out of the build log.
                            line = line.Trim();
                            if (line.Length > 0)
                                this.Log.LogMessage(MessageImportance.Low, String.Format("{0}", line));
                        }
                }
                // Runs whether or not the file existed. File.Delete doesn't throw when the file is
                // missing.
                File.Delete(logFilename);
            }
            catch (Exception ex)
            {
                // A log copy or delete failure logs an error but doesn't change the result, so the
                // task can still report success.
                Log.LogError(String.Format("Exception Reading or writing log file from stuff activity data process. Message '{0}'", ex));
            }

            return taskResult;
        }

        #endregion Public/Protected Methods

        #region Fields

        private string _bpfFileFullPath;
        private string _lclDataWebServiceURL;
        private string _mediaWebServiceURL;

        private int _activityDataId;

        private string _contentSetName;

        #endregion Fields
    }
}
