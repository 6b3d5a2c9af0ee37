using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GALRALIX.Device
{
	/// <summary>
	/// The program's side of the acquisition core. Requests go to the core through Import; the
	/// core answers through events, each raised from an ApiCallback the manager hands over at
	/// Initialize. Initialize and the vendor, device, port and database lists are answered during
	/// the call, on the caller's thread. A session runs on the core's own thread, so its events
	/// come from there, one at a time; a handler that waits for the user blocks the session until
	/// it returns.
	/// </summary>
	public class DeviceManager
	{
		#region Delegates
		public delegate void InitializingEventHandler(DeviceManager sender, Ui name, Ui info, Status status);
		public delegate void InitializedEventHandler(DeviceManager sender);
		public delegate void ConnectionEventHandler(DeviceManager sender, Connection con, Item[] items);
		public delegate void SessionOpeningEventHandler(DeviceManager sender, IStructure[] structures);
		public delegate void SessionOpenedEventHandler(DeviceManager sender);
		public delegate void DatabasePendingEventHandler(DeviceManager sender, IStructure[] structures);
		public delegate void DatabaseFinishedEventHandler(DeviceManager sender, Status status, Table[] tables);
		public delegate void SessionFinishedEventHandler(DeviceManager sender);
		public delegate void SessionFailedEventHandler(DeviceManager sender, Status status);
		public delegate void SessionAbortedEventHandler(DeviceManager sender, Status status);
		#endregion

		#region Events
		/// <summary>
		/// Once per plug-in the core loaded, during Initialize.
		/// </summary>
		public event InitializingEventHandler Initializing;
		/// <summary>
		/// After the last plug-in, during Initialize; not raised when no plug-in was loaded.
		/// </summary>
		public event InitializedEventHandler Initialized;
		/// <summary>
		/// The answer to Vendors, Devices, Ports and Databases.
		/// </summary>
		public event ConnectionEventHandler GotConnection;
		public event SessionOpeningEventHandler SessionOpening;
		public event SessionOpenedEventHandler SessionOpened;
		public event DatabasePendingEventHandler DeviceDatabasePending;
		public event DatabaseFinishedEventHandler DeviceDatabaseFinished;
		/// <summary>
		/// Raised with the tables the device still gave for a database that failed.
		/// </summary>
		public event DatabaseFinishedEventHandler DeviceDatabaseFailed;
		public event SessionFinishedEventHandler SessionFinished;
		public event SessionFailedEventHandler SessionFailed;
		public event SessionAbortedEventHandler SessionAborted;
		#endregion

		#region Attributes
		/// <summary>
		/// Set by Initialize; null until then and after Deinitialize.
		/// </summary>
		public Api.Main apiMain = null;

		private bool isInitialized = false;

		/// <summary>
		/// True once Initialize has loaded at least one plug-in.
		/// </summary>
		public bool IsInitialized
		{
			get { return isInitialized; }
		}

		/// <summary>
		/// The open session, null between sessions.
		/// </summary>
		private ApiSession session = null;

		/// <summary>
		/// Event id to its Sink. Kept for the manager's lifetime so the handlers handed to the
		/// core are never collected.
		/// </summary>
		private Hashtable sinks = new Hashtable();
		#endregion

		#region Construction
		public DeviceManager()
		{
			sinks.Add(Api.Event.Initializing, new Sink(new ApiManagedEventHandler(ApiInitializing)));
			sinks.Add(Api.Event.Initialized, new Sink(new ApiManagedEventHandler(ApiInitialized)));
			sinks.Add(Api.Event.GotConnection, new Sink(new ApiManagedEventHandler(ApiGotConnection)));
			sinks.Add(Api.Event.SessionOpening, new Sink(new ApiManagedEventHandler(ApiSessionOpening)));
			sinks.Add(Api.Event.SessionOpened, new Sink(new ApiManagedEventHandler(ApiSessionOpened)));
			sinks.Add(Api.Event.DatabasePending, new Sink(new ApiManagedEventHandler(ApiDatabasePending)));
			sinks.Add(Api.Event.DatabaseFinished, new Sink(new ApiManagedEventHandler(ApiDatabaseFinished)));
			sinks.Add(Api.Event.DatabaseFailed, new Sink(new ApiManagedEventHandler(ApiDatabaseFailed)));
			sinks.Add(Api.Event.SessionFinished, new Sink(new ApiManagedEventHandler(ApiSessionFinished)));
			sinks.Add(Api.Event.SessionFailed, new Sink(new ApiManagedEventHandler(ApiSessionFailed)));
			sinks.Add(Api.Event.SessionAborted, new Sink(new ApiManagedEventHandler(ApiSessionAborted)));
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Starts the core on the plug-ins folder. Returns 0 when plug-ins were loaded and 1 when
		/// the folder holds none. Throws Api.InitException when the core gives no answer.
		/// </summary>
		public int Initialize(string pluginsPath, ServiceEnum service, int major, int minor, int build, int revision)
		{
			Trace.WriteLine("<DeviceManager::Initialize>");

			Import.Interop[] inputs = new Import.Interop[3 + sinks.Count];
			inputs[0].objectGuid = Api.Function.Initialize;
			inputs[1].objectData = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(pluginsPath);
			int[] parameters = new int[] { (int)service, major, minor, build, revision };
			inputs[2].objectData = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(sizeof(int) * parameters.Length);
			System.Runtime.InteropServices.Marshal.Copy(parameters, 0, inputs[2].objectData, parameters.Length);

			int slot = 3;
			foreach (DictionaryEntry entry in sinks)
			{
				inputs[slot].objectGuid = (Guid)entry.Key;
				inputs[slot].objectData = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(((Sink)entry.Value).callback.handler);
				slot++;
			}

			Import.Interop[] outputs = null;
			try
			{
				Import.Invoke(inputs, ref outputs);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(inputs[1].objectData);
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(inputs[2].objectData);
			}

			if (outputs.Length < 2)
			{
				throw new Api.InitException(Common.ResourceManager.GetString("PDAConstructor.ctor.UnableLoadCore"));
			}

			Reg.MarshalClass reg = (Reg.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(Reg.MarshalClass));
			int plugins = System.Runtime.InteropServices.Marshal.ReadInt32(outputs[1].objectData);
			Import.Free(outputs[0]);
			Import.Free(outputs[1]);

			apiMain = new Api.Main(new Reg(reg));
			isInitialized = plugins > 0;

			Trace.WriteLine("</DeviceManager::Initialize>");
			return isInitialized ? 0 : 1;
		}

		/// <summary>
		/// Ends any session and unloads the plug-ins.
		/// </summary>
		public void Deinitialize()
		{
			if (apiMain == null)
			{
				return;
			}
			Call(Api.Function.Deinitialize, null);
			session = null;
			apiMain = null;
			isInitialized = false;
		}
		#endregion

		#region Connection lists
		/// <summary>
		/// GotConnection answers with a new connection and the vendors.
		/// </summary>
		public void Vendors()
		{
			Call(Api.Function.Vendors, null);
		}

		/// <summary>
		/// GotConnection answers with the models of the connection's vendor.
		/// </summary>
		public void Devices(Connection connection)
		{
			Call(Api.Function.Devices, connection);
		}

		/// <summary>
		/// GotConnection answers with the ports of the connection's vendor.
		/// </summary>
		public void Ports(Connection connection)
		{
			Call(Api.Function.Ports, connection);
		}

		/// <summary>
		/// GotConnection answers with the databases the connection's vendor can acquire.
		/// </summary>
		public void Databases(Connection connection)
		{
			Call(Api.Function.Databases, connection);
		}
		#endregion

		#region Session
		/// <summary>
		/// Opens a session on the connection and returns at once. SessionOpening and SessionOpened
		/// follow, or SessionFailed.
		/// </summary>
		public void Start(Connection connection)
		{
			session = null;
			Call(Api.Function.Start, connection);
		}

		/// <summary>
		/// DeviceDatabaseFinished answers with the device's properties table.
		/// </summary>
		public void DeviceProperties()
		{
			SessionCall(Api.Function.DeviceProperties);
		}

		/// <summary>
		/// DeviceDatabaseFinished answers with the next database, or SessionFinished when none
		/// is left.
		/// </summary>
		public void DeviceNext()
		{
			SessionCall(Api.Function.DeviceNext);
		}

		/// <summary>
		/// Asks the session to stop; SessionAborted follows.
		/// </summary>
		public void DeviceCancel()
		{
			SessionCall(Api.Function.DeviceCancel);
		}

		/// <summary>
		/// Closes the session, if one is open, without further events.
		/// </summary>
		public void Finish()
		{
			SessionCall(Api.Function.Finish);
			session = null;
		}
		#endregion

		#region Calls
		/// <summary>
		/// Calls a core function with an optional connection in slot 1. A manager that was never
		/// initialized has no core to call.
		/// </summary>
		private void Call(Guid function, Connection connection)
		{
			if (apiMain == null)
			{
				return;
			}

			Import.Interop[] inputs = new Import.Interop[connection == null ? 1 : 2];
			inputs[0].objectGuid = function;
			if (connection != null)
			{
				inputs[1].objectGuid = connection.guid;
				inputs[1].objectData = connection.MarshalPtr;
			}

			Import.Interop[] outputs = null;
			try
			{
				Import.Invoke(inputs, ref outputs);
			}
			finally
			{
				if (connection != null)
				{
					connection.ReleaseMarshalPtr(inputs[1].objectData);
				}
			}
		}

		/// <summary>
		/// Calls a session function with the session's Guid in slot 1; Guid.Empty stands for a
		/// session that has not reported itself open yet.
		/// </summary>
		private void SessionCall(Guid function)
		{
			if (apiMain == null)
			{
				return;
			}

			ApiSession current = session;
			Import.Interop[] inputs = new Import.Interop[2];
			inputs[0].objectGuid = function;
			inputs[1].objectGuid = current == null ? Guid.Empty : current.Guid;

			Import.Interop[] outputs = null;
			Import.Invoke(inputs, ref outputs);
		}
		#endregion

		#region Core events
		/// <summary>
		/// Fetches every child of the container, in order.
		/// </summary>
		private static IStructure[] GetChildren(Container container)
		{
			IStructure[] children = new IStructure[container.Count];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = container.Get(i);
			}
			return children;
		}

		/// <summary>
		/// Sends the Ui children back, so the core reads the answers the handlers set in their
		/// Data.
		/// </summary>
		private static void SetAnswers(Container container, IStructure[] children)
		{
			foreach (IStructure child in children)
			{
				if (child is Ui)
				{
					container.Set(child);
				}
			}
		}

		/// <summary>
		/// The children after the first one (a Status or a Connection), as the given type.
		/// </summary>
		private static Array GetRest(IStructure[] children, Type type)
		{
			Array rest = Array.CreateInstance(type, Math.Max(children.Length - 1, 0));
			for (int i = 1; i < children.Length; i++)
			{
				rest.SetValue(children[i], i - 1);
			}
			return rest;
		}

		private void ApiInitializing(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			if (Initializing != null)
			{
				Initializing(this, (Ui)children[0], (Ui)children[1], (Status)children[2]);
			}
		}

		private void ApiInitialized(object sender, Container container)
		{
			if (Initialized != null)
			{
				Initialized(this);
			}
		}

		private void ApiGotConnection(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			if (GotConnection != null)
			{
				GotConnection(this, (Connection)children[0], (Item[])GetRest(children, typeof(Item)));
			}
		}

		private void ApiSessionOpening(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			if (SessionOpening != null)
			{
				SessionOpening(this, children);
			}
			SetAnswers(container, children);
		}

		private void ApiSessionOpened(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			session = (ApiSession)children[0];
			if (SessionOpened != null)
			{
				SessionOpened(this);
			}
		}

		private void ApiDatabasePending(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			if (DeviceDatabasePending != null)
			{
				DeviceDatabasePending(this, children);
			}
			SetAnswers(container, children);
		}

		private void ApiDatabaseFinished(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			if (DeviceDatabaseFinished != null)
			{
				DeviceDatabaseFinished(this, (Status)children[0], (Table[])GetRest(children, typeof(Table)));
			}
		}

		private void ApiDatabaseFailed(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			if (DeviceDatabaseFailed != null)
			{
				DeviceDatabaseFailed(this, (Status)children[0], (Table[])GetRest(children, typeof(Table)));
			}
		}

		private void ApiSessionFinished(object sender, Container container)
		{
			session = null;
			if (SessionFinished != null)
			{
				SessionFinished(this);
			}
		}

		private void ApiSessionFailed(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			session = null;
			if (SessionFailed != null)
			{
				SessionFailed(this, (Status)children[0]);
			}
		}

		private void ApiSessionAborted(object sender, Container container)
		{
			IStructure[] children = GetChildren(container);
			session = null;
			if (SessionAborted != null)
			{
				SessionAborted(this, (Status)children[0]);
			}
		}
		#endregion

		#region Sink
		/// <summary>
		/// Holds one event's native handler, which the core calls with the container's marshalled
		/// form, and passes the container on to the managed handler.
		/// </summary>
		private class Sink
		{
			internal ApiCallback callback;
			private ApiManagedEventHandler managed;

			internal Sink(ApiManagedEventHandler managed)
			{
				this.managed = managed;
				this.callback.handler = new ApiCallback.ApiNativeEventHandler(Native);
			}

			private void Native(ref Container.Marshal container)
			{
				managed(this, new Container(container));
			}
		}
		#endregion
	}
}
