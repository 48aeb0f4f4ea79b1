// Stands in for System.Windows.Interactivity.Interaction and BehaviorCollection (Blend SDK's
// System.Windows.Interactivity, not served here): the attached Behaviors collection through which
// XAML attaches behaviours to an element.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The element's behaviours; made on first use, so XAML adds its items to it.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(ShadowBehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    /// <summary>
    /// Attaches each behaviour (a Behavior&lt;T&gt;) to the owner when added and detaches it when removed.
    /// </summary>
    public class BehaviorCollection : Collection<IAttachedObject>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, IAttachedObject item)
        {
            base.InsertItem(index, item);
            item.Attach(owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }
}
