// Stands in for AvalonDock.Controls' floating windows (Dirkster.AvalonDock, not served here): WPF
// windows showing a document taken out of the DockingManager.
using System.Windows;
using AvalonDock.Layout;

namespace AvalonDock.Controls
{
    public abstract class LayoutFloatingWindowControl : Window
    {
        private bool _ownedByDockingManagerWindow;

        internal LayoutFloatingWindowControl(ILayoutElement model)
        {
            Model = model;
        }

        public ILayoutElement Model { get; }

        /// <summary>
        /// Setting it true makes the DockingManager's window the owner; false leaves the window
        /// without owner.
        /// </summary>
        public bool OwnedByDockingManagerWindow
        {
            get { return _ownedByDockingManagerWindow; }
            set
            {
                _ownedByDockingManagerWindow = value;
                Owner = value ? GetWindow(Model.Root.Manager) : null;
            }
        }
    }

    public class LayoutDocumentFloatingWindowControl : LayoutFloatingWindowControl
    {
        internal LayoutDocumentFloatingWindowControl(LayoutDocumentFloatingWindow model)
            : base(model)
        {
        }
    }
}
