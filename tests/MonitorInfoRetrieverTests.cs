using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Google.Protobuf.WellKnownTypes;
using Stubs;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Xunit;

namespace Torritix.TechHub.Plugins.Tests
{
    /// <summary>
    /// Runs GetAllMonitors on stand-in machines; one class, so that the machines load one at a time.
    /// </summary>
    public class MonitorInfoRetrieverTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test sees only its own log
        /// text.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();

        [Fact]
        public void GetAllMonitors_OnSampleLaptop_ReturnsPanelAndTorritixMonitor()
        {
            var monitors = GetAllMonitors("machine.json");

            // Two records are expected, with the built-in panel first.
            Assert.Equal(2, monitors.Count);
            var panel = monitors[0];
            Assert.Equal("Monitor_AUO43B1_5&24717344&0&UID4352", panel.InstanceId);
            Assert.Equal("AUO43B1", panel.Info.Name);
            Assert.Equal(string.Empty, panel.Info.ModelName);
            Assert.Equal("1920x1200@60Hz", panel.Info.PreferredTimingMode);
            Assert.Equal((1920u, 1200u), (panel.Info.HorizontalResolution, panel.Info.VerticalResolution));
            // Driver dates are compared as protobuf Timestamps at UTC midnight.
            Assert.Equal(Timestamp.FromDateTime(new DateTime(2006, 6, 21, 0, 0, 0, DateTimeKind.Utc)), panel.Info.DriverDate);
            Assert.True(panel.Info.IsInternalMonitor);
            // MonitorId is expected to be the lowercase hex SHA-256 of six concatenated strings;
            // for the panel, two of them are empty.
            Assert.Equal(Sha256("AUO" + "2021" + "43B1" + "" + "10" + ""), panel.Info.MonitorId);

            var external = monitors[1];
            Assert.Equal("Monitor_TRX4123_5&24717344&0&UID8448", external.InstanceId);
            Assert.Equal("TRX4123", external.Info.Name);
            Assert.Equal("TRX P2725", external.Info.ModelName);
            Assert.Equal("2560x1440@60Hz", external.Info.PreferredTimingMode);
            Assert.Equal((2560u, 1440u), (external.Info.HorizontalResolution, external.Info.VerticalResolution));
            Assert.Equal(Timestamp.FromDateTime(new DateTime(2023, 3, 14, 0, 0, 0, DateTimeKind.Utc)), external.Info.DriverDate);
            Assert.False(external.Info.IsInternalMonitor);
            Assert.Equal(Sha256("TRX" + "2023" + "4123" + "7CK1PQ3" + "45" + "TRX P2725"), external.Info.MonitorId);
            Assert.Equal(ColorEncodingFormat.Rgb444YCrCb444, external.Info.ColorEncodingFormat);
            // A monitor that fails is logged and skipped; the call still returns the other
            // records.
            Assert.Contains("Fail to get monitor2 info, skip to next.", _log.ToString());
        }

        [Fact]
        public void GetAllMonitors_WhenLookupsMatchNothing_KeepsTheMonitorWithoutThoseFields()
        {
            // Assert.Single fails unless exactly one record comes back, and it returns that
            // record.
            var monitor = Assert.Single(GetAllMonitors("unmatched-machine.json"));

            // Index 1 has no Device Parameters key, so it is left out.
            Assert.Contains("Fail to get monitor1 info, skip to next.", _log.ToString());
            // Analog EDID encoding code 1 stays below the digital range.
            Assert.Equal(ColorEncodingFormat.Rgb, monitor.Info.ColorEncodingFormat);
            // The only WmiMonitorID instance is another monitor's.
            Assert.Null(monitor.Info.MonitorId);
            Assert.Contains("Unable to find a correspond MonitorId instance", _log.ToString());
            // The driver key matches no display device.
            Assert.Null(monitor.Info.HorizontalResolution);
            Assert.Contains("No screen resolution data found for the monitor with index 0", _log.ToString());
            // Target 260 matches the device key's UID260, but its path is not an internal one.
            Assert.False(monitor.Info.IsInternalMonitor);
        }

        private System.Collections.Generic.List<MonitorInfoEx> GetAllMonitors(string machineFile)
        {
            // Load has to run first, because the retriever reads the static stores that Load
            // fills.
            StandInMachine.Load(machineFile);
            return new MonitorInfoRetriever(new TextWriterLog(_log)).GetAllMonitors();
        }

        private static string Sha256(string text)
        {
            // Convert.ToHexString gives upper case, so the result is lowered to match the expected
            // MonitorId form.
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
