/*
 * Declares Windows imports that open and create OLE2 compound files through Ole32 and read a
 * stream's size through shlwapi.
 */
using System;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Windows
{
    public class Ole32
    {
		/// <summary>
		/// The return value is an HRESULT, and zero means success. When opening by name, reserved
		/// must be 0.
		/// </summary>
		[DllImport("Ole32.dll")]
		public static extern UInt32 StgOpenStorage([In, MarshalAs(UnmanagedType.LPWStr)]string wcsName, IStorage pstgPriority, int grfMode, System.IntPtr snbExclude, int reserved, out IStorage storage);

		[DllImport("Ole32.dll")]
		public static extern int StgCreateDocfile([In, MarshalAs(UnmanagedType.LPWStr)]string pwcsName, int grfMode, int reserved, out IStorage storage);
        /// <summary>
        /// The size pointer must point to eight caller-allocated bytes, which receive the stream
        /// length.
        /// </summary>
        [DllImport ("shlwapi.dll")]
        public static extern int IStream_Size(UCOMIStream pstm, System.IntPtr size);
    }
}
