namespace nVe.Notifications
{

    /// <summary>
    /// Carries a typed payload and a notification key. It uses the parameterless base constructor,
    /// so Sender and Target are always null here.
    /// </summary>
    public sealed class NotificationMessage<T> : MessageBase
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:NotificationMessage`1" /> class.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="notification">The notification.</param>
        public NotificationMessage(T content, string notification)
        {
            Content = content;
            // Content and Notification are getter-only, so they are fixed once the message is
            // built.
            Notification = notification;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public T Content { get; }

        /// <summary>
        /// Gets the notification.
        /// </summary>
        /// <value>The notification.</value>
        public string Notification { get; }

        #endregion
    }
}
