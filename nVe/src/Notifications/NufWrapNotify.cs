namespace nVe.Notifications
{
    /// <summary>
    /// Message being sent to instruct views to show the NUF using the full ModernWindow
    /// </summary>
    internal class NufWrapNotify
    {
        #region Constructor

        /// <summary>
        /// WrapNufViews is fixed at construction because its setter is private.
        /// </summary>
        public NufWrapNotify(bool wrapNufViews)
        {
            WrapNufViews = wrapNufViews;
        }
        public bool WrapNufViews { get; private set; }
        #endregion
        public const string TK_WRAP_NUF = "wrapnufview";
    }
}
