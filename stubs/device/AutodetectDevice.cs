// Stand-in for the native autodetection scanner, which can't be had: it "scans" each port of
// each plug-in of the Options' plug-ins folder and finds the phones whose files (see
// PhoneFile.cs) say they are on that port. Progress and found devices are reported through
// the callbacks, from the thread that runs Start; 100 percent ends the scan.
using System;
using GALRALIX.Device.StandIn;

namespace GALRALIX.Autodetect
{
	public class AutodetectDevice
	{
		public delegate void CallbackProgress(int percent, string descr, string port, string plugin);
		public delegate void CallbackDeviceFound(DeviceInfo deviceInfo);

		public static event CallbackProgress CallbackProgressHandler;
		public static event CallbackDeviceFound CallbackDeviceFoundHandler;

		private static bool progressSet = false;
		private static bool deviceFoundSet = false;
		private static volatile bool cancelled = false;

		/// <summary>
		/// Progress is reported only after this was called.
		/// </summary>
		public static void SetCallbackProgress()
		{
			progressSet = true;
		}

		/// <summary>
		/// Found devices are reported only after this was called.
		/// </summary>
		public static void SetCallbackDeviceFound()
		{
			deviceFoundSet = true;
		}

		public static void Start()
		{
			cancelled = false;
			PluginDescription[] plugins = PluginDescription.ReadFolder(GALRALIX.Common.Options.Plugins.Path);

			int steps = 0;
			foreach (PluginDescription plugin in plugins)
			{
				steps += plugin.Ports.Count;
			}

			int step = 0;
			foreach (PluginDescription plugin in plugins)
			{
				foreach (string port in plugin.Ports)
				{
					if (cancelled)
					{
						Progress(100, "Detecting cancelled", null, null);
						return;
					}
					Progress(step * 100 / Math.Max(steps, 1), "Detecting...", port, plugin.Vendor);
					for (int m = 0; m < plugin.Models.Count; m++)
					{
						PhoneFile phone = PhoneFile.Read((string)plugin.PhoneFiles[m]);
						if (phone != null && phone.Port == port && deviceFoundSet && CallbackDeviceFoundHandler != null)
						{
							DeviceInfo info = new DeviceInfo();
							info.PortName = port;
							info.PortPath = port;
							info.PluginName = plugin.Vendor;
							info.Description = phone.Name + " (" + port + ")";
							CallbackDeviceFoundHandler(info);
						}
					}
					step++;
				}
			}
			Progress(100, "Detecting finish", null, null);
		}

		public static void Cancel()
		{
			cancelled = true;
		}

		private static void Progress(int percent, string descr, string port, string plugin)
		{
			if (progressSet && CallbackProgressHandler != null)
			{
				CallbackProgressHandler(percent, descr, port, plugin);
			}
		}
	}
}
