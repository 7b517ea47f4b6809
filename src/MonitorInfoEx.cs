using System;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// One monitor's record with the instance id and time under which it was collected.
    /// </summary>
    public class MonitorInfoEx
    {
        public string InstanceId { get; set; }
        public DateTimeOffset CollectionTime { get; set; }
        public MonitorInfo Info { get; set; }
    }
}
