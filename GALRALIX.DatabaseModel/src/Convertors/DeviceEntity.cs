/*
 * Holds the metadata and contents of one entity read from a device, filled either from native
 * memory or by a subclass. Update marshals a DEI structure from an unmanaged buffer and copies its
 * sizes, strings and epoch-second timestamps into the fields, while UpdateData copies a raw block
 * of bytes. The static ShiftIntPtr and ReadValue helpers walk and read unmanaged buffers and are
 * also used by DeviceEntityType. The Hash property computes an MD5 of the data on first use and
 * caches it.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class DeviceEntity
	{
		#region Static helpers

		/// <summary>
		/// Sequential layout keeps the fields in declaration order for marshaling, so their order
		/// and types must match the native structure; each string field is read through a pointer
		/// to a UTF-16 string.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
			public struct DEI
		{
			public int nEntityType;
			public int nIndex;
			public int nSize;
			public int nRecords; // records count
			public int nPathSize;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string szPath;
			public int nLocationSize;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string szLocation;
			public int nNameSize;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string szName;
			public int nCreateDate;
			public int nModifyDate;
			public int nBackupDate;
			public byte nVersionFormat;
			public int nVersion;
			public int nDescriptionSize;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string szDescription;
		};

		/// <summary>
		/// The address is shifted as a 64-bit value, so this holds in both 32-bit and 64-bit
		/// processes.
		/// </summary>
		public static IntPtr ShiftIntPtr(IntPtr ptr, int size)
		{
			return new IntPtr(ptr.ToInt64() + size);
		}
		public static IntPtr ShiftIntPtr(IntPtr ptr, Type type)
		{
			// Marshal.SizeOf gives the unmanaged size, for example 4 bytes for typeof(int).
			return ShiftIntPtr(ptr, Marshal.SizeOf(type));
		}
		public static IntPtr ShiftIntPtr(IntPtr ptr, object structure)
		{
			return ShiftIntPtr(ptr, Marshal.SizeOf(structure));
		}

		public static void ReadValue(IntPtr buffer, ref int value)
		{
			value = Marshal.ReadInt32(buffer);
		}
		public static void ReadValue(IntPtr buffer, ref long value)
		{
			value = Marshal.ReadInt64(buffer);
		}
		public static void ReadValue(IntPtr buffer, ref bool value)
		{
			// The flag is read as a 4-byte integer, and any nonzero value counts as true.
			int iValue = 0;
			DeviceEntity.ReadValue(buffer, ref iValue);
			value = (iValue == 0) ? false : true;
		}
		public static void ReadValue(IntPtr buffer, ref string value)
		{
			// Reads UTF-16 characters up to the first null character.
			value = Marshal.PtrToStringUni(buffer);
		}
		public static void ReadValue(IntPtr buffer, ref IntPtr value)
		{
			value = Marshal.ReadIntPtr(buffer);
		}

		public static DeviceEntity GetInstance(IntPtr buffer)
		{
			return null;
		}
		#endregion

		#region Tor

		#endregion

		#region Instance fileds

		protected internal int _index;
		protected internal int _size;
		protected internal int _records;
		protected internal DeviceEntityType _type;
		protected internal string _path;
		protected internal string _locs;
		protected internal string _name;
		protected internal string _desc;
		protected internal DateTime _create;
		protected internal DateTime _modify;
		protected internal DateTime _backup;
		protected internal Version _version;
		protected internal byte[] _hash;
		protected internal byte[] _data;

		#endregion

		#region Helpers

		protected virtual void CalculateHash()
		{
			// A cached or assigned hash is kept: replacing _data through UpdateData does not clear
			// it, so the hash is not recomputed.
			if (this._hash != null)
				return;
			// Without data the hash stays null, and the Hash getter then returns null.
			if (this._data == null)
				return;
			// Only if have data...
			MD5 md5 = new MD5CryptoServiceProvider();
			this._hash = md5.ComputeHash(this._data);
		}

		#endregion

		#region Updating

		public virtual void Update(IntPtr buffer)
		{
			DeviceEntity.DEI dei = (DeviceEntity.DEI)Marshal.PtrToStructure(buffer, typeof(DeviceEntity.DEI));
			this.Update(dei);
		}

		protected virtual void Update(DeviceEntity.DEI dei)
		{
			// Size and record count are always taken from the structure; _index and _type are not
			// touched by Update.
			if (this._size != dei.nSize)
			{
				this._size = dei.nSize;
			}
			if (this._records != dei.nRecords)
			{
				this._records = dei.nRecords;
			}
			// A null string in the structure leaves the previous value, so a partial update keeps
			// earlier text.
			if (this._path != dei.szPath && dei.szPath != null)
			{
				this._path = dei.szPath;
			}
			if (this._locs != dei.szLocation && dei.szLocation != null)
			{
				this._locs = dei.szLocation;
			}
			if (this._name != dei.szName && dei.szName != null)
			{
				this._name = dei.szName;
			}
			// Timestamps are seconds after the epoch built here, with no time-zone conversion, so
			// 86400 gives one day after it.
			this._create = (new DateTime(1970,1,1,0,0,0,0)).AddSeconds(dei.nCreateDate);
			this._modify = (new DateTime(1970, 1, 1, 0, 0, 0, 0)).AddSeconds(dei.nModifyDate);
			this._backup = (new DateTime(1970, 1, 1, 0, 0, 0, 0)).AddSeconds(dei.nBackupDate);
			this._version = new Version(1, 0, 0, 0);
			if (this._desc != dei.szDescription && dei.szDescription != null)
			{
				this._desc = dei.szDescription;
			}
		}
		public virtual void UpdateData(IntPtr data, int size)
		{
			// A new array of exactly size bytes is made on each call, and size must not exceed the
			// readable native memory at data.
			this._data = new byte[size];
			Marshal.Copy(data, this._data, 0, size);
		}
		#endregion

		#region Access

		public int Index
		{
			get { return this._index; }
			set { this._index = value; }
		}
		public int Size
		{
			get { return this._size; }
			set { this._size = value; }
		}
		public int RecordCount
		{
			get { return this._records; }
			set { this._records = value; }
		}
		public DeviceEntityType Type
		{
			get { return this._type; }
			set { this._type = value; }
		}
		public string Path
		{
			get { return this._path; }
			set { this._path = value; }
		}
		public string Location
		{
			get { return this._locs; }
			set { this._locs = value; }
		}
		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}
		public string Description
		{
			get { return this._desc; }
			set { this._desc = value; }
		}
		public DateTime Created
		{
			get { return this._create; }
			set { this._create = value; }
		}
		public DateTime Modified
		{
			get { return this._modify; }
			set { this._modify = value; }
		}
		public DateTime Backup
		{
			get { return this._backup; }
			set { this._backup = value; }
		}
		public Version Version
		{
			get { return this._version; }
			set { this._version = value; }
		}
		public byte[] Hash
		{
			get
			{
				// Computed lazily on first read, and it can still be null when there is no data.
				if (this._hash == null)
				{
					this.CalculateHash();
				}
				return this._hash;
			}
			set
			{
				this._hash = value;
			}
		}
		/// <summary>
		/// Virtual so that a subclass can expose a different buffer; LoadedEntity returns its
		/// loaded binary instead of _data.
		/// </summary>
		public virtual byte[] Data
		{
			get { return this._data; }
		}

		#endregion
	}

}
