namespace nVe.Properties {
    /// <summary>
    /// nVe's user settings (window placement, theme, scale, view options, last folder), kept per
    /// user by the .NET settings provider.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Light")]
        public string ColorTheme {
            get { return ((string)(this["ColorTheme"])); }
            set { this["ColorTheme"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Large")]
        public string Scaling {
            get { return ((string)(this["Scaling"])); }
            set { this["Scaling"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Top {
            get { return ((double)(this["Top"])); }
            set { this["Top"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Left {
            get { return ((double)(this["Left"])); }
            set { this["Left"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double Width {
            get { return ((double)(this["Width"])); }
            set { this["Width"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public double Height {
            get { return ((double)(this["Height"])); }
            set { this["Height"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WindowState {
            get { return ((int)(this["WindowState"])); }
            set { this["WindowState"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultWelcomeImage {
            get { return ((string)(this["DefaultWelcomeImage"])); }
            set { this["DefaultWelcomeImage"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AdvancedMenu {
            get { return ((bool)(this["AdvancedMenu"])); }
            set { this["AdvancedMenu"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastProjectFolder {
            get { return ((string)(this["LastProjectFolder"])); }
            set { this["LastProjectFolder"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WrapNufViews {
            get { return ((bool)(this["WrapNufViews"])); }
            set { this["WrapNufViews"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowDateTimeLogView {
            get { return ((bool)(this["ShowDateTimeLogView"])); }
            set { this["ShowDateTimeLogView"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowNodeNameLogView {
            get { return ((bool)(this["ShowNodeNameLogView"])); }
            set { this["ShowNodeNameLogView"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LicenseLevel {
            get { return ((int)(this["LicenseLevel"])); }
            set { this["LicenseLevel"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get { return ((bool)(this["UpgradeRequired"])); }
            set { this["UpgradeRequired"] = value; }
        }
    }
}
