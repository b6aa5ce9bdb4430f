/*
 * Informational window with no logic of its own beyond closing itself when its button is clicked.
 */
using HWInstallProcess;
using System.Windows;

namespace TalnoRix
{
    /// <summary>
    /// NewestVersion.xaml 的交互逻辑
    /// </summary>
    public partial class NewestVersion : Window
    {
        public NewestVersion()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
