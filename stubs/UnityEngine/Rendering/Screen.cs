// Stand-in for Unity's Screen, Cursor, QualitySettings and SystemInfo (the engine is not here and opens no window):
// the screen is a size the game sets; SystemInfo answers from what .NET can tell, graphics values are plain.
using System;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { Null = 4 }
}

namespace UnityEngine
{
	public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
	public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
	public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static int _width = 1920, _height = 1080;
		static FullScreenMode _mode = FullScreenMode.FullScreenWindow;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		/// <summary>
		/// This is a fixed value here; Unity reports the display's actual mode.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }
		/// <summary>The display's modes: its own and the smaller sizes of its shape.</summary>
		public static Resolution[] resolutions
		{
			get { return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 }, currentResolution }; }
		}
		public static FullScreenMode fullScreenMode { get { return _mode; } set { _mode = value; } }
		public static bool fullScreen { get { return _mode != FullScreenMode.Windowed; } set { _mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; } }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) { SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate); }
		/// <summary>
		/// Takes effect at once, where Unity applies a new resolution when the frame ends; the
		/// preferred refresh rate is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0) { _width = width; _height = height; _mode = fullscreenMode; }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// This gives the process architecture here, where Unity gives the processor's name.
		/// </summary>
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		/// <summary>
		/// This is always 0 here; Unity gives the speed in MHz.
		/// </summary>
		public static int processorFrequency { get { return 0; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static OperatingSystemFamily operatingSystemFamily
		{
			get { return OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other; }
		}
		/// <summary>
		/// This gives the machine's network name here, where Unity gives the device's model.
		/// </summary>
		public static string deviceModel { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static float batteryLevel { get { return -1f; } }
		public static BatteryStatus batteryStatus { get { return BatteryStatus.Unknown; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return ""; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
		public static int graphicsMemorySize { get { return 0; } }
	}
}
