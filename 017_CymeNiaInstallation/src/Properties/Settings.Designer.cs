namespace CymeNia.Installation.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.3.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/MotorolaCoreScannerDriverX86")]
        public string MotorolaCoreScannerDriverX86Url {
            get {
                return ((string)(this["MotorolaCoreScannerDriverX86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/MotorolaCoreScannerDriverX64")]
        public string MotorolaCoreScannerDriverX64Url {
            get {
                return ((string)(this["MotorolaCoreScannerDriverX64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/ZebraCoreScannerDriverX86")]
        public string ZebraCoreScannerDriverX86Url {
            get {
                return ((string)(this["ZebraCoreScannerDriverX86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/ZebraCoreScannerDriverX64")]
        public string ZebraCoreScannerDriverX64Url {
            get {
                return ((string)(this["ZebraCoreScannerDriverX64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/EpsonReceiptPrinterDriverX86")]
        public string EpsonReceiptPrinterDriverX86Url {
            get {
                return ((string)(this["EpsonReceiptPrinterDriverX86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/EpsonReceiptPrinterDriverX64")]
        public string EpsonReceiptPrinterDriverX64Url {
            get {
                return ((string)(this["EpsonReceiptPrinterDriverX64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/Way2CallDialerDriver")]
        public string Way2CallDialerDriverUrl {
            get {
                return ((string)(this["Way2CallDialerDriverUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/DymoLabelPrinterDriver")]
        public string DymoLabelPrinterDriverUrl {
            get {
                return ((string)(this["DymoLabelPrinterDriverUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/DigitalPersonaFingerprintReaderDriverX86")]
        public string DigitalPersonaFingerprintReaderDriverX86Url {
            get {
                return ((string)(this["DigitalPersonaFingerprintReaderDriverX86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/DigitalPersonaFingerprintReaderDriverX64")]
        public string DigitalPersonaFingerprintReaderDriverX64Url {
            get {
                return ((string)(this["DigitalPersonaFingerprintReaderDriverX64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/AmbirDs687IdCardScannerDriver")]
        public string AmbirDs687IdCardScannerDriverUrl {
            get {
                return ((string)(this["AmbirDs687IdCardScannerDriverUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/AmbirDs687IdCardScannerDriverX86")]
        public string AmbirDs687IdCardScannerDriverX86Url {
            get {
                return ((string)(this["AmbirDs687IdCardScannerDriverX86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/AmbirDs687IdCardScannerDriverX64")]
        public string AmbirDs687IdCardScannerDriverX64Url {
            get {
                return ((string)(this["AmbirDs687IdCardScannerDriverX64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/AmbirDs687ixIdCardScannerDriver")]
        public string AmbirDs687ixIdCardScannerDriverUrl {
            get {
                return ((string)(this["AmbirDs687ixIdCardScannerDriverUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/NetFramework35")]
        public string NetFramework35Url {
            get {
                return ((string)(this["NetFramework35Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/VisualCppRedistributableX86")]
        public string VisualCppRedistributableX86Url {
            get {
                return ((string)(this["VisualCppRedistributableX86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/VisualCppRedistributableX64")]
        public string VisualCppRedistributableX64Url {
            get {
                return ((string)(this["VisualCppRedistributableX64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/TopazSignaturePadDriver")]
        public string TopazSignaturePadDriverUrl {
            get {
                return ((string)(this["TopazSignaturePadDriverUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/SqlServerLocalDbInstaller")]
        public string SqlServerLocalDbInstallerUrl {
            get {
                return ((string)(this["SqlServerLocalDbInstallerUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/SqlServerLocalDb2014Installer")]
        public string SqlServerLocalDb2014InstallerUrl {
            get {
                return ((string)(this["SqlServerLocalDb2014InstallerUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/SqlServerExpress2014X86")]
        public string SqlServerExpress2014X86Url {
            get {
                return ((string)(this["SqlServerExpress2014X86Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/SqlServerExpress2014X64")]
        public string SqlServerExpress2014X64Url {
            get {
                return ((string)(this["SqlServerExpress2014X64Url"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/DrawerFtdiDriver")]
        public string DrawerFtdiDriverUrl {
            get {
                return ((string)(this["DrawerFtdiDriverUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://downloads.example/NetFramework452Installer")]
        public string NetFramework452InstallerUrl {
            get {
                return ((string)(this["NetFramework452InstallerUrl"]));
            }
        }
    }
}
