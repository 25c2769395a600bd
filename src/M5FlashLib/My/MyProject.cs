using System.Configuration;
using Microsoft.VisualBasic.Devices;

namespace M5FlashLib.My
{
    /// <summary>
    /// The parts of VB's My namespace that this library calls.
    /// </summary>
    internal static class MyProject
    {
        internal static Computer Computer { get; } = new Computer();
    }

    /// <summary>
    /// User settings: the folder firmware was last programmed from.
    /// </summary>
    public sealed class MySettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Path_Firmware
        {
            get { return (string)this["Path_Firmware"]; }
            set { this["Path_Firmware"] = value; }
        }
    }

    public static class MySettingsProperty
    {
        public static MySettings Settings { get; } = (MySettings)SettingsBase.Synchronized(new MySettings());
    }
}
