/*
 * The user's settings: the log-sharing choice, and the server addresses the app talks to. ServerUrl
 * is the base of the web API and of the profile and APK downloads.
 */
using System.Configuration;

namespace DalreTix.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShareLogs
        {
            get => (bool)this[nameof(ShareLogs)];
            set => this[nameof(ShareLogs)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShareLogsAsked
        {
            get => (bool)this[nameof(ShareLogsAsked)];
            set => this[nameof(ShareLogsAsked)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("https://manage.talronix.example")]
        public string ServerUrl
        {
            get => (string)this[nameof(ServerUrl)];
            set => this[nameof(ServerUrl)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("udp://manage.talronix.example:12201")]
        public string GrayLogAddress
        {
            get => (string)this[nameof(GrayLogAddress)];
            set => this[nameof(GrayLogAddress)] = value;
        }
    }
}
