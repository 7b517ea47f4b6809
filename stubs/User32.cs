// Stand-in for PInvoke.User32, the Windows display API, which is not served here. Its adapters,
// monitors and display paths come from the machine file that StandInMachine.Load reads.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PInvoke
{
    /// <summary>
    /// The display device, display settings and display configuration calls of user32.
    /// </summary>
    public static class User32
    {
        internal static List<StandInDisplay> Displays = new List<StandInDisplay>();
        internal static List<StandInDisplayPath> DisplayPaths = new List<StandInDisplayPath>();

        public enum QDC_FLAGS : uint
        {
            QDC_ALL_PATHS = 0x00000001,
        }

        public enum DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY : uint
        {
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED = 11,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED = 13,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL = 0x80000000,
        }

        /// <summary>
        /// One display device: an adapter, or a monitor on one.
        /// </summary>
        public struct DisplayDevice
        {
            public int SizeOfStruct;
            public string DeviceName;
            public string DeviceKey;
        }

        /// <summary>
        /// A display mode.
        /// </summary>
        public struct DevMode
        {
            public ushort Size;
            public uint PelsWidth;
            public uint PelsHeight;
            public uint BitsPerPel;
            public uint DisplayFrequency;
        }

        /// <summary>
        /// A display path from a source to a target.
        /// </summary>
        public struct DISPLAYCONFIG_PATH_INFO
        {
            public DISPLAYCONFIG_PATH_TARGET_INFO TargetInfo;
        }

        /// <summary>
        /// The target end of a display path.
        /// </summary>
        public struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public uint Id;
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY OutputTechnology;
        }

        /// <summary>
        /// A source or target mode; the machine file lists none.
        /// </summary>
        public struct DISPLAYCONFIG_MODE_INFO
        {
        }

        /// <summary>
        /// With device null, the adapter at index; with an adapter's name, its monitor at index; false past the end.
        /// </summary>
        public static bool EnumDisplayDevices(string device, uint index, ref DisplayDevice displayDevice, uint flags)
        {
            var devices = device == null ? Displays : Displays.Find(adapter => adapter.DeviceName == device)?.Monitors;
            if (devices == null || index >= devices.Count)
            {
                return false;
            }

            displayDevice.DeviceName = devices[(int)index].DeviceName;
            displayDevice.DeviceKey = devices[(int)index].DeviceKey;
            return true;
        }

        /// <summary>
        /// Fills the adapter's current mode for ENUM_CURRENT_SETTINGS (-1); false for any other mode.
        /// </summary>
        public static bool EnumDisplaySettings(string deviceName, int modeNum, ref DevMode devMode)
        {
            var adapter = Displays.Find(display => display.DeviceName == deviceName);
            if (adapter == null || modeNum != -1)
            {
                return false;
            }

            devMode.PelsWidth = adapter.PelsWidth;
            devMode.PelsHeight = adapter.PelsHeight;
            devMode.BitsPerPel = adapter.BitsPerPel;
            devMode.DisplayFrequency = adapter.DisplayFrequency;
            return true;
        }

        public static int GetDisplayConfigBufferSizes(QDC_FLAGS flags, ref uint numPathArrayElements, ref uint numModeInfoArrayElements)
        {
            numPathArrayElements = (uint)DisplayPaths.Count;
            numModeInfoArrayElements = 0;
            return 0;
        }

        /// <summary>
        /// Writes the machine's display paths into the caller's path buffer.
        /// </summary>
        public static int QueryDisplayConfig(QDC_FLAGS flags, ref uint numPathArrayElements, IntPtr pathArray, ref uint numModeInfoArrayElements, IntPtr modeInfoArray, IntPtr currentTopologyId)
        {
            int size = Marshal.SizeOf<DISPLAYCONFIG_PATH_INFO>();
            numPathArrayElements = (uint)DisplayPaths.Count;
            numModeInfoArrayElements = 0;
            for (int i = 0; i < DisplayPaths.Count; i++)
            {
                var path = new DISPLAYCONFIG_PATH_INFO
                {
                    TargetInfo = new DISPLAYCONFIG_PATH_TARGET_INFO { Id = DisplayPaths[i].TargetId, OutputTechnology = DisplayPaths[i].OutputTechnology },
                };
                Marshal.StructureToPtr(path, pathArray + i * size, false);
            }

            return 0;
        }

        /// <summary>
        /// An adapter with its current mode and monitors, or a monitor, as the machine file lists it.
        /// </summary>
        internal class StandInDisplay
        {
            public string DeviceName { get; set; }
            public string DeviceKey { get; set; }
            public uint PelsWidth { get; set; }
            public uint PelsHeight { get; set; }
            public uint BitsPerPel { get; set; }
            public uint DisplayFrequency { get; set; }
            public List<StandInDisplay> Monitors { get; set; } = new List<StandInDisplay>();
        }

        /// <summary>
        /// A display path as the machine file lists it.
        /// </summary>
        internal class StandInDisplayPath
        {
            public uint TargetId { get; set; }
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY OutputTechnology { get; set; }
        }
    }
}
