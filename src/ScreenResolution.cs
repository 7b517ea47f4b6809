/*
 * Plain holder for a display mode's width, height, color depth and refresh rate.
 */
namespace Torritix.TechHub.Plugins
{
    public class ScreenResolution
    {
        public uint BitsPerPel { get; set; }
        public uint HorizontalResolution { get; set; }
        public uint VerticalResolution { get; set; }
        public uint DisplayFrequency { get; set; }
    }
}
