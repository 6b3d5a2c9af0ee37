/*
 * Declares stdcall imports from storage.dll that open or create a storage file from a name and a
 * grfMode. Each returns a native handle as an IntPtr.
 */
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import
{
    public class Wrapper
    {
		[DllImport("storage.dll", EntryPoint="OpenStorageFile", CallingConvention = CallingConvention.StdCall)]
		public static extern System.IntPtr OpenStorageFile(string name, int grfMode);

		[DllImport("storage.dll", EntryPoint="CreateStorageFile", CallingConvention = CallingConvention.StdCall)]
		public static extern System.IntPtr CreateStorageFile(string name, int grfMode);
    }
}
