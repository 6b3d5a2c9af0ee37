/*
 * Managed types that carry device-module data to and from unmanaged code, each paired with a
 * nested sequential MarshalClass struct that fixes the native layout. A constructor taking that
 * struct rebuilds the managed object from native data. MarshalPtr copies the fields into a fresh
 * struct and then into CoTaskMem memory that the caller owns, and that pointer must go back to
 * ReleaseMarshalPtr on the same type so the nested allocations are freed with it. Reg instead
 * converts by value through its Marshal property and a constructor, with no pointer. Status also
 * unpacks its integer id into a pass/fail flag, an action and a result code.
 */
using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Device
{
	/// <summary>
	/// Interface of all structures that will be marshaled between managed and unmanaged code.
	/// </summary>
	public class IStructure
	{
		#region Type
		/// <summary>
		/// Type of the structure.
		/// </summary>
		public enum TypeEnum
		{
			Table,
			Item,
			Ui,
			Session,
			Connection,
			Status
		}
		
		/// <summary>
		/// Type of structure.
		/// </summary>
		internal IStructure.TypeEnum type;

		/// <summary>
		/// Type of the structure.
		/// </summary>
		public IStructure.TypeEnum Type
		{
			get { return type; }
		}
		#endregion
		#region Guid
		/// <summary>
		/// Unique structure ID.
		/// </summary>
		internal Guid guid;

		/// <summary>
		/// Unique structure ID.
		/// </summary>
		public Guid Guid
		{
			get { return guid; }
		}
		#endregion
		#region Marshaling
		/// <summary>
		/// Pointer to structure.
		/// </summary>
		internal virtual IntPtr MarshalPtr
		{
			// The base type has no native form, so it returns a null pointer, and the matching
			// release below does nothing; subclasses override both members together so a block is
			// freed the same way it was built.
			get { return System.IntPtr.Zero; } 
		}
		internal virtual void ReleaseMarshalPtr(IntPtr marshal)
		{
		}
		#endregion
	}

	
	/// <summary>
	/// Registration parameters.
	/// </summary>
	public class Reg 
	{
		#region Build
		public enum BuildEnum
		{
			Undefined,
			Debug,
			Educational,
			Full,
			Limited
		}

		internal Reg.BuildEnum build;

		public Reg.BuildEnum	Build
		{
			get { return build; }
		}
		#endregion
		#region License
		public enum LicenseEnum
		{
			Undefined,
			Registered,
			Unregistered
		}

		internal Reg.LicenseEnum license;

		public Reg.LicenseEnum License
		{
			get { return license; }
		}
		#endregion
		#region LicenseInfo
		/// <summary>
		/// The build decides the text first, and the license is consulted only for a Full build. A
		/// Full build with an Undefined license falls out through the break to "Undefined", as does
		/// an Undefined build or any out-of-range number cast in from native code.
		/// </summary>
		public string LicenseInfo 
		{
			get
			{
				switch(build)
				{
					case Reg.BuildEnum.Debug:
						return "DEBUG version!!!";

					case Reg.BuildEnum.Educational:
						return "Embedded key version";

					case Reg.BuildEnum.Full:
						switch(license)
						{
							case Reg.LicenseEnum.Registered:
								return "Licensed Full version";

							case Reg.LicenseEnum.Unregistered:
								return "Trial Demo version";
						}
						break;

					case Reg.BuildEnum.Limited:
						return "Limited version";
				}
				return "Undefined";
			}
		}
		#endregion
		#region Marshaling
		/// <summary>
		/// Each read builds a new value struct with the enums as plain ints; no unmanaged memory is
		/// involved, so nothing needs releasing.
		/// </summary>
		internal Reg.MarshalClass Marshal
		{
			get 
			{ 
				return new Reg.MarshalClass()
				{
					build = (int)this.build, 
					license = (int)this.license
				};
			}
		}
		#endregion
		#region Construction
		internal Reg()
		{
			license = Reg.LicenseEnum.Undefined;
			build = Reg.BuildEnum.Undefined;
		}
		/// <summary>
		/// The ints are cast back without range checks, so an unknown native number becomes an
		/// unnamed enum value, which LicenseInfo reports as "Undefined".
		/// </summary>
		internal Reg(Reg.MarshalClass reg)
		{
			build = (Reg.BuildEnum)reg.build;
			license = (Reg.LicenseEnum)reg.license;
		}
		#endregion
		#region Marshaling structure
		/// <summary>
		/// Sequential layout keeps build before license as two 32-bit ints; the native side must
		/// use the same order and widths.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
			internal struct MarshalClass 
		{
			// Registry
			public int build;
			public int license;
		}
		#endregion
	}

	/// <summary>
	/// Item.
	/// </summary>
	public class Item : IStructure
	{
		#region Module
		/// <summary>
		/// This field is exposed as Module, while itemId is exposed as Id.
		/// </summary>
		internal int id;

		public int Module
		{
			get { return id; }
		}
		#endregion
		#region Id
		internal int itemId;

		public int Id
		{
			get { return itemId; }
		}
		#endregion
		#region ContinueAcquisition
		internal uint conAcq;

		public uint ContinueAcquisition
		{
			get { return conAcq; }
		}
		#endregion
		#region Name
		internal string itemName;

		public string Name
		{
			get { return itemName; }
		}
		#endregion
		#region Marshaling
		internal override IntPtr MarshalPtr
		{
			get 
			{ 
				// Every read allocates a new block, so each pointer taken from this property must
				// be passed to ReleaseMarshalPtr exactly once.
				MarshalClass item = new MarshalClass();
				item.id = this.id;
				item.itemId = this.itemId;
				item.conAcq = this.conAcq;
				item.itemName = this.itemName;
				item.objectGuid = this.guid;
		
				// Marshal the managed structure to an unmanaged structure.
				int lpStructSize = Marshal.SizeOf( item );
				System.IntPtr itemMem = Marshal.AllocCoTaskMem( lpStructSize ); // allocate unmanaged memory 
				// The last argument is false because the block is fresh, uninitialized memory with
				// no old string pointer to free; StructureToPtr also allocates a native copy of
				// itemName.
				Marshal.StructureToPtr( item, itemMem, false ); // marshal 
				return itemMem;
			}
		}
		/// <summary>
		/// Only a pointer from Item.MarshalPtr may be passed here, since DestroyStructure reads the
		/// block with Item's layout.
		/// </summary>
		internal override void ReleaseMarshalPtr(IntPtr marshal)
		{
			// The strings that StructureToPtr copied out are freed before the block.
			Marshal.DestroyStructure(marshal, typeof(MarshalClass));
			Marshal.FreeCoTaskMem(marshal);
		}
		#endregion
		#region Construction
		internal Item(MarshalClass item)
		{
			this.guid = item.objectGuid;
			this.id = item.id;
			this.itemId = item.itemId;
			this.conAcq = item.conAcq;
			this.itemName = item.itemName;
			// The type tag is set only in this constructor.
			this.type = IStructure.TypeEnum.Item;
		}
		#endregion
		#region Marshaling structure
		[StructLayout(LayoutKind.Sequential)]
			internal struct MarshalClass 
		{
			public Guid objectGuid;			// 'this' description
			public int id;	        // module id
			public int itemId;
			public uint conAcq;
			/// <summary>
			/// LPTStr gives a native string in the platform's default character type, while Status
			/// fixes its strings as wide.
			/// </summary>
			[MarshalAs(UnmanagedType.LPTStr)] public string itemName; /* COM legacy */
		}
		#endregion
	}
	
	/// <summary>
	/// Connection with the external device module.
	/// </summary>
	public class Connection : IStructure
	{
		#region Member variables
		/// <summary>
		/// A publicly constructed connection starts with -1 ids and empty arrays, so marshaling it
		/// sends zero counts and null array pointers.
		/// </summary>
		internal int idModule = -1;
		internal int idVendor = -1;
		internal int idDevice= -1;
		internal int idPort = -1;
		internal int[] idDatabases = new int[0];
		internal int[] parameters = new int[0];
		#endregion
		#region Public properties
		/// <summary>
		/// Both setters store the caller's array reference itself, so later changes to that array
		/// show through this object.
		/// </summary>
		public int[] Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		}
		public int[] Databases
		{
			get { return idDatabases; }
			set { idDatabases = value; }
		}

		/// <summary>
		/// These accessors index Parameters at fixed ParamIndices positions; with the default empty
		/// array they throw IndexOutOfRangeException until Parameters has at least four entries,
		/// PluginLog being index 3.
		/// </summary>
		public int SerialLog
		{
			get { return parameters[(int)ParamIndices.SerialLog]; }
			set { parameters[(int)ParamIndices.SerialLog] = value; }
		}
		public int PluginLog
		{
			get { return parameters[(int)ParamIndices.PluginLog]; }
			set { parameters[(int)ParamIndices.PluginLog] = value; }
		}
		public int AcquisitionType
		{
			get { return parameters[(int)ParamIndices.AcquisitionType]; }
			set { parameters[(int)ParamIndices.AcquisitionType] = value; }
		}
		/// <summary>
		/// Read-only here; its value comes from native data or from an array assigned through
		/// Parameters.
		/// </summary>
		public int LimitedUsesLeft
		{
			get { return parameters[(int)ParamIndices.LimitedUsesLeft]; }
		}

		#region Marshaling
		internal override IntPtr MarshalPtr
		{
			get 
			{
				MarshalClass connection = new MarshalClass();			// connection
				connection.objectGuid = this.guid;
				connection.idModule = this.idModule;
				connection.idVendor = this.idVendor;
				connection.idDevice = this.idDevice;
				connection.idPort = this.idPort;
		
				connection.idDatabasesSize = this.idDatabases.Length;
				connection.idDatabases = System.IntPtr.Zero;
				if (connection.idDatabasesSize > 0)
				{
					// Each array gets its own block of element count times 4 bytes, for example 3
					// databases take 12 bytes, and the struct carries the pointer and the count.
					connection.idDatabases = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)) * connection.idDatabasesSize);
					Marshal.Copy(this.idDatabases, 0, connection.idDatabases, connection.idDatabasesSize);
				}

				// A new struct's pointer fields already start at zero, so an empty parameter array
				// leaves a null pointer, which ReleaseMarshalPtr skips.
				connection.paramsSize = this.parameters.Length;
				if (connection.paramsSize > 0)
				{
					connection.parameters = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)) * connection.paramsSize);
					Marshal.Copy(this.parameters, 0, connection.parameters, connection.paramsSize);
				}

				// allocate unmanaged memory 
				int lpStructSize = Marshal.SizeOf( connection );
				System.IntPtr connectionMem = Marshal.AllocCoTaskMem( lpStructSize );
				// StructureToPtr copies only the two array pointers, so one marshaled connection
				// owns three allocations: the outer block and up to two arrays.
				Marshal.StructureToPtr( connection, connectionMem, false ); // marshal 
				return connectionMem;
			}
		}
		internal override void ReleaseMarshalPtr(IntPtr marshal)
		{
			// The struct is read back to recover the inner pointers; each non-null array is freed
			// before the outer block, because the pointers live inside that block.
			MarshalClass connection = (MarshalClass)Marshal.PtrToStructure(marshal, typeof(MarshalClass));
			if (connection.idDatabases != System.IntPtr.Zero)
				Marshal.FreeCoTaskMem(connection.idDatabases);
			if (connection.parameters != System.IntPtr.Zero)
				Marshal.FreeCoTaskMem(connection.parameters);
			Marshal.FreeCoTaskMem(marshal);
		}
		#endregion

		public int Module
		{
			get { return idModule; }
			set { idModule = value; }
		}
		public int Vendor
		{
			get { return idVendor; }
			set { idVendor = value; }
		}
		public int Device
		{
			get { return idDevice; }
			set { idDevice = value; }
		}
		public int Port
		{
			get { return idPort; }
			set { idPort = value; }
		}
		#endregion
		#region Construction
		/// <summary>
		/// Native memory is only read here; when an array pointer is null the matching managed
		/// array keeps its empty default even if its count is nonzero.
		/// </summary>
		internal Connection(MarshalClass con)
		{
			this.guid = con.objectGuid;
			this.idModule = con.idModule;
			this.idVendor = con.idVendor;
			this.idDevice = con.idDevice;
			this.idPort = con.idPort;


			// convert arrays from native sizeof format
			// idDatabases
			if (con.idDatabases != System.IntPtr.Zero)
			{
				IntPtr memPtr = con.idDatabases;
				idDatabases = new Int32[con.idDatabasesSize];
				// Each step reads a 4-byte int and advances by 4, so a count of 3 reads offsets 0,
				// 4 and 8.
				for (int i = 0; i<con.idDatabasesSize; i++) 
				{
					// Use ReadInt32 to get the value from the IntPtr.
					Int32 value = Marshal.ReadInt32(memPtr);
					// Look at the next memory location.
					memPtr = IntPtr.Add(memPtr, Marshal.SizeOf(value));
					idDatabases[i] = value;
				}
			}
			// parameters
			if (con.parameters != System.IntPtr.Zero)
			{
				IntPtr memPtr = con.parameters;
				parameters = new Int32[con.paramsSize];
				for (int i = 0; i<con.paramsSize; i++) 
				{
					Int32 value = Marshal.ReadInt32(memPtr);
					memPtr = IntPtr.Add(memPtr, Marshal.SizeOf(value));
					parameters[i] = value;
				}
			}
			
			this.type = IStructure.TypeEnum.Connection;
		}
		/// <summary>
		/// This constructor leaves the guid empty and the type at its enum default, Table.
		/// </summary>
		public Connection() { }
		#endregion
		#region ParamIndices
		/// <summary>
		/// The member order sets the array slots: AcquisitionType 0, LimitedUsesLeft 1, SerialLog
		/// 2, PluginLog 3; reordering changes which native value each property touches.
		/// </summary>
		private enum ParamIndices
		{
			AcquisitionType,
			LimitedUsesLeft,
			SerialLog,
			PluginLog
		};
		#endregion
		#region Marshaling structure
		/// <summary>
		/// Each array pointer comes before its count; the field order must match the native struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
			internal struct MarshalClass 
		{
			// connection
			public Guid objectGuid;			// 'this' description
			// wheere to connect
			public int idModule;
			public int idVendor;
			public int idDevice;
			public int idPort;
			// which databases to connect
			public IntPtr idDatabases;
			public int idDatabasesSize;
			// connection parameters
			public IntPtr parameters;
			public int paramsSize;
		}
		#endregion
	}

	/// <summary>
	/// Status.
	/// </summary>
	public class Status : IStructure
	{
		#region Marshaling

		internal override IntPtr MarshalPtr
		{
			get 
			{ 
				MarshalClass stat = new MarshalClass();
				stat.objectGuid = this.guid;
				stat.statusId = this.id;
				stat.statusAction = this.action;
				stat.statusResult = this.result;
				stat.statusAdvise = this.advise;
				// The time travels as a 64-bit Windows file time in UTC; ToFileTime throws
				// ArgumentOutOfRangeException for dates before 1601.
				stat.statusTime = this.time.ToFileTime();
		
				// Marshal the managed structure to an unmanaged structure.
				int lpStructSize = Marshal.SizeOf( stat );
				System.IntPtr statusMem = Marshal.AllocCoTaskMem( lpStructSize ); // allocate unmanaged memory 
				Marshal.StructureToPtr( stat, statusMem, false ); // marshal 
				return statusMem;
			}
		}

		internal override void ReleaseMarshalPtr(IntPtr marshal)
		{
			// The strings that StructureToPtr copied out are freed before the block.
			Marshal.DestroyStructure(marshal, typeof(MarshalClass));
			Marshal.FreeCoTaskMem(marshal);
		}

		#endregion
		#region Properties

		public Status.StatusEnum StatusId
		{
			// Only the sign bit decides: zero or positive is Ok, negative is Fail.
			get { return id >= 0 ? Status.StatusEnum.Ok : Status.StatusEnum.Fail; }
		}

		public Status.ActionEnum ActionId
		{
			// Shifting left by one drops bit 31 and shifting right by 17 keeps bits 16 to 30; for
			// id 0x80012001 this gives 1, Initialize.
			get { return (Status.ActionEnum)((uint)id << 1 >> 17);	}
		}

		public Status.ResultEnum ResultId
		{
			// x >> 16 << 16 keeps the high half, and XOR with x leaves the low 16 bits; for
			// 0x80012001 that is 0x2001, Interface.
			get { return (Status.ResultEnum)((uint)id ^ (uint)id >> 16 << 16); }
		}

		internal int id = 0;

		public int Id
		{
			get { return id; }
		}

		#region Action
		internal string action = "";

		public string Action
		{
			get 
			{ 
				// The raw text is kept as received and passed through the resource manager on
				// every read; Result and Advise work the same way.
				return Common.ResourceManager.GetPluginString(action);
			}
		}
		#endregion
		#region Result

		internal string result = "";
		
		public string Result
		{
			get 
			{ 
				return Common.ResourceManager.GetPluginString(result); 
			}
		}
		#endregion
		#region Time
		/// <summary>
		/// Defaults to local creation time, which is replaced when built from native data.
		/// </summary>
		internal System.DateTime time = System.DateTime.Now;

		public System.DateTime Time
		{
			get { return time; }
		}
		#endregion
		#region Advise

		internal string advise = "";

		public string Advise
		{
			get 
			{ 
				return Common.ResourceManager.GetPluginString(advise);
			}
		}
		#endregion

		#endregion

		#region Construction

		/// <summary>
		/// Creates a status from its marshaled form.
		/// </summary>
		/// <param name="stat"></param>
		internal Status(Status.MarshalClass stat)
		{
			guid = stat.objectGuid;
			id = stat.statusId;
			action = stat.statusAction;
			result = stat.statusResult;
			// FromFileTime converts the native UTC value back to local time.
			time = System.DateTime.FromFileTime(stat.statusTime);
			advise = stat.statusAdvise;
			type = IStructure.TypeEnum.Status;
		}
		/// <summary>
		/// A status built here has id 0, so it reads as Ok with action and result 0, which neither
		/// enum names; its strings are empty and its type stays Table.
		/// </summary>
		internal Status(){}

		#endregion

		#region ActionEnum

		public enum ActionEnum
		{ 
			/// <summary>
			/// Action codes count up from 1 and sit in bits 16 to 30 of the id.
			/// </summary>
			Initialize = 1, 
			Connection, 
			Acquisition
		}
		#endregion
		#region ResultEnum

		public enum ResultEnum
		{
			Aborted = 1,
			/// <summary>
			/// The members after EmptyFolder continue upward: Interface 8193 through Device 8199,
			/// all within the low 16 bits that ResultId extracts.
			/// </summary>
			EmptyFolder = 8192,  // 0x00002000
			Interface,
			InvalidHandle,
			Exception,
			Old,
			Cell,
			Pda,
			Device
		}
		#endregion
		#region StatusEnum

		public enum StatusEnum
		{
			Ok = 0,
			Fail
		}
		#endregion
		#region MarshalClass

		[StructLayout(LayoutKind.Sequential)]
		internal struct MarshalClass 
		{
			public Guid objectGuid;			// 'this' description
			public int statusId;
			[MarshalAs(UnmanagedType.LPWStr)] public string statusAction;
			[MarshalAs(UnmanagedType.LPWStr)] public string statusResult;
			[MarshalAs(UnmanagedType.LPWStr)] public string statusAdvise;
			/// <summary>
			/// The file time is marshaled as a plain 64-bit integer.
			/// </summary>
			[MarshalAs(UnmanagedType.I8)] public long statusTime;
		}
		#endregion
	}
}
