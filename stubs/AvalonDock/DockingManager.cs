// Stands in for AvalonDock.DockingManager (Dirkster.AvalonDock, not served here): a TabControl whose
// items are the documents; double-clicking a tab floats its document in a window of its own, and
// closing that window docks the document again.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AvalonDock.Controls;
using AvalonDock.Layout;
using AvalonDock.Themes;
using ResourceKeys = AvalonDock.Themes.VS2013.Themes.ResourceKeys;

namespace AvalonDock
{
    public class DockingManager : TabControl
    {
        private readonly List<LayoutFloatingWindowControl> _floatingWindows = new List<LayoutFloatingWindowControl>();
        private Theme _theme;
        private ResourceDictionary _themeResources;

        public DockingManager()
        {
            Layout = new LayoutRoot(this);

            // The selected tab takes the theme's brush, or the one put into Resources over it.
            Trigger selected = new Trigger { Property = Selector.IsSelectedProperty, Value = true };
            selected.Setters.Add(new Setter(BackgroundProperty, new DynamicResourceExtension(ResourceKeys.DocumentWellTabSelectedActiveBackground)));
            ItemContainerStyle = new Style(typeof(TabItem));
            ItemContainerStyle.Triggers.Add(selected);
            SetResourceReference(BackgroundProperty, Theme.BackgroundKey);
        }

        /// <summary>
        /// The documents, docked and floating, one LayoutContent for each item.
        /// </summary>
        public LayoutRoot Layout { get; }

        public IEnumerable<LayoutFloatingWindowControl> FloatingWindows => _floatingWindows;

        public Theme Theme
        {
            get { return _theme; }
            set
            {
                Resources.MergedDictionaries.Remove(_themeResources);
                _theme = value;
                _themeResources = value?.CreateResources();
                if (_themeResources != null)
                {
                    Resources.MergedDictionaries.Add(_themeResources);
                }
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            List<LayoutContent> old = Layout.Contents.ToList();
            Layout.Contents.Clear();
            foreach (object item in Items)
            {
                Layout.Contents.Add(old.FirstOrDefault(c => c.Content == item) ?? new LayoutContent(Layout, item));
            }
            // A document that leaves while floating takes its window with it.
            foreach (LayoutDocumentFloatingWindowControl window in _floatingWindows.OfType<LayoutDocumentFloatingWindowControl>().ToList())
            {
                if (!Layout.Contents.Contains(((LayoutDocumentFloatingWindow)window.Model).Document))
                {
                    window.Close();
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            Layout.ActiveContent = Layout.Contents.FirstOrDefault(c => c.Content == SelectedItem);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (e.ClickCount == 2 && ContainerFromElement(this, (DependencyObject)e.OriginalSource) is TabItem tab)
            {
                Float(Layout.Contents.First(c => c.Content == ItemContainerGenerator.ItemFromContainer(tab)), tab);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves a document from its tab into a floating window owned by this manager's window.
        /// </summary>
        private void Float(LayoutContent content, TabItem tab)
        {
            LayoutDocumentFloatingWindowControl window = new LayoutDocumentFloatingWindowControl(new LayoutDocumentFloatingWindow(content))
            {
                Title = content.Title,
                Content = content.Content,
                ContentTemplate = ContentTemplate,
                ContentTemplateSelector = ContentTemplateSelector,
                Width = ActualWidth,
                Height = ActualHeight,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The views of the documents may be templates kept in the main window or here.
            foreach (ResourceDictionary resources in new[] { Window.GetWindow(this).Resources, Resources })
            {
                foreach (object key in resources.Keys)
                {
                    window.Resources[key] = resources[key];
                }
            }
            window.OwnedByDockingManagerWindow = true;

            content.IsFloating = true;
            tab.Visibility = Visibility.Collapsed;
            if (SelectedItem == content.Content)
            {
                SelectedItem = Layout.Contents.FirstOrDefault(c => !c.IsFloating)?.Content;
            }

            window.Activated += (s, e) => Layout.ActiveContent = content;
            window.Closed += (s, e) =>
            {
                _floatingWindows.Remove(window);
                content.IsFloating = false;
                if (ItemContainerGenerator.ContainerFromItem(content.Content) is TabItem docked)
                {
                    docked.Visibility = Visibility.Visible;
                    SelectedItem = content.Content;
                }
            };
            _floatingWindows.Add(window);
            Layout.ActiveContent = content;
            window.Show();
        }
    }
}
