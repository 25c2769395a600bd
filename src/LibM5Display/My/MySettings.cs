/*
 * Gives typed access to the display's user-scoped settings through the single Default instance.
 * Each property reads and writes the settings store by its own name, and the default in its
 * attribute applies until a value is stored.
 */
using System.Configuration;

namespace LibM5Display.My
{
    /// <summary>
    /// The display's user settings (user.config): the UDP timeout and the RAS log.
    /// </summary>
    internal sealed class MySettings : ApplicationSettingsBase
    {
        /// <summary>
        /// SettingsBase.Synchronized wraps the instance so that its values can be read and set from
        /// several threads.
        /// </summary>
        private static readonly MySettings defaultInstance = (MySettings)Synchronized(new MySettings());

        public static MySettings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableTimeoutUdp
        {
            // Values set through these properties last only for the run unless Save is called on
            // Default.
            get { return (bool)this["EnableTimeoutUdp"]; }
            set { this["EnableTimeoutUdp"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public double TimeoutUdpSec
        {
            // Stored in seconds, with a default of 10.
            get { return (double)this["TimeoutUdpSec"]; }
            set { this["TimeoutUdpSec"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ReconnectPPPseTimeoutUdp
        {
            get { return (bool)this["ReconnectPPPseTimeoutUdp"]; }
            set { this["ReconnectPPPseTimeoutUdp"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool enableLogRas
        {
            get { return (bool)this["enableLogRas"]; }
            set { this["enableLogRas"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string pathRasLog
        {
            get { return (string)this["pathRasLog"]; }
            set { this["pathRasLog"] = value; }
        }
    }

    internal static class MySettingsProperty
    {
        internal static MySettings Settings
        {
            get { return MySettings.Default; }
        }
    }
}
