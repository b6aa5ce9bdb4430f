// Stand-in for the update server that SoftPublishVersionRestProxy asks (the real one can't be had here).
// It serves the releases that a folder holds, computed from its files:
//   <releases>/<productId>/<version>.zip  a release package
//   <releases>/<productId>/<version>.json what its publisher sets: title, content, lowestRevitVersion2Support,
//                                         highestRevitVersion2Support, winPlatform2Support
// Reports of installs and updates are appended to <releases>/reports.log.
// Start: mono UpdateServer.exe <releases-folder> <prefix>, with a prefix such as http://127.0.0.1:8080/
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using HWInstallProcess.api.bean;
using Newtonsoft.Json;

namespace UpdateServer
{
    public class UpdateServer
    {
        private readonly string _releasesPath;
        private readonly string _prefix;
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _reportLock = new object();

        public UpdateServer(string releasesPath, string prefix)
        {
            _releasesPath = releasesPath;
            _prefix = prefix;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: mono UpdateServer.exe <releases-folder> <prefix>");
                return;
            }
            new UpdateServer(args[0], args[1]).Start();
            Console.WriteLine("Update server at " + args[1] + ", releases from " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            Thread thread = new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(p => Handle(context));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string action = parts.Length >= 2 && parts[0] == "common" ? parts[1] : "";
            string contentType = "application/json; charset=utf-8";
            byte[] body = null;
            if (action == "softPublishVersion" && parts.Length == 6)
            {
                body = Json(GetNewestRelease(parts[2], parts[3]));
            }
            else if (action == "URL4DownloadSoftPublishVersion" && parts.Length == 2)
            {
                string fileKey = context.Request.QueryString["fileKey"] ?? "";
                string url = FindReleaseZip(fileKey) != null ? _prefix + "download/" + fileKey : "";
                body = Json(new Result4ReturnString() { str = url });
            }
            else if (action == "reportInstallClient" && parts.Length == 5
                || action == "reportUpdateClient" && parts.Length == 6)
            {
                lock (_reportLock)
                {
                    File.AppendAllText(Path.Combine(_releasesPath, "reports.log"), string.Join("\t", parts.Skip(1)) + "\n");
                }
                body = Json(new Result4ReturnString() { str = "ok" });
            }
            else if (parts[0] == "download")
            {
                string zipPath = FindReleaseZip(string.Join("/", parts.Skip(1)));
                if (zipPath != null)
                {
                    body = File.ReadAllBytes(zipPath);
                    contentType = "application/zip";
                }
            }

            if (body == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static byte[] Json(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// The releases of a product, keyed by file key "&lt;productId&gt;/&lt;version&gt;.zip", with their versions.
        /// </summary>
        private Dictionary<string, Version> GetReleases(string productId)
        {
            Dictionary<string, Version> releases = new Dictionary<string, Version>();
            string productPath = Path.Combine(_releasesPath, productId);
            if (!Directory.Exists(productPath))
            {
                return releases;
            }
            foreach (string zipPath in Directory.GetFiles(productPath, "*.zip"))
            {
                Version version;
                if (Version.TryParse(Path.GetFileNameWithoutExtension(zipPath), out version))
                {
                    releases.Add(productId + "/" + Path.GetFileName(zipPath), version);
                }
            }
            return releases;
        }

        private string FindReleaseZip(string fileKey)
        {
            string productId = fileKey.Split('/')[0];
            return GetReleases(productId).ContainsKey(fileKey) ? Path.Combine(_releasesPath, fileKey) : null;
        }

        /// <summary>
        /// The newest release of the product above version2Get, or null when there is none.
        /// </summary>
        private SoftPublishVersionInfo GetNewestRelease(string productId, string version2Get)
        {
            Version current;
            if (!Version.TryParse(version2Get, out current))
            {
                current = new Version(0, 0);
            }
            KeyValuePair<string, Version> newest = GetReleases(productId)
                .Where(p => p.Value > current)
                .OrderByDescending(p => p.Value)
                .FirstOrDefault();
            if (newest.Key == null)
            {
                return null;
            }

            string zipPath = Path.Combine(_releasesPath, newest.Key);
            string jsonPath = Path.ChangeExtension(zipPath, ".json");
            SoftPublishVersionInfo info = File.Exists(jsonPath)
                ? JsonConvert.DeserializeObject<SoftPublishVersionInfo>(File.ReadAllText(jsonPath, Encoding.UTF8))
                : null;
            info = info ?? new SoftPublishVersionInfo();
            info.version = Path.GetFileNameWithoutExtension(zipPath);
            info.fileKey = newest.Key;
            info.fileSize = new FileInfo(zipPath).Length;
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(zipPath))
            {
                info.fileHash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
            }
            return info;
        }
    }
}
