using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using HWCommonTool.CommonUtil;
using HWCommonTool.IniTool;
using HWCommonTool.PathTool;
using HWInstallProcess;
using HWInstallProcess.api.rest;
using WinForms=System.Windows.Forms;

namespace TalnoRix
{
  public partial class BusyBox : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Code-behind for the spinner; its rotation is started by a Loaded trigger in the XAML, so no
    /// code here drives the animation.
    /// </summary>
    public BusyBox()
    {
      this.InitializeComponent();
    }
  }
}
