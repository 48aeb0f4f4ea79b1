using System.Windows;

namespace zenvoLin
{
    /// <summary>
    /// Interaction logic for App.xaml; the main window is the startup window.
    /// </summary>
    public partial class App : Application
    {
    }
}
