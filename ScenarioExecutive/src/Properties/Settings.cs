using System.Configuration;

namespace zenvoLin.Properties
{
    /// <summary>
    /// The user's settings, kept in user.config: window layout, theme, scale and the chosen paths.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("Dark")]
        public string ColorTheme { get => (string)this["ColorTheme"]; set => this["ColorTheme"] = value; }

        [UserScopedSetting, DefaultSettingValue("Large")]
        public string Scaling { get => (string)this["Scaling"]; set => this["Scaling"] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double Top { get => (double)this["Top"]; set => this["Top"] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double Left { get => (double)this["Left"]; set => this["Left"] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public double Height { get => (double)this["Height"]; set => this["Height"] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public double Width { get => (double)this["Width"]; set => this["Width"] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int WindowState { get => (int)this["WindowState"]; set => this["WindowState"] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ATPath { get => (string)this["ATPath"]; set => this["ATPath"] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Control1Path { get => (string)this["Control1Path"]; set => this["Control1Path"] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ConfigFile { get => (string)this["ConfigFile"]; set => this["ConfigFile"] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BackgroundImage { get => (string)this["BackgroundImage"]; set => this["BackgroundImage"] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get => (bool)this["UpgradeRequired"]; set => this["UpgradeRequired"] = value; }
    }
}
