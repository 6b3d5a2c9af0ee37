using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Device
{
	/// <summary>
	/// A request of the device to the user interface: a text or progress update, or a question
	/// whose answer replaces Data and goes back to the device.
	/// </summary>
	public class Ui : IStructure
	{
		#region Request
		public enum RequestEnum
		{
			Undefined = 0,
			UpdateProgress,
			UpdateText,
			UpdateTextTopic,
			UpdateTextDetails,
			UpdateTextProgress,
			UpdateWait,
			RequestPassword,
			RequestPin,
			RequestPuk,
			RequestHelp,
			RequestDataDetails,
			InformAcqResult
		}

		internal Ui.RequestEnum request = Ui.RequestEnum.Undefined;

		public Ui.RequestEnum Request
		{
			get { return request; }
		}
		#endregion
		#region Data
		internal RawData data = new RawData();

		/// <summary>
		/// The request's value; the answer to a question is set here.
		/// </summary>
		public RawData Data
		{
			get { return data; }
			set { data = value; }
		}
		#endregion
		#region Marshaling
		/// <summary>
		/// Each read allocates the structure and a copy of the data; ReleaseMarshalPtr frees both.
		/// </summary>
		internal override IntPtr MarshalPtr
		{
			get
			{
				MarshalClass ui = new MarshalClass();
				ui.objectGuid = this.guid;
				ui.request = (int)this.request;
				ui.data = this.data.Marshal;

				IntPtr uiMem = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(ui));
				System.Runtime.InteropServices.Marshal.StructureToPtr(ui, uiMem, false);
				return uiMem;
			}
		}
		internal override void ReleaseMarshalPtr(IntPtr marshal)
		{
			MarshalClass ui = (MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(marshal, typeof(MarshalClass));
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ui.data.data);
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(marshal);
		}
		#endregion
		#region Construction
		internal Ui(Ui.MarshalClass ui)
		{
			this.guid = ui.objectGuid;
			this.request = (Ui.RequestEnum)ui.request;
			this.data = new RawData(ui.data);
			this.type = IStructure.TypeEnum.Ui;
		}
		#endregion
		#region Marshaling structure
		[StructLayout(LayoutKind.Sequential)]
		internal struct MarshalClass
		{
			public Guid objectGuid;			// 'this' description
			public int request;
			public RawData.MarshalClass data;
		}
		#endregion
	}
}
