namespace GarlaTia.DevicePlugIn.Properties
{
    /// <summary>
    /// The plug-in's settings, kept per user: language (0 IT, 1 EN, 2 DE), skin and whether the
    /// device's version is checked against the plug-in's.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Language
        {
            get { return ((int)(this["Language"])); }
            set { this["Language"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("Black")]
        public string Skin
        {
            get { return ((string)(this["Skin"])); }
            set { this["Skin"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("True")]
        public bool CheckVersion
        {
            get { return ((bool)(this["CheckVersion"])); }
            set { this["CheckVersion"] = value; }
        }
    }
}
