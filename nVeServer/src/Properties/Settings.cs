using System.Configuration;

namespace nVe.Properties
{
    /// <summary>
    /// User settings of the nVe Server (user.config): colour theme, scaling and main window bounds.
    /// UpgradeRequired starts true so the first run of a new version copies the previous values.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("Light")]
        public string ColorTheme
        {
            get => (string)this[nameof(ColorTheme)];
            set => this[nameof(ColorTheme)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("Large")]
        public string Scaling
        {
            get => (string)this[nameof(Scaling)];
            set => this[nameof(Scaling)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            get => (bool)this[nameof(UpgradeRequired)];
            set => this[nameof(UpgradeRequired)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double Top
        {
            get => (double)this[nameof(Top)];
            set => this[nameof(Top)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double Left
        {
            get => (double)this[nameof(Left)];
            set => this[nameof(Left)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("600")]
        public double Height
        {
            get => (double)this[nameof(Height)];
            set => this[nameof(Height)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("800")]
        public double Width
        {
            get => (double)this[nameof(Width)];
            set => this[nameof(Width)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int WindowState
        {
            get => (int)this[nameof(WindowState)];
            set => this[nameof(WindowState)] = value;
        }
    }
}
