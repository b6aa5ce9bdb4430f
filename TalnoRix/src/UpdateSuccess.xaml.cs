/*
 * Shows a fixed message saying the upgrade succeeded and takes effect after Revit restarts; its
 * button simply closes the window.
 */
using System.Windows;
using HWInstallProcess;

namespace TalnoRix
{
    /// <summary>
    /// UpdateSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSuccess
    {
        public UpdateSuccess(int updateProductId)
        {
            InitializeComponent();
            TipBox.Text = "恭喜，升级成功，重启Revit生效！";
        }    

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
