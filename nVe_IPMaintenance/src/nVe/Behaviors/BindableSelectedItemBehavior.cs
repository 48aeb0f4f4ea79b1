/*
 * Lets a TreeView's selection be bound even though TreeView.SelectedItem has no setter. The tree's
 * SelectedItemChanged event copies each new selection into the SelectedItem dependency property.
 * Setting that property from outside marks the item selected, but only when the value is a
 * TreeViewItem.
 */
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Behaviors
{
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object),
            typeof(BindableSelectedItemBehavior),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemChanged)));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only TreeViewItem containers are selected here; a plain data object set through a
            // binding leaves the tree's selection unchanged.
            TreeViewItem item = e.NewValue as TreeViewItem;
            if (item != null)
            {
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // OnDetaching removes this same handler, and the new delegate there matches because
            // delegates compare by target and method.
            AssociatedObject.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnTreeViewSelectedItemChanged);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(OnTreeViewSelectedItemChanged);
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
