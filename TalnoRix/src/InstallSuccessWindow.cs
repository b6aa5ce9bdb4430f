/*
 * Window shown after an installation that offers to start the installed work. On construction it
 * looks for a product 6 add-in whose root folder holds HWBuildingMaster.exe. If found, the version
 * list is hidden and the start actions launch that executable. Otherwise the list is filled with
 * installed Revit products whose year lies within the main product's supported range, and the
 * start actions launch Revit.exe of the chosen one. The path found at construction is kept in
 * _buildingMasterExePath and decides the branch in both start handlers; other handlers open web
 * pages, close, minimise and drag the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Autodesk.RevitAddIns;
using HWInstallProcess;
using System.Collections.Generic;

namespace TalnoRix
{
    /// <summary>
    /// InstallSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InstallSuccessWindow : Window
    {
        public InstallSuccessWindow()
        {
            InitializeComponent();

            // The title comes from the product table entry for
            // InstallProgram._mainInstallProductId, so that id is expected to be a key there.
            Title_Txt.Text = HWInstallTool.ValidProductInfo[InstallProgram._mainInstallProductId].Item1 + "安装";

            this._buildingMasterExePath = GetBuildingMasterExePath();

            if (string.IsNullOrEmpty(_buildingMasterExePath))
            {
                List<RevitProduct > revitProducts = RevitProductUtility.GetAllInstalledRevitProducts();
                List<string> RevitProductNames = new List<string>();
                // Names are shortened to the part before the first '-' and then sorted, so the
                // combo lists them in order.
                foreach (RevitProduct revitProduct in revitProducts)
                {
                    if(this.IsMainProductSupportThisVersion(revitProduct.Name))
                    {
                        RevitProductNames.Add(GetRevitProductName(revitProduct.Name));
                    }
                }

                RevitProductNames.Sort();
                foreach (string revitProductName in RevitProductNames)
                {
                    RevitVersionCombo.Items.Add(revitProductName);
                }
                
                // Selecting the first entry gives a start click a version to work with.
                if (revitProducts.Count > 0)
                {
                    RevitVersionCombo.SelectedIndex = 0;
                }
            }
            else
            {
                RevitVersionCombo.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Scans the local add-in records of product 6 and returns the first root folder path that
        /// contains HWBuildingMaster.exe. It returns an empty string when none does, and the window
        /// then falls back to the Revit list.
        /// </summary>
        string GetBuildingMasterExePath()
        {
            List<ClientVersionInfo> oldVersionInfos = new List<ClientVersionInfo>();
            HWInstallTool.CheckLocalOldVersion_ByAddinFile(6, oldVersionInfos);
            foreach (ClientVersionInfo oldVersionInfo in oldVersionInfos)
            {
                if(!string.IsNullOrEmpty(oldVersionInfo._rootPath))
                {
                    string exePath = System.IO.Path.Combine(oldVersionInfo._rootPath, "HWBuildingMaster.exe");
                    if (File.Exists(exePath))
                    {
                        return exePath;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Keeps the text before the first '-' and drops trailing spaces, so "Revit 2017 - English"
        /// becomes "Revit 2017". A name without '-' is returned whole, trimmed.
        /// </summary>
        string GetRevitProductName(string productName)
        {
            string[] pNames = productName.Split('-');
            string name = "";
            if(pNames.Length >= 1)
            {
                name = pNames[0];
            }
            else
            {
                name = productName;
            }
            name = name.TrimEnd();
            return name;
        }

        /// <summary>
        /// Finds the main product's prepared entry and tests each year from its minimum to its
        /// maximum supported version as a substring of the name. With limits 2014 to 2018 and a
        /// name containing "2016", the loop returns true when it reaches 2016. If the main product
        /// has no entry, every version is accepted.
        /// </summary>
        bool IsMainProductSupportThisVersion(string revitVersionName)
        {
            InstallVersionInfo main = InstallProgram._allInstallInfos.Find((p) =>
            {
                return p._iProductId == InstallProgram._mainInstallProductId;
            });

            if (main == null)
                return true;
            for (int Ver = main._newVersion._minRevitVersion; Ver <= main._newVersion._maxRevitVersion; Ver ++)
            {
                string VerStr = Ver.ToString();
                if(revitVersionName.Contains(VerStr))
                {
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// Path of the standalone executable found at construction. Both start handlers read it,
        /// and an empty value means Revit is started instead.
        /// </summary>
        string _buildingMasterExePath = "";
        /// <summary>
        /// Launches either the standalone executable or Revit.exe of the first installed product
        /// whose name contains the selected text. If Revit is already running, it only shows a
        /// restart notice. The window closes with DialogResult true in every case; setting
        /// DialogResult requires that the window was opened with ShowDialog.
        /// </summary>
        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this._buildingMasterExePath))
            {
                if (HWInstallTool.IsRevitRunning())
                {
                    MessageBox.Show("Revit正在运行，请关闭后重启Revit生效!");
                }
                else
                {
                    string RevitVersionStr = RevitVersionCombo.SelectedValue as string;
                    List<RevitProduct> revitProducts = RevitProductUtility.GetAllInstalledRevitProducts();
                    foreach (RevitProduct revitProduct in revitProducts)
                    {
                        if(RevitVersionStr != null && revitProduct.Name.Contains(RevitVersionStr))
                        {
                            string exepath = Path.Combine(revitProduct.InstallLocation, "Revit.exe");
                            if (File.Exists(exepath))
                            {
                                Process.Start(exepath);
                            }
                            else
                            {
                                MessageBox.Show("文件  " + exepath + "  不存在！");
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                if (!File.Exists(this._buildingMasterExePath))
                {
                    MessageBox.Show("文件  " + this._buildingMasterExePath + "  不存在！");
                }
                else
                {
                    Process.Start(this._buildingMasterExePath);
                }
            }
            this.DialogResult = true;
            Close();
        }

        /// <summary>
        /// Each of the three link handlers opens a fixed page in the default browser. Exceptions
        /// are swallowed, so a failed launch leaves the window open and working.
        /// </summary>
        private void sjsm_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("http://bbs.buildtools.example/forum.php?mod=viewthread&tid=262&fromuid=11");
            }
            catch (Exception)
            {
            }
        }

        private void jxsp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("http://bbs.buildtools.example/forum.php?mod=viewthread&tid=151&fromuid=11");
            }
            catch (Exception)
            {
            }
        }

        private void gfwz_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("http://www.buildtools.example");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Closing here reports DialogResult false, telling the caller that the user dismissed the
        /// window without starting anything.
        /// </summary>
        private void x_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// DragMove is only valid while the left button is down, hence the state check. This lets
        /// the window be moved by dragging this element.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
            base.OnMouseLeftButtonDown(e);
        }

        private void min_click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Same behaviour as startButton_Click, bound to a different control. If Revit.exe is
        /// missing, it shows a message and stops the search.
        /// </summary>
        private void fastBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(this._buildingMasterExePath))
            {
                if (HWInstallTool.IsRevitRunning())
                {
                    MessageBox.Show("Revit正在运行，请关闭后重启Revit生效!");
                }
                else
                {
                    string RevitVersionStr = RevitVersionCombo.SelectedValue as string;
                    List<RevitProduct> revitProducts = RevitProductUtility.GetAllInstalledRevitProducts();
                    foreach (RevitProduct revitProduct in revitProducts)
                    {
                        if (RevitVersionStr != null && revitProduct.Name.Contains(RevitVersionStr))
                        {
                            string exepath = System.IO.Path.Combine(revitProduct.InstallLocation, "Revit.exe");
                            if (! File.Exists(exepath))
                            {
                                MessageBox.Show("文件  " + exepath + "  不存在！");
                                break;
                            }
                            Process.Start(exepath);
                            break;
                        }
                    }
                }
            }
            else
            {
                if (!File.Exists(this._buildingMasterExePath))
                {
                    MessageBox.Show("文件  " + this._buildingMasterExePath + "  不存在！");
                }
                else
                {
                    Process.Start(this._buildingMasterExePath);
                }
            }
            this.DialogResult = true; 
            Close();
        }
    }
}
