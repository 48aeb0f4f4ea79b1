// Stands in for AvalonDock's themes (Dirkster.AvalonDock.Themes.VS2010 / .VS2013, not served here):
// each theme is the brushes a DockingManager takes for its background and its selected tab.
using System.Windows;
using System.Windows.Media;
using ResourceKeys = AvalonDock.Themes.VS2013.Themes.ResourceKeys;

namespace AvalonDock.Themes
{
    public abstract class Theme
    {
        internal static readonly ComponentResourceKey BackgroundKey = new ComponentResourceKey(typeof(Theme), "Background");

        private readonly Color _background;
        private readonly Color _selectedTab;

        internal Theme(Color background, Color selectedTab)
        {
            _background = background;
            _selectedTab = selectedTab;
        }

        internal ResourceDictionary CreateResources()
        {
            return new ResourceDictionary
            {
                { BackgroundKey, new SolidColorBrush(_background) },
                { ResourceKeys.DocumentWellTabSelectedActiveBackground, new SolidColorBrush(_selectedTab) }
            };
        }
    }

    public class Vs2013DarkTheme : Theme
    {
        public Vs2013DarkTheme() : base(Color.FromRgb(0x2D, 0x2D, 0x30), Color.FromRgb(0x00, 0x7A, 0xCC)) { }
    }

    public class Vs2013LightTheme : Theme
    {
        public Vs2013LightTheme() : base(Color.FromRgb(0xEE, 0xEE, 0xF2), Color.FromRgb(0x00, 0x7A, 0xCC)) { }
    }

    public class VS2010Theme : Theme
    {
        public VS2010Theme() : base(Color.FromRgb(0x29, 0x39, 0x55), Color.FromRgb(0xFF, 0xF2, 0x9D)) { }
    }
}

namespace AvalonDock.Themes.VS2013.Themes
{
    public static class ResourceKeys
    {
        public static readonly ComponentResourceKey DocumentWellTabSelectedActiveBackground = new ComponentResourceKey(typeof(ResourceKeys), "DocumentWellTabSelectedActiveBackground");
    }
}
