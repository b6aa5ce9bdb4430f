/*
 * Shows the first dialog of an install run and turns the user's choice into a dialog result that
 * InstallProgram.RunInstall reads after ShowDialog returns. Both install controls first check
 * network access and the Revit add-in directory, and close with true only if both checks pass. The
 * quick path also stops an older process and refuses while Revit is running. The chosen mode is
 * left in the static InstallProgram._bUserDefineInstall, which tells RunInstall whether the folder
 * and product selection window comes next.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Autodesk.RevitAddIns;
using HWInstallProcess;

namespace TalnoRix
{
    /// <summary>
    /// FirstWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FirstWindow : Window
    {
        public FirstWindow()
        {
            InitializeComponent();

            // The title is built from the first tuple item of the product table entry for the main
            // product id, so that id must be a key of ValidProductInfo or the constructor throws.
            Title_Txt.Text = HWInstallTool.ValidProductInfo[InstallProgram._mainInstallProductId].Item1 + "安装";
        }

        private void windowLoaded(object sender, RoutedEventArgs e)
        {
            productPic.Source = new BitmapImage(new Uri("../Image/jd.png", UriKind.Relative));
        }
        private void UserDefineInstall(object sender, MouseButtonEventArgs e)
        {
            if (InstallProcess.IsInternetConnected() == false)
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }
            HWInstallTool.IsInstallRevit();
            if (!HWInstallTool.IsHaveAddinDirectory())
            {
                MessageBox.Show("未找到Addin目录，请先确认Revit已经安装完整!");
                return;
            }
            // Custom mode makes RunInstall show SelectPathWindow next. The running-Revit check is
            // left to that window's install buttons.
            InstallProgram._bUserDefineInstall = true;
            this.DialogResult = true;
            Close();
        }
        private void ClickUserProtocal(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("http://www.buildtools.example/relevant/user_agreement");
            }
            catch (Exception)
            {
            }
        }
        private void checkClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckbox = sender as CheckBox;
            // Ticking the agreement box enables both install controls, and unticking it disables
            // them again.
            if (ckbox.IsChecked == true)
            {
                fastBtn.IsEnabled = true;
                userDefLabel.IsEnabled = true;
            }
            else
            {
                fastBtn.IsEnabled = false;
                userDefLabel.IsEnabled = false;
            }
        }
        private void x_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is valid only while the left button is down, hence the state check before
            // moving the window.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
            base.OnMouseLeftButtonDown(e);
        }
        private void min_click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void fastBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Quick install skips the selection window, so besides the checks shared with custom
            // install it stops an older process and refuses to go on while Revit runs.
            HWInstallTool.TryStopOldBuildMasterProcess();

            if (InstallProcess.IsInternetConnected() == false)
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }
            HWInstallTool.IsInstallRevit();
            if (!HWInstallTool.IsHaveAddinDirectory())
            {
                MessageBox.Show("未找到Addin目录，请先确认Revit已经安装完整!");
                return;
            }
            if (HWInstallTool.IsRevitRunning())
            {
                MessageBox.Show("Revit正在运行，请关闭Revit后重试!");
                return;
            }
            // False makes RunInstall skip SelectPathWindow and go straight to DownloadWindow,
            // keeping the saved or default target folder.
            InstallProgram._bUserDefineInstall = false;
            this.DialogResult = true;
            Close();
        }
    }
}
