using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.FootSteps
{
  /// <summary>
  /// Interaction logic for TabButton.xaml
  /// </summary>
  public partial class TabButton : UserControl
  {
    /// <summary>
    /// Loads only the XAML layout; the control adds no behaviour.
    /// </summary>
    public TabButton()
    {
      this.InitializeComponent();
    }
  }
}
