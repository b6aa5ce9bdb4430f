/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent.
 */
namespace TalnoRix
{
  public partial class BusyBox : System.Windows.Controls.UserControl
  {
    public BusyBox()
    {
      this.InitializeComponent();
    }
  }
}
