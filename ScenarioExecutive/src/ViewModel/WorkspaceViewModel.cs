namespace zenvoLin.ViewModel
{
    /// <summary>
    /// The base model the main view model inherits from.
    /// </summary>
    public class WorkspaceViewModel : ZenvolinVMBase
    {
    }
}
