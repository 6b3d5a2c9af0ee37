using System;

namespace GALRALIX.Device.Api
{
	#region Function
	/// <summary>
	/// Ids of the acquisition core's functions, put in slot 0 of every Import.Invoke call.
	/// </summary>
	internal class Function
	{
		/// <summary>
		/// Slot 1: the plug-ins folder as LPWStr. Slot 2: five ints, the service and the
		/// program's major, minor, build and revision. Then one slot per event: the event id and
		/// the pointer of its ApiCallback handler. Outputs: the registration (Reg.MarshalClass)
		/// and the number of plug-ins loaded (int). Initializing and Initialized are raised during
		/// the call.
		/// </summary>
		internal static readonly Guid Initialize = new Guid("51ccec07-1b3b-4c7f-8898-9e6deac25cce");
		internal static readonly Guid Deinitialize = new Guid("c029a4af-db41-4c41-99e2-067cf6836598");

		/// <summary>
		/// These four are answered by GotConnection during the call. Devices, Ports and Databases
		/// take the connection in slot 1.
		/// </summary>
		internal static readonly Guid Vendors = new Guid("929c38c4-8273-44c7-b2c3-eb3a9a0c1289");
		internal static readonly Guid Devices = new Guid("12270d37-7b38-4dae-bc45-1408a1f0d27e");
		internal static readonly Guid Ports = new Guid("d00ada85-ef17-46c4-b18b-cb8a87cdbd3f");
		internal static readonly Guid Databases = new Guid("0aa28dde-287d-47b6-bc7a-25b6b3a690d1");

		/// <summary>
		/// Opens a session for the connection in slot 1 and returns at once; the session's events
		/// come from the core's own thread.
		/// </summary>
		internal static readonly Guid Start = new Guid("ec8b521f-b297-4919-9c40-e17718b76d48");

		/// <summary>
		/// Requests of the open session; slot 1 holds the session's Guid.
		/// </summary>
		internal static readonly Guid DeviceProperties = new Guid("dee0b6df-eea7-465c-b28b-453969ff6318");
		internal static readonly Guid DeviceNext = new Guid("854b0d51-76dd-4f6d-863c-384fd9483da6");
		internal static readonly Guid DeviceCancel = new Guid("56a96ad2-50bf-4077-bafb-5fc61529c332");
		internal static readonly Guid Finish = new Guid("03e4c849-bd07-4e0e-8ac1-93322a5585cb");

		/// <summary>
		/// The child functions of every Container the core sends: slot 1 holds the child's Guid,
		/// and for SetChild also its marshalled form.
		/// </summary>
		internal static readonly Guid GetChild = new Guid("30a03cd0-1db1-49b2-a8ac-387540a05a52");
		internal static readonly Guid SetChild = new Guid("e295bb95-b82a-4e5c-9a18-311c4714b18f");
	}
	#endregion

	#region Event
	/// <summary>
	/// Ids of the events the acquisition core raises, each through its own ApiCallback. The
	/// comments name the children of the container each one carries.
	/// </summary>
	internal class Event
	{
		/// <summary>
		/// Once per plug-in: Ui name, Ui info (ANSI with a terminating NUL), Status.
		/// </summary>
		internal static readonly Guid Initializing = new Guid("bb67e893-7600-4dd5-aaba-2958cb78c1e5");
		/// <summary>
		/// After the last plug-in, when at least one was loaded: no children.
		/// </summary>
		internal static readonly Guid Initialized = new Guid("ec24b58d-ca7d-451f-a0d6-2e42a2da795c");
		/// <summary>
		/// Connection, then one Item per vendor, device, port or database.
		/// </summary>
		internal static readonly Guid GotConnection = new Guid("f468ae8b-305b-4542-b2bc-af9f8626ff8a");
		/// <summary>
		/// Ui requests while the session opens; answers go back through SetChild.
		/// </summary>
		internal static readonly Guid SessionOpening = new Guid("c7102a2b-ef88-40d6-a252-4283ef6ac221");
		/// <summary>
		/// ApiSession.
		/// </summary>
		internal static readonly Guid SessionOpened = new Guid("a4968cf4-3796-42c1-b4a5-dde803038af4");
		/// <summary>
		/// Ui requests, or a Ui asking for data details followed by an Item that names the data;
		/// answers go back through SetChild.
		/// </summary>
		internal static readonly Guid DatabasePending = new Guid("ba914cd6-c45b-486e-9731-5af1842ba83e");
		/// <summary>
		/// Status, then the tables of the database.
		/// </summary>
		internal static readonly Guid DatabaseFinished = new Guid("698a90f2-c997-42c1-950b-50a3ba1ad8af");
		internal static readonly Guid DatabaseFailed = new Guid("6b9cd6f2-1425-43e8-be02-b6962b60fc2b");
		/// <summary>
		/// No children.
		/// </summary>
		internal static readonly Guid SessionFinished = new Guid("bc5d0ebd-3b66-4c5a-875c-e1021a53ab21");
		/// <summary>
		/// Status.
		/// </summary>
		internal static readonly Guid SessionFailed = new Guid("5a74fe16-2832-44b2-ab9f-e6aed1bf02d6");
		internal static readonly Guid SessionAborted = new Guid("54747533-68e7-4cab-990e-4eee776996d2");
	}
	#endregion

	#region Main
	/// <summary>
	/// The core's main interface as the program keeps it after Initialize: the registration the
	/// core reported.
	/// </summary>
	public class Main
	{
		private Reg registration;

		public Reg Registration
		{
			get { return registration; }
		}

		internal Main(Reg registration)
		{
			this.registration = registration;
		}
	}
	#endregion

	#region InitException
	/// <summary>
	/// The acquisition core could not be started; the message says why.
	/// </summary>
	public class InitException : Exception
	{
		public InitException(string message) : base(message)
		{
		}
	}
	#endregion
}
