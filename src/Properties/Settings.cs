using System.Configuration;

namespace Wallbox_Verwaltungs_Tool.Properties
{
    /// <summary>
    /// The program's settings. Each of the four folder settings overrides the probed data folder
    /// when its value contains "yes" (Form1 constructor); by default none does.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("no")]
        public string UseAppFolder
        {
            get { return (string)this["UseAppFolder"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("no")]
        public string UseUserFolder
        {
            get { return (string)this["UseUserFolder"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("no")]
        public string UseAppDataFolder
        {
            get { return (string)this["UseAppDataFolder"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("no")]
        public string UseDesktopFolder
        {
            get { return (string)this["UseDesktopFolder"]; }
        }
    }
}
