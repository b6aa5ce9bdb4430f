/*
 * Compares the current version with the newest version the server offers, either behind a busy
 * window or silently. On load, CheckNewVersion awaits ApplyNewVersion, which runs the server
 * preparation on a worker thread and passes it _newVersion and _allOldVersions; the new version
 * name is read from _newVersion afterwards. The window then either shows an up-to-date message
 * with a close button, or closes at once with _bHasNewVersion set to true. CheckNewVersion_Silent
 * does the same comparison synchronously, with no UI.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using HWInstallProcess;
using HWCommonTool;

namespace TalnoRix
{
    /// <summary>
    /// CheckNewVersionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckNewVersionWindow : Window
    {
        public List<ClientVersionInfo> _allOldVersions = new List<ClientVersionInfo>();
        public NewVersionInfo _newVersion = new NewVersionInfo();
        public int _updateProductId;
        public string _curVersion;

        /// <summary>
        /// Stays false when preparation fails, since neither path sets it then; it is set just
        /// before Close, so it can be read after the window has gone.
        /// </summary>
        public bool _bHasNewVersion;

        public CheckNewVersionWindow(int updateProductId, string curVersion)
        {
            this.InitializeComponent();

            _updateProductId = updateProductId;

            _curVersion = curVersion;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // CheckNewVersion returns at its first await, so the button is hidden before the
            // result arrives; the up-to-date branch shows it again later.
            this.CheckNewVersion();

            checkBtn.Visibility = Visibility.Hidden;
        }

        public async void CheckNewVersion()
        {
            var checkNewVersionFinish = await this.ApplyNewVersion();
            if (checkNewVersionFinish)
            {
                // Versions are compared part by part as numbers, so "1.10" is newer than "1.9".
                if (HWInstallTool.CompareVersion(this._curVersion, this._newVersion._versionName) >= 0)
                {
                    // Example: current 3.2 and server 3.2 compare as 0, so no update is offered
                    // and the user closes the window with checkBtn.
                    _bHasNewVersion = false;
                    checkBtn.Visibility = Visibility.Visible;
                    busyBox.Visibility = Visibility.Hidden;
                    showLabel.Text = "已经是最新版本！";
                }
                else
                {
                    _bHasNewVersion = true;
                    this.Close();
                }
            }
        }

        private Task<bool> ApplyNewVersion()
        {
            return Task.Run(() =>
            {
                if (!InstallProcess.PreparInstallInfo(_updateProductId, "", _allOldVersions, _newVersion, true))
                {
                    MessageBox.Show("向服务器请求版本出错！");
                    return false;
                }

                return true;
            });
        }

        private void checkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void CheckNewVersion_Silent()
        {
            if (!InstallProcess.PreparInstallInfo(_updateProductId, "", _allOldVersions, _newVersion, true))
            {
                // Failed preparation leaves _bHasNewVersion at its previous value and shows no
                // message.
                return;
            }

            if (HWInstallTool.CompareVersion(this._curVersion, this._newVersion._versionName) >= 0)
            {
                _bHasNewVersion = false;

            }
            else
            {
                _bHasNewVersion = true;
            }
        }
    }
}
