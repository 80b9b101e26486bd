/*
 * Defines two MSBuild tasks that run a design script, or its delete counterpart, over a BPF file,
 * and a Settings class that exposes one shared settings instance. Each task logs its inputs and
 * fails early if the BPF file is missing. It then creates a temp file and passes its path to the
 * script class constructor, which does the work. Afterwards it copies each non-blank, trimmed line
 * of that file into the build log at low importance and deletes it. A failure in the script sets
 * the task result to false, but a failure in the log copy is only logged.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Runtime.Remoting;
using PelteMex.AseAtom;

namespace PelteMex.DesignerCore.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.5.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the instance so that all callers share one
        /// thread-safe object through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

    }
}

namespace PelteMex.DesignerCore.LCL
{
    /// <summary>
    /// Utilizes the Data Service Server (DSS) to load data from a given Bpf File into a ContentDb
    /// </summary>
    public class RunDesignScripts : Microsoft.Build.Utilities.Task
    {
        /// <summary>
        /// These backing fields are set by MSBuild from the task parameters before Execute runs.
        /// Required makes MSBuild reject the task when BpfFileFullPath is not supplied.
        /// </summary>
        string _bpfFileFullPath = null;
        string _lclDataWebServiceURL = null;
        string _mediaWebServiceURL = null;

        /// <summary>
        /// The FullPath to the Bpf File to use to populate the Content
        /// </summary>
        [Microsoft.Build.Framework.Required]
        public string BpfFileFullPath
        {
            get
            {
                return _bpfFileFullPath;
            }

            set
            {
                _bpfFileFullPath = value;
            }
        }

        public string LclDataWebServiceURL
        {
            get
            {
                return _lclDataWebServiceURL;
            }

            set
            {
                _lclDataWebServiceURL = value;
            }
        }

        public string MediaWebServiceURL
        {
            get
            {
                return _mediaWebServiceURL;
            }

            set
            {
                _mediaWebServiceURL = value;
            }
        }

        /// <summary>
        /// The mandatory method that is the meat of our task
        /// </summary>
        /// <returns>Boolean representing the succes the method</returns>
        public override bool Execute()
        {
            bool Result = true;

            // An empty URL parameter is turned into null, so the script constructor receives null
            // rather than an empty string.
            if (string.IsNullOrEmpty(_lclDataWebServiceURL))
            {
                _lclDataWebServiceURL = null;
            }

            if (string.IsNullOrEmpty(_mediaWebServiceURL))
            {
                _mediaWebServiceURL = null;
            }

            Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, string.Format("BpfFileFullPath: '{0}'", _bpfFileFullPath));
            Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, string.Format("LclDataWebServiceURL: '{0}'", _lclDataWebServiceURL));
            Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, string.Format("MediaWebServiceURL: '{0}'", _mediaWebServiceURL));

            // Make sure the source file exists
            if (System.IO.File.Exists(_bpfFileFullPath) == false)
            {
                Log.LogError("BPF File '{0}' does not exist.", _bpfFileFullPath);
                return false;
            }

            // GetTempFileName creates an empty file and returns its path, so the file exists
            // before the script writes to it.
            string tempLogFileName = System.IO.Path.GetTempFileName();

            Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, "Temp log file: '{0}'", tempLogFileName);

            // Run the design script
            try
            {
                // The constructor call does all the work and the instance is not kept. If it
                // throws, the task still goes on to copy whatever log was written.
                new LCL_DesignScript(_bpfFileFullPath, tempLogFileName, _lclDataWebServiceURL, _mediaWebServiceURL);
            }
            catch (Exception ex)
            {
                Log.LogError("Exception creating LCL_DesignScript(): Message '{0}'", ex);
                Result = false;
            }

            // Read the logfile and echo it to the build trhough the log.
            try
            {
                if (System.IO.File.Exists(tempLogFileName) == true)
                {
                    // FileShare.ReadWrite lets the file open even if another handle still has it
                    // open for writing. 0x800 sets a 2048-byte buffer.
                    using (FileStream fileStream = new FileStream(tempLogFileName, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite, 0x800))
                    {
                        using (System.IO.TextReader reader = new StreamReader(fileStream))
                        {
                            string line;

                            while ((line = reader.ReadLine()) != null)
                            {
                                line = line.Trim();
                                if (line.Length > 0)
                                {
                                    Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, line);
                                }
                            }
                        }
                    }
                }

                // The delete is inside the try, so if reading throws, the delete is skipped and
                // the temp file stays on disk.
                System.IO.File.Delete(tempLogFileName);
            }
            catch (Exception ex)
            {
                Log.LogError("Exception Reading or writing log file from design script create process. Message '{0}'", ex);
            }

            // Result is false only when the script constructor threw. Errors while copying the log
            // leave it true.
            return Result;
        }
    }

    /// <summary>
    /// Deletes the design scripts of a given Bpf File
    /// </summary>
    public class DeleteDesignScripts : Microsoft.Build.Utilities.Task
    {
        /// <summary>
        /// Only the BPF path is needed, because the delete script is given no service URLs.
        /// </summary>
        string _bpfFileFullPath = null;

        /// <summary>
        /// The FullPath to the Bpf File to use to populate the Content
        /// </summary>
        [Microsoft.Build.Framework.Required]
        public string BpfFileFullPath
        {
            get
            {
                return _bpfFileFullPath;
            }

            set
            {
                _bpfFileFullPath = value;
            }
        }

        /// <summary>
        /// The mandatory method that is the meat of our task
        /// </summary>
        /// <returns>Boolean representing the succes the method</returns>
        public override bool Execute()
        {
            bool Result = true;

            Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, string.Format("BpfFileFullPath: '{0}'", _bpfFileFullPath));

            // Make sure the source file exists
            if (System.IO.File.Exists(_bpfFileFullPath) == false)
            {
                Log.LogError("BPF File '{0}' does not exist.", _bpfFileFullPath);
                return false;
            }

            // Uses the same temp-log handoff as RunDesignScripts.
            string tempLogFileName = System.IO.Path.GetTempFileName();

            Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, "Temp log file: '{0}'", tempLogFileName);

            // Run the delete design script
            try
            {
                // If this throws, Result becomes false, but the log file is still read and deleted
                // below.
                new LCL_DeleteDesignScript(_bpfFileFullPath, tempLogFileName);
            }
            catch (Exception ex)
            {
                Log.LogError("Exception creating LCL_DeleteDesignScript(): Message '{0}'", ex);
                Result = false;
            }

            // Read the logfile and echo it to the build trhough the log.
            try
            {
                if (System.IO.File.Exists(tempLogFileName) == true)
                {
                    using (FileStream fileStream = new FileStream(tempLogFileName, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite, 0x800))
                    {
                        using (System.IO.TextReader reader = new StreamReader(fileStream))
                        {
                            string line;

                            while ((line = reader.ReadLine()) != null)
                            {
                                line = line.Trim();
                                if (line.Length > 0)
                                {
                                    Log.LogMessage(Microsoft.Build.Framework.MessageImportance.Low, line);
                                }
                            }
                        }
                    }
                }

                // As in RunDesignScripts, a read failure skips this delete and leaves the temp
                // file behind.
                System.IO.File.Delete(tempLogFileName);
            }
            catch (Exception ex)
            {
                Log.LogError("Exception Reading or writing log file from design script delete process. Message '{0}'", ex);
            }

            return Result;
        }
    }
}
