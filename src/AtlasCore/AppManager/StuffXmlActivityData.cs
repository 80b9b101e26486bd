using System;
using System.IO;
using System.Xml;

namespace PelteMex.AtlasCore.AppManager
{
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    /// <summary>
    /// Stuff activity data into a BPF file using xml word/phrase data
    /// read from a file.
    /// </summary>
    public class StuffXmlActivityData : Task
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
        /// The text file containing xml with phrases to use when stuffing activity data.
        /// </summary>
        [Required]
        public string XmlDataFileFullPath
        {
            get { return this._xmlDataFileFullPath; }
            set { this._xmlDataFileFullPath = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Stuff xml word/phase data read from the xml data file.
        /// </summary>
        public override bool Execute()
        {
            bool taskResult = true;

            // Validate Inputs
            if (string.IsNullOrEmpty(this._mediaWebServiceURL))
                this._mediaWebServiceURL = null;

            // Troubleshooting
            this.Log.LogMessage(MessageImportance.Low, String.Format("BpfFileFullPath: '{0}'", this._bpfFileFullPath));
            this.Log.LogMessage(MessageImportance.Low, String.Format("MediaWebServiceURL: '{0}'", this._mediaWebServiceURL));
            this.Log.LogMessage(MessageImportance.Low, String.Format("XmlDataFileFullPath: '{0}'", this._xmlDataFileFullPath));

            if (!File.Exists(this._bpfFileFullPath))
            {
                Log.LogError(String.Format("BPF File '{0}' does not exist.", this._bpfFileFullPath));
                return false;
            }

            if (!File.Exists(this._xmlDataFileFullPath))
            {
                Log.LogError(String.Format("XmlDataFileFullPath '{0}': File does not exist.", this._xmlDataFileFullPath));
                return false;
            }

            // A null XmlResolver stops external entities and DTDs from being fetched while the
            // data file loads.
            XmlDocument xml_phrase_data = new XmlDocument { XmlResolver = null };
            try
            {
                // A file that isn't well-formed XML fails the task before any temp log is created.
                xml_phrase_data.Load(this._xmlDataFileFullPath);
            }
            catch (Exception ex)
            {
                Log.LogError(String.Format("Exception reading XmlDataFileFullPath: Message '{0}'", ex));
                return false;
            }

            string logFilename = Path.GetTempFileName();
            Log.LogMessage(MessageImportance.Low, String.Format("Temp log file: '{0}'", logFilename));

            try
            {
                // The parsed document is passed on as re-serialized text, so the helper gets
                // normalized XML and not the original file bytes.
                new LCL_Helpers(this._bpfFileFullPath,
                    xml_phrase_data.OuterXml,
                    this._mediaWebServiceURL,
                    logFilename);
            }
            catch (Exception ex)
            {
                Log.LogError(String.Format("Exception creating LCL_Helpers(): Message '{0}'", ex));
                taskResult = false;
            }

            // Read the log file and write the contents to our Log file
            try
            {
                if (File.Exists(logFilename))
                {
                    string line;
                    using (
                        FileStream stream = new FileStream(logFilename, FileMode.Open, FileAccess.Read,
                            FileShare.ReadWrite, 2048))
                    using (TextReader reader = new StreamReader(stream))
                        while ((line = reader.ReadLine()) != null)
                        {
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
        private string _mediaWebServiceURL;

        private string _xmlDataFileFullPath;

        #endregion Fields
    }
}
