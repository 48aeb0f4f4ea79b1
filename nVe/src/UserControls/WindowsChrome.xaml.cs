using System.Windows.Controls;

namespace nVe.UserControls {
  /// <summary>
  /// Interaction logic for WindowsChrome.xaml
  /// </summary>
  public partial class WindowsChrome : UserControl {
    /// <summary>
    /// Minimize, restore, maximize and close caption buttons, declared entirely in XAML.
    /// </summary>
    public WindowsChrome() {
      InitializeComponent();
    }
  }
}
