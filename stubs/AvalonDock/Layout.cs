// Stands in for AvalonDock.Layout (Dirkster.AvalonDock, not served here): the layout model of a
// DockingManager, its root, documents and floating document windows.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        LayoutRoot Root { get; }
    }

    public class LayoutRoot : ILayoutElement
    {
        internal LayoutRoot(DockingManager manager)
        {
            Manager = manager;
        }

        internal DockingManager Manager { get; }

        internal List<LayoutContent> Contents { get; } = new List<LayoutContent>();

        public LayoutRoot Root => this;

        /// <summary>
        /// The document last selected in a tab or activated in its floating window.
        /// </summary>
        public LayoutContent ActiveContent { get; internal set; }
    }

    /// <summary>
    /// One document; Content is the item the DockingManager shows for it.
    /// </summary>
    public class LayoutContent : ILayoutElement
    {
        internal LayoutContent(LayoutRoot root, object content)
        {
            Root = root;
            Content = content;
        }

        public LayoutRoot Root { get; }

        public object Content { get; }

        public bool IsFloating { get; internal set; }

        /// <summary>
        /// The property of the content that the DockingManager's DisplayMemberPath names, as
        /// the tab shows it.
        /// </summary>
        public string Title
        {
            get
            {
                string path = Root.Manager.DisplayMemberPath;
                object title = string.IsNullOrEmpty(path) ? Content : TypeDescriptor.GetProperties(Content)[path]?.GetValue(Content);
                return title?.ToString() ?? string.Empty;
            }
        }
    }

    public class LayoutDocumentFloatingWindow : ILayoutElement
    {
        internal LayoutDocumentFloatingWindow(LayoutContent document)
        {
            Document = document;
        }

        internal LayoutContent Document { get; }

        public LayoutRoot Root => Document.Root;
    }

    public static class LayoutElementExtensions
    {
        /// <summary>
        /// All elements below this one: under the root the docked documents and the floating
        /// windows, under a floating window its document.
        /// </summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            IEnumerable<ILayoutElement> children = element is LayoutRoot root
                ? root.Contents.Where(c => !c.IsFloating).Cast<ILayoutElement>().Concat(root.Manager.FloatingWindows.Select(w => w.Model))
                : element is LayoutDocumentFloatingWindow window ? new ILayoutElement[] { window.Document } : Enumerable.Empty<ILayoutElement>();
            foreach (ILayoutElement child in children)
            {
                yield return child;
                foreach (ILayoutElement descendent in child.Descendents())
                {
                    yield return descendent;
                }
            }
        }
    }
}
