/*
 * Modal confirmation window with a draggable body: the OK area returns true from the dialog, the
 * cancel area and close button return false, and the minimise button only minimises.
 */
using System.Windows;
using System.Windows.Input;

namespace TalnoRix
{
    public partial class DetermineDlg : Window
    {
        public DetermineDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes without setting DialogResult, unlike the other close paths.
        /// </summary>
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
            // DragMove throws unless the left button is down, so it is only called while the
            // button is pressed.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        private void Btn_Cannel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Btn_OK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void min_click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
