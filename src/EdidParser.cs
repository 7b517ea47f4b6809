using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Reads the fields of a monitor's 128-byte EDID base block (VESA E-EDID layout).
    /// </summary>
    public class EdidParser
    {
        private const int PreferredTimingOffset = 54;
        private static readonly int[] DescriptorOffsets = { 54, 72, 90, 108 };

        private readonly byte[] _edid;

        public EdidParser(byte[] edid)
        {
            _edid = edid;
        }

        /// <summary>
        /// The manufacturer id: three 5-bit letters, 1 = 'A', big-endian in bytes 8-9.
        /// </summary>
        private string ManufacturerId
        {
            get
            {
                int id = (_edid[8] << 8) | _edid[9];
                return new string(new[] { 10, 5, 0 }.Select(shift => (char)('A' - 1 + ((id >> shift) & 0x1F))).ToArray());
            }
        }

        public bool TorritixMonitor => ManufacturerId == "TRX";

        public string ModelName => DescriptorText(0xFC) ?? string.Empty;

        public string Serial
        {
            get
            {
                uint serial = BinaryPrimitives.ReadUInt32LittleEndian(_edid.AsSpan(12));
                return DescriptorText(0xFF) ?? (serial != 0 ? serial.ToString() : string.Empty);
            }
        }

        public bool HasServiceTag => TorritixMonitor && DescriptorText(0xFF) != null;

        /// <summary>
        /// The data bytes of the manufacturer-specified descriptors (tags 0x00-0x0F) as upper-case hex.
        /// </summary>
        public string VendorData => string.Concat(DisplayDescriptors().Where(offset => _edid[offset + 3] <= 0x0F).Select(offset => Convert.ToHexString(_edid, offset + 5, 13)));

        public string PreferredHorizontalVerticalPixels
        {
            get
            {
                int horizontal = _edid[PreferredTimingOffset + 2] + (_edid[PreferredTimingOffset + 4] >> 4) * 256;
                int vertical = _edid[PreferredTimingOffset + 5] + (_edid[PreferredTimingOffset + 7] >> 4) * 256;
                return $"{horizontal}x{vertical}";
            }
        }

        public uint WidthInMillimeters => (uint)(_edid[PreferredTimingOffset + 12] + (_edid[PreferredTimingOffset + 14] >> 4) * 256);

        public uint HeightInMillimeters => (uint)(_edid[PreferredTimingOffset + 13] + (_edid[PreferredTimingOffset + 14] & 0x0F) * 256);

        public double DiagonalInInches => Math.Round(Math.Sqrt((double)WidthInMillimeters * WidthInMillimeters + (double)HeightInMillimeters * HeightInMillimeters) / 25.4, 1);

        public int ManufactureWeek => _edid[16];

        public int ManufactureYear => 1990 + _edid[17];

        public string ManufacturedWeekYear => $"{ManufactureWeek}/{ManufactureYear}";

        public Version EdidVersion => new Version(_edid[18], _edid[19]);

        public double GammaValue => (_edid[23] + 100) / 100.0;

        public bool IsDigital => (_edid[20] & 0x80) != 0;

        /// <summary>
        /// Bits 6-4 of the video input byte; only a digital input of EDID 1.4 or later has it.
        /// </summary>
        public int? ColorBitDepthCode => HasDigitalInputCodes ? (_edid[20] >> 4) & 0x07 : null;

        /// <summary>
        /// Bits 3-0 of the video input byte (the interface); only a digital input of EDID 1.4 or later has it.
        /// </summary>
        public int? DviStandardSupportCode => HasDigitalInputCodes ? _edid[20] & 0x0F : null;

        public bool IsStandbyModeSupported => (_edid[24] & 0x80) != 0;

        public bool IsSuspendModeSupported => (_edid[24] & 0x40) != 0;

        public bool IsActiveOffSupported => (_edid[24] & 0x20) != 0;

        public uint ColorEncodingFormatCode => (uint)(_edid[24] >> 3) & 0x03;

        public bool IsStandardSRgbColorSpace => (_edid[24] & 0x04) != 0;

        public bool IsPreferredTimingModeIncludesNativeInformation => (_edid[24] & 0x02) != 0;

        public bool IsDisplayContinuousFrequency => (_edid[24] & 0x01) != 0;

        private bool HasDigitalInputCodes => IsDigital && EdidVersion >= new Version(1, 4);

        /// <summary>
        /// The offsets of the display descriptors, which start 00 00 00 TAG 00.
        /// </summary>
        private IEnumerable<int> DisplayDescriptors() => DescriptorOffsets.Where(offset => _edid[offset] == 0 && _edid[offset + 1] == 0 && _edid[offset + 2] == 0 && _edid[offset + 4] == 0);

        /// <summary>
        /// The text of the first descriptor with the tag, ended by 0x0A and padded with spaces; null when there is none.
        /// </summary>
        private string DescriptorText(byte tag)
        {
            foreach (int offset in DisplayDescriptors().Where(offset => _edid[offset + 3] == tag))
            {
                string text = Encoding.ASCII.GetString(_edid, offset + 5, 13);
                int end = text.IndexOf('\n');
                return (end < 0 ? text : text[..end]).TrimEnd(' ');
            }

            return null;
        }
    }
}
