/*
 * Shows the release notes of the first entry in InstallProgram._allInstallInfos and lets the user
 * accept or decline the update. That list must hold at least one entry, or ElementAt throws in the
 * constructor. Accepting sets DialogResult true, unless the new version is newer than
 * _maxVersionCanUse.
 */
using System;
using System.Linq;
using System.Windows;
using TalnoRix.Update;
using HWInstallProcess;

namespace TalnoRix
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow
    {
        public UpdateWindow()
        {
            InitializeComponent();

            // The head declares UTF-8 as the charset so that the HTML string is read with that
            // encoding.
            string content = "<head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\"></head>";
            content += TalnoRix.InstallProgram._allInstallInfos.ElementAt(0)._newVersion._applyContent;

            updateContent.NavigateToString(content);
        }

        /// <summary>
        /// Upper version limit. When it is empty, or when the new version name is empty, no check
        /// is made.
        /// </summary>
        public string _maxVersionCanUse = "";

        private void updateBtn_Click(object sender, RoutedEventArgs e)
        {
            string currVersion = TalnoRix.InstallProgram._allInstallInfos.ElementAt(0)._newVersion._versionName;
            if (_maxVersionCanUse != "" && currVersion != "")
            {
                // Versions are compared part by part as numbers. When the new version is newer than
                // the limit, CannotUpdate is shown and this window stays open.
                if (HWInstallTool.CompareVersion(_maxVersionCanUse, currVersion) < 0)
                {
                    CannotUpdate cannotUpdate = new CannotUpdate();
                    cannotUpdate.ShowDialog();

                    return;
                }
            }

            this.DialogResult = true;
            this.Close();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
