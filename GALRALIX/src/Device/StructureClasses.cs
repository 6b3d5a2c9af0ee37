using System;
using System.Collections;
using System.Runtime.InteropServices;



namespace GALRALIX.Device
{
	#region Container
	/// <summary>
	/// Lists children by guid and type, fetches each one on demand through getChildFnGuid and
	/// passes one back through setChildFnGuid.
	/// </summary>
	internal class Container : IStructure
	{
		#region Guid
		internal Guid getChildFnGuid;
		internal Guid setChildFnGuid;
		#endregion
		#region Public
		#region Properties
		public int Count
		{
			get
			{
				return childrenGuids.Length;
			}
		}
		#endregion
		#region Methods
		internal void Set(IStructure settee)
		{// set child item
			// Slot 0 names the native function to run and slot 1 carries the child's guid and its
			// marshalled data.
			Import.Interop[] inputs = new Import.Interop[2];
			inputs[0].objectGuid = setChildFnGuid;
			IntPtr settee_ptr = settee.MarshalPtr;
			inputs[1].objectGuid = settee.guid;
			inputs[1].objectData = settee_ptr;

			Import.Interop[] outputs = null;
			Import.Invoke(inputs, ref outputs);
			// The marshalled pointer is released only after Invoke returns, so it stays valid for
			// the whole native call.
			settee.ReleaseMarshalPtr(settee_ptr);
		}
		/// <summary>
		/// Returns the Child of current container.
		/// </summary>
		/// <returns>The Child of current container.</returns>
		internal IStructure Get(Guid guid, IStructure.TypeEnum type)
		{// return child item
			Import.Interop[] inputs = new Import.Interop[2];
			inputs[0].objectGuid = getChildFnGuid;
			inputs[1].objectGuid = guid;

			Import.Interop[] outputs = null;
			Import.Invoke(inputs, ref outputs);

			IStructure item = null;
			// If the call gives back no outputs, the result stays null whatever type was asked
			// for.
			if (outputs.Length > 0)
			{
				switch (type)
				{
					case IStructure.TypeEnum.Table:
						// A null pointer from the native side means no table, and Get(int) then
						// leaves the cache untouched.
						if (outputs[0].objectData != System.IntPtr.Zero)
						{
							Table.MarshalClass st = (Table.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(Table.MarshalClass));
							item = new Table(st);
						}
						else
						{
							item = null;
						}
						break;
					case IStructure.TypeEnum.Connection:
						Connection.MarshalClass sc = (Connection.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(Connection.MarshalClass));
						item = new Connection(sc);
						break;
					case IStructure.TypeEnum.Item:
						Item.MarshalClass si = (Item.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(Item.MarshalClass));
						item = new Item(si);
						break;
					case IStructure.TypeEnum.Session:
						ApiSession.MarshalClass ss = (ApiSession.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(ApiSession.MarshalClass));
						item = new ApiSession(ss);
						break;
					case IStructure.TypeEnum.Status:
						Status.MarshalClass sst = (Status.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(Status.MarshalClass));
						item = new Status(sst);
						break;
					case IStructure.TypeEnum.Ui:
						Ui.MarshalClass su = (Ui.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(outputs[0].objectData, typeof(Ui.MarshalClass));
						item = new Ui(su);
						break;
				}
				// The native output is given back once PtrToStructure has copied it into the
				// managed struct.
				if (outputs[0].objectData != System.IntPtr.Zero)
					Import.Free(outputs[0]);
			}
			return item;
		}
		/// <summary>
		/// Returns the item at the given index.
		/// </summary>
		/// <param name="index">The index of the item to return.</param>
		/// <returns>The item at the given index, or null.</returns>
		public IStructure Get(int index)
		{
			// An index out of range gives null rather than throwing.
			if (index >= 0 && index < childrenGuids.Length)
			{
				// A child is fetched from the native layer at most once per index; a null result
				// is not cached, so a later call tries again.
				if (!cache.ContainsKey(index))
				{
					IStructure ret = Get(childrenGuids[index], childrenTypes[index]);
					if (ret == null)
					{
						return null;
					}
					cache.Add(index, ret);
				}
				return (cache[index] as IStructure);
			}
			else
			{
				return (null);
			}
		}
		#endregion
		#endregion
		#region Attributes
		internal Guid[] childrenGuids = null;
		internal IStructure.TypeEnum[] childrenTypes = null;
		internal Hashtable cache = new Hashtable();
		#endregion
		#region Constructor
		internal Container(Marshal con)
		{
			guid = con.objectGuid;
			getChildFnGuid = con.getChildFnGuid;
			setChildFnGuid = con.setChildFnGuid;

			childrenGuids = new Guid[con.childrenCount];
			childrenTypes = new IStructure.TypeEnum[con.childrenCount];

			IntPtr guidPtr = con.childrenGuids;
			IntPtr typePtr = con.childrenTypes;
			// Each step reads one Guid from the guid array and one 32-bit type code from the
			// parallel type array, so index i in childrenGuids and childrenTypes refers to the
			// same child.
			for (int i = 0; i < con.childrenCount; i++)
			{
				childrenGuids[i] = (Guid)System.Runtime.InteropServices.Marshal.PtrToStructure(guidPtr, typeof(Guid));
				childrenTypes[i] = (IStructure.TypeEnum)System.Runtime.InteropServices.Marshal.ReadInt32(typePtr);

				guidPtr = IntPtr.Add(guidPtr, System.Runtime.InteropServices.Marshal.SizeOf(childrenGuids[i]));
				typePtr = IntPtr.Add(typePtr, System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)));
			}
		}
		internal struct Marshal
		{
			public Guid objectGuid;
			public Guid getChildFnGuid;
			public Guid setChildFnGuid;
			public IntPtr childrenGuids;
			public IntPtr childrenTypes;
			public int childrenCount;
		}
		#endregion
	}
	#endregion

	#region RawData
	/// <summary>
	/// Summary description for RawData.
	/// </summary>
	public class RawData
	{
		public RawData.TypeEnum Type
		{
			get
			{
				return this.type;
			}
		}

		public Byte[] Data
		{
			get
			{
				return this.data;
			}
		}

		public enum TypeEnum
		{
			Undefined = 0x0, UnicodeBigEndian = 0x01, UnicodeLittleEndian = 0x02, AnsiString = 0x03, DateTime = 0x04, Integer = 0x05, Bitmap = 0x06, Binary = 0x07, Rtf = 0x08
		};

		internal TypeEnum type = TypeEnum.Undefined;
		/// <summary>
		/// Starts as an empty array, so Data is non-null until the constructor stores whatever it
		/// is given.
		/// </summary>
		internal Byte[] data = new byte[0];
		internal RawData(Byte[] data, TypeEnum type)
		{
			this.data = data;
			this.type = type;
		}
		internal RawData()
		{
		}
		/// <summary>
		/// Copies the bytes out of the native form; a zero pointer gives an empty array.
		/// </summary>
		internal RawData(MarshalClass raw)
		{
			this.type = (TypeEnum)raw.type;
			this.data = new byte[raw.size];
			if (raw.data != System.IntPtr.Zero && raw.size > 0)
			{
				System.Runtime.InteropServices.Marshal.Copy(raw.data, this.data, 0, raw.size);
			}
		}

		/// <summary>
		/// Native form with the bytes copied into a new CoTaskMem block, which the taker frees.
		/// </summary>
		internal MarshalClass Marshal
		{
			get
			{
				MarshalClass raw = new MarshalClass();
				raw.type = (int)this.type;
				raw.size = this.data.Length;
				raw.data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(raw.size);
				System.Runtime.InteropServices.Marshal.Copy(this.data, 0, raw.data, raw.size);
				return raw;
			}
		}

		/// <summary>
		/// A cell or a Ui value as it crosses to the native side: the type, then the bytes by
		/// pointer and count.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct MarshalClass
		{
			public int type;
			public IntPtr data;
			public int size;
		}
	}
	#endregion
}
