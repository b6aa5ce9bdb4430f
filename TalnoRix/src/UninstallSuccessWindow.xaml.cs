/*
 * Code-behind for a window whose five text elements each open a fixed web page through
 * Process.Start. It also has three handlers that close the window and a mouse handler that drags
 * it. Only the handler bound to x sets DialogResult, to false, before closing. The other two
 * handlers close without setting any result.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TalnoRix
{
    /// <summary>
    /// UninstallSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallSuccessWindow
    {
        public UninstallSuccessWindow()
        {
            InitializeComponent();
        }

        private void zkds_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Launch errors are caught and ignored, so the click has no visible effect when
                // the page cannot be opened. The same applies to the four handlers below.
                System.Diagnostics.Process.Start("http://www.vendor.example/static/zkds.html");
            }
            catch (Exception)
            {
            }
        }

        private void fmdsjz_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/static/fmds.html");
            }
            catch (Exception)
            {
            }
        }

        private void fmdsjd_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/static/fmdsJd.html");
            }
            catch (Exception)
            {
            }
        }

        private void fmdssg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/static/fmdsSg.html");
            }
            catch (Exception)
            {
            }
        }

        private void fmdspc_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/static/fmdsPc.html");
            }
            catch (Exception)
            {
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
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
            // DragMove runs only while the left button is still pressed, since it throws
            // otherwise. The base handler runs in either case.
            base.OnMouseLeftButtonDown(e);
        }

        private void fastBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
