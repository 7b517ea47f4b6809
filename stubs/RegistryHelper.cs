// Stand-in for the maker's framework helper over the registry (Torritix.Client.Framework.Common).
using System;
using Microsoft.Win32;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Reads registry keys and values; a plain path is under HKEY_LOCAL_MACHINE, and a missing key
    /// or value gives null or the default.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Opens a key from a full name whose root is HKLM or HKEY_LOCAL_MACHINE; null when not there.
        /// </summary>
        public static RegistryKey OpenRegistryKeyFromFullName(string fullName)
        {
            int separator = fullName.IndexOf('\\');
            string root = fullName[..separator];
            if (!root.Equals("HKLM", StringComparison.OrdinalIgnoreCase) && !root.Equals(Registry.LocalMachine.Name, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return Registry.LocalMachine.OpenSubKey(fullName[(separator + 1)..]);
        }

        public static string GetRegKeyString(RegistryKey key, string name)
        {
            return key?.GetValue(name) as string;
        }

        public static string GetRegKeyString(string path, string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                return GetRegKeyString(key, name);
            }
        }

        public static int GetRegKeyInt(RegistryKey key, string name, int defaultValue)
        {
            return key?.GetValue(name) is int value ? value : defaultValue;
        }

        public static int GetRegKeyInt(string path, string name, int defaultValue)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                return GetRegKeyInt(key, name, defaultValue);
            }
        }
    }
}
