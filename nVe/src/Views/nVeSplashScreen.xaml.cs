/*
 * Splash window that loads its XAML layout and appears centered on the screen.
 */
using System.Windows;

namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for nVeSplashScreen.xaml
    /// </summary>
    public partial class NveSplashScreen
    {
        public NveSplashScreen()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
