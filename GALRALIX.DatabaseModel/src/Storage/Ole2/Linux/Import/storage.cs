/*
 * Declares stdcall P/Invoke entry points into a native storage.dll for creating, opening,
 * enumerating and closing storages and streams. The storage and stream calls hand back IntPtr
 * handles, and OpenStream, OpenStorage, EnumElements and Close take such a handle as their first
 * argument.
 */
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import
{
	public class Storage
	{
		[DllImport("storage.dll", EntryPoint="CreateStorage", CallingConvention = CallingConvention.StdCall)]
		public static extern System.IntPtr CreateStorage(string path, string name, int grfMode);

		[DllImport("storage.dll", EntryPoint="OpenStream", CallingConvention = CallingConvention.StdCall)]
		public static extern System.IntPtr OpenStream(System.IntPtr storage, string name, int grfMode);

		[DllImport("storage.dll", EntryPoint="OpenStorage", CallingConvention = CallingConvention.StdCall)]
		public static extern System.IntPtr OpenStorage(System.IntPtr storage, string name, int grfMode);

		/// <summary>
		/// Unlike OpenStream, CreateStream takes a path string rather than a storage handle.
		/// </summary>
		[DllImport("storage.dll", EntryPoint="CreateStream", CallingConvention = CallingConvention.StdCall)]
		public static extern System.IntPtr CreateStream(string path, string name, int grfMode);

		[DllImport("storage.dll", EntryPoint="EnumElements", CallingConvention = CallingConvention.StdCall)]
		public static extern void EnumElements(System.IntPtr storage);

		/// <summary>
		/// The C# name Close binds to the native CloseStorage export.
		/// </summary>
		[DllImport("storage.dll", EntryPoint="CloseStorage", CallingConvention = CallingConvention.StdCall)]
		public static extern void Close(System.IntPtr storage);
	}
}
