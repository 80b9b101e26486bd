/*
 * Downloads LCL data over HTTP. GetXmlNodeFromWebService builds a request-handler URL from the
 * data base URL and parses the reply into an element, and GetAssetFromWebService fetches one
 * asset's bytes from the media base URL and picks a file extension from the reply's content type.
 * Each call creates its own WebDownload with a fixed timeout and disposes it afterwards. Failures
 * inside the request are not rethrown: the methods return null or false and report the URL, any
 * response headers and body, and the error to the engine's debug print when a context is given,
 * else to Trace, and also to the optional log writer.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

using PelteMex.AppManager;
using PelteMex.AseCore.Engine;

namespace PelteMex.AtlasCore.AppManager
{
    public class LclAssetDownloader
    {
        #region fields

        /// <summary>
        /// Request paths are appended with a leading "/". Either base URL may be null when only the
        /// other kind of request is made.
        /// </summary>
        private string _lclDataUrl;
        private string _lclMediaUrl;
        /// <summary>
        /// Optional extra log sink that the downloader writes to but never closes.
        /// </summary>
        private System.IO.TextWriter _logWriter;

        #endregion

        #region ctors

        /// <remarks>Log messages go to System.Diagnostics.Trace rather than a specified log file.</remarks>
        public LclAssetDownloader(string lclDataUrl, string lclMediaUrl)
        {
            _lclDataUrl = lclDataUrl;
            _lclMediaUrl = lclMediaUrl;
            _logWriter = null;
        }

        /// <summary>
        /// Same as the other constructor, plus a writer that receives a copy of every failure
        /// message.
        /// </summary>
        public LclAssetDownloader(string lclDataUrl, string lclMediaUrl, TextWriter logWriter)
        {
            _lclDataUrl = lclDataUrl;
            _lclMediaUrl = lclMediaUrl;
            _logWriter = logWriter;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Matches the GetAssetBytes delegate, which is how LCL_Helpers uses it. The type name is
        /// upper-cased into the query, so Video with id 15 requests
        /// LCLMediaRequestHandler.ashx?Format=VIDEO&amp;ID=15 with a one-minute timeout. Success
        /// returns true with the bytes, which may be empty; failure leaves bytes null and puts the
        /// error message in fileExtension instead of an extension.
        /// </summary>
        public bool GetAssetFromWebService(AseContext context, LCL_AssetType assetType, int assetId, out byte[] bytes, out string fileExtension)
        {
            /*
             * <media url>/LCLMediaRequestHandler.ashx?Format=<ASSET TYPE>&ID=<id>
             */
            string type = assetType.ToString().ToUpperInvariant();
            string url = string.Format("{0}/LCLMediaRequestHandler.ashx?Format={1}&ID={2}",
                _lclMediaUrl, type, assetId);
            WebDownload webClient = new WebDownload(60000); //1 min.

            try
            {
                bytes = webClient.DownloadData(url);

                // The header is compared whole against fixed strings, so a value with parameters,
                // or a missing header, falls through to each type's default extension.
                string contentType = webClient.ResponseHeaders["content-type"];

                if (assetType == LCL_AssetType.Audio)
                    fileExtension = GetAudioExtensionFromContentType(contentType);
                else if (assetType == LCL_AssetType.Video)
                    fileExtension = GetVideoExtensionFromContentType(contentType);
                else if (assetType == LCL_AssetType.Symbol)
                    fileExtension = GetImageExtensionFromContentType(contentType);
                else
                    fileExtension = @".bin";

                return true;
            }
            catch (System.Net.WebException ex)
            {
                StringBuilder headers = new StringBuilder();
                // An error with no response, such as a timeout, has no headers or body to report.
                if (ex.Response == null || ex.Response.Headers == null)
                {
                    headers.AppendLine("No Response Headers");
                }
                else
                {
                    for (int i = 0; i < ex.Response.Headers.Count; i++)
                    {
                        headers.AppendFormat("\t{0} = {1}\r\n", ex.Response.Headers.GetKey(i), ex.Response.Headers.Get(i));
                    }
                }

                string responseStr = string.Empty;
                // The body is read only when the server declared a positive Content-Length; a body
                // of unknown length (-1) is not captured.
                if (ex.Response != null && ex.Response.ContentLength > 0)
                {
                    using (Stream s = ex.Response.GetResponseStream())
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                        {
                            responseStr = sr.ReadToEnd().Trim();
                        }
                    }
                }

                // Closing the error response releases its connection before the message is built.
                if (ex.Response != null)
                    ex.Response.Close();

                string msg = string.Format("LclAssetDownloader.GetAssetFromWebService failed URL: '{0}' Headers:\r\n{1}\r\nResponse:{2}\r\nError: {3}", url, headers, responseStr, ex.Message);
                if (context != null)
                    EngineFuncs.DbPrint(context, msg);
                else
                    System.Diagnostics.Trace.WriteLine(msg);

                if (_logWriter != null)
                    _logWriter.WriteLine(msg);

                bytes = null;
                // Returning the message through fileExtension lets callers that only log the out
                // values still see why the download failed.
                fileExtension = msg;
                return false;
            }
            catch (Exception ex)
            {
                string msg = string.Format("LclAssetDownloader.GetAssetFromWebService failed URL: '{0}' Error: {1}", url, ex.Message);
                if (context != null)
                    EngineFuncs.DbPrint(context, msg);
                else
                    System.Diagnostics.Trace.WriteLine(msg);

                if (_logWriter != null)
                    _logWriter.WriteLine(msg);

                bytes = null;
                fileExtension = msg;
                return false;
            }
            finally
            {
                // Runs after the return value is set, on success and failure alike.
                webClient.Dispose();
            }
        }

        /// <summary>
        /// Maps an exact audio MIME type to an extension. Generic application/octet-stream becomes
        /// .flac, and anything else, including null, yields .wav.
        /// </summary>
        static string GetAudioExtensionFromContentType(string contentType)
        {
            if (string.Equals(contentType, @"audio/wav", StringComparison.OrdinalIgnoreCase))
                return @".wav";

            if (string.Equals(contentType, @"audio/mpeg", StringComparison.OrdinalIgnoreCase))
                return @".mp3";

            if (string.Equals(contentType, @"audio/mp4", StringComparison.OrdinalIgnoreCase))
                return @".mp4";

            if (string.Equals(contentType, @"audio/ogg", StringComparison.OrdinalIgnoreCase))
                return @".ogg";

            if (string.Equals(contentType, @"audio/aiff", StringComparison.OrdinalIgnoreCase))
                return @".aiff";

            if (string.Equals(contentType, @"application/octet-stream", StringComparison.OrdinalIgnoreCase))
                return @".flac";

            return @".wav";
        }

        /// <summary>
        /// Unknown or missing video types default to .m4v.
        /// </summary>
        static string GetVideoExtensionFromContentType(string contentType)
        {
            if (string.Equals(contentType, @"video/mpeg", StringComparison.OrdinalIgnoreCase))
                return @".mpeg";

            if (string.Equals(contentType, @"video/x-m4v", StringComparison.OrdinalIgnoreCase))
                return @".m4v";

            if (string.Equals(contentType, @"video/mp4", StringComparison.OrdinalIgnoreCase))
                return @".mp4";

            if (string.Equals(contentType, @"video/x-msvideo", StringComparison.OrdinalIgnoreCase))
                return @".avi";

            if (string.Equals(contentType, @"video/x-flv", StringComparison.OrdinalIgnoreCase))
                return @".flv";

            return @".m4v";
        }

        /// <summary>
        /// Unknown or missing image types default to .bmp, and JPEG maps to .jpeg, not .jpg.
        /// </summary>
        static string GetImageExtensionFromContentType(string contentType)
        {
            if (string.Equals(contentType, @"image/x-emf", StringComparison.OrdinalIgnoreCase))
                return @".emf";

            if (string.Equals(contentType, @"image/x-wmf", StringComparison.OrdinalIgnoreCase))
                return @".wmf";

            if (string.Equals(contentType, @"image/jpeg", StringComparison.OrdinalIgnoreCase))
                return @".jpeg";

            if (string.Equals(contentType, @"image/png", StringComparison.OrdinalIgnoreCase))
                return @".png";

            if (string.Equals(contentType, @"image/bmp", StringComparison.OrdinalIgnoreCase))
                return @".bmp";

            if (string.Equals(contentType, @"image/tiff", StringComparison.OrdinalIgnoreCase))
                return @".tiff";

            if (string.Equals(contentType, @"image/gif", StringComparison.OrdinalIgnoreCase))
                return @".gif";

            return @".bmp";
        }

        /// <summary>
        /// Builds the handler URL from the query type: ActivityId uses ActivityDataID=, LCLID uses
        /// LCLID=, and ContentSetOnly sends only ContentSetName and ignores the id. ContentSetName
        /// is added to the first two only when non-empty. The culture falls back to
        /// LCL_Helpers.getLCLCultureCode(), so with no content set and nothing configured, activity
        /// 305 is requested as ?ActivityDataID=305&amp;CultureCode=en-US. Returns the document's
        /// root element, or null on any failure.
        /// </summary>
        public XmlNode GetXmlNodeFromWebService(AseContext context,
            int idToRetreive, string contentSetName, string cultureCode, LCL_WebServiceQueryType queryType)
        {
            string url;
            if (queryType == LCL_WebServiceQueryType.ActivityId)
            {
                if (string.IsNullOrEmpty(contentSetName))
                {
                    url = string.Format("{0}/LCLRequestHandler.ashx?ActivityDataID={1}",
                        _lclDataUrl, idToRetreive);
                }
                else
                {
                    url = string.Format("{0}/LCLRequestHandler.ashx?ActivityDataID={1}&ContentSetName={2}",
                        _lclDataUrl, idToRetreive, contentSetName);
                }
            }
            else if (queryType == LCL_WebServiceQueryType.LCLID)
            {
                if (string.IsNullOrEmpty(contentSetName))
                {
                    url = string.Format("{0}/LCLRequestHandler.ashx?LCLID={1}",
                        _lclDataUrl, idToRetreive);
                }
                else
                {
                    url = string.Format("{0}/LCLRequestHandler.ashx?LCLID={1}&ContentSetName={2}",
                        _lclDataUrl, idToRetreive, contentSetName);
                }
            }
            else if (queryType == LCL_WebServiceQueryType.ContentSetOnly)
                url = string.Format("{0}/LCLRequestHandler.ashx?ContentSetName={1}",
                    _lclDataUrl, contentSetName);
            else
                url = null;

            // An unrecognised query type leaves url null, so no culture is appended. The download
            // call inside the try then fails and ends in the general catch with a null result.
            if (!string.IsNullOrEmpty(url))
            {
                string culture = cultureCode;
                if (string.IsNullOrEmpty(cultureCode))
                    culture = LCL_Helpers.getLCLCultureCode();

                url = string.Format(url + "&CultureCode={0}", culture);
            }

            // Four-minute timeout, longer than the one-minute asset downloads, and the cache is
            // bypassed below so each call gets fresh data.
            WebDownload webClient = new WebDownload(240000); // 4 min.
            try
            {
                webClient.Encoding = Encoding.UTF8;

                // bypass cache so we get the latest data for our AATs ...
                webClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);

                string downloadedText = webClient.DownloadString(url);

                // Parsing has its own catch, so a reply that downloaded but is not well-formed XML
                // is logged with the response headers and the raw text.
                try
                {
                    // Comments and insignificant whitespace are skipped, so the returned tree
                    // holds only content nodes.
                    XmlReaderSettings xmlSettings = new XmlReaderSettings();
                    xmlSettings.IgnoreComments = true;
                    xmlSettings.IgnoreWhitespace = true;

                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(downloadedText), xmlSettings))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(reader);

                        // The root element is returned, and its OwnerDocument keeps the whole
                        // parsed document reachable.
                        return doc.DocumentElement;
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder headers = new StringBuilder();
                    if (webClient.ResponseHeaders == null)
                    {
                        headers.AppendLine("No Response Headers");
                    }
                    else
                    {
                        for (int i = 0; i < webClient.ResponseHeaders.Count; i++)
                        {
                            headers.AppendFormat("\t{0} = {1}\r\n", webClient.ResponseHeaders.GetKey(i), webClient.ResponseHeaders.Get(i));
                        }
                    }

                    string msg = string.Format("LclAssetDownloader.GetActivityXmlNodeFromWebService failed parsing response URL: '{0}' Error: {1} Headers:\r\n{2} Response text:\r\n{3}",
                        url, ex.Message, headers, downloadedText);
                    if (context != null)
                        EngineFuncs.DbPrint(context, msg);
                    else
                        System.Diagnostics.Trace.WriteLine(msg);

                    if (_logWriter != null)
                        _logWriter.WriteLine(msg);

                    return null;
                }
            }
            catch (System.Net.WebException ex)
            {
                // Handled like web errors in the asset download: headers and any body of known
                // length are captured, and the response is closed before logging.
                StringBuilder headers = new StringBuilder();
                if (ex.Response == null || ex.Response.Headers == null)
                {
                    headers.AppendLine("No Response Headers");
                }
                else
                {
                    for (int i = 0; i < ex.Response.Headers.Count; i++)
                    {
                        headers.AppendFormat("\t{0} = {1}\r\n", ex.Response.Headers.GetKey(i), ex.Response.Headers.Get(i));
                    }
                }

                string responseStr = string.Empty;
                if (ex.Response != null && ex.Response.ContentLength > 0)
                {
                    using (Stream s = ex.Response.GetResponseStream())
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                        {
                            responseStr = sr.ReadToEnd().Trim();
                        }
                    }
                }

                if (ex.Response != null)
                    ex.Response.Close();

                string msg = string.Format("LclAssetDownloader.GetActivityXmlNodeFromWebService failed URL: '{0}' Headers:\r\n{1}\r\nResponse:{2}\r\nError: {3}", url, headers, responseStr, ex.Message);
                if (context != null)
                    EngineFuncs.DbPrint(context, msg);
                else
                    System.Diagnostics.Trace.WriteLine(msg);

                if (_logWriter != null)
                    _logWriter.WriteLine(msg);

                return null;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with just the URL and the exception message,
                // including a null url.
                string msg = string.Format("LclAssetDownloader.GetActivityXmlNodeFromWebService failed URL: '{0}' Error: {1}", url, ex.Message);
                if (context != null)
                    EngineFuncs.DbPrint(context, msg);
                else
                    System.Diagnostics.Trace.WriteLine(msg);

                if (_logWriter != null)
                    _logWriter.WriteLine(msg);

                return null;
            }
            finally
            {
                // The client is disposed on every path, including the early returns inside the
                // try.
                webClient.Dispose();
            }
        }

        #endregion
    }
}
