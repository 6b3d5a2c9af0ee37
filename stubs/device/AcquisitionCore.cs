// Stand-in for the native acquisition core, which can't be had. The core loads the vendor
// plug-ins and talks to the phone; here it reads the plug-in descriptions of the plug-ins folder
// (PluginDescription.cs) and plays the phone from its file (PhoneFile.cs). It speaks the core's
// interface as GALRALIX.Device.Import calls it: every function is named by a Guid
// (GALRALIX.Device.Api.Function), arguments and answers are blocks of native memory in the
// layouts of the MarshalClass structures, and events go to the ApiCallback handlers handed over
// at Initialize, each with a Container whose children are fetched through GetChild and answered
// through SetChild. It always reports its licence as unregistered.
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GALRALIX.Device.StandIn
{
	#region Records
	/// <summary>
	/// A table as the core holds it: cells as bytes with their raw type, row after row.
	/// </summary>
	internal class CoreTable
	{
		internal Guid Guid = Guid.NewGuid();
		internal Guid Parent = Guid.Empty;
		internal Table.IconEnum Icon = Table.IconEnum.Undefined;
		internal string Name = "";
		internal string[] Captions = new string[0];
		internal int NumberRows = 0;
		internal byte[][] Data = new byte[0][];
		internal RawData.TypeEnum[] Types = new RawData.TypeEnum[0];

		internal void Set(int cell, RawData.TypeEnum type, byte[] data)
		{
			Types[cell] = type;
			Data[cell] = data;
		}
	}

	internal class CoreUi
	{
		internal Guid Guid = Guid.NewGuid();
		internal Ui.RequestEnum Request;
		internal RawData.TypeEnum Type;
		internal byte[] Data;

		internal CoreUi(Ui.RequestEnum request, RawData.TypeEnum type, byte[] data)
		{
			Request = request;
			Type = type;
			Data = data;
		}

		/// <summary>
		/// A UTF-16 text; with a terminator when the wizard drops the last character.
		/// </summary>
		internal static CoreUi Text(Ui.RequestEnum request, string text)
		{
			return new CoreUi(request, RawData.TypeEnum.UnicodeLittleEndian, System.Text.Encoding.Unicode.GetBytes(text));
		}

		internal static CoreUi Integer(Ui.RequestEnum request, int value)
		{
			return new CoreUi(request, RawData.TypeEnum.Integer, BitConverter.GetBytes(value));
		}

		internal string GetText()
		{
			return System.Text.Encoding.Unicode.GetString(Data);
		}
	}

	internal class CoreStatus
	{
		internal Guid Guid = Guid.NewGuid();
		internal int Id;
		internal string Action;
		internal string Result;
		internal string Advise;

		/// <summary>
		/// Sign bit for a failure, the action in bits 16-30 and the result in the low 16 bits.
		/// </summary>
		internal CoreStatus(bool ok, Status.ActionEnum action, int result, string actionText, string resultText, string advise)
		{
			Id = (int)((ok ? 0u : 0x80000000u) | ((uint)action << 16) | (uint)result);
			Action = actionText;
			Result = resultText;
			Advise = advise;
		}
	}

	internal class CoreItem
	{
		internal Guid Guid = Guid.NewGuid();
		internal int Module;
		internal int Id;
		internal uint ContinueAcquisition;
		internal string Name;

		internal CoreItem(int module, int id, uint continueAcquisition, string name)
		{
			Module = module;
			Id = id;
			ContinueAcquisition = continueAcquisition;
			Name = name;
		}
	}

	/// <summary>
	/// A connection; its parameters are AcquisitionType, LimitedUsesLeft (-1: no limit),
	/// SerialLog and PluginLog.
	/// </summary>
	internal class CoreConnection
	{
		internal Guid Guid = Guid.NewGuid();
		internal int Module = -1;
		internal int Vendor = -1;
		internal int Device = -1;
		internal int Port = -1;
		internal int[] Databases = new int[0];
		internal int[] Parameters = new int[] { 0, -1, 0, 0 };
	}

	internal class CoreSessionId
	{
		internal Guid Guid;

		internal CoreSessionId(Guid guid)
		{
			Guid = guid;
		}
	}
	#endregion

	/// <summary>
	/// The core's entry points and its plug-in registry.
	/// </summary>
	internal class AcquisitionCore
	{
		#region State
		private static object sync = new object();
		private static PluginDescription[] plugins = new PluginDescription[0];
		/// <summary>
		/// Event id to the program's handler.
		/// </summary>
		private static Hashtable callbacks = new Hashtable();
		/// <summary>
		/// Children of the containers being raised, by Guid.
		/// </summary>
		private static Hashtable pending = new Hashtable();
		/// <summary>
		/// Blocks handed out and not yet freed: pointer to Block.
		/// </summary>
		private static Hashtable blocks = new Hashtable();
		private static CoreSession session = null;

		private class Block
		{
			internal Type Layout;
			internal ArrayList Nested = new ArrayList();
			internal Guid Child = Guid.Empty;
		}

		internal static PluginDescription[] Plugins
		{
			get { return plugins; }
		}
		#endregion

		#region Entry points
		/// <summary>
		/// Runs the function named by inputs[0]. A function that fails answers nothing.
		/// </summary>
		internal static Import.Interop[] Invoke(Import.Interop[] inputs)
		{
			try
			{
				Guid function = inputs[0].objectGuid;

				if (function == Api.Function.Initialize) return Initialize(inputs);
				if (function == Api.Function.Deinitialize) { Deinitialize(); return new Import.Interop[0]; }
				if (function == Api.Function.Vendors) { Vendors(); return new Import.Interop[0]; }
				if (function == Api.Function.Devices) { Devices(ReadConnection(inputs[1].objectData)); return new Import.Interop[0]; }
				if (function == Api.Function.Ports) { Ports(ReadConnection(inputs[1].objectData)); return new Import.Interop[0]; }
				if (function == Api.Function.Databases) { Databases(ReadConnection(inputs[1].objectData)); return new Import.Interop[0]; }
				if (function == Api.Function.Start) { Start(ReadConnection(inputs[1].objectData)); return new Import.Interop[0]; }
				if (function == Api.Function.GetChild) return GetChild(inputs[1].objectGuid);
				if (function == Api.Function.SetChild) { SetChild(inputs[1].objectGuid, inputs[1].objectData); return new Import.Interop[0]; }

				CoreSession current = session;
				if (current != null)
				{
					if (function == Api.Function.DeviceProperties) current.Request(CoreSession.RequestEnum.Properties);
					else if (function == Api.Function.DeviceNext) current.Request(CoreSession.RequestEnum.Next);
					else if (function == Api.Function.DeviceCancel) current.Cancel();
					else if (function == Api.Function.Finish) current.Request(CoreSession.RequestEnum.Finish);
				}
				return new Import.Interop[0];
			}
			catch (Exception ex)
			{
				Trace.WriteLine("-- [AcquisitionCore] " + ex.Message + Environment.NewLine + ex.StackTrace);
				return new Import.Interop[0];
			}
		}

		/// <summary>
		/// Frees a block handed out by Invoke; a block freed already is left alone.
		/// </summary>
		internal static void Free(Import.Interop output)
		{
			lock (sync)
			{
				FreeBlock(output.objectData);
			}
		}
		#endregion

		#region Functions
		/// <summary>
		/// Reads the plug-ins folder and raises Initializing per plug-in, then Initialized when
		/// there was one. Answers the registration (a full build, unregistered) and the number of
		/// plug-ins.
		/// </summary>
		private static Import.Interop[] Initialize(Import.Interop[] inputs)
		{
			string folder = System.Runtime.InteropServices.Marshal.PtrToStringUni(inputs[1].objectData);

			lock (sync)
			{
				callbacks.Clear();
				for (int i = 3; i < inputs.Length; i++)
				{
					callbacks[inputs[i].objectGuid] = System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(inputs[i].objectData, typeof(ApiCallback.ApiNativeEventHandler));
				}
			}

			plugins = PluginDescription.ReadFolder(folder);
			foreach (PluginDescription plugin in plugins)
			{
				Raise(Api.Event.Initializing,
					new CoreUi(Ui.RequestEnum.UpdateText, RawData.TypeEnum.AnsiString, System.Text.Encoding.ASCII.GetBytes(plugin.FileName + "\0")),
					new CoreUi(Ui.RequestEnum.UpdateText, RawData.TypeEnum.AnsiString, System.Text.Encoding.ASCII.GetBytes(plugin.Info + "\0")),
					new CoreStatus(true, Status.ActionEnum.Initialize, 0, "Initialize", "Plug-in loaded", ""));
			}
			if (plugins.Length > 0)
			{
				Raise(Api.Event.Initialized);
			}

			Reg.MarshalClass reg = new Reg.MarshalClass();
			reg.build = (int)Reg.BuildEnum.Full;
			reg.license = (int)Reg.LicenseEnum.Unregistered;

			Import.Interop[] outputs = new Import.Interop[2];
			lock (sync)
			{
				outputs[0].objectData = NewBlock(reg, typeof(Reg.MarshalClass));
				outputs[1].objectData = NewBlock(plugins.Length, typeof(int));
			}
			return outputs;
		}

		private static void Deinitialize()
		{
			CoreSession current = session;
			if (current != null)
			{
				current.Request(CoreSession.RequestEnum.Finish);
			}
			session = null;
			plugins = new PluginDescription[0];
		}

		/// <summary>
		/// A new connection and one item per plug-in; a plug-in is its own module and vendor.
		/// </summary>
		private static void Vendors()
		{
			ArrayList children = new ArrayList();
			children.Add(new CoreConnection());
			for (int i = 0; i < plugins.Length; i++)
			{
				children.Add(new CoreItem(i, i, plugins[i].Continue ? 1u : 0u, plugins[i].Vendor));
			}
			Raise(Api.Event.GotConnection, children.ToArray());
		}

		private static void Devices(CoreConnection connection)
		{
			RaiseList(connection, connection.Module < plugins.Length ? plugins[connection.Module].Models : new ArrayList());
		}

		private static void Ports(CoreConnection connection)
		{
			RaiseList(connection, connection.Module < plugins.Length ? plugins[connection.Module].Ports : new ArrayList());
		}

		private static void Databases(CoreConnection connection)
		{
			RaiseList(connection, connection.Module < plugins.Length ? plugins[connection.Module].Databases : new ArrayList());
		}

		/// <summary>
		/// GotConnection with the connection as it came and an item per name, numbered from 0.
		/// </summary>
		private static void RaiseList(CoreConnection connection, ArrayList names)
		{
			ArrayList children = new ArrayList();
			children.Add(connection);
			for (int i = 0; i < names.Count; i++)
			{
				children.Add(new CoreItem(connection.Module, i, 0, (string)names[i]));
			}
			Raise(Api.Event.GotConnection, children.ToArray());
		}

		/// <summary>
		/// Ends the session still open, if any, and opens a new one on its own thread.
		/// </summary>
		private static void Start(CoreConnection connection)
		{
			CoreSession previous = session;
			if (previous != null)
			{
				previous.Request(CoreSession.RequestEnum.Finish);
			}
			if (connection.Module < 0 || connection.Module >= plugins.Length)
			{
				return;
			}
			session = new CoreSession(plugins[connection.Module], connection);
			session.Start();
		}
		#endregion

		#region Events
		/// <summary>
		/// Calls the program's handler of the event with a container of the children, on the
		/// calling thread, and frees what the handler fetched once it returns.
		/// </summary>
		internal static void Raise(Guid eventId, params object[] children)
		{
			ApiCallback.ApiNativeEventHandler handler;
			lock (sync)
			{
				handler = (ApiCallback.ApiNativeEventHandler)callbacks[eventId];
			}
			if (handler == null)
			{
				return;
			}

			int guidSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Guid));
			Container.Marshal container = new Container.Marshal();
			container.objectGuid = Guid.NewGuid();
			container.getChildFnGuid = Api.Function.GetChild;
			container.setChildFnGuid = Api.Function.SetChild;
			container.childrenCount = children.Length;
			container.childrenGuids = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Math.Max(1, guidSize * children.Length));
			container.childrenTypes = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Math.Max(1, sizeof(int) * children.Length));

			lock (sync)
			{
				for (int i = 0; i < children.Length; i++)
				{
					Guid guid = ChildGuid(children[i]);
					pending[guid] = children[i];
					System.Runtime.InteropServices.Marshal.StructureToPtr(guid, IntPtr.Add(container.childrenGuids, i * guidSize), false);
					System.Runtime.InteropServices.Marshal.WriteInt32(container.childrenTypes, i * sizeof(int), (int)ChildType(children[i]));
				}
			}

			try
			{
				handler(ref container);
			}
			finally
			{
				lock (sync)
				{
					foreach (object child in children)
					{
						Guid guid = ChildGuid(child);
						pending.Remove(guid);
						ArrayList left = new ArrayList();
						foreach (DictionaryEntry entry in blocks)
						{
							if (((Block)entry.Value).Child == guid)
							{
								left.Add(entry.Key);
							}
						}
						foreach (IntPtr block in left)
						{
							FreeBlock(block);
						}
					}
				}
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(container.childrenGuids);
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(container.childrenTypes);
			}
		}

		private static Import.Interop[] GetChild(Guid guid)
		{
			Import.Interop[] outputs = new Import.Interop[1];
			outputs[0].objectGuid = guid;
			lock (sync)
			{
				object child = pending[guid];
				if (child == null)
				{
					return new Import.Interop[0];
				}
				outputs[0].objectData = MarshalChild(child);
				((Block)blocks[outputs[0].objectData]).Child = guid;
			}
			return outputs;
		}

		/// <summary>
		/// Takes the answer the program put in a Ui child.
		/// </summary>
		private static void SetChild(Guid guid, IntPtr data)
		{
			lock (sync)
			{
				CoreUi child = pending[guid] as CoreUi;
				if (child == null)
				{
					return;
				}
				Ui.MarshalClass ui = (Ui.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(data, typeof(Ui.MarshalClass));
				RawData answer = new RawData(ui.data);
				child.Type = answer.Type;
				child.Data = answer.Data;
			}
		}
		#endregion

		#region Marshaling
		private static Guid ChildGuid(object child)
		{
			if (child is CoreTable) return ((CoreTable)child).Guid;
			if (child is CoreUi) return ((CoreUi)child).Guid;
			if (child is CoreStatus) return ((CoreStatus)child).Guid;
			if (child is CoreItem) return ((CoreItem)child).Guid;
			if (child is CoreConnection) return ((CoreConnection)child).Guid;
			return ((CoreSessionId)child).Guid;
		}

		private static IStructure.TypeEnum ChildType(object child)
		{
			if (child is CoreTable) return IStructure.TypeEnum.Table;
			if (child is CoreUi) return IStructure.TypeEnum.Ui;
			if (child is CoreStatus) return IStructure.TypeEnum.Status;
			if (child is CoreItem) return IStructure.TypeEnum.Item;
			if (child is CoreConnection) return IStructure.TypeEnum.Connection;
			return IStructure.TypeEnum.Session;
		}

		/// <summary>
		/// Puts a child in native memory in the layout of its MarshalClass.
		/// </summary>
		private static IntPtr MarshalChild(object child)
		{
			if (child is CoreTable)
			{
				CoreTable t = (CoreTable)child;
				Table.MarshalClass table = new Table.MarshalClass();
				table.objectGuid = t.Guid;
				table.parentGuid = t.Parent;
				table.icon = (int)t.Icon;
				table.name = t.Name;
				table.numberColumns = t.Captions.Length;
				table.numberRows = t.NumberRows;

				ArrayList nested = new ArrayList();
				int pointerSize = IntPtr.Size;
				table.captions = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Math.Max(1, pointerSize * t.Captions.Length));
				nested.Add(table.captions);
				for (int j = 0; j < t.Captions.Length; j++)
				{
					IntPtr caption = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(t.Captions[j]);
					nested.Add(caption);
					System.Runtime.InteropServices.Marshal.WriteIntPtr(table.captions, j * pointerSize, caption);
				}

				int cellSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(RawData.MarshalClass));
				table.cells = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Math.Max(1, cellSize * t.Data.Length));
				nested.Add(table.cells);
				for (int c = 0; c < t.Data.Length; c++)
				{
					RawData.MarshalClass cell = new RawData(t.Data[c], t.Types[c]).Marshal;
					nested.Add(cell.data);
					System.Runtime.InteropServices.Marshal.StructureToPtr(cell, IntPtr.Add(table.cells, c * cellSize), false);
				}

				IntPtr block = NewBlock(table, typeof(Table.MarshalClass));
				((Block)blocks[block]).Nested.AddRange(nested);
				return block;
			}
			if (child is CoreUi)
			{
				CoreUi u = (CoreUi)child;
				Ui.MarshalClass ui = new Ui.MarshalClass();
				ui.objectGuid = u.Guid;
				ui.request = (int)u.Request;
				ui.data = new RawData(u.Data, u.Type).Marshal;
				IntPtr block = NewBlock(ui, typeof(Ui.MarshalClass));
				((Block)blocks[block]).Nested.Add(ui.data.data);
				return block;
			}
			if (child is CoreStatus)
			{
				CoreStatus s = (CoreStatus)child;
				Status.MarshalClass status = new Status.MarshalClass();
				status.objectGuid = s.Guid;
				status.statusId = s.Id;
				status.statusAction = s.Action;
				status.statusResult = s.Result;
				status.statusAdvise = s.Advise;
				status.statusTime = DateTime.Now.ToFileTime();
				return NewBlock(status, typeof(Status.MarshalClass));
			}
			if (child is CoreItem)
			{
				CoreItem i = (CoreItem)child;
				Item.MarshalClass item = new Item.MarshalClass();
				item.objectGuid = i.Guid;
				item.id = i.Module;
				item.itemId = i.Id;
				item.conAcq = i.ContinueAcquisition;
				item.itemName = i.Name;
				return NewBlock(item, typeof(Item.MarshalClass));
			}
			if (child is CoreConnection)
			{
				CoreConnection c = (CoreConnection)child;
				Connection.MarshalClass connection = new Connection.MarshalClass();
				connection.objectGuid = c.Guid;
				connection.idModule = c.Module;
				connection.idVendor = c.Vendor;
				connection.idDevice = c.Device;
				connection.idPort = c.Port;
				connection.idDatabasesSize = c.Databases.Length;
				connection.idDatabases = NewIntArray(c.Databases);
				connection.paramsSize = c.Parameters.Length;
				connection.parameters = NewIntArray(c.Parameters);
				IntPtr block = NewBlock(connection, typeof(Connection.MarshalClass));
				((Block)blocks[block]).Nested.Add(connection.idDatabases);
				((Block)blocks[block]).Nested.Add(connection.parameters);
				return block;
			}
			ApiSession.MarshalClass session = new ApiSession.MarshalClass();
			session.objectGuid = ((CoreSessionId)child).Guid;
			return NewBlock(session, typeof(ApiSession.MarshalClass));
		}

		private static IntPtr NewIntArray(int[] values)
		{
			IntPtr array = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Math.Max(1, sizeof(int) * values.Length));
			System.Runtime.InteropServices.Marshal.Copy(values, 0, array, values.Length);
			return array;
		}

		/// <summary>
		/// Copies a connection out of the program's block.
		/// </summary>
		private static CoreConnection ReadConnection(IntPtr data)
		{
			Connection.MarshalClass connection = (Connection.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(data, typeof(Connection.MarshalClass));
			CoreConnection c = new CoreConnection();
			c.Guid = connection.objectGuid;
			c.Module = connection.idModule;
			c.Vendor = connection.idVendor;
			c.Device = connection.idDevice;
			c.Port = connection.idPort;
			c.Databases = new int[connection.idDatabasesSize];
			if (connection.idDatabases != IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.Copy(connection.idDatabases, c.Databases, 0, c.Databases.Length);
			}
			c.Parameters = new int[connection.paramsSize];
			if (connection.parameters != IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.Copy(connection.parameters, c.Parameters, 0, c.Parameters.Length);
			}
			return c;
		}

		/// <summary>
		/// A new block holding the structure, recorded with its layout so FreeBlock can release
		/// the strings inside it.
		/// </summary>
		private static IntPtr NewBlock(object structure, Type layout)
		{
			IntPtr block = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(layout));
			if (layout == typeof(int))
			{
				System.Runtime.InteropServices.Marshal.WriteInt32(block, (int)structure);
			}
			else
			{
				System.Runtime.InteropServices.Marshal.StructureToPtr(structure, block, false);
			}
			Block record = new Block();
			record.Layout = layout;
			blocks[block] = record;
			return block;
		}

		private static void FreeBlock(IntPtr block)
		{
			Block record = (Block)blocks[block];
			if (record == null)
			{
				return;
			}
			blocks.Remove(block);
			if (record.Layout != typeof(int))
			{
				System.Runtime.InteropServices.Marshal.DestroyStructure(block, record.Layout);
			}
			foreach (IntPtr nested in record.Nested)
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(nested);
			}
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(block);
		}
		#endregion
	}
}
