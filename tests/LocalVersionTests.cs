/*
 * Checks how installed versions are found from Revit addin files and version.ini, writing real
 * folders through CommonDataFolders, which deletes at Dispose each folder it created.
 */
using System.Collections.Generic;
using System.IO;
using HWCommonTool.IniTool;
using HWInstallProcess;
using Xunit;

namespace TalnoRix.Tests
{
    public class LocalVersionTests
    {
        /// <summary>
        /// The add-in id written for product 3; the first test expects _addInId in exactly this
        /// form, even though one file holds it upper-cased.
        /// </summary>
        private const string MepAddinId = "dc5dd146-915a-4469-9d92-366994cdba61";

        [Fact]
        public void AddinFilesOfTwoRevitYearsGiveOneInstalledVersion()
        {
            using (CommonDataFolders folders = new CommonDataFolders())
            {
                string root = Path.Combine(folders.MakeTemp(), "建模大师（机电）V2.0");
                // The entry dlls are never written, yet one version is still expected, unlike
                // GetLocalValidVersionByAddin, which gives null once the dll is gone.
                string dll2019 = Path.Combine(folders.Make(root, "2019"), "TransMasterEntry4E.dll");
                string dll2020 = Path.Combine(folders.Make(root, "2020"), "TransMasterEntry4E.dll");
                IniTool.WritePrivateProfileString("VersionInfo", "BigVersion", "2.0.3", Path.Combine(root, "version.ini"));
                // The 2019 file holds the id upper-cased and the 2020 file holds it as given; both
                // point into the same root.
                CommonDataFolders.WriteAddin(Path.Combine(folders.Make(CommonDataFolders.AddinsPath, "2019"), "mep.addin"), MepAddinId.ToUpper(), dll2019);
                CommonDataFolders.WriteAddin(Path.Combine(folders.Make(CommonDataFolders.AddinsPath, "2020"), "mep.addin"), MepAddinId, dll2020);
                // An addin for ValidProductInfo[2]'s id, pointing into another root, must not add
                // an entry for product 3.
                CommonDataFolders.WriteAddin(Path.Combine(CommonDataFolders.AddinsPath, "2020", "other.addin"),
                    HWInstallTool.ValidProductInfo[2].Item2, Path.Combine(folders.MakeTemp(), "TransMasterEntry.dll"));

                List<ClientVersionInfo> oldVersions = new List<ClientVersionInfo>();
                HWInstallTool.CheckLocalOldVersion_ByAddinFile(3, oldVersions);

                // Two year folders sharing one root must yield a single entry.
                ClientVersionInfo found = Assert.Single(oldVersions);
                Assert.Equal(root, found._rootPath);
                // Either year's dll is accepted, so which file wins is left open.
                Assert.Contains(found._entryDllPath, new[] { dll2019, dll2020 });
                Assert.Equal("2.0.3", found._version);
                Assert.Equal(MepAddinId, found._addInId);
            }
        }

        [Fact]
        public void ProductVersionComesFromVersionIni()
        {
            using (CommonDataFolders folders = new CommonDataFolders())
            {
                string root = folders.MakeTemp();
                string versionIni = Path.Combine(root, "version.ini");
                // Without version.ini the version is 1.0.0.
                Assert.Equal("1.0.0", HWInstallTool.GetProductVersion(root));

                IniTool.WritePrivateProfileString("VersionInfo", "BigVersion", "2.0.1", versionIni);
                // The lower-case section name lands in the existing [VersionInfo] section instead
                // of adding a new one.
                IniTool.WritePrivateProfileString("versioninfo", "SmallVersion", "7", versionIni);
                Assert.Equal("2.0.1", HWInstallTool.GetProductVersion(root));

                IniTool.WritePrivateProfileString("VersionInfo", "bigversion", "2.1.0", versionIni);
                Assert.Equal("2.1.0", HWInstallTool.GetProductVersion(root));
                // One section and no duplicate key, and the rewritten key keeps its new spelling.
                Assert.Equal(new[] { "[VersionInfo]", "bigversion=2.1.0", "SmallVersion=7" }, File.ReadAllLines(versionIni));
            }
        }

        [Fact]
        public void AddinLookupTakesOnlyAnExistingEntryDllWithItsServers()
        {
            using (CommonDataFolders folders = new CommonDataFolders())
            {
                string root = folders.MakeTemp();
                string dll = Path.Combine(folders.Make(root, "2019"), "TransMasterEntry4E.dll");
                // Here the dll is created, because this lookup needs the file to exist.
                File.WriteAllText(dll, "");
                IniTool.WritePrivateProfileString("VersionInfo", "BigVersion", "2.0.3", Path.Combine(root, "version.ini"));
                string serverIni = Path.Combine(root, "server.ini");
                IniTool.WritePrivateProfileString("ServerInfo", "CommonServer", "common.local", serverIni);
                IniTool.WritePrivateProfileString("ServerInfo", "DomainServer3", "mep.local", serverIni);
                // A DomainServer key for product 2 sits alongside, so the test shows that the
                // product id picks the key.
                IniTool.WritePrivateProfileString("ServerInfo", "DomainServer2", "aec.local", serverIni);
                string yearFolder = folders.MakeTemp();
                // The addin goes into a temp folder, which is then passed as the folder to search.
                CommonDataFolders.WriteAddin(Path.Combine(yearFolder, "mep.addin"), MepAddinId, dll);

                ClientVersionInfo info = HWInstallTool.GetLocalValidVersionByAddin(3, MepAddinId, yearFolder);

                Assert.Equal(root, info._rootPath);
                Assert.Equal("2.0.3", info._version);
                Assert.Equal("common.local", info._commonServer);
                Assert.Equal("mep.local", info._domainServer);

                File.Delete(dll);
                Assert.Null(HWInstallTool.GetLocalValidVersionByAddin(3, MepAddinId, yearFolder));
            }
        }
    }
}
