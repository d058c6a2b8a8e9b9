namespace CymeNia.UniversalInstaller.Foundation.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShouldCheckForAppUpdate {
            get {
                return ((bool)(this["ShouldCheckForAppUpdate"]));
            }
            set {
                this["ShouldCheckForAppUpdate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsConfigUpgradeRequired {
            get {
                return ((bool)(this["IsConfigUpgradeRequired"]));
            }
            set {
                this["IsConfigUpgradeRequired"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsAnalyticsEnabled {
            get {
                return ((bool)(this["IsAnalyticsEnabled"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SupportPhoneNumber {
            get {
                return ((string)(this["SupportPhoneNumber"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SupportPhoneNumberInternational {
            get {
                return ((string)(this["SupportPhoneNumberInternational"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SupportPhoneNumberExtension {
            get {
                return ((string)(this["SupportPhoneNumberExtension"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://terms.example/")]
        public string TermsUrl {
            get {
                return ((string)(this["TermsUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://privacy.example/")]
        public string PrivacyUrl {
            get {
                return ((string)(this["PrivacyUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://site.example/")]
        public string CymeNiaSiteUrl {
            get {
                return ((string)(this["CymeNiaSiteUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CymeNia")]
        public string CymeNiaSiteName {
            get {
                return ((string)(this["CymeNiaSiteName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("09:00:00")]
        public global::System.DateTime SupportWorkTimeStart {
            get {
                return ((global::System.DateTime)(this["SupportWorkTimeStart"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("18:00:00")]
        public global::System.DateTime SupportWorkTimeEnd {
            get {
                return ((global::System.DateTime)(this["SupportWorkTimeEnd"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CymeNia.BLC")]
        public string BlcWindowsServiceName {
            get {
                return ((string)(this["BlcWindowsServiceName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Connector,ConciergeLink,TimeTracker,KeyLink")]
        public string SupportedApplications {
            get {
                return ((string)(this["SupportedApplications"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://conciergelink.example/")]
        public string ConciergeLinkLearnMoreUrl {
            get {
                return ((string)(this["ConciergeLinkLearnMoreUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://connector.example/")]
        public string ConnectorLearnMoreUrl {
            get {
                return ((string)(this["ConnectorLearnMoreUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://timetracker.example/")]
        public string TimeTrackerLearnMoreUrl {
            get {
                return ((string)(this["TimeTrackerLearnMoreUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("QuietSimple")]
        public global::CymeNia.Installation.ThirdParty.Installation.InstallationUiMode DefaultSqlServerExpress2014InstallationUiMode {
            get {
                return ((global::CymeNia.Installation.ThirdParty.Installation.InstallationUiMode)(this["DefaultSqlServerExpress2014InstallationUiMode"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("524288000")]
        public long DriversAvailableFreeSpaceLimitBytes {
            get {
                return ((long)(this["DriversAvailableFreeSpaceLimitBytes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2147483648")]
        public long WarningLowDiskSpaceLimitBytes {
            get {
                return ((long)(this["WarningLowDiskSpaceLimitBytes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2147483648")]
        public long ConciergeLinkAvailableFreeSpaceLimitBytes {
            get {
                return ((long)(this["ConciergeLinkAvailableFreeSpaceLimitBytes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("524288000")]
        public long ConnectorAvailableFreeSpaceLimitBytes {
            get {
                return ((long)(this["ConnectorAvailableFreeSpaceLimitBytes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2147483648")]
        public long TimeTrackerAvailableFreeSpaceLimitBytes {
            get {
                return ((long)(this["TimeTrackerAvailableFreeSpaceLimitBytes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2147483648")]
        public long KeyLinkAvailableFreeSpaceLimitBytes {
            get {
                return ((long)(this["KeyLinkAvailableFreeSpaceLimitBytes"]));
            }
        }
    }
}
