// Written for the gap: the settings store that SettingInfo's SaveConfig and LoadConfig call. The sample's forms and
// start are not in the tree; the values go to the current user's registry key of the sample (Mono keeps it in a
// file under ~/.mono/registry).
using Microsoft.Win32;

namespace FtpClient
{
    /// <summary>Saves and reads the sample's settings under one registry key.</summary>
    public static class Util
    {
        /// <summary>The key the settings live under, below HKEY_CURRENT_USER.</summary>
        public static string SettingsKey = @"Software\ComponentPro\FtpClient";

        /// <summary>Stores a value as its text.</summary>
        public static void SaveProperty(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                key.SetValue(name, value == null ? string.Empty : value.ToString());
        }

        /// <summary>The stored value, or the default when nothing is stored under the name.</summary>
        public static object GetProperty(string name, object defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
        }

        /// <summary>The stored value as a whole number, or the default when it is missing or no number.</summary>
        public static int GetIntProperty(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetProperty(name, defaultValue).ToString(), out value) ? value : defaultValue;
        }
    }
}
