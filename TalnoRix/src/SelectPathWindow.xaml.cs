/*
 * Lets the user pick a target folder and untick extra products during a custom install. On load it
 * fetches version data for the main product and its companions on a worker thread. It then fills
 * one label for the main product and up to four checkboxes for the others. Unticked product ids
 * collect in _checkFalseProductIds, which RunInstall uses to prune the shared install list after
 * this dialog returns true. A chosen folder is written straight into InstallProgram._destPathDic.
 */
using HWCommonTool.CommonUtil;
using HWCommonTool.PathTool;
using HWInstallProcess;
using HWInstallProcess.api.rest;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WinForms = System.Windows.Forms;

namespace TalnoRix
{
  /// <summary>
  /// SelectPathWindow.xaml 的交互逻辑
  /// </summary>
  public partial class SelectPathWindow : Window
  {
    public SelectPathWindow()
    {
      InitializeComponent();

      Title_Txt.Text = HWInstallTool.ValidProductInfo[InstallProgram._mainInstallProductId].Item1 + "安装";
      PathTextBlock.Text = InstallProgram._destPathDic;

      // Companion checkboxes start hidden and are shown only as InitProducts assigns products to
      // them.
      Product2.Visibility = Visibility.Hidden;
      Product3.Visibility = Visibility.Hidden;
      Product4.Visibility = Visibility.Hidden;
      Product5.Visibility = Visibility.Hidden;

    }
    /// <summary>
    /// Holds the ids of products the user unticked. The click handlers check Contains before
    /// adding, so each id appears once.
    /// </summary>
    public List<int> _checkFalseProductIds = new List<int>();

    private void windowLoaded(object sender, RoutedEventArgs e)
    {
      if(InstallProgram._bOfflineInstall)
      {
        ProductLabel1.Content = "正在解压版本...";
      }

      ShowAllProducts();

    }

    /// <summary>
    /// The Loaded handler starts this without waiting, so the window stays responsive while the
    /// busy box shows. On failure nothing here changes, and the busy box stays visible.
    /// </summary>
    public async void ShowAllProducts()
    {
      bool bSuccess = await ApplyNewVersions();
      if (bSuccess)
      {
        InitProducts();
        // This enables the button if the agreement box was ticked while loading; checkClick
        // handles ticks made later.
        fastBtn.IsEnabled = agreeCheckBox.IsChecked ?? false;
        busyBox.Visibility = Visibility.Hidden;
      }
    }

    private Task<bool> ApplyNewVersions()
    {
      return Task.Run(() =>
      {
        // Runs on a thread-pool thread and fills InstallProgram._allInstallInfos. Success needs
        // the call to succeed, at least one entry in the list, and an entry for the main product
        // id.
        bool bSuccess = InstallProcess.PreparAllInfos(InstallProgram._mainInstallProductId, InstallProgram._requestVersion, InstallProgram._bContainOtherProduct, InstallProgram._allInstallInfos);
        if(!bSuccess || InstallProgram._allInstallInfos.Count < 1 || null == InstallProgram._allInstallInfos.Find(p => p._iProductId == InstallProgram._mainInstallProductId))
        {
          MessageBox.Show("向服务器请求版本出错");
          return false;
        }
        return true;
      } );
    }

    void InitProducts()
    {
      InstallVersionInfo mainProductInfo = InstallProgram._allInstallInfos.Find(p => p._iProductId == InstallProgram._mainInstallProductId);
      ProductLabel1.Content = mainProductInfo._newVersion._productName + "V" + mainProductInfo._newVersion._versionName;

      // Each companion takes the first checkbox whose Content is still null or empty, in list
      // order, and starts ticked with its id as a string Tag. For example, a list of main, 5 and 6
      // gives Product2 the Tag "5" and Product3 the Tag "6". A fifth or later companion gets no
      // checkbox, so it cannot be unticked and stays in the install list.
      foreach (InstallVersionInfo infoData in InstallProgram._allInstallInfos)
      {
        if (infoData._iProductId == InstallProgram._mainInstallProductId)
          continue;

        if (null == Product2.Content || "" == (string)Product2.Content)
        {
          Product2.Content = infoData._newVersion._productName + "V" + infoData._newVersion._versionName;
          Product2.Visibility = Visibility.Visible;
          Product2.Tag = infoData._iProductId.ToString();
          Product2.IsChecked = true;
        }
        else if (null == Product3.Content || "" == (string)Product3.Content)
        {
          Product3.Content = infoData._newVersion._productName + "V" + infoData._newVersion._versionName;
          Product3.Visibility = Visibility.Visible;
          Product3.Tag = infoData._iProductId.ToString();
          Product3.IsChecked = true;
        }
        else if (null == Product4.Content || "" == (string)Product4.Content)
        {
          Product4.Content = infoData._newVersion._productName + "V" + infoData._newVersion._versionName;
          Product4.Visibility = Visibility.Visible;
          Product4.Tag = infoData._iProductId.ToString();
          Product4.IsChecked = true;
        }
        else if (null == Product5.Content || "" == (string)Product5.Content)
        {
          Product5.Content = infoData._newVersion._productName + "V" + infoData._newVersion._versionName;
          Product5.Visibility = Visibility.Visible;
          Product5.Tag = infoData._iProductId.ToString();
          Product5.IsChecked = true;
        }
      }

    }
    /// <summary>
    /// Only a non-empty selection replaces the folder, so an empty SelectedPath keeps the current
    /// one.
    /// </summary>
    private void choseButton_Click(object sender, RoutedEventArgs e)
    {
      WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog();
      dialog.Description = "请选择路径";
      dialog.ShowDialog();
      if (!string.IsNullOrEmpty(dialog.SelectedPath))
      {
        InstallProgram._destPathDic = dialog.SelectedPath;
        PathTextBlock.Text = InstallProgram._destPathDic;
      }
    }

    /// <summary>
    /// Repeats the final checks of the quick path: stop an older process, then refuse while Revit
    /// runs. True lets RunInstall go on to download.
    /// </summary>
    private void installBtn_Click(object sender, RoutedEventArgs e)
    {
      HWInstallTool.TryStopOldBuildMasterProcess();
      if (HWInstallTool.IsRevitRunning())
      {
        MessageBox.Show("Revit正在运行，请关闭Revit后重试!");
        return;
      }

      this.DialogResult = true;
      this.Close();
    }

    /// <summary>
    /// The four checkbox handlers share one pattern. Each parses the Tag back to the product id,
    /// adds the id when the box is unticked and removes it when ticked. A missing or unparsable Tag
    /// is caught and leaves the id at 0.
    /// </summary>
    private void Product2_Click(object sender, RoutedEventArgs e)
    {
      CheckBox cb = sender as CheckBox;
      int iProductId = 0;
      try
      {
        iProductId = int.Parse((string)cb.Tag);
      }
      catch (Exception)
      {
      }
      
      if (cb.IsChecked ?? false)
      {
        if (_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Remove(iProductId);
        }
      }
      else
      {
        if (!_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Add(iProductId);
        }
      }
    }

    private void Product3_Click(object sender, RoutedEventArgs e)
    {
      CheckBox cb = sender as CheckBox;
      int iProductId = 0;
      try
      {
        iProductId = int.Parse((string)cb.Tag);
      }
      catch (Exception)
      {
      }

      if (cb.IsChecked ?? false)
      {
        if (_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Remove(iProductId);
        }
      }
      else
      {
        if (!_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Add(iProductId);
        }
      }
    }

    private void Product4_Click(object sender, RoutedEventArgs e)
    {
      CheckBox cb = sender as CheckBox;
      int iProductId = 0;
      try
      {
        iProductId = int.Parse((string)cb.Tag);
      }
      catch (Exception)
      {
      }

      if (cb.IsChecked ?? false)
      {
        if (_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Remove(iProductId);
        }
      }
      else
      {
        if (!_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Add(iProductId);
        }
      }
    }

    private void Product5_Click(object sender, RoutedEventArgs e)
    {
      CheckBox cb = sender as CheckBox;
      int iProductId = 0;
      try
      {
        iProductId = int.Parse((string)cb.Tag);
      }
      catch (Exception)
      {
      }

      if (cb.IsChecked ?? false)
      {
        if (_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Remove(iProductId);
        }
      }
      else
      {
        if (!_checkFalseProductIds.Contains(iProductId))
        {
          _checkFalseProductIds.Add(iProductId);
        }
      }
    }

    private void x_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }
    /// <summary>
    /// DragMove is valid only while the left button is down, hence the state check.
    /// </summary>
    private void UIElement_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
      {
        this.DragMove();
      }
      base.OnMouseLeftButtonDown(e);
    }

    private void fastBtn_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      HWInstallTool.TryStopOldBuildMasterProcess();
      if (HWInstallTool.IsRevitRunning())
      {
        MessageBox.Show("Revit正在运行，请关闭Revit后重试!");
        return;
      }
      this.DialogResult = true;
      this.Close();
    }

    private void min_click(object sender, RoutedEventArgs e)
    {
      this.WindowState = System.Windows.WindowState.Minimized;
    }

    private void UserDefineInstall(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if(!InstallProcess.IsInternetConnected())
      {
        MessageBox.Show("无法连接到网络，请检查！");
        return;
      }
      HWInstallTool.IsInstallRevit();
      if(!HWInstallTool.IsHaveAddinDirectory())
      {
        MessageBox.Show("未找到Addin目录，请先确认Revit已经安装完整!");
        return;
      }
      // A false result makes RunInstall return at once, ending the install.
      this.DialogResult = false;
      this.Close();
    }

    private void ClickUserProtocal(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      try
      {
        System.Diagnostics.Process.Start("http://www.lanvimex.com/relevant/user_agreement");
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Installing is allowed only while the agreement box is ticked and the versions have arrived.
    /// </summary>
    private void checkClick(object sender, RoutedEventArgs e)
    {
      CheckBox cb = sender as CheckBox;
      // ShowAllProducts reads the agreement box again when loading ends, so a tick made during
      // loading still takes effect then.
      if((cb.IsChecked??false) && busyBox.Visibility == Visibility.Hidden)
      {
        fastBtn.IsEnabled = true;
      }
      else
      {
        fastBtn.IsEnabled = false;
      }
    }
  }
}
