// Stands in for System.Windows.Interactivity.Behavior<T> (Blend SDK's System.Windows.Interactivity,
// not served here): a behaviour attached to one element of type T.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// What Interaction.Behaviors attaches to an element and detaches from it.
    /// </summary>
    public interface IAttachedObject
    {
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    public abstract class Behavior<T> : DependencyObject, IAttachedObject where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to; null while detached.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
