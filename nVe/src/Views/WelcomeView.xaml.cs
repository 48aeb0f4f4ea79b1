namespace nVe.Views
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView
    {
        /// <summary>
        /// Has no behaviour beyond loading its XAML layout.
        /// </summary>
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
