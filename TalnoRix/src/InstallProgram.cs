/*
 * Drives the install, update and uninstall flows as chains of modal windows, where each step runs
 * only if the previous dialog returned true. The flows share static fields: the target folder, the
 * install mode and the list of InstallVersionInfo entries. Windows read and change these fields,
 * and the install and update flows end by walking the list to report each product to the server
 * with the machine's hardware code. The install flow also loads the last target folder from
 * InstallDir.ini and writes it back after a successful run. Each flow catches any exception and
 * only logs its message.
 */
using HWCommonTool.IniTool;
using HWCommonTool.PathTool;
using HWInstallProcess;
using HWInstallProcess.api.rest;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using HWCommonTool.CommonUtil;
using System;

namespace TalnoRix
{
  public class InstallProgram
  {
    /// <summary>
    /// Steps run in this order: read the saved folder, first window, optional product selection,
    /// download, success window, save the folder, report. A cancel at any of the first three
    /// dialogs returns before the ini file is written or anything is reported.
    /// </summary>
    public static void RunInstall()
    {
      try
      {
        string localConfigPath = HWPathUtility.GetCommonConfigDir();
        string pathDestPath = Path.Combine(localConfigPath, "InstallDir.ini");
        // If the ini file is missing, or its Path entry is empty, _destPathDic keeps its current
        // value.
        if (File.Exists(pathDestPath))
        {
          string savePath = IniTool.GetPrivateProfileString("InstallDir", "Path", pathDestPath);
          if (!String.IsNullOrEmpty(savePath))
          {
            _destPathDic = savePath;
          }
        }



        FirstWindow windowSelectProduct = new FirstWindow();
        if(!(windowSelectProduct.ShowDialog()??false))
        {
          return;
        }

        if(_bUserDefineInstall)
        {
          SelectPathWindow selectPathWindow = new SelectPathWindow();
          if(!(selectPathWindow.ShowDialog() ?? false))
          {
            return;
          }

          // Products the user unticked are removed from the shared list, so the download and
          // report steps skip them. RemoveAll drops every entry with that id.
          foreach(int iCheckFalseId in selectPathWindow._checkFalseProductIds)
          {
            _allInstallInfos.RemoveAll(p => p._iProductId == iCheckFalseId);
          }
        }

        DownloadWindow downloadWindow = new DownloadWindow();
        if (!(downloadWindow.ShowDialog() ?? false))
        {
          return;
        }

        InstallSuccessWindow installSuccess = new InstallSuccessWindow();
        installSuccess.ShowDialog();


        // The config folder may not exist on a first install, so it is created before the ini is
        // written. This lets the next run read back the chosen folder.
        if(!Directory.Exists(localConfigPath))
        {
          HWInstallTool.CreateDirectoryWithFullControl(localConfigPath);
        }
        IniTool.WritePrivateProfileString("InstallDir", "Path", _destPathDic, pathDestPath);


        HWHardwareCodeUtil.DisableFips();
        SoftPublishVersionRestProxy pSoftPublishVersionRestProxy = new SoftPublishVersionRestProxy();
        // The hardware code is computed once and sent with every product's report.
        string hardwareCode = HWHardwareCodeUtil.getHardwareCode();
        foreach (InstallVersionInfo infoData in _allInstallInfos)
        {
          pSoftPublishVersionRestProxy.reportInstallClient(infoData._iProductId, infoData._newVersion._versionName, hardwareCode);
        }
      }
      catch (Exception uex)
      {
        LogTool.WriteExceptionLog(uex.Message);
      }
    }

    /// <summary>
    /// Runs the update flow. A non-empty hwServer replaces the server domain for all later REST
    /// calls. A bSilent of 1 checks for a new version without showing the window. The window's
    /// _bHasNewVersion and _newVersion decide whether to update and to which version.
    /// </summary>
    public static void RunUpdate(string hwServer, int updateProductId, string curVersion, string maxVersionCanUse, int bSilent, string userid)
    {
      try
      {
        _loginUserId = userid;
        if (!string.IsNullOrEmpty(hwServer))
        {
          HWInstallProcess.api.rest.SoftPublishVersionRestProxy._serverDomainName = hwServer;
        }
        CheckNewVersionWindow checkNewVersionWindow = new CheckNewVersionWindow(updateProductId, curVersion);
        if (1 == bSilent)
        {
          checkNewVersionWindow.CheckNewVersion_Silent();
        }
        else
        {
          checkNewVersionWindow.ShowDialog();
        }
        
        if (!checkNewVersionWindow._bHasNewVersion)
        {
          return;
        }

        // Keeps the first old version whose version string equals curVersion and whose root folder
        // exists. The break caps the list at one entry, so the count check below fails only when
        // no such install is found.
        List<ClientVersionInfo> allLocals = new List<ClientVersionInfo>();
        foreach (ClientVersionInfo c in checkNewVersionWindow._allOldVersions)
        {
          if (c._version == curVersion && Directory.Exists(c._rootPath))
          {
            allLocals.Add(c);
            break;
          }
        }
        checkNewVersionWindow._allOldVersions.Clear();
        if (allLocals.Count != 1)
        {
          MessageBox.Show("在线升级出错！老版本信息异常！");
          return;
        }

        // New files go into the parent of the old root folder. For example, a root of
        // D:\Tools\Product\3.1 gives a target of D:\Tools\Product.
        DirectoryInfo parentDir = Directory.GetParent(allLocals[0]._rootPath);
        _destPathDic = parentDir.FullName;
        if (!Directory.Exists(_destPathDic))
        {
          MessageBox.Show("在线升级出错！安装地址异常！");
          return;
        }

        InstallVersionInfo installInfo = new InstallVersionInfo(updateProductId);
        installInfo._newVersion = checkNewVersionWindow._newVersion;
        installInfo._localVersions = allLocals;
        _allInstallInfos.Add(installInfo);

        // Product 6 is queued alongside the updated product. RunUnInstall gives the same id its
        // own branch.
        int installProductId = 6;

        #region 安装cm
        List<ClientVersionInfo> localInstallClientVersions = new List<ClientVersionInfo>();
        NewVersionInfo newestVersionInfo = new NewVersionInfo();
        // Product 6 is skipped only when exactly one local install exists, its version equals the
        // newest server version and its entry DLL file is present. Otherwise it is added to the
        // shared list for download.
        if (InstallProcess.PreparInstallInfo(installProductId, "", localInstallClientVersions, newestVersionInfo, false))
        {
          bool bRemoveReqVersion = false;
          if (localInstallClientVersions.Count == 1)
          {
            if (localInstallClientVersions[0]._version.Equals(newestVersionInfo._versionName)
              && File.Exists(localInstallClientVersions[0]._entryDllPath))
            {
              bRemoveReqVersion = true;
            }
          }

          if (!bRemoveReqVersion)
          {
            InstallVersionInfo installInfoOne = new InstallVersionInfo(installProductId);
            installInfoOne._newVersion = newestVersionInfo;
            installInfoOne._localVersions = localInstallClientVersions;
            _allInstallInfos.Add(installInfoOne);
          }
        }


        #endregion 安装cm

        UpdateWindow updateWindow = new UpdateWindow();
        updateWindow._maxVersionCanUse = maxVersionCanUse;
        updateWindow.ShowDialog();
        // Only an explicit false ends the flow here; a null result goes on to the download step.
        if (updateWindow.DialogResult == false)
        {
          //取消
          return;
        }

        // Download URLs are requested for every queued entry, meaning the updated product and
        // possibly product 6, before the download window opens.
        if(!HWInstallProcess.HWInstallNetService.ApplyDownloadUrl(_allInstallInfos))
        {
          MessageBox.Show("向服务器请求下载地址出错");
          return;
        }

        var downloadWindow = new UpdateDownloadWindow();
        downloadWindow.ShowDialog();
        if(downloadWindow.DialogResult == false)
        {
          //取消
          return;
        }

        var updateSuccess = new UpdateSuccess(updateProductId);
        updateSuccess.ShowDialog();

        HWHardwareCodeUtil.DisableFips();
        HWInstallProcess.api.rest.SoftPublishVersionRestProxy pSoftPublishVersionRestProxy = new HWInstallProcess.api.rest.SoftPublishVersionRestProxy();
        string hardwareCode = HWHardwareCodeUtil.getHardwareCode();
        foreach (InstallVersionInfo infoData in _allInstallInfos)
        {
          // Update reports carry the login user id, which install reports do not.
          pSoftPublishVersionRestProxy.reportUpdateClient(infoData._iProductId, userid, infoData._newVersion._versionName, hardwareCode);
        }
      }

      catch (Exception uex)
      {
        LogTool.WriteExceptionLog(uex.Message);
      }
      return;
    }

    /// <summary>
    /// Asks for confirmation first, then shows the uninstall window. Id 6 uses the parameterless
    /// constructor, and any other id is passed to the window. This flow sends no report.
    /// </summary>
    public static void RunUnInstall(int uninstallProductId)
    {
      try
      {
        DetermineDlg determineDlgWindow = new DetermineDlg();
        bool? result = determineDlgWindow.ShowDialog();
        if (!(result ?? false))
        {
          return;
        }
        if(6 == uninstallProductId)
        {
          UninstallWindow uninstallWindow = new UninstallWindow();
          if (!(uninstallWindow.ShowDialog() ?? false))
          {
            return;
          }
        }
        else
        {
          UninstallWindow uninstallWindow = new UninstallWindow(uninstallProductId);
          if (!(uninstallWindow.ShowDialog() ?? false))
          {
            return;
          }
        }

        UninstallSuccessWindow successWindow = new UninstallSuccessWindow();
        successWindow.ShowDialog();

        


      }
      catch (Exception uex)
      {
        LogTool.WriteExceptionLog(uex.Message);
      }
    }


    /// <summary>
    /// Keys the product table for the window titles. It must also appear among the prepared
    /// versions, or SelectPathWindow reports an error.
    /// </summary>
    public static int _mainInstallProductId = 3;
    public static string _loginUserId = "";
    public static string _requestVersion = "";
    //是否连带其他产品一起安装
    public static bool _bContainOtherProduct = true;
    //是否单机安装
    public static bool _bOfflineInstall = false;
    /// <summary>
    /// Shared work list. It is filled by version preparation or by RunUpdate, pruned by the ids
    /// unticked in SelectPathWindow, then read by the download and report steps.
    /// </summary>
    public static List<InstallVersionInfo> _allInstallInfos = new List<InstallVersionInfo>();



    public static bool _bUserDefineInstall = false;
    /// <summary>
    /// Holds the target folder. It starts at this default and is replaced by the ini entry, by the
    /// folder dialog, or during updates by the old version's parent folder. It is written back to
    /// the ini after a successful install.
    /// </summary>
    public static string _destPathDic = @"C:\alvotor";
  }
}
