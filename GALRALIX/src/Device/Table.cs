using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Device
{
	/// <summary>
	/// A table of data sent by the device: its name, the table it hangs under, an icon that says
	/// what it holds, the column captions and the rows of raw cells.
	/// </summary>
	public class Table : IStructure
	{
		#region Icon
		/// <summary>
		/// What the table holds; the wizard picks the node type and the way rows are stored from
		/// it.
		/// </summary>
		public enum IconEnum
		{
			Undefined = 0,
			BookSms,
			BookPhone,
			BookCall,
			BookCalendar,
			BookToDo,
			GalleryPicture,
			GallerySound,
			GalleryApplication,
			LogosPicture,
			DataBinary,
			DataFolder,
			DataLocked,
			DataFilesGrid,
			DataFilesList,
			DataFilesTree,
			ServiceProfile,
			ServiceGprs,
			ServiceWap
		}

		internal Table.IconEnum icon = Table.IconEnum.Undefined;

		public Table.IconEnum Icon
		{
			get { return icon; }
		}
		#endregion
		#region Name
		internal string name = "";

		public string Name
		{
			get { return name; }
		}
		#endregion
		#region Parent
		/// <summary>
		/// Guid of the table this one hangs under, Guid.Empty for none.
		/// </summary>
		internal Guid parent = Guid.Empty;

		public Guid Parent
		{
			get { return parent; }
		}
		#endregion
		#region Columns and rows
		internal string[] captions = new string[0];
		/// <summary>
		/// Rows[i][j] is the cell of row i, column j.
		/// </summary>
		internal RawData[][] rows = new RawData[0][];

		public int NumberColumns
		{
			get { return captions.Length; }
		}

		public int NumberRows
		{
			get { return rows.Length; }
		}

		public string[] Captions
		{
			get { return captions; }
		}

		public RawData[][] Rows
		{
			get { return rows; }
		}
		#endregion
		#region Construction
		/// <summary>
		/// Copies the table out of its native form: numberColumns caption pointers, then
		/// numberRows * numberColumns cells, row after row.
		/// </summary>
		internal Table(Table.MarshalClass table)
		{
			this.guid = table.objectGuid;
			this.parent = table.parentGuid;
			this.icon = (Table.IconEnum)table.icon;
			this.name = table.name;
			this.type = IStructure.TypeEnum.Table;

			int pointerSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr));
			int cellSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(RawData.MarshalClass));

			captions = new string[table.numberColumns];
			for (int j = 0; j < table.numberColumns; j++)
			{
				IntPtr caption = System.Runtime.InteropServices.Marshal.ReadIntPtr(table.captions, j * pointerSize);
				captions[j] = System.Runtime.InteropServices.Marshal.PtrToStringUni(caption);
			}

			rows = new RawData[table.numberRows][];
			IntPtr cellPtr = table.cells;
			for (int i = 0; i < table.numberRows; i++)
			{
				rows[i] = new RawData[table.numberColumns];
				for (int j = 0; j < table.numberColumns; j++)
				{
					RawData.MarshalClass cell = (RawData.MarshalClass)System.Runtime.InteropServices.Marshal.PtrToStructure(cellPtr, typeof(RawData.MarshalClass));
					rows[i][j] = new RawData(cell);
					cellPtr = IntPtr.Add(cellPtr, cellSize);
				}
			}
		}
		#endregion
		#region Marshaling structure
		[StructLayout(LayoutKind.Sequential)]
		internal struct MarshalClass
		{
			public Guid objectGuid;			// 'this' description
			public Guid parentGuid;
			public int icon;
			[MarshalAs(UnmanagedType.LPWStr)] public string name;
			public int numberColumns;
			public int numberRows;
			/// <summary>
			/// LPWStr[numberColumns]
			/// </summary>
			public IntPtr captions;
			/// <summary>
			/// RawData.MarshalClass[numberRows * numberColumns]
			/// </summary>
			public IntPtr cells;
		}
		#endregion
	}
}
