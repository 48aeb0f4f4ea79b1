namespace nVe.Notifications
{
    /// <summary>
    /// Base for messages passed between views and view models. Sender and Target have protected
    /// setters, so outside these constructors only derived classes can change them; the
    /// parameterless constructor leaves both null.
    /// </summary>
    public class MessageBase
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBase"/> class.
        /// </summary>
        public MessageBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBase"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public MessageBase(object sender)
        {
            Sender = sender;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBase"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="target">The target.</param>
        public MessageBase(object sender, object target)
            : this(sender)
        {
            Target = target;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the sender of the message.
        /// </summary>
        public object Sender { get; protected set; }

        /// <summary>
        /// Gets the target of the message.
        /// </summary>
        public object Target { get; protected set; }

        #endregion
    }

}
