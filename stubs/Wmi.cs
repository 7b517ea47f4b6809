// Stand-in for WMI and the maker's helpers over it (Torritix.TechHub.Sdk.Common). Its instances come
// from the machine file that StandInMachine.Load reads; each is a map of property names to values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers
{
    /// <summary>
    /// Queries the instances of one WMI class in one namespace.
    /// </summary>
    public class SmarterWmiHelper
    {
        /// <summary>
        /// Instances by namespace and class name, both case-insensitive.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, List<Dictionary<string, JsonElement>>>> Namespaces = new Dictionary<string, Dictionary<string, List<Dictionary<string, JsonElement>>>>(StringComparer.OrdinalIgnoreCase);

        private readonly string _scope;
        private readonly string _className;

        public SmarterWmiHelper(string scope, string className)
        {
            _scope = scope;
            _className = className;
        }

        /// <summary>
        /// The class's instances; empty when the namespace or class is not there.
        /// </summary>
        public WmiObjectList Get()
        {
            var instances = new WmiObjectList();
            if (Namespaces.TryGetValue(_scope, out var classes) && classes.TryGetValue(_className, out var found))
            {
                instances.AddRange(found);
            }

            return instances;
        }
    }

    /// <summary>
    /// The instances that a query returns.
    /// </summary>
    public class WmiObjectList : List<Dictionary<string, JsonElement>>, IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions
{
    /// <summary>
    /// Reads a WMI instance's properties.
    /// </summary>
    public static class WmiObjectExtensions
    {
        /// <summary>
        /// The property converted to T (a number asked for as a string gives its digits); default when
        /// missing or null.
        /// </summary>
        public static T GetValueOrDefault<T>(this Dictionary<string, JsonElement> wmiObject, string name)
        {
            if (!wmiObject.TryGetValue(name, out var value) || value.ValueKind == JsonValueKind.Null)
            {
                return default;
            }

            return typeof(T) == typeof(string) && value.ValueKind != JsonValueKind.String ? (T)(object)value.GetRawText() : value.Deserialize<T>();
        }
    }
}

namespace Torritix.TechHub.Sdk.Common
{
    /// <summary>
    /// Reads single WMI properties.
    /// </summary>
    public static class WmiQueryHelper
    {
        /// <summary>
        /// The PathName of the Win32_SystemDriver whose Name is serviceName; null when there is none.
        /// </summary>
        public static string QuerySystemDriverProperty(string serviceName)
        {
            using (var drivers = new SmarterWmiHelper(@"root\CIMV2", "Win32_SystemDriver").Get())
            {
                return drivers.FirstOrDefault(driver => string.Equals(driver.GetValueOrDefault<string>("Name"), serviceName, StringComparison.OrdinalIgnoreCase))
                    ?.GetValueOrDefault<string>("PathName");
            }
        }
    }
}
