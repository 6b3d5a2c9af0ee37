using System.Runtime.InteropServices;

namespace GALRALIX.Autodetect
{
	/// <summary>
	/// Информация метода Opti.GetInfo().
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DeviceInfo
	{
		/// <summary>
		/// Имя порта подключенного устройства.
		/// </summary>
		public string PortName;

		/// <summary>
		/// Путь порта.
		/// </summary>
		public string PortPath;

		/// <summary>
		/// Имя плагина.
		/// </summary>
		public string PluginName;

		/// <summary>
		/// Описание устройства.
		/// </summary>
		public string Description;
	}
}
