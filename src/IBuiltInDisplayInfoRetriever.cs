using System.Collections.Generic;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Collects information of built-in display device from built-in operating system and system firmware.
    /// </summary>
    public interface IBuiltInDisplayInfoRetriever
    {
        /// <summary>
        /// Get a list of built-in display information
        /// </summary>
        /// <param name="knownState">
        /// Known state (e.g, E2 related states). This is used to optimize the retrieval
        /// of built-in display brightness level information. The brightness level retrieved
        /// from Windows Management System might be stale in the state (such as below E2). Since
        /// E2 information is available in the request context already, it's best to pass in the
        /// known state to optimize the brightness level query loop.</param>
        List<BuiltInDisplayInfoEx> GetBuiltInDisplayInfo(PowerStatus knownState);
    }
}
