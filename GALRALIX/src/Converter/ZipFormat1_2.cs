using System;
using System.Data;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections;

using GALRALIX.DatabaseModel.Disk;
using System.Security.Cryptography;
using GALRALIX.DatabaseModel;

namespace GALRALIX.Converter
{
	/// <summary>
	/// Reads a document stored as four files that share one base name: a data archive (.csz), a
	/// view archive (.viw), and .md5 and .vrs files. It also keeps ".backup" copies of all four
	/// next to the originals.
	/// </summary>
	public class ZipFormat1_2:IDBFormat
	{
		private const string OBSOLETE=".backup";
		private const string _version="1.2.0.0";
		private const string DOCUMENT=".csz";
		private const string VIEW=".viw";
		private const string MD5=".md5";
		private const string VERSION=".vrs";

		private Hashtable _data_zipentries = new Hashtable();
		private Hashtable _view_zipentries = new Hashtable();
		private string backupFile = null;

		public ZipFormat1_2()
		{
		}

		/// <summary>
		/// Reads until Read returns 0, which marks the end of the current entry, not of the whole
		/// archive. The result is the entry's full uncompressed content.
		/// </summary>
		private static byte[] ReadEntry(ZipInputStream zstream)
		{
			MemoryStream buffer = new MemoryStream();
			byte[] chunk = new byte[4096];
			int n;
			while ((n = zstream.Read(chunk, 0, chunk.Length)) > 0)
			{
				buffer.Write(chunk, 0, n);
			}
			return buffer.ToArray();
		}

		private void DeleteFiles(string name)
		{
			string title,path;
			title = Path.GetFileNameWithoutExtension(name);
			path = Path.GetDirectoryName(name);
			// With no directory part, the name stays relative to the current directory. Otherwise
			// a backslash is added so that title and extension can be appended.
			path = (path == null || path == string.Empty  ? "":path + "\\");

			if (File.Exists(path + title + DOCUMENT))
			{
				File.Delete(path + title + DOCUMENT);
			}
			if (File.Exists(path + title + VIEW))
			{
				File.Delete(path + title + VIEW);
			}
			if (File.Exists(path + title + MD5))
			{
				File.Delete(path + title + MD5);
			}
			if (File.Exists(path + title + VERSION))
			{
				File.Delete(path + title + VERSION);
			}
		}

		private DataSet EmptyDataSet()
		{
			DataSet ds = new DataSet();
			DataTable table = new DataTable("Nodes");
			// Declare DataColumn variable.
			DataColumn column;

			// Create new DataColumn and add to DataTable.    
			column = new DataColumn("Title");
			// Add the Column to the DataColumnCollection.
			table.Columns.Add(column);

			// Create second column.
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "ID";
			column.AutoIncrement = true;
			// Node IDs start at 1, while the other tables start at 0.
			column.AutoIncrementSeed = (long)1;
			// Add the column to the table.
			table.Columns.Add(column);
			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
			PrimaryKeyColumns[0] = table.Columns["ID"];
			table.PrimaryKey = PrimaryKeyColumns;

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDNode";
			// New nodes get 0 for IDNode and Type unless a value is set.
			column.DefaultValue = 0;
			// Add the column to the table.
			table.Columns.Add(column);

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "Type";
			column.DefaultValue = 0;
			// Add the column to the table.
			table.Columns.Add(column);

			ds.Tables.Add(table);


			DataTable columns = new DataTable("Columns");
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "ID";
			column.AutoIncrement = true;
			column.AutoIncrementSeed = 0;
			// Add the column to the table.
			columns.Columns.Add(column);
			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns0 = new DataColumn[1];
			PrimaryKeyColumns0[0] = columns.Columns["ID"];
			columns.PrimaryKey = PrimaryKeyColumns0;

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDNode";
			// Add the column to the table.
			columns.Columns.Add(column);

			// Create Title column.
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Title";
			columns.Columns.Add(column);
			ds.Tables.Add(columns);

			// Each relation adds a foreign-key constraint on the child column. Child IDNode values
			// must match an existing node ID once constraints are enforced.
			DataRelation relation = new DataRelation("NodesColumns", table.Columns["ID"], columns.Columns["IDNode"]);
			//
			// Add a Relation and Constraint to the DataSet.
			//
			ds.Relations.Add(relation);

			DataTable rows = new DataTable("Rows");
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "ID";
			column.AutoIncrement = true;
			column.AutoIncrementSeed = 0;
			// Add the column to the table.
			rows.Columns.Add(column);
			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns1 = new DataColumn[1];
			PrimaryKeyColumns1[0] = rows.Columns["ID"];
			rows.PrimaryKey = PrimaryKeyColumns1;

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDNode";
			// Add the column to the table.
			rows.Columns.Add(column);

			ds.Tables.Add(rows);

			relation = new DataRelation("NodesRows", table.Columns["ID"], rows.Columns["IDNode"]);
			ds.Relations.Add(relation);

			DataTable values = new DataTable("Values");
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "ID";
			column.AutoIncrement = true;
			column.AutoIncrementSeed = 0;
			// Add the column to the table.
			values.Columns.Add(column);
			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns2 = new DataColumn[1];
			PrimaryKeyColumns2[0] = values.Columns["ID"];
			values.PrimaryKey = PrimaryKeyColumns2;

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDColumn";
			// Add the column to the table.
			values.Columns.Add(column);

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDRow";
			// Add the column to the table.
			values.Columns.Add(column);

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Data";
			// Add the column to the table.
			values.Columns.Add(column);

			// No DataType is set, so this column holds strings. The enum default is stored in that
			// column.
			column = new DataColumn();
			column.ColumnName = "Type";
			// Add the column to the table.
			values.Columns.Add(column);
			column.DefaultValue = GALRALIX.DatabaseModel.DataType.String;

			ds.Tables.Add(values);

			DataRelation relationColumn = new DataRelation("ColumnsValues", columns.Columns["ID"], values.Columns["IDColumn"]);
			DataRelation relationRow = new DataRelation("RowsValues", rows.Columns["ID"], values.Columns["IDRow"]);
			ds.Relations.Add(relationColumn);
			ds.Relations.Add(relationRow);

			DataTable bookmarks = new DataTable("Bookmarks");
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "ID";
			column.AutoIncrement = true;
			column.AutoIncrementSeed = 0;
			// Add the column to the table.
			bookmarks.Columns.Add(column);
			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns3 = new DataColumn[1];
			PrimaryKeyColumns3[0] = bookmarks.Columns["ID"];
			bookmarks.PrimaryKey = PrimaryKeyColumns3;

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDNode";
			// Add the column to the table.
			bookmarks.Columns.Add(column);

			// Create Title column.
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Title";
			// Add the column to the table.
			bookmarks.Columns.Add(column);

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "IDValue";
			// Add the column to the table.
			bookmarks.Columns.Add(column);

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Anchor";
			// Add the column to the table.
			bookmarks.Columns.Add(column);

			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Data";
			// Add the column to the table.
			bookmarks.Columns.Add(column);

			ds.Tables.Add(bookmarks);

			// Bookmarks hang from both a node and a value. Both parents must exist when
			// constraints are enforced.
			DataRelation relationNB = new DataRelation("NodesBookmarks", table.Columns["ID"], bookmarks.Columns["IDNode"]);
			DataRelation relationVB = new DataRelation("ValuesBookmarks", values.Columns["ID"], bookmarks.Columns["IDValue"]);
			ds.Relations.Add(relationNB);
			ds.Relations.Add(relationVB);

			return ds;
		}

		#region IDBFormat Members

		/// <summary>
		/// Retrieves version of this converter
		/// </summary>
		public string GetVersion()
		{
			return "1.2";
		}

		/// <summary>
		/// Checks version of this converter
		/// </summary>
		/// <param name="name">Full filename</param>
		/// <returns>Result of version comparation</returns>
		public bool VersionControl(string name)
		{
			string title,path;
			title = Path.GetFileNameWithoutExtension(name);
			path = Path.GetDirectoryName(name);
			path = (path == null || path == string.Empty ? "":path + "\\");

			// A missing version file counts as a mismatch rather than an error.
			if (!File.Exists(path + title + VERSION))
			{
				return false;
			}

			System.Security.Cryptography.MD5 provider = System.Security.Cryptography.MD5.Create();

			char[] arrays = _version.ToCharArray();
			byte[] bytes = new byte[arrays.Length];
			for (int i = 0; i != arrays.Length; i++)
			{
				bytes[i] = (byte)arrays[i];
			}
			bytes = provider.ComputeHash(bytes);

			StringBuilder cs1 = new StringBuilder("");
			foreach (byte chr in bytes)
			{
				// Lowercase two-digit hex, so the 16-byte hash becomes 32 characters. The stored
				// file must use the same case.
				cs1.Append(chr.ToString("x2"));
			}

			FileInfo info = new FileInfo(path + title + VERSION);
			FileStream stream1 = new FileStream(path + title + VERSION, FileMode.Open, FileAccess.Read);
			stream1.Seek(0,System.IO.SeekOrigin.Begin);
			BinaryReader reader = new BinaryReader(stream1);
			arrays = reader.ReadChars((int)info.Length);
			reader.Close();

			StringBuilder cs2 = new StringBuilder("");
			// The last two characters of the version file are dropped before comparing, which fits
			// a line ending after the hash. For example, a 34-character file yields the 32 hex
			// digits of an MD5 hash. A file without that ending loses two real characters and will
			// not match.
			for (int i =  0; i < arrays.Length-2; i++)
			{
				cs2.Append(arrays[i]);
			}
			return cs1.Equals(cs2);
		}

		/// <summary>
		/// Event to create new database
		/// </summary>
		/// <param name="name"></param>
		public void New(string name)
		{}


		/// <summary>
		/// Event that is raised by database when it is requested to open file with given name
		/// </summary>
		/// <param name="name">Full name of file</param>
		public void Open(string name)
		{

			DBObjects files = new DBObjects();

			string title,path;
			title = Path.GetFileNameWithoutExtension(name);
			path = Path.GetDirectoryName(name);
			path = (path == null || path == string.Empty ? "":path + "\\");


			FileStream fstream = null;

			ZipEntry entry=null;
			DataSet main_data = EmptyDataSet();
			// Both copies start with the same empty schema as main_data. Table names read from the
			// XML then line up with the tables that main_data already defines.
			DataSet view_data = main_data.Copy();
			DataSet datasource = main_data.Copy();

			ZipInputStream zstream = null;

			MemoryStream mstream=null;

			_data_zipentries.Clear();
			_view_zipentries.Clear();


			// Constraints are off while loading, because rows from the two archives are imported
			// table by table and children can arrive before their parents. They are switched back
			// on only for main_data, near the end.
			main_data.EnforceConstraints = false;
			datasource.EnforceConstraints = false;
			view_data.EnforceConstraints = false;



			fstream = new FileStream(path + title + DOCUMENT, FileMode.Open, FileAccess.Read );

			zstream = new ZipInputStream(fstream);

			while((entry = zstream.GetNextEntry()) != null)
			{			
				// Entries are keyed by name, so a repeated name keeps only the last entry.
				_data_zipentries[entry.Name] = entry;
				
				byte[] buf = ReadEntry(zstream);

				// The data and view archives fill the same files collection. A view entry with the
				// same name as a data entry replaces it.
				files[entry.Name] = buf;

				zstream.CloseEntry();
			}
			zstream.Close();


			// The data archive must contain an entry named "data" holding the DataSet XML.
			mstream = new MemoryStream(files["data"]);
			mstream.Seek(0,SeekOrigin.Begin);
			datasource.ReadXml(mstream);
			mstream.Close();


			foreach(DataTable dt in datasource.Tables)
			{
				// Only the four core tables are taken from the data archive. Every other table,
				// such as Bookmarks, comes from the view archive further down.
				if (dt.TableName == "Nodes" || dt.TableName == "Columns" || dt.TableName == "Rows" || dt.TableName == "Values")			
				{					
					DataTable target = main_data.Tables[dt.TableName];
					if (target != null)
					{
						// Clear, then ImportRow, keeps the ID values exactly as stored. The
						// auto-increment seeds do not renumber imported rows.
						target.Clear();
						foreach(DataRow row in dt.Rows)
						{
							target.ImportRow(row);
						}
					}
				}
			}


			fstream = new FileStream(path + title + VIEW, FileMode.Open, FileAccess.Read );

			zstream = new ZipInputStream(fstream);

			while((entry = zstream.GetNextEntry()) != null)
			{

				_view_zipentries[entry.Name] = entry;
				
				byte[] buf = ReadEntry(zstream);

				files[entry.Name] = buf;

				zstream.CloseEntry();
			}
			zstream.Close();


			// The view archive must contain an entry named "view".
			mstream = new MemoryStream(files["view"]);
			mstream.Seek(0,SeekOrigin.Begin);
			view_data.ReadXml(mstream);
			mstream.Close();


			foreach(DataTable dt in view_data.Tables)
			{
				// This is the complement of the filter above, so no table is filled from both
				// archives.
				if (dt.TableName != "Nodes" && dt.TableName != "Columns" && dt.TableName != "Rows" && dt.TableName != "Values")			
				{					
					DataTable target = main_data.Tables[dt.TableName];
					if (target != null)
					{
						target.Clear();
						foreach(DataRow row in dt.Rows)
						{
							target.ImportRow(row);
						}
					}
				}
			}
			


		
			// Re-enabling constraints checks every key and relation at once. It throws if imported
			// rows break uniqueness or point at missing parents.
			main_data.EnforceConstraints = true;

			// The loaded rows and the raw archive entries are handed to CellConvertor. This
			// happens only after constraints have been checked.
			GALRALIX.DatabaseModel.Convertors.CellConvertor.Objects = files;
			GALRALIX.DatabaseModel.Convertors.CellConvertor.DataSet = main_data;

			Common.ConverterManager.ConvertFile(name,backupFile);

		}

		/// <summary>
		/// Event that is raised by database when it is requested to close all files
		/// </summary>
		public void Close()
		{
			_data_zipentries.Clear();
			_view_zipentries.Clear();
		}

		/// <summary>
		/// Event that is raised by database requesting to save database to the the file
		/// </summary>
		/// <param name="name">Name of the file where we need to save</param>
		public void Save(string name)
		{
		}


		/// <summary>
		/// Event that is raised by database requesting to file that has obsolete format
		/// </summary>
		/// <param name="name"></param>
		public string SaveAsObsolete(string name)
		{
			string title,path;
			title = Path.GetFileNameWithoutExtension(name);

			// Trailing ".backup" parts are stripped repeatedly. For example, "a.backup.csz" gives
			// the title "a". The backup is therefore always built from the base document, even
			// when a backup file is passed in.
			while (title.EndsWith(OBSOLETE))
			{
				title = title.Substring(0, title.Length - OBSOLETE.Length);
			}

			path = Path.GetDirectoryName(name);
			path = (path == null || path == string.Empty ? "":path + "\\");

			// File.Copy throws when the target exists, so old backups are removed first.
			if (File.Exists(path + title + DOCUMENT + OBSOLETE))
			{
				File.Delete(path + title + DOCUMENT + OBSOLETE);
			}

			if (File.Exists(path + title + VIEW + OBSOLETE))
			{
				File.Delete(path + title + VIEW + OBSOLETE);
			}
			if (File.Exists(path + title + MD5 + OBSOLETE))
			{
				File.Delete(path + title + MD5 + OBSOLETE);
			}
			if (File.Exists(path + title + VERSION + OBSOLETE))
			{
				File.Delete(path + title + VERSION + OBSOLETE);
			}

			// If any original file is missing, File.Copy throws at that point. Backups copied
			// before it stay on disk.
			File.Copy(path + title + DOCUMENT, path + title + DOCUMENT + OBSOLETE);
			File.Copy(path + title + VIEW, path + title + VIEW + OBSOLETE);
			File.Copy(path + title + MD5, path + title + MD5 + OBSOLETE);
			File.Copy(path + title + VERSION, path + title + VERSION + OBSOLETE);

			// The return value is the path of the backed-up data archive only.
			return path + title + DOCUMENT + OBSOLETE;
		}


		/// <summary>
		/// Event to check whether the file is obsolete
		/// </summary>
		/// <param name="name">File name</param>
		/// <returns>Result of check</returns>
		public bool CheckForObsoleteExistance(string name)
		{
			string title,path;
			title = Path.GetFileNameWithoutExtension(name);
			path = Path.GetDirectoryName(name);
			path = (path == null || path == string.Empty ? "":path + "\\");

			bool _res = false;

			// True as soon as any one of the four backup files exists, even if the set is
			// incomplete.
			_res = File.Exists(path + title + DOCUMENT + OBSOLETE) ? true:_res;
			_res = File.Exists(path + title + VIEW + OBSOLETE) ? true:_res;
			_res = File.Exists(path + title + MD5 + OBSOLETE) ? true:_res;
			_res = File.Exists(path + title + VERSION + OBSOLETE) ? true:_res;

			return _res;
		}


		/// <summary>
		/// Event that is raised by database requesting to save obsoltete file to the database has been opened
		/// </summary>
		/// <param name="name">Name of the file where we need to save</param>
		public void UnSaveObsolete(string name)
		{
			string title,path;
			title = Path.GetFileNameWithoutExtension(name);

			while (title.EndsWith(OBSOLETE))
			{
				title = title.Substring(0, title.Length - OBSOLETE.Length);
			}

			path = Path.GetDirectoryName(name);
			path = (path == null || path == string.Empty ? "":path + "\\");

			// File.Move throws when the target exists, so each current file is deleted before its
			// backup is moved back, and only when that backup is there.
			if (File.Exists(path + title + DOCUMENT) && File.Exists(path + title + DOCUMENT + OBSOLETE))
			{
				File.Delete(path + title + DOCUMENT);
			}
			if (File.Exists(path + title + VIEW) && File.Exists(path + title + VIEW + OBSOLETE))
			{
				File.Delete(path + title + VIEW);
			}
			if (File.Exists(path + title + MD5) && File.Exists(path + title + MD5 + OBSOLETE))
			{
				File.Delete(path + title + MD5);
			}
			if (File.Exists(path + title + VERSION) && File.Exists(path + title + VERSION + OBSOLETE))
			{
				File.Delete(path + title + VERSION);
			}

			// Each move throws if its backup is missing; that current file is kept, and files moved
			// earlier stay moved.
			File.Move(path + title + DOCUMENT + OBSOLETE, path + title + DOCUMENT);
			File.Move(path + title + VIEW + OBSOLETE, path + title + VIEW);
			File.Move(path + title + MD5 + OBSOLETE, path + title + MD5);
			File.Move(path + title + VERSION + OBSOLETE, path + title + VERSION);
		}


		/// <summary>
		/// Removes the files of the database with specified name
		/// </summary>
		/// <param name="name">Name of file</param>
		public void Cleanup(string name)
		{
			// Deletes whichever of the four files exist. Missing ones are skipped without error.
			DeleteFiles(name);
		}

		/// <summary>
		/// Event for client to remove changes made to a database
		/// </summary>
		public void Rollback()
		{}

		/// <summary>
		/// Event that is raised when client save database under a new name
		/// thus changing its name
		/// </summary>
		/// <param name="oldName">Old name of file</param>
		/// <param name="newName">New name of file</param>
		public void SaveAs(string oldName, string newName)
		{}

		#endregion


	}
}
