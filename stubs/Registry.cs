// Stand-in for the Windows registry (Microsoft.Win32.Registry), which .NET does not support on Linux.
// Its keys and values come from the machine file that StandInMachine.Load reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Win32
{
    /// <summary>
    /// The registry's root keys; only HKEY_LOCAL_MACHINE is here.
    /// </summary>
    public static class Registry
    {
        /// <summary>
        /// Values by full key path, both case-insensitive as on Windows.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, object>> Keys = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE");
    }

    /// <summary>
    /// An open registry key, named by its full path.
    /// </summary>
    public sealed class RegistryKey : IDisposable
    {
        internal RegistryKey(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Opens a sub key; null when neither it nor a key below it is listed.
        /// </summary>
        public RegistryKey OpenSubKey(string name)
        {
            string path = Name + @"\" + name;
            return Registry.Keys.Keys.Any(key => key.Equals(path, StringComparison.OrdinalIgnoreCase) || key.StartsWith(path + @"\", StringComparison.OrdinalIgnoreCase))
                ? new RegistryKey(path)
                : null;
        }

        public object GetValue(string name)
        {
            return Registry.Keys.TryGetValue(Name, out var values) && values.TryGetValue(name, out var value) ? value : null;
        }

        public void Dispose()
        {
        }

        public override string ToString() => Name;
    }
}
