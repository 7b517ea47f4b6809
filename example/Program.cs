using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Stubs;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Example
{
    /// <summary>
    /// Does the host's part: loads the stand-in machine, runs the plug-in's job and prints its records.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            StandInMachine.Load(args[0]);
            var monitors = new MonitorInfoRetriever(new TextWriterLog(Console.Error)).GetAllMonitors();
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                Converters = { new JsonStringEnumConverter() },
            };
            Console.WriteLine(JsonSerializer.Serialize(monitors, options));
        }
    }
}
