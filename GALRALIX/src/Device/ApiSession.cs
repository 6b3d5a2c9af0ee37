using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Device
{
	/// <summary>
	/// The session the core opened for a connection. Its Guid names the session in the
	/// requests that follow (device properties, next database, cancel, finish).
	/// </summary>
	public class ApiSession : IStructure
	{
		#region Construction
		internal ApiSession(ApiSession.MarshalClass session)
		{
			this.guid = session.objectGuid;
			this.type = IStructure.TypeEnum.Session;
		}
		#endregion
		#region Marshaling structure
		[StructLayout(LayoutKind.Sequential)]
		internal struct MarshalClass
		{
			public Guid objectGuid;			// 'this' description
		}
		#endregion
	}
}
