using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GALRALIX.Logic
{

	internal class NLib
	{
		[DllImport("kernel32.dll", EntryPoint="GetEnvironmentVariable", CallingConvention=CallingConvention.StdCall)]
		public static extern int GetEnvironmentVariable(string lpName, out  StringBuilder lpBuilder, int size);


		/// <summary>
		/// Reads the hardware ID from a process environment variable.
		/// </summary>
		public static string HardwareId()
		{
			try 
			{
				StringBuilder lpName = new StringBuilder();
				// kernel32's GetEnvironmentVariable exists only on Windows: the runtime reads the same variable.
				lpName.Append(Environment.GetEnvironmentVariable("WLHardwareGetID"));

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
