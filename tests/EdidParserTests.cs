/*
 * Checks EdidParser against two 128-byte blocks that the Edid helper builds: a digital EDID 1.4
 * block from TRX with a service tag, a model name and a vendor descriptor, and an analog 1.3 block
 * from GSM with only a model name. Both blocks share the helper's fixed week, year, gamma and
 * preferred timing. The second test therefore asserts only the fields that the maker bytes, the
 * input byte and the descriptors change.
 */
using System;
using System.Buffers.Binary;
using System.Text;
using Xunit;

namespace Torritix.TechHub.Plugins.Tests
{
    /// <summary>
    /// Reads EDID base blocks built here byte by byte.
    /// </summary>
    public class EdidParserTests
    {
        [Fact]
        public void Parser_OnDigitalTorritixEdid14_ReadsEveryField()
        {
            // TRX; video input: digital, bit depth code 2, interface code 5;
            // features 1011 0101: standby, active off, encoding code 2, sRGB, continuous frequency.
            var edid = new EdidParser(Edid(0x52, 0x58, 4, 0xA5, 0xB5, 0x01010101,
                (0xFF, "7CK1PQ3"), (0xFC, "TRX P2725"), (0x0F, "AB")));

            // Bytes 0x52 0x58 give id 21080, whose 5-bit groups 20, 18 and 24 map to T, R and X.
            Assert.True(edid.TorritixMonitor);
            Assert.True(edid.HasServiceTag);
            Assert.Equal("TRX P2725", edid.ModelName);
            // The 0xFF descriptor's text takes precedence over the little-endian number 0x01010101
            // at bytes 12-15.
            Assert.Equal("7CK1PQ3", edid.Serial);
            // Only the 0x0F descriptor counts as vendor data: "AB", 0x0A and ten padding spaces
            // make 13 bytes, which give 26 hex digits.
            Assert.Equal("41420A20202020202020202020", edid.VendorData);
            Assert.Equal("2560x1440", edid.PreferredHorizontalVerticalPixels);
            // Width is 0x55 plus the high nibble 2 of 0x21 times 256, giving 597; height is 0x50
            // plus the low nibble 1 times 256, giving 336. sqrt(597² + 336²) / 25.4 is about
            // 26.97, which rounds to 27.0.
            Assert.Equal((597u, 336u, 27.0), (edid.WidthInMillimeters, edid.HeightInMillimeters, edid.DiagonalInInches));
            Assert.Equal((45, 2023, "45/2023"), (edid.ManufactureWeek, edid.ManufactureYear, edid.ManufacturedWeekYear));
            Assert.Equal(new Version(1, 4), edid.EdidVersion);
            // Byte 23 is 120, so the gamma is (120 + 100) / 100 = 2.2.
            Assert.Equal(2.2, edid.GammaValue);
            Assert.True(edid.IsDigital);
            // Input 0xA5 is 1010 0101: bit 7 marks digital, bits 6-4 give 2 and bits 3-0 give 5.
            // Both codes appear only because the revision is 4.
            Assert.Equal((2, 5), (edid.ColorBitDepthCode, edid.DviStandardSupportCode));
            Assert.Equal(2u, edid.ColorEncodingFormatCode);
            Assert.Equal((true, false, true), (edid.IsStandbyModeSupported, edid.IsSuspendModeSupported, edid.IsActiveOffSupported));
            Assert.Equal((true, false, true), (edid.IsStandardSRgbColorSpace, edid.IsPreferredTimingModeIncludesNativeInformation, edid.IsDisplayContinuousFrequency));
        }

        [Fact]
        public void Parser_OnAnalogEdid13OfAnotherMaker_HasNoTorritixOrDigitalFields()
        {
            // GSM; analog input.
            var edid = new EdidParser(Edid(0x1E, 0x6D, 3, 0x6F, 0x08, 123456, (0xFC, "W2486")));

            // Bytes 0x1E 0x6D give id 7789, whose groups 7, 19 and 13 map to G, S and M.
            Assert.False(edid.TorritixMonitor);
            Assert.False(edid.HasServiceTag);
            Assert.False(edid.IsDigital);
            // Input 0x6F has bit 7 clear, so both codes are null whatever the revision.
            Assert.Null(edid.ColorBitDepthCode);
            Assert.Null(edid.DviStandardSupportCode);
            // With no 0xFF descriptor, the serial falls back to the digits of the non-zero number
            // at bytes 12-15.
            Assert.Equal("123456", edid.Serial);
        }

        /// <summary>
        /// An EDID 1.x base block made in week 45 of 2023 with gamma 2.2, a 2560x1440 597x336 mm
        /// preferred timing at 54, and the given display descriptors from 72 on.
        /// </summary>
        private static byte[] Edid(byte maker0, byte maker1, byte revision, byte input, byte features, uint serial, params (byte Tag, string Text)[] descriptors)
        {
            var edid = new byte[128];
            edid[8] = maker0;
            edid[9] = maker1;
            BinaryPrimitives.WriteUInt32LittleEndian(edid.AsSpan(12), serial);
            // From byte 16 on: week 45, year byte 33 (1990 + 33 = 2023), version 1.revision, the
            // input byte, 60 by 34 cm, gamma byte 120 and the features byte.
            new byte[] { 45, 33, 1, revision, input, 60, 34, 120, features }.CopyTo(edid, 16);
            // Horizontal active 0x00 plus the high nibble 0xA of 0xA0 times 256 gives 2560;
            // vertical 0xA0 (160) plus nibble 5 of 0x50 times 256 gives 1440. The leading pixel
            // clock bytes are non-zero, so DisplayDescriptors skips offset 54.
            new byte[] { 0x56, 0x5E, 0x00, 0xA0, 0xA0, 0xA0, 0x29, 0x50, 0, 0, 0, 0, 0x55, 0x50, 0x21 }.CopyTo(edid, 54);
            for (int i = 0; i < descriptors.Length; i++)
            {
                edid[72 + 18 * i + 3] = descriptors[i].Tag;
                // The text ends in 0x0A and is space-padded to the 13 data bytes, and
                // DescriptorText cuts it at the 0x0A. Bytes 0-2 and 4 stay zero, so each entry
                // passes the DisplayDescriptors check.
                Encoding.ASCII.GetBytes((descriptors[i].Text + "\n").PadRight(13)).CopyTo(edid, 72 + 18 * i + 5);
            }

            return edid;
        }
    }
}
