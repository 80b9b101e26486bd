// Stand-in for the online activity services' storage (the server side src/Services talks to): the signed-in
// account, its folders and activities, uploads waiting for conversion, converted downloads and
// issued tokens. Everything lives in one folder: store.json for the records, activities/ for the
// activity files, uploads/ for received uploads and blobs/ for the converted downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace PelteMex.Stubs.BmoOnline
{
    /// <summary>
    /// Keeps every record in one Data object, which is loaded from store.json when that file exists
    /// and is otherwise seeded with a generated account, a new RSA signing key and the root folder.
    /// Folders and activities draw their ids from the single NextId counter, so the two kinds never
    /// share an id. Each method that changes records locks the store and rewrites all of store.json
    /// through Save. Convert returns an unknown or already converted upload untouched. A token is
    /// valid only for its own kind, refresh or not, and until its UTC expiry.
    /// </summary>
    public class BmoOnlineStore
    {
        public const string RootFolderName = "My Evnelia";

        public class FolderRecord { public long Id; public string Name; public long? ParentId; }
        public class ActivityRecord { public long Id; public string Name; public long FolderId; public long ServerTicks; public string BlobSig; }
        public class UploadRecord { public string FileId; public long? ActivityId; public string Name; public long? FolderId; public long ServerTicks; public string Received; public bool Converted; }
        public class TokenRecord { public string Value; public bool Refresh; public long ExpiresUtcTicks; }

        public class Data
        {
            public string SsoGuid, Login, FirstName, LastName, Email, SigningKey;
            public long BmoUserId, NextId = 1;
            public List<FolderRecord> Folders = new List<FolderRecord>();
            public List<ActivityRecord> Activities = new List<ActivityRecord>();
            public List<UploadRecord> Uploads = new List<UploadRecord>();
            public List<TokenRecord> Tokens = new List<TokenRecord>();
        }

        private readonly string directory;
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public Data Records { get; }

        /// <summary>
        /// Opens the store in the folder, or starts one there with a new account holding only the
        /// root folder.
        /// </summary>
        public BmoOnlineStore(string directory)
        {
            this.directory = directory;
            foreach (var sub in new[] { "activities", "uploads", "blobs", "updates" })
            {
                Directory.CreateDirectory(Path.Combine(directory, sub));
            }
            string file = Path.Combine(directory, "store.json");
            if (File.Exists(file))
            {
                Records = serializer.Deserialize<Data>(File.ReadAllText(file));
                return;
            }
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                Records = new Data
                {
                    SsoGuid = Guid.NewGuid().ToString(),
                    BmoUserId = new Random().Next(1000, 1000000),
                    Login = "designer",
                    FirstName = "Dana",
                    LastName = "Designer",
                    Email = "designer@example.org",
                    SigningKey = rsa.ToXmlString(true)
                };
            }
            AddFolder(RootFolderName, null);
        }

        public string UpdatesDirectory => Path.Combine(directory, "updates");

        public FolderRecord Root => Records.Folders.First(f => f.ParentId == null);

        public void Save()
        {
            File.WriteAllText(Path.Combine(directory, "store.json"), serializer.Serialize(Records));
        }

        public string ActivityFile(long id) => Path.Combine(directory, "activities", id + ".bpf");
        public string UploadFile(string fileId) => Path.Combine(directory, "uploads", fileId + ".bpf");
        public string BlobFile(long id) => Path.Combine(directory, "blobs", id + ".bpf");

        public long AddFolder(string name, long? parentId)
        {
            lock (this)
            {
                var folder = new FolderRecord { Id = Records.NextId++, Name = name, ParentId = parentId };
                Records.Folders.Add(folder);
                Save();
                return folder.Id;
            }
        }

        /// <summary>
        /// Stores an activity as the service does after a conversion; the time is the server's.
        /// </summary>
        public long AddActivity(string name, long folderId, byte[] content, DateTime serverTime)
        {
            lock (this)
            {
                var activity = new ActivityRecord { Id = Records.NextId++, Name = name, FolderId = folderId, ServerTicks = serverTime.Ticks };
                File.WriteAllBytes(ActivityFile(activity.Id), content);
                Records.Activities.Add(activity);
                Save();
                return activity.Id;
            }
        }

        /// <summary>
        /// Turns a received upload into an activity: a new one, or a new version of the one it
        /// replaces. A converted download made from the older version is dropped.
        /// </summary>
        public UploadRecord Convert(string fileId)
        {
            lock (this)
            {
                var upload = Records.Uploads.FirstOrDefault(u => u.FileId == fileId);
                if (upload == null || upload.Converted)
                {
                    return upload;
                }
                var activity = Records.Activities.FirstOrDefault(a => a.Id == upload.ActivityId);
                if (activity == null)
                {
                    activity = new ActivityRecord { Id = Records.NextId++, FolderId = upload.FolderId ?? Root.Id };
                    Records.Activities.Add(activity);
                }
                activity.Name = upload.Name;
                activity.ServerTicks = upload.ServerTicks;
                activity.BlobSig = null;
                File.Delete(BlobFile(activity.Id));
                File.Copy(UploadFile(fileId), ActivityFile(activity.Id), true);
                File.Delete(UploadFile(fileId));
                upload.ActivityId = activity.Id;
                upload.Converted = true;
                Save();
                return upload;
            }
        }

        public string IssueToken(bool refresh, TimeSpan lifetime)
        {
            lock (this)
            {
                var bytes = new byte[32];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(bytes);
                }
                var token = new TokenRecord { Value = BmoOnlineServer.Base64Url(bytes), Refresh = refresh, ExpiresUtcTicks = DateTime.UtcNow.Add(lifetime).Ticks };
                Records.Tokens.Add(token);
                Save();
                return token.Value;
            }
        }

        public bool IsValidToken(string value, bool refresh)
        {
            lock (this)
            {
                return Records.Tokens.Any(t => t.Value == value && t.Refresh == refresh && t.ExpiresUtcTicks > DateTime.UtcNow.Ticks);
            }
        }

        public void RevokeToken(string value)
        {
            lock (this)
            {
                Records.Tokens.RemoveAll(t => t.Value == value);
                Save();
            }
        }

        public void RevokeAllTokens()
        {
            lock (this)
            {
                Records.Tokens.Clear();
                Save();
            }
        }
    }
}
