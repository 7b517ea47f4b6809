// Loads the stand-in Windows machine: the machine file (see README) fills the stores that the
// registry, WMI and user32 stand-ins read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Win32;
using PInvoke;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Stubs
{
    /// <summary>
    /// Reads a machine file into the stand-ins' stores.
    /// </summary>
    public static class StandInMachine
    {
        public static void Load(string path)
        {
            var machine = JsonSerializer.Deserialize<MachineFile>(File.ReadAllText(path));
            Registry.Keys = machine.Registry.ToDictionary(
                key => key.Key,
                key => key.Value.ToDictionary(value => value.Key, value => ToRegistryValue(value.Value), StringComparer.OrdinalIgnoreCase),
                StringComparer.OrdinalIgnoreCase);
            SmarterWmiHelper.Namespaces = machine.Wmi.ToDictionary(
                scope => scope.Key,
                scope => new Dictionary<string, List<Dictionary<string, JsonElement>>>(scope.Value, StringComparer.OrdinalIgnoreCase),
                StringComparer.OrdinalIgnoreCase);
            User32.Displays = machine.Displays;
            User32.DisplayPaths = machine.DisplayPaths;
        }

        /// <summary>
        /// A number is a DWORD, a string REG_SZ, an array of strings REG_MULTI_SZ, an array of numbers REG_BINARY.
        /// </summary>
        private static object ToRegistryValue(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.Number => value.GetInt32(),
            JsonValueKind.Array when value.EnumerateArray().All(item => item.ValueKind == JsonValueKind.Number) => value.EnumerateArray().Select(item => item.GetByte()).ToArray(),
            JsonValueKind.Array => value.Deserialize<string[]>(),
            _ => value.GetString(),
        };

        /// <summary>
        /// The machine file's sections.
        /// </summary>
        private class MachineFile
        {
            public Dictionary<string, Dictionary<string, JsonElement>> Registry { get; set; } = new Dictionary<string, Dictionary<string, JsonElement>>();
            public Dictionary<string, Dictionary<string, List<Dictionary<string, JsonElement>>>> Wmi { get; set; } = new Dictionary<string, Dictionary<string, List<Dictionary<string, JsonElement>>>>();
            public List<User32.StandInDisplay> Displays { get; set; } = new List<User32.StandInDisplay>();
            public List<User32.StandInDisplayPath> DisplayPaths { get; set; } = new List<User32.StandInDisplayPath>();
        }
    }
}
