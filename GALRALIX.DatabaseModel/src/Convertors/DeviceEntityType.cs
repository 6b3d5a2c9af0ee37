/*
 * Describes an entity type by a numeric code, a name and a description, parsed from an unmanaged
 * buffer by GetInstance, since the constructor is protected.
 */
using System;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class DeviceEntityType
	{
		#region Types

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
			protected internal struct DeviceEntityTypeDescription
		{
			public int nCode;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string szName;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string szDescription;
		} ;

		#endregion

		#region Tor

		protected DeviceEntityType()
		{
		}
		#endregion

		#region Static

		public static DeviceEntityType GetInstance(IntPtr buffer)
		{
			// Expected layout: a 4-byte code, then the name and the description as consecutive
			// null-terminated UTF-16 strings.
			IntPtr local = buffer;
			DeviceEntityType det = new DeviceEntityType();

			DeviceEntity.ReadValue(local, ref det._code);
			// GetType of an int gives System.Int32, so the pointer moves 4 bytes.
			local = DeviceEntity.ShiftIntPtr(local, det._code.GetType());
			DeviceEntity.ReadValue(local, ref det._name);
			// Skips the name's characters plus its terminator at 2 bytes each, so a 3-character
			// name moves the pointer 8 bytes.
			local = DeviceEntity.ShiftIntPtr(local, ((det._name.Length + 1) * 2));
			DeviceEntity.ReadValue(local, ref det._desc);

			return det;
		}
		#endregion

		#region Variables

		/// <summary>
		/// GetInstance does not set this field, so instances it builds report Guid.Empty.
		/// </summary>
		protected internal System.Guid _guid = System.Guid.Empty;
		protected internal int _code = 0;
		protected internal string _name = null;
		protected internal string _desc = null;

		#endregion

		#region Access

		public System.Guid Guid
		{
			get { return this._guid; }
		}
		public int Code
		{
			get { return this._code; }
		}
		public string Name
		{
			get { return this._name; }
		}
		public string Description
		{
			get { return this._desc; }
		}

		#endregion

		#region Predefined

		#endregion
	}
}
