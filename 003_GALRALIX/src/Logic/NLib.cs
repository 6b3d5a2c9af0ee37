using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GALRALIX.Logic
{

	internal class NLib
	{
		[DllImport("kernel32.dll", EntryPoint="GetEnvironmentVariable", CallingConvention=CallingConvention.StdCall)]
		public static extern int GetEnviromentVariable(string lpName, out  StringBuilder lpBuilder, int size);


		/// <summary>
		/// Reads the hardware ID from a process environment variable through the Win32 call, with a
		/// 100 character buffer.
		/// </summary>
		public static string HardwareId()
		{
			try 
			{
				StringBuilder lpName = new StringBuilder();
				GetEnviromentVariable("WLHardwareGetID", out lpName, 100);

				if (lpName != null)
					return lpName.ToString();

				return null;
			} 
			catch (Exception)  
			{
				throw;
			}
		}
	}

}
