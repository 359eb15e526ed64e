namespace Ralnetra.Diffex.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OpenFileImmediatly
        {
            get
            {
                return ((bool)(this["OpenFileImmediatly"]));
            }
            set
            {
                this["OpenFileImmediatly"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OpenReadOnly
        {
            get
            {
                return ((bool)(this["OpenReadOnly"]));
            }
            set
            {
                this["OpenReadOnly"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IgnoreColumns
        {
            get
            {
                return ((string)(this["IgnoreColumns"]));
            }
            set
            {
                this["IgnoreColumns"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TopMost
        {
            get
            {
                return ((bool)(this["TopMost"]));
            }
            set
            {
                this["TopMost"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SyncScroll
        {
            get
            {
                return ((bool)(this["SyncScroll"]));
            }
            set
            {
                this["SyncScroll"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FillDiffIndicator
        {
            get
            {
                return ((bool)(this["FillDiffIndicator"]));
            }
            set
            {
                this["FillDiffIndicator"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExternalProgram
        {
            get
            {
                return ((string)(this["ExternalProgram"]));
            }
            set
            {
                this["ExternalProgram"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExternalProgram2
        {
            get
            {
                return ((string)(this["ExternalProgram2"]));
            }
            set
            {
                this["ExternalProgram2"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WindowStateForExit
        {
            get
            {
                return ((int)(this["WindowStateForExit"]));
            }
            set
            {
                this["WindowStateForExit"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int MdiLayoutOpen
        {
            get
            {
                return ((int)(this["MdiLayoutOpen"]));
            }
            set
            {
                this["MdiLayoutOpen"] = value;
            }
        }
    }
}
