// Stand-in for a phone on its cable, which can't be had: the phone's contents as a plain text
// file, named by a "model" line of a plug-in description (see PluginDescription.cs).
//
// Format of a "*.phone" file (UTF-8; blank lines and lines that start with '#' are skipped;
// "key = value" lines; fields of a value are separated by '|'). It is made of sections:
//
//   [device]                                   first; the phone itself
//   name     = <device name>                   the name of the device node in the case
//   port     = <port name>                     the port the phone is on; a session on another
//                                              port fails ("no device answers")
//   pin      = <PIN>                           optional; the phone asks for its PIN (3 tries)
//   puk      = <PUK>                           optional; asked after 3 wrong PINs (3 tries)
//   password = <password>                      optional; asked before the first database
//   help     = <text>                          optional; an instruction shown before the PIN;
//                                              Back on it aborts the session
//   property = <caption> | <text>              one per device property
//
//   [table <table name>]                       one per table; tables are sent by database, in
//   database = <database name>                 the order of the file; the database is one of
//                                              the plug-in's "database" lines
//   icon     = <icon>                          a Table.IconEnum name: BookPhone, BookSms,
//                                              BookCall, BookCalendar, GalleryPicture,
//                                              DataBinary, DataFolder, ...
//   parent   = <table name>                    optional; an earlier table (a DataFolder) it
//                                              goes under
//   column   = <caption> | <type>              one per column; type is text, ansi, date
//                                              (yyyy-MM-dd HH:mm[:ss], UTC), int, bitmap or
//                                              binary
//   row      = <cell> | <cell> | ...           one per row, a cell per column; a bitmap or
//                                              binary cell names a file beside the phone file
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace GALRALIX.Device.StandIn
{
	/// <summary>
	/// The contents of one "*.phone" file.
	/// </summary>
	internal class PhoneFile
	{
		internal string FileName = "";
		internal string Name = "";
		internal string Port = "";
		internal string Pin = null;
		internal string Puk = null;
		internal string Password = null;
		internal string Help = null;
		internal ArrayList PropertyCaptions = new ArrayList();
		internal ArrayList PropertyTexts = new ArrayList();
		internal ArrayList Tables = new ArrayList();

		/// <summary>
		/// Reads the file; null when it does not exist (no phone on the cable).
		/// </summary>
		internal static PhoneFile Read(string fileName)
		{
			if (fileName == null || !File.Exists(fileName))
			{
				return null;
			}

			PhoneFile phone = new PhoneFile();
			phone.FileName = fileName;
			PhoneTable table = null;
			bool device = false;

			foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
			{
				string trimmed = line.Trim();
				if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
				{
					string section = trimmed.Substring(1, trimmed.Length - 2).Trim();
					device = section == "device";
					table = null;
					if (section.StartsWith("table "))
					{
						table = new PhoneTable(section.Substring(6).Trim(), Path.GetDirectoryName(fileName));
						phone.Tables.Add(table);
					}
					else if (!device)
					{
						throw new FormatException(fileName + ": unknown section " + trimmed);
					}
					continue;
				}

				string key, value;
				if (!PluginDescription.SplitLine(line, out key, out value))
				{
					continue;
				}
				string[] fields = PluginDescription.SplitFields(value);

				if (device)
				{
					switch (key)
					{
						case "name": phone.Name = value; break;
						case "port": phone.Port = value; break;
						case "pin": phone.Pin = value; break;
						case "puk": phone.Puk = value; break;
						case "password": phone.Password = value; break;
						case "help": phone.Help = value; break;
						case "property":
							phone.PropertyCaptions.Add(fields[0]);
							phone.PropertyTexts.Add(fields.Length > 1 ? fields[1] : "");
							break;
						default:
							throw new FormatException(fileName + ": unknown key '" + key + "'");
					}
				}
				else if (table != null)
				{
					switch (key)
					{
						case "database": table.Database = value; break;
						case "icon": table.Icon = (Table.IconEnum)Enum.Parse(typeof(Table.IconEnum), value); break;
						case "parent": table.ParentName = value; break;
						case "column":
							table.Captions.Add(fields[0]);
							table.Types.Add(fields.Length > 1 ? fields[1] : "text");
							break;
						case "row":
							if (fields.Length != table.Captions.Count)
							{
								throw new FormatException(fileName + ": " + table.Name + ": a row needs one cell per column");
							}
							table.Rows.Add(fields);
							break;
						default:
							throw new FormatException(fileName + ": unknown key '" + key + "'");
					}
				}
				else
				{
					throw new FormatException(fileName + ": '" + key + "' outside a section");
				}
			}

			// A parent is given by name; it must be an earlier table.
			foreach (PhoneTable t in phone.Tables)
			{
				if (t.ParentName != null)
				{
					PhoneTable parent = phone.FindTable(t.ParentName);
					if (parent == null)
					{
						throw new FormatException(fileName + ": " + t.Name + ": no table " + t.ParentName);
					}
					t.Parent = parent.Guid;
				}
			}
			return phone;
		}

		internal PhoneTable FindTable(string name)
		{
			foreach (PhoneTable t in Tables)
			{
				if (t.Name == name)
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>
		/// The tables of one database, in file order.
		/// </summary>
		internal ArrayList TablesOf(string database)
		{
			ArrayList tables = new ArrayList();
			foreach (PhoneTable t in Tables)
			{
				if (t.Database == database)
				{
					tables.Add(t);
				}
			}
			return tables;
		}

		/// <summary>
		/// The device's first table: its name, and a caption and a text per row, as UTF-16
		/// without a terminator.
		/// </summary>
		internal CoreTable PropertiesTable()
		{
			CoreTable table = new CoreTable();
			table.Name = Name;
			table.Captions = new string[] { "Property", "Value" };
			table.Data = new byte[PropertyCaptions.Count * 2][];
			table.Types = new RawData.TypeEnum[PropertyCaptions.Count * 2];
			for (int i = 0; i < PropertyCaptions.Count; i++)
			{
				table.Set(i * 2, RawData.TypeEnum.UnicodeLittleEndian, Encoding.Unicode.GetBytes((string)PropertyCaptions[i]));
				table.Set(i * 2 + 1, RawData.TypeEnum.UnicodeLittleEndian, Encoding.Unicode.GetBytes((string)PropertyTexts[i]));
			}
			table.NumberRows = PropertyCaptions.Count;
			return table;
		}
	}

	/// <summary>
	/// One "[table ...]" section.
	/// </summary>
	internal class PhoneTable
	{
		internal Guid Guid = Guid.NewGuid();
		internal Guid Parent = Guid.Empty;
		internal string Name;
		internal string Folder;
		internal string Database = "";
		internal string ParentName = null;
		internal Table.IconEnum Icon = Table.IconEnum.Undefined;
		internal ArrayList Captions = new ArrayList();
		internal ArrayList Types = new ArrayList();
		internal ArrayList Rows = new ArrayList();

		internal PhoneTable(string name, string folder)
		{
			Name = name;
			Folder = folder;
		}

		/// <summary>
		/// The table as the core sends it, each cell encoded by its column's type.
		/// </summary>
		internal CoreTable ToCoreTable()
		{
			CoreTable table = new CoreTable();
			table.Guid = Guid;
			table.Parent = Parent;
			table.Icon = Icon;
			table.Name = Name;
			table.Captions = (string[])Captions.ToArray(typeof(string));
			table.NumberRows = Rows.Count;
			int columns = Captions.Count;
			table.Data = new byte[Rows.Count * columns][];
			table.Types = new RawData.TypeEnum[Rows.Count * columns];
			for (int i = 0; i < Rows.Count; i++)
			{
				string[] row = (string[])Rows[i];
				for (int j = 0; j < columns; j++)
				{
					RawData.TypeEnum type;
					byte[] data = Encode((string)Types[j], row[j], out type);
					table.Set(i * columns + j, type, data);
				}
			}
			return table;
		}

		/// <summary>
		/// Text kinds end with their terminator (two zero bytes for UTF-16, one for ANSI), as the
		/// wizard drops it; a date is a FILETIME and an int four bytes, least significant first.
		/// </summary>
		private byte[] Encode(string columnType, string cell, out RawData.TypeEnum type)
		{
			switch (columnType)
			{
				case "text":
					type = RawData.TypeEnum.UnicodeLittleEndian;
					return Encoding.Unicode.GetBytes(cell + "\0");
				case "ansi":
					type = RawData.TypeEnum.AnsiString;
					return Encoding.ASCII.GetBytes(cell + "\0");
				case "date":
					type = RawData.TypeEnum.DateTime;
					DateTime date = DateTime.ParseExact(cell, new string[] { "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss" },
						CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
					return BitConverter.GetBytes(date.ToFileTimeUtc());
				case "int":
					type = RawData.TypeEnum.Integer;
					return BitConverter.GetBytes(Int32.Parse(cell, CultureInfo.InvariantCulture));
				case "bitmap":
					type = RawData.TypeEnum.Bitmap;
					return File.ReadAllBytes(Path.Combine(Folder, cell));
				case "binary":
					type = RawData.TypeEnum.Binary;
					return File.ReadAllBytes(Path.Combine(Folder, cell));
				default:
					throw new FormatException(Name + ": unknown column type " + columnType);
			}
		}
	}
}
