/*
 * Declares the native entry points that BBImportBuilder calls, each returning an int that callers
 * read as a status code, a count or a size. None of the read functions takes a file handle, so
 * they act on the source opened by OpenDB until CloseDB. Names go across as UTF-16 strings; ref
 * strings let the library hand a string back. Byte arrays are filled in place after the caller
 * sizes them from the matching size function.
 */
using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Import
{
	/// <summary>
	/// Functions for communication with C++ libraries
	/// </summary>
	public class LibWrap
	{
		/// <summary>
		/// The path has no MarshalAs, so it is sent as an ANSI string under the default DllImport
		/// character set, unlike the UTF-16 names elsewhere; BBImportBuilder treats any nonzero
		/// result as a bad format.
		/// </summary>
		[DllImport("BlackBerryImport.dll", EntryPoint="OpenDB")]
		public static extern int OpenDB(string fileDBName);
		[DllImport("BlackBerryImport.dll", EntryPoint="CloseDB")]
		public static extern int CloseDB();
		[DllImport("BlackBerryImport.dll", EntryPoint="GetDBCount")]
		public static extern int GetDBCount();
		[DllImport("BlackBerryImport.dll", EntryPoint="GetDBName")]
		public static extern int GetDBName(int i, [MarshalAs (UnmanagedType.LPWStr)] ref string nameDB);
		[DllImport("BlackBerryImport.dll", EntryPoint="CanParse")]
		public static extern int CanParse([MarshalAs (UnmanagedType.LPWStr)] string nameDB);
		/// <summary>
		/// The table functions take no database name, so they work on state kept inside the
		/// library.
		/// </summary>
		[DllImport("BlackBerryImport.dll", EntryPoint="GetTableProperties")]
		public static extern int GetTableProperties(ref Int32 collCount, ref Int32 rowCount);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetTableHeader")]
		public static extern int GetTableHeader(int row, [MarshalAs (UnmanagedType.LPWStr)] ref string nameHeader);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetTableCellType")]
		public static extern int GetTableCellType(int row, [MarshalAs (UnmanagedType.LPWStr)] string coll);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetTableCell")]
		public static extern int GetTableCell(int row, [MarshalAs (UnmanagedType.LPWStr)] string coll, 
			[MarshalAs (UnmanagedType.LPWStr)] ref string wstrCell);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetDBRecordCount")]
		public static extern int GetDBRecordCount([MarshalAs (UnmanagedType.LPWStr)] string name);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetDBBinarySize")]
		public static extern int GetDBBinarySize([MarshalAs (UnmanagedType.LPWStr)] string name);
		/// <summary>
		/// The caller allocates the array at the size GetDBBinarySize reported and treats a nonzero
		/// result as a read error.
		/// </summary>
		[DllImport("BlackBerryImport.dll", EntryPoint="GetDBBinary")]
		public static extern int GetDBBinary([MarshalAs (UnmanagedType.LPWStr)] string name, byte[] binary);
		[DllImport("BlackBerryImport.dll", EntryPoint="CanParseFS")]
		public static extern int CanParseFS();
		[DllImport("BlackBerryImport.dll", EntryPoint="GetFSItemsCount")]
		public static extern int GetFSItemsCount();
		[DllImport("BlackBerryImport.dll", EntryPoint="GetFSItemsName")]
		public static extern int GetFSItemsName(int i, [MarshalAs (UnmanagedType.LPWStr)] ref string name);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetFSItemsIsFolder")]
		public static extern int GetFSItemsIsFolder(int i);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetFSItemsDataSize")]
		public static extern int GetFSItemsDataSize(int i);
		[DllImport("BlackBerryImport.dll", EntryPoint="GetFSItemsData")]
		public static extern int GetFSItemsData(int i, byte[] binary);
	}
}
