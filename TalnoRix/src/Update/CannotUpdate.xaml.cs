/*
 * Window whose button opens a fixed web page and then closes; any failure to open the page is
 * ignored, so closing still happens.
 */
using System.Diagnostics;
using System.Windows;

namespace TalnoRix.Update
{
    public partial class CannotUpdate : Window
    {
        public CannotUpdate()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://www.vendor.example/static/buy.html");
            }
            catch (System.Exception)
            {
            }

            this.Close();
        }
    }
}
