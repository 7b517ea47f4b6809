/*
 * Contract for enumerating monitors into a list of MonitorInfoEx records.
 */
using System.Collections.Generic;

namespace Torritix.TechHub.Plugins
{
    public interface IMonitorInfoRetriever
    {
        List<MonitorInfoEx> GetAllMonitors();
    }
}
