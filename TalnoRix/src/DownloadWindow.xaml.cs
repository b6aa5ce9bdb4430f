/*
 * Runs the install flow for the products held in InstallProgram's shared state, showing progress
 * in a draggable window. On load, DownloadFiles awaits Apply. On a worker thread, Apply fetches
 * install information unless the install is user-defined, drops extra products that need no
 * update, and requests download URLs for online installs; after fetching, and again after the URL
 * request, it checks that the main product is still in _allInstallInfos. Offline installs then run
 * directly, while online ones download with DownloadProgress as the callback, which starts the
 * install once the byte counts meet. Success sets DialogResult to true, which closes the window
 * without the closing prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using HWInstallProcess;

namespace TalnoRix
{
    public partial class DownloadWindow : Window
    {
        /// <summary>
        /// Full width of the progress bar; DownloadProgress scales the filled rectangle against it.
        /// </summary>
        private const int ProgressWidth = 700;

        public DownloadWindow()
        {
            this.InitializeComponent();

            this.rectProcessBorder.Width = ProgressWidth;
        }

        private void windowLoaded(object sender, RoutedEventArgs e)
        {
            introduceImg.Source = new BitmapImage(new Uri("../Image/jdIntroduce.png", UriKind.Relative));
            if (InstallProgram._bOfflineInstall)
            {
                this.downStatus.Text = "正在安装...";
            }
            this.DownloadFiles();
        }

        private Task<bool> Apply()
        {
            return Task.Run(() =>
            {
                // A user-defined install skips the server request and uses whatever
                // _allInstallInfos already holds.
                if (!InstallProgram._bUserDefineInstall)
                {
                    bool bFind =
                        InstallProcess.PreparAllInfos(InstallProgram._mainInstallProductId, InstallProgram._requestVersion,
                            InstallProgram._bContainOtherProduct, InstallProgram._allInstallInfos);

                    // Fails when the request fails, returns nothing, or returns no entry for the
                    // main product; extra products alone are not enough.
                    if (!bFind || InstallProgram._allInstallInfos.Count < 1 ||
                        InstallProgram._allInstallInfos
                            .Find(p => p._iProductId == InstallProgram._mainInstallProductId) == null)
                    {
                        MessageBox.Show("向服务器请求版本出错");
                        return false;
                    }
                }

                if (InstallProgram._bContainOtherProduct)
                {
                    // Ids are collected first and removed after the loop, because removing from
                    // _allInstallInfos while enumerating it would throw.
                    List<int> checkFalseId = new List<int>();

                    foreach (InstallVersionInfo info in InstallProgram._allInstallInfos)
                    {
                        // The main product is never pruned; only extra products are checked.
                        if (info._iProductId != InstallProgram._mainInstallProductId)
                        {
                            bool bFileError = false;
                            // Starts empty, which counts as 0, so any local version compares
                            // greater; with no local versions, maxVersion stays empty and the
                            // product is kept unless its new version is also 0.
                            string maxVersion = "";
                            foreach (ClientVersionInfo cInfo in info._localVersions)
                            {
                                if (!Directory.Exists(cInfo._rootPath) || !File.Exists(cInfo._entryDllPath))
                                {
                                    // A missing folder or entry file keeps the product in the
                                    // list, whatever its versions.
                                    bFileError = true;
                                    break;
                                }

                                // Versions are compared part by part as numbers, so 2.10.0 is
                                // newer than 2.9.0.
                                if (HWInstallTool.CompareVersion(cInfo._version, maxVersion) > 0)
                                {
                                    maxVersion = cInfo._version;
                                }
                            }

                            if (!bFileError)
                            {
                                // Example: local 1.2 and 1.5 give maxVersion 1.5; a new version of
                                // 1.5 removes the product, while 1.6 keeps it.
                                if (HWInstallTool.CompareVersion(info._newVersion._versionName, maxVersion) <= 0)
                                {
                                    checkFalseId.Add(info._iProductId);
                                }
                            }
                        }
                    }

                    foreach (int checkId in checkFalseId)
                    {
                        InstallProgram._allInstallInfos.RemoveAll(p => p._iProductId == checkId);
                    }
                }

                // Offline installs need no URLs, so this request and its check only run online.
                if (!InstallProgram._bOfflineInstall)
                {
                    HWInstallNetService.ApplyDownloadUrl(InstallProgram._allInstallInfos);
                    if (InstallProgram._allInstallInfos.Count < 1 ||
                        InstallProgram._allInstallInfos
                            .Find(p => p._iProductId == InstallProgram._mainInstallProductId) == null)
                    {
                        MessageBox.Show("向服务器请求下载地址出错");
                        return false;
                    }
                }

                return true;
            });

        }

        public async void DownloadFiles()
        {
            var preparFinish = await this.Apply();
            if (preparFinish)
            {
                if (InstallProgram._bOfflineInstall)
                {
                    // Offline install skips downloading and installs from the prepared infos.
                    downStatus.Text = "解压完成，正在安装...";

                    bool bInstall = await HWInstallTool.InstallVersionsAsync(InstallProgram._destPathDic, InstallProgram._allInstallInfos, true, false);
                    if (!bInstall)
                    {
                        MessageBox.Show("安装失败");
                        // Close still goes through WindowClosing, which asks for confirmation
                        // because DialogResult is unset here.
                        this.Close();
                    }
                    else
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    return;
                }

                try
                {
                    // Only failures thrown by the download call are reported here; installing is
                    // left to DownloadProgress.
                    await HWInstallNetService.DownloadFiles(InstallProgram._allInstallInfos, this.DownloadProgress);
                }
                catch (Exception)
                {
                    MessageBox.Show("下载失败");
                    this.Close();
                }
            }
        }

        public async void DownloadProgress(List<InstallVersionInfo> allInstallInfos, long downloadSize,
            long downloadTotalSize, string speed, string remainTime)
        {
            // Example: 350 of 1000 bytes gives 0.35, a bar 245 wide and 35 percent; the cast
            // truncates, so 999 of 1000 shows 99.
            double downPercentage = (double) downloadSize/downloadTotalSize;
            var progressValue = ProgressWidth*downPercentage;
            rectProcess.Width = progressValue;

            int showPercentage = (int) (downPercentage*100);
            downStatus.Text = "已下载：" + showPercentage + "% （" + speed + "）";

            // Install starts only when the counts are exactly equal, using the info list passed to
            // the callback.
            if (downloadSize == downloadTotalSize)
            {
                downStatus.Text = "下载完成，正在安装...";

                bool bInstall = await HWInstallTool.InstallVersionsAsync(InstallProgram._destPathDic, allInstallInfos, true, false);
                if (!bInstall)
                {
                    MessageBox.Show("安装失败");
                    this.Close();
                }
                else
                {
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Any result other than true asks the user; true, set on success, lets the window
            // close without a prompt.
            if (this.DialogResult == false || DialogResult == null)
            {
                MessageBoxResult msgResult = MessageBox.Show("正在下载，确定要关闭？", "提示", MessageBoxButton.OKCancel);
                if (msgResult != MessageBoxResult.OK)
                {
                    // Cancelling the close keeps the window open and leaves the running work
                    // going.
                    e.Cancel = true;
                }
            }
        }

        private void x_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog, so the confirmation is asked once.
            DialogResult = false;
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        private void min_click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
