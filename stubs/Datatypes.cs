// Stand-in for the maker's data types (Torritix.TechHub.Datatypes): the members that the plug-in sets.
using System.Collections.Generic;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// One monitor's record.
    /// </summary>
    public class MonitorInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsTorritixMonitor { get; set; }
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public bool HasServiceTag { get; set; }
        public string VendorSpecificData { get; set; }
        public uint WidthInMillimeters { get; set; }
        public uint HeightInMillimeters { get; set; }
        public double DiagonalInInches { get; set; }
        public int TextDpi { get; set; }
        public int ManufacturedYear { get; set; }
        public int ManufacturedWeek { get; set; }
        public string ManufacturedWeekYear { get; set; }
        public string PreferredTimingMode { get; set; }
        public SignalType SignalType { get; set; }
        public DisplayFrequencyType DisplayFrequencyType { get; set; }
        public bool IsPreferredTimingModeIncludesNativeInformation { get; set; }
        public bool IsStandardSRgbColorSpace { get; set; }
        public bool IsActiveOffSupported { get; set; }
        public bool IsSuspendModeSupported { get; set; }
        public bool IsStandbyModeSupported { get; set; }
        public string EdidVersion { get; set; }
        public double GammaValue { get; set; }
        public List<string> Capability { get; } = new List<string>();
        public DviStandardSupport DviStandardSupport { get; set; }
        public ColorBitDepth ColorBitDepth { get; set; }
        public ColorEncodingFormat ColorEncodingFormat { get; set; }
        public string DriverVersion { get; set; }
        public string DriverPath { get; set; }
        public string DriverProvider { get; set; }
        public string DeviceKey { get; set; }
        public Timestamp DriverDate { get; set; }
        public uint? HorizontalResolution { get; set; }
        public uint? VerticalResolution { get; set; }
        public uint? BitsPerPixel { get; set; }
        public uint? DisplayFrequencyInHz { get; set; }
        public string HardwareId { get; set; }
        public bool IsInternalMonitor { get; set; }
        public string UserFriendlyName { get; set; }
        public string ProductCode { get; set; }
        public string ManufacturerName { get; set; }
        public string MonitorId { get; set; }
    }

    public enum SignalType
    {
        Unspecified = 0,
        Analog = 1,
        Digital = 2,
    }

    public enum DisplayFrequencyType
    {
        Unspecified = 0,
        NonContinuous = 1,
        Continuous = 2,
    }

    public enum DviStandardSupport
    {
        Unspecified = 0,
        Undefined = 1,
        Dvi = 2,
        HdmiA = 3,
        HdmiB = 4,
        Mddi = 5,
        DisplayPort = 6,
    }

    public enum ColorBitDepth
    {
        Unspecified = 0,
        Undefined = 1,
        SixBits = 2,
        EightBits = 3,
        TenBits = 4,
        TwelveBits = 5,
        FourteenBits = 6,
        SixteenBits = 7,
    }

    public enum ColorEncodingFormat
    {
        Unspecified = 0,
        Monochrome = 1,
        Rgb = 2,
        NonRgb = 3,
        Undefined = 4,
        Rgb444 = 11,
        Rgb444YCrCb444 = 12,
        Rgb444YCrCb422 = 13,
        Rgb444YCrCb444YCrCb422 = 14,
    }

    /// <summary>
    /// A built-in display's record; empty here, since nothing in the plug-in fills it.
    /// </summary>
    public class BuiltInDisplayInfoEx
    {
    }

    /// <summary>
    /// The machine's known power state; empty here, since nothing in the plug-in reads it.
    /// </summary>
    public class PowerStatus
    {
    }
}
