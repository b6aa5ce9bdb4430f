/*
 * Lists the locally installed products that can be uninstalled and removes the ones the user
 * ticks. Both constructors fill AllUninstallProducts from HWInstallTool.ValidProductInfo before
 * the window loads. With no id, every product with local versions is listed except product 6,
 * which is held apart. With an id, only that product is listed. Loading disables the confirm
 * button when rows exist, and check-box clicks re-enable it once any row is ticked. Confirming
 * runs uninstallLocalVersions for each ticked row, and for product 6 whenever it is in the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HWInstallProcess;

namespace TalnoRix
{
    /// <summary>
    /// Logic for UninstallWindow.xaml
    /// </summary>
    public partial class UninstallWindow
    {
        /// <summary>
        /// Product id handled apart from the others: it is left out of the list in the default
        /// mode, and its process is stopped before its files are removed.
        /// </summary>
        private const int BuildMasterProductId = 6;

        public List<UninstallProduct> AllUninstallProducts { get; set; } = new List<UninstallProduct>();
        /// <summary>
        /// -1 means the window lists all products; any other value limits the list to that id.
        /// </summary>
        int _uninstallProductId = -1;
        /// <summary>
        /// Row for product 6 in the default mode. It stays null when that product has no local
        /// versions or when an id was given.
        /// </summary>
        private UninstallProduct _buildMasterProduct;

        public UninstallWindow()
        {
            InitializeComponent();
            this.DataContext = this;

            GetUninstallProductInfos();
        }

        /// <summary>
        /// 从部件功能点击卸载命令过来时直接显示对应卸载信息
        /// </summary>
        /// <param name="uninstallProductId">要卸载的产品ID</param>
        public UninstallWindow(int uninstallProductId)
        {
            // The id must be set before GetUninstallProductInfos runs, because that method reads
            // it to filter the list.
            _uninstallProductId = uninstallProductId;

            InitializeComponent();
            this.DataContext = this;

            GetUninstallProductInfos();
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            if (AllUninstallProducts.Count > 0)
            {
                // Nothing is ticked yet, so confirming is blocked. With an empty list the button
                // keeps its enabled state.
                Btn_OK.IsEnabled = false;
            }
        }

        private void x_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        private void min_click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        ///  获取本地可以被卸载的产品已装在的版本信息
        /// </summary>
        void GetUninstallProductInfos()
        {           
            // Keys are product ids, Item1 is the display name and Item2 the add-in id. Only
            // products with at least one local version found from their add-in file get a row.
            foreach (var productInfo in HWInstallTool.ValidProductInfo)
            {
                List<ClientVersionInfo> localVersions = new List<ClientVersionInfo>();
                HWInstallTool.CheckLocalOldVersion_ByAddinFile(productInfo.Key, localVersions);
              
                if (localVersions != null && localVersions.Count >= 1)
                {
                    if (_uninstallProductId == -1)
                    {
                        //卸载窗口
                        if (productInfo.Key != BuildMasterProductId)
                        {
                            AllUninstallProducts.Add(new UninstallProduct(productInfo.Key, productInfo.Value.Item1, localVersions));
                        }
                        else
                        {
                            _buildMasterProduct = new UninstallProduct(productInfo.Key, productInfo.Value.Item1, localVersions);
                        }
                    }
                    else
                    {
                        //某个菜单直接卸载
                        if (productInfo.Key == _uninstallProductId)
                        {
                            AllUninstallProducts.Add(new UninstallProduct(productInfo.Key, productInfo.Value.Item1, localVersions));
                        }
                    }
                }
            }
        }

        void uninstallLocalVersions(UninstallProduct product)
        {
            List<ClientVersionInfo> uninstallVersions = product._oldVersions;
            int iProductId = product._iProductId;

            //卸载建模大师，需要退出CM，否则删除不掉本地程序
            if (iProductId == BuildMasterProductId)
            {
                HWInstallTool.TryStopBuildMasterProcess();
            }

            // The Revit check comes after stopping the product 6 process, so that step has already
            // run even when this method then returns without removing anything.
            if (HWInstallTool.IsRevitRunning())
            {
                MessageBox.Show("Revit正在运行，请关闭后重试!");
                return;
            }

            foreach (var oldVersion in uninstallVersions)
            {
                //删除本地文件
                string strpath = oldVersion._rootPath;
                // Versions with an empty root path are skipped. Any other path is deleted only
                // when it contains one of the three fixed folder names; otherwise the method
                // returns at once.
                if (!string.IsNullOrEmpty(strpath))
                {
                    if (!strpath.Contains("建模大师") && !strpath.Contains("翻模大师") && !strpath.Contains("族库大师"))
                    {
                        return;
                    }

                    try
                    {
                        //删除文件
                        if (Directory.Exists(strpath))
                        {
                            // Recursive delete of the whole version folder. Errors are ignored and
                            // the loop moves on to the next version.
                            Directory.Delete(strpath, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            //删除本地addion文件
            string strAddinId = HWInstallTool.ValidProductInfo[iProductId].Item2;
            // The add-in id comes from Item2 of ValidProductInfo. The indexer relies on the
            // product id being a key there, which holds for rows built from that same table.
            if (!string.IsNullOrEmpty(strAddinId))
            {
                try
                {
                    HWInstallTool.DeleteOldAddin(strAddinId);
                }
                catch (Exception)
                {
                }
            }

            //删除快捷方式 和开始菜单目录
            try
            {
                // Each removal step has its own try block, so a failure in one does not stop the
                // later ones.
                HWInstallTool.DeleteProgramMenu(iProductId);
            }
            catch (Exception)
            {
            }

            try
            {
                HWInstallTool.DeleteDesktopShortCut(iProductId);
            }
            catch (Exception)
            {
            }
        }

        // 取消
        private void Btn_Cannel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
       
        // 确定
        private void Btn_OK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = true;

            //卸载所有版本
            if (_uninstallProductId == -1)
            {
                // In the default mode, product 6 joins the list only when every listed row is
                // ticked. For example, three of three ticked adds it, but two of three does not.
                // An empty list also counts as all selected.
                if (UninstallProduct.IsAllSelect(AllUninstallProducts))
                {
                    if (_buildMasterProduct != null)
                    {
                        AllUninstallProducts.Add(_buildMasterProduct);
                    }
                }
            }

            foreach (var product in AllUninstallProducts)
            {
                // Product 6 is uninstalled even when its row is unticked. In the id mode this
                // means it is removed whenever its id was passed.
                if (product.BIsCheck || product._iProductId == BuildMasterProductId)
                {
                    uninstallLocalVersions(product);
                }
            }

            this.Close();
        }

        // 卸载的产品复选框点击事件
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The button ends up enabled exactly when at least one row is ticked or the list is
            // empty.
            if (AllUninstallProducts.Count > 0 && UninstallProduct.IsNoneSelect(AllUninstallProducts))
            {
                Btn_OK.IsEnabled = false;
            }
            else
            {
                Btn_OK.IsEnabled = true;
            }
        }
    }
}
