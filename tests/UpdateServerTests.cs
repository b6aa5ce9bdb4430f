/*
 * Runs a local update server over a temporary releases folder holding two releases for product 3
 * and one for product 2, and points the REST proxy's static domain at it. The tests then drive the
 * client's install path end to end: ask for the newest release, turn its file key into a download
 * URL, download the zip and unpack it into numbered folders. Other tests check that unusable
 * products and unknown file keys are refused. They also check that install and update reports
 * reach the server as tab-separated lines in reports.log. Dispose stops the server before the
 * folders are disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HWCommonTool.CommonUtil;
using HWInstallProcess;
using HWInstallProcess.api.rest;
using Xunit;

namespace TalnoRix.Tests
{
    /// <summary>
    /// Runs the update-server stand-in on a free loopback port over a releases folder of the test's own.
    /// </summary>
    public class UpdateServerTests : IDisposable
    {
        /// <summary>
        /// Every folder the tests make goes through this, and it is disposed in Dispose after the
        /// server has stopped.
        /// </summary>
        private readonly CommonDataFolders _folders = new CommonDataFolders();
        private readonly string _releases;
        private readonly string _prefix;
        private readonly UpdateServer.UpdateServer _server;
        private readonly byte[] _mepZip;

        public UpdateServerTests()
        {
            // With no default proxy, requests to the loopback address go straight to the local
            // server and not through a system proxy.
            WebRequest.DefaultWebProxy = null;
            _releases = _folders.MakeTemp();
            // Port 0 lets the OS pick a free port. The probe stops right away so the server can
            // bind that port under _prefix.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _prefix = "http://127.0.0.1:" + port + "/";
            _server = new UpdateServer.UpdateServer(_releases, _prefix);
            _server.Start();
            // The REST proxy reads its host from this static field as host:port with no scheme, so
            // every test in the class sends its calls to this server.
            SoftPublishVersionRestProxy._serverDomainName = "127.0.0.1:" + port;

            // Has one entry at the root and one under "2019". Later the test compares the
            // downloaded bytes, the size and the MD5 hash against this array.
            _mepZip = MakeZip("TransMasterEntry4E.dll", "2019/TransMasterEntry4E.dll");
            // Product 3 gets both 2.0.0 and 2.1.0, so the install test expects the newer 2.1.0
            // along with the 2018–2020 range, content and platform from its json.
            AddRelease(3, "2.0.0", MakeZip("old.dll"), "{\"lowestRevitVersion2Support\":\"2016\",\"highestRevitVersion2Support\":\"2019\"}");
            AddRelease(3, "2.1.0", _mepZip,
                "{\"title\":\"机电2.1\",\"content\":\"<p>新功能</p>\",\"lowestRevitVersion2Support\":\"2018\",\"highestRevitVersion2Support\":\"2020\",\"winPlatform2Support\":\"64\"}");
            AddRelease(2, "3.1.0", MakeZip("TransMasterEntry.dll"), "{\"title\":\"建筑3.1\"}");
        }

        /// <summary>
        /// Each entry holds its own name as text. The archive is disposed before ToArray, because
        /// ZipArchive writes its central directory only on dispose.
        /// </summary>
        private static byte[] MakeZip(params string[] entries)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(memory, ZipArchiveMode.Create))
                {
                    foreach (string entry in entries)
                    {
                        using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                        {
                            writer.Write(entry);
                        }
                    }
                }
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Each release is a version.zip plus a version.json in a folder named by the product id
        /// under _releases.
        /// </summary>
        private void AddRelease(int productId, string version, byte[] zip, string json)
        {
            string productFolder = _folders.Make(_releases, productId.ToString());
            File.WriteAllBytes(Path.Combine(productFolder, version + ".zip"), zip);
            File.WriteAllText(Path.Combine(productFolder, version + ".json"), json, Encoding.UTF8);
        }

        public void Dispose()
        {
            _server.Stop();
            _folders.Dispose();
        }

        [Fact]
        public void InstallFetchesDownloadsAndUnpacksTheNewestRelease()
        {
            // A 2019 addin for product 3 that points at a dll two levels inside a "V2.0" folder.
            // PreparInstallInfo should report exactly one local version, rooted at that folder.
            CommonDataFolders.WriteAddin(Path.Combine(_folders.Make(CommonDataFolders.AddinsPath, "2019"), "mep.addin"),
                HWInstallTool.ValidProductInfo[3].Item2, Path.Combine(_releases, "建模大师（机电）V2.0", "2019", "TransMasterEntry4E.dll"));
            List<ClientVersionInfo> oldVersions = new List<ClientVersionInfo>();
            NewVersionInfo newVersion = new NewVersionInfo();

            Assert.True(InstallProcess.PreparInstallInfo(3, "", oldVersions, newVersion));
            Assert.Equal(Path.Combine(_releases, "建模大师（机电）V2.0"), Assert.Single(oldVersions)._rootPath);
            Assert.Equal("建模大师（机电）", newVersion._productName);
            Assert.Equal("2.1.0", newVersion._versionName);
            Assert.Equal("<p>新功能</p>", newVersion._applyContent);
            Assert.Equal(2018, newVersion._minRevitVersion);
            Assert.Equal(2020, newVersion._maxRevitVersion);
            Assert.Equal(_mepZip.Length, newVersion._fileSize);
            // The file key takes the form productId/version.zip, and ApplyDownloadUrl turns it
            // into _prefix + "download/" + key.
            Assert.Equal("3/2.1.0.zip", newVersion._applyFileKey);
            using (MD5 md5 = MD5.Create())
            {
                // The expected hash is the MD5 of the zip as lowercase hex with the dashes
                // removed.
                Assert.Equal(BitConverter.ToString(md5.ComputeHash(_mepZip)).Replace("-", "").ToLower(), newVersion._applyFileHash);
            }

            InstallVersionInfo install = new InstallVersionInfo(3) { _newVersion = newVersion, _localVersions = oldVersions };
            List<InstallVersionInfo> allInstallInfos = new List<InstallVersionInfo>() { install };
            HWInstallNetService.ApplyDownloadUrl(allInstallInfos);
            Assert.Equal(_prefix + "download/3/2.1.0.zip", newVersion._applyVersionUrl);

            ManualResetEventSlim finished = new ManualResetEventSlim();
            // The callback signals once downloaded bytes equal the total. The 30-second wait makes
            // a stalled download fail the test instead of hanging it.
            HWInstallNetService.DownloadFiles(allInstallInfos, (infos, downloadSize, totalSize, speed, remainTime) =>
            {
                if (downloadSize == totalSize)
                {
                    finished.Set();
                }
            });
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            try
            {
                Assert.Equal(_mepZip, File.ReadAllBytes(newVersion._downloadZipLocalPath));

                string dest = _folders.MakeTemp();
                // Installing twice into the same destination gives the second copy a "_1" suffix,
                // because the "V2.1" folder already exists.
                Assert.True(HWInstallTool.InstallNewVersion(dest, newVersion));
                Assert.Equal(Path.Combine(dest, "建模大师（机电）V2.1"), newVersion._installDestPath);
                Assert.True(File.Exists(Path.Combine(newVersion._installDestPath, "2019", "TransMasterEntry4E.dll")));
                Assert.True(HWInstallTool.InstallNewVersion(dest, newVersion));
                Assert.Equal(Path.Combine(dest, "建模大师（机电）V2.1_1"), newVersion._installDestPath);

                // The package holds no .addin, so it can't be registered and the old version stays.
                _folders.Make(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaRiaProgram");
                string oldRoot = _folders.Make(_folders.MakeTemp(), "建模大师（客户端）V1.0");
                HWInstallTool.InstallVersions(dest, new List<InstallVersionInfo>()
                {
                    new InstallVersionInfo(6)
                    {
                        // Reuses the product 3 download, which still exists at this point because
                        // the finally block deletes it only afterwards.
                        _newVersion = new NewVersionInfo() { _productName = "建模大师（客户端）", _versionName = "2.1.0", _downloadZipLocalPath = newVersion._downloadZipLocalPath },
                        _localVersions = new List<ClientVersionInfo>() { new ClientVersionInfo() { _productId = 6, _addInId = HWInstallTool.ValidProductInfo[6].Item2, _rootPath = oldRoot } },
                    },
                });
                Assert.True(Directory.Exists(oldRoot));
            }
            finally
            {
                // The download lands outside _folders, so it is deleted here even when an
                // assertion fails.
                File.Delete(newVersion._downloadZipLocalPath);
            }
        }

        [Fact]
        public async Task NoUsableReleaseOrUnknownFileKeyIsRefused()
        {
            // Product 5 has no releases folder. On refusal the passed-in object keeps its version
            // name, and its product name stays empty.
            NewVersionInfo none = new NewVersionInfo() { _versionName = "1.0.0" };
            Assert.False(HWInstallNetService.ApplyForNewVersionFromServer(5, "", "", none));
            Assert.Equal("1.0.0", none._versionName);
            Assert.Equal("", none._productName);

            // Product 2 has a release on disk whose json carries only a title, and it is refused
            // as well.
            Assert.False(HWInstallNetService.ApplyForNewVersionFromServer(2, "", "", new NewVersionInfo()));

            List<InstallVersionInfo> allInstallInfos = new List<InstallVersionInfo>()
            {
                new InstallVersionInfo(1) { _newVersion = new NewVersionInfo() { _applyFileKey = "1/9.9.9.zip" } },
                new InstallVersionInfo(3) { _newVersion = new NewVersionInfo() { _applyFileKey = "3/2.0.0.zip" } },
            };
            // Entries whose key the server rejects are removed from the list. "1/9.9.9.zip" is
            // dropped, leaving only product 3 with its URL filled in.
            HWInstallNetService.ApplyDownloadUrl(allInstallInfos);
            InstallVersionInfo kept = Assert.Single(allInstallInfos);
            Assert.Equal(3, kept._iProductId);
            Assert.Equal(_prefix + "download/3/2.0.0.zip", kept._newVersion._applyVersionUrl);

            // Pointing the URL at a zip the server lacks makes the returned task fault with
            // WebException.
            kept._newVersion._applyVersionUrl = _prefix + "download/3/9.9.9.zip";
            await Assert.ThrowsAsync<WebException>(() => HWInstallNetService.DownloadFiles(allInstallInfos, (infos, downloadSize, totalSize, speed, remainTime) => { }));
        }

        [Fact]
        public void InstallAndUpdateReportsReachTheServer()
        {
            HWHardwareCodeUtil.DisableFips();
            string hardwareCode = HWHardwareCodeUtil.getHardwareCode();
            // The hardware code must be exactly 32 uppercase hex characters.
            Assert.Matches("^[0-9A-F]{32}$", hardwareCode);
            SoftPublishVersionRestProxy proxy = new SoftPublishVersionRestProxy();

            proxy.reportInstallClient(3, "2.1.0", hardwareCode);
            proxy.reportUpdateClient(3, "youke", "2.1.0", hardwareCode);

            // The server appends one line per report, in call order: the method name followed by
            // its arguments, separated by tabs.
            Assert.Equal(new[]
            {
                "reportInstallClient\t3\t2.1.0\t" + hardwareCode,
                "reportUpdateClient\t3\tyouke\t2.1.0\t" + hardwareCode,
            }, File.ReadAllLines(Path.Combine(_releases, "reports.log")));
        }
    }
}
