namespace GalviTec
{
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// Reads and writes the program's string settings under HKEY_CURRENT_USER\Software\ and the
    /// product name. A value never set reads as the default.
    /// </summary>
    public static class RegistryAccess
    {
        private static readonly string SubKey = @"Software\" + Application.ProductName;

        public static string GetStringRegistryValue(string key, string defaultValue)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(SubKey))
            {
                if (registryKey == null)
                {
                    return defaultValue;
                }
                return registryKey.GetValue(key, defaultValue).ToString();
            }
        }

        public static void SetStringRegistryValue(string key, string value)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(SubKey))
            {
                registryKey.SetValue(key, value);
            }
        }
    }
}
