using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Device
{
	/// <summary>
	/// Entry points of the acquisition core, which loads the vendor plug-ins and talks to the
	/// device. Every call names the core's function by the Guid in slot 0 of its inputs; the other
	/// slots carry the arguments as a Guid and a pointer to their marshalled form. The outputs are
	/// allocated by the core and given back to it through Free. The core here is the stand-in of
	/// stubs/device, built into the program.
	/// </summary>
	internal class Import
	{
		#region Interop
		/// <summary>
		/// One slot of a call: the id of a function or an object, and the object's marshalled
		/// form (IntPtr.Zero when there is none).
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Interop
		{
			public Guid objectGuid;
			public IntPtr objectData;
		}
		#endregion

		#region Calls
		/// <summary>
		/// Runs the core function that inputs[0] names. outputs is replaced by the core's answer,
		/// an empty array when the function answers nothing.
		/// </summary>
		internal static void Invoke(Interop[] inputs, ref Interop[] outputs)
		{
			outputs = StandIn.AcquisitionCore.Invoke(inputs);
		}

		/// <summary>
		/// Gives an output block of Invoke back to the core.
		/// </summary>
		internal static void Free(Interop output)
		{
			StandIn.AcquisitionCore.Free(output);
		}
		#endregion
	}
}
