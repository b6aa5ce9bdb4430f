/*
 * Works out what the installer should do from its command line, then gathers for each product the
 * locally installed versions and a description of the new version. GetExeMode turns the arguments
 * into install, update, uninstall or an error mode and fills its out values. PreparAllInfos loops
 * over the product table and calls PreparInstallInfo for each product. PreparInstallInfo reads
 * local add-in files, then takes the new version from the server or, in offline mode, from a
 * package embedded in the executable via ApplyForNewVersionFromLocal and ExtractZipStreamToTemp.
 * The shared offline flag on InstallProgram chooses that branch, and the same flag makes
 * IsInternetConnected report a connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.RevitAddIns;
using HWInstallProcess;
using MessageBox = System.Windows.MessageBox;

namespace TalnoRix
{
    class InstallProcess
    {
        /// <summary>
        /// Win32 WinINet call. The second argument is reserved and is passed as 0. The out value
        /// receives connection flags that are not read here.
        /// </summary>
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int conState, int reder);
        /// <summary>
        /// In offline mode the packages ship inside the executable, so the network check is skipped
        /// and a connection is reported even without a network.
        /// </summary>
        public static bool IsInternetConnected()
        {
            if (InstallProgram._bOfflineInstall)
            {
                return true;
            }
            int conState = 0;
            if (InternetGetConnectedState(out conState, 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Run mode chosen from the command line. eOther marks arguments that named a mode but
        /// failed validation.
        /// </summary>
        public enum ExeType
        {
            eInstall,
            eUpdate,
            eUninstall,
            eOther,
        };
        /// <summary>
        /// Every out value is reset first, so after eOther or eInstall callers see zeros and empty
        /// strings. No arguments, or a first argument other than "update" or "uninstall", mean a
        /// normal install. An update needs exactly seven arguments: "update 3 1.0.0 2.0.0 1 S U"
        /// gives product 3, current version 1.0.0, limit 2.0.0, silent flag 1, server S and user U.
        /// An uninstall needs exactly two arguments, as in "uninstall 3".
        /// </summary>
        public static ExeType GetExeMode(string[] args, out int updateProductId, out string curVersion, out string maxVersionCanUse, 
            out int bSilent, out int uninstallProductId, out string hwServer, out string userid)
        {
            updateProductId = 0;
            curVersion = "";
            maxVersionCanUse = "";
            uninstallProductId = 0;
            bSilent = 0;
            hwServer = "";
            userid = "";
            if (args.Length == 0)
            {
                return ExeType.eInstall;
            }
            string strOptionCode = args[0];
            if (strOptionCode == "update")
            {
                if (args.Length != 7)
                {
                    LogTool.WriteExceptionLog("update error: Length");
                    return ExeType.eOther;
                }

                try
                {
                    updateProductId = int.Parse(args[1]);
                }
                catch (Exception ex)
                {
                    LogTool.WriteExceptionLog("update error: updateProductId" + ex.Message);
                    return ExeType.eOther;
                }
                // The id must both parse and be a key of the product table. An unknown id is
                // rejected in the same way as a malformed one.
                if (!HWInstallTool.ValidProductInfo.ContainsKey(updateProductId))
                {
                    LogTool.WriteExceptionLog("update error: updateProductId");
                    return ExeType.eOther;
                }
                curVersion = args[2];
                if (curVersion == "")
                {
                    LogTool.WriteExceptionLog("update error: curVersion");
                    return ExeType.eOther;
                }
                maxVersionCanUse = args[3];
                if (maxVersionCanUse == "")
                {
                    LogTool.WriteExceptionLog("update error: maxVersionCanUse");
                    return ExeType.eOther;
                }
                // The silent flag is kept as an int and passed unchanged to the update run.
                bSilent = int.Parse(args[4]);

                // Unlike the version fields, an empty server or user id does not reject the
                // update. It is logged and replaced by a fixed default.
                hwServer = args[5];
                if (hwServer == "")
                {
                    LogTool.WriteExceptionLog("update error: hwServer");
                    hwServer = "common.buildtools.example";
                }

                userid = args[6];
                if (userid == "")
                {
                    LogTool.WriteExceptionLog("update error: userid");
                    userid = "youke";
                }
                return ExeType.eUpdate;
            }
            else if (strOptionCode == "uninstall")
            {
                if (args.Length != 2)
                {
                    LogTool.WriteExceptionLog("uninstall error: Length");
                    return ExeType.eOther;
                }
                string productIdStr = args[1];
                if (string.IsNullOrEmpty(productIdStr))
                {
                    LogTool.WriteExceptionLog("uninstall error");

                    return ExeType.eOther;
                }
                try
                {
                    uninstallProductId = int.Parse(productIdStr);
                }
                catch (Exception)
                {
                    LogTool.WriteExceptionLog("uninstall error");

                    return ExeType.eOther;
                }
                return ExeType.eUninstall;
            }
            else
            {
                return ExeType.eInstall;
            }
        }
        /// <summary>
        /// Appends one entry to allInstallInfos for each product that prepared successfully. With
        /// bContainOtherProduct false, only iMainProductId is considered. Products that fail are
        /// skipped silently and the method returns true regardless, so the result carries no
        /// failure information; only the list contents do.
        /// </summary>
        public static bool PreparAllInfos(int iMainProductId,string requestVersion, bool bContainOtherProduct,List<InstallVersionInfo> allInstallInfos)
        {
            foreach (int iProductId in HWInstallTool.ValidProductInfo.Keys)
            {
                if (!bContainOtherProduct && iProductId != iMainProductId)
                {
                    continue;
                }
                // Each product gets fresh containers, so entries never share lists.
                List<ClientVersionInfo> oldVersionInfos = new List<ClientVersionInfo>();
                NewVersionInfo newVersionInfo = new NewVersionInfo();
                if (PreparInstallInfo(iProductId, requestVersion, oldVersionInfos, newVersionInfo))
                {
                    InstallVersionInfo install = new InstallVersionInfo(iProductId);
                    install._newVersion = newVersionInfo;
                    install._localVersions = oldVersionInfos;
                    allInstallInfos.Add(install);
                }
            }
            return true;
        }

        /// <summary>
        /// Fills oldVersions from the product's local add-in files. It then fills newVersion from
        /// the embedded package in offline mode, or from the server otherwise, and returns the
        /// result of that step. It fails early for a null list or an id missing from the product
        /// table.
        /// </summary>
        public static bool PreparInstallInfo(int iProductId,string requestVersion, List<ClientVersionInfo> oldVersions, 
            NewVersionInfo newVersion, bool bUpdate = false)
        {
            if (oldVersions == null)
            {
                return false;
            }
            if (!HWInstallTool.ValidProductInfo.ContainsKey(iProductId))
            {
                return false;
            }
            HWInstallTool.CheckLocalOldVersion_ByAddinFile(iProductId, oldVersions);
            if (InstallProgram._bOfflineInstall)
            {
                return ApplyForNewVersionFromLocal(iProductId, newVersion);
            }
            return HWInstallNetService.ApplyForNewVersionFromServer(iProductId, requestVersion, InstallProgram._loginUserId, newVersion);
        }

        /// <summary>
        /// Copies the whole embedded stream into a new temp file and returns its path. The GUID
        /// suffix keeps repeated runs from overwriting each other's packages. A null stream returns
        /// an empty path, which the caller's File.Exists check then rejects.
        /// </summary>
        private static string ExtractZipStreamToTemp(Stream stream, string fileName)
        {
            if (stream == null)
            {
                return "";
            }
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);

            //设置当前流的位置为流的开始 
            stream.Seek(0, SeekOrigin.Begin);
            // For fileName "BuildMaster(MEP)" this gives BuildMaster(MEP)_<guid>.zip inside the
            // user's temp folder.
            string guidFileName = fileName + "_" + Guid.NewGuid().ToString() + ".zip";
            string systemTempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), guidFileName);

            FileStream zip = new FileStream(systemTempPath, FileMode.Create);
            BinaryWriter binWriter = new BinaryWriter(zip);
            binWriter.Write(bytes);
            binWriter.Close();
            zip.Close();
            return systemTempPath;
        }

        /// <summary>
        /// Offline counterpart of the server request. Only product ids 2, 3 and 5 have an embedded
        /// package and a fixed version name. Any other id leaves the path empty, so File.Exists
        /// fails and the method returns false. On success the server-only fields are blanked, the
        /// size is 0, and the download path points at the extracted temp zip, so later steps
        /// install from that file.
        /// </summary>
        public static bool ApplyForNewVersionFromLocal(int  iProductId,NewVersionInfo newVersion)
        {
            if(newVersion == null)
            {
                return false;
            }
            string systemTempPath = "";
            if (iProductId == 2)
            {
                Stream aecZip = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalnoRix.resource.BuildMaster(AEC).zip");
                newVersion._versionName = "3.0.0";
                systemTempPath = ExtractZipStreamToTemp(aecZip, "BuildMaster(AEC)");
            }
            else if (iProductId == 3)
            {
                Stream mepZip = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalnoRix.resource.BuildMaster(MEP).zip");
                newVersion._versionName = "2.0.0";
                systemTempPath = ExtractZipStreamToTemp(mepZip, "BuildMaster(MEP)");
            }
            else if (iProductId == 5)
            {
                Stream cstZip = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalnoRix.resource.BuildMaster(CST).zip");
                newVersion._versionName = "1.0.0";
                systemTempPath = ExtractZipStreamToTemp(cstZip, "BuildMaster(CST)");
            }
            if (!File.Exists(systemTempPath))
            {
                return false;
            }
            newVersion._productName = HWInstallTool.ValidProductInfo[iProductId].Item1;
            newVersion._applyTitle = "";
            newVersion._applyContent = "";
            newVersion._applyFileKey = "";
            newVersion._applyFileHash = "";
            newVersion._applyVersionUrl = "";
            newVersion._fileSize = 0;
            newVersion._downloadZipLocalPath = systemTempPath;
            newVersion._installDestPath = "";
            // These limits feed the success window's version filter. That filter accepts any
            // installed product whose name contains a year from 2014 through 2018.
            newVersion._minRevitVersion = 2014;
            newVersion._maxRevitVersion = 2018;
            return true;
        }

        /// <summary>
        /// Copies the running executable to uninstall.exe under a fixed folder in the common
        /// application data directory, overwriting any earlier copy. If the folder is missing, it
        /// is first created with full-control rights. Failures are only logged, so a failed copy
        /// never aborts the install that came before it.
        /// </summary>
        public static void CopySelfToAppDirectory()
        {
            try
            {
                string strSystemAppDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\GaltaRiaProgram" + "\\install";
                if (!Directory.Exists(strSystemAppDir))
                {
                    HWInstallTool.CreateDirectoryWithFullControl(strSystemAppDir);
                }
                string uninstallPath = System.IO.Path.Combine(strSystemAppDir, "uninstall.exe");
                string executingPath = Process.GetCurrentProcess().MainModule.FileName;
                File.Copy(executingPath, uninstallPath, true);
            }
            catch (Exception ex)
            {
                LogTool.WriteExceptionLog(ex.Message);
            }
        }
    }

}
