/*
 * Downloads the packages in InstallProgram._allInstallInfos as soon as the window loads and draws
 * progress as a bar up to ProgressWidth pixels wide. Once the byte count reaches the total, it
 * installs them. Success sets DialogResult true and closes the window. A download exception or a
 * failed install shows a message and closes. Closing asks for confirmation only when DialogResult
 * is false, as it is after the cancel button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using HWInstallProcess;

namespace TalnoRix
{
    /// <summary>
    /// UpdateDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateDownloadWindow
    {
        private const int ProgressWidth = 400;
        public UpdateDownloadWindow()
        {
            InitializeComponent();
            // The border and the fill share one width constant, so a full bar exactly covers the
            // border.
            this.rectProcessBorder.Width = ProgressWidth;
        }

        /// <summary>
        /// 窗口加载完成后开始下载文件
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //进入此窗口前已经解析生成过此列表
            try
            {
                await HWInstallNetService.DownloadFiles(InstallProgram._allInstallInfos, DownloadProgress);
            }
            catch (Exception)
            {
                MessageBox.Show("下载失败");
                this.Close();
            }
        }

        /// <summary>
        /// Called back with cumulative byte counts, mapping 0 to downloadTotalSize onto 0 to
        /// ProgressWidth. For example, 50 of 200 bytes gives percent 0.25, a 100-pixel bar, and 25
        /// in the text.
        /// </summary>
        public async void DownloadProgress(List<InstallVersionInfo> allInstallInfos, long downloadSize, long downloadTotalSize, string speed, string remainTime)
        {
            //下载安装包阶段
            double percent = (double) downloadSize/downloadTotalSize;
            double progressWidth = ProgressWidth*percent;
            this.rectProcess.Width = progressWidth;

            // The percent is truncated, not rounded: 0.999 shows 99.
            int intPercent = (int) (percent*100);
            this.downStatus.Text = "已下载："+ intPercent + "% （" + speed + "）";

            //下载完成安装
            if (downloadSize == downloadTotalSize)
            {
                //更新主界面安装期间按钮的状态
                this.downStatus.Text = "下载完成，正在安装";

                // Installing starts only on the report where downloadSize exactly equals the
                // total.
                bool bResult = await HWInstallTool.InstallVersionsAsync(InstallProgram._destPathDic, allInstallInfos, false, false);

                if (!bResult)
                {
                    MessageBox.Show("安装失败");
                    this.Close();
                }
                else
                {
                    //安装成功更新的话直接关闭窗口
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog; declining the confirmation keeps it open.
            this.DialogResult = false;
        }

        private void windowClosing(object sender, CancelEventArgs e)
        {
            // !DialogResult lifts to bool?: null becomes false, true becomes false, and false
            // becomes true. So the prompt appears only when DialogResult is false, and the failure
            // paths, which leave it null, close without asking.
            if (!DialogResult??false)
            {
                MessageBoxResult result = MessageBox.Show("确定要取消下载？", "提示", MessageBoxButton.OKCancel);
                if (result != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
