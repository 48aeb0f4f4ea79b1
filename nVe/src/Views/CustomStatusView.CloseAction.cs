using System;

namespace nVe.Views
{
    public partial class CustomStatusView
    {
        /// <summary>
        /// Asked before the status window closes; the owner may set it to refuse while its job runs.
        /// </summary>
        public Func<bool> CloseAction { get; set; } = () => true;
    }
}
