/*
 * Finds, installs and registers versions of a set of Revit add-in products plus a companion client
 * application on the local machine. Existing installs are located by scanning the .addin manifests
 * under ProgramData\Autodesk\Revit\Addins and matching their AddInId against ValidProductInfo.
 * InstallVersions is the main path: for each product it extracts the downloaded zip into a fresh
 * folder, runs any bundled runtime installers, removes the old manifests, and copies the new
 * manifest into every matching Revit version folder with its Assembly path rewritten. Only after
 * that does it delete the old install folders, write a delete-task file, and create shortcuts. The
 * manifest XML helpers, folder-copy helpers and ACL helper are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Xml;
using System.Security.AccessControl;
using Microsoft.Win32;
using Microsoft.CSharp.RuntimeBinder;
using System.Windows;

using IWshRuntimeLibrary;

using Autodesk.RevitAddIns;

using HWCommonTool.LogTool;
using HWCommonTool.PathTool;
using HWCommonTool.IniTool;

namespace HWInstallProcess
{
    public class HWInstallTool
    {
        /// <summary>
        /// Maps a product id to a tuple of (display name, AddInId GUID, entry DLL file name). The
        /// ids are 1, 2, 3, 5, 6 and 8, so 4 and 7 are absent. Id 6 is the client application and
        /// gets its own install folder, process handling and shortcuts elsewhere in this class.
        /// Indexing with an id that is not listed throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, Tuple<string, string, string>> ValidProductInfo = new Dictionary<int, Tuple<string, string, string>>()
        {
            { 1,new Tuple<string,string,string>("族库大师",         "dc5dd146-915a-4469-9d92-366994cdba98","HWFamilyLibMaster.dll")},
            { 2,new Tuple<string,string,string>("建模大师（建筑）",  "dc5dd146-915a-4469-9d92-366994cdba11","TransMasterEntry.dll" )},
            { 3,new Tuple<string,string,string>("建模大师（机电）",  "dc5dd146-915a-4469-9d92-366994cdba61","TransMasterEntry4E.dll" )},
            { 5,new Tuple<string,string,string>("建模大师（施工）",  "dc5dd146-915a-4469-9d92-366994cdba81","TransMasterEntry4S.dll" )},
            { 8,new Tuple<string,string,string>("建模大师（PC）",  "dc5dd146-915a-4469-9d92-255883cdee22","TransMasterEntry4PC.dll" )},
            { 6,new Tuple<string,string,string>("建模大师（客户端）", "dc5dd146-915a-4469-9d92-366994cdee11","HWCommonPlugin.dll")},
        };
        /// <summary>
        /// Appends one ClientVersionInfo to oldVersions for each distinct install root whose
        /// manifest carries this product's AddInId, in any Revit version folder. Unknown product
        /// ids return without touching the list. Entries already in the list are kept, and a root
        /// already present is not added again.
        /// </summary>
        public static void CheckLocalOldVersion_ByAddinFile(int iProductId, List<ClientVersionInfo> oldVersions)
        {
            if (!ValidProductInfo.ContainsKey(iProductId))
            {
                return;
            }
            string productAddinId = ValidProductInfo[iProductId].Item2;

            string strRootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Autodesk\\Revit\\Addins\\";
            // Directory.GetDirectories throws if the Addins root does not exist, and the exception
            // reaches the caller uncaught.
            var directorys = Directory.GetDirectories(strRootPath);

            foreach (var directory in directorys)
            {
                DirectoryInfo folder = new DirectoryInfo(directory);
                FileInfo[] fileInfos = folder.GetFiles("*.addin");

                foreach (var fileInfo in fileInfos)
                {
                    string addinId = GetAddInAttributeValue(fileInfo.FullName, "AddInId");
                    // Ids are compared case-insensitively. A manifest that is missing or cannot be
                    // parsed yields "", which never equals a non-empty product id.
                    if (addinId.ToLower() == productAddinId.ToLower())
                    {
                        ClientVersionInfo oldInfo = new ClientVersionInfo();
                        oldInfo._productId = iProductId;
                        oldInfo._addInId = productAddinId;
                        oldInfo._entryDllPath = GetAddInAttributeValue(fileInfo.FullName, "Assembly");
                        // One product installed for several Revit versions has one manifest per
                        // version folder, but they usually point into the same root, so the check
                        // below collapses them into a single entry.
                        oldInfo._rootPath = GetRootPathFromEntryDllPath(oldInfo._entryDllPath);
                        oldInfo._version = GetProductVersion(oldInfo._rootPath);

                        bool bContainRootPath = false;
                        foreach (var old in oldVersions)
                        {
                            // The root-path comparison is an exact, case-sensitive string match,
                            // so the same folder spelled with different casing counts as two
                            // entries.
                            if (old._rootPath == oldInfo._rootPath)
                            {
                                bContainRootPath = true;
                                break;
                            }
                        }
                        if (!bContainRootPath)
                        {
                            oldVersions.Add(oldInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads BigVersion from the [VersionInfo] section of version.ini in the install root. It
        /// falls back to "1.0.0" when the file is absent or the value is empty.
        /// </summary>
        public static string GetProductVersion(string rootPath)
        {
            string versionFile = Path.Combine(rootPath, "version.ini");
            if (File.Exists(versionFile))
            {
                string version = IniTool.GetPrivateProfileString("VersionInfo", "BigVersion", versionFile);
                if (!string.IsNullOrEmpty(version))
                {
                    return version;
                }
            }
            return "1.0.0";
        }

        /// <summary>
        /// Climbs one extra level when the DLL sits in a Revit-year folder. For example,
        /// C:\P\2019\a.dll has parent "2019", which compares between "2014" and "2030", so the
        /// result is C:\P; for C:\P\bin\a.dll the result is C:\P\bin. The range test is a string
        /// comparison, not a numeric one.
        /// </summary>
        public static string GetRootPathFromEntryDllPath(string entryDllPath)
        {
            DirectoryInfo di = Directory.GetParent(entryDllPath);
            if (string.Compare(di.Name, "2014") >= 0 && string.Compare(di.Name, "2030") <= 0)
            {
                DirectoryInfo parenDi = Directory.GetParent(di.FullName);
                return parenDi.FullName;
            }
            return di.FullName;
        }

        /// <summary>
        /// Returns the first match in the order Directory.GetDirectories lists the version folders,
        /// or null if none qualifies. It throws when the Addins root is missing.
        /// </summary>
        public static ClientVersionInfo GetLocalValidVersionByAddin(int productId, string addinId)
        {
            string strRootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Autodesk\\Revit\\Addins\\";
            var directorys = Directory.GetDirectories(strRootPath);

            foreach (var directory in directorys)
            {
                var info = GetLocalValidVersionByAddin(productId, addinId, directory);
                if (info != null)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks only at the single version folder given. It returns the first manifest whose
        /// AddInId matches and whose Assembly path exists on disk, filled with the root, version
        /// and server addresses.
        /// </summary>
        public static ClientVersionInfo GetLocalValidVersionByAddin(int productId, string addinId, string revitAddinVersionPath)
        {
            DirectoryInfo folder = new DirectoryInfo(revitAddinVersionPath);
            FileInfo[] fileInfos = folder.GetFiles("*.addin");

            foreach (var fileInfo in fileInfos)
            {
                string addinidCurrent = GetAddInAttributeValue(fileInfo.FullName, "AddInId");
                if (addinidCurrent.ToLower() == addinId.ToLower())
                {
                    ClientVersionInfo info = new ClientVersionInfo();
                    info._productId = productId;
                    info._addInId = addinId;
                    info._entryDllPath = GetAddInAttributeValue(fileInfo.FullName, "Assembly");
                    // A manifest that matches but points at a deleted DLL is skipped, so a stale
                    // leftover manifest is not reported as a valid install.
                    if (File.Exists(info._entryDllPath))
                    {
                        info._rootPath = GetRootPathFromEntryDllPath(info._entryDllPath);
                        info._version = GetProductVersion(info._rootPath);
                        info._commonServer = HWPathUtility.GetCommonServerDomainAddress(info._rootPath);
                        info._domainServer = HWPathUtility.GetServerDomainAddress(info._rootPath, info._productId);
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the synchronous InstallVersions on a thread-pool thread and returns its result, so
        /// callers can await it without blocking.
        /// </summary>
        public async static Task<bool> InstallVersionsAsync(string destPathDic, List<InstallVersionInfo> allInstallInfos, bool bDeleteOldVersion = true, bool fromBuildingMaster = false)
        {
            return await Task.Run(() =>
            {
                return InstallVersions(destPathDic, allInstallInfos, bDeleteOldVersion, fromBuildingMaster);
            });
        }

        /// <summary>
        /// Processes each product in order through extract, remove old manifests, add new manifest,
        /// delete old folders, write the task file and create shortcuts. If extraction or manifest
        /// registration fails, that product moves to the next iteration without counting. Failures
        /// in the other steps are logged and the product still counts as installed.
        /// </summary>
        public static bool InstallVersions(string destPathDic, List<InstallVersionInfo> allInstallInfos, bool bDeleteOldVersion = true, bool fromBuildingMaster = false)
        {
            int iRetSuccCount = 0;

            if (!fromBuildingMaster)
            {
                // The client process is killed before its files are replaced, but only when the
                // call does not come from that client itself. Exceptions from Kill are not caught
                // here.
                var mfmInfo = allInstallInfos.Find(p => p._iProductId == 6);
                if (mfmInfo != null)
                {
                    TryStopBuildMasterProcess();
                }
            }
            foreach (var installInfoCur in allInstallInfos)
            {
                {
                    string targetPath = destPathDic;
                    // The client (id 6) always installs under a fixed subfolder of ProgramData and
                    // ignores destPathDic. Other products go under destPathDic.
                    if (installInfoCur._iProductId == 6)
                    {
                        string programDataDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        targetPath = Path.Combine(programDataDic, "GaltaRiaProgram");
                    }

                    //安装新的版本
                    try
                    {
                        // InstallNewVersion sets _newVersion._installDestPath, which every later
                        // step for this product reads, so it must run first.
                        if (!InstallNewVersion(targetPath, installInfoCur._newVersion))
                        {
                            continue;
                        }
                    }
                    catch (System.Exception e)
                    {
                        HwLogTool.WriteExceptionLog(e.Message);
                        continue;
                    }
                    //删除旧版本的addin安装文件，避免污染环境（这些安装文件都是自己复制的，前面已经确认对应的addin文件已经被替换掉）
                    try
                    {
                        foreach (var localVersion in installInfoCur._localVersions)
                        {
                            // This runs before AddNewAddinFile. If both products share a manifest
                            // file name, the new copy is written after the old one has been
                            // deleted.
                            DeleteOldAddin(localVersion._addInId);
                        }
                    }
                    catch (System.Exception e)
                    {
                        HwLogTool.WriteExceptionLog(e.Message);
                    }

                    //将新版本的addin安装文件复制到安装目录（替换旧文件，删除多余的旧文件）
                    try
                    {
                        // If no manifest could be registered, the remaining steps are skipped. The
                        // old folders stay, so the previous install is left in place.
                        if (!AddNewAddinFile(installInfoCur._newVersion))
                        {
                            continue;
                        }
                    }
                    catch (System.Exception e)
                    {
                        HwLogTool.WriteExceptionLog(e.Message);
                        continue;
                    }

                    //新版本已注册后才删除旧版本目录，安装失败时旧版本仍在
                    try
                    {
                        // When the client installs itself (fromBuildingMaster with id 6), its old
                        // folders are left alone. For every other case, deletion is controlled by
                        // bDeleteOldVersion.
                        if (!fromBuildingMaster || installInfoCur._iProductId != 6)
                        {
                            if (bDeleteOldVersion)
                            {
                                AttemptDeleteOld(installInfoCur._localVersions);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        HwLogTool.WriteExceptionLog(e.Message);
                    }

                    //生成删除任务
                    try
                    {
                        // The task file is written into the new install folder and records the
                        // first old root. It is written even when the folder deletion above
                        // succeeded or was skipped.
                        CreateDeleteTaskFile(installInfoCur);
                    }
                    catch (System.Exception e)
                    {
                        HwLogTool.WriteExceptionLog(e.Message);
                    }

                    //快捷键
                    try
                    {
                        CreateDesktopShortCut(installInfoCur._iProductId, installInfoCur._newVersion);
                        CreateProgramMenu(installInfoCur._iProductId, installInfoCur._newVersion);
                    }
                    catch (System.Exception e)
                    {
                        HwLogTool.WriteExceptionLog(e.Message);
                    }

                    // The count only tells whether at least one product got this far. Shortcut
                    // errors are swallowed inside the helpers and do not prevent it.
                    iRetSuccCount++;
                }
            }

            // Without the client in this batch, CreateProgramMenu never makes the uninstall
            // shortcut. This block therefore adds it to the client's start-menu folder if it is
            // missing, with errors ignored.
            if (allInstallInfos.Find(p => p._iProductId == 6) == null)
            {
                //生成卸载快捷图标
                try
                {
                    string subPath = "示例科技";
                    string programMenuDic = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                    string subMenuDic = programMenuDic + "\\" + subPath + "\\建模大师（客户端）";
                    if (!Directory.Exists(subMenuDic))
                    {
                        Directory.CreateDirectory(subMenuDic);
                    }

                    string linkPath = subMenuDic + "\\卸载.lnk";
                    if (!File.Exists(linkPath))
                    {
                        string uninstallDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\GaltaRiaProgram\\install";
                        string targetPath = Path.Combine(uninstallDic, "uninstall.exe");
                        string arguments = "uninstall " + 6;
                        string workingDirectory = uninstallDic;
                        string dataDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        string icoPath = Path.Combine(dataDic, "GaltaRiaProgram", "install", "卸载.ico");
                        // The target is the uninstall.exe placed by CopySelfToAppDirectory, run
                        // with the argument "uninstall 6".
                        CreateShortCut(linkPath, icoPath, targetPath, arguments, workingDirectory);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            // Returns true if at least one product completed; for example, 2 of 3 succeeding still
            // returns true.
            return iRetSuccCount > 0;
        }

        /// <summary>
        /// Year suffix used in the client's shortcut file names; DelOldShortCut removes both this
        /// name and the 2018 name before they are recreated.
        /// </summary>
        private static string strCurrentYear = "2019";

        /// <summary>
        /// Deletes the client shortcuts named with the 2018 suffix and with strCurrentYear from the
        /// given folder. Missing files are skipped.
        /// </summary>
        private static void DelOldShortCut(string path)
        {
            List<string> years = new List<string>() { "2018", strCurrentYear };

            years.ForEach(p =>
            {
                string linkPath = Path.Combine(path, "建模大师" + p + ".lnk");
                if (File.Exists(linkPath))
                {
                    File.Delete(linkPath);
                }
            });

        }

        /// <summary>
        /// Product 1 gets a web shortcut and product 6 gets an executable shortcut to
        /// HWBuildingMaster.exe. For products 2, 3 and 5 this removes any desktop shortcut instead
        /// of creating one. Other ids do nothing, and all errors are logged.
        /// </summary>
        public static void CreateDesktopShortCut(int iProductId, NewVersionInfo newVersionInfo)
        {
            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (iProductId == 1)
                {
                    string linkPath = desktopPath + "\\族库大师（网页端）.lnk";
                    string icoPath = Path.Combine(newVersionInfo._installDestPath, "Image", "zuku.ico");
                    string targetPath = "http://www.familylibrary.example/";
                    string workingDirectory = newVersionInfo._installDestPath;
                    CreateShortCut(linkPath, icoPath, targetPath, "", workingDirectory);
                }
                else if (iProductId == 6)
                {
                    // Clearing both year variants first means an upgrade leaves exactly one client
                    // shortcut on the desktop.
                    DelOldShortCut(desktopPath);

                    string linkPath = desktopPath + "\\建模大师" + strCurrentYear + ".lnk";
                    string icoPath = "";
                    string targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster.exe");
                    string workingDirectory = newVersionInfo._installDestPath;
                    CreateShortCut(linkPath, icoPath, targetPath, "", workingDirectory);
                }
                else if (iProductId == 2 || iProductId == 3 || iProductId == 5)
                {
                    // The file name comes from the product's display name in ValidProductInfo.
                    string linkPath = desktopPath + "\\" + ValidProductInfo[iProductId].Item1 + ".lnk";
                    if (File.Exists(linkPath))
                    {
                        File.Delete(linkPath);
                    }
                }
            }
            catch (System.Exception e)
            {
                HwLogTool.WriteExceptionLog(e.Message);
            }
        }

        /// <summary>
        /// Mirrors CreateDesktopShortCut for removal. Ids other than 1 and 6 must be keys of
        /// ValidProductInfo; otherwise the lookup throws and the error is only logged.
        /// </summary>
        public static void DeleteDesktopShortCut(int iProductId)
        {
            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (iProductId == 1)
                {
                    string linkPath = desktopPath + "\\族库大师（网页端）.lnk";
                    if (File.Exists(linkPath))
                    {
                        File.Delete(linkPath);
                    }
                }
                else if (iProductId == 6)
                {
                    DelOldShortCut(desktopPath);
                }
                else
                {
                    string linkPath = desktopPath + "\\" + ValidProductInfo[iProductId].Item1 + ".lnk";
                    if (File.Exists(linkPath))
                    {
                        File.Delete(linkPath);
                    }
                }
            }
            catch (System.Exception e)
            {
                HwLogTool.WriteExceptionLog(e.Message);
            }
        }

        /// <summary>
        /// Always deletes the start-menu subfolder named after the new version's product name. Only
        /// the client (id 6) then gets a rebuilt folder with a launch shortcut and an uninstall
        /// shortcut, so for other products the menu entry ends up removed.
        /// </summary>
        public static void CreateProgramMenu(int iProductId, NewVersionInfo newVersionInfo)
        {
            try
            {
                string subPath = "示例科技";
                string programMenuDic = Environment.GetFolderPath(Environment.SpecialFolder.Programs);

                string subMenuDic = programMenuDic + "\\" + subPath + "\\" + newVersionInfo._productName;
                // Deleting recursively first discards shortcuts left behind by earlier versions
                // before new ones are written.
                if (Directory.Exists(subMenuDic))
                {
                    Directory.Delete(subMenuDic, true);
                }

                if (iProductId == 6)
                {
                    //快捷方式目录
                    Directory.CreateDirectory(subMenuDic);

                    DelOldShortCut(subMenuDic);

                    //主图标
                    {
                        string linkPath = Path.Combine(subMenuDic, "建模大师" + strCurrentYear + ".lnk");
                        string targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster.exe");
                        string workingDirectory = newVersionInfo._installDestPath;
                        CreateShortCut(linkPath, "", targetPath, "", workingDirectory);
                    }

                    //卸载图标
                    {
                        string linkPath = subMenuDic + "\\卸载.lnk";
                        string uninstallDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\GaltaRiaProgram\\install";
                        string targetPath = Path.Combine(uninstallDic, "uninstall.exe");
                        // The uninstaller receives the product id, so this menu entry uninstalls
                        // the client.
                        string arguments = "uninstall " + iProductId.ToString();
                        string workingDirectory = uninstallDic;
                        string dataDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        string icoPath = Path.Combine(dataDic, "GaltaRiaProgram", "install", "卸载.ico");
                        CreateShortCut(linkPath, icoPath, targetPath, arguments, workingDirectory);
                    }
                }
            }
            catch (System.Exception e)
            {
                HwLogTool.WriteExceptionLog(e.Message);
            }
        }

        public static void DeleteProgramMenu(int iProductId)
        {
            try
            {
                string subPath = "示例科技";
                string programMenuDic = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                // The folder name comes from ValidProductInfo here, while CreateProgramMenu uses
                // newVersionInfo._productName. The two only target the same folder when those
                // names agree.
                string productName = ValidProductInfo[iProductId].Item1;
                string subMenuDic = programMenuDic + "\\" + subPath + "\\" + productName;

                if (Directory.Exists(subMenuDic))
                {
                    Directory.Delete(subMenuDic, true);
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Uses the Windows Script Host COM shell to write a .lnk file and overwrites any existing
        /// shortcut at linkPath. An empty icoPath leaves the icon at its default, which for an
        /// executable target is that executable's own icon.
        /// </summary>
        private static void CreateShortCut(string linkPath, string icoPath, string targetPath, string arguments, string workingDirectory)
        {
            WshShell shell = new WshShell();
            IWshShortcut link = (IWshShortcut)shell.CreateShortcut(linkPath);
            link.TargetPath = targetPath;
            link.Arguments = arguments;
            link.WorkingDirectory = workingDirectory;
            if (!string.IsNullOrEmpty(icoPath))
            {
                link.IconLocation = icoPath;
            }
            // A window style of 1 opens the target in a normal window.
            link.WindowStyle = 1;
            link.Save();
        }

        //将下载的压缩包解压到安装目录
        public static bool InstallNewVersion(string installDicPath, NewVersionInfo newVersionInfo)
        {
            // Returns false without changes if the downloaded zip is missing. Otherwise it picks
            // an unused folder, extracts into it, and runs the bundled prerequisite installers.
            if (!File.Exists(newVersionInfo._downloadZipLocalPath))
            {
                return false;
            }

            // A new parent folder gets the Users read-and-execute rule added by
            // CreateDirectoryWithFullControl.
            if (!Directory.Exists(installDicPath))
            {
                CreateDirectoryWithFullControl(installDicPath);
            }

            //目标路径（重复的话加上后尾巴数字）
            string bigVersion = GetBigVersion(newVersionInfo._versionName);
            // The folder is the product name, then "V", then the first two version parts. Product
            // "P" at version "3.1.5" gives "PV3.1". A version without exactly three parts gives
            // "PVBig".
            if (bigVersion == "")
            {
                bigVersion = "Big";
            }
            newVersionInfo._installDestPath = Path.Combine(installDicPath, newVersionInfo._productName + "V" + bigVersion);
            int iIndex = 1;
            string strCurrentInstallDestPath = newVersionInfo._installDestPath;
            // Numbered suffixes are appended until a free name is found: "PV3.1", then "PV3.1_1",
            // "PV3.1_2" and so on, so extraction never lands in an existing folder.
            while (Directory.Exists(strCurrentInstallDestPath))
            {
                strCurrentInstallDestPath = newVersionInfo._installDestPath + "_" + iIndex.ToString();
                iIndex++;
            };
            newVersionInfo._installDestPath = strCurrentInstallDestPath;

            CreateDirectoryWithFullControl(newVersionInfo._installDestPath);

            try
            {
                // ExtractToDirectory throws if a file in the zip already exists in the target. The
                // fresh folder chosen above keeps that from happening on a normal run.
                ZipFile.ExtractToDirectory(newVersionInfo._downloadZipLocalPath, newVersionInfo._installDestPath);

                //先将卸载图标准备好
                string uninstallIcon = Path.Combine(newVersionInfo._installDestPath, "Image", "卸载.ico");
                // The uninstall icon is copied to the shared install folder only once and is never
                // overwritten, so the first version to provide it keeps it.
                if (File.Exists(uninstallIcon))
                {
                    string uninstallDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\GaltaRiaProgram\\install";
                    string linkIcoPath = Path.Combine(uninstallDic, "卸载.ico");
                    if (!File.Exists(linkIcoPath))
                    {
                        if (!Directory.Exists(uninstallDic))
                        {
                            CreateDirectoryWithFullControl(uninstallDic);
                        }
                        //复制安装文件
                        File.Copy(uninstallIcon, linkIcoPath, true);
                    }
                }

                //最后运行安装程序
                InstallVCRuntime2013(newVersionInfo);
                InstallSQLSysClrTypes(newVersionInfo);
                InstallReportViewer2013(newVersionInfo);
                InstallMaterialLibrary(newVersionInfo);
            }
            catch (System.Exception e)
            {
                // A failure after extraction returns false but leaves the extracted folder on
                // disk. The next attempt will then pick the next numbered suffix.
                HwLogTool.WriteExceptionLog(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the bundled x64 runtime installer quietly, and only when its uninstall registry key
        /// is absent under HKLM. Every error is swallowed so the install continues.
        /// </summary>
        private static void InstallVCRuntime2013(NewVersionInfo newVersionInfo)
        {
            try
            {
                var strVcruntime2013 = Path.Combine(newVersionInfo._installDestPath, "runtime", "vcredist_2013_x64.exe");
                if (File.Exists(strVcruntime2013))
                {
                    RegistryKey LM = Registry.LocalMachine;
                    const string vcRuntimeRegKey2013 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1b103cea-f037-4504-81de-956057b442c3}";
                    RegistryKey key = LM.OpenSubKey(vcRuntimeRegKey2013);
                    if (key == null)
                    {
                        var proc = Process.Start(strVcruntime2013, "/q");
                        if (proc != null)
                        {
                            int iElapsed = 0;
                            // Polls every 100 ms and stops waiting after about 10 seconds (about
                            // 101 polls). The installer may still be running when the install
                            // continues.
                            while (!proc.HasExited)
                            {
                                Thread.Sleep(100);
                                iElapsed += 100;
                                if (iElapsed > 10000)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        key.Close();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as InstallVCRuntime2013: it skips when the product key exists under HKLM
        /// Installer\Products, otherwise starts the bundled .msi with "/q" and waits up to about 10
        /// seconds.
        /// </summary>
        private static void InstallSQLSysClrTypes(NewVersionInfo newVersionInfo)
        {
            try
            {
                var strFile = Path.Combine(newVersionInfo._installDestPath, "runtime", "SQLSysClrTypes.msi");
                if (File.Exists(strFile))
                {
                    RegistryKey LM = Registry.LocalMachine;
                    const string RegKey = @"SOFTWARE\Classes\Installer\Products\4A16F17F04718464AB5F6118C84651B7";
                    RegistryKey key = LM.OpenSubKey(RegKey);
                    if (key == null)
                    {
                        var proc = Process.Start(strFile, "/q");
                        if (proc != null)
                        {
                            int iElapsed = 0;
                            while (!proc.HasExited)
                            {
                                Thread.Sleep(100);
                                iElapsed += 100;
                                if (iElapsed > 10000)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        key.Close();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Same pattern again for the bundled report viewer package, gated by its own product key.
        /// </summary>
        private static void InstallReportViewer2013(NewVersionInfo newVersionInfo)
        {
            try
            {
                var strFile = Path.Combine(newVersionInfo._installDestPath, "runtime", "ReportViewer.msi");
                if (File.Exists(strFile))
                {
                    RegistryKey LM = Registry.LocalMachine;
                    const string RegKey = @"SOFTWARE\Classes\Installer\Products\CB87385CB7B0E47458C5D9205E7ED517";
                    RegistryKey key = LM.OpenSubKey(RegKey);
                    if (key == null)
                    {
                        var proc = Process.Start(strFile, "/q");
                        if (proc != null)
                        {
                            int iElapsed = 0;
                            while (!proc.HasExited)
                            {
                                Thread.Sleep(100);
                                iElapsed += 100;
                                if (iElapsed > 10000)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        key.Close();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 拷贝文件夹中的所以文件至目标文件夹
        /// </summary>
        /// <param name="srcPath">待拷贝的文件夹</param>
        /// <param name="destPath">目标文件夹</param>
        public static void CopyDirectory(string srcPath, string destPath)
        {
            // Copies the top-level files with overwrite. Each subfolder is created and then filled
            // recursively through CopyDir. Any exception stops the copy silently, so the
            // destination may be left partly copied.
            try
            {

                DirectoryInfo dir = new DirectoryInfo(srcPath);//源文件夹

                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //获取源文件夹下的所以文件

                foreach (FileSystemInfo fsinfo in fileinfo)
                {
                    if (fsinfo is DirectoryInfo)     //判断是否为文件夹
                    {
                        if (!Directory.Exists(destPath + "\\" + fsinfo.Name))
                        {
                            Directory.CreateDirectory(destPath + "\\" + fsinfo.Name);   //目标文件下创建同名文件夹

                        }

                        // Recursion continues through CopyDir, which also creates missing folders
                        // and copies with overwrite.
                        CopyDir(fsinfo.FullName, destPath + "\\" + fsinfo.Name);   //递归调用

                    }
                    else
                    {
                        File.Copy(fsinfo.FullName, destPath + "\\" + fsinfo.Name, true);    //不是文件夹，直接复制文件

                    }
                }
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Copies the MaterialLibrary folder from the new install into Revit's shared material
        /// texture folder, and only when both folders exist. It never creates the destination.
        /// </summary>
        private static void InstallMaterialLibrary(NewVersionInfo newVersionInfo)
        {
            try
            {
                var strFile = Path.Combine(newVersionInfo._installDestPath, "MaterialLibrary");
                if (Directory.Exists(strFile))
                {
                    // The destination is a fixed absolute path under Program Files (x86) and is
                    // not derived from an installed Revit.
                    string strDestDic = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\3\Mats\";
                    if (Directory.Exists(strDestDic))
                    {
                        CopyDirectory(strFile, strDestDic);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Recursively copies fromDir into toDir, overwriting files. A missing source does nothing.
        /// Missing target folders are created with the Users access rule. The first error stops
        /// everything silently.
        /// </summary>
        public static void CopyDir(string fromDir, string toDir)
        {
            try
            {
                if (!Directory.Exists(fromDir))
                {
                    return;
                }

                if (!Directory.Exists(toDir))
                {
                    CreateDirectoryWithFullControl(toDir);
                }

                string[] filenames = Directory.GetFiles(fromDir);
                foreach (string filePath in filenames)
                {
                    string fileName = Path.GetFileName(filePath);
                    string nameTo = Path.Combine(toDir, fileName);
                    File.Copy(filePath, nameTo, true);
                }
                string[] subDirectories = Directory.GetDirectories(fromDir);
                foreach (string subdirc in subDirectories)
                {
                    string subdirName = Path.GetFileName(subdirc);
                    string subTodirc = Path.Combine(toDir, subdirName);
                    CopyDir(subdirc, subTodirc);
                }
            }
            catch (System.Exception)
            {
            }
        }

        private static string GetBigVersion(string strVersion)
        {
            string[] versionNumbers = strVersion.Split(new char[] { '.' });
            if (versionNumbers.Length == 3)
            {
                return versionNumbers[0] + "." + versionNumbers[1];
            }
            else
            {
                return "";
            }
        }

        //按数字逐段比较版本号，如2.10.0比2.9.0新；缺少的段或不是数字的段按0计
        public static int CompareVersion(string strVersion1, string strVersion2)
        {
            // Returns a negative, zero or positive value like CompareTo. "1.2" and "1.2.0" compare
            // equal because the missing third part counts as 0. "1.x.5" against "1.0.5" is also 0,
            // because "x" fails to parse and counts as 0.
            string[] versionNumbers1 = strVersion1.Split(new char[] { '.' });
            string[] versionNumbers2 = strVersion2.Split(new char[] { '.' });
            for (int i = 0; i < Math.Max(versionNumbers1.Length, versionNumbers2.Length); i++)
            {
                long iNumber1 = 0;
                long iNumber2 = 0;
                if (i < versionNumbers1.Length)
                {
                    // TryParse sets the out value to 0 on failure, which is what makes non-numeric
                    // parts count as zero.
                    long.TryParse(versionNumbers1[i], out iNumber1);
                }
                if (i < versionNumbers2.Length)
                {
                    long.TryParse(versionNumbers2[i], out iNumber2);
                }
                if (iNumber1 != iNumber2)
                {
                    return iNumber1.CompareTo(iNumber2);
                }
            }
            return 0;
        }

        //删除addin文件
        public static void DeleteOldAddin(string productAddinId)
        {
            //Addin文件
            string strRootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Autodesk\\Revit\\Addins\\";
            // Deletes every manifest with this AddInId (case-insensitive) from every Revit version
            // folder. A file that cannot be deleted triggers a message box asking the user to
            // remove it manually as administrator, and the scan continues.
            var directorys = Directory.GetDirectories(strRootPath);

            foreach (var directory in directorys)
            {
                DirectoryInfo folder = new DirectoryInfo(directory);
                FileInfo[] fileInfos = folder.GetFiles("*.addin");

                //确认其AddinId，然后删除对应的addin文件
                foreach (var fileInfo in fileInfos)
                {
                    string strAddinId = GetAddInAttributeValue(fileInfo.FullName, "AddInId");
                    if (strAddinId.ToLower() == productAddinId.ToLower())
                    {
                        try
                        {
                            File.Delete(fileInfo.FullName);
                        }
                        catch (System.Exception)
                        {
                            // The message box blocks this thread until the user dismisses it,
                            // which also stalls InstallVersions.
                            MessageBox.Show("请以管理员身份，手动删除文件：\r\n" + fileInfo.FullName);
                        }
                    }
                }
            }
        }

        //复制新加载项文件到当前目录
        public static bool AddNewAddinFile(NewVersionInfo newVersionInfo)
        {
            //查找目标目录
            DirectoryInfo folder = new DirectoryInfo(newVersionInfo._installDestPath);
            // Registers the new version by copying its manifest into each Revit version folder it
            // supports, with Assembly rewritten to the matching DLL. It returns false when there
            // is no manifest, no Assembly value, no DLL found, or no version mapped.
            FileInfo[] fileInfos = folder.GetFiles("*.addin");
            if (fileInfos.Length < 1)
            {
                return false;
            }
            // Only the first .addin found in the install folder is used, in the order GetFiles
            // returns them.
            string strAddinFile = fileInfos[0].FullName;
            string strAddinFileName = Path.GetFileName(strAddinFile);

            string strAssembly = GetAddInAttributeValue(strAddinFile, "Assembly");
            // Only the file name of the manifest's Assembly is kept. The DLL is then searched for
            // anywhere under the install folder.
            strAssembly = Path.GetFileName(strAssembly);
            if (strAssembly == "")
            {
                return false;
            }

            FileInfo[] fileDlls = folder.GetFiles(strAssembly, SearchOption.AllDirectories);
            if (fileDlls.Length < 1)
            {
                return false;
            }

            //此处可能有版本风险，之前安装的版本可能没有按照版本要求来，今后这部分需要注意一下
            Dictionary<string, string> versions2Dlls = new Dictionary<string, string>();
            // With a single DLL, every Revit version from _minRevitVersion to _maxRevitVersion
            // maps to it. For min 2018 and max 2020, the keys are "2018", "2019" and "2020". If
            // min is greater than max, nothing is mapped and the method returns false.
            if (fileDlls.Length == 1)
            {
                for (int iVersion = newVersionInfo._minRevitVersion; iVersion <= newVersionInfo._maxRevitVersion; iVersion++)
                {
                    string strIVersion = iVersion.ToString();
                    versions2Dlls.Add(strIVersion, fileDlls[0].FullName);
                }
            }
            else
            {
                foreach (var fileDll in fileDlls)
                {
                    DirectoryInfo diFile = Directory.GetParent(fileDll.FullName);
                    //比如 2014,2015,2016,2019
                    if (string.Compare(diFile.Name, "2014") >= 0 && string.Compare(diFile.Name, "2030") <= 0)
                    {
                        if (diFile.Name != "" && fileDll.FullName != "")
                        {
                            // With several DLLs, each one is keyed by its parent year folder. Two
                            // DLLs under folders with the same year name make Dictionary.Add
                            // throw, which InstallVersions logs before skipping the product.
                            versions2Dlls.Add(diFile.Name, fileDll.FullName);
                        }

                        //版本不符合要求时弹框提示
                        int iCurVersion = int.Parse(diFile.Name);
                        // int.Parse runs on any folder name that falls in the string range, and a
                        // version outside min..max only shows a message; that DLL stays mapped.
                        if (iCurVersion < newVersionInfo._minRevitVersion || iCurVersion > newVersionInfo._maxRevitVersion)
                        {
                            MessageBox.Show("升级包版本不匹配");
                        }
                    }
                }
            }

            if (versions2Dlls.Count < 1)
            {
                return false;
            }

            string strAddinRootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Autodesk\\Revit\\Addins\\";
            var subDirectories2Copy = Directory.GetDirectories(strAddinRootPath);
            foreach (var subDirFullName in subDirectories2Copy)
            {
                //需确认目录名称是否为Revit版本号
                string strSubDirFolder = Path.GetFileName(subDirFullName);
                // Only Addins subfolders whose names match a mapped year receive the manifest.
                // Other folders are left alone.
                if (versions2Dlls.ContainsKey(strSubDirFolder))
                {
                    string strDestDll = versions2Dlls[strSubDirFolder];
                    if (strDestDll == "")
                    {
                        //中间某个地方的addin文件已经被损坏，无法确认dll，所以无需更新。
                        continue;
                    }
                    string strDest = Path.Combine(subDirFullName, strAddinFileName);
                    File.Copy(strAddinFile, strDest, true);

                    //以下三行代码主要是为了防止之前的addin文件已经被污染。
                    bool bRet = SetAddInAttrValue(strDest, "Assembly", strDestDll);
                    // If the copied manifest has no Assembly element to rewrite, it is removed so
                    // that no manifest points at the wrong DLL.
                    if (!bRet)
                    {
                        File.Delete(strDest);
                    }
                }
            }
            // Returns true once mapping succeeded, even if no Addins subfolder matched and nothing
            // was copied.
            return true;
        }

        /// <summary>
        /// True when the Revit add-in API reports at least one installed Revit product.
        /// </summary>
        public static bool IsInstallRevit()
        {
            List<RevitProduct> revitInstall = Autodesk.RevitAddIns.RevitProductUtility.GetAllInstalledRevitProducts();
            if (revitInstall.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only checks that the shared ProgramData Revit Addins folder exists, which the manifest
        /// scans in this class need.
        /// </summary>
        public static bool IsHaveAddinDirectory()
        {
            //Addin文件
            string strRootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Autodesk\\Revit\\Addins\\";
            if (!Directory.Exists(strRootPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches any running process whose name, lowercased, is exactly "revit".
        /// </summary>
        public static bool IsRevitRunning()
        {
            //如果Revit的进程是开启状态，则不允许升级，避免出问题.
            var processes = Process.GetProcesses();
            foreach (var p in processes)
            {
                if (p.ProcessName.ToLower() == "revit")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Kills only the first process named hwbuildingmaster, case-insensitively. It does not
        /// wait for exit, and errors from Kill propagate to the caller.
        /// </summary>
        public static void TryStopBuildMasterProcess()
        {
            string strName = "hwbuildingmaster";
            var processes = Process.GetProcesses();
            foreach (var p in processes)
            {
                if (p.ProcessName.ToLower().Equals(strName))
                {
                    p.Kill();
                    break;
                }
            }
        }
        /// <summary>
        /// Kills every process matching any of the three listed names, not just the first. Errors
        /// propagate to the caller.
        /// </summary>
        public static void TryStopOldBuildMasterProcess()
        {
            string strNamejz = "hwbuildingmaster4jz";
            string strNamejd = "hwbuildingmaster4jd";
            string strNamesg = "hwbuildingmaster4sg";
            var processes = Process.GetProcesses();
            foreach (var p in processes)
            {
                if (p.ProcessName.ToLower().Equals(strNamejz))
                {
                    p.Kill();
                }
                else if (p.ProcessName.ToLower().Equals(strNamejd))
                {
                    p.Kill();
                }
                else if (p.ProcessName.ToLower().Equals(strNamesg))
                {
                    p.Kill();
                }
            }
        }

        /// <summary>
        /// Returns false without deleting anything while Revit runs. Otherwise it tries each old
        /// root and returns true whether or not each deletion succeeded.
        /// </summary>
        public static bool AttemptDeleteOld(List<ClientVersionInfo> oldVersions)
        {
            if (IsRevitRunning())
            {
                return false;
            }

            // A root is deleted only if its path contains one of the three product keywords. Roots
            // outside such folders, for example a path chosen by the user, are never removed.
            foreach (var oldVer in oldVersions)
            {
                //保护人工，只有是此组件安装的文件才会被删除，不会影响其他正在运行的程序
                string strRootPath = oldVer._rootPath;

                //当产品名称包含“建模关键词的时候，才会进行删除”
                if (strRootPath.Contains("建模大师") || strRootPath.Contains("翻模大师") || strRootPath.Contains("族库大师"))
                {
                    DirectoryInfo dir = new DirectoryInfo(strRootPath);
                    if (dir.Exists)
                    {
                        try
                        {
                            // Deletes recursively. A failure, such as a locked file, is logged and
                            // the loop moves on to the next root.
                            dir.Delete(true);
                        }
                        catch (Exception e)
                        {
                            HwLogTool.WriteExceptionLog(e.Message);
                            continue;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes install.task into the new install folder naming the first old root. It returns
        /// false when there are no old versions or when the old root is the new folder (compared
        /// case-insensitively).
        /// </summary>
        public static bool CreateDeleteTaskFile(InstallVersionInfo info)
        {
            string strNewRootPath = info._newVersion._installDestPath;
            if (info._localVersions.Count > 0)
            {
                var ver = info._localVersions[0];
                string strRootPath = ver._rootPath;

                if (strNewRootPath.ToLower() == strRootPath.ToLower())
                {
                    //避免，继续重新安装
                    return false;
                }

                // The file is only written when the old root still exists, for example because
                // AttemptDeleteOld was skipped or failed. The method returns true either way.
                if (Directory.Exists(strRootPath))
                {
                    //创建删除文件
                    string strInstallTaskFile = Path.Combine(info._newVersion._installDestPath, "install.task");
                    {
                        FileStream fs = new FileStream(strInstallTaskFile, FileMode.Create, FileAccess.Write);
                        string strOld = "删除=" + strRootPath + "$$$";
                        byte[] oldBytes = System.Text.Encoding.UTF8.GetBytes(strOld);

                        //反转
                        byte[] newBytes = new byte[oldBytes.Length];
                        int iTurnIndex = 0;
                        // The UTF-8 bytes of the text are written in reverse order. For example,
                        // "AB$$$" becomes the bytes of "$$$BA", so a reader must reverse the bytes
                        // again before decoding.
                        for (int i = oldBytes.Length - 1; i >= 0; --i)
                        {
                            newBytes[iTurnIndex++] = oldBytes[i];
                        }
                        fs.Write(newBytes, 0, newBytes.Length);
                        fs.Close();
                    }
                }
                return true;
            }
            return false;
        }

        //获取包含的属性值
        public static string GetAddInAttributeValue(string fileFullName, string attrName)
        {
            //xml结构是确定的，就不见循环了，固定搜索
            if (!File.Exists(fileFullName))
            {
                // Returns the inner text of the first element with this name anywhere in the
                // manifest, or "" if the file is missing, cannot be parsed as XML, or lacks the
                // element. Callers rely on "" rather than null.
                return "";
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs and other external resources referenced by the file are not
            // fetched while loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(fileFullName);
            }
            catch (System.Exception)
            {
                return "";
            }
            // attrName is used directly as an element name in the XPath "//name", so it must be a
            // plain element name such as "AddInId" or "Assembly".
            var temp = doc.SelectSingleNode("//" + attrName);
            if (temp != null)
            {
                return temp.InnerText;
            }
            return "";
        }

        /// <summary>
        /// Replaces the text of the first element with this name and saves the file in place. It
        /// returns false if the file is missing, cannot be parsed, or has no such element, and
        /// leaves the file unchanged in those cases.
        /// </summary>
        public static bool SetAddInAttrValue(string fileFullName, string attrName, string value)
        {
            if (!File.Exists(fileFullName))
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(fileFullName);
            }
            catch (Exception)
            {
                return false;
            }

            var temp = doc.SelectSingleNode("//" + attrName);
            if (temp != null)
            {
                temp.InnerText = value;
                doc.Save(fileFullName);
                return true;
            }

            return false;
        }


        public static void CopySelfToAppDirectory()
        {
            try
            {
                string programDataDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string uninstallDic = programDataDic + "\\GaltaRiaProgram\\install";
                if (!Directory.Exists(uninstallDic))
                {
                    CreateDirectoryWithFullControl(uninstallDic);
                }
                string strInstallExe = Path.Combine(uninstallDic, "uninstall.exe");
                var p = Process.GetCurrentProcess();
                string strCurrentFile = p.MainModule.FileName;
                File.Copy(strCurrentFile, strInstallExe, true);
            }
            catch (System.Exception e)
            {
                HwLogTool.WriteExceptionLog(e.Message);
            }
        }

        /// <summary>
        /// Creates the folder, including any missing parents, and then adds the Users
        /// read-and-execute rule. If setting the rule fails, the folder still exists.
        /// </summary>
        public static void CreateDirectoryWithFullControl(string dirPath)
        {
            Directory.CreateDirectory(dirPath);
            AddSecurityControll2Folder(dirPath);
        }

        /// <summary>
        /// Adds one inheritable Allow rule to the folder's existing ACL and saves it. Existing
        /// rules are kept, and errors are ignored.
        /// </summary>
        public static void AddSecurityControll2Folder(string dirPath)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                var security = dirInfo.GetAccessControl(AccessControlSections.All);

                //InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit
                //表示子目录及文件都继承此权限；普通用户只能读取和运行，不能改写其中的程序
                InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                // The account is given by the name "Users", which is resolved when the ACL is
                // applied.
                FileSystemAccessRule computerRules = new FileSystemAccessRule("Users", FileSystemRights.ReadAndExecute, inherits, PropagationFlags.None, AccessControlType.Allow);
                bool modified = false;
                // The Add mode merges the rule into the ACL, and the modified flag it returns is
                // not checked.
                security.ModifyAccessRule(AccessControlModification.Add, computerRules, out modified);
                dirInfo.SetAccessControl(security);
            }
            catch (Exception)
            {

            }
        }


    }
}
