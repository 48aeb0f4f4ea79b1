using System.Windows.Controls;

namespace nVe.UserControls
{
	/// <summary>
	/// WindowsChrome
	/// </summary>
	public partial class WindowsChrome : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout of the four caption buttons.
		/// </summary>
		public WindowsChrome() : base()
		{
			InitializeComponent();
			return;
		}
	} /* class */
} /* namespace */
