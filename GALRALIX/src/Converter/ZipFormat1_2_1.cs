/*
 * Reads a document stored in the 1.2.1 disk layout and passes its content to the conversion code.
 * The layout is four sibling files sharing one base name: a ".csz" zip archive of data, a ".viw"
 * zip archive of the view, a ".csz.md5" file and a ".vrs" file. VersionControl checks the ".vrs"
 * file against an MD5 hex digest of the version string. Open unzips both archives into the table
 * layout built by EmptyDataSet, sets the entries and the merged DataSet on CellConvertor, then
 * calls ConverterManager.ConvertFile. The "Obsolete" methods copy, restore and detect ".backup"
 * copies of the four files, and Cleanup deletes the live ones.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Data;
using System.IO;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Convertors;
using GALRALIX.DatabaseModel.Disk;
using ICSharpCode.SharpZipLib.Zip;
using System.Text;

namespace GALRALIX.Converter
{
	public class ZipFormat1_2_1 : IDBFormat
	{
		/// <summary>
		/// Suffix added after a file's full name to form its backup, e.g. "doc.vrs" becomes
		/// "doc.vrs.backup".
		/// </summary>
		private const string OBSOLETE = ".backup";
		/// <summary>
		/// Only VersionControl reads this; its MD5 hex digest is what a ".vrs" file must hold. It
		/// differs from the "1.2.1" that GetVersion returns.
		/// </summary>
		private const string _version = "1.2.1.0";
		/// <summary>
		/// Open fills these two tables, mapping each entry name of the ".csz" and ".viw" archives
		/// to its ZipEntry; Open and Close clear them.
		/// </summary>
		private Hashtable _data_zipentries = new Hashtable();
		private Hashtable _view_zipentries = new Hashtable();

		/// <summary>
		/// The checksum file's name is the document's full name plus MD5, so its paths are built as
		/// ".csz" + MD5 rather than from a base name.
		/// </summary>
		private const string DOCUMENT = ".csz";
		private const string VIEW = ".viw";
		private const string MD5 = ".md5";
		private const string VERSION = ".vrs";
		

		private string backupFile = null;
		
		#region IDBFormat Members

		public ZipFormat1_2_1()
		{
		
		}

		/// <summary>
		/// На основи переданого ім'я формуємо ім'я файла без розширення і його адресу
		/// Перевіряємо, чи він існує. Якщо він існує, то витираємо його
		/// </summary>
		private void DeleteFiles(string name)
		{
			// For "C:\d\doc.csz" justName is "doc" and path becomes "C:\d\"; a bare "doc.csz"
			// gives an empty path, so the files are resolved against the current directory.
			string justName = Path.GetFileNameWithoutExtension(name);
			string path     = Path.GetDirectoryName(name);
			path = path == null || path == string.Empty ? "" : path + @"\";

			
			// Any of the four live files may be absent, so each delete is guarded; the ".backup"
			// copies are left alone.
			if (File.Exists(path + justName + DOCUMENT))
			{
				File.Delete(path + justName + DOCUMENT);
			}
			if (File.Exists(path + justName + VIEW))
			{
				File.Delete(path + justName + VIEW);
			}
			if (File.Exists(path + justName + ".csz" + MD5))
			{
				File.Delete(path + justName + ".csz" + MD5);
			}
			if (File.Exists(path + justName + VERSION))
			{
				File.Delete(path + justName + VERSION);
			}

		}

		/// <summary>
		/// Функція, яка формує пустий DataSet.
		/// </summary>
		/// <returns>Пустий DataSet</returns>
		private DataSet EmptyDataSet()
		{
            // Builds the schema that Open imports into: Nodes, Columns, Rows, Values and
            // Bookmarks, joined by relations that by default add foreign key constraints on the
            // integer IDNode, IDColumn, IDRow and IDValue columns.
            DataSet data      = new DataSet();
            DataTable Nodes   = new DataTable("Nodes");
            DataTable Columns = new DataTable("Columns");
            DataTable Rows    = new DataTable("Rows");
            DataTable Values  = new DataTable("Values");

			DataTable Bookmarks = new DataTable("Bookmarks");

            Nodes.Columns.Add("Title");
            Nodes.Columns.Add("ID");
            Nodes.Columns["ID"].DataType = Type.GetType("System.Int32");
            // Node IDs are generated from 1, while the other tables generate IDs from 0.
            Nodes.Columns["ID"].AutoIncrement = true;
            Nodes.Columns["ID"].AutoIncrementSeed = 1;
            Nodes.PrimaryKey = new DataColumn[] { Nodes.Columns["ID"] };
            Nodes.Columns.Add("IDNode");
            Nodes.Columns["IDNode"].DataType = Type.GetType("System.Int32");
            Nodes.Columns["IDNode"].DefaultValue = 0;
			Nodes.Columns.Add("Type");
			Nodes.Columns["Type"].DataType = Type.GetType("System.Int32");
			Nodes.Columns["Type"].DefaultValue = 0;
            data.Tables.Add(Nodes);

            Columns.Columns.Add("ID");
            Columns.Columns["ID"].DataType = Type.GetType("System.Int32");
            Columns.Columns["ID"].AutoIncrement = true;
            Columns.Columns["ID"].AutoIncrementSeed = 0;
            Columns.PrimaryKey = new DataColumn[] { Columns.Columns["ID"] };
            Columns.Columns.Add("IDNode");
            Columns.Columns["IDNode"].DataType = Type.GetType("System.Int32");
            Columns.Columns.Add("Title");
            data.Tables.Add(Columns);

            // Each Columns row must refer through IDNode to an existing Nodes row once constraints
            // are enforced.
            DataRelation columnsRel = new DataRelation("NodesColumns", Nodes.Columns["ID"], Columns.Columns["IDNode"]);
            data.Relations.Add(columnsRel);


            Rows.Columns.Add("ID");
            Rows.Columns["ID"].DataType = Type.GetType("System.Int32");
            Rows.Columns["ID"].AutoIncrement = true;
            Rows.Columns["ID"].AutoIncrementSeed = 0;
            Rows.PrimaryKey = new DataColumn[] { Rows.Columns["ID"] };
            Rows.Columns.Add("IDNode");
            Rows.Columns["IDNode"].DataType = Type.GetType("System.Int32");
            data.Tables.Add(Rows);

            DataRelation rowsRel = new DataRelation("NodesRows", Nodes.Columns["ID"], Rows.Columns["IDNode"]);
            data.Relations.Add(rowsRel);

            Values.Columns.Add("ID");
            Values.Columns["ID"].DataType = Type.GetType("System.Int32");
            Values.Columns["ID"].AutoIncrement = true;
            Values.Columns["ID"].AutoIncrementSeed = 0;
            Values.PrimaryKey = new DataColumn[] { Values.Columns["ID"] };
            Values.Columns.Add("IDColumn");
            Values.Columns["IDColumn"].DataType = Type.GetType("System.Int32");
            Values.Columns.Add("IDRow");
            Values.Columns["IDRow"].DataType = Type.GetType("System.Int32");
            Values.Columns.Add("Data");
            Values.Columns.Add("Type");
            // A Values row added without a Type gets DataType.String.
            Values.Columns["Type"].DefaultValue = DataType.String;
            data.Tables.Add(Values);

            // Each value cell belongs to one column and one row at the same time.
            DataRelation valuesColumnsRel = new DataRelation("ColumnsValues", Columns.Columns["ID"], Values.Columns["IDColumn"]);
            DataRelation valuesRowsRel = new DataRelation("RowsValues", Rows.Columns["ID"], Values.Columns["IDRow"]);

            data.Relations.Add(valuesColumnsRel);
            data.Relations.Add(valuesRowsRel);


			Bookmarks.Columns.Add("ID");
			Bookmarks.Columns["ID"].DataType = Type.GetType("System.Int32");
			Bookmarks.Columns["ID"].AutoIncrement = true;
			Bookmarks.Columns["ID"].AutoIncrementSeed = 0;
			Bookmarks.PrimaryKey = new DataColumn[] { Bookmarks.Columns["ID"] };

			Bookmarks.Columns.Add("IDNode");
			Bookmarks.Columns["IDNode"].DataType = Type.GetType("System.Int32");
			Bookmarks.Columns.Add("Title");
			Bookmarks.Columns.Add("IDValue");
			Bookmarks.Columns["IDValue"].DataType = Type.GetType("System.Int32");
			Bookmarks.Columns.Add("Anchor");
			Bookmarks.Columns.Add("Data");
			data.Tables.Add(Bookmarks);

			DataRelation bookmarkNodesRel = new DataRelation("NodesBookmarks", Nodes.Columns["ID"], Bookmarks.Columns["IDNode"]);
			data.Relations.Add(bookmarkNodesRel);

			// A bookmark refers both to a node and to a value cell.
			DataRelation bookmarkValuesRel = new DataRelation("ValuesBookmarks", Values.Columns["ID"], Bookmarks.Columns["IDValue"]);
			data.Relations.Add(bookmarkValuesRel);
			return data;
		}

		public string GetVersion()
		{
			return "1.2.1";
		}

		public bool VersionControl(string name)
		{
			string justName = Path.GetFileNameWithoutExtension(name);
			string path     = Path.GetDirectoryName(name);
			path = path == null || path == string.Empty ? "" : path + @"\";


			// With no ".vrs" file the check fails without reading anything.
			if (!File.Exists(path + justName + VERSION))
			{
				return false;
			}
			else
			{
				//------------- Метод бере значення постійного члена цього клсу _version, злегка обробляє його 
				//------------- і формує байтовий масив. По цьому масиву будується хеш значення, який перетворюється в строку
				System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
				// Each char is narrowed to one byte; since the version string is ASCII, this gives
				// its ASCII bytes.
				char[] chars = _version.ToCharArray();
				byte[] data = new Byte[chars.Length];
				for (int cnt = 0; cnt < chars.Length; cnt++)
				{
					data[cnt] = (byte)(chars[cnt]);
				}
				// The 16-byte digest is written as 32 lowercase hex digits by the "x2" format.
				data = md5.ComputeHash(data);
				StringBuilder sBuilder = new StringBuilder("");
				foreach (byte @byte in data)
				{
					sBuilder.Append(@byte.ToString("x2"));
				}
			

				//------------- Метод відкриває файл з версією і зчитує його. Зчитане значення теж 
				//------------- формується в строку, яка порівнюється з базовим значенням 
				//------------- Медод поверне true якщо значення однакові і навпаки
				FileInfo fIn = new FileInfo(path + justName + VERSION);
				FileStream fs = new FileStream(path + justName + VERSION, FileMode.Open, FileAccess.Read);

				fs.Seek(0, SeekOrigin.Begin);
				BinaryReader br = new BinaryReader(fs);
				// ReadChars is given the file's length in bytes and decodes with BinaryReader's
				// default UTF-8 encoding, giving one char per byte for ASCII content. Closing the
				// reader also closes fs.
				chars = br.ReadChars((int)fIn.Length);
				br.Close();

				StringBuilder sBuilder2 = new StringBuilder("");
				// The last two characters read are left out of the comparison, so a 34-character
				// file holds the 32-digit digest plus two trailing characters.
				for(int i=0; i<chars.Length-2; i++)
				{
					sBuilder2.Append(chars[i]);
				}
				return sBuilder.Equals(sBuilder2);
			}
		}
		public void New(string name)
		{
   		
		}

		public void Open(string name)
		{
			// objs collects the raw bytes of every entry from both archives under the entry's
			// name, and is later given to CellConvertor.
			DBObjects objs = new DBObjects();
			string justName = Path.GetFileNameWithoutExtension(name);
			string path     = Path.GetDirectoryName(name);
			path = path == null || path == string.Empty ? "" : path + @"\";

			FileStream fs = null;
			ZipEntry zEntry = null;
			// All three DataSets share the empty schema: data_1_3_0 receives the merged result,
			// data_1_2_1 parses the document XML and dataBackUp parses the view XML.
			DataSet data_1_3_0 = EmptyDataSet();
			DataSet dataBackUp = data_1_3_0.Copy();
			DataSet data_1_2_1 = data_1_3_0.Copy();
			

			ZipInputStream zis = null;
			MemoryStream ms = null;

			_data_zipentries.Clear();
			_view_zipentries.Clear();



			// Constraints are off while reading and importing, so child rows can arrive before
			// their parent rows.
			data_1_3_0.EnforceConstraints = false;
			data_1_2_1.EnforceConstraints = false;
			dataBackUp.EnforceConstraints = false;

//-----------------------тут формется DataSet з документу
			fs = new FileStream(path + justName + DOCUMENT, FileMode.Open, FileAccess.Read);
			zis = new ZipInputStream(fs);

			// Entries are read in archive order; ReadEntry drains the current entry before
			// CloseEntry and GetNextEntry move to the next one.
			for (zEntry = zis.GetNextEntry(); zEntry != null; zEntry = zis.GetNextEntry())
			{
				_data_zipentries[zEntry.Name] = zEntry;
				byte[] readedData = ReadEntry(zis);
				objs[zEntry.Name] = readedData;
				zis.CloseEntry();
			}
			zis.Close();

			// The document archive is expected to hold an entry named "data" containing the
			// DataSet XML.
			ms = new MemoryStream((byte[])objs["data"]);
			ms.Seek(0, SeekOrigin.Begin);
			data_1_2_1.ReadXml(ms);
			ms.Close();

			// Only the four core tables are taken from the document XML. Each target table is
			// cleared before its rows are imported.
			foreach (DataTable table in data_1_2_1.Tables)
			{
				if (table.TableName == "Nodes" || table.TableName == "Columns" || table.TableName == "Rows" || table.TableName == "Values")
				{
					DataTable tableFrom1_3_0 = data_1_3_0.Tables[table.TableName];
					if (tableFrom1_3_0 != null)
					{
						tableFrom1_3_0.Clear();
						foreach (DataRow row in table.Rows)
						{
							tableFrom1_3_0.ImportRow(row);
						}
					}
				}
			}


//-----------------------тут формется DataSet з представлення
			fs = new FileStream(path + justName + VIEW, FileMode.Open, FileAccess.Read);
			zis = new ZipInputStream(fs);

			for (zEntry = zis.GetNextEntry(); zEntry != null; zEntry = zis.GetNextEntry())
			{
				_view_zipentries[zEntry.Name] = zEntry;
				byte[] readedData = ReadEntry(zis);
				objs[zEntry.Name] = readedData;
				zis.CloseEntry();
			}
			zis.Close();

			// The view archive is expected to hold an entry named "view" containing DataSet XML.
			ms = new MemoryStream((byte[])objs["view"]);
			ms.Seek(0, SeekOrigin.Begin);
			dataBackUp.ReadXml(ms);
			ms.Close();

			// From the view XML only the other tables are taken, which in this schema means
			// Bookmarks. Tables in the XML that are absent from data_1_3_0 are skipped by the null
			// check.
			foreach (DataTable table in dataBackUp.Tables)
			{
				if (table.TableName != "Nodes" && table.TableName != "Columns" && table.TableName != "Rows" && table.TableName != "Values")
				{
					DataTable tableFrom1_3_0 = data_1_3_0.Tables[table.TableName];
					if (tableFrom1_3_0 != null)
					{
						tableFrom1_3_0.Clear();
						foreach (DataRow row in table.Rows)
						{
							tableFrom1_3_0.ImportRow(row);
						}
					}
				}
			}

			// Turning constraints back on checks the merged rows against the primary keys and
			// relations, and throws ConstraintException if any row breaks them.
			data_1_3_0.EnforceConstraints = true;

			// The raw entries and the merged DataSet are set as static members on CellConvertor
			// before ConvertFile is called.
			CellConvertor.Objects = objs;
			CellConvertor.DataSet = data_1_3_0;

			Common.ConverterManager.ConvertFile(name, backupFile);
		}

		private static byte[] ReadEntry(ZipInputStream zis)
		{
			// Copies the current entry in 4096-byte chunks until Read returns 0 at the entry's
			// end; an empty entry yields an empty array.
			MemoryStream entryData = new MemoryStream();
			byte[] buffer = new byte[4096];
			int read;
			while ((read = zis.Read(buffer, 0, buffer.Length)) > 0)
			{
				entryData.Write(buffer, 0, read);
			}
			return entryData.ToArray();
		}

		public void Close()
		{
			// Only the cached entry tables are cleared; Open has already closed its streams.
			_data_zipentries.Clear();
			_view_zipentries.Clear();
		}

		public void Save(string name)
		{

		}

		public string SaveAsObsolete(string name)
		{
			string justName = Path.GetFileNameWithoutExtension(name);
			// Strips every trailing ".backup", so a backup base name maps to its live base, e.g.
			// "doc.backup.backup" becomes "doc".
			for(; justName.EndsWith(OBSOLETE); justName = justName.Substring(0, justName.Length - OBSOLETE.Length)){}
			string path     = Path.GetDirectoryName(name);
			path = path == null || path == string.Empty ? "" : path + @"\";

			// Old backups are removed first because File.Copy without an overwrite flag throws
			// when the destination exists.
			if (File.Exists(path + justName + ".csz" + OBSOLETE))
			{
				File.Delete(path + justName + ".csz" + OBSOLETE);
			}
			if (File.Exists(path + justName + ".viw" + OBSOLETE))
			{
				File.Delete(path + justName + ".viw" + OBSOLETE);
			}
			if (File.Exists(path + justName + ".csz" + MD5 + OBSOLETE))
			{
				File.Delete(path + justName + ".csz" + MD5 + OBSOLETE);
			}
			if (File.Exists(path + justName + VERSION + OBSOLETE))
			{
				File.Delete(path + justName + VERSION + OBSOLETE);
			}

			// Each live file must exist or File.Copy throws FileNotFoundException; copies made
			// before the failure stay in place.
			File.Copy(path + justName + DOCUMENT, path + justName + ".csz" + OBSOLETE);
			File.Copy(path + justName + VIEW, path + justName + ".viw" + OBSOLETE);
			File.Copy(path + justName + ".csz" + MD5, path + justName + ".csz" + MD5 + OBSOLETE);
			File.Copy(path + justName + VERSION, path + justName + VERSION + OBSOLETE);


			// For "C:\d\doc.csz" this returns "C:\d\doc.csz.backup".
			return path + justName + ".csz" + OBSOLETE;

		}

		public void UnSaveObsolete(string name)
		{

			string justName = Path.GetFileNameWithoutExtension(name);
			for(; justName.EndsWith(OBSOLETE); justName = justName.Substring(0, justName.Length - OBSOLETE.Length)){}
			string path     = Path.GetDirectoryName(name);
			path = path == null || path == string.Empty ? "" : path + @"\";


			// A live file is deleted first, and only when its backup is there, because File.Move
			// throws when the destination exists.
			if (File.Exists(path + justName + DOCUMENT) && File.Exists(path + justName + ".csz" + OBSOLETE))
			{
				File.Delete(path + justName + DOCUMENT);
			}
			if (File.Exists(path + justName + VIEW) && File.Exists(path + justName + ".viw" + OBSOLETE))
			{
				File.Delete(path + justName + VIEW);
			}
			if (File.Exists(path + justName + ".csz" + MD5) && File.Exists(path + justName + ".csz" + MD5 + OBSOLETE))
			{
				File.Delete(path + justName + ".csz" + MD5);
			}
			if (File.Exists(path + justName + VERSION) && File.Exists(path + justName + VERSION + OBSOLETE))
			{
				File.Delete(path + justName + VERSION);
			}

			// Each backup must exist or File.Move throws, leaving the files moved before it
			// already restored.
			File.Move(path + justName + ".csz" + OBSOLETE, path + justName + DOCUMENT);
			File.Move(path + justName + ".viw" + OBSOLETE, path + justName + VIEW);
			File.Move(path + justName + ".csz" + MD5 + OBSOLETE, path + justName + ".csz" + MD5);
			File.Move(path + justName + VERSION + OBSOLETE, path + justName + VERSION);
		}

		public bool CheckForObsoleteExistance(string name)
		{
			// Unlike SaveAsObsolete and UnSaveObsolete, this method does not strip a ".backup"
			// suffix from the name.
			string justName = Path.GetFileNameWithoutExtension(name);
			string path     = Path.GetDirectoryName(name);
			path = path == null || path == string.Empty ? "" : path + @"\";

			bool ret = false;

			// The result is true if any single backup file exists, even when the set of four is
			// incomplete.
			ret = File.Exists(path + justName + ".csz" + OBSOLETE)            ? true : ret;
			ret = File.Exists(path + justName + ".viw" + OBSOLETE)            ? true : ret;
			ret = File.Exists(path + justName + ".csz" + MD5 + OBSOLETE)      ? true : ret;
			ret = File.Exists(path + justName + VERSION + OBSOLETE)         ? true : ret;

			return ret;
		}


		public void Rollback()
		{

		}

		public void Cleanup(string name)
		{
			// Removes the four live files and keeps any ".backup" copies.
			DeleteFiles(name);
		}

		public void SaveAs(string oldName, string newName)
		{

		}

		#endregion
	}
}
