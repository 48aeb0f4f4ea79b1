using nVe.ViewModel;

namespace zenvoLin.ViewModel
{
    /// <summary>
    /// Base of the zenvoLin view models hosted in nVe: nVe's view model base (property change,
    /// scaling and logging).
    /// </summary>
    public class ZenvolinVMBase : NveVMBase
    {
    }
}
