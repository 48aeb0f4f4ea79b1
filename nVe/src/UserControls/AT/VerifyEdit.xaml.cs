namespace nVe.UserControls.AT;

/// <summary>
/// Interaction logic for VerifyEdit.xaml
/// </summary>
public partial class VerifyEdit
{
    /// <summary>
    /// This panel has no variable-name field, so no go-to-gap menu is attached.
    /// </summary>
    public VerifyEdit()
    {
        InitializeComponent();
    }
}
