// Stand-in, on loopback, for the online services that src/Services talks to: the master service (health and
// the sign-in account's site lookups), a site's activity service (user, folders, activities, upload
// with conversion status, download conversion), the blob store behind its SAS download links, and
// the software/symbol update service. It does their work on the files of a BmoOnlineStore.
// The OpenID Connect sign-in server it also answers (BmoOnlineServer.SignIn.cs) is a plain
// stand-in: it signs in its one account without asking.
// Its address is the one the settings give (App.config); the tests start it themselves, and
// README tells how to start it beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace PelteMex.Stubs.BmoOnline
{
    public partial class BmoOnlineServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public BmoOnlineStore Store { get; }

        /// <summary>Ends with a slash, e.g. http://localhost:47392/.</summary>
        public string BaseUrl { get; }

        /// <summary>The server's times are US Eastern, as the services' clients expect.</summary>
        public static TimeZoneInfo ServerZone => TimeZoneInfo.FindSystemTimeZoneById("US Eastern Standard Time");

        public BmoOnlineServer(string baseUrl, string dataDirectory)
        {
            BaseUrl = baseUrl.TrimEnd('/') + "/";
            Store = new BmoOnlineStore(dataDirectory);
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            Listen();
        }

        public void Stop()
        {
            listener.Close();
        }

        private async void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                switch (path[0])
                {
                    case "master": Master(context, path); break;
                    case "identity": SignIn(context, path); break;
                    case "site": Site(context, path); break;
                    case "blob": Blob(context, path); break;
                    case "updates": Updates(context, path); break;
                    default: Status(context, 404); break;
                }
            }
            catch (Exception ex)
            {
                Status(context, 500, ex.Message);
            }
        }

        #region Master service

        private void Master(HttpListenerContext context, string[] path)
        {
            var account = Store.Records;
            if (path.Length == 2 && path[1] == "health")
            {
                Json(context, new Dictionary<string, object> { { "executionTime", DateTime.UtcNow.ToString("o") } });
            }
            else if (path.Length == 4 && path[1] == "sso" && path[3] == "sites")
            {
                // A sign-in id that is not this store's account has no site.
                var sites = new List<object>();
                if (path[2] == account.SsoGuid)
                {
                    sites.Add(new Dictionary<string, object> { { "id", account.SsoGuid }, { "siteID", 1 } });
                }
                Json(context, sites);
            }
            else if (path.Length == 4 && path[1] == "sites" && path[3] == "endpoints" && path[2] == "1")
            {
                Json(context, new[] { new Dictionary<string, object> { { "id", 1 }, { "endpoint", BaseUrl + "site/1/" } } });
            }
            else
            {
                Status(context, 404);
            }
        }

        #endregion

        #region Site (activity) service

        private void Site(HttpListenerContext context, string[] path)
        {
            if (path.Length < 3 || path[1] != "1")
            {
                Status(context, 404);
                return;
            }
            string method = context.Request.HttpMethod;
            if (path[2] == "health")
            {
                Json(context, new Dictionary<string, object> { { "executionTime", DateTime.UtcNow.ToString("o") } });
                return;
            }
            var auth = context.Request.Headers["Authorization"] ?? string.Empty;
            if (!auth.StartsWith("Bearer ") || !Store.IsValidToken(auth.Substring(7), false))
            {
                Status(context, 401);
                return;
            }

            lock (Store)
            {
                if (path.Length == 3 && path[2] == "user")
                {
                    var a = Store.Records;
                    Json(context, new Dictionary<string, object>
                    {
                        { "bmo_id", a.BmoUserId }, { "login", a.Login }, { "first_name", a.FirstName },
                        { "last_name", a.LastName }, { "email", a.Email }, { "isAdmin", "false" }
                    });
                }
                else if (path.Length == 3 && path[2] == "folders")
                {
                    Json(context, new Dictionary<string, object> { { "folders", Store.Records.Folders.Select(FolderJson).ToList() } });
                }
                else if (path.Length == 3 && path[2] == "activities" && method == "GET")
                {
                    Json(context, new Dictionary<string, object> { { "activities", Store.Records.Activities.Select(ActivityJson).ToList() } });
                }
                else if (path[2] == "activities" && (method == "POST" && path.Length == 3 || method == "PUT" && path.Length == 4))
                {
                    Upload(context, path.Length == 4 ? long.Parse(path[3]) : null);
                }
                else if (path.Length == 5 && path[2] == "activities" && path[4] == "download")
                {
                    Download(context, long.Parse(path[3]), method);
                }
                else if (path.Length == 5 && path[2] == "activities" && path[4] == "conversion")
                {
                    DownloadConversion(context, long.Parse(path[3]), method);
                }
                else if (path.Length == 5 && path[2] == "uploads" && path[4] == "status")
                {
                    UploadConversion(context, path[3]);
                }
                else
                {
                    Status(context, 404);
                }
            }
        }

        private Dictionary<string, object> FolderJson(BmoOnlineStore.FolderRecord folder)
        {
            return new Dictionary<string, object>
            {
                { "id", folder.Id }, { "name", folder.Name }, { "parentFolderId", folder.ParentId },
                { "parentFolderName", Store.Records.Folders.FirstOrDefault(f => f.Id == folder.ParentId)?.Name }
            };
        }

        private Dictionary<string, object> ActivityJson(BmoOnlineStore.ActivityRecord activity)
        {
            return new Dictionary<string, object>
            {
                { "id", activity.Id }, { "name", activity.Name },
                { "lastUpdated", new DateTime(activity.ServerTicks).ToString("yyyy-MM-dd'T'HH:mm:ss.fff") },
                { "parentFolderId", activity.FolderId },
                { "parentFolderName", Store.Records.Folders.FirstOrDefault(f => f.Id == activity.FolderId)?.Name }
            };
        }

        /// <summary>
        /// Receives an activity file (multipart form) to convert: a new activity, or with an id a
        /// new version of that activity.
        /// </summary>
        private void Upload(HttpListenerContext context, long? activityId)
        {
            if (activityId.HasValue && !Store.Records.Activities.Any(a => a.Id == activityId))
            {
                Status(context, 404);
                return;
            }
            var form = Multipart.Read(context.Request);
            byte[] file;
            if (!form.Files.TryGetValue("uploadFile", out file) || !form.Fields.ContainsKey("activityName") || !form.Fields.ContainsKey("updatetime"))
            {
                Status(context, 400);
                return;
            }
            string folder;
            var upload = new BmoOnlineStore.UploadRecord
            {
                FileId = Guid.NewGuid().ToString("N"),
                ActivityId = activityId,
                Name = Path.GetFileNameWithoutExtension(form.Fields["activityName"]),
                FolderId = form.Fields.TryGetValue("folderId", out folder) ? long.Parse(folder) : null,
                ServerTicks = long.Parse(form.Fields["updatetime"]),
                Received = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, ServerZone).ToString("yyyy-MM-dd'T'HH:mm:ss.fff")
            };
            File.WriteAllBytes(Store.UploadFile(upload.FileId), file);
            Store.Records.Uploads.Add(upload);
            Store.Save();
            Json(context, new Dictionary<string, object>
            {
                { "fileName", form.FileNames["uploadFile"] }, { "activityName", form.Fields["activityName"] },
                { "fileId", upload.FileId }, { "links", new object[0] }
            });
        }

        /// <summary>
        /// The conversion of an upload runs when its status is first asked for.
        /// </summary>
        private void UploadConversion(HttpListenerContext context, string fileId)
        {
            var upload = Store.Convert(fileId);
            if (upload == null)
            {
                Status(context, 404);
                return;
            }
            Json(context, new Dictionary<string, object>
            {
                { "fileID", upload.FileId }, { "task", "Convert" }, { "message", "Completed" }, { "value", "100" },
                { "error", false }, { "received", upload.Received }, { "activityId", upload.ActivityId }
            });
        }

        /// <summary>
        /// GET tells whether the activity's download is ready (with its SAS link); DELETE drops
        /// the converted download.
        /// </summary>
        private void Download(HttpListenerContext context, long id, string method)
        {
            var activity = Store.Records.Activities.FirstOrDefault(a => a.Id == id);
            if (activity == null)
            {
                Status(context, 404);
                return;
            }
            if (method == "DELETE")
            {
                activity.BlobSig = null;
                File.Delete(Store.BlobFile(id));
                Store.Save();
                Json(context, new Dictionary<string, object> { { "status", "Deleted" }, { "progress", 0 } });
                return;
            }
            Json(context, DownloadStatus(activity) ?? new Dictionary<string, object> { { "status", "NotStarted" }, { "progress", 0 } });
        }

        /// <summary>
        /// POST converts the activity for download (a copy in the blob store with a new SAS
        /// signature); GET reports that conversion, 404 while there is none.
        /// </summary>
        private void DownloadConversion(HttpListenerContext context, long id, string method)
        {
            var activity = Store.Records.Activities.FirstOrDefault(a => a.Id == id);
            if (activity == null)
            {
                Status(context, 404);
                return;
            }
            if (method == "POST")
            {
                if (activity.BlobSig == null)
                {
                    File.Copy(Store.ActivityFile(id), Store.BlobFile(id), true);
                    activity.BlobSig = Base64Url(Guid.NewGuid().ToByteArray());
                    Store.Save();
                }
                Json(context, new Dictionary<string, object> { { "id", id } });
                return;
            }
            var status = DownloadStatus(activity);
            if (status == null)
            {
                Status(context, 404);
                return;
            }
            Json(context, status);
        }

        private Dictionary<string, object> DownloadStatus(BmoOnlineStore.ActivityRecord activity)
        {
            if (activity.BlobSig == null)
            {
                return null;
            }
            return new Dictionary<string, object>
            {
                { "status", "Completed" }, { "progress", 100 },
                { "sasUri", BaseUrl + "blob/activities/" + activity.Id + ".bpf?sv=2018-03-28&sr=b&sp=r&sig=" + activity.BlobSig }
            };
        }

        #endregion

        #region Blob store

        /// <summary>
        /// Serves a converted download to the holder of its SAS signature (HEAD and GET, with
        /// ranges), as a block blob.
        /// </summary>
        private void Blob(HttpListenerContext context, string[] path)
        {
            long id;
            var activity = path.Length == 3 && path[1] == "activities" && long.TryParse(Path.GetFileNameWithoutExtension(path[2]), out id)
                ? Store.Records.Activities.FirstOrDefault(a => a.Id == id) : null;
            // Azure Storage treats sig as an HMAC-SHA256 over the link's other SAS fields, made
            // with the account key, and refuses a link whose fields do not match it. Here sig is
            // only compared as a plain string with the one kept for the activity, and sv, sr and
            // sp are never read.
            if (activity == null || activity.BlobSig == null || context.Request.QueryString["sig"] != activity.BlobSig)
            {
                Status(context, activity == null ? 404 : 403);
                return;
            }
            var file = new FileInfo(Store.BlobFile(activity.Id));
            byte[] content = File.ReadAllBytes(file.FullName);
            var response = context.Response;
            response.ContentType = "application/octet-stream";
            response.Headers["ETag"] = "\"0x" + file.LastWriteTimeUtc.Ticks.ToString("X") + "\"";
            response.Headers["Last-Modified"] = file.LastWriteTimeUtc.ToString("R");
            response.Headers["x-ms-creation-time"] = file.CreationTimeUtc.ToString("R");
            response.Headers["x-ms-blob-type"] = "BlockBlob";
            response.Headers["x-ms-version"] = "2018-03-28";
            response.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
            response.Headers["Accept-Ranges"] = "bytes";

            long start = 0, end = content.Length - 1;
            string range = context.Request.Headers["x-ms-range"] ?? context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                var parts = range.Substring(6).Split('-');
                // Azure Storage answers 416 for a range that starts at or past the blob's end.
                // Here a start equal to the length gives an empty 206 answer, and a larger start
                // makes the write below throw, which Handle answers with a 500.
                start = long.Parse(parts[0]);
                if (parts[1].Length > 0)
                {
                    end = Math.Min(end, long.Parse(parts[1]));
                }
                response.StatusCode = 206;
                response.Headers["Content-Range"] = "bytes " + start + "-" + end + "/" + content.Length;
            }
            long length = Math.Max(0, end - start + 1);
            response.ContentLength64 = length;
            if (context.Request.HttpMethod != "HEAD")
            {
                response.OutputStream.Write(content, (int)start, (int)length);
            }
            response.Close();
        }

        #endregion

        #region Update service

        /// <summary>
        /// Answers from updates/&lt;product&gt;.json (software) or updates/&lt;product&gt;-&lt;type&gt;.json
        /// (symbols), each naming its version and a zip kept in updates/; the zips are served too.
        /// </summary>
        private void Updates(HttpListenerContext context, string[] path)
        {
            var query = context.Request.QueryString;
            string name = null;
            if (path.Length == 2 && path[1] == "software")
            {
                name = query["product"] + ".json";
            }
            else if (path.Length == 2 && path[1] == "symbols")
            {
                name = query["product"] + "-" + query["type"] + ".json";
            }
            else if (path.Length == 3 && path[1] == "files")
            {
                string zip = Path.Combine(Store.UpdatesDirectory, Path.GetFileName(path[2]));
                if (!File.Exists(zip))
                {
                    Status(context, 404);
                    return;
                }
                byte[] bytes = File.ReadAllBytes(zip);
                context.Response.ContentType = "application/zip";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                return;
            }
            string info = name == null ? null : Path.Combine(Store.UpdatesDirectory, Path.GetFileName(name));
            if (info == null || !File.Exists(info))
            {
                Status(context, 404);
                return;
            }
            var version = serializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(info));
            version["latestProductDownloadURL"] = BaseUrl + "updates/files/" + Uri.EscapeDataString((string)version["file"]);
            version.Remove("file");
            version["cultureCode"] = query["culture"];
            Json(context, version);
        }

        #endregion

        #region HTTP helpers

        private void Json(HttpListenerContext context, object value)
        {
            byte[] body = Encoding.UTF8.GetBytes(serializer.Serialize(value));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static void Status(HttpListenerContext context, int code, string text = null)
        {
            context.Response.StatusCode = code;
            byte[] body = Encoding.UTF8.GetBytes(text ?? string.Empty);
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static void Redirect(HttpListenerContext context, string url)
        {
            context.Response.StatusCode = 302;
            context.Response.RedirectLocation = url;
            context.Response.ContentLength64 = 0;
            context.Response.Close();
        }

        internal static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// A multipart/form-data body split into its text fields and files.
        /// </summary>
        private class Multipart
        {
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public Dictionary<string, string> FileNames = new Dictionary<string, string>();

            public static Multipart Read(HttpListenerRequest request)
            {
                var result = new Multipart();
                string boundary = "--" + request.ContentType.Split(';').Select(p => p.Trim())
                    .First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                var latin1 = Encoding.GetEncoding("ISO-8859-1");
                string text = latin1.GetString(body);
                int position = text.IndexOf(boundary, StringComparison.Ordinal);
                while (position >= 0)
                {
                    int headerStart = position + boundary.Length + 2;
                    int next = text.IndexOf("\r\n" + boundary, headerStart, StringComparison.Ordinal);
                    if (next < 0 || text.Substring(position + boundary.Length, 2) == "--")
                    {
                        break;
                    }
                    int headerEnd = text.IndexOf("\r\n\r\n", headerStart, StringComparison.Ordinal);
                    string headers = text.Substring(headerStart, headerEnd - headerStart);
                    string name = Parameter(headers, "name");
                    string fileName = Parameter(headers, "filename");
                    byte[] content = new byte[next - headerEnd - 4];
                    Array.Copy(body, headerEnd + 4, content, 0, content.Length);
                    if (fileName != null)
                    {
                        result.Files[name] = content;
                        result.FileNames[name] = fileName;
                    }
                    else
                    {
                        result.Fields[name] = Encoding.UTF8.GetString(content);
                    }
                    position = next + 2;
                }
                return result;
            }

            private static string Parameter(string headers, string key)
            {
                foreach (var part in headers.Split(';', '\r', '\n').Select(p => p.Trim()))
                {
                    if (part.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    {
                        return part.Substring(key.Length + 1).Trim('"');
                    }
                }
                return null;
            }
        }

        #endregion
    }
}
