/*
 * Builds one MonitorInfoEx record per monitor listed under the monitor service's Enum registry
 * key, for indexes 0 to the key's Count minus one. For each index, EdidParser parses the EDID
 * bytes from the device's Device Parameters key. That result is merged with a WMI refresh rate,
 * the HardwareID, font DPI, driver data from the Control\Class key, the current display mode from
 * EnumDisplayDevices and EnumDisplaySettings, and WMIMonitorID names that also feed a SHA-256
 * monitor id. A monitor is marked internal by matching its device key against the target id of the
 * first internal path from QueryDisplayConfig.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using PInvoke;
using System.Management;
using System.Runtime.InteropServices;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;

namespace Torritix.TechHub.Plugins
{
    public class MonitorInfoRetriever : IMonitorInfoRetriever
    {
        /// <summary>
        /// Full name with hive prefix; each index-named value under it ("0", "1", ...) holds a
        /// device key relative to the Enum tree, which the index-based helpers read.
        /// </summary>
        private const string MonitorEnumRegistryPath = @"HKLM\System\CurrentControlSet\Services\monitor\Enum";
        /// <summary>
        /// Relative path under HKLM; FillDriverData appends the device key to reach the device
        /// instance key holding its Driver, Service and HardwareID values.
        /// </summary>
        private const string ControlSetEnumRegistryPath = @"SYSTEM\CurrentControlSet\Enum";
        /// <summary>
        /// Relative path; a device's Driver value is appended to it to reach the class key holding
        /// driver version, date and provider.
        /// </summary>
        private const string ControlClassEnumRegistryPath = @"System\CurrentControlSet\Control\Class";

        /// <summary>
        /// LogPixels under this key is stored as TextDpi; ReadIntegerValueFromRegistry yields 0
        /// when it is absent.
        /// </summary>
        private const string FontDpiRegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontDPI";
        private const string LogPixelsRegistryKey = "LogPixels";

        private readonly IDtpLog _log;

        /// <summary>
        /// Not cached: every read calls GetInternalMonitorId and so reruns the display
        /// configuration query; the value is null when the query fails or no internal path exists.
        /// </summary>
        private uint? InternalMonitorId
        {
            get
            {
                return GetInternalMonitorId();
            }
        }

        /// <summary>
        /// The logger is kept for every instance method, including failure reports for monitors
        /// that get skipped.
        /// </summary>
        public MonitorInfoRetriever(IDtpLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Get the EDID by the index.
        /// </summary>
        /// <param name="index">The monitor index.</param>
        /// <returns>The EDID if exists</returns>
        private byte[] GetEDIDByIndex(int index)
        {
            // The value named by the index, e.g. "0" for index 0, holds the device key whose
            // Device Parameters subkey stores the raw EDID.
            using (var registryKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath))
            {
                string deviceKey = RegistryHelper.GetRegKeyString(registryKey, $"{index}");
                string fullDeviceParametersPath = @"HKLM\SYSTEM\CurrentControlSet\Enum\" + deviceKey + @"\Device Parameters";
                using (var deviceParametersRegKey = RegistryHelper.OpenRegistryKeyFromFullName(fullDeviceParametersPath))
                {
                    // A null return makes CreateMonitorInfoExByIndex skip this index, and
                    // GetAllMonitors then leaves the monitor out.
                    if (deviceParametersRegKey == null)
                    {
                        _log.Error("Failure during the collection of Monitor information.").Debug($"GetEDIDByIndex: Registry {fullDeviceParametersPath} cannot be opened.");
                        return null;
                    }

                    var edid = deviceParametersRegKey.GetValue("EDID");
                    if (edid == null)
                    {
                        _log.Error("Failure during the collection of Monitor information.").Debug($"GetEDIDByIndex: Registry value EDID does not exist under {fullDeviceParametersPath}.");
                        return null;
                    }

                    // A value of a non-binary registry type becomes null through the as cast, with
                    // nothing logged.
                    return edid as byte[];
                }
            }
        }

        /// <summary>
        /// Returns the first HardwareID entry with everything up to and including the first
        /// backslash removed, or an empty string when there is none; e.g. "MONITOR\ABC1234" becomes
        /// "ABC1234".
        /// </summary>
        private static string GetHardwareIdByIndex(int index)
        {
            string devicePath;
            using (var registryKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath))
            {
                string deviceKey = RegistryHelper.GetRegKeyString(registryKey, $"{index}");
                devicePath = @"HKLM\SYSTEM\CurrentControlSet\Enum\" + deviceKey;
            }

            using (var enumRegKey = RegistryHelper.OpenRegistryKeyFromFullName(devicePath))
            {            
                var hardwareIds = enumRegKey.GetValue("HardwareID") as string[];
                var hardwareId = hardwareIds?.FirstOrDefault();
                if (string.IsNullOrEmpty(hardwareId))
                {
                    return string.Empty;
                }

                // Only the first backslash is cut, so any text after later backslashes stays in
                // the result.
                var backslashIndex = hardwareId.IndexOf('\\');
                if (backslashIndex != -1)
                {
                    hardwareId = hardwareId[(backslashIndex + 1)..];
                }

                return hardwareId;
            }
        }

        /// <summary>
        /// Resolves driver data in two hops: the device instance key gives the Driver value, and
        /// that value names a subkey under Control\Class. It also stores DeviceKey, which
        /// FillMonitorId, the instance id and the internal-monitor check depend on.
        /// </summary>
        private void FillDriverData(int index, MonitorInfo monitorInfo)
        {
            // DriverDate is read month first and dash separated, matching this pattern.
            string DRIVER_DATE_FORMAT = "MM-dd-yyyy";
            DateTimeFormatInfo dateFormat = new DateTimeFormatInfo { ShortDatePattern = DRIVER_DATE_FORMAT };

            using (var registryKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath))
            {
                string deviceKey = RegistryHelper.GetRegKeyString(registryKey, $"{index}");

                //{\Enum} \ < Enumerator > \ < Device instance id >
                string deviceInstanceId = $@"{ControlSetEnumRegistryPath}\" + deviceKey;

                string driverStr = RegistryHelper.GetRegKeyString(deviceInstanceId, "Driver");

                // The device's Service value names its driver service, and WmiQueryHelper turns
                // that name into the driver path.
                string driverPath = WmiQueryHelper.QuerySystemDriverProperty(RegistryHelper.GetRegKeyString(deviceInstanceId, "Service"));

                //{ \Control\Class} \ < Class installer GUID or devclass name>
                string driverRoot = $@"{ControlClassEnumRegistryPath}\" + driverStr;
                string driverVersion = RegistryHelper.GetRegKeyString(driverRoot, "DriverVersion");
                string driverDateStr = RegistryHelper.GetRegKeyString(driverRoot, "DriverDate");
                string driverProvider = RegistryHelper.GetRegKeyString(driverRoot, "ProviderName");

                monitorInfo.DriverVersion = driverVersion;
                monitorInfo.DriverPath = driverPath;
                monitorInfo.DriverProvider = driverProvider;
                monitorInfo.DeviceKey = deviceKey;
                // A date that does not parse leaves DriverDate unset; a parsed date is tagged UTC
                // as is, with no time zone shift, before it becomes a protobuf Timestamp.
                if (DateTime.TryParse(driverDateStr, dateFormat, DateTimeStyles.None, out DateTime driverDate))
                {
                    monitorInfo.DriverDate = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.SpecifyKind(driverDate, DateTimeKind.Utc));
                }

                // The Driver value is matched inside the DeviceKey reported by EnumDisplayDevices;
                // no match gives null and only a log entry.
                var screenResolution = GetScreenResolution(driverStr);
                if (screenResolution != null)
                {
                    monitorInfo.HorizontalResolution = screenResolution.HorizontalResolution;
                    monitorInfo.VerticalResolution = screenResolution.VerticalResolution;
                    monitorInfo.BitsPerPixel = screenResolution.BitsPerPel;
                    monitorInfo.DisplayFrequencyInHz = screenResolution.DisplayFrequency;
                }
                else
                {
                    _log.Error("Failure during the collection of Monitor information.").Debug($"No screen resolution data found for the monitor with index {index}");
                }

                //{ \Enum} \ < Enumerator > \ < Device instance id >
                RegistryKey regKey = RegistryHelper.OpenRegistryKeyFromFullName($@"{Registry.LocalMachine}\{deviceInstanceId}");
                try
                {
                    var hardwareId = (string[])regKey.GetValue("HardwareID");
                    monitorInfo.HardwareId = hardwareId.FirstOrDefault();
                }
                finally
                {
                    // The key is disposed even when reading HardwareID throws; the exception still
                    // reaches CreateMonitorInfoExByIndex, whose catch drops the monitor.
                    regKey?.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns null when the EDID is missing or any step throws, so one bad monitor never stops
        /// the others.
        /// </summary>
        private MonitorInfoEx CreateMonitorInfoExByIndex(int index)
        {
            try
            {
                // The time is taken before any registry or WMI work, so CollectionTime marks when
                // collection of this monitor began.
                var timeNow = DateTimeOffset.UtcNow;
                var edid = GetEDIDByIndex(index);

                if (edid == null)
                {
                    _log.Trace($"{nameof(CreateMonitorInfoExByIndex)}: Fail to retrieve EDID with index {index}");
                    return null;
                }

                var refreshRate = string.Empty;
                var edidParser = new EdidParser(edid);

                // Only the first Win32_DisplayControllerConfiguration instance is read, so each
                // monitor gets the same refresh rate; with no instance the rate stays empty.
                using (var managementObjects = new SmarterWmiHelper(@"root\CIMV2", "Win32_DisplayControllerConfiguration").Get())
                {
                    var managementObject = managementObjects?.ToList()?.FirstOrDefault();
                    if (managementObject != null)
                    {
                        refreshRate = managementObject.GetValueOrDefault<string>("RefreshRate");
                    }

                    var monitorInfoHardwareId = GetHardwareIdByIndex(index);

                    // Name falls back to "Monitor" plus the index when HardwareID is empty.
                    // PreferredTimingMode is the parser's pixel text, "@", the rate and "Hz", so
                    // an empty rate leaves "@Hz".
                    var monitorInfo = new MonitorInfo
                    {
                        Name = string.IsNullOrEmpty(monitorInfoHardwareId) ? $"Monitor{index}" : monitorInfoHardwareId,
                        Description = "Monitor",
                        IsTorritixMonitor = edidParser.TorritixMonitor,
                        ModelName = edidParser.ModelName,                        
                        SerialNumber = edidParser.Serial,
                        HasServiceTag = edidParser.HasServiceTag,
                        VendorSpecificData = edidParser.VendorData,
                        WidthInMillimeters = edidParser.WidthInMillimeters,
                        HeightInMillimeters = edidParser.HeightInMillimeters,
                        DiagonalInInches = edidParser.DiagonalInInches,
                        TextDpi = ReadIntegerValueFromRegistry(FontDpiRegistryPath, LogPixelsRegistryKey),
                        ManufacturedYear = edidParser.ManufactureYear,
                        ManufacturedWeek = edidParser.ManufactureWeek,
                        ManufacturedWeekYear = edidParser.ManufacturedWeekYear,
                        PreferredTimingMode = edidParser.PreferredHorizontalVerticalPixels + "@" + refreshRate + "Hz"
                    };

                    // enum SignalType starts from 1
                    int typeValue = Convert.ToInt32(edidParser.IsDigital) + 1;
                    // Enum.Parse is given the number as text: IsDigital false parses "1" and true
                    // parses "2".
                    monitorInfo.SignalType = Enum.Parse<SignalType>(typeValue.ToString());

                    // enum DisplayFrequencyType starts from 1
                    typeValue = Convert.ToInt32(edidParser.IsDisplayContinuousFrequency) + 1;
                    // Same mapping: a non-continuous frequency parses "1" and a continuous one
                    // parses "2".
                    monitorInfo.DisplayFrequencyType = Enum.Parse<DisplayFrequencyType>(typeValue.ToString());
                    monitorInfo.IsPreferredTimingModeIncludesNativeInformation = edidParser.IsPreferredTimingModeIncludesNativeInformation;
                    monitorInfo.IsStandardSRgbColorSpace = edidParser.IsStandardSRgbColorSpace;
                    monitorInfo.IsActiveOffSupported = edidParser.IsActiveOffSupported;
                    monitorInfo.IsSuspendModeSupported = edidParser.IsSuspendModeSupported;
                    monitorInfo.IsStandbyModeSupported = edidParser.IsStandbyModeSupported;
                    monitorInfo.EdidVersion = edidParser.EdidVersion.ToString();
                    monitorInfo.GammaValue = edidParser.GammaValue;

                    // "Monitor" is added to the Capability list of each monitor built here.
                    monitorInfo.Capability.Add("Monitor");
                    if (edidParser.DviStandardSupportCode != null)
                    {
                        // The EDID code is zero-based while the enum starts at 1, hence the +1; a
                        // code with no matching member parses to that undefined number and is kept.
                        monitorInfo.DviStandardSupport = Enum.Parse<DviStandardSupport>((edidParser.DviStandardSupportCode + 1).ToString());
                    }
                    // Same zero-based to one-based shift as the DVI code; a null code leaves
                    // ColorBitDepth unset.
                    if (edidParser.ColorBitDepthCode != null)
                    {
                        monitorInfo.ColorBitDepth = Enum.Parse<ColorBitDepth>((edidParser.ColorBitDepthCode + 1).ToString());
                    }

                    // If IsDigital is true, the 10 is added so that values for digital and analog don't overlap
                    var valueInt = (edidParser.IsDigital) ? edidParser.ColorEncodingFormatCode + 10UL : edidParser.ColorEncodingFormatCode;
                    // Worked case: a digital code of 2 becomes 12 and parses as 13; an analog code
                    // of 2 parses as 3.
                    monitorInfo.ColorEncodingFormat = Enum.Parse<ColorEncodingFormat>((valueInt + 1).ToString());
                    // Order matters: FillDriverData sets DeviceKey, which FillMonitorId uses, and
                    // FillMonitorId hashes ManufacturedYear, ManufacturedWeek and SerialNumber set
                    // above.
                    FillDriverData(index, monitorInfo);
                    FillMonitorId(monitorInfo.DeviceKey, monitorInfo);

                    // With the key DISPLAY\AUO43B1\5&24717344&0&UID4352, removing "DISPLAY" and
                    // turning backslashes into underscores gives "_AUO43B1_5&24717344&0&UID4352".
                    // The InstanceId becomes "Monitor_AUO43B1_5&24717344&0&UID4352"; a blank key
                    // gives "Monitor_" plus Name.
                    var instanceIdSuffix = string.IsNullOrWhiteSpace(monitorInfo.DeviceKey) 
                        ? "_" + monitorInfo.Name 
                        : monitorInfo.DeviceKey.Replace("DISPLAY", "", StringComparison.OrdinalIgnoreCase).Replace(@"\", "_");
                    // A monitor counts as internal when its device key contains "UID" followed by
                    // the decimal target id, e.g. id 4352 matches the key above. Both reads of
                    // InternalMonitorId rerun the display query.
                    monitorInfo.IsInternalMonitor = InternalMonitorId != null && monitorInfo.DeviceKey.Contains("UID" + Convert.ToString(InternalMonitorId));

                    return new MonitorInfoEx
                    {
                        InstanceId = "Monitor" + instanceIdSuffix,
                        CollectionTime = timeNow,
                        Info = monitorInfo
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an enum parse failure or a registry read failure, ends
                // in null so the caller skips this index.
                _log.Error("Failure during the collection of Monitor information.").Debug(ex, $"{nameof(CreateMonitorInfoExByIndex)}: An exception occurred while creating {nameof(MonitorInfoEx)}");
                return null;
            }
        }

        /// <summary>
        /// Checks whether the display output technology type is internal
        /// </summary>
        /// <param name="videoOutputTechnologyType">To be tested.</param>
        /// <returns>True if videoOutputTechnologyType value is DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL or DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED or DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED</returns>
        private static bool IsInternalVideoOutput(User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY videoOutputTechnologyType) => videoOutputTechnologyType switch
        {
            User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL => true,
            User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED => true,
            User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED => true,
            _ => false,
        };

        /// <summary>
        /// Gets the mappings for paths and source identifiers in the current session.
        /// </summary>
        /// <returns>Target ID for internal monitor.</returns>
        private uint? GetInternalMonitorId()
        {
            // Uses the Win32 two-step pattern: get the buffer counts, allocate count times struct
            // size, then query. QDC_ALL_PATHS includes inactive paths as well as active ones. The
            // result is the target id of the first path whose output technology
            // IsInternalVideoOutput accepts.
            uint pathCount = 0;
            uint modeCount = 0;
            IntPtr pPathInfo;
            IntPtr pModeInfo;

            // A nonzero return is a Win32 error code, and null is returned before any memory is
            // allocated.
            if (User32.GetDisplayConfigBufferSizes(User32.QDC_FLAGS.QDC_ALL_PATHS, ref pathCount, ref modeCount) != 0)
            {
                _log.Trace($"{nameof(GetInternalMonitorId)}: Fail to retrieve display config buffer size.");
                return null;
            }

            // Both pointers start at zero so the finally block can free them even if allocation
            // fails; FreeHGlobal ignores a zero pointer.
            pPathInfo = IntPtr.Zero;
            pModeInfo = IntPtr.Zero;

            try
            {  
                pPathInfo = Marshal.AllocHGlobal((int)pathCount * Marshal.SizeOf(typeof(User32.DISPLAYCONFIG_PATH_INFO)));
                pModeInfo = Marshal.AllocHGlobal((int)modeCount * Marshal.SizeOf(typeof(User32.DISPLAYCONFIG_MODE_INFO)));

                // QueryDisplayConfig may lower pathCount and modeCount to the numbers actually
                // written, and the loop below uses the updated pathCount.
                if (User32.QueryDisplayConfig(User32.QDC_FLAGS.QDC_ALL_PATHS, ref pathCount, pPathInfo, ref modeCount, pModeInfo, IntPtr.Zero) != 0)
                {
                    _log.Trace($"{nameof(GetInternalMonitorId)}: Fail to query display config.");
                    return null;
                }

                User32.DISPLAYCONFIG_PATH_INFO[] pathArray = new User32.DISPLAYCONFIG_PATH_INFO[pathCount];

                // Each path struct is read at offset i times the struct size; returning at the
                // first internal match still runs the finally block, which frees both buffers.
                foreach (int i in Enumerable.Range(0, (int)pathCount))
                {
                    int displayconfigSizePath = Marshal.SizeOf(typeof(User32.DISPLAYCONFIG_PATH_INFO));
                    pathArray[i] = (User32.DISPLAYCONFIG_PATH_INFO)Marshal.PtrToStructure(pPathInfo + i * displayconfigSizePath, typeof(User32.DISPLAYCONFIG_PATH_INFO));
                    if (IsInternalVideoOutput(pathArray[i].TargetInfo.OutputTechnology))
                    {
                        return pathArray[i].TargetInfo.Id;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only at trace level and fall through to the null result.
                _log.Trace($"{nameof(GetInternalMonitorId)}: " + ex.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(pPathInfo);
                Marshal.FreeHGlobal(pModeInfo);
            }

            return null;
        }
        public List<MonitorInfoEx> GetAllMonitors()
        {
            //{\Services}\monitor\Enum\Count , it will return number of devices that are enumerated by monitor class installer
            //If the system BIOS has extended firmware support, the Count value equals the number of internal and external monitors connected to the computer.
            var monitorCount = RegistryHelper.GetRegKeyInt(@"System\CurrentControlSet\Services\monitor\Enum", "Count",0);
            _log.Debug($"{nameof(GetAllMonitors)}: The number of active monitor is {monitorCount}.");

            var allMonitors = new List<MonitorInfoEx>(monitorCount);

            // Indexes 0 to Count minus one are the value names under the Enum key. A failed index
            // is logged and skipped, so the list can be shorter than Count, and a Count of 0 gives
            // an empty list.
            foreach (var index in Enumerable.Range(0, monitorCount))
            {
                var monitorInfo = CreateMonitorInfoExByIndex(index);
                if (monitorInfo == null)
                {
                    _log.Error("Failure during the collection of Monitor information.").Debug($"{nameof(GetAllMonitors)}: Fail to get monitor{index} info, skip to next.");
                }
                else
                {
                    allMonitors.Add(monitorInfo);
                }
            }
            return allMonitors;
        }
        /// <summary>
        /// Opens the key by its full name and returns 0 when the value is absent, as GetRegKeyInt's
        /// default.
        /// </summary>
        private static int ReadIntegerValueFromRegistry(string path, string name)
        {
            using (var key = RegistryHelper.OpenRegistryKeyFromFullName(path))
            {
                return RegistryHelper.GetRegKeyInt(key, name, 0);
            }
        }

        /// <summary>
        /// Nested EnumDisplayDevices calls: a null device name lists adapters, and an adapter name
        /// lists the monitors on it. One struct is reused, so the adapter name is saved before the
        /// inner loop overwrites it. The mode returned is the adapter's current setting, not a
        /// per-monitor one. The result is null when nothing matches or an exception occurs.
        /// </summary>
        private  ScreenResolution GetScreenResolution(string displayDeviceKey)
        {
            User32.DisplayDevice displayDevice = default;
            displayDevice.SizeOfStruct = Marshal.SizeOf(displayDevice);
            try
            {
                uint adapterIndex = 0;
                // The post-increment passes 0 on the first call; the loop ends when
                // EnumDisplayDevices reports no device at that index.
                while (User32.EnumDisplayDevices(null, adapterIndex++, ref displayDevice, 0))
                {
                    string adapterName = displayDevice.DeviceName;
                    uint monitorsIndex = 0;
                    while (User32.EnumDisplayDevices(adapterName, monitorsIndex++, ref displayDevice, 0))
                    {
                        // The monitor's DeviceKey is a registry path that includes the Driver
                        // value, so a case-insensitive substring test links the two.
                        if (displayDevice.DeviceKey.Contains(displayDeviceKey, StringComparison.OrdinalIgnoreCase))
                        {                            
                            return GetCurrentResolutionSettings(adapterName);
                        }                        
                    }
                    // The size field is reset before the next adapter query because the struct was
                    // overwritten by the inner calls.
                    displayDevice.SizeOfStruct = Marshal.SizeOf(displayDevice);
                }
                
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Monitor information.").Debug( ex, "displayDeviceKey: An exception occurred while fetching screen resolution");
            }
            return null;

        }

        /// <summary>
        /// ENUM_CURRENT_SETTINGS (-1) asks for the mode in use, and the DEVMODE size field must be
        /// set before the call; a failed call yields null.
        /// </summary>
        private static ScreenResolution GetCurrentResolutionSettings(string deviceName)
        {
            const int EnumCurrentSettings = -1;
            User32.DevMode devMode = default;
            devMode.Size = (ushort)Marshal.SizeOf(devMode);
            if (User32.EnumDisplaySettings(deviceName, EnumCurrentSettings, ref devMode))
            {
                return new ScreenResolution
                {
                    HorizontalResolution = devMode.PelsWidth,
                    VerticalResolution = devMode.PelsHeight,
                    BitsPerPel = devMode.BitsPerPel,
                    DisplayFrequency = devMode.DisplayFrequency
                };
            }
            return null;
        }

        /// <summary>
        /// Finds the WMIMonitorID instance for this device key, copies its three name fields, then
        /// sets MonitorId to a SHA-256 hash of manufacturer, year, product code, serial, week and
        /// friendly name joined with no separators. A missing key, no instances or no match leaves
        /// all four fields unset.
        /// </summary>
        private void FillMonitorId(string deviceKey, MonitorInfo monitorInfo)
        {
            // deviceKey is needed to find the correspond monitorId object.
            if (string.IsNullOrEmpty(deviceKey))
            {
                _log.Error($"Invalid deviceKey. Skip filling the MonitorId.");
                return;
            }

            // Each WmiMonitorID instance in root\WMI is fetched, and the matching one is chosen
            // below.
            using (var monitorObjects = new SmarterWmiHelper(@"root\WMI", "WMIMonitorID").Get())
            {
                var monitorIDs = monitorObjects?.ToList();
                if (monitorIDs == null || !monitorIDs.Any())
                {
                    _log.Error($"Cannot enumerate any WMIMonitorID instances. Skip filling the MonitorId.");
                    return;
                }

                string hashStrSum = string.Empty;
                try
                {
                    // there could be multiple WmiMonitorId instances and we need to find the 
                    // instance that corresponds to the given monitor info with given deviceKey.
                    var correspondingMonitorId = monitorIDs.FirstOrDefault(m =>
                                        string.Equals(
                                            (m.GetValueOrDefault<string>("InstanceName") ?? string.Empty).Split('_')[0],
                                            deviceKey,            // This is an example of deviceKey: DISPLAY\AUO43B1\5&24717344&0&UID4352.
                                            StringComparison.OrdinalIgnoreCase));
                    // If there is no monitorId instance matches the device key.
                    if (correspondingMonitorId == null)
                    {
                        _log.Error($"Unable to find a correspond MonitorId instance at monitor " + deviceKey + ". Skip filling the MonitorId.");
                        return;
                    }
                    monitorInfo.UserFriendlyName = AsciiCharsToString(correspondingMonitorId.GetValueOrDefault<ushort[]>("UserFriendlyName"));
                    monitorInfo.ProductCode = AsciiCharsToString(correspondingMonitorId.GetValueOrDefault<ushort[]>("ProductCodeID"));
                    monitorInfo.ManufacturerName = AsciiCharsToString(correspondingMonitorId.GetValueOrDefault<ushort[]>("ManufacturerName"));

                    hashStrSum = monitorInfo.ManufacturerName +
                                 monitorInfo.ManufacturedYear.ToString() +
                                 monitorInfo.ProductCode +
                                 monitorInfo.SerialNumber +
                                 monitorInfo.ManufacturedWeek.ToString() +
                                 monitorInfo.UserFriendlyName;
                    if (!string.IsNullOrEmpty(hashStrSum))
                    {
                        using (SHA256 mySHA256 = SHA256.Create())
                        {
                            // ComputeHash - returns byte array
                            var sha256Array = mySHA256.ComputeHash(Encoding.UTF8.GetBytes(hashStrSum));
                            // Each of the 32 hash bytes is written as two lowercase hex digits,
                            // giving a 64-character id.
                            monitorInfo.MonitorId = string.Concat(sha256Array.Select(item => item.ToString("x2")));
                        }
                    }
                    else
                    {
                        _log.Error($"Empty concatenated string for hashing a MonitorId at monitor " + deviceKey + ".");
                        monitorInfo.MonitorId = string.Empty;
                    }

                }
                catch (Exception ex)
                {
                    // Fields copied before the exception stay set; MonitorId is left as it was.
                    _log.Error("Failure during the collection of Monitor information.").Debug(ex, $"FillMonitorId: An exception occurred while filling monitorId at monitor " + deviceKey);
                    return;
                }

                // Each UInt16 from WMI is narrowed to a byte, and Convert.ToByte throws above 255,
                // which the surrounding catch handles. The bytes are read as ASCII and NUL
                // characters at either end are trimmed; a null array gives an empty string.
                string AsciiCharsToString(ushort[] asciiChars)
                {
                    return asciiChars == null ? string.Empty : 
                               Encoding.ASCII.GetString(asciiChars.Select(x => Convert.ToByte(x))
                                                                  .ToArray())
                                            .Trim('\0');
                }
            }
        }
    }

}
