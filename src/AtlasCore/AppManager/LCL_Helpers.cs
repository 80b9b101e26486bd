/*
 * Embeds content from an LCL server into a project file. It opens the file, gets activity XML
 * either from the data web service or from the caller, scans it for symbol, audio and video ids,
 * and downloads each asset that has no row yet. It records the assets in per-type table variables
 * plus a user-saved "lclData" XML variable, then runs an app manager with no UI to clean the
 * project before closing it. The public constructors wrap the same work with an appended UTF-8 log
 * file and a temporary Trace listener, so Trace output from the embed lands in that log. Server
 * URLs and culture sit in process-wide static fields that setters overwrite and getters fill
 * lazily from app settings, so every caller in the process sees the last values set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using ProjectSys;

namespace PelteMex.AtlasCore.AppManager
{
    /// <summary>
    /// LCL_Helpers::EmbedLclData will invoke these callbacks to retrieve asset data from the LCL Server.
    /// </summary>
    public delegate bool GetAssetBytes(AseContext context, LCL_AssetType assetType, int assetId,
        out byte[] bytes, out string fileExtension);

    /// <summary>
    /// Derives from MarshalByRefObject, so an instance created in another application domain is
    /// reached through a proxy. All work happens inside the constructors, and the object keeps no
    /// instance state.
    /// </summary>
    public class LCL_Helpers : MarshalByRefObject
    {
        #region Static fields

        /// <summary>
        /// Process-wide and null until a setter or the matching getter fills it. Once it is
        /// non-null, the getter returns it without reading configuration again.
        /// </summary>
        private static string _lclDataURL;
        private static string _lclMediaURL;
        /// <summary>
        /// Null or empty makes getLCLCultureCode answer "en-US".
        /// </summary>
        private static string _lclCultureCode;

        #endregion

        #region Static ctor

        static LCL_Helpers()
        {
            // No initialization required
        }

        #endregion

        #region LCL stuffing methods

        /// <summary>
        /// Fetches activity data by id, embeds it into the .bpf file at filename and appends a log
        /// of the URLs, the arguments and the returned warnings to logFileName. The URL setters
        /// ignore empty input, so the logged URLs may be earlier or configured values, while the
        /// embed itself uses the arguments exactly as passed.
        /// </summary>
        public LCL_Helpers(
            string filename,
            int activityId,
            String contentSetName,
            String lclDataUrl,
            String lclMediaUrl,
            String CultureCode,
            String logFileName)
        {
            SetLclDataUrl(lclDataUrl);
            SetLclMediaUrl(lclMediaUrl);
            // Stored even when empty, which resets the culture used by the data request to the
            // "en-US" default.
            SetLCLCultureCode(CultureCode);
            TextWriterTraceListener traceListener = null;
            try
            {
                // Opened in append mode, so repeated runs build up in one file. If EmbedLclData
                // throws, the exception propagates after the writer is disposed and the listener
                // removed, and only Trace output written before the failure reaches the log.
                using (TextWriter logWriter = new StreamWriter(logFileName, true, Encoding.UTF8))
                {
                    logWriter.WriteLine(string.Format("LCL_Helpers: Using LCL Data URL '{0}' and media URL '{1}' (URLS should be merely http://host:port - no trailing slash)", GetLclDataUrl(), GetLclMediaUrl()));
                    logWriter.WriteLine(string.Format("LCL_Helpers: filename='{0}' activityId='{1}' contentSetName='{2}' logFileName='{3}'", filename, activityId, contentSetName, logFileName));

                    // Registered after the header lines so that Trace.WriteLine calls made during
                    // the embed are written into this same log, such as failed-download messages
                    // when no engine context exists.
                    traceListener = new TextWriterTraceListener(logWriter);
                    Trace.Listeners.Add(traceListener);

                    // The returned warnings text is appended after whatever Trace output the embed
                    // produced.
                    string errsAndWarns = LCL_Helpers.EmbedLclData(filename, activityId, lclDataUrl, lclMediaUrl, contentSetName, CultureCode);
                    logWriter.WriteLine(errsAndWarns);

                    return;
                }
            }
            finally
            {
                // Removing the listener in finally keeps it out of the process-wide
                // Trace.Listeners collection after this run, whether the run succeeded or threw.
                if (traceListener != null)
                    Trace.Listeners.Remove(traceListener);
            }
        }
        /// <summary>
        /// Embeds caller-supplied activity XML instead of fetching it, so only the media URL is
        /// needed. The header line reports the media URL, and the XML is logged by length only.
        /// </summary>
        public LCL_Helpers(
            string filename,
            string xmlDataNodeAsString,
            String lclMediaUrl,
            String logFileName)
        {
            // caution: possible race conditions because we are setting static (process-wide) variable values,
            // so don't run see scripts to update LCL activities (just the master LCL.bpf) concurrently
            SetLclMediaUrl(lclMediaUrl);

            TextWriterTraceListener traceListener = null;
            try
            {
                using (TextWriter logWriter = new StreamWriter(logFileName, true, Encoding.UTF8))
                {
                    // Null and empty input both log as length 0, and EmbedLclData then rejects
                    // either one with an exception.
                    int nodeLen = string.IsNullOrEmpty(xmlDataNodeAsString) ? 0 : xmlDataNodeAsString.Length;

                    logWriter.WriteLine(string.Format("LCL_Helpers: Using LCL Data URL '{0}' (URL should be merely http://host:port - no trailing slash)", GetLclMediaUrl()));
                    logWriter.WriteLine(string.Format("LCL_Helpers: filename='{0}' xmlDataNodeAsString length='{1}' logFileName='{2}'", filename, nodeLen, logFileName));

                    traceListener = new TextWriterTraceListener(logWriter);
                    Trace.Listeners.Add(traceListener);

                    string errsAndWarns = LCL_Helpers.EmbedLclData(filename, xmlDataNodeAsString, lclMediaUrl);
                    logWriter.WriteLine(errsAndWarns);
                    return;
                }
            }
            finally
            {
                if (traceListener != null)
                    Trace.Listeners.Remove(traceListener);
            }
        }

        /// <summary>
        /// Opens the project for read-write, pulls the activity's XML from the data service, embeds
        /// its assets and the XML itself, then cleans the project through an app manager. Returns
        /// the collected warnings text, or throws when the file cannot be opened, the XML cannot be
        /// fetched or cleaning fails. The project is closed on every path.
        /// </summary>
        public static string EmbedLclData(
            string filename,
            int activityId,
            string lclDataUrl,
            string lclMediaUrl,
            string contentSetName,
            string CultureCode)
        {
            // caution: possible race conditions because we are setting static (process-wide) variable values,
            // so don't run see scripts to update LCL activities (just the master LCL.bpf) concurrently

            StringBuilder errorsAndWarningsLog = new StringBuilder();

            MpsManager mpsMgr = new MpsManager();

            #region Try <full machinery> Finally <Close Project>

            try
            {
                // A false result stops the run before any network request, and the exception
                // carries the same message that was logged.
                bool readOK = mpsMgr.Open(filename, FileAccess.ReadWrite, true);
                if (!readOK)
                {
                    string msg = string.Format("Could not open .bpf file at path: {0}", filename);
                    errorsAndWarningsLog.AppendLine(msg);
                    throw new Exception(msg); // do not attempt to save
                }

                LclAssetDownloader assetDownloader = new LclAssetDownloader(lclDataUrl, lclMediaUrl);

                // Queries by activity id with no engine context, so download failures are reported
                // through Trace. The culture code is read from the process-wide value set by
                // SetLCLCultureCode.
                XmlNode lclDataNode = assetDownloader.GetXmlNodeFromWebService(null, activityId, contentSetName, LCL_Helpers.getLCLCultureCode(), LCL_WebServiceQueryType.ActivityId);
                // GetXmlNodeFromWebService logs its own details and returns null on any download
                // or parse failure, so null is the only failure signal here.
                if (lclDataNode == null)
                {
                    string msg = string.Format("{0}: Failed to get activity data ID {1} from web service {2}", filename, activityId, lclDataUrl);
                    errorsAndWarningsLog.AppendLine(msg);
                    throw new Exception(msg); // do not attempt to save
                }

                // A null context sends per-asset failure messages to Trace instead of an engine
                // debug print. The assets are written into the root project's variable store and
                // media cache.
                string log = LCL_Helpers.EmbedLclData(null, lclDataNode, mpsMgr.RootProject.VariableStore, mpsMgr.MediaManager, assetDownloader.GetAssetFromWebService);
                errorsAndWarningsLog.AppendLine(log);

                #region Create App Manager, Clean And Save

                // The app manager is built with FakeAppManager and a FakeSplashScreen, whose Show,
                // Close and UpdateStatus do nothing.
                using (FakeAppManager fakeAppMngrUI = new FakeAppManager())
                {
                    AppMngr appMngr = null;

                    #region Try <Create App Manager, Clean And Save> Finally <Shutdown The App Manager>

                    try
                    {
                        appMngr = new PelteMex.AppManager.AppMngr(fakeAppMngrUI, Interfaces.ProductType.Atlas);
                        appMngr.CorrelationId = "99";

                        string errText;
                        appMngr.InitApp(new FakeSplashScreen(), out errText, true);

                        // Cleaning is told to drop assets not on a page and unused cached assets,
                        // and to add missing cached ones. A false result throws with the whole log
                        // so far as the message.
                        if (!mpsMgr.CleanProjectFile(appMngr, removeAssetsNotOnPage: true, removeUnusedCachedAssets: true, addMissingCachedAssets: true))
                        {
                            errorsAndWarningsLog.AppendFormat("CleanProjectFile of file {0} failed.", filename);
                            throw new Exception(errorsAndWarningsLog.ToString()); // do not attempt to save
                        }
                    }
                    finally
                    {
                        // Shutdown runs whether InitApp or cleaning threw, and is skipped only
                        // when the AppMngr constructor itself failed.
                        if (appMngr != null)
                            appMngr.Shutdown();
                    }

                    #endregion
                }

                #endregion

                // Adds the success line only when nothing at all has been appended to the log.
                if (errorsAndWarningsLog.Length == 0)
                    errorsAndWarningsLog.Append("Success - no errors or warnings.");
            }
            finally
            {
                // Runs on every path, including the throws above, so the project is closed whether
                // embedding succeeded or failed.
                mpsMgr.Close();
            }

            #endregion

            return errorsAndWarningsLog.ToString();
        }

        /// <summary>
        /// Parses the XML text and passes its root element to the XmlNode overload. Null or empty
        /// text throws, and malformed XML throws with the parser's message and the full input text.
        /// </summary>
        public static string EmbedLclData(
            string filename,
            string xmlDataNodeAsString,
            String lclMediaUrl)
        {
            if (string.IsNullOrEmpty(xmlDataNodeAsString))
                throw new Exception(string.Format("argument xmlDataNode was null or empty."));

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlDataNodeAsString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("argument xmlDataNode could not be converted to Xml: {0}\r\nData:\r\n{1}", ex.Message, xmlDataNodeAsString));
            }
            // DocumentElement is the root element, so the id scan and the stored lclData variable
            // cover the whole supplied document.
            return LCL_Helpers.EmbedLclData(filename, doc.DocumentElement, lclMediaUrl);
        }

        /// <summary>
        /// Follows the same sequence as the activity-id overload without the web query. The
        /// supplied node is embedded directly, so the downloader gets a null data URL and only its
        /// media requests are used.
        /// </summary>
        public static string EmbedLclData(
            string filename,
            XmlNode xmlDataNode,
            String lclMediaUrl)
        {
            // caution: possible race conditions because we are setting static (process-wide) variable values,
            // so don't run see scripts to update LCL activities (just the master LCL.bpf) concurrently

            StringBuilder errorsAndWarningsLog = new StringBuilder();

            MpsManager mpsMgr = new MpsManager();

            #region Try <full machinery> Finally <Close Project>

            try
            {
                bool readOK = mpsMgr.Open(filename, FileAccess.ReadWrite, true);
                if (!readOK)
                {
                    string msg = string.Format("Could not open .bpf file at path: {0}", filename);
                    errorsAndWarningsLog.AppendLine(msg);
                    throw new Exception(msg); // do not attempt to save
                }

                LclAssetDownloader assetDownloader = new LclAssetDownloader(null, lclMediaUrl);
                string log = LCL_Helpers.EmbedLclData(null, xmlDataNode, mpsMgr.RootProject.VariableStore, mpsMgr.MediaManager, assetDownloader.GetAssetFromWebService);
                errorsAndWarningsLog.AppendLine(log);

                #region Create App Manager, Clean And Save

                using (FakeAppManager fakeAppMngrUI = new FakeAppManager())
                {
                    AppMngr appMngr = null;

                    #region Try <Create App Manager, Clean And Save> Finally <Shutdown The App Manager>

                    try
                    {
                        appMngr = new PelteMex.AppManager.AppMngr(fakeAppMngrUI, Interfaces.ProductType.Atlas);
                        appMngr.CorrelationId = "99";

                        string errText;
                        appMngr.InitApp(new FakeSplashScreen(), out errText, true);

                        if (!mpsMgr.CleanProjectFile(appMngr, removeAssetsNotOnPage: true, removeUnusedCachedAssets: true, addMissingCachedAssets: true))
                        {
                            errorsAndWarningsLog.AppendFormat("CleanProjectFile of file {0} failed.", filename);
                            throw new Exception(errorsAndWarningsLog.ToString()); // do not attempt to save
                        }
                    }
                    finally
                    {
                        if (appMngr != null)
                            appMngr.Shutdown();
                    }

                    #endregion
                }

                #endregion

                if (errorsAndWarningsLog.Length == 0)
                    errorsAndWarningsLog.Append("Success - no errors or warnings.");
            }
            finally
            {
                mpsMgr.Close();
            }

            #endregion

            return errorsAndWarningsLog.ToString();
        }

        /// <summary>
        /// Entry point for script-engine callers. Precondition: context.SharedVariableStore must be
        /// an MpsContext, whose root project store and media cache receive the assets; otherwise
        /// mpsContext is null and the next line throws.
        /// </summary>
        internal static string EmbedLclData(
            AseContext context,
            AseXmlNode nodeToStuff,
            GetAssetBytes getAssetBytes)
        {
            MpsContext mpsContext = context.SharedVariableStore as MpsContext;
            return LCL_Helpers.EmbedLclData(context, (XmlNode)nodeToStuff, mpsContext.RootProject.VariableStore, mpsContext.MediaManager, getAssetBytes);
        }

        /// <summary>
        /// Core routine for all overloads. It collects ids from the XML, fills the symbol, audio
        /// and video tables in that order, then stores the whole node as the "lclData" variable.
        /// Download failures do not stop the run; each one becomes a line in the returned text.
        /// </summary>
        private static string EmbedLclData(
            AseContext context,
            XmlNode nodeToStuff,
            MpsVariableStore variableStore,
            MpsMediaCacheManager mediaCacheManager,
            GetAssetBytes getAssetBytes)
        {
            StringBuilder errorsAndWarningsLog = new StringBuilder();

            List<Int32> symbolIds = new List<Int32>();
            List<Int32> audioIds = new List<Int32>();
            List<Int32> videoIds = new List<Int32>();

            GetAssetsFromNode(nodeToStuff, symbolIds, audioIds, videoIds);

            StuffAsset(context, symbolIds, LCL_AssetType.Symbol, variableStore, mediaCacheManager, getAssetBytes, errorsAndWarningsLog);
            StuffAsset(context, audioIds, LCL_AssetType.Audio, variableStore, mediaCacheManager, getAssetBytes, errorsAndWarningsLog);
            StuffAsset(context, videoIds, LCL_AssetType.Video, variableStore, mediaCacheManager, getAssetBytes, errorsAndWarningsLog);

            // Runs after the tables are filled, so the XML is stored even when some assets failed.
            CreateAndSetUserSavedXmlVariable(variableStore, "lclData", new AseXmlNode(nodeToStuff));

            return errorsAndWarningsLog.ToString();
        }

        /// <summary>
        /// Points the named variable at xmlNode. An existing single-value variable is reused, while
        /// a missing variable or one of another kind is replaced by a new AseSingleVar. A
        /// definition flagged SaveToUser and typed XmlNode is then added, and the value is set on
        /// the store.
        /// </summary>
        private static void CreateAndSetUserSavedXmlVariable(
            MpsVariableStore variableStore,
            string variableName,
            AseXmlNode xmlNode)
        {
            AseVariable aseVar = null;

            AseVarRef varref = variableStore.GetVariable(variableName);
            if (varref != null && (varref.Var is AseSingleVar))
                aseVar = varref.Var as AseSingleVar; // Modify the value of an existing variable with the specified name
            else
                aseVar = new AseSingleVar(); // create a new variable

            aseVar.Value = xmlNode;

            MpsVariable newVariable = new MpsVariable();
            newVariable.Name = variableName;
            newVariable.InitialValue = aseVar;
            newVariable.Flags = MpsVarFlags.SaveToUser;
            newVariable.Type = AseValueType.XmlNode;
            newVariable.Description = "Automatically generated. Do not hand-edit.";

            // The definition's InitialValue and the store's current value are both set to the same
            // aseVar.
            variableStore.AddVariable(newVariable);
            variableStore.SetVariable(variableName, aseVar);
        }

        /// <summary>
        /// Makes sure a table variable holds one row per asset id, downloading only ids that have
        /// no row yet. Rows are keyed by a type prefix plus the id: audio id 42 gives key
        /// "SOUND:42" with starting value "42", which is then replaced by the string the media
        /// cache manager returns. A failed download or an image that cannot be decoded adds no row,
        /// so a later run tries that id again.
        /// </summary>
        private static void StuffAsset(AseContext context, List<Int32> idsToStuff, LCL_AssetType assetType,
            MpsVariableStore variableStore, MpsMediaCacheManager mediaCacheManager, GetAssetBytes getAssetBytes,
            StringBuilder errorsAndWarningsLog)
        {
            string tableName;
            string columnName;
            string assetPrefix;
            AseValueType assetValueType;

            // Only Audio, Symbol and Video are handled; any other type throws before the table is
            // touched.
            switch (assetType)
            {
                case LCL_AssetType.Audio:
                    tableName = @"EmbeddedAudioTable";
                    columnName = @"AudioID";
                    assetPrefix = @"SOUND:";
                    assetValueType = AseValueType.Audio;
                    break;
                case LCL_AssetType.Symbol:
                    tableName = @"EmbeddedSymbolTable";
                    columnName = @"SymbolID";
                    assetPrefix = @"SYM:";
                    assetValueType = AseValueType.Symbol;
                    break;
                case LCL_AssetType.Video:
                    tableName = @"EmbeddedVideoTable";
                    columnName = @"VideoID";
                    assetPrefix = @"VIDEO:";
                    assetValueType = AseValueType.Video;
                    break;
                default:
                    throw new NotImplementedException(@"Unknown AssetType " + assetType.ToString());
            }

            AseTableVar assetTable = null;

            // A missing variable, or one that is not a table, gets a fresh one-column table typed
            // for this asset kind. An existing table keeps its rows, so those ids are skipped
            // below.
            AseVarRef varref = variableStore.GetVariable(tableName);
            if (varref == null || !(varref.Var is AseTableVar))
            {
                assetTable = new AseTableVar();
                assetTable.AddColumn(columnName);

                AseTableColumn column = assetTable.GetColumn(columnName);
                column.ValueType = assetValueType;
                column.Description = "Automatically generated. Do not hand-edit.";
            }
            else
            {
                // Take pre-existing variable, if any (could contain imported assets)
                // note that it doesn't matter if it's MpsMetaDataVariable or MpsVariable here - they both come out as AseTableVar instances
                assetTable = varref.Var as AseTableVar;
            }

            foreach (Int32 assetId in idsToStuff)
            {
                string rowKeyName = assetPrefix + assetId;    // the name (key) of the row we will add
                string rowValue = assetId.ToString();       // the new column value for that row

                // An existing row means the asset is already embedded, so it is neither downloaded
                // nor refreshed.
                AseListVar row = assetTable.GetRow(rowKeyName); // check if it already exists

                if (row == null) // add missing
                {
                    byte[] fileBytes;
                    string fileExtension;
                    // When the callback is LclAssetDownloader.GetAssetFromWebService, a failure
                    // puts its error message in fileExtension, so that message appears in the
                    // extension slot of this log line.
                    if (!getAssetBytes(context, assetType, assetId, out fileBytes, out fileExtension))
                    {
                        errorsAndWarningsLog.AppendFormat("Failed to download asset type {0} with id {1} extension {2} (getAssetBytes returned false)\r\n", assetType, assetId, fileExtension);
                    }
                    else if (fileBytes == null || fileBytes.Length == 0)
                    {
                        // A reported success with no bytes is logged here and is also echoed to
                        // the engine's debug output or Trace, unlike the false-return case above.
                        string msg = string.Format("Failed to download asset type {0} with id {1} extension {2} (getAssetBytes returned 0 bytes)",
                            assetType, assetId, fileExtension);
                        errorsAndWarningsLog.AppendLine(msg);
                        if (context != null)
                            EngineFuncs.DbPrint(context, msg);
                        else
                            Trace.WriteLine(msg);
                    }
                    else // downloaded the asset OK
                    {
                        //type check pass, so try stuff it in variable store ...
                        if (assetType == LCL_AssetType.Audio)
                        {
                            // Audio and video bytes go to the media cache together with the id
                            // text and the detected extension, and the returned string becomes the
                            // row's value.
                            rowValue = mediaCacheManager.CreateLinkedAudioIfNecessary(fileBytes, rowValue, fileExtension);
                        }
                        else if (assetType == LCL_AssetType.Video)
                        {
                            rowValue = mediaCacheManager.CreateLinkedVideoIfNecessary(fileBytes, rowValue, fileExtension);
                        }
                        else if (assetType == LCL_AssetType.Symbol)
                        {
                            try
                            {
                                System.IO.MemoryStream memStream = new System.IO.MemoryStream(fileBytes);
                                // Symbols must decode as a System.Drawing image, and the cache
                                // receives the decoded image rather than the raw bytes.
                                System.Drawing.Image bitmap = System.Drawing.Image.FromStream(memStream);
                                if (bitmap == null)
                                {
                                    string msg = string.Format("Failed to insert asset type {0} with id {1} extension {2} byte count {3} (Image.FromStream() returned null)",
                                        assetType, assetId, fileExtension, fileBytes.Length);
                                    errorsAndWarningsLog.AppendLine(msg);
                                    if (context != null)
                                        EngineFuncs.DbPrint(context, msg);
                                    else
                                        Trace.WriteLine(msg);
                                    // continue skips creating the row, so this id stays missing.
                                    continue; // skip to next asset
                                }

                                rowValue = mediaCacheManager.CreateLinkedSymbolIfNecessary(bitmap, rowValue);
                            }
                            catch (Exception ex)
                            {
                                // Any exception while decoding or caching the image is logged, and
                                // the id is skipped without stopping the other assets.
                                string msg = string.Format("Failed to insert asset type {0} with id {1} extension {2} byte count {3} (Image.FromStream() threw exception {4})",
                                    assetType, assetId, fileExtension, fileBytes.Length, ex.Message);
                                errorsAndWarningsLog.AppendLine(msg);
                                if (context != null)
                                    EngineFuncs.DbPrint(context, msg);
                                else
                                    Trace.WriteLine(msg);
                                continue; // skip to next asset
                            }
                        }

                        // Element 1 of the new row holds the value returned by the cache manager,
                        // and the row is added under the prefixed key.
                        row = new AseListVar(); // new empty row
                        row.SetElement(1, rowValue);

                        assetTable.AddRow(rowKeyName, row);
                    }
                }
            }

            // Registered with Flags None and type Table, unlike lclData, which is SaveToUser. The
            // table is set even when idsToStuff is empty.
            MpsVariable newVariable = new MpsVariable();
            newVariable.Name = tableName;
            newVariable.InitialValue = assetTable;
            newVariable.Description = "Automatically generated. Do not hand-edit.";
            newVariable.Flags = MpsVarFlags.None;
            newVariable.Type = AseValueType.Table;

            variableStore.AddVariable(newVariable);
            variableStore.SetVariable(tableName, assetTable);
        }

        /// <summary>
        /// Collects distinct non-negative integer ids from attributes anywhere in the document:
        /// nine attribute names feed symbols, AudioId feeds audio and VideoId feeds video. Because
        /// each XPath begins with "//", the search starts at the document root rather than only
        /// under rootNode. Values that fail int.TryParse or are negative are dropped and duplicates
        /// removed, so SymbolId="12" and UserSym1="12" give one 12, while "x" and "-3" give
        /// nothing. Ids keep the document order of their first appearance.
        /// </summary>
        private static void GetAssetsFromNode(XmlNode rootNode, List<Int32> symbolIds, List<Int32> audioIds, List<Int32> videoIds)
        {
            /*
             * - Symbols:
             * 
             * 'SymbolId'
             * 'PartnerSymbol'
             * 'UserSymbol'
             * PartnerSym1
             * PartnerSym2
             * PartnerSym3
             * UserSym1
             * UserSym2
             * UserSym3
             * 
             * - Audio
             * 
             * 'AudioId'
             * 
             * - Video
             * 
             * 'VideoId'
             * 
             */
            foreach (XmlNode symbolIdNode in rootNode.SelectNodes(@"//@SymbolId | //@PartnerSymbol | //@UserSymbol | //@PartnerSym1 | //@PartnerSym2 | //@PartnerSym3 | //@UserSym1 | //@UserSym2 | //@UserSym3"))
            {
                int symbolId = 0;
                if (int.TryParse(symbolIdNode.Value, out symbolId) &&
                   symbolId >= 0 &&
                   !symbolIds.Contains(symbolId))
                {
                    symbolIds.Add(symbolId);
                }
            }

            foreach (XmlNode audioIdNode in rootNode.SelectNodes(@"//@AudioId"))
            {
                int audioId = 0;
                if (int.TryParse(audioIdNode.Value, out audioId) &&
                    audioId >= 0 &&
                   !audioIds.Contains(audioId))
                {
                    audioIds.Add(audioId);
                }
            }

            foreach (XmlNode videoIdNode in rootNode.SelectNodes(@"//@VideoId"))
            {
                int videoId = 0;
                if (int.TryParse(videoIdNode.Value, out videoId) &&
                    videoId >= 0 &&
                   !videoIds.Contains(videoId))
                {
                    videoIds.Add(videoId);
                }
            }
        }

        #endregion

        #region Config Accessors

        /// <summary>
        /// You may invoke this to set _lclDataURL globally at runtime, rather than relying on web.config.
        /// </summary>
        public static void SetLclDataUrl(string lclDataUrl)
        {
            // Null or empty input is ignored, which leaves the previous or configured value in
            // place.
            if (!String.IsNullOrEmpty(lclDataUrl))
                _lclDataURL = lclDataUrl;
        }
        /// <summary>
        /// Returns the cached value. On first use it reads the LCL_URL app setting, falls back to a
        /// built-in default URL when that setting is missing or empty, and caches the result either
        /// way.
        /// </summary>
        public static string GetLclDataUrl()
        {
            if (_lclDataURL != null)
                return _lclDataURL;
            _lclDataURL = ConfigurationManager.AppSettings.Get("LCL_URL");

            if (String.IsNullOrEmpty(_lclDataURL))
                _lclDataURL = @"http://203.0.113.10:83";

            return _lclDataURL;
        }

        public static void SetLclMediaUrl(string lclMediaUrl)
        {
            if (!String.IsNullOrEmpty(lclMediaUrl))
                _lclMediaURL = lclMediaUrl;
        }
        /// <summary>
        /// Resolves the data URL first, which also caches it, then uses LCL_MEDIA_URL when that
        /// setting is non-empty and otherwise copies the data URL.
        /// </summary>
        public static string GetLclMediaUrl()
        {
            if (_lclMediaURL != null)
                return _lclMediaURL;

            // if no LCL_MEDIA_URL in webconfig, then look for LCL_URL
            string lclDataUrl = GetLclDataUrl();

            _lclMediaURL = ConfigurationManager.AppSettings.Get("LCL_MEDIA_URL");

            if (String.IsNullOrEmpty(_lclMediaURL))
                _lclMediaURL = lclDataUrl;
            return _lclMediaURL;
        }

        public static void SetLCLCultureCode(string lclCultureCode)
        {
            // Unlike the URL setters, this stores null or empty too, which makes the getter return
            // "en-US" again.
            _lclCultureCode = lclCultureCode;
        }

        public static string getLCLCultureCode()
        {
            if (string.IsNullOrEmpty(_lclCultureCode))
                return "en-US";//This is the case if we are using the LclAssetDownloader from the AppMgr.
            else
                return _lclCultureCode;
        }

        #endregion
    }
}
