namespace Garvelin.Windows.UI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));


        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public int Sidebar_AltitudeBar_UpperRange {
            get {
                return ((int)(this["Sidebar_AltitudeBar_UpperRange"]));
            }
            set {
                this["Sidebar_AltitudeBar_UpperRange"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Sidebar_Altitudebar_LowerRange {
            get {
                return ((int)(this["Sidebar_Altitudebar_LowerRange"]));
            }
            set {
                this["Sidebar_Altitudebar_LowerRange"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Sidebar_NOTAMS_ShowReadNOTAMS {
            get {
                return ((bool)(this["Sidebar_NOTAMS_ShowReadNOTAMS"]));
            }
            set {
                this["Sidebar_NOTAMS_ShowReadNOTAMS"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150")]
        public decimal Sidebar_NOTAMS_NotamMaxRadius {
            get {
                return ((decimal)(this["Sidebar_NOTAMS_NotamMaxRadius"]));
            }
            set {
                this["Sidebar_NOTAMS_NotamMaxRadius"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MapScreem_SnapToWaypoint {
            get {
                return ((bool)(this["MapScreem_SnapToWaypoint"]));
            }
            set {
                this["MapScreem_SnapToWaypoint"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(";N;NB;NBO;K;M;BO;B;")]
        public string Sidebar_ddNotamPurpose {
            get {
                return ((string)(this["Sidebar_ddNotamPurpose"]));
            }
            set {
                this["Sidebar_ddNotamPurpose"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(";A;E;W;AE;AW;K;")]
        public string Sidebar_ddNotamScope {
            get {
                return ((string)(this["Sidebar_ddNotamScope"]));
            }
            set {
                this["Sidebar_ddNotamScope"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(";I;V;IV;K")]
        public string Sidebar_ddNotamTraffic {
            get {
                return ((string)(this["Sidebar_ddNotamTraffic"]));
            }
            set {
                this["Sidebar_ddNotamTraffic"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(";A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q;R;S;T;U;V;W;X;Y;Z;")]
        public string Sidebar_ddNotamQCode {
            get {
                return ((string)(this["Sidebar_ddNotamQCode"]));
            }
            set {
                this["Sidebar_ddNotamQCode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(";N;R")]
        public string Sidebar_ddNotamType {
            get {
                return ((string)(this["Sidebar_ddNotamType"]));
            }
            set {
                this["Sidebar_ddNotamType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime Sidebar_dtStartDate {
            get {
                return ((global::System.DateTime)(this["Sidebar_dtStartDate"]));
            }
            set {
                this["Sidebar_dtStartDate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime Sidebar_dtEndDate {
            get {
                return ((global::System.DateTime)(this["Sidebar_dtEndDate"]));
            }
            set {
                this["Sidebar_dtEndDate"] = value;
            }
        }
    }
}
