/*
 * Queries the server for a product's newest published version, fills a NewVersionInfo from the
 * reply, asks the server for a download URL for each file key, and then downloads each file into
 * the temp folder while reporting combined progress. The calls must run in order.
 * ApplyForNewVersionFromServer sets the file key, hash and size and clears the URL.
 * ApplyDownloadUrl fills the URL, and DownloadFiles reads all of these and sets the local path.
 * The first two steps report failure by returning false, while DownloadFiles lets download errors
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using HWCommonTool;
using HWInstallProcess.api.rest;
using HWHTTPClient.bean;
using HWHTTPClient;
using System.Threading;
using System.Threading.Tasks;

namespace HWInstallProcess
{
    public class HWInstallNetService
    {
        /// <summary>
    	/// 申请其他软件产品最新版本信息
    	/// </summary>
    	/// <param name="iProductId">软件产品标识</param>
    	/// <param name="requestVersion">用户当前内部版本号</param>
    	/// <param name="loginUserId">登录用户Id</param>
    	/// <param name="newVersion">返回的最新软件版本信息</param>
    	/// <returns>TRUE=成功申请</returns>
        public static bool ApplyForNewVersionFromServer(int iProductId, string requestVersion, string loginUserId, NewVersionInfo newVersion)
        {
            // The caller supplies the object to fill; without one nothing is requested.
            if (newVersion == null) { return false; }
            api.bean.SoftPublishVersionInfo versionInfo = null;
            try
            {
                SoftPublishVersionRestProxy softPublishVersionRestProxy = new SoftPublishVersionRestProxy();
                // "64" is sent as the platform segment; the proxy returns null without any request
                // if that argument is empty.
                versionInfo = softPublishVersionRestProxy.GetSoftPublishVersion(iProductId, requestVersion, "64", loginUserId);
            }
            catch (Exception)
            {
                return false;
            }

            // The == "" tests let a null field through, and such a field is caught later only
            // where it is parsed. fileSize must be at least 1 because it feeds the progress total
            // and the completion test.
            if (versionInfo == null
                || versionInfo.version == ""
                || versionInfo.lowestRevitVersion2Support == ""
                || versionInfo.highestRevitVersion2Support == ""
                || versionInfo.fileKey == ""
                || versionInfo.fileSize < 1
               )
            { return false; }



            newVersion._productName = HWInstallTool.ValidProductInfo[iProductId].Item1; //软件产品名称
            newVersion._versionName = versionInfo.version;      // 版本号
            newVersion._applyTitle = versionInfo.title;         //增加发布标题
            newVersion._applyContent = versionInfo.content;     // 更新内容描述
            // The URL is cleared here and filled only by ApplyDownloadUrl, so a freshly applied
            // version cannot be downloaded until that call succeeds.
            newVersion._applyVersionUrl = "";

            try
            {
                // Text such as "2019a", or a null that passed the empty check, makes int.Parse
                // throw, and the method returns false; the fields already written above stay in
                // newVersion.
                newVersion._minRevitVersion = int.Parse(versionInfo.lowestRevitVersion2Support);
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                newVersion._maxRevitVersion = int.Parse(versionInfo.highestRevitVersion2Support);
            }
            catch (Exception)
            {
                return false;
            }

            newVersion._applyFileKey = versionInfo.fileKey;      // 软件发布文件标识
            newVersion._applyFileHash = versionInfo.fileHash;    // 发布文件hash码
            newVersion._fileSize = versionInfo.fileSize;    // 软件文件大小
            return true;
        }

        /// <summary>
        /// Requests a URL for every entry and afterwards keeps only the entries that succeeded; it
        /// always returns true. Removal waits until after the loop because changing a List during
        /// foreach throws, and it matches by product id, so every entry sharing a failed id is
        /// dropped.
        /// </summary>
        public static bool ApplyDownloadUrl(List<InstallVersionInfo> allInstallInfos)
        {
            List<int> failProductIds = new List<int>();
            foreach (var install in allInstallInfos)
            {
                bool success = ApplyDownloadUrl(install._newVersion);
                if (!success)
                {
                    failProductIds.Add(install._iProductId);
                }
            }
            foreach (var key in failProductIds)
            {
                allInstallInfos.RemoveAll(p => p._iProductId == key);
            }
            return true;
        }
        public static bool ApplyDownloadUrl(NewVersionInfo newVersion)
        {
            try
            {
                SoftPublishVersionRestProxy softPublishVersionRestProxy = new SoftPublishVersionRestProxy();
                // The out argument writes straight into the field, so after a failed request
                // _applyVersionUrl holds the proxy's null and the method returns false.
                bool success = softPublishVersionRestProxy.applyDownloadURL4SoftPublishVersion(newVersion._applyFileKey, out newVersion._applyVersionUrl);
                //表示网路访问出现异常
                if (!success || newVersion._applyVersionUrl == "") { return false; }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The task ends when every file is downloaded; a network or IO error fails it, so callers
        /// await it to catch errors. Only OperationCanceledException is handled inside.
        /// </summary>
        public static async Task DownloadFiles(List<InstallVersionInfo> allInstallInfos, Action<List<InstallVersionInfo>, long, long, string, string> action)
        {
            // The total covers every entry, including any skipped below, and stays fixed; files of
            // 100 and 300 bytes give allSize 400.
            long allSize = 0;
            foreach (InstallVersionInfo install in allInstallInfos)
            {
                allSize += install._newVersion._fileSize;
            }
            long downSuccessFileSize = 0;
            foreach (var install in allInstallInfos)
            {
                string name = install._newVersion._applyFileKey;
                
                // The file key is flattened into one file name by turning '/' and each invalid
                // file-name character into '_', e.g. "soft/v1/a.zip" becomes "soft_v1_a.zip".
                name =name.Replace('/','_');
                foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(invalidChar, '_');
                }
                string tempFolder = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
                string localPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempFolder, name));
                string localFolder = System.IO.Path.GetDirectoryName(localPath);
                // The resolved path is kept only if its folder is the temp folder itself
                // (case-insensitive, trailing separator ignored). A name like ".." resolves
                // outside it, so that entry is skipped with no download and no local path set.
                if (localFolder == null
                    || !string.Equals(localFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar),
                                      tempFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar),
                                      StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                install._newVersion._downloadZipLocalPath = localPath;

                FileBasicInfo fileinfo = new FileBasicInfo();
                fileinfo.FileHash = install._newVersion._applyFileHash;
                fileinfo.FileKey = install._newVersion._applyFileKey;
                fileinfo.Filename = name;
                fileinfo.FileSize = install._newVersion._fileSize;
                fileinfo.FileUrl = install._newVersion._applyVersionUrl;


                // Nothing here cancels this source, so the catch below applies only when the
                // download client raises OperationCanceledException itself.
                CancellationTokenSource cancellation = new CancellationTokenSource();
                Action<FileDownResult> onProgress = (fileDownResult) =>
                {
                    //表示每个文件下载完成了.
                    long current = 0;
                    // A file counts as finished when the reported bytes equal its expected size,
                    // and that size is then added to the running total. With files of 100 and 300
                    // bytes: 50 bytes of the first gives current 50; reporting 100 raises the
                    // total to 100; 120 bytes of the second gives 220 of 400.
                    if (fileDownResult.fileSize4HasDownloaded == install._newVersion._fileSize)
                    {
                        downSuccessFileSize += fileDownResult.fileSize4HasDownloaded;
                        current = downSuccessFileSize;
                    }
                    else
                    {
                        current = downSuccessFileSize + fileDownResult.fileSize4HasDownloaded;
                    }

                    action(allInstallInfos, current, allSize, fileDownResult.speed, fileDownResult.remainTime);
                };
                // Progress<T> posts the callback to the SynchronizationContext captured here, so
                // the action runs on the UI thread when there is one, and on the thread pool
                // otherwise.
                IProgress<FileDownResult> progress = new Progress<FileDownResult>(onProgress);
                try { 
                    // Files download one at a time in list order. A cancellation moves on to the
                    // next file; any other exception ends the method and skips the remaining
                    // files.
                    await HWFileDownloadClient.getInstance().DownAsync(fileinfo, install._newVersion._downloadZipLocalPath, progress, cancellation.Token);
                }
                catch (OperationCanceledException)
                {

                }
            }

        }
    }
}
